// Stand-in for Unity: the player loop. Scene objects, lifecycle calls, frames, coroutines, Invoke,
// destroy at the end of the frame, scene loads and Instantiate. Play/ and the tests drive it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static partial class Engine
    {
        internal static int prefabScope;
        static bool building;
        static readonly List<GameObject> sceneObjects = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<MonoBehaviour> pendingAwake = new List<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(MonoBehaviour owner, string method, float at)> invokes = new List<(MonoBehaviour, string, float)>();
        static readonly List<Object> toDestroy = new List<Object>();
        static readonly Dictionary<int, Action> sceneBuilders = new Dictionary<int, Action>();
        static int sceneToLoad = -1;
        static bool quitPending;
        static readonly Dictionary<(Type, string), MethodInfo> methodCache = new Dictionary<(Type, string), MethodInfo>();

        public static bool QuitRequested { get; private set; }
        public static int CurrentScene { get; private set; } = -1;
        public static int FrameCount { get; private set; }

        public static void RegisterScene(int index, Action build) { sceneBuilders[index] = build; }

        public static IDisposable Prefabs() { prefabScope++; return new Scope(); }

        sealed class Scope : IDisposable { public void Dispose() { prefabScope--; } }

        /// <summary> Forgets every object, prefab, resource and the static engine state. </summary>
        public static void Reset()
        {
            foreach (var go in sceneObjects) MarkDestroyed(go);
            sceneObjects.Clear(); behaviours.Clear(); pendingAwake.Clear(); coroutines.Clear(); invokes.Clear();
            toDestroy.Clear(); sceneBuilders.Clear(); Physics2DWorld.Clear();
            sceneToLoad = -1; quitPending = false; QuitRequested = false; CurrentScene = -1; FrameCount = 0; prefabScope = 0;
            Time.time = 0; Input.Reset(); Resources.Clear(); PlayerPrefs.DeleteAll(); Camera.all.Clear();
            Random.InitState(0);
        }

        public static void LoadFirstScene(int index) { LoadNow(index); }

        static void LoadNow(int index)
        {
            foreach (var go in sceneObjects) if (!go.destroyed) MarkDestroyed(go);
            sceneObjects.Clear(); behaviours.Clear(); pendingAwake.Clear(); coroutines.Clear(); invokes.Clear();
            toDestroy.Clear(); Physics2DWorld.Clear();
            Camera.all.RemoveAll(c => c.destroyed);
            CurrentScene = index;
            building = true;
            try { sceneBuilders[index](); }
            finally { building = false; }
            var pending = new List<MonoBehaviour>(pendingAwake);
            pendingAwake.Clear();
            foreach (var m in pending) WakeIfActive(m);
        }

        internal static void RegisterObject(GameObject go)
        {
            if (!go.isPrefab) sceneObjects.Add(go);
        }

        internal static void ComponentAdded(Component c)
        {
            if (c is Collider2D col && !c.gameObject.isPrefab) Physics2DWorld.Add(col);
            if (c is Camera cam) Camera.all.Add(cam);
            if (!(c is MonoBehaviour m)) { Serializer.FillDefaults(c, 0); return; }
            Serializer.FillDefaults(m, 0);
            if (m.gameObject.isPrefab) return;
            behaviours.Add(m);
            if (building) pendingAwake.Add(m);
            else WakeIfActive(m);
        }

        static void WakeIfActive(MonoBehaviour m)
        {
            if (m.destroyed || m.awoken || !m.gameObject.activeInHierarchy) return;
            m.awoken = true;
            Call(m, "Awake");
            if (m.enabledValue && !m.destroyed) Call(m, "OnEnable");
        }

        internal static void ActiveChanged(GameObject go, bool nowActive)
        {
            if (go.isPrefab || building) return;
            var list = new List<MonoBehaviour>();
            CollectBehaviours(go.transform, list);
            foreach (var m in list)
            {
                if (nowActive)
                {
                    if (!m.gameObject.activeInHierarchy) continue;
                    if (!m.awoken) WakeIfActive(m);
                    else if (m.enabledValue) Call(m, "OnEnable");
                }
                else
                {
                    if (m.awoken && m.enabledValue) Call(m, "OnDisable");
                    coroutines.RemoveAll(c => { if (c.owner == m) { c.done = true; return true; } return false; });
                }
            }
        }

        internal static void ParentChanged(GameObject go, bool wasActive)
        {
            bool now = go.activeInHierarchy;
            if (wasActive != now) ActiveChanged(go, now);
        }

        static void CollectBehaviours(Transform t, List<MonoBehaviour> list)
        {
            foreach (var c in t.gameObject.components) if (c is MonoBehaviour m && !m.destroyed) list.Add(m);
            foreach (var child in t.children) if (child.gameObject.activeSelf) CollectBehaviours(child, list);
        }

        internal static void EnabledChanged(MonoBehaviour m, bool enabled)
        {
            if (building || m.gameObject.isPrefab) return;
            if (!m.awoken) { WakeIfActive(m); return; }
            Call(m, enabled ? "OnEnable" : "OnDisable");
        }

        internal static MethodInfo FindMethod(Type type, string name, int parameterCount)
        {
            var key = (type, name + "/" + parameterCount);
            if (methodCache.TryGetValue(key, out var found)) return found;
            MethodInfo result = null;
            for (var t = type; t != null && result == null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
                foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && m.GetParameters().Length == parameterCount) { result = m; break; }
            methodCache[key] = result;
            return result;
        }

        internal static object Call(object target, string method, params object[] args)
        {
            var m = FindMethod(target.GetType(), method, args.Length);
            if (m == null) return null;
            object result = Invoke(m, target, args);
            if (result is IEnumerator e && target is MonoBehaviour mb) StartCoroutine(mb, e, null);
            return result;
        }

        internal static object Invoke(MethodBase m, object target, object[] args)
        {
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException ?? ex); }
            return null;
        }

        /// <summary> Runs one frame: Start, FixedUpdate and triggers, Update, coroutines and Invoke, LateUpdate, destroys, scene load, quit. </summary>
        public static void RunFrame()
        {
            FrameCount++;
            Time.time += Time.deltaTime;
            Input.BeginFrame();
            RunStarts();
            // FixedUpdate runs exactly once per frame here, whatever fixedDeltaTime is, while
            // Unity runs it zero or more times a frame to keep pace with fixed time.
            ForEachActive("FixedUpdate");
            Physics2DWorld.Step();
            ForEachActive("Update");
            RunCoroutines();
            ForEachActive("LateUpdate");
            EndOfFrame();
            Input.EndFrame();
        }

        static void RunStarts()
        {
            for (int pass = 0; pass < 10; pass++)
            {
                bool any = false;
                foreach (var m in behaviours.ToArray())
                {
                    if (m.started || !m.awoken || m.destroyed || !m.isActiveAndEnabled) continue;
                    m.started = true; any = true;
                    Call(m, "Start");
                }
                if (!any) break;
            }
        }

        static void ForEachActive(string method)
        {
            foreach (var m in behaviours.ToArray())
            {
                if (m.destroyed || !m.started || !m.isActiveAndEnabled) continue;
                var mi = FindMethod(m.GetType(), method, 0);
                if (mi != null) Invoke(mi, m, null);
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
        {
            var c = new Coroutine { owner = owner, routine = routine, methodName = name };
            coroutines.Add(c);
            Step(c);
            return c;
        }

        static void Step(Coroutine c)
        {
            bool more;
            try { more = c.routine.MoveNext(); }
            catch (Exception ex) { Debug.LogException(ex); more = false; }
            if (!more || c.done) { c.done = true; coroutines.Remove(c); return; }
            var y = c.routine.Current;
            // Only WaitForSeconds delays resumption; any other yielded value, including a nested
            // IEnumerator or Coroutine, resumes on the next frame, whereas Unity waits for a
            // nested routine to finish.
            c.resumeAt = y is WaitForSeconds w ? Time.time + w.seconds : 0;
        }

        internal static void StopCoroutine(MonoBehaviour owner, Coroutine routine, string name)
        {
            coroutines.RemoveAll(c =>
            {
                bool match = c.owner == (object)owner && (routine == null ? (name == null || c.methodName == name) : c == routine);
                if (match) c.done = true;
                return match;
            });
        }

        internal static void Invoke(MonoBehaviour owner, string method, float time) { invokes.Add((owner, method, Time.time + time)); }

        static void RunCoroutines()
        {
            foreach (var c in coroutines.ToArray())
            {
                if (c.done) continue;
                if (c.owner.destroyed) { c.done = true; coroutines.Remove(c); continue; }
                if (Time.time + 1e-5f < c.resumeAt) continue;
                Step(c);
            }
            foreach (var inv in invokes.ToArray())
            {
                if (inv.at > Time.time + 1e-5f) continue;
                invokes.Remove(inv);
                if (!inv.owner.destroyed) Call(inv.owner, inv.method);
            }
        }

        public static void Destroy(Object obj)
        {
            if (obj is null || obj.destroyed) return;
            if (obj is Component c && !(obj is Transform) && c.gameObject != null && c.gameObject.isPrefab) return;
            toDestroy.Add(obj);
        }

        static void EndOfFrame()
        {
            while (toDestroy.Count > 0)
            {
                var list = new List<Object>(toDestroy);
                toDestroy.Clear();
                foreach (var o in list)
                {
                    if (o.destroyed) continue;
                    if (o is GameObject go)
                    {
                        go.transform.parentTransform?.children.Remove(go.transform);
                        go.transform.parentTransform = null;
                        MarkDestroyed(go);
                    }
                    else if (o is Component comp) { Destroyed(comp); comp.gameObject.components.Remove(comp); }
                    else o.destroyed = true;
                }
            }
            sceneObjects.RemoveAll(g => g.destroyed);
            behaviours.RemoveAll(m => m.destroyed);
            coroutines.RemoveAll(c => c.owner.destroyed);
            invokes.RemoveAll(i => i.owner.destroyed);
            if (quitPending)
            {
                quitPending = false;
                Quit();
                return;
            }
            if (sceneToLoad >= 0)
            {
                int index = sceneToLoad;
                sceneToLoad = -1;
                LoadNow(index);
            }
        }

        static void MarkDestroyed(GameObject go)
        {
            foreach (var c in go.components.ToArray()) Destroyed(c);
            go.destroyed = true;
            foreach (var child in go.transform.children) MarkDestroyed(child.gameObject);
        }

        /// <summary> A behaviour that woke gets OnDestroy before it is gone, as in Unity. </summary>
        static void Destroyed(Component c)
        {
            if (c is MonoBehaviour m && m.awoken && !m.destroyed) Call(m, "OnDestroy");
            c.destroyed = true;
        }

        internal static void RequestSceneLoad(int index) { sceneToLoad = index; }
        internal static void RequestQuit() { quitPending = true; }

        /// <summary> Ends the run as Unity's player does: OnApplicationQuit on every behaviour. </summary>
        public static void Quit()
        {
            if (QuitRequested) return;
            QuitRequested = true;
            foreach (var m in behaviours.ToArray())
                if (!m.destroyed) Call(m, "OnApplicationQuit");
        }

        internal static GameObject Find(string name)
        {
            var roots = new List<Transform>();
            foreach (var go in sceneObjects)
                if (!go.destroyed && go.transform.parentTransform == null && go.activeSelf) roots.Add(go.transform);
            if (name.Contains("/"))
            {
                string first = name.Substring(0, name.IndexOf('/'));
                string rest = name.Substring(name.IndexOf('/') + 1);
                foreach (var r in roots)
                    if (r.gameObject.name == first)
                    {
                        var t = r.Find(rest);
                        if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                    }
                return null;
            }
            var queue = new Queue<Transform>(roots);
            while (queue.Count > 0)
            {
                var t = queue.Dequeue();
                if (t.gameObject.name == name) return t.gameObject;
                foreach (var c in t.children) if (!c.destroyed && c.gameObject.activeSelf) queue.Enqueue(c);
            }
            return null;
        }

        internal static IEnumerable<MonoBehaviour> Behaviours { get { return behaviours; } }

        internal static Object Instantiate(Object original, Transform parent)
        {
            if (original is ScriptableObject so)
            {
                var copy = (ScriptableObject)Activator.CreateInstance(so.GetType());
                Serializer.CopyFields(so, copy, new Dictionary<object, object>());
                copy.name = so.name + "(Clone)";
                return copy;
            }
            var sourceGo = original is Component oc ? oc.gameObject : (GameObject)original;
            var map = new Dictionary<object, object>();
            var made = new List<Component>();
            int saved = prefabScope;
            prefabScope = 0;
            GameObject clone;
            bool wasBuilding = building;
            building = true;
            try { clone = CloneTree(sourceGo, map, made); }
            finally { prefabScope = saved; building = wasBuilding; }
            clone.name = sourceGo.name + "(Clone)";
            foreach (var pair in map)
                if (pair.Key is Component from && !(from is Transform)) Serializer.CopyFields(from, pair.Value, map);
            var t = clone.transform;
            var src = sourceGo.transform;
            t.localPositionValue = parent == null ? src.position : src.localPositionValue;
            t.localRotationValue = parent == null ? src.rotation : src.localRotationValue;
            t.localScaleValue = src.localScaleValue;
            if (parent != null) { t.parentTransform = parent; parent.children.Add(t); }
            if (!clone.isPrefab)
            {
                foreach (var c in made)
                {
                    if (c is Collider2D col) Physics2DWorld.Add(col);
                    if (c is Camera cam) Camera.all.Add(cam);
                    if (c is MonoBehaviour m)
                    {
                        behaviours.Add(m);
                        if (building) pendingAwake.Add(m);
                    }
                }
                if (!building)
                    foreach (var c in made) if (c is MonoBehaviour m) WakeIfActive(m);
            }
            return original is Component comp ? (Object)map[comp] : clone;
        }

        static GameObject CloneTree(GameObject source, Dictionary<object, object> map, List<Component> made)
        {
            bool rect = source.transform is RectTransform;
            var go = new GameObject(source.name, rect ? new[] { typeof(RectTransform) } : Type.EmptyTypes);
            go.tag = source.tag;
            go.layer = source.layer;
            go.activeSelfValue = source.activeSelfValue;
            map[source] = go;
            map[source.transform] = go.transform;
            if (rect) Serializer.CopyFields(source.transform, go.transform, map);
            foreach (var c in source.components)
            {
                if (c is Transform || c.destroyed) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType());
                go.AddComponentInternal(copy);
                map[c] = copy;
                made.Add(copy);
            }
            foreach (var child in source.transform.children)
            {
                var childCopy = CloneTree(child.gameObject, map, made);
                childCopy.transform.parentTransform = go.transform;
                go.transform.children.Add(childCopy.transform);
                childCopy.transform.localPositionValue = child.localPositionValue;
                childCopy.transform.localRotationValue = child.localRotationValue;
                childCopy.transform.localScaleValue = child.localScaleValue;
            }
            return go;
        }
    }

    public static partial class Time
    {
        /// <summary>
        /// Both are plain writable fields here, and each frame adds exactly deltaTime to time; in
        /// Unity, deltaTime and time are read-only properties measured from the real frame.
        /// </summary>
        public static float deltaTime = 0.02f;
        public static float fixedDeltaTime = 0.02f;
        public static float time;
        public static int frameCount { get { return Engine.FrameCount; } }
    }

    public static partial class Debug
    {
        /// <summary> Where the log goes: standard output unless a test points it elsewhere. </summary>
        public static System.IO.TextWriter Writer = Console.Out;

        /// <summary>
        /// Messages go as text lines to Writer instead of Unity's console, and warnings and errors
        /// get a prefix that Unity does not add.
        /// </summary>
        public static void Log(object message) { Writer.WriteLine(message); }
        public static void LogWarning(object message) { Writer.WriteLine("WARNING: " + message); }
        public static void LogError(object message) { Writer.WriteLine("ERROR: " + message); }
        public static void LogException(Exception ex) { Writer.WriteLine("ERROR: exception: " + ex); }
    }

    public static partial class Application
    {
        /// <summary>
        /// Unity gives the project's Assets folder in the editor; this stub takes GAME_DATA_PATH,
        /// else the nearest parent of the working or base directory that holds Assets/Resources,
        /// else Assets under the working directory.
        /// </summary>
        public static string dataPath
        {
            get
            {
                var setting = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
                if (!string.IsNullOrEmpty(setting)) return setting.TrimEnd('/');
                foreach (var start in new[] { System.IO.Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
                    for (var dir = new System.IO.DirectoryInfo(start); dir != null; dir = dir.Parent)
                        if (System.IO.Directory.Exists(System.IO.Path.Combine(dir.FullName, "Assets", "Resources")))
                            return System.IO.Path.Combine(dir.FullName, "Assets");
                return System.IO.Path.Combine(System.IO.Directory.GetCurrentDirectory(), "Assets");
            }
        }

        public static void Quit() { Engine.RequestQuit(); }
    }

    public static partial class PlayerPrefs
    {
        /// <summary>
        /// Values live only in this dictionary for the process, and Engine.Reset clears them,
        /// whereas Unity keeps PlayerPrefs on disk between runs.
        /// </summary>
        static readonly Dictionary<string, object> values = new Dictionary<string, object>();
        public static void SetString(string key, string value) { values[key] = value; }
        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue) { return values.TryGetValue(key, out var v) && v is string s ? s : defaultValue; }
        public static void SetInt(string key, int value) { values[key] = value; }
        public static int GetInt(string key, int defaultValue = 0) { return values.TryGetValue(key, out var v) && v is int i ? i : defaultValue; }
        public static bool HasKey(string key) { return values.ContainsKey(key); }
        public static void DeleteAll() { values.Clear(); }
    }

    public static partial class Resources
    {
        static readonly List<(string folder, Object asset)> assets = new List<(string, Object)>();
        public static void Register(string folder, Object asset) { assets.Add((folder.Trim('/'), asset)); }
        internal static void Clear() { assets.Clear(); }

        /// <summary>
        /// Only assets passed to Register under exactly this folder are found; Unity loads them
        /// from Resources folders in the project.
        /// </summary>
        public static T[] LoadAll<T>(string path) where T : Object
        {
            var list = new List<T>();
            foreach (var a in assets)
                if (a.folder == path.Trim('/') && a.asset is T t) list.Add(t);
            return list.ToArray();
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static partial class SceneManager
    {
        public static void LoadScene(int sceneBuildIndex) { Engine.RequestSceneLoad(sceneBuildIndex); }
    }
}
