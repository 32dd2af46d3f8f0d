// The engine stand-in's own runtime (no Unity counterpart in the scripts' API): the world of live
// objects, messages sent by name as Unity sends them, simulated frames, scene builders and
// prefab templates that the start registers, and the serialized clone behind Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;

namespace UnityEngine
{
    public static class Engine
    {
        internal sealed class Invocation
        {
            internal readonly string method;
            internal float due;
            internal readonly float repeat;

            internal Invocation(string method, float due, float repeat)
            {
                this.method = method;
                this.due = due;
                this.repeat = repeat;
            }
        }

        const BindingFlags Declared = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Object> destroyQueue = new List<Object>();
        static readonly List<KeyValuePair<float, Object>> timedDestroys = new List<KeyValuePair<float, Object>>();
        static readonly Dictionary<string, Action> sceneBuilders = new Dictionary<string, Action>();
        static readonly Dictionary<string, Func<GameObject>> prefabBuilders = new Dictionary<string, Func<GameObject>>();
        static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        static readonly Dictionary<string, MethodInfo> methodCache = new Dictionary<string, MethodInfo>();
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();
        static List<Component> pendingAwake;
        static int assetDepth;
        static string pendingScene;
        static float fixedTime;

        /// <summary>Length of one simulated frame in unscaled seconds.</summary>
        public static float frameLength = 1f / 60f;

        /// <summary>Exceptions thrown by the scripts' messages, coroutines and invokes.</summary>
        public static readonly List<Exception> errors = new List<Exception>();

        /// <summary>What IMGUI drew in this frame's Repaint pass.</summary>
        public static readonly List<string> guiDraws = new List<string>();

        /// <summary>Runs at the start of every frame's update, after the pending Start calls and before Update.</summary>
        public static event Action FrameStarted;

        /// <summary>Runs when Reset clears the world, so that the other stand-ins clear theirs.</summary>
        public static event Action Resetting;

        /// <summary>Runs after a scene has been built and woken.</summary>
        public static event Action<string> SceneLoaded;

        /// <summary>Set by Application.Quit.</summary>
        public static bool quitRequested;

        internal static string activeScene = string.Empty;

        internal static bool BuildingAsset
        {
            get { return assetDepth > 0; }
        }

        public static void RegisterScene(string name, Action builder)
        {
            sceneBuilders[name] = builder;
        }

        public static void RegisterPrefab(string path, Func<GameObject> builder)
        {
            prefabBuilders[path] = builder;
            prefabs.Remove(path);
        }

        internal static GameObject LoadPrefab(string path)
        {
            GameObject prefab;
            if (!prefabs.TryGetValue(path, out prefab))
            {
                Func<GameObject> builder;
                if (!prefabBuilders.TryGetValue(path, out builder))
                {
                    return null;
                }
                prefab = BuildAsset(builder);
                prefabs[path] = prefab;
            }
            return prefab;
        }

        /// <summary>Builds a prefab template: an object outside the scene that gets no messages until instantiated.</summary>
        public static GameObject BuildAsset(Func<GameObject> builder)
        {
            assetDepth++;
            try
            {
                return builder();
            }
            finally
            {
                assetDepth--;
            }
        }

        /// <summary>Builds objects whose messages wait until the whole batch exists, as a scene's do.</summary>
        public static void Build(Action builder)
        {
            bool outer = pendingAwake == null;
            if (outer)
            {
                pendingAwake = new List<Component>();
            }
            try
            {
                builder();
            }
            finally
            {
                if (outer)
                {
                    List<Component> woken = pendingAwake;
                    pendingAwake = null;
                    Wake(woken);
                }
            }
        }

        public static void Reset()
        {
            // Objects go as when the application ends: their OnDisable and OnDestroy let the
            // scripts drop what they hold in static state.
            foreach (GameObject go in objects.ToArray())
            {
                if (!go.destroyed && go.transform.parent == null)
                {
                    DestroyNow(go);
                }
            }
            if (Resetting != null)
            {
                Resetting();
            }
            objects.Clear();
            destroyQueue.Clear();
            timedDestroys.Clear();
            sceneBuilders.Clear();
            prefabBuilders.Clear();
            prefabs.Clear();
            pendingScene = null;
            activeScene = string.Empty;
            fixedTime = 0f;
            errors.Clear();
            guiDraws.Clear();
            quitRequested = false;
            Time.Reset();
            Input.Reset();
            PlayerPrefs.Reload();
        }

        internal static IEnumerable<GameObject> LiveObjects()
        {
            return objects.Where(go => !go.destroyed).ToArray();
        }

        internal static void Register(GameObject go)
        {
            if (!go.isAsset)
            {
                objects.Add(go);
            }
        }

        internal static void Report(Exception e)
        {
            if (e is TargetInvocationException && e.InnerException != null)
            {
                e = e.InnerException;
            }
            errors.Add(e);
            Debug.LogException(e);
        }

        #region Messages

        static MethodInfo FindMethod(Type type, string name, int argCount)
        {
            string key = type.FullName + ":" + name + ":" + argCount;
            MethodInfo found;
            if (methodCache.TryGetValue(key, out found))
            {
                return found;
            }
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour); t = t.BaseType)
            {
                MethodInfo[] methods = t.GetMethods(Declared).Where(m => m.Name == name && !m.IsGenericMethod).ToArray();
                if (methods.Length > 0)
                {
                    found = methods.FirstOrDefault(m => m.GetParameters().Length == argCount) ?? methods.FirstOrDefault(m => m.GetParameters().Length == 0);
                    break;
                }
            }
            methodCache[key] = found;
            return found;
        }

        /// <summary>Whether the behaviour's class declares the message.</summary>
        public static bool Declares(MonoBehaviour b, string message, int argCount = 0)
        {
            return FindMethod(b.GetType(), message, argCount) != null;
        }

        /// <summary>Sends a message to one behaviour, as Unity does: by name, whatever its access.</summary>
        public static void Send(MonoBehaviour b, string message, params object[] args)
        {
            MethodInfo m = FindMethod(b.GetType(), message, args.Length);
            if (m == null)
            {
                return;
            }
            try
            {
                object result = m.Invoke(b, m.GetParameters().Length == 0 ? null : args);
                IEnumerator routine = result as IEnumerator;
                if (routine != null)
                {
                    b.StartCoroutine(routine);
                }
            }
            catch (Exception e)
            {
                Report(e);
            }
        }

        /// <summary>Sends a message to every enabled behaviour of every active object.</summary>
        public static void SendToAll(string message, params object[] args)
        {
            foreach (MonoBehaviour b in Running())
            {
                if (b.isActiveAndEnabled)
                {
                    Send(b, message, args);
                }
            }
        }

        /// <summary>Sends a message to the enabled behaviours of one object.</summary>
        public static void SendToObject(GameObject go, string message, params object[] args)
        {
            foreach (MonoBehaviour b in go.GetComponents<MonoBehaviour>())
            {
                if (b.isActiveAndEnabled)
                {
                    Send(b, message, args);
                }
            }
        }

        static void SendFrequent(MonoBehaviour b, string message)
        {
            if (b.messageCache == null)
            {
                b.messageCache = new Dictionary<string, Action>();
            }
            Action call;
            if (!b.messageCache.TryGetValue(message, out call))
            {
                MethodInfo m = FindMethod(b.GetType(), message, 0);
                call = m != null && m.ReturnType == typeof(void) && m.GetParameters().Length == 0 ? (Action)Delegate.CreateDelegate(typeof(Action), b, m) : null;
                b.messageCache[message] = call;
            }
            if (call == null || !b.isActiveAndEnabled)
            {
                return;
            }
            try
            {
                call();
            }
            catch (Exception e)
            {
                Report(e);
            }
        }

        static List<MonoBehaviour> Running()
        {
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            foreach (GameObject go in objects.ToArray())
            {
                if (!go.destroyed && go.activeInHierarchy)
                {
                    foreach (Component c in go.components.ToArray())
                    {
                        MonoBehaviour b = c as MonoBehaviour;
                        if (b != null && b.awoken && b.isActiveAndEnabled)
                        {
                            list.Add(b);
                        }
                    }
                }
            }
            return list;
        }

        internal static List<Behaviour> RunningBehaviours(GameObject go)
        {
            List<Behaviour> list = new List<Behaviour>();
            foreach (Behaviour b in go.GetComponentsInChildren<Behaviour>(true))
            {
                if (b.awoken && b.isActiveAndEnabled)
                {
                    list.Add(b);
                }
            }
            return list;
        }

        static void Wake(IEnumerable<Component> components)
        {
            foreach (Component c in components.ToArray())
            {
                Behaviour b = c as Behaviour;
                if (b == null || b.awoken || b.destroyed || !b.gameObject.activeInHierarchy || b.gameObject.isAsset)
                {
                    continue;
                }
                b.awoken = true;
                MonoBehaviour mb = b as MonoBehaviour;
                if (mb == null)
                {
                    continue;
                }
                Send(mb, "Awake");
                if (mb.isActiveAndEnabled)
                {
                    Send(mb, "OnEnable");
                }
            }
        }

        internal static void Added(Component c)
        {
            if (c.gameObject.isAsset)
            {
                return;
            }
            if (pendingAwake != null)
            {
                pendingAwake.Add(c);
            }
            else
            {
                Wake(new[] { c });
            }
        }

        internal static void ActivationChanged(GameObject go, List<Behaviour> before)
        {
            if (go.isAsset)
            {
                return;
            }
            foreach (Behaviour b in before)
            {
                if (!b.isActiveAndEnabled)
                {
                    MonoBehaviour mb = b as MonoBehaviour;
                    if (mb != null)
                    {
                        Send(mb, "OnDisable");
                        mb.StopAllCoroutines();
                    }
                }
            }
            if (!go.activeInHierarchy)
            {
                return;
            }
            Behaviour[] all = go.GetComponentsInChildren<Behaviour>(true);
            if (pendingAwake != null)
            {
                pendingAwake.AddRange(all);
                return;
            }
            foreach (Behaviour b in all)
            {
                if (!b.gameObject.activeInHierarchy || b.destroyed)
                {
                    continue;
                }
                if (!b.awoken)
                {
                    Wake(new[] { b });
                }
                else if (b.isActiveAndEnabled && !before.Contains(b) && b is MonoBehaviour)
                {
                    Send((MonoBehaviour)b, "OnEnable");
                }
            }
        }

        internal static void EnabledChanged(Behaviour b, bool wasRunning)
        {
            MonoBehaviour mb = b as MonoBehaviour;
            if (mb == null || !b.awoken || wasRunning == b.isActiveAndEnabled)
            {
                return;
            }
            Send(mb, wasRunning ? "OnDisable" : "OnEnable");
        }

        #endregion

        #region Destroy

        internal static void QueueDestroy(Object obj, float t)
        {
            if (t > 0f)
            {
                timedDestroys.Add(new KeyValuePair<float, Object>(Time.time + t, obj));
                return;
            }
            obj.destroyQueued = true;
            destroyQueue.Add(obj);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed)
            {
                return;
            }
            GameObject go = obj as GameObject;
            Component component = obj as Component;
            if (go != null)
            {
                List<Behaviour> running = RunningBehaviours(go);
                List<GameObject> hierarchy = new List<GameObject>();
                Collect(go, hierarchy);
                foreach (Behaviour b in running)
                {
                    if (b is MonoBehaviour)
                    {
                        Send((MonoBehaviour)b, "OnDisable");
                    }
                }
                foreach (GameObject g in hierarchy)
                {
                    foreach (MonoBehaviour b in g.components.OfType<MonoBehaviour>().ToArray())
                    {
                        if (b.awoken && !b.destroyed)
                        {
                            Send(b, "OnDestroy");
                        }
                    }
                }
                go.transform.Detach();
                MarkDestroyed(go);
            }
            else if (component != null && !(component is Transform))
            {
                Behaviour b = component as Behaviour;
                MonoBehaviour mb = component as MonoBehaviour;
                if (mb != null && b.awoken)
                {
                    if (mb.isActiveAndEnabled)
                    {
                        Send(mb, "OnDisable");
                    }
                    Send(mb, "OnDestroy");
                }
                component.gameObject.components.Remove(component);
                MarkDestroyed(component);
            }
            else
            {
                // A Transform, and any Object that is neither a GameObject nor a Component, is
                // only flagged destroyed here, and a Transform stays in its object's component
                // list. Unity refuses to destroy a Transform and logs an error instead.
                obj.destroyed = true;
            }
        }

        static void Collect(GameObject go, List<GameObject> list)
        {
            list.Add(go);
            foreach (Transform child in go.transform.children.ToArray())
            {
                Collect(child.gameObject, list);
            }
        }

        static void MarkDestroyed(Object obj)
        {
            GameObject go = obj as GameObject;
            if (go != null)
            {
                foreach (Transform child in go.transform.children.ToArray())
                {
                    MarkDestroyed(child.gameObject);
                }
                foreach (Component c in go.components)
                {
                    MarkDestroyed(c);
                }
                objects.Remove(go);
            }
            MonoBehaviour mb = obj as MonoBehaviour;
            if (mb != null)
            {
                mb.StopAllCoroutines();
                mb.invocations.Clear();
            }
            obj.destroyed = true;
        }

        static void ProcessDestroys()
        {
            for (int i = timedDestroys.Count - 1; i >= 0; i--)
            {
                if (Time.time >= timedDestroys[i].Key)
                {
                    Object obj = timedDestroys[i].Value;
                    timedDestroys.RemoveAt(i);
                    if (!obj.destroyed && !obj.destroyQueued)
                    {
                        obj.destroyQueued = true;
                        destroyQueue.Add(obj);
                    }
                }
            }
            while (destroyQueue.Count > 0)
            {
                Object obj = destroyQueue[0];
                destroyQueue.RemoveAt(0);
                DestroyNow(obj);
            }
        }

        #endregion

        #region Frames

        /// <summary>Runs one frame: fixed steps, Update, coroutines and invokes, LateUpdate, OnGUI, destroys, scene load.</summary>
        public static void Step()
        {
            Time.Advance(frameLength);

            if (Time.timeScale > 0f)
            {
                while (fixedTime + Time.fixedDeltaTime <= Time.time)
                {
                    fixedTime += Time.fixedDeltaTime;
                    Time.inFixedStep = true;
                    foreach (MonoBehaviour b in Running())
                    {
                        SendFrequent(b, "FixedUpdate");
                    }
                    Physics.UpdateTriggers();
                    Time.inFixedStep = false;
                }
            }

            StartPending();
            if (FrameStarted != null)
            {
                FrameStarted();
            }
            // What the frame's deliveries created starts before the updates too.
            StartPending();
            foreach (MonoBehaviour b in Running())
            {
                if (b.started)
                {
                    SendFrequent(b, "Update");
                }
            }

            RunCoroutinesAndInvokes();

            foreach (MonoBehaviour b in Running())
            {
                if (b.started)
                {
                    SendFrequent(b, "LateUpdate");
                }
            }

            RunGUI();

            ProcessDestroys();
            if (pendingScene != null)
            {
                string scene = pendingScene;
                pendingScene = null;
                DoLoadScene(scene);
                // What the new scene's Awake destroyed is gone before its first Start, as in Unity.
                ProcessDestroys();
            }
        }

        // Also what those Start calls create.
        static void StartPending()
        {
            bool any = true;
            while (any)
            {
                any = false;
                foreach (MonoBehaviour b in Running())
                {
                    if (!b.started && b.isActiveAndEnabled)
                    {
                        b.started = true;
                        any = true;
                        Send(b, "Start");
                    }
                }
            }
        }

        /// <summary>Runs the given number of frames, stopping early when the application quits.</summary>
        public static void Run(int frames)
        {
            for (int i = 0; i < frames && !quitRequested; i++)
            {
                Step();
            }
        }

        /// <summary>Runs frames until the given game seconds have passed.</summary>
        public static void RunSeconds(float seconds)
        {
            float end = Time.realtimeSinceStartup + seconds;
            while (Time.realtimeSinceStartup < end - 1e-4f && !quitRequested)
            {
                Step();
            }
        }

        static void RunCoroutinesAndInvokes()
        {
            foreach (GameObject go in objects.ToArray())
            {
                if (go.destroyed || !go.activeInHierarchy)
                {
                    continue;
                }
                foreach (MonoBehaviour b in go.components.OfType<MonoBehaviour>().ToArray())
                {
                    foreach (Coroutine co in b.coroutines.ToArray())
                    {
                        if (!co.done && co.Ready())
                        {
                            co.Step();
                        }
                    }
                    b.coroutines.RemoveAll(co => co.done);
                    foreach (Invocation inv in b.invocations.ToArray())
                    {
                        if (b.destroyed || Time.time < inv.due || !b.invocations.Contains(inv))
                        {
                            continue;
                        }
                        if (inv.repeat > 0f)
                        {
                            inv.due += inv.repeat;
                        }
                        else
                        {
                            b.invocations.Remove(inv);
                        }
                        MethodInfo m = FindMethod(b.GetType(), inv.method, 0);
                        if (m == null)
                        {
                            Debug.LogError("Invoke: " + b.GetType().Name + " has no method " + inv.method + " without parameters");
                            continue;
                        }
                        Send(b, inv.method);
                    }
                }
            }
        }

        static void RunGUI()
        {
            guiDraws.Clear();
            // Only a Repaint pass runs, plus MouseDown and MouseUp passes for the left mouse
            // button. There is no Layout pass and no keyboard or other-button event. Unity sends
            // OnGUI a Layout event ahead of each event and also delivers keyboard events and
            // events for every mouse button.
            List<EventType> passes = new List<EventType> { EventType.Repaint };
            if (Input.GetMouseButtonDown(0))
            {
                passes.Add(EventType.MouseDown);
            }
            if (Input.GetMouseButtonUp(0))
            {
                passes.Add(EventType.MouseUp);
            }
            foreach (EventType pass in passes)
            {
                foreach (MonoBehaviour b in Running())
                {
                    if (!b.started || !Declares(b, "OnGUI"))
                    {
                        continue;
                    }
                    GUI.BeginPass(pass);
                    SendFrequent(b, "OnGUI");
                    try
                    {
                        GUI.EndPass();
                    }
                    catch (Exception e)
                    {
                        Report(e);
                    }
                }
            }
        }

        #endregion

        #region Scenes

        internal static void LoadScene(string name)
        {
            pendingScene = name;
        }

        static void DoLoadScene(string name)
        {
            Action builder;
            if (!sceneBuilders.TryGetValue(name, out builder))
            {
                Debug.LogError("LoadScene: no builder is registered for the scene '" + name + "'");
                return;
            }
            foreach (GameObject go in objects.ToArray())
            {
                if (!go.destroyed && go.transform.parent == null && !go.keptOnLoad)
                {
                    DestroyNow(go);
                }
            }
            activeScene = name;
            Time.timeSinceLevelLoad = 0f;
            Build(builder);
            if (SceneLoaded != null)
            {
                SceneLoaded(name);
            }
        }

        #endregion

        #region Instantiate

        internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
        {
            if (original == null)
            {
                throw new ArgumentException("Instantiate: the original is null or destroyed");
            }
            Component component = original as Component;
            GameObject source = original as GameObject ?? component.gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            List<Component> sources = new List<Component>();
            List<Component> created = new List<Component>();
            GameObject clone = CloneObject(source, null, map, sources, created);
            clone.name = source.name + "(Clone)";
            for (int i = 0; i < created.Count; i++)
            {
                CopySerialized(sources[i], created[i], map);
                FillSerializedDefaults(created[i]);
            }
            if (position.HasValue)
            {
                clone.transform.position = position.Value;
                clone.transform.rotation = rotation.Value;
            }
            if (!clone.isAsset)
            {
                if (pendingAwake != null)
                {
                    pendingAwake.AddRange(created);
                }
                else
                {
                    Wake(created);
                }
            }
            return component == null ? (Object)clone : map[component];
        }

        static GameObject CloneObject(GameObject source, Transform parent, Dictionary<Object, Object> map, List<Component> sources, List<Component> created)
        {
            GameObject go = new GameObject(source.name, source.transform is RectTransform, new Type[0]);
            go.tag = source.tag;
            go.layer = source.layer;
            go.activeSelfValue = source.activeSelfValue;
            go.transform.CopyFrom(source.transform);
            if (parent != null)
            {
                go.transform.SetParent(parent, false);
            }
            map[source] = go;
            map[source.transform] = go.transform;
            foreach (Component c in source.components)
            {
                if (c is Transform || c.destroyed)
                {
                    continue;
                }
                Component copy = go.Attach(c.GetType());
                map[c] = copy;
                sources.Add(c);
                created.Add(copy);
            }
            foreach (Transform child in source.transform.children)
            {
                CloneObject(child.gameObject, go.transform, map, sources, created);
            }
            return go;
        }

        static FieldInfo[] SerializedFields(Type type)
        {
            FieldInfo[] fields;
            if (!fieldCache.TryGetValue(type, out fields))
            {
                List<FieldInfo> list = new List<FieldInfo>();
                for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(Declared))
                    {
                        if ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsNotSerialized && !f.IsInitOnly && IsSerializable(f.FieldType))
                        {
                            list.Add(f);
                        }
                    }
                }
                fields = list.ToArray();
                fieldCache[type] = fields;
            }
            return fields;
        }

        static bool IsSerializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
            {
                return true;
            }
            if (t.IsArray)
            {
                return t.GetArrayRank() == 1 && !t.GetElementType().IsArray && IsSerializable(t.GetElementType());
            }
            if (t.IsGenericType)
            {
                // This check accepts a List of Lists, a List of arrays or an array of Lists, and
                // refuses only arrays of arrays. Unity's serializer skips all such nested
                // containers.
                return t.GetGenericTypeDefinition() == typeof(List<>) && IsSerializable(t.GetGenericArguments()[0]);
            }
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract)
            {
                return false;
            }
            return (t.IsValueType && t.Namespace == "UnityEngine") || t.IsSerializable;
        }

        static void CopySerialized(Component from, Component to, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo f in SerializedFields(from.GetType()))
            {
                f.SetValue(to, CloneValue(f.GetValue(from), map));
            }
            Behaviour b = from as Behaviour;
            if (b != null)
            {
                ((Behaviour)to).enabledValueRaw = b.enabledValueRaw;
            }
        }

        static object CloneValue(object value, Dictionary<Object, Object> map)
        {
            if (value == null)
            {
                return null;
            }
            Object unityObject = value as Object;
            if (unityObject != null)
            {
                Object mapped;
                return map.TryGetValue(unityObject, out mapped) ? mapped : unityObject;
            }
            Type t = value.GetType();
            if (t.IsPrimitive || t.IsEnum || value is string)
            {
                return value;
            }
            Array array = value as Array;
            if (array != null)
            {
                Array copy = Array.CreateInstance(t.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    copy.SetValue(CloneValue(array.GetValue(i), map), i);
                }
                return copy;
            }
            IList list = value as IList;
            if (list != null)
            {
                IList copy = (IList)Activator.CreateInstance(t);
                foreach (object item in list)
                {
                    copy.Add(CloneValue(item, map));
                }
                return copy;
            }
            if (!IsSerializable(t))
            {
                return null;
            }
            if (t.IsValueType && t.Namespace == "UnityEngine")
            {
                return value;
            }
            // Unity serializes a plain class or struct by value: its serialized fields are copied,
            // the rest keep what the constructor gives.
            object result = t.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(t) : FormatterServices.GetUninitializedObject(t);
            for (Type k = t; k != null && k != typeof(object) && k != typeof(ValueType); k = k.BaseType)
            {
                foreach (FieldInfo f in k.GetFields(Declared))
                {
                    if (!f.IsNotSerialized && !f.IsInitOnly && IsSerializable(f.FieldType))
                    {
                        f.SetValue(result, CloneValue(f.GetValue(value), map));
                    }
                }
            }
            return result;
        }

        /// <summary>Leaves a new component's serialized fields as Unity's serializer does: no null strings, arrays, lists or serializable classes.</summary>
        internal static void FillSerializedDefaults(Component c)
        {
            // Only the component's own serialized fields are filled. A null string, array, list or
            // class nested inside a serialized class stays null here, because CloneValue passes
            // nulls through. Unity's serializer fills such fields at every level it serializes.
            foreach (FieldInfo f in SerializedFields(c.GetType()))
            {
                if (f.GetValue(c) != null)
                {
                    continue;
                }
                Type t = f.FieldType;
                if (t == typeof(string))
                {
                    f.SetValue(c, string.Empty);
                }
                else if (t.IsArray)
                {
                    f.SetValue(c, Array.CreateInstance(t.GetElementType(), 0));
                }
                else if (t.IsGenericType || (!t.IsValueType && !typeof(Object).IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null))
                {
                    f.SetValue(c, Activator.CreateInstance(t));
                }
            }
        }

        #endregion
    }
}
