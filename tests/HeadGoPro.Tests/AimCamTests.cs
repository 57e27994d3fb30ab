/*
 * Drives AimCam.AimCam through the stubs. Each test writes an ini next to the assembly, constructs
 * the script and runs frames that raise KeyDown and then Tick. A Function.Handler records every
 * native call and answers the queries from this class's fields. Assertions then read the recorded
 * calls, World.Cameras, World.RenderingCamera and Audio.Flags. The constructor resets
 * constantCamera, HeadCamera and the audio flags first, so that each test starts from the same
 * static state.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using AimCam;
using GTA;
using GTA.Math;
using GTA.Native;
using Xunit;
using static AimCam.AimCam;

// AimCam and HeadCamera keep static state: one class, so the tests don't run in parallel.
public class AimCamTests
{
    /// <summary>
    /// Every native call in order with its arguments; Called filters it by hash.
    /// </summary>
    readonly List<(Hash, object[])> calls = new List<(Hash, object[])>();
    /// <summary>
    /// This also installs the Ped as the game's character. It starts on foot, and
    /// LeavingFootResetsTheCamera clears that flag.
    /// </summary>
    readonly Ped player = Game.Player.Character = new Ped { IsOnFoot = true };
    bool justPressed, aimHeld;
    Vector3 camRot = new Vector3(-45, 0, 0);
    Script script;

    public AimCamTests()
    {
        constantCamera = false;
        HeadCamera.Reset();
        Audio.Flags.Clear();
        Function.Handler = (hash, args) =>
        {
            calls.Add((hash, args));
            // Five-argument calls are treated as world-to-screen projection and echo the world Y
            // and Z as screen x and y. The reticle test sees those values reach DRAW_SPRITE.
            if (args.Length == 5)
            {
                ((OutputArgument)args[3]).Value = args[1];
                ((OutputArgument)args[4]).Value = args[2];
            }
            switch (hash)
            {
                case Hash.IS_CONTROL_JUST_PRESSED: return justPressed && (int)args[1] == toggleKey;
                case Hash.IS_CONTROL_PRESSED: return aimHeld && (int)args[1] == 25;
                case Hash.GET_GAMEPLAY_CAM_COORD: return new Vector3(0, 0, 10);
                case Hash.GET_GAMEPLAY_CAM_ROT: return camRot;
                case Hash.GET_TEXTURE_RESOLUTION: return new Vector3(64, 32, 0);
                // Loaded only once a request has been recorded, so the first aiming frame requests
                // the texture and a later frame draws it.
                case Hash.HAS_STREAMED_TEXTURE_DICT_LOADED: return Called(Hash.REQUEST_STREAMED_TEXTURE_DICT).Any();
            }
            return null;
        };
    }

    void Start(string ini)
    {
        // The stub Script constructor reads this file, so it must be written before the script is
        // constructed.
        File.WriteAllText(Path.ChangeExtension(typeof(AimCam.AimCam).Assembly.Location, ".ini"), ini);
        script = new AimCam.AimCam();
    }

    void Frame(bool key = false)
    {
        justPressed = key;
        // KeyDown fires every frame. Whether the toggle happens depends only on justPressed,
        // answered through IS_CONTROL_JUST_PRESSED.
        script.RaiseKeyDown(new KeyEventArgs(Keys.Up));
        script.RaiseTick();
    }

    List<object[]> Called(Hash hash) => calls.Where(c => c.Item1 == hash).Select(c => c.Item2).ToList();

    [Fact]
    public void SettingsComeFromTheIniElseTheDefault()
    {
        // timecyc is set to true first, so finding it false afterwards shows that construction
        // overwrote it, here with the default, because the ini omits it.
        timecyc = true;
        Start("[GENERAL]\nhideRadar=false\ndrawReticle=false\n[CONTROLS]\ntoggleKey=44");
        Assert.False(hideRadar || HeadCamera.reticle || timecyc);
        Assert.Equal(44, toggleKey);
    }

    [Fact]
    public void ToggleKeyTurnsTheCameraOnAndOff()
    {
        aimHeld = true;
        Start("");
        Frame();
        Assert.Null(World.RenderingCamera);
        // A key frame creates exactly one camera and makes it render; the next key frame destroys
        // it.
        Frame(key: true);
        Camera cam = Assert.Single(World.Cameras);
        Assert.Same(cam, World.RenderingCamera);
        Assert.Equal(new object[] { cam, player, 39317 }, Called((Hash)0x149916F50C34A40D)[0].Take(3));
        Assert.Equal(new object[] { cam, false }, Called(Hash.SET_CAM_AFFECTS_AIMING)[0]);
        Frame(key: true);
        Assert.Null(World.RenderingCamera);
        Assert.Empty(World.Cameras);
    }

    [Fact]
    public void ActivateOnAimSetsTheCameraWhileAimIsHeld()
    {
        aimHeld = true;
        Start("[GENERAL]\nactivateOnAim=true");
        Frame();
        Frame();
        Assert.Single(World.Cameras);
        aimHeld = false;
        Frame();
        Assert.Null(World.RenderingCamera);
    }

    [Fact]
    public void LeavingFootResetsTheCamera()
    {
        Start("");
        Frame(key: true);
        player.IsOnFoot = false;
        Frame();
        Assert.Null(World.RenderingCamera);
    }

    [Fact]
    public void CamEffectAndHideRadarFollowTheCamera()
    {
        Start("[GENERAL]\ncamEffect=true");
        Frame(key: true);
        Frame(key: true);
        Assert.Equal("scanline_cam_cheap", Called(Hash.SET_TIMECYCLE_MODIFIER).Single()[0]);
        // Strength 1 on switching on and 0 on switching off, while the radar is hidden and then
        // shown again.
        Assert.Equal(new object[] { 1f, 0f }, Called(Hash.SET_TIMECYCLE_MODIFIER_STRENGTH).Select(a => a[0]));
        Assert.Equal(new object[] { false, true }, Called(Hash.DISPLAY_RADAR).Select(a => a[0]));
    }

    [Fact]
    public void EachFrameForcesSniperAudioAndDrawsTheReticleWhileAiming()
    {
        Start("");
        Frame(key: true);
        Frame();
        Assert.True(Audio.Flags[AudioFlags.ForceSniperAudio]);
        Assert.Single(Called((Hash)0xDE2EF5DA284CC8DF));
        player.IsAiming = true;
        Frame();
        Assert.Equal(new object[] { "srange_gen", false }, Called(Hash.REQUEST_STREAMED_TEXTURE_DICT).Single());
        Frame();
        // Sprite size is the 64 by 32 texture resolution divided by the 1920 by 1080 screen and
        // then by 5, for example 64 / 1920 / 5 = 0.00667.
        Assert.Equal(new object[] { "srange_gen", "hits_dot", 10f, 0f, 64f / 1920 / 5, 32f / 1080 / 5, 0f, (byte)248, (byte)248, (byte)255, (byte)255 },
            Called(Hash.DRAW_SPRITE).Single());
        player.IsAiming = false;
        player.IsReloading = true;
        camRot = new Vector3(45, 0, 0);
        Frame();
        // Reloading without aiming still draws, and pitching the camera up to 45 degrees moves the
        // drawn point; its x is compared to two decimal places.
        Assert.Equal(717.107, (float)Called(Hash.DRAW_SPRITE)[1][3], 2);
    }
}
