/*
 * Turns a head-mounted camera on and off for the player on every game tick. The constructor reads
 * settings into static fields, then hooks a key handler that flips a persistent camera mode and a
 * tick handler that decides whether the camera should be shown. The tick handler drives HeadCamera
 * through its static isSet flag. It calls Set on the first tick the camera is wanted, Update on
 * each tick after that, and Reset once it is no longer wanted. The fields are static because
 * HeadCamera reads headCam and the settings directly.
 */
using System;
using GTA;
using GTA.UI;
using System.Windows.Forms;
using GTA.Native;

namespace AimCam
{
    public class AimCam : Script
    {
        public static Camera headCam;
        public static bool timecyc;
        public static bool constantCamera;
        public static bool onAim;
        public static bool hideRadar;
        public static int toggleKey;
        public AimCam()
        {
            Load();
            this.Tick += new EventHandler(onTick);
            this.KeyDown += new KeyEventHandler(onKeyDown);
        }

        void Load()
        {
            timecyc = Settings.GetValue("GENERAL", "camEffect", false);
            onAim = Settings.GetValue("GENERAL", "activateOnAim", false);
            hideRadar = Settings.GetValue("GENERAL", "hideRadar", true);
            // The stored value is used as a game control index in the control natives, not as a
            // Windows key code.
            toggleKey = Settings.GetValue("CONTROLS", "toggleKey", 27);
            HeadCamera.reticle = Settings.GetValue("GENERAL", "drawReticle", true);
        }

        void onKeyDown(object sender, KeyEventArgs e)
        {
            // The key event only triggers the check, and the toggle happens only when the
            // configured game control was just pressed, whichever key raised the event.
            if (Function.Call<bool>(Hash.IS_CONTROL_JUST_PRESSED, 0, toggleKey))
            {
                constantCamera = !constantCamera;
            }
        }

        void onTick(object sender, EventArgs e)
        {
            Ped player = Game.Player.Character;

            if (player != null)
            {
                if (player.IsOnFoot)
                {
                    // With activateOnAim set and the persistent mode off, the camera exists only
                    // while control 25 is held, and releasing it resets the camera on the next
                    // tick.
                    if (!constantCamera && onAim)
                    {
                        if (Function.Call<bool>(Hash.IS_CONTROL_PRESSED, 0, 25))
                        {
                            if (!HeadCamera.isSet)
                            {
                                HeadCamera.Set();
                            }
                            else
                            {
                                HeadCamera.Update();
                            }
                        }
                        else
                        {
                            if (HeadCamera.isSet)
                            {
                                HeadCamera.Reset();
                            }
                        }
                    }
                    else
                    {
                        // If both the persistent mode and activateOnAim are off, this branch only
                        // tears down a camera that is still set.
                        if (constantCamera)
                        {
                            if (!HeadCamera.isSet)
                            {
                                HeadCamera.Set();
                            }
                            else
                            {
                                HeadCamera.Update();
                            }
                        }
                        else
                        {
                            if (HeadCamera.isSet)
                            {
                                HeadCamera.Reset();
                            }
                        }
                    }
                    
                }
                else
                {
                    // Leaving foot tears the camera down, and it is set up again on the first
                    // qualifying tick after the player is back on foot.
                    if(HeadCamera.isSet)
                    {
                        HeadCamera.Reset();
                    }
                }
            }
        }
    }

    
}
