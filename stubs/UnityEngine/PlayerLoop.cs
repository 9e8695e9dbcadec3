// Stand-in for Unity's engine (UnityEngine): the player loop, scenes, time, keyboard input and logging.
// Not Unity: a host (examples/Player, the tests) registers the scenes as code that builds them and
// runs one frame a call, giving the keys held in that frame as words (KeyCode names, and the
// controller words that the XboxCtrlrInput stand-in reads).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace UnityEngine
{
    public static class PlayerLoop
    {
        static readonly List<(string name, Action build)> scenes = new List<(string, Action)>();
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<(float due, MonoBehaviour target, string method)> invokes = new List<(float, MonoBehaviour, string)>();
        internal static readonly List<Object> pendingDestroys = new List<Object>();
        internal static int? pendingLevel;

        /// Set by Application.Quit; the host stops when it reads it.
        public static bool QuitRequested { get; internal set; }

        /// Clears the world, registers the scenes in build order and loads scene 0.
        public static void Begin(params (string name, Action build)[] buildOrder)
        {
            foreach (var o in objects.ToList()) o.Kill();
            scenes.Clear();
            scenes.AddRange(buildOrder);
            invokes.Clear();
            pendingDestroys.Clear();
            pendingLevel = null;
            QuitRequested = false;
            Input.Hold(new string[0]);
            Load(0);
        }

        /// Runs one frame: Start, Update, due Invokes, OnGUI, then pending Destroys and level load.
        public static void Frame(params string[] heldKeys)
        {
            Time.frameCount++;
            Time.time += Time.deltaTime;
            Input.Hold(heldKeys);

            List<MonoBehaviour> starting;
            while ((starting = behaviours.Where(b => !b.started && b.gameObject.activeInHierarchy).ToList()).Count > 0)
                foreach (var behaviour in starting)
                {
                    behaviour.started = true;
                    behaviour.Send("Start");
                }

            foreach (var behaviour in Running()) behaviour.Send("Update");

            foreach (var call in invokes.Where(i => i.due <= Time.time).ToList())
            {
                invokes.Remove(call);
                if (call.target) call.target.Send(call.method);
            }

            GUI.boxes.Clear();
            foreach (var behaviour in Running()) behaviour.Send("OnGUI");

            foreach (var target in pendingDestroys.ToList())
                if (target is GameObject gameObject) gameObject.Kill();
                else ((Component)target).Kill();
            pendingDestroys.Clear();

            if (pendingLevel is int level)
            {
                pendingLevel = null;
                foreach (var root in objects.Where(o => o.transform.parent == null && !o.kept).ToList()) root.Kill();
                Load(level);
            }
        }

        static List<MonoBehaviour> Running() => behaviours.Where(b => b.started && b.gameObject.activeInHierarchy).ToList();

        static void Load(int level)
        {
            Application.loadedLevel = level;
            Application.loadedLevelName = scenes[level].name;
            scenes[level].build();
        }

        internal static int SceneIndex(string name) => scenes.FindIndex(s => s.name == name);
    }

    public static class Application
    {
        public static int loadedLevel { get; internal set; }
        public static string loadedLevelName { get; internal set; }

        /// Loads the level at the end of the frame.
        public static void LoadLevel(int index) => PlayerLoop.pendingLevel = index;

        public static void LoadLevel(string name)
        {
            var index = PlayerLoop.SceneIndex(name);
            if (index < 0) Debug.Log("Level '" + name + "' couldn't be loaded: it is not in the build.");
            else LoadLevel(index);
        }

        public static void Quit() => PlayerLoop.QuitRequested = true;
    }

    public static class Time
    {
        public static float deltaTime => 0.25f;
        public static float time { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public static class Screen
    {
        public static int width => 1280;
        public static int height => 720;
    }

    public enum KeyCode { Return, KeypadEnter, Space, Escape, UpArrow, DownArrow, LeftArrow, RightArrow, A, D, S, W, F12, RightControl }

    /// Unity's default Input Manager: keys, the Submit and Cancel buttons and the
    /// Horizontal and Vertical axes (-1, 0 or 1).
    public static class Input
    {
        static HashSet<string> held = new HashSet<string>(), heldBefore = new HashSet<string>();

        static readonly Dictionary<string, KeyCode[]> buttons = new Dictionary<string, KeyCode[]>
        {
            ["Submit"] = new[] { KeyCode.Return, KeyCode.KeypadEnter, KeyCode.Space },
            ["Cancel"] = new[] { KeyCode.Escape },
            ["Horizontal-"] = new[] { KeyCode.LeftArrow, KeyCode.A },
            ["Horizontal+"] = new[] { KeyCode.RightArrow, KeyCode.D },
            ["Vertical-"] = new[] { KeyCode.DownArrow, KeyCode.S },
            ["Vertical+"] = new[] { KeyCode.UpArrow, KeyCode.W },
        };

        internal static void Hold(IEnumerable<string> words)
        {
            heldBefore = held;
            held = new HashSet<string>(words);
        }

        internal static bool Held(string word) => held.Contains(word);
        internal static bool HeldBefore(string word) => heldBefore.Contains(word);

        /// The value of a held word of the form `name=value`, else 0.
        internal static float Value(string name) =>
            held.Where(w => w.StartsWith(name + "=")).Select(w => float.Parse(w.Substring(name.Length + 1), CultureInfo.InvariantCulture)).FirstOrDefault();

        public static bool GetKey(KeyCode key) => Held(key.ToString());
        public static bool GetKeyDown(KeyCode key) => Held(key.ToString()) && !HeldBefore(key.ToString());
        public static bool GetButton(string buttonName) => buttons[buttonName].Any(GetKey);
        public static float GetAxis(string axisName) => (GetButton(axisName + "+") ? 1 : 0) - (GetButton(axisName + "-") ? 1 : 0);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.Error.WriteLine(message);

        /// Draws nothing, as in a built player.
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
    }
}
