// Stand-in for the Unity engine (not Unity): the host API (Engine), life cycle, Instantiate cloning, Destroy, frames, Time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        public static float frameStep = 0.05f;
        public static bool quitRequested;
        internal static readonly List<GameObject> sceneObjects = new List<GameObject>();
        internal static readonly List<Component> liveList = new List<Component>();
        static readonly List<Component> pendingStart = new List<Component>();
        static int liveVersion;   // bumped when liveList changes; the per-message receiver lists follow it
        static readonly Dictionary<string, (int version, Component[] list)> receivers = new Dictionary<string, (int, Component[])>();
        internal static readonly List<(Object obj, float time)> destroyQueue = new List<(Object, float)>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static int assetDepth, sceneIndex = -1, pendingScene = -1;
        internal static bool building;
        static readonly Dictionary<int, Action> builders = new Dictionary<int, Action>();
        internal static readonly Dictionary<string, Object> resources = new Dictionary<string, Object>();
        static float fixedAccum;

        public static void RegisterScene(int buildIndex, Action build) => builders[buildIndex] = build;
        public static void RegisterResource(string path, Object asset) => resources[path] = asset;
        public static IDisposable AssetScope() { assetDepth++; return new Scope(); }
        sealed class Scope : IDisposable { bool done; public void Dispose() { if (!done) assetDepth--; done = true; } }

        public static void Start(int index) => LoadScene(index);

        static void LoadScene(int index)
        {
            for (int round = 0; round < 5; round++)   // OnDestroy may make new objects
                foreach (var go in sceneObjects.Where(g => !g.destroyed && g.transform.parent == null).ToList()) DestroyNow(go);
            sceneObjects.Clear(); coroutines.Clear();
            foreach (var c in liveList) c.listed = false;
            liveList.Clear(); liveVersion++;
            destroyQueue.RemoveAll(d => d.obj.destroyed);
            sceneIndex = index;
            building = true;
            try { if (builders.TryGetValue(index, out var b)) b(); else Debug.LogError("No scene builder for index " + index); }
            finally { building = false; }
            var all = sceneObjects.ToList();
            foreach (var go in all) foreach (var c in go.components.ToList()) Awake(c);
            foreach (var go in all) foreach (var c in go.components.ToList()) Refresh(c);
            FlushDestroys();   // what destroyed itself while the scene loaded is gone before the first Update
        }

        static void FlushDestroys()
        {
            var due = destroyQueue.Where(d => d.time <= Time.time).ToList();
            destroyQueue.RemoveAll(d => d.time <= Time.time);
            foreach (var d in due) DestroyNow(d.obj);
            sceneObjects.RemoveAll(g => g.destroyed);
        }

        public static void Frame()
        {
            // Each frame advances by the fixed frameStep scaled by timeScale. In Unity, deltaTime
            // follows the real time that has elapsed.
            Time.unscaledDeltaTime = frameStep;
            Time.deltaTime = frameStep * Time.timeScale;
            Time.time += Time.deltaTime;
            Time.frameCount++;
            if (liveList.RemoveAll(c => { if (c.live) return false; c.listed = false; return true; }) > 0) liveVersion++;
            foreach (var c in pendingStart.ToList()) if (c.live && !c.started) { c.started = true; if (Call(c, "Start") is IEnumerator e) StartCoroutine((MonoBehaviour)c, e); }
            pendingStart.RemoveAll(c => c.started || c.destroyed);
            fixedAccum += Time.deltaTime;
            float dt = Time.deltaTime;
            // Nothing here limits how many FixedUpdate steps one frame runs. Unity caps the frame
            // time with Time.maximumDeltaTime.
            while (fixedAccum >= Time.fixedDeltaTime)
            {
                fixedAccum -= Time.fixedDeltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                Broadcast("FixedUpdate");
                Physics.EngineStep(Time.fixedDeltaTime);
                Time.deltaTime = dt;
            }
            Broadcast("Update");
            foreach (var co in coroutines.ToList()) Step(co);
            coroutines.RemoveAll(co => co.done);
            Broadcast("LateUpdate");
            foreach (var c in Receivers("EngineUpdate")) if (c.live) ((IEngineUpdate)c).EngineUpdate();
            FlushDestroys();
            if (pendingScene >= 0) { int i = pendingScene; pendingScene = -1; LoadScene(i); }
            Input.EndFrame();
        }

        public static void Quit()
        {
            foreach (var c in liveList.ToList()) if (c is MonoBehaviour && c.live) Call(c, "OnApplicationQuit");
        }

        // ---- messages ----
        static readonly Dictionary<(Type, string), MethodInfo> methodCache = new Dictionary<(Type, string), MethodInfo>();
        static MethodInfo FindMethod(Type type, string name)
        {
            if (methodCache.TryGetValue((type, name), out var m)) return m;
            for (var t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                     .Where(x => x.Name == name && x.GetParameters().Length <= 1).OrderBy(x => x.GetParameters().Length).FirstOrDefault();
            return methodCache[(type, name)] = m;
        }
        static object Invoke(Component c, MethodInfo m, object[] args)
        {
            try { return m.Invoke(c, args); }
            catch (Exception e)
            {
                var ie = (e as TargetInvocationException)?.InnerException ?? e;
                Debug.LogError(ie.GetType().Name + ": " + ie.Message + " in " + c.GetType().Name + "." + m.Name + "\n" + ie.StackTrace);
                return null;
            }
        }
        internal static object Call(Component c, string name)
        {
            var m = FindMethod(c.GetType(), name);
            return m == null || m.GetParameters().Length != 0 ? null : Invoke(c, m, null);
        }
        internal static bool Send(Component c, string name, object value)
        {
            var m = FindMethod(c.GetType(), name);
            if (m == null) return false;
            Invoke(c, m, m.GetParameters().Length == 0 ? null : new[] { value });
            return true;
        }
        static void Broadcast(string name)
        {
            foreach (var c in Receivers(name))
                if (c.live && c.started) Call(c, name);
        }

        // the live components that take the message ("EngineUpdate": the built-in ones that are ticked)
        static Component[] Receivers(string name)
        {
            if (receivers.TryGetValue(name, out var r) && r.version == liveVersion) return r.list;
            var list = liveList.Where(c => name == "EngineUpdate" ? c is IEngineUpdate : c is MonoBehaviour && FindMethod(c.GetType(), name) != null).ToArray();
            receivers[name] = (liveVersion, list);
            return list;
        }

        // ---- life cycle ----
        static bool Awakeable(Component c) => !c.destroyed && c.gameObject.InScene && c.gameObject.activeInHierarchy && !(building && c is MonoBehaviour);
        static void Awake(Component c)
        {
            if (c.awoken || !Awakeable(c)) return;
            c.awoken = true;
            if (c is MonoBehaviour) Call(c, "Awake");
        }
        internal static void Refresh(Component c)
        {
            Awake(c);
            bool want = c.awoken && Awakeable(c) && c.enabledFlag && !(c is Transform);
            if (want == c.live) return;
            c.live = want;
            if (want)
            {
                if (!c.listed) { liveList.Add(c); c.listed = true; liveVersion++; }
                if (c is MonoBehaviour && !c.started) pendingStart.Add(c);
                if (c is MonoBehaviour) Call(c, "OnEnable"); else c.EngineEnable();
            }
            else
            {
                if (c is MonoBehaviour) Call(c, "OnDisable"); else c.EngineDisable();
            }
        }
        internal static void RefreshTree(GameObject go)
        {
            foreach (var c in go.components.ToList()) Refresh(c);
            foreach (var ch in go.transform.children.ToList()) RefreshTree(ch.gameObject);
        }

        // ---- destroy ----
        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj.destroyed) return;
            // Destroying a Transform here takes down its whole GameObject, whereas Unity refuses
            // to destroy a Transform component and logs an error.
            if (obj is Transform) { DestroyNow(((Transform)obj).gameObject); return; }
            if (obj is Component c)
            {
                c.enabledFlag = false; Refresh(c);
                if (c.awoken && c is MonoBehaviour) Call(c, "OnDestroy");
                c.gameObject.components.Remove(c);
                c.destroyed = true;
                return;
            }
            if (!(obj is GameObject go)) { obj.destroyed = true; return; }
            go.activeSelfFlag = false;
            RefreshTree(go);
            DestroyTree(go);
            go.transform.parentT?.children.Remove(go.transform);
            go.transform.parentT = null;
        }
        static void DestroyTree(GameObject go)
        {
            foreach (var c in go.components.ToList())
                if (c.awoken && c is MonoBehaviour) Call(c, "OnDestroy");
            foreach (var ch in go.transform.children.ToList()) DestroyTree(ch.gameObject);
            foreach (var c in go.components) c.destroyed = true;
            go.destroyed = true;
        }

        // ---- coroutines ----
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { owner = owner, startFrame = Time.frameCount };
            co.stack.Push(routine);
            coroutines.Add(co);
            co.startFrame = -1; Step(co); co.startFrame = Time.frameCount;
            return co;
        }
        static void Step(Coroutine co)
        {
            if (co.done || co.startFrame == Time.frameCount) return;
            if (co.owner == null || !co.owner.gameObject.activeInHierarchy) { co.done = true; return; }
            if (co.waitUntil > Time.time) return;
            while (co.stack.Count > 0)
            {
                var top = co.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogError(e.GetType().Name + ": " + e.Message + " in coroutine\n" + e.StackTrace); co.done = true; return; }
                if (!more) { co.stack.Pop(); continue; }
                if (top.Current is IEnumerator inner) { co.stack.Push(inner); continue; }
                if (top.Current is WaitForSeconds w) co.waitUntil = Time.time + w.seconds;
                // Any yielded value that is neither an IEnumerator nor a WaitForSeconds only waits
                // until the next frame here. In Unity, a WaitForFixedUpdate or WaitForEndOfFrame
                // waits for that point in the frame instead.
                return;
            }
            co.done = true;
        }

        // ---- serialized fields ----
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();
        static FieldInfo[] Fields(Type type, bool builtin)
        {
            if (fieldCache.TryGetValue(type, out var fs)) return fs;
            var list = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsDefined(typeof(NonSerializedAttribute)) && !f.IsInitOnly && (builtin || ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && Serializable(f.FieldType))))
                        list.Add(f);
            return fieldCache[type] = list.ToArray();
        }
        static bool Ser(Type t) => t.IsDefined(typeof(SerializableAttribute), false);
        static bool PlainSerializable(Type t) => t.IsClass && !typeof(Object).IsAssignableFrom(t) && Ser(t) && !typeof(Delegate).IsAssignableFrom(t)
                                                 && !t.IsGenericType && t != typeof(string) && !t.IsArray;
        static bool Serializable(Type t)
        {
            if (t.IsArray) return Serializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
            // Any struct counts as serializable here, while Unity serializes a custom struct only
            // when it carries the Serializable attribute. A clone therefore gets copies of plain
            // struct fields that Unity would leave at their defaults.
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsValueType || typeof(Object).IsAssignableFrom(t) || PlainSerializable(t);
        }

        internal static void ApplyDefaults(object o, int depth = 0)
        {
            if (depth > 7) return;
            foreach (var f in Fields(o.GetType(), false))
            {
                if (f.GetValue(o) != null) continue;
                var t = f.FieldType;
                if (t == typeof(string)) f.SetValue(o, "");
                else if (t.IsArray) f.SetValue(o, Array.CreateInstance(t.GetElementType(), 0));
                else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(o, Activator.CreateInstance(t));
                else if (PlainSerializable(t) && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                { var v = Activator.CreateInstance(t, true); ApplyDefaults(v, depth + 1); f.SetValue(o, v); }
            }
        }

        static readonly object Skip = new object();   // a value the engine would not serialize: the clone keeps its own
        static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
        {
            if (v == null || v is string || v.GetType().IsPrimitive || v.GetType().IsEnum) return v;
            if (v is Object uo) return map.TryGetValue(uo, out var m) ? m : uo;
            if (v is Delegate d)
                return d.Target is Object o && map.TryGetValue(o, out var mo) ? Delegate.CreateDelegate(d.GetType(), mo, d.Method) : d;
            var t = v.GetType();
            if (v is Array a)
            {
                var na = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) na.SetValue(Keep(a.GetValue(i), map, depth), i);
                return na;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(t);
                foreach (var x in (IList)v) nl.Add(Keep(x, map, depth));
                return nl;
            }
            if (t.IsValueType && !HasRefs(t)) return v;
            if (!Ser(t) || depth > 7) return t.IsValueType ? v : Skip;
            var copy = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
            // Every instance field of a nested Serializable class is copied, including private
            // fields without SerializeField and fields marked NonSerialized. Unity's copy would
            // not carry those.
            for (var bt = t; bt != null && bt != typeof(object); bt = bt.BaseType)
                foreach (var f in bt.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    f.SetValue(copy, Keep(f.GetValue(v), map, depth));
            return copy;
        }
        static readonly Dictionary<Type, bool> refsCache = new Dictionary<Type, bool>();
        static bool HasRefs(Type t)
        {
            if (refsCache.TryGetValue(t, out var r)) return r;
            refsCache[t] = false;
            return refsCache[t] = t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .Any(f => !f.FieldType.IsPrimitive && !f.FieldType.IsEnum && (!f.FieldType.IsValueType || HasRefs(f.FieldType)));
        }
        static object Keep(object v, Dictionary<Object, Object> map, int depth)
        {
            var c = CopyValue(v, map, depth + 1);
            return c == Skip ? v : c;
        }

        // ---- Instantiate ----
        internal static Object Clone(Object original, Transform parent, bool posed, Vector3 pos, Quaternion rot)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            if (!(original is GameObject) && !(original is Component))
            {
                // This is a shallow member-wise copy, so arrays and other reference fields are
                // shared with the original. Unity's Instantiate copies the serialized data into
                // new objects.
                var o = (Object)typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(original, null);
                o.name = original.name + "(Clone)";
                return o;
            }
            var srcRoot = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            var pairs = new List<(Component src, Component dst)>();
            bool wasBuilding = building;
            building = true;   // no messages until the whole clone exists
            GameObject Make(GameObject src, Transform p)
            {
                var go = new GameObject(src.name, src.transform is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes)
                { tag = src.tag, layer = src.layer };
                go.activeSelfFlag = src.activeSelfFlag;
                map[src] = go; map[src.transform] = go.transform;
                var st = src.transform; var dt = go.transform;
                if (p != null) { dt.parentT = p; p.children.Add(dt); }
                dt.localPosition = st.localPosition; dt.localRotation = st.localRotation; dt.localScale = st.localScale;
                if (st is RectTransform sr) ((RectTransform)dt).sizeDelta = sr.sizeDelta;
                foreach (var c in src.components)
                {
                    if (c is Transform || c.destroyed) continue;
                    var n = (Component)Activator.CreateInstance(c.GetType(), true);
                    n.gameObject = go; n.enabledFlag = c.enabledFlag;
                    if (n is MonoBehaviour) ApplyDefaults(n);
                    go.components.Add(n);
                    map[c] = n; pairs.Add((c, n));
                }
                foreach (var ch in st.children.ToList()) Make(ch.gameObject, dt);
                return go;
            }
            GameObject root;
            try
            {
                root = Make(srcRoot, null);
                root.name = srcRoot.name + "(Clone)";
                foreach (var (src, dst) in pairs)
                    foreach (var f in Fields(src.GetType(), !(src is MonoBehaviour)))
                    {
                        var v = CopyValue(f.GetValue(src), map, 0);
                        if (v != Skip) f.SetValue(dst, v);
                    }
                if (posed) { root.transform.localPosition = pos; root.transform.localRotation = rot; }
                else if (parent == null) { root.transform.localPosition = srcRoot.transform.position; root.transform.localRotation = srcRoot.transform.rotation; }
                if (parent != null)
                {
                    if (posed) { var ls = root.transform.localScale; root.transform.SetParent(parent, true); root.transform.localScale = ls; }
                    else { root.transform.parentT = parent; parent.children.Add(root.transform); }
                }
            }
            finally { building = wasBuilding; }
            var comps = new List<Component>();
            void Collect(GameObject g) { comps.AddRange(g.components); foreach (var ch in g.transform.children) Collect(ch.gameObject); }
            Collect(root);
            foreach (var c in comps) Awake(c);
            foreach (var c in comps) Refresh(c);
            return map[original];
        }

        internal static T[] SceneComponents<T>(bool includeInactive)
        {
            var list = new List<T>();
            foreach (var go in sceneObjects)
                if (!go.destroyed && (includeInactive || go.activeInHierarchy))
                    foreach (var c in go.components)
                        if (c is T t && !c.destroyed) list.Add(t);
            return list.ToArray();
        }
    }

    public static class Time
    {
        /// <summary>
        /// These are plain writable fields here, unlike Unity, where time, deltaTime,
        /// unscaledDeltaTime and frameCount are read-only properties. Only the members shown exist;
        /// others such as unscaledTime are not defined.
        /// </summary>
        public static float time, deltaTime, unscaledDeltaTime, timeScale = 1f, fixedDeltaTime = 0.02f;
        public static int frameCount;
    }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>
    /// Only buildIndex exists here, unlike Unity's Scene, which also has name, path, isLoaded and
    /// more.
    /// </summary>
    public struct Scene
    {
        public int buildIndex { get; internal set; }
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() => new Scene { buildIndex = Engine.sceneIndex };
        public static void LoadScene(int sceneBuildIndex) => Engine.pendingScene = sceneBuildIndex;
        /// <summary>
        /// This loads exactly as LoadScene does. The returned AsyncOperation has no progress,
        /// isDone or allowSceneActivation, unlike Unity's.
        /// </summary>
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) { LoadScene(sceneBuildIndex); return new AsyncOperation(); }
    }
}

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
    }
}
