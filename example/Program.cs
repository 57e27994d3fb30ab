// An example host: plays GTA V with ScriptHookVDotNet for HeadGoPro, one frame a line of standard input.
using System;
using System.Linq;
using System.Windows.Forms;
using GTA;
using GTA.Math;
using GTA.Native;

static class Program
{
    // The gameplay camera: 10 m up, facing +Y, 10 degrees down.
    static readonly double Sin = Math.Sin(-10 * Math.PI / 180), Cos = Math.Cos(-10 * Math.PI / 180);

    static void Main()
    {
        // Creates one instance of each Script subclass in the assembly that holds AimCam.AimCam,
        // using its parameterless constructor. Each constructor reads its settings at this point.
        Script[] scripts = typeof(AimCam.AimCam).Assembly.GetTypes()
            .Where(t => t.IsSubclassOf(typeof(Script))).Select(t => (Script)Activator.CreateInstance(t)).ToArray();
        // The handler and the input loop share this one Ped, so the words on each line reach what
        // the scripts read.
        Ped player = Game.Player.Character = new Ped();
        bool requested = false, key = false;
        // Logs every native call by name, or in hex when the hash has no enum member. It answers
        // the calls it knows and returns null for the rest, which Call<T> turns into default(T).
        Function.Handler = (hash, args) =>
        {
            Console.WriteLine("  " + (Enum.IsDefined(typeof(Hash), hash) ? hash + "" : "0x" + hash.ToString("X"))
                + "(" + string.Join(", ", args) + ")");
            switch (hash)
            {
                case Hash.IS_CONTROL_JUST_PRESSED: return key && (int)args[1] == AimCam.AimCam.toggleKey;
                // True only for control 25, and only while the line holds "aim".
                case Hash.IS_CONTROL_PRESSED: return player.IsAiming && (int)args[1] == 25;
                case Hash.GET_GAMEPLAY_CAM_COORD: return new Vector3(0, 0, 10);
                case Hash.GET_GAMEPLAY_CAM_ROT: return new Vector3(-10, 0, 0);
                case Hash.GET_TEXTURE_RESOLUTION: return new Vector3(64, 64, 0);
                case Hash.HAS_STREAMED_TEXTURE_DICT_LOADED: return requested;
                // Once the first request is made, the dictionary counts as loaded on every later
                // frame.
                case Hash.REQUEST_STREAMED_TEXTURE_DICT: return requested = true;
                // Projects a world point to screen coordinates. It shifts the point down by the
                // camera height, and depth is its distance along the view tilted 10 degrees down.
                // For example, (0, 10, 10) gives depth 9.848 and screen y 0.5 - 0.5 * 1.736 /
                // 9.848 = 0.412, so it lies above centre.
                case (Hash)0x34E82F05DF2974F5:
                    float y = (float)args[1], z = (float)args[2] - 10;
                    double depth = y * Cos + z * Sin;
                    ((OutputArgument)args[3]).Value = (float)(0.5 + 0.5 * (float)args[0] / depth);
                    ((OutputArgument)args[4]).Value = (float)(0.5 - 0.5 * (z * Cos - y * Sin) / depth);
                    // A point at or behind the camera plane reports failure.
                    return depth > 0;
            }
            return null;
        };
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            // Each frame sets every flag afresh from its words, so a word left out clears its
            // flag.
            string[] words = line.Split(' ');
            key = words.Contains("key");
            player.IsAiming = words.Contains("aim");
            player.IsReloading = words.Contains("reload");
            player.IsOnFoot = !words.Contains("car");
            foreach (Script script in scripts)
            {
                // KeyDown is raised with Keys.Up on key frames. The toggle answer itself comes
                // from IS_CONTROL_JUST_PRESSED above.
                if (key)
                {
                    script.RaiseKeyDown(new KeyEventArgs(Keys.Up));
                }
                script.RaiseTick();
            }
            // Joining the dictionary prints each entry as a [flag, value] pair.
            Console.WriteLine(line + " -> camera " + (World.RenderingCamera != null ? "on" : "off")
                + ", audio flags " + string.Join(" ", Audio.Flags));
        }
    }
}
