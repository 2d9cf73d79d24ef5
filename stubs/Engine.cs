// Stand-in for the Unity engine (namespace UnityEngine), which no machine here has: objects and
// components, the lifecycle calls made by name, the frame loop, timers and scene loading. It holds
// only what the game's scripts and the start (example/) use; nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// The host's side of the engine: the build's scenes, the loaded objects and the frame loop.
    /// </summary>
    public static class Engine
    {
        public static readonly List<(string name, Action build)> scenes = new List<(string, Action)>();
        public static readonly List<GameObject> objects = new List<GameObject>();
        public static string loadedScene;
        public static int loads;
        public static bool quit;

        internal static int _building, _pendingScene = -1;
        internal static float _time;
        internal static readonly List<Timer> _timers = new List<Timer>();
        internal static readonly List<GameObject> _destroyed = new List<GameObject>();
        static readonly Dictionary<(Type, string, int), MethodInfo> _methods = new Dictionary<(Type, string, int), MethodInfo>();

        internal class Timer
        {
            public MonoBehaviour target;
            public string method;
            public float due, rate;
        }

        /// <summary>
        /// Drops every object of the loaded scene without callbacks, builds scene <paramref name="index"/>
        /// and wakes its objects in creation order.
        /// </summary>
        public static void Load(int index)
        {
            _pendingScene = -1;
            // The old scene's objects are dropped without OnDisable or OnDestroy, both of which
            // Unity calls when a scene unloads.
            objects.Clear();
            _timers.Clear();
            _destroyed.Clear();
            loadedScene = scenes[index].name;
            loads++;
            build(scenes[index].build);
            wakeFrom(0);
        }

        /// <summary>
        /// One frame of <paramref name="seconds"/> unscaled time.
        /// </summary>
        public static void Frame(float seconds)
        {
            Time.deltaTime = seconds * Time.timeScale;
            _time += Time.deltaTime;
            foreach (MonoBehaviour _behaviour in behaviours().Where(b => !b._started)) {
                _behaviour._started = true;
                send(_behaviour, "Start");
            }
            foreach (MonoBehaviour _behaviour in behaviours()) send(_behaviour, "Update");
            if (Time.deltaTime > 0f) {
                // Runs once per frame with the frame's own time step, and after Update. Unity runs
                // FixedUpdate on a fixed step, zero or more times per frame, and ahead of Update.
                foreach (MonoBehaviour _behaviour in behaviours()) send(_behaviour, "FixedUpdate");
                Physics.step(Time.deltaTime);
            }
            foreach (Animator _animator in active<Animator>()) _animator.step(Time.deltaTime);
            runTimers();
            foreach (GameObject _object in _destroyed.ToArray()) {
                _object.transform._parent?._children.Remove(_object.transform);
                foreach (GameObject _gone in _object.tree(false)) {
                    objects.Remove(_gone);
                    _timers.RemoveAll(t => t.target.gameObject == _gone);
                }
            }
            _destroyed.Clear();
            Input.endFrame();
            if (_pendingScene >= 0) Load(_pendingScene);
        }

        /// <summary>
        /// Runs a script's code; what it throws is printed as the engine's console would, and the
        /// game goes on.
        /// </summary>
        public static void call(Action action)
        {
            try {
                action();
            } catch (Exception e) {
                if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
                string _where = (e.StackTrace ?? "").Split('\n')[0].Trim();
                Console.WriteLine(e.GetType().Name + ": " + e.Message + " " + _where);
            }
        }

        internal static void build(Action builder)
        {
            _building++;
            try {
                builder();
            } finally {
                _building--;
            }
        }

        internal static void wakeFrom(int index)
        {
            for (int i = index; i < objects.Count; i++) {
                if (objects[i].activeInHierarchy) enable(objects[i]);
            }
        }

        internal static void enable(GameObject target)
        {
            foreach (MonoBehaviour _behaviour in target._components.OfType<MonoBehaviour>().ToArray()) {
                if (_behaviour._enabled || !target.activeInHierarchy) continue;
                if (!_behaviour._awoken) {
                    _behaviour._awoken = true;
                    send(_behaviour, "Awake");
                }
                _behaviour._enabled = true;
                send(_behaviour, "OnEnable");
            }
        }

        internal static void disable(GameObject target)
        {
            foreach (MonoBehaviour _behaviour in target._components.OfType<MonoBehaviour>().Where(b => b._enabled).ToArray()) {
                _behaviour._enabled = false;
                send(_behaviour, "OnDisable");
            }
        }

        internal static IEnumerable<T> active<T>() where T : Component
        {
            return objects.Where(o => o.activeInHierarchy).SelectMany(o => o._components.OfType<T>()).ToArray();
        }

        /// <summary>
        /// Calls the method of that name, private ones too, when the object has one.
        /// </summary>
        internal static void send(object target, string method, params object[] args)
        {
            (Type, string, int) _key = (target.GetType(), method, args.Length);
            if (!_methods.TryGetValue(_key, out MethodInfo _method)) {
                _method = target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .FirstOrDefault(m => m.Name == method && m.GetParameters().Length == args.Length);
                _methods[_key] = _method;
            }
            if (_method != null) call(() => _method.Invoke(target, args));
        }

        static IEnumerable<MonoBehaviour> behaviours()
        {
            foreach (MonoBehaviour _behaviour in objects.ToArray().SelectMany(o => o._components.OfType<MonoBehaviour>()).ToArray()) {
                if (_behaviour._enabled) yield return _behaviour;
            }
        }

        static void runTimers()
        {
            while (true) {
                Timer _timer = _timers.Where(t => t.due <= _time).OrderBy(t => t.due).FirstOrDefault();
                if (_timer == null) return;
                if (_timer.rate > 0f) _timer.due += _timer.rate;
                else _timers.Remove(_timer);
                send(_timer.target, _timer.method);
            }
        }
    }

    /// <summary>
    /// No equality operator is overridden here, so a destroyed object is still not equal to null,
    /// unlike Unity's Object.
    /// </summary>
    public class Object
    {
        public string name;

        /// <summary>
        /// Runs the prefab's recipe, places the result and wakes it at once.
        /// </summary>
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            int _first = Engine.objects.Count;
            GameObject _instance = null;
            // Only a prefab made by GameObject.Prefab can be instantiated here. A component or a
            // scene object, which Unity would copy, fails on the cast or on the missing recipe.
            Engine.build(() => _instance = ((GameObject)original)._recipe());
            _instance.transform.position = position;
            _instance.transform.rotation = rotation;
            Engine.wakeFrom(_first);
            return _instance;
        }

        /// <summary>
        /// Done at the end of the frame.
        /// </summary>
        public static void Destroy(Object obj)
        {
            // Only a GameObject can be destroyed here, and neither OnDisable nor OnDestroy is
            // sent. Unity can also destroy a single component, and it sends both.
            Engine._destroyed.Add((GameObject)obj);
        }

        public override string ToString()
        {
            // Gives only the name, while Unity adds the type in brackets.
            return name;
        }
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public int layer;
        internal readonly List<Component> _components = new List<Component>();
        internal Func<GameObject> _recipe;
        bool _activeSelf = true;

        public GameObject(string name) : this(name, true) { }

        GameObject(string name, bool inScene)
        {
            this.name = name;
            transform = new Transform();
            transform._gameObject = this;
            _components.Add(transform);
            if (inScene) Engine.objects.Add(this);
        }

        /// <summary>
        /// A prefab: a recipe that builds the object, run by Instantiate. It is in no scene itself.
        /// </summary>
        public static GameObject Prefab(string name, Func<GameObject> recipe)
        {
            return new GameObject(name, false) { _recipe = recipe };
        }

        public Transform transform { get; }
        public GameObject gameObject => this;
        public bool activeSelf => _activeSelf;
        public bool activeInHierarchy => _activeSelf && (transform._parent == null || transform._parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (_activeSelf == value) return;
            bool _was = activeInHierarchy;
            _activeSelf = value;
            if (Engine._building > 0 || _was == activeInHierarchy) return;
            foreach (GameObject _object in tree(true)) {
                if (value) Engine.enable(_object);
                else Engine.disable(_object);
            }
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T _component = new T();
            _component._gameObject = this;
            _components.Add(_component);
            if (_component is MonoBehaviour && Engine._building == 0 && activeInHierarchy) Engine.enable(this);
            return _component;
        }

        public T GetComponent<T>()
        {
            return _components.OfType<T>().FirstOrDefault();
        }

        public T[] GetComponents<T>()
        {
            return _components.OfType<T>().ToArray();
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            return FindGameObjectsWithTag(tag).FirstOrDefault();
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            // A tag that is not defined matches nothing here, giving an empty array or null. Unity
            // throws for such a tag.
            return Engine.objects.Where(o => o.tag == tag && o.activeInHierarchy).ToArray();
        }

        /// <summary>
        /// This object and its children, or only the children that are active themselves.
        /// </summary>
        internal IEnumerable<GameObject> tree(bool activeOnly)
        {
            yield return this;
            foreach (Transform _child in transform._children.ToArray()) {
                if (activeOnly && !_child.gameObject._activeSelf) continue;
                foreach (GameObject _object in _child.gameObject.tree(activeOnly)) yield return _object;
            }
        }
    }

    public class Component : Object
    {
        internal GameObject _gameObject;

        public GameObject gameObject => _gameObject;
        public Transform transform => _gameObject.transform;

        public T GetComponent<T>()
        {
            return _gameObject.GetComponent<T>();
        }

        public void BroadcastMessage(string methodName, object parameter)
        {
            foreach (GameObject _object in gameObject.tree(true).ToArray()) {
                // Nothing is reported when no behaviour has the method. Unity's default option
                // requires a receiver and logs an error.
                foreach (MonoBehaviour _behaviour in _object._components.OfType<MonoBehaviour>().ToArray()) Engine.send(_behaviour, methodName, parameter);
            }
        }
    }

    public class MonoBehaviour : Component
    {
        internal bool _awoken, _enabled, _started;

        public void Invoke(string methodName, float time)
        {
            InvokeRepeating(methodName, time, 0f);
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            Engine._timers.Add(new Engine.Timer { target = this, method = methodName, due = Engine._time + time, rate = repeatRate });
        }

        public void CancelInvoke()
        {
            Engine._timers.RemoveAll(t => t.target == this);
        }

        public void CancelInvoke(string methodName)
        {
            Engine._timers.RemoveAll(t => t.target == this && t.method == methodName);
        }
    }

    public class Transform : Component
    {
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        internal Transform _parent;
        internal readonly List<Transform> _children = new List<Transform>();

        public Vector3 position {
            get { return _parent == null ? localPosition : _parent.position + _parent.rotation * localPosition; }
            set { localPosition = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * (value - _parent.position); }
        }

        public Quaternion rotation {
            get { return _parent == null ? localRotation : _parent.rotation * localRotation; }
            set { localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
        }

        /// <summary>
        /// Setting it keeps the world pose.
        /// </summary>
        public Transform parent {
            get { return _parent; }
            set {
                Vector3 _position = position;
                Quaternion _rotation = rotation;
                _parent?._children.Remove(this);
                _parent = value;
                value?._children.Add(this);
                position = _position;
                rotation = _rotation;
            }
        }

        public int childCount => _children.Count;
        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 right => rotation * Vector3.right;
        public Vector3 up => rotation * Vector3.up;
        public Vector3 eulerAngles => rotation.eulerAngles;

        public Transform GetChild(int index)
        {
            return _children[index];
        }

        public void LookAt(Vector3 worldPosition)
        {
            rotation = Quaternion.LookRotation(worldPosition - position);
        }
    }

    public static class Time
    {
        public static float timeScale = 1f;
        public static float deltaTime { get; internal set; }
    }

    public static class Application
    {
        public static void LoadLevel(string name)
        {
            Engine._pendingScene = Engine.scenes.FindIndex(s => s.name == name);
        }

        public static void LoadLevel(int index)
        {
            Engine._pendingScene = index;
        }

        public static void Quit()
        {
            // Only sets a flag for the host, while Unity closes the player.
            Engine.quit = true;
        }

        public static void OpenURL(string url)
        {
            // Only prints the link, while Unity opens it.
            Console.WriteLine("Opening " + url);
        }
    }

    public static class Screen
    {
        public static int sleepTimeout;
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public enum KeyCode
    {
        Escape, R, LeftShift
    }

    /// <summary>
    /// Answers what the host has set: the keys and buttons held, and the axes.
    /// </summary>
    public static class Input
    {
        public static readonly HashSet<string> held = new HashSet<string>();
        public static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        static HashSet<string> _lastFrame = new HashSet<string>();

        public static bool GetKey(KeyCode key) => held.Contains(key.ToString());
        public static bool GetKeyDown(KeyCode key) => GetKey(key) && !_lastFrame.Contains(key.ToString());
        public static bool GetButton(string buttonName) => held.Contains(buttonName);
        /// <summary>
        /// An axis that was never set gives 0 here. Unity throws for an axis that is not set up.
        /// </summary>
        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out float _value) ? _value : 0f;

        internal static void endFrame()
        {
            _lastFrame = new HashSet<string>(held);
        }
    }

    /// <summary>
    /// Kept for the run.
    /// </summary>
    public static class PlayerPrefs
    {
        /// <summary>
        /// Nothing is written to disk, unlike Unity, whose prefs outlast the run.
        /// </summary>
        public static readonly SortedDictionary<string, object> saved = new SortedDictionary<string, object>();

        public static int GetInt(string key, int defaultValue) => saved.TryGetValue(key, out object _value) && _value is int _int ? _int : defaultValue;
        public static float GetFloat(string key, float defaultValue) => saved.TryGetValue(key, out object _value) && _value is float _float ? _float : defaultValue;
        public static string GetString(string key, string defaultValue) => saved.TryGetValue(key, out object _value) && _value is string _string ? _string : defaultValue;
        public static void SetInt(string key, int value) => saved[key] = value;
        public static void SetFloat(string key, float value) => saved[key] = value;
        public static void SetString(string key, string value) => saved[key] = value;
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute { }
}
