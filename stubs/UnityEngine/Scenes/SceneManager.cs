// Stand-in for Unity's UnityEngine.SceneManagement (SceneManager, Scene, LoadSceneMode): a scene is the code the player
// registered under its name; loads and unloads take effect at the start of a later frame, as in Unity.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene : IEquatable<Scene>
    {
        internal readonly int handle;
        internal Scene(int handle) { this.handle = handle; }

        private SceneManager.Record Rec => SceneManager.Find(handle);
        public string name => Rec?.name;
        public int buildIndex => Rec?.buildIndex ?? -1;
        public bool isLoaded => Rec != null;
        public bool IsValid() => Rec != null;
        public int rootCount => GetRootGameObjects().Length;
        public GameObject[] GetRootGameObjects() => Rec == null ? new GameObject[0] : SceneManager.Roots(Rec).ToArray();

        public bool Equals(Scene other) => handle == other.handle;
        public override bool Equals(object other) => other is Scene s && Equals(s);
        public override int GetHashCode() => handle;
        public static bool operator ==(Scene a, Scene b) => a.handle == b.handle;
        public static bool operator !=(Scene a, Scene b) => a.handle != b.handle;
    }

    public static class SceneManager
    {
        internal sealed class Record { public int handle; public string name; public int buildIndex; }

        private static readonly List<KeyValuePair<string, Action>> registered = new List<KeyValuePair<string, Action>>();
        private static readonly List<Record> loaded = new List<Record>();
        private static readonly Record dontDestroyOnLoad = new Record { handle = -1, name = "DontDestroyOnLoad", buildIndex = -1 };
        private static readonly List<Func<bool>> pending = new List<Func<bool>>();
        private static int nextHandle = 1;

        public static void RegisterScene(string name, Action build)
        {
            int i = registered.FindIndex(p => p.Key == name);
            if (i >= 0) registered[i] = new KeyValuePair<string, Action>(name, build);
            else registered.Add(new KeyValuePair<string, Action>(name, build));
        }

        public static int sceneCount { get { Active(); return loaded.Count; } }
        public static int sceneCountInBuildSettings => registered.Count;
        public static Scene GetActiveScene() => new Scene(Active().handle);
        public static Scene GetSceneAt(int index) { Active(); return new Scene(loaded[index].handle); }
        public static Scene GetSceneByName(string name)
        {
            Active();
            Record r = loaded.FirstOrDefault(s => s.name == name);
            return new Scene(r == null ? 0 : r.handle);
        }

        public static bool SetActiveScene(Scene scene)
        {
            Record r = loaded.FirstOrDefault(s => s.handle == scene.handle);
            if (r == null) throw new ArgumentException("SceneManager.SetActiveScene failed; scene is not loaded and therefore cannot be set active");
            EngineLoop.activeSceneName = r.name;
            return true;
        }

        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
        public static void LoadScene(int sceneBuildIndex) { LoadScene(sceneBuildIndex, LoadSceneMode.Single); }
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) { Queue(NameOf(sceneBuildIndex), mode, null); }
        public static void LoadScene(string sceneName, LoadSceneMode mode) { Queue(sceneName, mode, null); }
        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) => LoadSceneAsync(NameOf(sceneBuildIndex), LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode) => LoadSceneAsync(NameOf(sceneBuildIndex), mode);
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            var op = new AsyncOperation();
            return Queue(sceneName, mode, op) ? op : null;
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName) => UnloadSceneAsync(GetSceneByName(sceneName));
        public static AsyncOperation UnloadSceneAsync(int sceneBuildIndex) => UnloadSceneAsync(GetSceneByName(NameOf(sceneBuildIndex)));
        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            Record r = loaded.FirstOrDefault(s => s.handle == scene.handle);
            if (r == null)
            {
                Debug.LogError("ArgumentException: Scene to unload is invalid");
                return null;
            }
            var op = new AsyncOperation();
            // Unity refuses to unload the last loaded scene, but nothing here checks for that. So
            // loaded can become empty, Unload then leaves activeSceneName unchanged, and the next
            // call through Active makes a fresh record under that old name.
            pending.Add(() => { Unload(r); op.Finish(); return true; });
            return op;
        }

        public static void MoveGameObjectToScene(GameObject go, Scene scene)
        {
            if (go == null) throw new ArgumentException("Gameobject is null");
            Record r = loaded.FirstOrDefault(s => s.handle == scene.handle);
            if (r == null) throw new ArgumentException("Scene is invalid");
            if (go.transform.parent != null) throw new ArgumentException("Gameobject is not a root in a scene");
            go.dontDestroyOnLoad = false;
            SetScene(go.transform, r.name);
        }

        // The scene a GameObject belongs to: its root's scene, or the DontDestroyOnLoad scene.
        internal static Scene SceneOf(GameObject go)
        {
            GameObject root = go.transform.root.gameObject;
            if (root.dontDestroyOnLoad) return new Scene(dontDestroyOnLoad.handle);
            Active();
            Record r = loaded.FirstOrDefault(s => s.name == root.sceneName);
            return new Scene(r == null ? 0 : r.handle);
        }

        internal static Record Find(int handle) =>
            handle == dontDestroyOnLoad.handle ? dontDestroyOnLoad : handle == 0 ? null : loaded.FirstOrDefault(s => s.handle == handle);

        internal static IEnumerable<GameObject> Roots(Record r) =>
            GameObject.all.Where(g => g != null && g.transform.parent == null
                && (r == dontDestroyOnLoad ? g.dontDestroyOnLoad : !g.dontDestroyOnLoad && g.sceneName == r.name)).ToList();

        // Runs at the start of each frame: due loads and unloads, in the order they were asked for. An async load
        // waiting for allowSceneActivation holds back the ones behind it, as in Unity.
        internal static void Frame()
        {
            int count = pending.Count;
            int done = 0;
            while (done < count && pending[done]()) done++;
            pending.RemoveRange(0, done);
        }

        internal static void Reset()
        {
            loaded.Clear();
            pending.Clear();
        }

        // The scene that is active before any load (objects the player made first) counts as loaded.
        private static Record Active()
        {
            string name = EngineLoop.activeSceneName ?? string.Empty;
            Record r = loaded.FirstOrDefault(s => s.name == name);
            if (r == null) loaded.Insert(0, r = NewRecord(name));
            return r;
        }

        private static Record NewRecord(string name) =>
            new Record { handle = nextHandle++, name = name, buildIndex = registered.FindIndex(p => p.Key == name) };

        /// <summary>
        /// A build index out of range becomes a name such as "#7" and fails with the message about
        /// build settings, while Unity logs an invalid build index error instead.
        /// </summary>
        private static string NameOf(int buildIndex) =>
            buildIndex >= 0 && buildIndex < registered.Count ? registered[buildIndex].Key : "#" + buildIndex;

        private static bool Queue(string name, LoadSceneMode mode, AsyncOperation op)
        {
            int index = registered.FindIndex(p => p.Key == name);
            if (index < 0)
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return false;
            }
            Action build = registered[index].Value;
            pending.Add(() =>
            {
                if (op != null && !op.allowSceneActivation) { op.m_progress = 0.9f; return false; }
                Load(name, build, mode);
                if (op != null) op.Finish();
                return true;
            });
            return true;
        }

        private static void Load(string name, Action build, LoadSceneMode mode)
        {
            Active();
            if (mode == LoadSceneMode.Single)
                foreach (Record old in loaded.ToList()) Unload(old);
            Record r = NewRecord(name);
            loaded.Add(r);
            string previous = EngineLoop.activeSceneName;
            EngineLoop.activeSceneName = name;
            GameObject.BeginDeferredActivation();
            try { build(); }
            catch (Exception e) { Debug.LogError("Building scene " + name + " failed: " + e); }
            GameObject.EndDeferredActivation();
            if (mode == LoadSceneMode.Additive) EngineLoop.activeSceneName = previous;
        }

        private static void Unload(Record r)
        {
            foreach (GameObject go in Roots(r)) Object.DestroyImmediate(go);
            loaded.Remove(r);
            if (EngineLoop.activeSceneName == r.name && loaded.Count > 0) EngineLoop.activeSceneName = loaded[0].name;
        }

        private static void SetScene(Transform t, string name)
        {
            t.gameObject.sceneName = name;
            for (int i = 0; i < t.childCount; i++) SetScene(t.GetChild(i), name);
        }
    }
}

namespace UnityEngine
{
    public static class GameObjectSceneExtension
    {
        extension(GameObject go)
        {
            public SceneManagement.Scene scene => SceneManagement.SceneManager.SceneOf(go);
        }
    }
}
