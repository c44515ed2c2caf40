// Stand-in for the game engine's UnityEngine API: the host side (main loop, scenes, time, settings, log, clicks).
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Host
    {
        public static string ResourcesFolder = Environment.GetEnvironmentVariable("RESOURCES_DIR") ?? Path.Combine(AppContext.BaseDirectory, "Resources");
        public static string PlayerPrefsFile = Environment.GetEnvironmentVariable("PLAYERPREFS_FILE") ?? "playerprefs.json";
        public static NetworkReachability InternetReachability = Enum.TryParse(Environment.GetEnvironmentVariable("INTERNET_REACHABILITY"), out NetworkReachability reachability) ? reachability : NetworkReachability.ReachableViaLocalAreaNetwork;
        public static bool DebugBuild = Environment.GetEnvironmentVariable("DEBUG_BUILD") == "1";
        public static TextWriter LogWriter = Console.Error;
        public static event Action<string> Logged;
        public static event Action Resetting;

        internal const double Step = 1.0 / 60.0;
        internal static int frame;
        internal static double time;
        internal static bool building;
        internal static List<Component> pending = new List<Component>();
        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<Component> components = new List<Component>();
        internal static List<Coroutine> coroutines = new List<Coroutine>();
        internal static List<Invocation> invokes = new List<Invocation>();
        internal static List<Invocation> destroys = new List<Invocation>();
        internal static List<Invocation> posted = new List<Invocation>();
        internal static List<Touch> pendingTouches = new List<Touch>(), touches = new List<Touch>();
        internal static Scene activeScene;
        static Dictionary<string, SceneEntry> scenes = new Dictionary<string, SceneEntry>();
        static List<AsyncOperation> loads = new List<AsyncOperation>();

        class SceneEntry
        {
            public Scene scene;
            public Action build;
        }

        internal class Invocation
        {
            public Object target;
            public string method;
            public Action action;
            public double due;
            public int frame;
        }

        public static void Log(string line)
        {
            LogWriter?.WriteLine(line);
            Logged?.Invoke(line);
        }

        internal static void LogException(Exception e)
        {
            if (e is System.Reflection.TargetInvocationException && e.InnerException != null)
            {
                e = e.InnerException;
            }
            string at = (e.StackTrace ?? "").Split('\n')[0].Trim();
            Log("[exception] " + e.GetType().Name + ": " + e.Message + (at.Length > 0 ? " (" + at + ")" : ""));
        }

        public static void Reset()
        {
            foreach (GameObject go in objects.ToArray())
            {
                if (!go.destroyed && go.transform.parent is null)
                {
                    Life.DestroyNow(go);
                }
            }
            objects.Clear();
            components.Clear();
            pending.Clear();
            coroutines.Clear();
            invokes.Clear();
            destroys.Clear();
            posted.Clear();
            loads.Clear();
            pendingTouches.Clear();
            touches.Clear();
            Physics2D.Clear();
            building = false;
            frame = 0;
            time = 0;
            activeScene = default(Scene);
            SceneManager.Clear();
            Application.version = "1.0";
            Application.targetFrameRate = -1;
            Application.internetReachability = InternetReachability;
            Screen.width = 1125;
            Screen.height = 2436;
            Debug.isDebugBuild = DebugBuild;
            Random.InitState(0);
            PlayerPrefs.loaded = false;
            Resetting?.Invoke();
        }

        public static void RegisterScene(string name, int buildIndex, Action build)
        {
            scenes[name] = new SceneEntry { scene = new Scene(name, buildIndex), build = build };
        }

        internal static AsyncOperation RequestLoad(string name, int buildIndex)
        {
            foreach (SceneEntry e in scenes.Values)
            {
                if (e.scene.name == name || (name == null && e.scene.buildIndex == buildIndex))
                {
                    AsyncOperation op = new AsyncOperation { scene = e.scene.name };
                    loads.Add(op);
                    return op;
                }
            }
            Debug.LogError("Scene '" + (name ?? buildIndex.ToString()) + "' couldn't be loaded because it has not been added to the build settings");
            return null;
        }

        public static void LoadScene(int buildIndex)
        {
            AsyncOperation op = RequestLoad(null, buildIndex);
            if (op != null)
            {
                loads.Remove(op);
                DoLoad(op);
            }
        }

        static void DoLoad(AsyncOperation op)
        {
            SceneEntry entry = scenes[op.scene];
            foreach (GameObject go in objects.ToArray())
            {
                if (!go.destroyed && go.transform.parent is null && !go.keep)
                {
                    Life.DestroyNow(go);
                }
            }
            Scene old = activeScene;
            activeScene = entry.scene;
            building = true;
            pending.Clear();
            try
            {
                entry.build();
            }
            finally
            {
                building = false;
            }
            Life.AwakePending();
            RunDestroys();
            op.isDone = true;
            SceneManager.Raise(old, activeScene);
        }

        public static void Post(Action action)
        {
            posted.Add(new Invocation { action = action, due = time, frame = frame + 1 });
        }

        public static void Post(Action action, float delaySeconds)
        {
            posted.Add(new Invocation { action = action, due = time + delaySeconds, frame = frame + 1 });
        }

        internal static bool Due(Invocation i)
        {
            return frame >= i.frame && time + 1e-6 >= i.due;
        }

        public static void Frame()
        {
            frame++;
            time = frame * Step;
            foreach (Invocation p in posted.ToArray())
            {
                if (Due(p))
                {
                    posted.Remove(p);
                    try
                    {
                        p.action();
                    }
                    catch (Exception e)
                    {
                        LogException(e);
                    }
                }
            }
            touches.AddRange(pendingTouches);
            pendingTouches.Clear();
            for (bool again = true; again; )
            {
                again = false;
                foreach (Component c in components.ToArray())
                {
                    MonoBehaviour m = c as MonoBehaviour;
                    if (m != null && !m.started && m.awoken && m.isActiveAndEnabled)
                    {
                        m.started = again = true;
                        Life.Send(m, "Start");
                    }
                }
            }
            foreach (Component c in components.ToArray())
            {
                MonoBehaviour m = c as MonoBehaviour;
                if (m != null && m.started && m.isActiveAndEnabled)
                {
                    Life.Send(m, "Update");
                }
            }
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.done)
                {
                    coroutines.Remove(co);
                }
                else if (frame >= co.frame && time + 1e-6 >= co.due && (co.waitFor == null || co.waitFor()))
                {
                    co.waitFor = null;
                    co.Step();
                }
            }
            foreach (Invocation i in invokes.ToArray())
            {
                if (Due(i))
                {
                    invokes.Remove(i);
                    if (!i.target.destroyed)
                    {
                        Life.Call(i.target, i.method);
                    }
                }
            }
            Physics2D.Step((float)Step);
            RunDestroys();
            while (loads.Count > 0)
            {
                AsyncOperation op = loads[0];
                loads.RemoveAt(0);
                DoLoad(op);
            }
            touches.Clear();
            components.RemoveAll(c => c.destroyed);
        }

        static void RunDestroys()
        {
            foreach (Invocation d in destroys.ToArray())
            {
                if (time + 1e-6 >= d.due)
                {
                    destroys.Remove(d);
                    Life.DestroyNow(d.target);
                }
            }
        }

        public static void Run(float seconds)
        {
            int n = (int)Math.Ceiling(seconds / Step - 1e-6);
            for (int i = 0; i < n; i++)
            {
                Frame();
            }
        }

        public static void Touch(Vector2 screenPixels)
        {
            pendingTouches.Add(new Touch { position = screenPixels, phase = TouchPhase.Began });
        }

        public static List<GameObject> Objects()
        {
            return objects.FindAll(o => !o.destroyed);
        }

        public static string Refusal(UnityEngine.UI.Button button)
        {
            if (button == null)
            {
                return "destroyed";
            }
            if (!button.gameObject.activeInHierarchy)
            {
                return "inactive";
            }
            if (!button.enabled || !button.interactable)
            {
                return "not interactable";
            }
            for (Transform t = button.transform; !(t is null); t = t.parent)
            {
                CanvasGroup g = t.GetComponent<CanvasGroup>();
                if (g != null && g.enabled && !g.interactable)
                {
                    return "locked by CanvasGroup \"" + t.name + "\"";
                }
            }
            return null;
        }

        public static string Click(UnityEngine.UI.Button button)
        {
            string refusal = Refusal(button);
            if (refusal == null)
            {
                try
                {
                    button.onClick.Invoke();
                }
                catch (Exception e)
                {
                    LogException(e);
                }
            }
            return refusal;
        }

        public static void SetScreen(int width, int height)
        {
            Screen.width = width;
            Screen.height = height;
        }
    }

    public static class Time
    {
        public static float time { get { return (float)Host.time; } }
        public static float deltaTime { get { return (float)Host.Step; } }
    }

    public static class AudioSettings
    {
        public static double dspTime { get { return Host.time; } }
    }

    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaLocalAreaNetwork
    }

    public static class Application
    {
        public static string version = "1.0";
        public static int targetFrameRate = -1;
        public static NetworkReachability internetReachability = Host.InternetReachability;
    }

    public static class Screen
    {
        public static int width = 1125;
        public static int height = 2436;
    }

    public static class Debug
    {
        public static bool isDebugBuild = Host.DebugBuild;

        public static void Log(object message)
        {
            Host.Log("[log] " + Text(message));
        }

        public static void LogFormat(string format, params object[] args)
        {
            Log(string.Format(format, args));
        }

        public static void LogWarning(object message)
        {
            Host.Log("[warning] " + Text(message));
        }

        public static void LogError(object message)
        {
            Host.Log("[error] " + Text(message));
        }

        static string Text(object message)
        {
            return message == null ? "Null" : message.ToString();
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        string sceneName;
        int index;

        internal Scene(string name, int buildIndex)
        {
            sceneName = name;
            index = buildIndex;
        }

        public string name { get { return sceneName; } }
        public int buildIndex { get { return sceneName == null ? -1 : index; } }
    }

    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    public static class SceneManager
    {
        public static event UnityEngine.Events.UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityEngine.Events.UnityAction<Scene, Scene> activeSceneChanged;

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            return Host.RequestLoad(sceneName, -1);
        }

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
        {
            return Host.RequestLoad(null, sceneBuildIndex);
        }

        internal static void Raise(Scene old, Scene loaded)
        {
            try
            {
                activeSceneChanged?.Invoke(old, loaded);
            }
            catch (System.Exception e)
            {
                Host.LogException(e);
            }
            try
            {
                sceneLoaded?.Invoke(loaded, LoadSceneMode.Single);
            }
            catch (System.Exception e)
            {
                Host.LogException(e);
            }
        }

        internal static void Clear()
        {
            sceneLoaded = null;
            activeSceneChanged = null;
        }
    }
}
