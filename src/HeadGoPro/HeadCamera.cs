/*
 * Builds, maintains and removes the head-mounted camera, and draws an optional aim reticle while
 * the camera is active. Set creates the camera, attaches it to the player and makes it the
 * rendering camera, adds the optional screen effect and hides the radar if configured. Reset
 * undoes these steps and clears isSet. Update runs on every tick in between: it forces sniper
 * audio, calls a native each time and, while the player is aiming or reloading, draws the reticle.
 * The reticle's position comes from a ray cast along the gameplay camera's view, projected back to
 * screen coordinates.
 */
using System;
using GTA;
using GTA.Math;
using GTA.Native;
using GTA.UI;
using System.Drawing;

namespace AimCam
{
    class HeadCamera : Script
    {
        /// <summary>
        /// Stops a second camera from being created, and only Set and Reset change it.
        /// </summary>
        public static bool isSet = false;

        public static bool reticle = false;
        public static Color col = Color.GhostWhite;

        public static void Update()
        {
            Ped player = Game.Player.Character;
            Audio.SetAudioFlag(AudioFlags.ForceSniperAudio, true);

            if (player.IsAiming || player.IsReloading)
            {
                if (reticle)
                {
                    DrawReticle();
                }
            }

            Function.Call((Hash)0xDE2EF5DA284CC8DF);
        }

        private static Vector3 RayCast()
        {
            Vector3 CamCoords = Function.Call<Vector3>(Hash.GET_GAMEPLAY_CAM_COORD);
            Vector3 CamRotation = Function.Call<Vector3>(Hash.GET_GAMEPLAY_CAM_ROT);
            // Converts degrees to radians. Yaw and pitch give the direction (-sin yaw·cos pitch,
            // cos yaw·cos pitch, sin pitch), so a zero rotation points along (0, 1, 0).
            float z = CamRotation.Z * 0.0174532924F;
            float x = CamRotation.X * 0.0174532924F;
            float cosPitch = (float)Math.Abs(Math.Cos(x));
            Vector3 dir = new Vector3((float)(Math.Sin(z) * cosPitch) * -1, (float)(Math.Cos(z) * cosPitch), (float)Math.Sin(x));
            dir.Normalize();
            float dist = 1000f;

            RaycastResult result = World.Raycast(CamCoords, (CamCoords + (dir * dist)), (IntersectFlags)511, null);

            if (result.DidHit)
            {
                return result.HitPosition;
            }
            else
            {
                // With no hit, the reticle sits at the far end of the 1000-unit ray, so it still
                // marks the view direction.
                return CamCoords + (dir * dist);
            }
        }

        private static Vector2 World3DToScreen2D(Vector3 pos)
        {

            OutputArgument x = new OutputArgument();
            OutputArgument y = new OutputArgument();
            Function.Call<bool>((Hash)0x34E82F05DF2974F5, pos.X, pos.Y, pos.Z, x, y);
            return new Vector2(x.GetResult<float>(), y.GetResult<float>());

        }

        private static void DrawReticle()
        {
            Vector3 hitCoords = RayCast();
            Vector2 onScreen = World3DToScreen2D(hitCoords);
            float posX = onScreen.X;
            float posY = onScreen.Y;
            string txdDict = "srange_gen";
            string txd = "hits_dot";

            var res = Function.Call<Vector3>(Hash.GET_TEXTURE_RESOLUTION, txdDict, txd);
            // A fifth of the texture's share of the screen, so a 256-pixel-wide texture on a
            // 1920-pixel screen gives 256 / 1920 / 5 ≈ 0.027.
            float spriteWidth = (res.X / Screen.Resolution.Width) / 5;
            float spriteHeight = (res.Y / Screen.Resolution.Height) / 5;

            float Rotation = 0;

            if(Function.Call<bool>(Hash.HAS_STREAMED_TEXTURE_DICT_LOADED, txdDict))
            {
                Function.Call(Hash.DRAW_SPRITE, txdDict, txd, posX, posY, spriteWidth, spriteHeight, Rotation, col.R, col.G, col.B, col.A);
            }else
            {
                // No reticle is drawn until the dictionary has loaded, and the request is repeated
                // on each call until then.
                Function.Call(Hash.REQUEST_STREAMED_TEXTURE_DICT, txdDict, false);
            }
            
        }

        public static void Set()
        {
            Ped player = Game.Player.Character;
            int FOV = 70;
            float pitch = 80.0f;
            float forward = 0.2f;
            float side = -0.1f;
            AimCam.headCam = World.CreateCamera(player.Position, player.Rotation, FOV);
            Function.Call((Hash)0x149916F50C34A40D, AimCam.headCam, player, 39317, 10.0f, pitch, -10.0f, forward, side, 0.1f, true);
            Function.Call(Hash.SET_CAM_AFFECTS_AIMING, AimCam.headCam, false);
            AimCam.headCam.NearClip = 0.0f;
            isSet = true;
            World.RenderingCamera = AimCam.headCam;
            if (AimCam.timecyc == true)
            {
                Function.Call(Hash.SET_TIMECYCLE_MODIFIER, "scanline_cam_cheap");
                Function.Call(Hash.SET_TIMECYCLE_MODIFIER_STRENGTH, 1f);
            }
            if (AimCam.hideRadar == true)
            {
                Function.Call(Hash.DISPLAY_RADAR, false);
            }
        }

        public static void Reset()
        {
            Function.Call(Hash.SET_TIMECYCLE_MODIFIER_STRENGTH, 0.0f);
            World.RenderingCamera = null;
            // Destroys all script cameras, not only headCam, which Set creates again the next
            // time.
            World.DestroyAllCameras();
            isSet = false;
            Function.Call(Hash.DISPLAY_RADAR, true);
        }

    }
}
