// Stand-in for the Unity engine's object model (Object, GameObject, Component, MonoBehaviour,
// Transform, Resources) and for the host that builds the scenes and runs the frames.
// It is not the engine: it runs the game's scripts frame by frame and draws nothing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;

namespace UnityEngine;

/// <summary>
/// Base of every engine object; a destroyed object equals null, as in Unity.
/// </summary>
public class Object
{
    public string name;
    internal bool _destroyed;

    public static bool operator ==(Object a, Object b) => IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b);

    public static bool operator !=(Object a, Object b) => !(a == b);

    public static implicit operator bool(Object o) => !IsNull(o);

    private static bool IsNull(Object o) => ReferenceEquals(o, null) || o._destroyed;

    /// <summary>
    /// Puts a copy of a GameObject, with copies of its components, into the scene.
    /// </summary>
    public static T Instantiate<T>(T original) where T : Object
    {
        var source = original as GameObject;
        var copy = new GameObject(source.name + "(Clone)");
        foreach (Component component in source._components.Where(c => !(c is Transform)))
        {
            var clone = (Component)component.MemberwiseClone();
            clone.gameObject = copy;
            copy._components.Add(clone);
        }
        return copy as T;
    }

    public static T[] FindObjectsOfType<T>() where T : Object
    {
        return GameObject._scene.Where(g => g.activeInHierarchy).SelectMany(g => g._components).OfType<T>().ToArray();
    }

    public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();

    public static void DontDestroyOnLoad(Object target)
    {
        ((target as Component)?.gameObject ?? (GameObject)target)._kept = true;
    }
}

public enum PrimitiveType
{
    Quad
}

/// <summary>
/// An object of the scene: a Transform and other components.
/// </summary>
public sealed class GameObject : Object
{
    internal static readonly List<GameObject> _scene = new List<GameObject>();
    internal readonly List<Component> _components = new List<Component>();
    internal bool _kept;

    public Transform transform { get; }
    public bool activeSelf { get; private set; } = true;
    internal bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

    public GameObject(string name) : this(name, true)
    {
    }

    internal GameObject(string name, bool inScene)
    {
        this.name = name;
        transform = new Transform { gameObject = this };
        _components.Add(transform);
        if (inScene)
        {
            _scene.Add(this);
        }
    }

    /// <summary>
    /// A 1x1 quad in the XY plane with a white material and a collider.
    /// </summary>
    public static GameObject CreatePrimitive(PrimitiveType type)
    {
        var quad = new GameObject(type.ToString());
        quad.AddComponent<MeshFilter>().mesh = new Mesh
        {
            vertices = new[] { new Vector3(-0.5f, -0.5f), new Vector3(0.5f, -0.5f), new Vector3(-0.5f, 0.5f), new Vector3(0.5f, 0.5f) },
            triangles = new[] { 0, 3, 1, 3, 0, 2 },
        };
        quad.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"));
        quad.GetComponent<Renderer>().sharedMaterial.SetColor("_Color", Color.white);
        quad.AddComponent<Collider>();
        return quad;
    }

    public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

    /// <summary>
    /// Adds the required components first; Awake runs now, or when the object is activated.
    /// </summary>
    internal Component AddComponent(Type type)
    {
        foreach (RequireComponent required in type.GetCustomAttributes(typeof(RequireComponent), true))
        {
            foreach (Type requiredType in required._types.Where(t => GetComponent(t) == null))
            {
                AddComponent(requiredType);
            }
        }
        var component = (Component)Activator.CreateInstance(type, true);
        component.gameObject = this;
        _components.Add(component);
        (component as MonoBehaviour)?.Wake();
        return component;
    }

    public T GetComponent<T>() where T : Component => (T)GetComponent(typeof(T));

    internal Component GetComponent(Type type) => _components.FirstOrDefault(type.IsInstanceOfType);

    public void SetActive(bool value)
    {
        activeSelf = value;
        foreach (MonoBehaviour behaviour in _components.OfType<MonoBehaviour>().ToList())
        {
            behaviour.Wake();
        }
    }
}

public class Component : Object
{
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;

    public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();

    public T GetComponentInChildren<T>(bool includeInactive) where T : Component
    {
        if (!includeInactive && !gameObject.activeInHierarchy)
        {
            return null;
        }
        return GetComponent<T>() ?? transform._children.Select(c => c.GetComponentInChildren<T>(includeInactive)).FirstOrDefault(c => c != null);
    }

    /// <summary>
    /// What the text view of the screen shows of this component.
    /// </summary>
    internal virtual string Describe() => "";
}

public class Behaviour : Component
{
    public bool enabled = true;
}

/// <summary>
/// Awake, Start, Update and OnDestroy are found by name, private or not, as Unity does.
/// </summary>
public class MonoBehaviour : Behaviour
{
    internal bool _awoken;
    internal bool _started;

    public void StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);

    public void Invoke(string methodName, float time) => Engine._invokes.Add((this, methodName, Time.time + time));

    internal void Wake()
    {
        if (!_awoken && gameObject.activeInHierarchy)
        {
            _awoken = true;
            Engine.Send(this, "Awake");
        }
    }
}

/// <summary>
/// Local position, rotation and scale under an optional parent.
/// </summary>
public class Transform : Component
{
    private Transform _parent;
    internal readonly List<Transform> _children = new List<Transform>();
    public Vector3 localPosition;
    public Quaternion localRotation = Quaternion.identity;
    public Vector3 localScale = Vector3.one;

    /// <summary>
    /// Setting it keeps the world position and rotation.
    /// </summary>
    public Transform parent
    {
        get { return _parent; }
        set
        {
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            _parent?._children.Remove(this);
            _parent = value;
            value?._children.Add(this);
            position = worldPosition;
            rotation = worldRotation;
        }
    }

    public Transform root => _parent == null ? this : _parent.root;

    public Vector3 position
    {
        get { return _parent == null ? localPosition : _parent.TransformPoint(localPosition); }
        set { localPosition = _parent == null ? value : _parent.InverseTransformPoint(value); }
    }

    public Quaternion rotation
    {
        get { return _parent == null ? localRotation : _parent.rotation * localRotation; }
        set { localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
    }

    public Vector3 TransformPoint(Vector3 point)
    {
        Vector3 local = localPosition + localRotation * Vector3.Scale(localScale, point);
        return _parent == null ? local : _parent.TransformPoint(local);
    }

    internal Vector3 InverseTransformPoint(Vector3 point)
    {
        Vector3 local = Quaternion.Inverse(localRotation) * ((_parent == null ? point : _parent.InverseTransformPoint(point)) - localPosition);
        return new Vector3(local.x / localScale.x, local.y / localScale.y, local.z / localScale.z);
    }
}

[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
public class RequireComponent : Attribute
{
    internal readonly Type[] _types;

    public RequireComponent(params Type[] types)
    {
        _types = types;
    }
}

public class SerializeField : Attribute
{
}

public class Tooltip : Attribute
{
    public Tooltip(string tooltip)
    {
    }
}

/// <summary>
/// Reads Resources/PATH.prefab beside the program: one component type name a line.
/// </summary>
public static class Resources
{
    public static Object Load(string path)
    {
        var prefab = new GameObject(Path.GetFileName(path), false);
        foreach (string line in File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "Resources", path + ".prefab")))
        {
            prefab.AddComponent(AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(line) ?? a.GetType("UnityEngine." + line)).First(t => t != null));
        }
        return prefab;
    }
}

/// <summary>
/// The host's part: the table of scenes, the frame step, input for the next frame and a text
/// view of the screen.
/// </summary>
public static class Engine
{
    public static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
    public static float frameTime = 0.02f;
    internal static string _activeScene = "";
    internal static string _pendingScene;
    internal static readonly List<(MonoBehaviour owner, string method, float time)> _invokes = new List<(MonoBehaviour, string, float)>();
    private static readonly List<Routine> _routines = new List<Routine>();

    private class Routine
    {
        public MonoBehaviour owner;
        public IEnumerator steps;
        public float wakeTime;
    }

    /// <summary>
    /// Advances Time, starts and updates the behaviours, runs due Invokes and coroutines, then
    /// a pending scene load.
    /// </summary>
    public static void Frame()
    {
        Time.deltaTime = frameTime;
        Time.time += frameTime;
        List<MonoBehaviour> behaviours = Object.FindObjectsOfType<MonoBehaviour>().Where(b => b.enabled).ToList();
        foreach (MonoBehaviour behaviour in behaviours.Where(b => !b._started))
        {
            behaviour._started = true;
            Send(behaviour, "Start");
        }
        foreach (MonoBehaviour behaviour in behaviours.Where(b => b.enabled && b.gameObject.activeInHierarchy))
        {
            Send(behaviour, "Update");
        }
        foreach (var call in _invokes.Where(c => c.time <= Time.time).ToList())
        {
            _invokes.Remove(call);
            if (call.owner)
            {
                Send(call.owner, call.method);
            }
        }
        foreach (Routine routine in _routines.ToList())
        {
            if (!routine.owner || !routine.owner.gameObject.activeInHierarchy)
            {
                _routines.Remove(routine);
            }
            else if (routine.wakeTime <= Time.time)
            {
                Resume(routine);
            }
        }
        if (_pendingScene != null)
        {
            string sceneName = _pendingScene;
            _pendingScene = null;
            Destroy(GameObject._scene.Where(g => !g.transform.root.gameObject._kept));
            _activeScene = sceneName;
            scenes[sceneName]();
        }
        Input._keys.Clear();
        Input._mouseX = Input._mouseY = 0f;
    }

    public static void Run(float seconds)
    {
        for (float end = Time.time + seconds - frameTime / 2; Time.time < end;)
        {
            Frame();
        }
    }

    public static void Press(KeyCode key)
    {
        Input._keys.Add(key);
        Frame();
    }

    public static void MoveMouse(float deltaX, float deltaY)
    {
        Input._mouseX = deltaX;
        Input._mouseY = deltaY;
        Frame();
    }

    /// <summary>
    /// Destroys every object, kept ones too, and sets the clock back, for a fresh start.
    /// </summary>
    public static void Reset()
    {
        Destroy(GameObject._scene);
        _invokes.Clear();
        _routines.Clear();
        _activeScene = "";
        _pendingScene = null;
        Time.time = 0f;
    }

    /// <summary>
    /// The scene, then each active object with its position and what its components show.
    /// </summary>
    public static string Look()
    {
        var text = new StringBuilder("Scene " + _activeScene + " at " + Time.time.ToString("0.00") + " s");
        foreach (GameObject gameObject in GameObject._scene.Where(g => g.activeInHierarchy))
        {
            text.Append("\n  " + gameObject.name + " " + gameObject.transform.position);
            foreach (Component component in gameObject._components)
            {
                text.Append(component.Describe());
            }
        }
        return text.ToString();
    }

    private static void Destroy(IEnumerable<GameObject> gameObjects)
    {
        foreach (GameObject gameObject in gameObjects.ToList())
        {
            gameObject._destroyed = true;
            gameObject._components.ForEach(c => { c._destroyed = true; Send(c, "OnDestroy"); });
            GameObject._scene.Remove(gameObject);
        }
    }

    internal static void StartCoroutine(MonoBehaviour owner, IEnumerator steps)
    {
        var routine = new Routine { owner = owner, steps = steps };
        _routines.Add(routine);
        Resume(routine);
    }

    private static void Resume(Routine routine)
    {
        try
        {
            if (!routine.steps.MoveNext())
            {
                _routines.Remove(routine);
                return;
            }
            object wait = routine.steps.Current;
            routine.wakeTime = Time.time + (wait is WaitForSeconds seconds ? seconds._seconds : wait is WaitForEndOfFrame ? 0f : frameTime / 2);
        }
        catch (Exception e)
        {
            Debug.LogError(e);
            _routines.Remove(routine);
        }
    }

    /// <summary>
    /// Calls a message by name; as in Unity, an exception is printed and the frame goes on.
    /// </summary>
    internal static void Send(Component target, string message)
    {
        try
        {
            target.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(target, null);
        }
        catch (TargetInvocationException e)
        {
            Debug.LogError(e.InnerException);
        }
    }
}
