// Stand-in for the Unity engine: the player loop, plus the host's hooks (scenes, frames, text screen, typed input).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;

namespace UnityEngine
{
    public static class Player
    {
        private const BindingFlags AnyInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        /// <summary>
        /// Each frame passes this fixed step to Time.Advance unless RealPace is set, so frame
        /// timing does not follow the wall clock; Unity measures each frame's real duration.
        /// </summary>
        private const float FrameTime = 1f / 30f;
        private static readonly string[] StateMembers = { "text", "value", "spriteName", "isEnabled" };

        public static bool RealPace;
        public static string PlayerPrefsPath = PlayerPrefs.DefaultPath;

        private static readonly List<GameObject> objects = new List<GameObject>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<Object> pendingDestroy = new List<Object>();
        private static readonly List<List<GameObject>> loading = new List<List<GameObject>>();
        private static readonly Dictionary<int, Action> sceneBuilders = new Dictionary<int, Action>();
        private static readonly Dictionary<int, string> sceneNames = new Dictionary<int, string>();
        private static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
        private static readonly Dictionary<string, Action<GameObject>> prefabBuilders = new Dictionary<string, Action<GameObject>>();
        private static readonly Dictionary<Type, Dictionary<string, MethodInfo>> messages = new Dictionary<Type, Dictionary<string, MethodInfo>>();
        private static readonly Stopwatch clock = Stopwatch.StartNew();
        private static int loadedLevel = -1;
        private static int pendingLevel = -1;
        private static bool inFrame;
        private static double lastFrame;

        internal static int LoadedLevel
        {
            get
            {
                return loadedLevel;
            }
        }

        internal static string LoadedLevelName
        {
            get
            {
                string name;
                return sceneNames.TryGetValue(loadedLevel, out name) ? name : string.Empty;
            }
        }

        public static void RegisterScene(int index, string name, Action build)
        {
            sceneNames[index] = name;
            sceneBuilders[index] = build;
        }

        // A prefab is a path whose builder puts the scripts on the prefab's root object.
        public static void RegisterPrefab(string path, Action<GameObject> build)
        {
            prefabBuilders[path] = build;
        }

        // A new run: every object goes, those that an OnDestroy makes on the way included.
        public static void Reset()
        {
            while (objects.Count > 0)
            {
                foreach (GameObject go in objects.ToArray())
                {
                    if (go.transform.parent == null)
                    {
                        DestroyNow(go);
                    }
                }
            }
            coroutines.Clear();
            pendingDestroy.Clear();
            loading.Clear();
            sceneBuilders.Clear();
            sceneNames.Clear();
            assets.Clear();
            prefabBuilders.Clear();
            loadedLevel = -1;
            pendingLevel = -1;
            Application.logCallback = null;
            Time.timeScale = 1f;
        }

        public static void LoadScene(int index)
        {
            RequestLevel(index);
            if (!inFrame)
            {
                LoadPendingLevel();
            }
        }

        public static void RunFrame()
        {
            float dt = FrameTime;
            if (RealPace)
            {
                // With RealPace the frame sleeps until 1/30 s after the previous one, then uses
                // the measured gap capped at 0.25 s, so a 0.4 s stall gives dt 0.25; the first
                // paced frame, with lastFrame still 0, uses the fixed step.
                double wait = lastFrame + FrameTime - clock.Elapsed.TotalSeconds;
                if (wait > 0)
                {
                    Thread.Sleep(TimeSpan.FromSeconds(wait));
                }
                double now = clock.Elapsed.TotalSeconds;
                dt = lastFrame > 0 ? (float)Math.Min(now - lastFrame, 0.25) : FrameTime;
                lastFrame = now;
            }
            Time.Advance(dt);
            inFrame = true;
            try
            {
                RunStarts();
                // FixedUpdate runs exactly once per frame, before Update; Unity runs it on its own
                // fixed timestep, which can mean zero or several calls in one frame.
                Broadcast("FixedUpdate");
                Resume(typeof(WaitForFixedUpdate));
                RunStarts();
                Broadcast("Update");
                Resume(null);
                RunStarts();
                Broadcast("LateUpdate");
                ProcessDestroys();
                Resume(typeof(WaitForEndOfFrame));
                ProcessDestroys();
            }
            finally
            {
                inFrame = false;
            }
            LoadPendingLevel();
        }

        public static bool RunUntil(Func<bool> condition, float seconds)
        {
            float end = Time.realtimeSinceStartup + seconds;
            while (!condition())
            {
                if (Time.realtimeSinceStartup >= end)
                {
                    return false;
                }
                RunFrame();
            }
            return true;
        }

        public static void RunFor(float seconds)
        {
            RunUntil(delegate { return false; }, seconds);
        }

        public static string Screen()
        {
            StringBuilder text = new StringBuilder();
            foreach (GameObject go in objects)
            {
                if (go.transform.parent == null && go.activeSelf)
                {
                    DumpObject(go, go.name, text);
                }
            }
            return text.ToString();
        }

        // The name of an object, or the end of its path on the screen ("skills/itemList/renderer_001").
        // Input comes in a frame's Update, after the Starts still pending, as in Unity.
        public static bool Click(string name)
        {
            // The first active object in creation order whose name or path ending matches takes
            // the press, wherever it sits and whatever covers it, with no hit test such as Unity's
            // input makes; only a disabled Collider on that object blocks it, and each of its
            // components that declares them gets OnPress(true), OnPress(false), then OnClick.
            RunStarts();
            GameObject go = FindActive(name);
            if (go == null)
            {
                return false;
            }
            Collider collider = go.GetComponent<Collider>();
            if (collider != null && !collider.enabled)
            {
                return false;
            }
            foreach (bool pressed in new bool[] { true, false })
            {
                foreach (Component component in go.components.ToArray())
                {
                    Invoke(component, FindMessage(component.GetType(), "OnPress", typeof(bool)), new object[] { pressed });
                }
            }
            foreach (Component component in go.components.ToArray())
            {
                Send(component, "OnClick");
            }
            return true;
        }

        public static bool TypeText(string name, string text)
        {
            RunStarts();
            GameObject go = FindActive(name);
            if (go == null)
            {
                return false;
            }
            foreach (Component component in go.components)
            {
                PropertyInfo property = component.GetType().GetProperty("value", BindingFlags.Instance | BindingFlags.Public);
                FieldInfo field = component.GetType().GetField("value", BindingFlags.Instance | BindingFlags.Public);
                if (property != null && property.CanWrite)
                {
                    property.SetValue(component, Convert.ChangeType(text, property.PropertyType, CultureInfo.InvariantCulture));
                    return true;
                }
                if (field != null)
                {
                    field.SetValue(component, Convert.ChangeType(text, field.FieldType, CultureInfo.InvariantCulture));
                    return true;
                }
            }
            return false;
        }

        internal static void Register(GameObject go)
        {
            if (loading.Count > 0)
            {
                loading[loading.Count - 1].Add(go);
            }
            else
            {
                go.live = true;
                go.activeSent = true;
                objects.Add(go);
            }
        }

        internal static Component AddComponent(GameObject go, Type type)
        {
            if (type == typeof(Transform))
            {
                return go.transform;
            }
            foreach (RequireComponentAttribute require in type.GetCustomAttributes(typeof(RequireComponentAttribute), true))
            {
                if (!require.m_Type0.IsAbstract && FindComponent(go, require.m_Type0) == null)
                {
                    AddComponent(go, require.m_Type0);
                }
            }
            Component component = (Component)Activator.CreateInstance(type, true);
            component.owner = go;
            go.components.Add(component);
            if (go.live && go.activeSent)
            {
                Awaken(component);
            }
            return component;
        }

        internal static void SetParent(Transform transform, Transform parent)
        {
            if (transform.parentTransform != null)
            {
                transform.parentTransform.children.Remove(transform);
            }
            transform.parentTransform = parent;
            if (parent != null)
            {
                parent.children.Add(transform);
            }
            RefreshActive(transform.gameObject);
        }

        internal static void RefreshActive(GameObject go)
        {
            if (go.destroyed)
            {
                return;
            }
            bool active = go.live && go.activeInHierarchy;
            if (active && !go.activeSent)
            {
                go.activeSent = true;
                foreach (Component component in go.components.ToArray())
                {
                    if (go.activeSent && !component.destroyed)
                    {
                        Awaken(component);
                    }
                }
            }
            else if (!active && go.activeSent)
            {
                go.activeSent = false;
                foreach (Component component in go.components.ToArray())
                {
                    Disable(component);
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                RefreshActive(child.gameObject);
            }
        }

        internal static void OnEnabledChanged(Behaviour behaviour)
        {
            if (!(behaviour is MonoBehaviour) || behaviour.owner == null || !behaviour.owner.activeSent || !behaviour.awoken)
            {
                return;
            }
            if (behaviour.enabled && !behaviour.enableSent)
            {
                behaviour.enableSent = true;
                Send(behaviour, "OnEnable");
            }
            else if (!behaviour.enabled && behaviour.enableSent)
            {
                behaviour.enableSent = false;
                Send(behaviour, "OnDisable");
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (Object.IsNull(owner) || !owner.owner.activeSent)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine coroutine = new Coroutine();
            coroutine.owner = owner;
            coroutine.routine = routine;
            coroutines.Add(coroutine);
            Step(coroutine);
            return coroutine;
        }

        internal static void Destroy(Object obj)
        {
            if (!Object.IsNull(obj) && !pendingDestroy.Contains(obj))
            {
                pendingDestroy.Add(obj);
            }
        }

        internal static void RequestLevel(int index)
        {
            if (!sceneBuilders.ContainsKey(index))
            {
                Debug.LogError("Level '" + index + "' couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            pendingLevel = index;
        }

        internal static void RequestLevel(string name)
        {
            foreach (KeyValuePair<int, string> scene in sceneNames)
            {
                if (scene.Value == name)
                {
                    RequestLevel(scene.Key);
                    return;
                }
            }
            Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
        }

        internal static Object Instantiate(Object original)
        {
            Component originalComponent = original as Component;
            GameObject source = originalComponent != null ? originalComponent.gameObject : original as GameObject;
            if (source == null)
            {
                // An object that is neither a GameObject nor a component comes back as a blank new
                // instance with the same name and none of its data; Unity copies its serialized
                // data and appends "(Clone)" to the name.
                Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
                copy.name = original.name;
                return copy;
            }
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            loading.Add(new List<GameObject>());
            GameObject clone = CloneTree(source, map);
            clone.name = source.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (pair.Key is Component && !(pair.Key is Transform))
                {
                    CopyFields((Component)pair.Key, (Component)pair.Value, map);
                }
            }
            EndLoading(false);
            return originalComponent != null ? map[originalComponent] : clone;
        }

        internal static T FindObjectOfType<T>() where T : Object
        {
            foreach (GameObject go in objects)
            {
                if (!go.activeSent)
                {
                    continue;
                }
                foreach (Component component in go.components)
                {
                    if (component is T && !component.destroyed)
                    {
                        return (T)(object)component;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Almost any path yields an asset, cached by path: a registered prefab is built, a
        /// concrete Component type gets a new object holding one such component, and any other
        /// concrete type a blank instance named after the path's last segment; only GameObject or
        /// abstract types without a prefab give null. A Unity asset load gives null where nothing
        /// is stored at the path. Objects built here never go live, so they get no Awake, Start or
        /// Update.
        /// </summary>
        internal static Object LoadAsset(string path, Type type)
        {
            Object asset;
            if (!assets.TryGetValue(path, out asset))
            {
                string name = path.Substring(path.LastIndexOf('/') + 1);
                Action<GameObject> build;
                if (prefabBuilders.TryGetValue(path, out build))
                {
                    loading.Add(new List<GameObject>());
                    GameObject root = new GameObject(name);
                    build(root);
                    FillFields(loading[loading.Count - 1].ToArray());
                    loading.RemoveAt(loading.Count - 1);
                    asset = root;
                }
                else if (typeof(Component).IsAssignableFrom(type) && !type.IsAbstract)
                {
                    loading.Add(new List<GameObject>());
                    GameObject root = new GameObject(name);
                    AddComponent(root, type);
                    FillFields(loading[loading.Count - 1].ToArray());
                    loading.RemoveAt(loading.Count - 1);
                    asset = root;
                }
                else if (type == typeof(GameObject) || type.IsAbstract)
                {
                    return null;
                }
                else
                {
                    asset = (Object)Activator.CreateInstance(type, true);
                    asset.name = name;
                }
                assets[path] = asset;
            }
            if (type.IsInstanceOfType(asset))
            {
                return asset;
            }
            GameObject go = asset as GameObject;
            return go != null ? FindComponent(go, type) : null;
        }

        internal static void DontDestroyOnLoad(Object target)
        {
            Component component = target as Component;
            GameObject go = component != null ? component.gameObject : target as GameObject;
            while (go.transform.parent != null)
            {
                go = go.transform.parent.gameObject;
            }
            go.keepOnLoad = true;
        }

        private static void LoadPendingLevel()
        {
            if (pendingLevel < 0)
            {
                return;
            }
            int index = pendingLevel;
            pendingLevel = -1;
            ProcessDestroys();
            foreach (GameObject go in objects.ToArray())
            {
                if (go.transform.parent == null && !go.keepOnLoad)
                {
                    DestroyNow(go);
                }
            }
            loadedLevel = index;
            loading.Add(new List<GameObject>());
            sceneBuilders[index]();
            EndLoading(true);
            foreach (MonoBehaviour behaviour in Behaviours())
            {
                MethodInfo method = FindMessage(behaviour.GetType(), "OnLevelWasLoaded", typeof(int));
                if (method != null && !behaviour.destroyed)
                {
                    method.Invoke(behaviour, new object[] { index });
                }
            }
        }

        private static void EndLoading(bool fill)
        {
            List<GameObject> built = loading[loading.Count - 1];
            if (fill)
            {
                FillFields(built.ToArray());
            }
            loading.RemoveAt(loading.Count - 1);
            if (loading.Count > 0)
            {
                loading[loading.Count - 1].AddRange(built);
                return;
            }
            foreach (GameObject go in built)
            {
                go.live = true;
                objects.Add(go);
            }
            foreach (GameObject go in built)
            {
                if (go.transform.parent == null || !built.Contains(go.transform.parent.gameObject))
                {
                    RefreshActive(go);
                }
            }
        }

        private static void FillFields(GameObject[] built)
        {
            foreach (GameObject go in built)
            {
                foreach (Component component in go.components.ToArray())
                {
                    FillFields(component, 0);
                }
            }
        }

        /// <summary>
        /// Each null public field typed as a concrete Component, other than read-only fields and
        /// fields of the component's own type, gets a new child object named after the field
        /// carrying a new component of that type, and filling repeats into components from the
        /// field's declaring assembly down to depth 3, four levels in all. Scene and asset loads
        /// get this, clones from Instantiate do not. Unity fills nothing: an unassigned reference
        /// stays null.
        /// </summary>
        private static void FillFields(Component component, int depth)
        {
            if (depth > 3)
            {
                return;
            }
            foreach (FieldInfo field in component.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
            {
                if (!typeof(Component).IsAssignableFrom(field.FieldType) || field.FieldType.IsAbstract || field.IsInitOnly || field.FieldType == component.GetType() || field.GetValue(component) != null)
                {
                    continue;
                }
                GameObject child = new GameObject(field.Name);
                SetParent(child.transform, component.transform);
                Component filled = AddComponent(child, field.FieldType);
                field.SetValue(component, filled);
                if (filled.GetType().Assembly == field.DeclaringType.Assembly)
                {
                    FillFields(filled, depth + 1);
                }
            }
        }

        private static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(source.name);
            copy.layer = source.layer;
            copy.activeSelf = source.activeSelf;
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localScale = source.transform.localScale;
            copy.transform.localRotation = source.transform.localRotation;
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (Component component in source.components)
            {
                if (component is Transform || component.destroyed)
                {
                    continue;
                }
                Component created = (Component)Activator.CreateInstance(component.GetType(), true);
                created.owner = copy;
                copy.components.Add(created);
                map[component] = created;
            }
            foreach (Transform child in source.transform.children)
            {
                GameObject childCopy = CloneTree(child.gameObject, map);
                childCopy.transform.parentTransform = copy.transform;
                copy.transform.children.Add(childCopy.transform);
            }
            return copy;
        }

        private static void CopyFields(Component source, Component target, Dictionary<Object, Object> map)
        {
            // Collider is not a Behaviour in this stub and keeps its enabled flag in a private
            // field that is not copied, so a disabled collider clones as enabled; Unity keeps a
            // collider's enabled state in the copy.
            Behaviour behaviour = source as Behaviour;
            if (behaviour != null)
            {
                ((Behaviour)target).enabled = behaviour.enabled;
            }
            for (Type type = source.GetType(); type.Assembly != typeof(Object).Assembly || (type != typeof(MonoBehaviour) && type != typeof(Behaviour) && type != typeof(Component)); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(AnyInstance))
                {
                    if (IsSerialized(field))
                    {
                        field.SetValue(target, Remap(field.GetValue(source), map));
                    }
                }
            }
        }

        // Unity copies a script's public and [SerializeField] fields that hold values it can serialize.
        private static bool IsSerialized(FieldInfo field)
        {
            return (field.IsPublic || field.IsDefined(typeof(SerializeField), false)) && !field.IsInitOnly && !field.IsNotSerialized && IsSerializable(field.FieldType);
        }

        private static bool IsSerializable(Type type)
        {
            if (type.IsArray)
            {
                return IsSerializable(type.GetElementType());
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                return IsSerializable(type.GetGenericArguments()[0]);
            }
            return type.IsValueType || type == typeof(string) || typeof(Object).IsAssignableFrom(type) || (type.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(type) && !type.FullName.StartsWith("System."));
        }

        private static object Remap(object value, Dictionary<Object, Object> map)
        {
            Object obj = value as Object;
            Object mapped;
            if (!ReferenceEquals(obj, null))
            {
                return map.TryGetValue(obj, out mapped) ? mapped : value;
            }
            Array array = value as Array;
            if (array != null)
            {
                Array copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    copy.SetValue(Remap(array.GetValue(i), map), i);
                }
                return copy;
            }
            IList list = value as IList;
            if (list != null && value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>))
            {
                IList copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list)
                {
                    copy.Add(Remap(item, map));
                }
                return copy;
            }
            if (value == null || value is string || value is Delegate || value.GetType().IsValueType)
            {
                return value;
            }
            // Any other reference object is copied field by field through every base class,
            // private and [NonSerialized] fields included; Unity copies only the serialized fields
            // of such a nested value.
            object own = RuntimeHelpers.GetUninitializedObject(value.GetType());
            for (Type type = value.GetType(); type != typeof(object); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(AnyInstance))
                {
                    field.SetValue(own, Remap(field.GetValue(value), map));
                }
            }
            return own;
        }

        private static void Awaken(Component component)
        {
            component.awoken = component.awoken || !(component is MonoBehaviour);
            MonoBehaviour behaviour = component as MonoBehaviour;
            if (behaviour == null)
            {
                return;
            }
            if (!behaviour.awoken)
            {
                behaviour.awoken = true;
                Send(behaviour, "Awake");
            }
            if (behaviour.enabled && !behaviour.enableSent && !behaviour.destroyed && behaviour.owner.activeSent)
            {
                behaviour.enableSent = true;
                Send(behaviour, "OnEnable");
            }
        }

        private static void Disable(Component component)
        {
            MonoBehaviour behaviour = component as MonoBehaviour;
            if (behaviour == null)
            {
                return;
            }
            StopCoroutines(behaviour);
            if (behaviour.enableSent)
            {
                behaviour.enableSent = false;
                Send(behaviour, "OnDisable");
            }
        }

        private static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine coroutine in coroutines.ToArray())
            {
                if (ReferenceEquals(coroutine.owner, owner))
                {
                    coroutine.done = true;
                    coroutines.Remove(coroutine);
                }
            }
        }

        private static void ProcessDestroys()
        {
            while (pendingDestroy.Count > 0)
            {
                Object[] batch = pendingDestroy.ToArray();
                pendingDestroy.Clear();
                foreach (Object obj in batch)
                {
                    GameObject go = obj as GameObject;
                    Component component = obj as Component;
                    if (go != null)
                    {
                        DestroyNow(go);
                    }
                    else if (component != null && !(component is Transform))
                    {
                        DestroyComponent(component);
                        component.owner.components.Remove(component);
                    }
                    else if (component == null)
                    {
                        obj.destroyed = true;
                    }
                }
            }
        }

        // As in Unity, the whole tree takes OnDisable and then OnDestroy while it is still valid, and only then goes.
        private static void DestroyNow(GameObject go)
        {
            if (go.destroyed)
            {
                return;
            }
            List<GameObject> tree = new List<GameObject>();
            CollectTree(go, tree);
            foreach (GameObject dying in tree)
            {
                dying.live = false;
                dying.activeSent = false;
                foreach (Component component in dying.components.ToArray())
                {
                    Disable(component);
                }
            }
            foreach (GameObject dying in tree)
            {
                foreach (Component component in dying.components.ToArray())
                {
                    if (component.awoken && component is MonoBehaviour && !component.destroyed)
                    {
                        Send(component, "OnDestroy");
                    }
                }
            }
            if (go.transform.parentTransform != null)
            {
                go.transform.parentTransform.children.Remove(go.transform);
                go.transform.parentTransform = null;
            }
            MarkDestroyed(go);
        }

        private static void CollectTree(GameObject go, List<GameObject> tree)
        {
            tree.Add(go);
            foreach (Transform child in go.transform.children)
            {
                CollectTree(child.gameObject, tree);
            }
        }

        private static void MarkDestroyed(GameObject go)
        {
            go.destroyed = true;
            foreach (Component component in go.components)
            {
                component.destroyed = true;
            }
            objects.Remove(go);
            foreach (Transform child in go.transform.children.ToArray())
            {
                MarkDestroyed(child.gameObject);
            }
        }

        private static void DestroyComponent(Component component)
        {
            if (component.destroyed)
            {
                return;
            }
            Disable(component);
            if (component.awoken && component is MonoBehaviour)
            {
                Send(component, "OnDestroy");
            }
            component.destroyed = true;
        }

        private static void RunStarts()
        {
            foreach (MonoBehaviour behaviour in Behaviours())
            {
                if (!behaviour.started && behaviour.enabled && !behaviour.destroyed && behaviour.owner.activeSent)
                {
                    behaviour.started = true;
                    Send(behaviour, "Start");
                }
            }
        }

        private static void Broadcast(string message)
        {
            foreach (MonoBehaviour behaviour in Behaviours())
            {
                if (behaviour.started && behaviour.enabled && !behaviour.destroyed && behaviour.owner.activeSent)
                {
                    Send(behaviour, message);
                }
            }
        }

        private static List<MonoBehaviour> Behaviours()
        {
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            foreach (GameObject go in objects)
            {
                if (go.activeSent)
                {
                    foreach (Component component in go.components)
                    {
                        MonoBehaviour behaviour = component as MonoBehaviour;
                        if (behaviour != null && behaviour.awoken)
                        {
                            list.Add(behaviour);
                        }
                    }
                }
            }
            return list;
        }

        private static void Resume(Type kind)
        {
            List<Coroutine> ready = new List<Coroutine>();
            foreach (Coroutine coroutine in coroutines)
            {
                if (IsReady(coroutine, kind))
                {
                    ready.Add(coroutine);
                }
            }
            foreach (Coroutine coroutine in ready)
            {
                if (!coroutine.done && IsReady(coroutine, kind))
                {
                    Step(coroutine);
                }
            }
        }

        private static bool IsReady(Coroutine coroutine, Type kind)
        {
            object wait = coroutine.wait;
            if (wait is Coroutine)
            {
                return false;
            }
            if (wait is WaitForEndOfFrame || wait is WaitForFixedUpdate)
            {
                return kind == wait.GetType() && (kind == typeof(WaitForEndOfFrame) || Time.frameCount > coroutine.yieldFrame);
            }
            if (kind != null)
            {
                return false;
            }
            WWW www = wait as WWW;
            if (www != null)
            {
                return www.isDone && Time.frameCount > coroutine.yieldFrame;
            }
            return Time.frameCount > coroutine.yieldFrame && (!(wait is WaitForSeconds) || Time.time >= coroutine.resumeTime);
        }

        private static void Step(Coroutine coroutine)
        {
            while (!coroutine.done)
            {
                bool moved;
                try
                {
                    moved = coroutine.routine.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    moved = false;
                }
                if (coroutine.done)
                {
                    return;
                }
                if (!moved)
                {
                    Finish(coroutine);
                    return;
                }
                object current = coroutine.routine.Current;
                coroutine.wait = current;
                coroutine.yieldFrame = Time.frameCount;
                Coroutine child = current as Coroutine;
                if (child != null)
                {
                    if (child.done)
                    {
                        continue;
                    }
                    child.waiters.Add(coroutine);
                    return;
                }
                WaitForSeconds seconds = current as WaitForSeconds;
                if (seconds != null)
                {
                    coroutine.resumeTime = Time.time + seconds.seconds;
                }
                return;
            }
        }

        private static void Finish(Coroutine coroutine)
        {
            coroutine.done = true;
            coroutines.Remove(coroutine);
            foreach (Coroutine waiter in coroutine.waiters.ToArray())
            {
                if (!waiter.done && coroutines.Contains(waiter))
                {
                    Step(waiter);
                }
            }
        }

        internal static void Send(Component component, string message)
        {
            Invoke(component, FindMessage(component.GetType(), message), null);
        }

        private static void Invoke(Component component, MethodInfo method, object[] arguments)
        {
            if (method == null)
            {
                return;
            }
            try
            {
                IEnumerator routine = method.Invoke(component, arguments) as IEnumerator;
                if (routine != null)
                {
                    StartCoroutine((MonoBehaviour)component, routine);
                }
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        private static MethodInfo FindMessage(Type type, string message, Type argument)
        {
            for (Type t = type; t != null && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
            {
                MethodInfo method = t.GetMethod(message, AnyInstance, null, new Type[] { argument }, null);
                if (method != null)
                {
                    return method;
                }
            }
            return null;
        }

        private static MethodInfo FindMessage(Type type, string message)
        {
            Dictionary<string, MethodInfo> methods;
            if (!messages.TryGetValue(type, out methods))
            {
                methods = new Dictionary<string, MethodInfo>();
                messages[type] = methods;
            }
            MethodInfo method;
            if (!methods.TryGetValue(message, out method))
            {
                for (Type t = type; t != null && t.Assembly != typeof(Object).Assembly && method == null; t = t.BaseType)
                {
                    method = t.GetMethod(message, AnyInstance, null, Type.EmptyTypes, null);
                }
                methods[message] = method;
            }
            return method;
        }

        private static Component FindComponent(GameObject go, Type type)
        {
            foreach (Component component in go.components)
            {
                if (type.IsInstanceOfType(component) && !component.destroyed)
                {
                    return component;
                }
            }
            return null;
        }

        private static GameObject FindActive(string name)
        {
            foreach (GameObject go in objects)
            {
                if (go.activeSent && (go.name == name || (name.Contains("/") && PathOf(go).EndsWith("/" + name))))
                {
                    return go;
                }
            }
            return null;
        }

        private static string PathOf(GameObject go)
        {
            string path = go.name;
            for (Transform parent = go.transform.parent; parent != null; parent = parent.parent)
            {
                path = parent.gameObject.name + "/" + path;
            }
            return path;
        }

        private static void DumpObject(GameObject go, string path, StringBuilder text)
        {
            text.Append(path);
            foreach (Component component in go.components)
            {
                Behaviour behaviour = component as Behaviour;
                if (component is Transform || (behaviour != null && !behaviour.enabled))
                {
                    continue;
                }
                text.Append("  [").Append(component.GetType().Name);
                foreach (string member in StateMembers)
                {
                    PropertyInfo property = component.GetType().GetProperty(member, BindingFlags.Instance | BindingFlags.Public);
                    FieldInfo field = component.GetType().GetField(member, BindingFlags.Instance | BindingFlags.Public);
                    if (property != null && property.CanRead && property.GetIndexParameters().Length == 0)
                    {
                        text.Append(' ').Append(member).Append('=').Append(Format(property.GetValue(component)));
                    }
                    else if (field != null)
                    {
                        text.Append(' ').Append(member).Append('=').Append(Format(field.GetValue(component)));
                    }
                }
                text.Append(']');
            }
            text.Append('\n');
            foreach (Transform child in go.transform.children)
            {
                if (child.gameObject.activeSelf)
                {
                    DumpObject(child.gameObject, path + "/" + child.gameObject.name, text);
                }
            }
        }

        private static string Format(object value)
        {
            if (value is string)
            {
                return "\"" + ((string)value).Replace("\n", "\\n") + "\"";
            }
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }
    }
}
