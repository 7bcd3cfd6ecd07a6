// Stand-in for Unity's player loop (not a Unity API): the host steps frames, loads scenes and registers assets here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>
    /// Drives the imitated player loop, which the host advances with Step or Wait. Each Frame
    /// advances Time, then runs Later callbacks, Start, Update, Invoke timers, coroutines,
    /// LateUpdate and end-of-frame coroutines, and finally queued destroys and any pending scene
    /// load. Messages are found by reflection and cached, and anything they throw goes to Errors
    /// and the log. Instantiate works by rebuilding the hierarchy and copying serialized fields,
    /// remapping references inside the clone.
    /// </summary>
    public static class Engine
    {
        public static float FrameTime = 0.02f;
        public static string DataPath;
        public static string ResourcesRoot = FindResources();
        public static readonly List<Exception> Errors = new List<Exception>();
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<Behaviour> behaviours = new List<Behaviour>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        private static readonly List<(int frame, Action action)> later = new List<(int, Action)>();
        private static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
        private static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
        internal static bool assetMode, building;
        internal static string activeScene = "", pendingScene;

        public static IReadOnlyList<GameObject> Roots => roots;
        public static void RegisterScene(string name, Action build) => scenes[name] = build;
        public static void RegisterAsset(string path, Object asset) => assets[path] = asset;
        public static void Later(Action action, int frames = 1) => later.Add((Time.frameCount + Math.Max(frames, 1), action));

        public static IDisposable BuildingAssets()
        {
            assetMode = true;
            return new Scope(() => assetMode = false);
        }

        private sealed class Scope : IDisposable
        {
            private readonly Action _end;
            public Scope(Action end) => _end = end;
            public void Dispose() => _end();
        }

        private static string FindResources()
        {
            for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
            {
                var path = Path.Combine(dir.FullName, "src", "Resources");
                if (Directory.Exists(path)) return path;
            }
            return "Resources";
        }

        public static void Wait(float seconds)
        {
            for (int i = 0, n = (int)Math.Ceiling(seconds / FrameTime - 1e-4); i < n; i++)
                Step();
        }

        public static void Step(int frames = 1)
        {
            for (int f = 0; f < frames; f++)
                Frame();
        }

        /// <summary>Saves PlayerPrefs and tells every behaviour, as a quitting player does.</summary>
        public static void Quit()
        {
            Broadcast("OnApplicationQuit");
            PlayerPrefs.Save();
        }

        private static void Frame()
        {
            Time.Advance(FrameTime);
            foreach (var item in later.Where(l => l.frame <= Time.frameCount).ToList())
            {
                later.Remove(item);
                Guard(item.action);
            }
            foreach (var b in behaviours.ToArray())
                if (b.awoken && !b.started && b.isActiveAndEnabled && b is MonoBehaviour)
                {
                    b.started = true;
                    Call(b, "Start");
                }
            foreach (var b in behaviours.ToArray())
                if (b.started && b.isActiveAndEnabled) Call(b, "Update");
            foreach (var inv in invokes.ToArray())
            {
                if (!inv.owner)
                {
                    invokes.Remove(inv);
                    continue;
                }
                if (inv.time > Time.time || !inv.owner.gameObject.activeInHierarchy) continue;
                if (inv.repeat < 0) invokes.Remove(inv);
                else inv.time += Math.Max(inv.repeat, FrameTime);
                Call(inv.owner, inv.method);
            }
            RunCoroutines(false);
            foreach (var b in behaviours.ToArray())
                if (b.started && b.isActiveAndEnabled) Call(b, "LateUpdate");
            RunCoroutines(true);
            Input.EndFrame();
            while (destroyQueue.Count > 0)
            {
                var obj = destroyQueue[0];
                destroyQueue.RemoveAt(0);
                Object.DestroyImmediate(obj);
            }
            if (pendingScene != null) LoadScene();
        }

        private static void LoadScene()
        {
            var name = pendingScene;
            pendingScene = null;
            foreach (var root in roots.ToArray())
                if (!root.dontDestroy) root.DestroyNow();
            activeScene = name;
            building = true;
            try
            {
                if (scenes.TryGetValue(name, out var build)) build();
            }
            finally
            {
                building = false;
            }
            foreach (var root in roots.ToArray())
                if (root.activeInHierarchy) Activate(root, true);
        }

        internal static void Register(Component c)
        {
            if (c is Behaviour b && !c.gameObject.isAsset) behaviours.Add(b);
        }

        internal static void Unregister(Component c)
        {
            if (c is Behaviour b) behaviours.Remove(b);
            coroutines.RemoveAll(co => co.owner == c);
        }

        internal static void ActiveChanged(GameObject go, bool was)
        {
            bool now = go.activeInHierarchy;
            if (!was && now && !building) Activate(go, true);
            if (was && !now) Deactivate(go);
        }

        /// <summary>Awake and OnEnable per component, as the object becomes active.</summary>
        internal static void Activate(GameObject go, bool children)
        {
            foreach (var c in go.components.ToArray())
            {
                if (!(c is Behaviour b) || b.destroyed || !go.activeInHierarchy) continue;
                if (!b.awoken)
                {
                    b.awoken = true;
                    Call(b, "Awake");
                }
                if (b.enabled && !b.onEnabled && go.activeInHierarchy && !b.destroyed)
                {
                    b.onEnabled = true;
                    Call(b, "OnEnable");
                }
            }
            if (children)
                foreach (var child in go.transform.children.ToArray())
                    if (child.gameObject.activeInHierarchy) Activate(child.gameObject, true);
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (var c in go.components.ToArray())
                if (c is Behaviour b && b.onEnabled)
                {
                    b.onEnabled = false;
                    Call(b, "OnDisable");
                }
            coroutines.RemoveAll(co => co.owner?.go == go);
            foreach (var child in go.transform.children.ToArray())
                if (child.gameObject.activeSelf) Deactivate(child.gameObject);
        }

        /// <summary>Calls a message by name (private or public, the most derived one), logging what it throws.</summary>
        internal static object Call(Component target, string method, object[] args = null)
        {
            var m = FindMethod(target.GetType(), method, args?.Length ?? 0);
            if (m == null) return null;
            try
            {
                var result = m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
                // Any message that returns an IEnumerator is started as a coroutine, including
                // Awake and Update, which Unity does not run as coroutines.
                if (result is IEnumerator routine && target is MonoBehaviour mb) mb.StartCoroutine(routine);
                return result;
            }
            catch (Exception e)
            {
                Errors.Add(e);
                Debug.LogException(e);
                return null;
            }
        }

        internal static void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Errors.Add(e);
                Debug.LogException(e);
            }
        }

        internal static MethodInfo FindMethod(Type type, string name, int argCount)
        {
            if (methods.TryGetValue((type, name, argCount), out var found)) return found;
            for (var t = type; t != null && t != typeof(Component); t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == argCount);
                if (found != null) break;
            }
            return methods[(type, name, argCount)] = found;
        }

        /// <summary>Sends a message by name to every active, enabled MonoBehaviour that declares it.</summary>
        public static void Broadcast(string method, params object[] args)
        {
            foreach (var b in behaviours.ToArray())
                if (b is MonoBehaviour && b.isActiveAndEnabled && FindMethod(b.GetType(), method, args.Length) != null)
                    Call(b, method, args.Length == 0 ? null : args);
        }

        internal sealed class Invocation
        {
            public readonly MonoBehaviour owner;
            public readonly string method;
            public float time;
            public readonly float repeat;

            public Invocation(MonoBehaviour owner, string method, float time, float repeat)
            {
                this.owner = owner;
                this.method = method;
                this.time = time;
                this.repeat = repeat;
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine(owner, routine);
            coroutines.Add(co);
            Resume(co);
            return co;
        }

        private static void RunCoroutines(bool endOfFrame)
        {
            foreach (var co in coroutines.ToArray())
            {
                if (co.stopped || co.done || !co.owner)
                {
                    coroutines.Remove(co);
                    continue;
                }
                if (co.Ready(endOfFrame)) Resume(co);
            }
        }

        private static void Resume(Coroutine co)
        {
            while (!co.stopped)
            {
                var top = co.stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Errors.Add(e);
                    Debug.LogException(e);
                    moved = false;
                    co.stack.Clear();
                    co.stack.Push(top);
                }
                if (!moved)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0)
                    {
                        co.done = true;
                        coroutines.Remove(co);
                        return;
                    }
                    continue;
                }
                if (top.Current is IEnumerator nested)
                {
                    co.stack.Push(nested);
                    continue;
                }
                co.Wait(top.Current);
                return;
            }
        }

        /// <summary>Instantiate: clones a GameObject hierarchy, remapping references inside it, then wakes it.</summary>
        internal static Object Clone(Object original, Transform parent, bool worldPositionStays, Action<Transform> place = null)
        {
            if (!(original is GameObject source))
            {
                // Other objects, such as a ScriptableObject, get a memberwise copy, so their lists
                // and class fields are shared with the original, while Unity copies their
                // serialized data.
                var copy = original is Component c ? Clone(c.gameObject, parent, worldPositionStays, place) : original.CloneObject();
                if (original is Component comp)
                    return ((GameObject)copy).components[comp.gameObject.components.IndexOf(comp)];
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<(Component from, Component to)>();
            var clone = CloneHierarchy(source, map, pairs);
            clone.name = source.name + "(Clone)";
            foreach (var (from, to) in pairs)
                CopyFields(from, to, map);
            if (parent != null)
            {
                clone.transform.SetParentRaw(parent);
                if (worldPositionStays)
                {
                    clone.transform.position = source.transform.position;
                    clone.transform.rotation = source.transform.rotation;
                }
            }
            place?.Invoke(clone.transform);
            if (clone.activeInHierarchy && !building) Activate(clone, true);
            return clone;
        }

        private static GameObject CloneHierarchy(GameObject source, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            var types = source.transform is RectTransform ? new[] { typeof(RectTransform) } : new Type[0];
            var go = new GameObject(source.name, types) { tag = source.tag, layer = source.layer };
            if (!source.activeSelf) go.SetActive(false);
            var t = go.transform;
            t.localPosition = source.transform.localPosition;
            t.localRotation = source.transform.localRotation;
            t.localScale = source.transform.localScale;
            if (t is RectTransform rt) rt.sizeDelta = ((RectTransform)source.transform).sizeDelta;
            map[source] = go;
            map[source.transform] = t;
            foreach (var c in source.components)
            {
                if (c is Transform || c.destroyed) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                go.Attach(copy);
                Register(copy);
                map[c] = copy;
                pairs.Add((c, copy));
            }
            foreach (var child in source.transform.children)
                CloneHierarchy(child.gameObject, map, pairs).transform.SetParentRaw(t);
            return go;
        }

        private static readonly Dictionary<Type, FieldInfo[]> serialized = new Dictionary<Type, FieldInfo[]>();

        internal static FieldInfo[] SerializedFields(Type type)
        {
            if (serialized.TryGetValue(type, out var fields)) return fields;
            var list = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(Component) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsNotSerialized || (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null)) continue;
                    if (typeof(Delegate).IsAssignableFrom(f.FieldType) || IsDictionary(f.FieldType)) continue;
                    list.Add(f);
                }
            return serialized[type] = list.ToArray();
        }

        private static bool IsDictionary(Type t) => t.IsGenericType
            && (t.GetGenericTypeDefinition() == typeof(Dictionary<,>) || t.GetGenericTypeDefinition() == typeof(HashSet<>));

        private static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth = 0)
        {
            foreach (var f in SerializedFields(from.GetType()))
                f.SetValue(to, CloneValue(f.GetValue(from), map, depth));
        }

        private static object CloneValue(object value, Dictionary<Object, Object> map, int depth)
        {
            // A null value stays null, even for a field of a serializable plain class, which
            // Unity's serializer fills with a new instance.
            if (value == null) return null;
            if (value is Object o) return map.TryGetValue(o, out var mapped) ? mapped : o;
            var type = value.GetType();
            if (type.IsPrimitive || type.IsEnum || value is string || depth > 10) return value;
            if (value is Array array)
            {
                var copy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                    copy.SetValue(CloneValue(array.GetValue(i), map, depth + 1), i);
                return copy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (var item in (IList)value)
                    list.Add(CloneValue(item, map, depth + 1));
                return list;
            }
            if (type.IsValueType)
            {
                var box = RuntimeHelpers.GetObjectValue(value);
                CopyFields(value, box, map, depth + 1);
                return box;
            }
            // A value whose class is not marked Serializable is shared by reference with the
            // clone, where Unity does not copy such a field and the clone keeps its own initial
            // value.
            if (!type.IsSerializable || typeof(Delegate).IsAssignableFrom(type)) return value;
            var instance = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(type, true)
                : RuntimeHelpers.GetUninitializedObject(type);
            CopyFields(value, instance, map, depth + 1);
            return instance;
        }
    }
}
