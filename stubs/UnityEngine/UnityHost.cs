// The host's side of the Unity stand-in: plays the editor/player for the example and the tests (frames, input, scenes, reset).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class UnityHost
    {
        public const float FrameTime = 1f / 30f;
        public static readonly List<string> Logs = new List<string>();
        public static bool QuitRequested { get; internal set; }
        static bool quitSent;
        public static bool IsEditor { set { Application.isEditor = value; } }
        public static bool IsDebugBuild { set { Debug.isDebugBuild = value; } }
        public static string DataPath { set { Application.dataPath = value; } }
        public static string PersistentDataPath { get { return Application.persistentDataPath; } set { Application.persistentDataPath = value; PlayerPrefs.Forget(); } }
        static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();
        static readonly HashSet<string> captions = new HashSet<string>();

        public static void Reset()
        {
            Engine.Reset();
            SceneManager.Reset();
            Physics.Reset();
            Logs.Clear();
            pressed.Clear(); Input.held.Clear(); Input.down.Clear();
            captions.Clear(); GUILayout.pressed.Clear(); NextFrame.Clear();
            Time.time = Time.deltaTime = 0f; Time.frameCount = 0;
            QuitRequested = quitSent = false;
            IsEditor = IsDebugBuild = false;
            PersistentDataPath = Path.Combine(Path.GetTempPath(), "unityhost-" + Guid.NewGuid().ToString("N"));
            DataPath = PersistentDataPath;
            Random.InitState(0);
        }

        internal static void Logged(LogType type, string text) { Logs.Add(text); }

        public static void AddScene(string name, Action builder) { Engine.sceneBuilders[name] = builder; }

        public static void LoadScene(string name)
        {
            SceneManager.LoadScene(name);
            Engine.EndOfFrame();
        }

        public static void Build(Action builder)
        {
            Engine.deferred++;
            try { builder(); }
            finally { Engine.EndDefer(); }
        }

        public static GameObject AsPrefab(GameObject go)
        {
            go.isAsset = true;
            Engine.RefreshTree(go.transform);
            return go;
        }

        public static void Press(KeyCode key) { pressed.Add(key); }
        public static void Hold(KeyCode key, bool held) { if (held) Input.held.Add(key); else Input.held.Remove(key); }

        public static bool Press(string name)
        {
            var control = Engine.objects.Where(g => g.activeInHierarchy && (g.name == name || g.GetComponentInChildren<Text>()?.text == name))
                .Select(g => g.GetComponent<Selectable>()).FirstOrDefault(s => s is Button || s is Toggle);
            if (control != null) return control.Press();
            captions.Add(name);
            return false;
        }

        public static void Frame()
        {
            foreach (var key in pressed) { Input.down.Add(key); Input.held.Add(key); }
            GUILayout.pressed.UnionWith(captions);
            captions.Clear();
            Time.deltaTime = FrameTime;
            Time.time += FrameTime;
            Time.frameCount++;
            Engine.Frame();
            if (QuitRequested && !quitSent) { quitSent = true; Broadcast("OnApplicationQuit"); }
            foreach (var key in pressed) Input.held.Remove(key);
            pressed.Clear();
            Input.down.Clear();
            GUILayout.pressed.Clear();
        }

        public static void Pause(bool paused) { Broadcast("OnApplicationPause", paused); }

        static void Broadcast(string message, params object[] args)
        {
            foreach (var b in Engine.behaviours.ToArray()) if (Engine.IsLive(b)) Engine.Send(b, message, args);
        }

        public static void Run(float seconds)
        {
            for (int i = Mathf.RoundToInt(seconds / FrameTime); i > 0 && !QuitRequested; i--) Frame();
        }
    }

    internal static class NextFrame
    {
        static List<Action> actions = new List<Action>();
        internal static void Add(Action action) { actions.Add(action); }
        internal static void Clear() { actions.Clear(); }
        internal static void Run()
        {
            var due = actions;
            actions = new List<Action>();
            foreach (var action in due)
            {
                try { action(); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }
    }
}
