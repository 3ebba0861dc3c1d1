// Stand-in for Unity: logging, time, input, quitting, resources, sound and the UI's state.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogWarning(object message)
        {
            Console.WriteLine(message);
        }
    }

    public static class Time
    {
        /// <summary>
        /// The real time in seconds since the last frame.
        /// </summary>
        public static float deltaTime { get; internal set; }
    }

    public static class Application
    {
        /// <summary>
        /// Calls OnApplicationQuit on the scene's components and ends the frame loop.
        /// </summary>
        public static void Quit()
        {
            foreach (Component component in Engine.scene.SelectMany(o => o.components).ToList())
            {
                Engine.Send(component, "OnApplicationQuit");
            }
            Engine.hasQuit = true;
        }
    }

    public enum KeyCode
    {
        Escape
    }

    /// <summary>
    /// The phone's sensors and keys; the host program sets the readings and presses the keys.
    /// </summary>
    public static class Input
    {
        static HashSet<KeyCode> pressed = new HashSet<KeyCode>();
        static HashSet<KeyCode> down = new HashSet<KeyCode>();

        public static Gyroscope gyro { get; } = new Gyroscope();
        public static Vector3 acceleration { get; set; }

        /// <summary>
        /// True during the one frame after the key was pressed.
        /// </summary>
        public static bool GetKeyDown(KeyCode key)
        {
            return down.Contains(key);
        }

        public static void Press(KeyCode key)
        {
            pressed.Add(key);
        }

        internal static void NextFrame()
        {
            down = pressed;
            pressed = new HashSet<KeyCode>();
        }
    }

    public class Gyroscope
    {
        public bool enabled { get; set; }
        public Vector3 userAcceleration { get; set; }
    }

    public static class Resources
    {
        /// <summary>
        /// An object named after the file Resources/path.* beside the program, or null.
        /// </summary>
        public static T Load<T>(string path) where T : Object, new()
        {
            string folder = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path));
            string file = Directory.Exists(folder) ? Directory.GetFiles(folder, Path.GetFileName(path) + ".*").FirstOrDefault() : null;
            return file == null ? null : new T { name = Path.GetFileNameWithoutExtension(file) };
        }
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position)
        {
            Console.WriteLine("Playing " + clip.name + " at " + position);
        }
    }

    public class Sprite : Object
    {
    }

    public class Canvas : Behaviour
    {
    }
}

namespace UnityEngine.UI
{
    public class Text : MonoBehaviour
    {
        public string text { get; set; }
    }

    public class Image : MonoBehaviour
    {
        public Color color { get; set; }
        public Sprite sprite { get; set; }
    }
}
