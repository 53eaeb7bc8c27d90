// Stand-in for the Unity player loop: the static class the host and the tests drive (see CONTRACT.md).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        private static readonly Dictionary<string, Action> _builders = new Dictionary<string, Action>();
        private static readonly Dictionary<(Type, string), (MethodInfo, int)> _messages = new Dictionary<(Type, string), (MethodInfo, int)>();
        private static readonly List<Object> _toDestroy = new List<Object>();
        private static readonly List<MonoBehaviour> _deferred = new List<MonoBehaviour>();
        private static int _deferDepth;
        private static int _prefabDepth;
        private static bool _quitRequested;

        // Live GameObjects and MonoBehaviours in creation order.
        internal static readonly List<GameObject> _objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> _behaviours = new List<MonoBehaviour>();

        public static bool Running { get; private set; }

        public static IEnumerable<GameObject> Objects => _objects.Where(go => !go._destroyed).ToArray();

        public static void RegisterScene(string name, Action build) => _builders[name] = build;

        public static void Start(string firstScene)
        {
            Reset();
            Running = true;
            NativeWindow.Open(Application.productName, Screen.width, Screen.height);
            SceneManager.LoadNow(firstScene, LoadSceneMode.Single);
            foreach (var method in RuntimeInitializeMethods())
            {
                try
                {
                    method.Invoke(null, null);
                }
                catch (TargetInvocationException e)
                {
                    Debug.LogException(e.InnerException);
                }
            }
        }

        public static void Step(float dt)
        {
            if (!Running)
            {
                return;
            }
            Time.Advance(dt);
            Input.NextFrame();
            SceneManager.Tick();
            for (int i = 0; i < _behaviours.Count; i++)
            {
                var behaviour = _behaviours[i];
                if (!behaviour._startCalled && behaviour._onEnableCalled && !behaviour._destroyed)
                {
                    behaviour._startCalled = true;
                    if (Send(behaviour, "Start") is IEnumerator routine)
                    {
                        behaviour.StartCoroutine(routine);
                    }
                }
            }
            // Only Update and OnGUI are sent, so LateUpdate and FixedUpdate, which Unity calls
            // every frame or every fixed step, never run here.
            SendToEnabled("Update");
            Coroutines.Tick();
            DG.Tweening.DOTween.Tick(Time.deltaTime, Time.unscaledDeltaTime);
            // Physics steps once per frame after Update and the coroutines, while Unity steps
            // physics in its fixed-timestep loop before Update.
            Physics2D.Tick();
            GUILayout.BeginFrame();
            // OnGUI is sent once per frame here, while Unity calls it several times a frame, once
            // for layout and once for each event such as a repaint.
            SendToEnabled("OnGUI");
            GUILayout.EndFrame();
            Coroutines.EndOfFrame();
            while (_toDestroy.Count > 0)
            {
                var obj = _toDestroy[0];
                _toDestroy.RemoveAt(0);
                DestroyNow(obj);
            }
            if (_quitRequested)
            {
                Quit();
            }
        }

        public static void Run(float seconds)
        {
            for (float passed = 0; passed < seconds - 1e-4f && Running; passed += 1f / 60)
            {
                Step(1f / 60);
            }
        }

        /// <summary>
        /// A click raises only OnPointerClick, not the pointer-down and pointer-up events that
        /// Unity's EventSystem also sends, and all the mouse messages arrive in this one call
        /// rather than over several frames.
        /// </summary>
        public static void Click(GameObject go)
        {
            var data = new PointerEventData();
            foreach (var handler in Handlers<IPointerClickHandler>(go))
            {
                Try(() => handler.OnPointerClick(data));
            }
            SendMouse(go, "OnMouseDown", "OnMouseUp", "OnMouseUpAsButton");
        }

        public static void Hover(GameObject go)
        {
            var data = new PointerEventData();
            foreach (var handler in Handlers<IPointerEnterHandler>(go))
            {
                Try(() => handler.OnPointerEnter(data));
            }
            SendMouse(go, "OnMouseEnter");
        }

        public static void Leave(GameObject go)
        {
            var data = new PointerEventData();
            foreach (var handler in Handlers<IPointerExitHandler>(go))
            {
                Try(() => handler.OnPointerExit(data));
            }
            SendMouse(go, "OnMouseExit");
        }

        // The window gains or loses focus: OnApplicationFocus to every active behaviour.
        public static void Focus(bool hasFocus)
        {
            foreach (var behaviour in _behaviours.Where(b => b._onEnableCalled).ToArray())
            {
                Send(behaviour, "OnApplicationFocus", hasFocus);
            }
        }

        public static void PressKey(KeyCode key) => Input.Press(key);

        public static void PressGuiButton(string text) => GUILayout.Press(text);

        // Builds a prefab: objects made inside build are assets, outside the scene, with no messages until instantiated.
        public static GameObject Prefab(Func<GameObject> build)
        {
            _prefabDepth++;
            try
            {
                return build();
            }
            finally
            {
                _prefabDepth--;
            }
        }

        public static void Reset()
        {
            foreach (var go in _objects)
            {
                go._destroyed = true;
                go._components.ForEach(c => c._destroyed = true);
            }
            _objects.Clear();
            _behaviours.Clear();
            _toDestroy.Clear();
            _deferred.Clear();
            _deferDepth = 0;
            _prefabDepth = 0;
            _quitRequested = false;
            Running = false;
            Coroutines.Clear();
            Time.Reset();
            Input.Reset();
            GUILayout.Reset();
            SceneManager.Reset();
            Physics2D.Reset();
            Screen.Reset();
            AudioListener.volume = 1;
            Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
            Application.targetFrameRate = -1;
            DG.Tweening.DOTween.Clear();
        }

        /// <summary>
        /// Application.isEditor is not checked, so a quit request takes effect even in editor mode,
        /// where Unity ignores Application.Quit.
        /// </summary>
        internal static void RequestQuit() => _quitRequested = Running;

        private static void Quit()
        {
            foreach (var behaviour in _behaviours.Where(b => b._awakeCalled).ToArray())
            {
                Send(behaviour, "OnApplicationQuit");
            }
            DestroyRoots(_objects.Where(go => go._transform._parent == null).ToArray());
            Running = false;
        }

        // --- objects and messages ---

        internal static void Register(GameObject go)
        {
            if (_prefabDepth > 0)
            {
                go._asset = true;
            }
            else
            {
                _objects.Add(go);
            }
        }

        internal static Component AddComponent(GameObject go, Type type)
        {
            foreach (RequireComponent require in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (!require.m_Type0.IsAbstract && go.GetComponent(require.m_Type0) == null)
                {
                    AddComponent(go, require.m_Type0);
                }
            }
            var component = (Component)Activator.CreateInstance(type, true);
            component._gameObject = go;
            go._components.Add(component);
            if (component is MonoBehaviour behaviour && !go._asset)
            {
                Enlist(behaviour);
            }
            return component;
        }

        // A new live behaviour: messages now, or at the end of the scene build.
        internal static void Enlist(MonoBehaviour behaviour)
        {
            _behaviours.Add(behaviour);
            if (_deferDepth > 0)
            {
                behaviour._deferred = true;
                _deferred.Add(behaviour);
            }
            else
            {
                Refresh(behaviour);
            }
        }

        internal static bool HasScene(string scene) => _builders.ContainsKey(scene);

        // Runs a scene builder: Awake/OnEnable of what it creates come after it, in creation order.
        internal static void Build(string scene)
        {
            _deferDepth++;
            try
            {
                _builders[scene]();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            finally
            {
                _deferDepth--;
            }
            if (_deferDepth == 0)
            {
                while (_deferred.Count > 0)
                {
                    var behaviour = _deferred[0];
                    _deferred.RemoveAt(0);
                    behaviour._deferred = false;
                    Refresh(behaviour);
                }
            }
        }

        internal static void UnloadScenes()
        {
            DestroyRoots(_objects.Where(go => go._transform._parent == null && !go._dontDestroyOnLoad).ToArray());
        }

        // As when Unity unloads a scene: every behaviour is disabled before any is destroyed.
        private static void DestroyRoots(GameObject[] roots)
        {
            foreach (var behaviour in roots.SelectMany(Tree).SelectMany(go => go._components.OfType<MonoBehaviour>()).Where(b => b._onEnableCalled).ToArray())
            {
                behaviour._onEnableCalled = false;
                Send(behaviour, "OnDisable");
            }
            foreach (var root in roots)
            {
                DestroyNow(root);
            }
        }

        // Brings a behaviour's Awake/OnEnable/OnDisable in line with its object's activity and its enabled flag.
        internal static void Refresh(MonoBehaviour behaviour)
        {
            if (behaviour._destroyed || behaviour._deferred || behaviour._gameObject._asset)
            {
                return;
            }
            var go = behaviour._gameObject;
            if (go.activeInHierarchy && !behaviour._awakeCalled)
            {
                behaviour._awakeCalled = true;
                Send(behaviour, "Awake");
            }
            bool active = go.activeInHierarchy;
            bool wanted = active && behaviour._enabled && behaviour._awakeCalled;
            if (wanted && !behaviour._onEnableCalled)
            {
                behaviour._onEnableCalled = true;
                Send(behaviour, "OnEnable");
            }
            else if (!wanted && behaviour._onEnableCalled)
            {
                behaviour._onEnableCalled = false;
                Send(behaviour, "OnDisable");
            }
            if (!active)
            {
                Coroutines.StopAll(behaviour);
            }
        }

        internal static void RefreshTree(GameObject root)
        {
            foreach (var behaviour in Tree(root).SelectMany(go => go._components.OfType<MonoBehaviour>().ToArray()).ToArray())
            {
                Refresh(behaviour);
            }
        }

        internal static List<GameObject> Tree(GameObject root)
        {
            var list = new List<GameObject> { root };
            for (int i = 0; i < list.Count; i++)
            {
                list.AddRange(list[i]._transform._children.Select(t => t._gameObject));
            }
            return list;
        }

        internal static void Destroy(Object obj)
        {
            if (obj && !_toDestroy.Contains(obj))
            {
                _toDestroy.Add(obj);
            }
        }

        private static void DestroyNow(Object obj)
        {
            if (obj._destroyed)
            {
                return;
            }
            if (obj is GameObject root)
            {
                var tree = Tree(root);
                var behaviours = tree.SelectMany(go => go._components.OfType<MonoBehaviour>()).ToArray();
                foreach (var behaviour in behaviours.Where(b => b._onEnableCalled))
                {
                    behaviour._onEnableCalled = false;
                    Send(behaviour, "OnDisable");
                }
                foreach (var behaviour in behaviours.Where(b => b._awakeCalled))
                {
                    Send(behaviour, "OnDestroy");
                }
                foreach (var go in tree)
                {
                    go._destroyed = true;
                    foreach (var component in go._components)
                    {
                        component._destroyed = true;
                        if (component is MonoBehaviour behaviour)
                        {
                            Coroutines.StopAll(behaviour);
                        }
                    }
                }
                root._transform._parent?._children.Remove(root._transform);
                _objects.RemoveAll(go => go._destroyed);
                _behaviours.RemoveAll(b => b._destroyed);
            }
            else if (obj is Component component)
            {
                // Unity logs an error when code tries to destroy a Transform, while here the
                // request is dropped without a message.
                if (component is Transform)
                {
                    return;
                }
                if (component is MonoBehaviour behaviour)
                {
                    if (behaviour._onEnableCalled)
                    {
                        behaviour._onEnableCalled = false;
                        Send(behaviour, "OnDisable");
                    }
                    if (behaviour._awakeCalled)
                    {
                        Send(behaviour, "OnDestroy");
                    }
                    Coroutines.StopAll(behaviour);
                    _behaviours.Remove(behaviour);
                }
                component._destroyed = true;
                component._gameObject._components.Remove(component);
            }
            else
            {
                obj._destroyed = true;
            }
        }

        // Calls a message: the most-derived declaration of that name, public or private; exceptions are logged.
        internal static object Send(object target, string message, params object[] args)
        {
            var type = target.GetType();
            if (!_messages.TryGetValue((type, message), out var found))
            {
                MethodInfo method = null;
                for (var t = type; t != null && method == null; t = t.BaseType)
                {
                    method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == message);
                }
                found = (method, method?.GetParameters().Length ?? 0);
                _messages[(type, message)] = found;
            }
            if (found.Item1 == null)
            {
                return null;
            }
            try
            {
                return found.Item1.Invoke(target, found.Item2 == 0 ? null : args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        // A message to every behaviour of the object, whether enabled or not (as Unity does for triggers).
        internal static void SendToObject(GameObject go, string message, params object[] args)
        {
            foreach (var behaviour in go._components.OfType<MonoBehaviour>().ToArray())
            {
                if (!behaviour._destroyed)
                {
                    Send(behaviour, message, args);
                }
            }
        }

        private static void SendToEnabled(string message)
        {
            foreach (var behaviour in _behaviours.ToArray())
            {
                if (behaviour._startCalled && behaviour._onEnableCalled && !behaviour._destroyed)
                {
                    Send(behaviour, message);
                }
            }
        }

        // Mouse messages go to an active object's enabled behaviours; an object with 2D colliders needs one enabled.
        private static void SendMouse(GameObject go, params string[] messages)
        {
            // An object with no 2D collider still gets mouse messages here, while Unity sends them
            // only to objects that have a collider under the pointer.
            var colliders = go._components.OfType<Collider2D>().ToArray();
            if (!go.activeInHierarchy || (colliders.Length > 0 && !colliders.Any(c => c.enabled)))
            {
                return;
            }
            foreach (var message in messages)
            {
                foreach (var behaviour in go._components.OfType<MonoBehaviour>().Where(b => b._onEnableCalled).ToArray())
                {
                    Send(behaviour, message);
                }
            }
        }

        /// <summary>
        /// Only the object's own components are searched, while Unity's EventSystem passes a
        /// pointer event up to the nearest parent that handles it.
        /// </summary>
        private static IEnumerable<T> Handlers<T>(GameObject go) =>
            go.activeInHierarchy
                ? go._components.Where(c => c is T && (!(c is Behaviour b) || b.isActiveAndEnabled)).Cast<T>().ToArray()
                : Array.Empty<T>();

        private static void Try(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        private static IEnumerable<MethodInfo> RuntimeInitializeMethods() =>
            AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => !a.IsDynamic && !a.FullName.StartsWith("System") && !a.FullName.StartsWith("Microsoft"))
                .SelectMany(a =>
                {
                    try
                    {
                        return a.GetTypes();
                    }
                    catch (ReflectionTypeLoadException e)
                    {
                        return e.Types.Where(t => t != null).ToArray();
                    }
                })
                .SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                .Where(m => m.IsDefined(typeof(RuntimeInitializeOnLoadMethodAttribute), false));
    }
}
