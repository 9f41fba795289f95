// A stand-in for Unity's engine, not Unity: the frame loop that the host runs, Input with setters
// for the host, scene loading through the host's loader, and Application.Quit.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>Stand-in only: the host runs one frame a call, as Unity's player loop does.</summary>
    public static class Engine
    {
        /// <summary>
        /// Awake for each behaviour newly active in the hierarchy, Start before its first Update,
        /// then Update and OnGUI for each active started one. Objects made during the frame join
        /// the next one. A requested scene loads at the end.
        /// </summary>
        public static void RunFrame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            List<MonoBehaviour> behaviours = GameObject.All.ToList().SelectMany(g => g.components.OfType<MonoBehaviour>().ToList()).ToList();
            foreach (MonoBehaviour b in behaviours.Where(b => Live(b) && !b.awoken))
            {
                b.awoken = true;
                b.Call("Awake");
            }
            foreach (MonoBehaviour b in behaviours.Where(b => Live(b) && b.awoken && !b.started))
            {
                b.started = true;
                b.Call("Start");
            }
            foreach (MonoBehaviour b in behaviours.Where(b => Live(b) && b.started))
                b.Call("Update");
            GUI.Controls.Clear();
            foreach (MonoBehaviour b in behaviours.Where(b => Live(b) && b.started))
                b.Call("OnGUI");
            Input.EndFrame();
            SceneManagement.SceneManager.EndFrame();
        }

        static bool Live(MonoBehaviour b) => b && b.gameObject.activeInHierarchy;
    }

    public static class Input
    {
        static readonly bool[] held = new bool[3], wentDown = new bool[3];
        static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();

        /// <summary>Set by the host, in screen pixels from the bottom left.</summary>
        public static Vector3 mousePosition { get; set; }

        public static bool GetMouseButton(int button) => held[button];
        public static bool GetMouseButtonDown(int button) => wentDown[button];
        public static bool GetKey(KeyCode key) => keys.Contains(key);

        /// <summary>Stand-in only: the host presses or releases a button before a frame.</summary>
        public static void SetMouseButton(int button, bool pressed)
        {
            wentDown[button] |= pressed && !held[button];
            held[button] = pressed;
        }

        /// <summary>Stand-in only: the host presses or releases a key before a frame.</summary>
        public static void SetKey(KeyCode key, bool pressed)
        {
            if (pressed)
                keys.Add(key);
            else
                keys.Remove(key);
        }

        internal static void EndFrame() => Array.Clear(wentDown, 0, wentDown.Length);
    }

    public static class Application
    {
        /// <summary>Stand-in only: set by Quit, so the host ends its run.</summary>
        public static bool HasQuit { get; private set; }

        /// <summary>The host always runs the game, never the editor.</summary>
        public static bool isPlaying => true;

        public static void Quit()
        {
            HasQuit = true;
            Console.WriteLine("quit");
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        static string pending;

        /// <summary>Stand-in only: the host's loader, which builds a scene from its name.</summary>
        public static Action<string> Loader;

        /// <summary>Loads at the end of the frame, after every object of the old scene is destroyed.</summary>
        public static void LoadScene(string sceneName) => pending = sceneName;

        internal static void EndFrame()
        {
            string sceneName = pending;
            if (sceneName == null)
                return;
            pending = null;
            GameObject.All.ToList().ForEach(Object.Destroy);
            Console.WriteLine("scene " + sceneName);
            Loader?.Invoke(sceneName);
        }
    }
}
