// Stand-in for Unity's engine (UnityEngine): time, input, layers, resources, application settings and
// logging, plus Host, the one class through which the host program (the example, the tests) does what
// the Unity player would do: run frames, build scenes, mark prefabs, set input, fill the layer table.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Host
    {
        internal static readonly Dictionary<string, Action> s_SceneBuilders = new Dictionary<string, Action>();
        internal static readonly Dictionary<string, Object> s_Resources = new Dictionary<string, Object>();

        /// <summary>Exceptions that messages and coroutines threw; the engine logs them and goes on, as Unity does.</summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();

        /// <summary>Set by Application.Quit.</summary>
        public static bool QuitRequested { get; internal set; }

        /// <summary>Destroys every object and puts the engine back as it starts, builders and resources forgotten.</summary>
        public static void Reset()
        {
            Runtime.Clear();
            Physics.Reset();
            s_SceneBuilders.Clear();
            s_Resources.Clear();
            SceneManager.Reset();
            Time.Reset();
            Input.Reset();
            LayerMask.Reset();
            Random.InitState(0);
            Application.dataPath = ".";
            Application.targetFrameRate = -1;
            Screen.width = 1920;
            Screen.height = 1080;
            QuitRequested = false;
            Exceptions.Clear();
        }

        public static void RegisterScene(string sceneName, Action builder) { s_SceneBuilders[sceneName] = builder; }
        public static void RegisterResource(string path, Object asset) { s_Resources[path] = asset; }
        public static void SetLayer(int layer, string layerName) { LayerMask.s_Names[layer] = layerName; }
        public static void SetDataPath(string path) { Application.dataPath = path; }

        /// <summary>Marks an object and its children as a prefab asset: no messages, not found, kept across loads.</summary>
        public static void MarkPrefab(GameObject prefab)
        {
            prefab.m_IsPrefab = true;
            foreach (Transform child in prefab.transform.GetComponentsInChildren<Transform>(true))
            {
                child.gameObject.m_IsPrefab = true;
            }
            prefab.m_ActiveSelf = true;
        }

        /// <summary>A mixer whose exposed parameters are those named (0 dB each).</summary>
        public static Audio.AudioMixer CreateMixer(string mixerName, params string[] exposedParameters)
        {
            Audio.AudioMixer mixer = new Audio.AudioMixer();
            mixer.name = mixerName;
            foreach (string parameter in exposedParameters)
            {
                mixer.Expose(parameter);
            }
            return mixer;
        }

        /// <summary>The clips PlayOneShot started on a source, with their volume scales.</summary>
        public static List<KeyValuePair<AudioClip, float>> OneShots(AudioSource source) { return source.m_OneShots; }

        /// <summary>The value Input.GetAxis returns until it is set again.</summary>
        public static void SetAxis(string axisName, float value) { Input.s_Axes[axisName] = value; }

        /// <summary>A key that Input.GetKeyDown reports as pressed during the next frame.</summary>
        public static void PressKey(string key) { Input.s_KeysDown.Add(key); }

        public static void Frame() { Frame(1.0f / 60); }
        public static void Frame(float deltaTime) { Runtime.Frame(deltaTime); }

        public static void Frames(int count)
        {
            for (int i = 0; i < count; i++)
            {
                Frame();
            }
        }

        /// <summary>Runs frames until the condition holds or the real (unscaled) seconds run out; true if it held.</summary>
        public static bool RunUntil(Func<bool> condition, float seconds)
        {
            float end = Time.realtimeSinceStartup + seconds;
            while (!condition())
            {
                if (Time.realtimeSinceStartup >= end)
                {
                    return false;
                }
                Frame();
            }
            return true;
        }

        public static void RunFor(float seconds)
        {
            RunUntil(() => false, seconds);
        }
    }

    public static class Time
    {
        internal static float m_Time;
        internal static float m_DeltaTime;

        public static float time { get { return Runtime.s_InFixedStep ? fixedTime : m_Time; } }
        public static float deltaTime { get { return Runtime.s_InFixedStep ? fixedDeltaTime : m_DeltaTime; } }
        public static float fixedTime { get; internal set; }
        public static float fixedDeltaTime { get; set; }
        public static float timeScale { get; set; }
        /// <summary>
        /// This is read-only in this stub and fixed at a third of a second by Reset, whereas Unity
        /// lets scripts set it.
        /// </summary>
        public static float maximumDeltaTime { get; private set; }
        public static int frameCount { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float realtimeSinceStartup { get; internal set; }

        static Time() { Reset(); }

        internal static void Reset()
        {
            m_Time = 0;
            m_DeltaTime = 0;
            fixedTime = 0;
            fixedDeltaTime = 0.02f;
            timeScale = 1;
            maximumDeltaTime = 1.0f / 3;
            frameCount = 0;
            unscaledDeltaTime = 0;
            realtimeSinceStartup = 0;
        }
    }

    public static class Application
    {
        public static string dataPath { get; internal set; } = ".";
        public static int targetFrameRate { get; set; } = -1;
        /// <summary>
        /// This only sets Host.QuitRequested. Unlike Unity's player, nothing closes, and frames go
        /// on if the host keeps running them.
        /// </summary>
        public static void Quit() { Host.QuitRequested = true; }
    }

    public static class Resources
    {
        public static Object Load(string path)
        {
            Object asset;
            return Host.s_Resources.TryGetValue(path, out asset) ? asset : null;
        }

        public static T Load<T>(string path) where T : Object { return Load(path) as T; }
    }

    public static class Input
    {
        internal static readonly Dictionary<string, float> s_Axes = new Dictionary<string, float>();
        internal static readonly HashSet<string> s_KeysDown = new HashSet<string>();

        /// <summary>
        /// An axis that was never set gives 0 here, whereas Unity throws for an axis that is not
        /// set up.
        /// </summary>
        public static float GetAxis(string axisName)
        {
            float value;
            return s_Axes.TryGetValue(axisName, out value) ? value : 0;
        }

        public static bool GetKeyDown(string name) { return s_KeysDown.Contains(name); }

        internal static void EndFrame() { s_KeysDown.Clear(); }

        internal static void Reset()
        {
            s_Axes.Clear();
            s_KeysDown.Clear();
        }
    }

    [Serializable]
    public struct LayerMask
    {
        internal static readonly Dictionary<int, string> s_Names = new Dictionary<int, string>();
        public int value;

        static LayerMask() { Reset(); }

        internal static void Reset()
        {
            s_Names.Clear();
            s_Names[0] = "Default";
            s_Names[1] = "TransparentFX";
            s_Names[2] = "Ignore Raycast";
            s_Names[4] = "Water";
            s_Names[5] = "UI";
        }

        public static implicit operator int(LayerMask mask) { return mask.value; }
        public static implicit operator LayerMask(int value) { return new LayerMask { value = value }; }

        public static int NameToLayer(string layerName)
        {
            foreach (KeyValuePair<int, string> entry in s_Names)
            {
                if (entry.Value == layerName)
                {
                    return entry.Key;
                }
            }
            return -1;
        }

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string layerName in layerNames)
            {
                int layer = NameToLayer(layerName);
                if (layer >= 0)
                {
                    mask |= 1 << layer;
                }
            }
            return mask;
        }
    }

    public static class Screen
    {
        /// <summary>
        /// The host can set these here, while Unity's Screen.width and Screen.height are read-only.
        /// </summary>
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
        public static void LogError(object message) { Console.WriteLine("Error: " + message); }

        public static void LogException(Exception exception)
        {
            Host.Exceptions.Add(exception);
            Console.WriteLine("Exception: " + exception);
        }

        /// <summary>
        /// This draws nothing in this stub, whereas Unity draws the line in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end) { }
    }

    public static class Gizmos
    {
        /// <summary>
        /// This draws nothing in this stub, unlike Unity.
        /// </summary>
        public static void DrawLine(Vector3 from, Vector3 to) { }
    }
}

namespace UnityEngine.SceneManagement
{
    using UnityEngine.Events;

    public struct Scene
    {
        private readonly string m_Name;
        internal Scene(string name) { m_Name = name; }
        public string name { get { return m_Name ?? ""; } }
    }

    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    public static class SceneManager
    {
        internal static Scene s_ActiveScene = new Scene("");
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        internal static void Reset()
        {
            s_ActiveScene = new Scene("");
            sceneLoaded = null;
        }

        internal static void RaiseSceneLoaded()
        {
            if (sceneLoaded != null)
            {
                sceneLoaded(s_ActiveScene, LoadSceneMode.Single);
            }
        }

        public static Scene GetActiveScene() { return s_ActiveScene; }

        /// <summary>Loads on the next frame: the old scene's objects go, the host's builder makes the new ones.</summary>
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            Runtime.s_SceneLoads.Enqueue(sceneName);
            return new AsyncOperation();
        }
    }
}
