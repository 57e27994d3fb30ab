// A plain stand-in of GTA V with ScriptHookVDotNet v3: only what HeadGoPro calls; the host sets the rest.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using GTA.Math;

namespace GTA
{
    public abstract class Script
    {
        public event EventHandler Tick;
        public event KeyEventHandler KeyDown;
        public readonly ScriptSettings Settings;

        protected Script() => Settings = new ScriptSettings(Path.ChangeExtension(GetType().Assembly.Location, ".ini"));
        public void RaiseTick() => Tick?.Invoke(this, EventArgs.Empty);
        public void RaiseKeyDown(KeyEventArgs e) => KeyDown?.Invoke(this, e);
    }

    public class ScriptSettings
    {
        readonly Dictionary<string, string> values = new Dictionary<string, string>();

        public ScriptSettings(string path)
        {
            string section = "";
            foreach (string line in File.Exists(path) ? File.ReadAllLines(path) : new string[0])
            {
                string[] pair = line.Trim().Split('=');
                if (pair[0].StartsWith("["))
                {
                    section = pair[0];
                }
                else if (pair.Length == 2)
                {
                    values[section + pair[0].Trim()] = pair[1].Trim();
                }
            }
        }

        public T GetValue<T>(string section, string name, T defaultValue)
        {
            try
            {
                return (T)Convert.ChangeType(values["[" + section + "]" + name], typeof(T));
            }
            catch (SystemException)
            {
                return defaultValue;
            }
        }
    }

    public class Entity
    {
        public Vector3 Position, Rotation;
    }

    public class Ped : Entity
    {
        public bool IsOnFoot, IsAiming, IsReloading;
    }

    public class Player
    {
        public Ped Character;
    }

    public static class Game
    {
        public static readonly Player Player = new Player();
    }

    public class Camera
    {
        public float NearClip;
    }

    public enum IntersectFlags
    {
    }

    public struct RaycastResult
    {
        public bool DidHit;
        public Vector3 HitPosition;
    }

    public static class World
    {
        public static readonly List<Camera> Cameras = new List<Camera>();
        public static Camera RenderingCamera;

        /// <summary>
        /// Position, rotation and field of view are ignored in this stub, unlike ScriptHookVDotNet,
        /// which creates the camera with them.
        /// </summary>
        public static Camera CreateCamera(Vector3 position, Vector3 rotation, float fov)
        {
            Cameras.Add(new Camera());
            return Cameras[Cameras.Count - 1];
        }

        public static void DestroyAllCameras() => Cameras.Clear();

        // The world is empty but for flat ground at Z = 0.
        public static RaycastResult Raycast(Vector3 source, Vector3 target, IntersectFlags flags, Entity ignore)
        {
            float t = source.Z / (source.Z - target.Z);
            return new RaycastResult { DidHit = t >= 0 && t <= 1, HitPosition = source + (target + source * -1) * t };
        }
    }

    public enum AudioFlags
    {
        ForceSniperAudio
    }

    public static class Audio
    {
        public static readonly Dictionary<AudioFlags, bool> Flags = new Dictionary<AudioFlags, bool>();

        public static void SetAudioFlag(AudioFlags flag, bool toggle) => Flags[flag] = toggle;
    }
}

namespace GTA.Math
{
    public struct Vector3
    {
        public float X, Y, Z;

        public Vector3(float x, float y, float z) => (X, Y, Z) = (x, y, z);
        public void Normalize() => this = this * (1 / (float)System.Math.Sqrt(X * X + Y * Y + Z * Z));
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        public static Vector3 operator *(Vector3 a, float b) => new Vector3(a.X * b, a.Y * b, a.Z * b);
    }

    public struct Vector2
    {
        public float X, Y;

        public Vector2(float x, float y) => (X, Y) = (x, y);
    }
}

namespace GTA.Native
{
    public enum Hash : ulong
    {
        /// <summary>
        /// Members here take the values 0 upward, unlike ScriptHookVDotNet, where each member is
        /// the native's hash.
        /// </summary>
        IS_CONTROL_JUST_PRESSED, IS_CONTROL_PRESSED, GET_GAMEPLAY_CAM_COORD, GET_GAMEPLAY_CAM_ROT,
        GET_TEXTURE_RESOLUTION, HAS_STREAMED_TEXTURE_DICT_LOADED, DRAW_SPRITE, REQUEST_STREAMED_TEXTURE_DICT,
        SET_CAM_AFFECTS_AIMING, SET_TIMECYCLE_MODIFIER, SET_TIMECYCLE_MODIFIER_STRENGTH, DISPLAY_RADAR
    }

    public class OutputArgument
    {
        public object Value;
        public T GetResult<T>() => (T)(Value ?? default(T));
    }

    public static class Function
    {
        // Set by the host: (hash, arguments) -> result.
        public static Func<Hash, object[], object> Handler;

        public static void Call(Hash hash, params object[] arguments) => Handler?.Invoke(hash, arguments);
        public static T Call<T>(Hash hash, params object[] arguments) => (T)(Handler?.Invoke(hash, arguments) ?? default(T));
    }
}

namespace GTA.UI
{
    public static class Screen
    {
        /// <summary>
        /// Fixed at 1920 by 1080 in this stub, while ScriptHookVDotNet reports the game's actual
        /// resolution.
        /// </summary>
        public static Size Resolution = new Size(1920, 1080);
    }
}
