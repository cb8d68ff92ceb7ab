// Stand-in for the Unity player loop, as the engine host runs it: the host builds a scene, loads it
// (Awake for all, then Start), and runs frames in real time: Start, Update, later calls,
// coroutines, Invoke, animators, then the destroys of the frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class Engine
    {
        class Routine
        {
            public MonoBehaviour owner;
            public Stack<IEnumerator> stack = new Stack<IEnumerator>();
            public double wakeAt;
            public int frame;
            public bool done;
        }

        static List<GameObject> objects = new List<GameObject>();
        static List<Component> components = new List<Component>();
        static List<Routine> routines = new List<Routine>();
        static List<(MonoBehaviour target, string method, double at)> invokes = new List<(MonoBehaviour, string, double)>();
        static List<Action> later = new List<Action>();
        static HashSet<GameObject> toDestroy = new HashSet<GameObject>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static Stopwatch clock = new Stopwatch();
        static double lastFrame;
        static bool loaded;
        static int frameCount;

        /// <summary>Destroys the current scene, if any, so that the host can build a new one.</summary>
        public static void NewScene()
        {
            foreach (GameObject go in objects.ToList()) MarkDestroyed(go);
            objects = new List<GameObject>();
            components = new List<Component>();
            routines = new List<Routine>();
            invokes.Clear();
            lock (later) later.Clear();
            toDestroy.Clear();
            loaded = false;
            clock.Restart();
            lastFrame = 0;
            Time.time = Time.deltaTime = 0;
        }

        /// <summary>Marks an object as a prefab: a template outside the scene.</summary>
        public static GameObject Prefab(GameObject root)
        {
            root.isPrefab = true;
            return root;
        }

        /// <summary>Loads the built scene: Awake on every active component in creation order, then Start.</summary>
        public static void Load()
        {
            loaded = true;
            foreach (Component c in components.ToList()) Wake(c);
            RunStarts();
        }

        /// <summary>Runs one frame; deltaTime is the real time since the last one.</summary>
        public static void Frame()
        {
            frameCount++;
            double now = clock.Elapsed.TotalSeconds;
            Time.deltaTime = (float)(now - lastFrame);
            // Time.time counts from the last NewScene, which restarts the clock, where Unity's
            // Time.time counts from the start of the app.
            Time.time = (float)now;
            lastFrame = now;

            RunStarts();
            foreach (Behaviour b in components.OfType<MonoBehaviour>().ToList())
                if (b.started && !b.destroyed && b.isActiveAndEnabled) Call(b, "Update");

            List<Action> due;
            lock (later) { due = later.ToList(); later.Clear(); }
            foreach (Action a in due) Guard(a);

            foreach (Routine r in routines.ToList())
                if (!r.done && r.frame != frameCount && Time.time >= r.wakeAt)
                    Step(r);
            routines.RemoveAll(r => r.done);

            foreach (var call in invokes.Where(i => i.at <= Time.time).ToList())
            {
                invokes.Remove(call);
                if (call.target) Call(call.target, call.method);
            }

            foreach (Animator animator in components.OfType<Animator>().ToList())
                if (!animator.destroyed && animator.isActiveAndEnabled) animator.Tick(Time.deltaTime);

            foreach (GameObject go in toDestroy.ToList())
            {
                go.transform.SetParent(null, false);
                MarkDestroyed(go);
            }
            toDestroy.Clear();
        }

        /// <summary>Runs frames in real time, about sixty a second, for the given seconds.</summary>
        public static void Run(double seconds)
        {
            double end = clock.Elapsed.TotalSeconds + seconds;
            do
            {
                Frame();
                System.Threading.Thread.Sleep(15);
            } while (clock.Elapsed.TotalSeconds < end);
        }

        /// <summary>Runs an action on the main thread at the next frame.</summary>
        public static void Later(Action action)
        {
            lock (later) later.Add(action);
        }

        /// <summary>A tap on an object: its IPointerDownHandler components get the pointer-down event.</summary>
        public static void Tap(GameObject target)
        {
            if (!target || !target.activeInHierarchy) return;
            foreach (IPointerDownHandler handler in target.components.OfType<IPointerDownHandler>().ToList())
                if (!(handler is Behaviour b) || b.enabled) Guard(() => handler.OnPointerDown(new PointerEventData()));
        }

        /// <summary>A click on a button that is shown; returns false where it is not.</summary>
        public static bool Click(Button button)
        {
            if (!button || !button.IsActive()) return false;
            Guard(button.onClick.Invoke);
            return true;
        }

        internal static void Register(GameObject go) => objects.Add(go);

        internal static void Attach(GameObject go, Component c)
        {
            c.gameObject = go;
            go.components.Add(c);
            components.Add(c);
            if (loaded) Wake(c);
        }

        internal static Object Find(Type type) =>
            components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c) && c.gameObject.inScene && c.gameObject.activeInHierarchy);

        internal static void Destroy(GameObject obj)
        {
            if (obj) toDestroy.Add(obj);
        }

        /// <summary>
        /// Switching an object on or off calls no OnEnable or OnDisable here, unlike Unity;
        /// activation only runs Awake on components that have not woken yet.
        /// </summary>
        internal static void ActiveChanged(GameObject go, bool active)
        {
            if (active)
            {
                WakeHierarchy(go);
                return;
            }
            HashSet<GameObject> off = new HashSet<GameObject>(go.Hierarchy(false));
            foreach (Routine r in routines.Where(r => off.Contains(r.owner.gameObject))) r.done = true;
            foreach (GameObject g in off) foreach (Animator a in g.components.OfType<Animator>()) a.ResetParameters();
        }

        internal static void StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Routine r = new Routine { owner = owner };
            r.stack.Push(routine);
            Step(r);
            if (!r.done) routines.Add(r);
        }

        internal static void Invoke(MonoBehaviour target, string method, float time) => invokes.Add((target, method, Time.time + time));

        /// <summary>Calls a method by name on each MonoBehaviour of the object, as an animation event does.</summary>
        internal static void SendMessage(GameObject go, string method)
        {
            foreach (MonoBehaviour b in go.components.OfType<MonoBehaviour>().ToList()) Call(b, method);
        }

        // Makes a copy of a hierarchy with its components' public and [SerializeField] fields;
        // references inside the hierarchy point at the copies, lists and arrays are copied.
        internal static GameObject Clone(GameObject original)
        {
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject root = CopyObjects(original, null, map);
            foreach (KeyValuePair<Object, Object> pair in map)
                if (pair.Key is Component from && !(from is Transform))
                    CopyFields(from, (Component)pair.Value, map);
            WakeHierarchy(root);
            return root;
        }

        static GameObject CopyObjects(GameObject original, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(original.name) { active = original.active };
            map[original] = copy;
            map[original.transform] = copy.transform;
            RectTransform from = (RectTransform)original.transform, to = (RectTransform)copy.transform;
            to.localPosition = from.localPosition;
            to.rotation = from.rotation;
            to.localScale = from.localScale;
            to.sizeDelta = from.sizeDelta;
            to.SetParent(parent, false);
            foreach (Component c in original.components.Where(c => !(c is Transform)))
            {
                Component added = (Component)Activator.CreateInstance(c.GetType());
                added.gameObject = copy;
                copy.components.Add(added);
                components.Add(added);
                map[c] = added;
            }
            foreach (Transform child in original.transform.children.ToList())
                CopyObjects(child.gameObject, copy.transform, map);
            return copy;
        }

        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != typeof(Component); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    object value = f.GetValue(from);
                    // Objects inside copied arrays and lists still point at the originals, and a
                    // field holding a plain serializable class is shared with the original;
                    // Unity's Instantiate points the former at the copies and makes new copies of
                    // the latter.
                    if (value is Object o && map.TryGetValue(o, out Object mapped)) value = mapped;
                    else if (value is Array array) value = array.Clone();
                    else if (value is IList list && value.GetType().IsGenericType) value = Activator.CreateInstance(value.GetType(), list);
                    f.SetValue(to, value);
                }
            }
        }

        static void Wake(Component c)
        {
            if (c is Behaviour b && !b.awoken && !b.destroyed && b.gameObject.inScene && b.gameObject.activeInHierarchy)
            {
                b.awoken = true;
                Call(b, "Awake");
            }
        }

        // After the scene has loaded, an object that is switched on or made wakes its components.
        static void WakeHierarchy(GameObject go)
        {
            if (loaded) foreach (GameObject g in go.Hierarchy(false)) foreach (Component c in g.components.ToList()) Wake(c);
        }

        static void RunStarts()
        {
            foreach (Behaviour b in components.OfType<MonoBehaviour>().ToList())
            {
                if (b.awoken && !b.started && !b.destroyed && b.isActiveAndEnabled)
                {
                    b.started = true;
                    Call(b, "Start");
                }
            }
        }

        static void Step(Routine r)
        {
            r.frame = frameCount;
            while (true)
            {
                if (!r.owner)
                {
                    r.done = true;
                    return;
                }
                IEnumerator top = r.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception ex)
                {
                    Debug.LogError(ex);
                    r.done = true;
                    return;
                }
                if (!more)
                {
                    r.stack.Pop();
                    if (r.stack.Count == 0)
                    {
                        r.done = true;
                        return;
                    }
                    continue;
                }
                if (top.Current is IEnumerator nested)
                {
                    r.stack.Push(nested);
                    continue;
                }
                // Any other yielded value, such as WaitForEndOfFrame, resumes on the next frame
                // here, where Unity resumes WaitForEndOfFrame at the end of the same frame.
                r.wakeAt = top.Current is WaitForSeconds wait ? Time.time + wait.seconds : 0;
                return;
            }
        }

        static void Call(Behaviour target, string name)
        {
            Type type = target.GetType();
            if (!methods.TryGetValue((type, name), out MethodInfo method))
            {
                for (Type t = type; method == null && t != null; t = t.BaseType)
                    method = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                methods[(type, name)] = method;
            }
            // The return value is dropped, so the body of an IEnumerator Start never runs here;
            // Unity runs such a Start as a coroutine.
            if (method != null) Guard(() => method.Invoke(target, null));
        }

        // An exception in a script is printed and the frame goes on, as the engine does.
        static void Guard(Action action)
        {
            try { action(); }
            catch (TargetInvocationException ex) { Debug.LogError(ex.InnerException); }
            catch (Exception ex) { Debug.LogError(ex); }
        }

        static void MarkDestroyed(GameObject go)
        {
            foreach (GameObject g in go.Hierarchy(false).ToList())
            {
                g.destroyed = true;
                foreach (Component c in g.components)
                {
                    if (c is Behaviour b && b.awoken && !b.destroyed) Call(b, "OnDestroy");
                    c.destroyed = true;
                    components.Remove(c);
                }
                objects.Remove(g);
            }
        }
    }
}
