// A plain stand-in for Unity's engine, not Unity's code: objects, components, the messages Unity sends
// by name, the frame loop with coroutines and Invoke, Instantiate and Destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine;

[AttributeUsage(AttributeTargets.Field)]
public class SerializeField : Attribute { }

public class Object
{
    public static GameObject Instantiate(GameObject original, Transform parent = null) =>
        Clone(original, parent, original.transform.localPosition);

    /// <summary>
    /// The rotation argument is ignored in this stub, unlike Unity, which gives the clone that
    /// rotation.
    /// </summary>
    public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation) =>
        Clone(original, null, position);

    /// <summary>
    /// This stub accepts only a GameObject: passing a component throws on the cast, while Unity's
    /// Destroy removes just that component.
    /// </summary>
    public static void Destroy(Object obj) => Engine.destroying.Add((GameObject)obj);

    static GameObject Clone(GameObject original, Transform parent, Vector3 position)
    {
        var map = new Dictionary<object, object>();
        Engine.loading++;
        var clone = Copy(original, parent, map);
        clone.name += "(Clone)";
        // Unity copies the serialized fields, pointing references inside the original at the clone's parts.
        foreach (var (from, to) in map)
            for (var type = from.GetType(); from is Component && type != typeof(Component); type = type.BaseType)
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (type.Assembly == typeof(Object).Assembly
                        ? field.FieldType.IsValueType || field.FieldType == typeof(string)
                        : field.IsPublic || field.IsDefined(typeof(SerializeField)))
                    {
                        var value = field.GetValue(from);
                        field.SetValue(to, value != null && map.TryGetValue(value, out var part) ? part : value);
                    }
        clone.transform.localPosition = position;
        Engine.loading--;
        Engine.Activate(clone);
        return clone;
    }

    static GameObject Copy(GameObject source, Transform parent, Dictionary<object, object> map)
    {
        var copy = new GameObject(source.name) { tag = source.tag, layer = source.layer, activeSelf = source.activeSelf };
        copy.transform.SetParent(parent);
        map[source] = copy;
        foreach (var component in source.components)
            map[component] = component is Transform ? copy.transform : copy.Add((Component)Activator.CreateInstance(component.GetType()));
        foreach (Transform child in source.transform)
            Copy(child.gameObject, copy.transform, map);
        return copy;
    }
}

public class GameObject : Object
{
    public string name;
    public string tag = "Untagged";
    public int layer;
    public readonly Transform transform;
    internal readonly List<Component> components = new();
    internal bool destroyed;

    public GameObject(string name)
    {
        this.name = name;
        transform = Add(new Transform());
        SceneManager.GetActiveScene().roots.Add(transform);
    }

    public bool activeSelf { get; internal set; } = true;
    public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

    internal T Add<T>(T component) where T : Component
    {
        component.gameObject = this;
        components.Add(component);
        return component;
    }

    public T AddComponent<T>() where T : Component, new()
    {
        var component = Add(new T());
        if (component is MonoBehaviour behaviour && activeInHierarchy)
            Engine.Wake(behaviour);
        return component;
    }

    public T GetComponent<T>() where T : Component => components.OfType<T>().FirstOrDefault();

    public T[] GetComponents<T>() where T : Component => components.OfType<T>().ToArray();

    public T GetComponentInChildren<T>() where T : Component =>
        !activeInHierarchy ? null : GetComponent<T>() ?? transform.children.Select(c => c.gameObject.GetComponentInChildren<T>()).FirstOrDefault(c => c != null);

    public bool CompareTag(string tag) => this.tag == tag;

    /// <summary>
    /// This stub matches the exact name only; Unity also reads a name containing slashes as a path
    /// through the hierarchy.
    /// </summary>
    public static GameObject Find(string name) => Engine.All<Transform>().FirstOrDefault(t => t.gameObject.name == name)?.gameObject;

    public void SetActive(bool value)
    {
        if (value == activeSelf)
            return;
        Engine.Deactivate(this);
        activeSelf = value;
        Engine.Activate(this);
    }
}

public class Component : Object
{
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;
    public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();
    public bool CompareTag(string tag) => gameObject.CompareTag(tag);
}

public class Transform : Component, IEnumerable
{
    public Vector3 localPosition;
    public Vector3 localScale = new Vector3(1, 1, 1);
    public Quaternion rotation;
    internal readonly List<Transform> children = new();
    public Transform parent { get; private set; }

    public Vector3 position
    {
        // World position here is the parent's position plus the local position, ignoring the
        // parent's scale and rotation, which Unity applies.
        get => parent == null ? localPosition : parent.position + localPosition;
        set => localPosition = parent == null ? value : value - parent.position;
    }

    public Transform GetChild(int index) => children[index];
    public IEnumerator GetEnumerator() => children.GetEnumerator();
    internal List<Transform> siblings => parent?.children ?? SceneManager.GetActiveScene().roots;

    public void SetParent(Transform parent)
    {
        siblings.Remove(this);
        this.parent = parent;
        siblings.Add(this);
    }

    public void SetAsLastSibling() => SetParent(parent);
}

public class Behaviour : Component
{
    bool isEnabled = true;

    public bool enabled
    {
        get => isEnabled;
        set
        {
            if (value == isEnabled)
                return;
            isEnabled = value;
            if (this is MonoBehaviour behaviour && Engine.awoken.Contains(behaviour) && gameObject.activeInHierarchy)
                Engine.Send(behaviour, value ? "OnEnable" : "OnDisable");
        }
    }
}

public class MonoBehaviour : Behaviour
{
    /// <summary>
    /// Returns nothing in this stub, unlike Unity, which returns a Coroutine that StopCoroutine can
    /// take.
    /// </summary>
    public void StartCoroutine(IEnumerator routine) => Engine.Resume(new Engine.Routine { owner = this, body = routine });

    public void Invoke(string methodName, float time) => Engine.invokes.Add((this, methodName, Time.time + time));
}

public class WaitForSeconds
{
    internal readonly float seconds;
    public WaitForSeconds(float seconds) => this.seconds = seconds;
}

// Unity's player loop: the host calls Frame for each frame of 0.02 s.
public static class Engine
{
    internal class Routine
    {
        public MonoBehaviour owner;
        public IEnumerator body;
        public float at;
    }

    internal static int loading;
    internal static readonly HashSet<MonoBehaviour> awoken = new(), started = new();
    internal static readonly List<Routine> routines = new();
    internal static readonly List<(MonoBehaviour owner, string method, float at)> invokes = new();
    internal static readonly List<GameObject> destroying = new();

    /// <summary>
    /// Each frame here adds a fixed 0.02 s times timeScale, where Unity measures the real frame
    /// time. Only Start and Update are sent, not Unity's FixedUpdate or LateUpdate.
    /// </summary>
    public static void Frame()
    {
        Time.deltaTime = 0.02f * Time.timeScale;
        Time.time += Time.deltaTime;
        StartPending();
        Physics2D.Simulate(Time.deltaTime);
        foreach (var behaviour in All<MonoBehaviour>())
            if (behaviour.enabled && Live(behaviour) && started.Contains(behaviour))
                Send(behaviour, "Update");
        foreach (var routine in routines.Where(r => r.at <= Time.time + 1e-4f).ToList())
            if (routines.Contains(routine))
                Resume(routine);
        foreach (var call in invokes.Where(i => i.at <= Time.time + 1e-4f).ToList())
            if (invokes.Remove(call))
                Send(call.owner, call.method);
        foreach (var gameObject in destroying.ToList())
            Remove(gameObject);
        destroying.Clear();
        SceneManager.LoadPending();
        StartPending(); // what this frame loaded or made starts before the host looks at it
        Input.NextFrame();
    }

    static void StartPending()
    {
        foreach (var behaviour in All<MonoBehaviour>())
            if (behaviour.enabled && Live(behaviour) && started.Add(behaviour))
                Send(behaviour, "Start");
    }

    internal static void Resume(Routine routine)
    {
        routines.Remove(routine);
        if (!routine.body.MoveNext())
            return;
        routine.at = Time.time + (routine.body.Current is WaitForSeconds wait ? wait.seconds : 0);
        routines.Add(routine);
    }

    internal static void Send(Component target, string message, params object[] args) =>
        target.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
            ?.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);

    static bool Live(Component component) => !component.gameObject.destroyed && component.gameObject.activeInHierarchy;

    // the components of type T on the active objects of the scene, depth first
    internal static List<T> All<T>() where T : Component
    {
        var found = new List<T>();
        void Walk(Transform transform)
        {
            if (!transform.gameObject.activeSelf)
                return;
            found.AddRange(transform.gameObject.components.OfType<T>());
            transform.children.ForEach(Walk);
        }
        SceneManager.GetActiveScene().roots.ToList().ForEach(Walk);
        return found;
    }

    internal static void Wake(MonoBehaviour behaviour)
    {
        if (awoken.Add(behaviour))
            Send(behaviour, "Awake");
        if (behaviour.enabled)
            Send(behaviour, "OnEnable");
    }

    internal static void Activate(GameObject gameObject)
    {
        if (loading > 0 || !gameObject.activeInHierarchy)
            return;
        foreach (var behaviour in gameObject.GetComponents<MonoBehaviour>())
            Wake(behaviour);
        foreach (var child in gameObject.transform.children.ToList())
            Activate(child.gameObject);
    }

    internal static void Deactivate(GameObject gameObject)
    {
        if (loading > 0 || !gameObject.activeInHierarchy)
            return;
        foreach (var behaviour in gameObject.GetComponents<MonoBehaviour>())
            if (behaviour.enabled)
                Send(behaviour, "OnDisable");
        routines.RemoveAll(r => r.owner.gameObject == gameObject);
        foreach (var child in gameObject.transform.children.ToList())
            Deactivate(child.gameObject);
    }

    internal static void Remove(GameObject gameObject)
    {
        if (gameObject.destroyed)
            return;
        Deactivate(gameObject);
        gameObject.transform.siblings.Remove(gameObject.transform);
        Destroyed(gameObject);
    }

    static void Destroyed(GameObject gameObject)
    {
        gameObject.destroyed = true;
        foreach (var behaviour in gameObject.GetComponents<MonoBehaviour>())
        {
            if (awoken.Remove(behaviour))
                Send(behaviour, "OnDestroy");
            started.Remove(behaviour);
        }
        routines.RemoveAll(r => r.owner.gameObject == gameObject);
        invokes.RemoveAll(i => i.owner.gameObject == gameObject);
        gameObject.transform.children.ForEach(c => Destroyed(c.gameObject));
    }
}
