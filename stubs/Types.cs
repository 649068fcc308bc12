// A plain stand-in for Unity's engine, not Unity's code: the values, services and components that the
// game's scripts use, as plain state (nothing is drawn or heard), with a plain 2D physics step.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine;

public struct Vector2
{
    public float x, y;
    public Vector2(float x, float y) { this.x = x; this.y = y; }
    public static Vector2 operator +(Vector2 a, Vector2 b) => new(a.x + b.x, a.y + b.y);
    public static Vector2 operator *(Vector2 a, float d) => new(a.x * d, a.y * d);
    public override string ToString() => FormattableString.Invariant($"({x:0.##}, {y:0.##})");
}

public struct Vector3
{
    public float x, y, z;
    public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
    public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator -(Vector3 a, Vector3 b) => new(a.x - b.x, a.y - b.y, a.z - b.z);
    public static Vector3 operator *(Vector3 a, float d) => new(a.x * d, a.y * d, a.z * d);
    public static Vector3 operator /(Vector3 a, float d) => new(a.x / d, a.y / d, a.z / d);
    public override string ToString() => FormattableString.Invariant($"({x:0.##}, {y:0.##}, {z:0.##})");
}

public struct Quaternion { }

public struct Color
{
    public float r, g, b, a;
    public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
    public static Color cyan => new(0, 1, 1);
    public static Color magenta => new(1, 0, 1);
    public override string ToString() => FormattableString.Invariant($"RGBA({r:0.##}, {g:0.##}, {b:0.##}, {a:0.##})");
}

public struct LayerMask
{
    public int value;
    public static implicit operator int(LayerMask mask) => mask.value;
    public static implicit operator LayerMask(int value) => new() { value = value };
    public override string ToString() => value.ToString();
}

public struct Resolution
{
    public int width, height;
}

public enum KeyCode { Space, LeftShift, Escape, S, Mouse0, Mouse1 }

public static class Time
{
    public static float timeScale = 1f, deltaTime, time;
}

public static class Random
{
    static System.Random random = new();
    public static void InitState(int seed) => random = new System.Random(seed);
    /// <summary>
    /// NextDouble never returns 1, while Unity's Random.value can return 1.
    /// </summary>
    public static float value => (float)random.NextDouble();
    public static int Range(int minInclusive, int maxExclusive) => random.Next(minInclusive, maxExclusive);
}

// the host's keyboard and mouse: SetKey presses or releases a key before a frame
public static class Input
{
    static readonly HashSet<KeyCode> held = new(), down = new(), up = new();
    public static bool GetKey(KeyCode key) => held.Contains(key);
    public static bool GetKeyDown(KeyCode key) => down.Contains(key);
    public static bool GetKeyUp(KeyCode key) => up.Contains(key);
    public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
    public static bool GetMouseButtonUp(int button) => GetKeyUp(KeyCode.Mouse0 + button);

    public static void SetKey(KeyCode key, bool pressed)
    {
        if (pressed ? held.Add(key) : held.Remove(key))
            (pressed ? down : up).Add(key);
    }

    internal static void NextFrame()
    {
        down.Clear();
        up.Clear();
    }
}

// kept in PlayerPrefs.txt in the working directory, so that it outlasts the program
public static class PlayerPrefs
{
    const string FileName = "PlayerPrefs.txt";
    static Dictionary<string, string> prefs;

    static Dictionary<string, string> Prefs => prefs ??= File.Exists(FileName)
        ? File.ReadAllLines(FileName).Select(l => l.Split('=', 2)).ToDictionary(p => p[0], p => p[1])
        : new();

    public static int GetInt(string key) => Prefs.TryGetValue(key, out var v) ? int.Parse(v) : 0;
    public static float GetFloat(string key) => Prefs.TryGetValue(key, out var v) ? float.Parse(v, CultureInfo.InvariantCulture) : 0;
    public static void SetInt(string key, int value) => Set(key, value.ToString());
    public static void SetFloat(string key, float value) => Set(key, value.ToString(CultureInfo.InvariantCulture));

    public static void DeleteAll()
    {
        prefs = new();
        File.Delete(FileName);
    }

    static void Set(string key, string value)
    {
        Prefs[key] = value;
        File.WriteAllLines(FileName, Prefs.Select(p => p.Key + "=" + p.Value));
    }
}

public static class QualitySettings
{
    static int level;
    public static int GetQualityLevel() => level;
    public static void SetQualityLevel(int index) => level = index;
}

// a display with a short fixed list of sizes
public static class Screen
{
    /// <summary>
    /// A fixed list in this stub; Unity reports the sizes the display supports.
    /// </summary>
    public static Resolution[] resolutions = { new() { width = 1280, height = 720 }, new() { width = 1920, height = 1080 }, new() { width = 2560, height = 1440 } };
    public static Resolution currentResolution = resolutions[1];
    public static bool fullScreen = true;

    /// <summary>
    /// The change takes effect at once here, while Unity applies a resolution change when the
    /// current frame ends.
    /// </summary>
    public static void SetResolution(int width, int height, bool fullscreen)
    {
        currentResolution = new Resolution { width = width, height = height };
        fullScreen = fullscreen;
    }
}

public static class Application
{
    // set by Quit; the host ends its loop on it
    public static bool quitRequested;

    /// <summary>
    /// This stub only logs "quit" and sets the flag that the host loop reads; Unity's Quit closes
    /// the player (it is ignored in the Editor) and logs nothing.
    /// </summary>
    public static void Quit()
    {
        Debug.Log("quit");
        quitRequested = true;
    }
}

public static class Debug
{
    public static void Log(object message) => Console.WriteLine(message);
}

public class Camera : Behaviour
{
    public Color backgroundColor;
}

public class AudioSource : Behaviour
{
    bool playing, paused;
    public bool isPlaying => playing && !paused;
    public void Play() => (playing, paused) = (true, false);
    public void Stop() => playing = false;
    public void Pause() => paused = true;
    public void UnPause() => paused = false;
}

public class Animator : Behaviour
{
    readonly Dictionary<string, bool> bools = new();
    public void SetBool(string name, bool value) => bools[name] = value;
    public bool GetBool(string name) => bools.TryGetValue(name, out var value) && value;
}

public class SpriteRenderer : Behaviour { }

public class TrailRenderer : Behaviour
{
    public bool emitting;
}

public class Rigidbody2D : Component
{
    public Vector2 velocity;
    public float gravityScale = 1f;
}

public class Collider2D : Behaviour
{
    public bool isTrigger;
}

public class BoxCollider2D : Collider2D
{
    public Vector2 size = new(1, 1);
}

// a plain 2D physics step over bodies and boxes, without rotation
public static class Physics2D
{
    public static Vector2 gravity = new(0, -9.81f);
    static readonly HashSet<(Collider2D, Collider2D)> triggering = new();

    /// <summary>
    /// Here touching means the boxes overlap or lie less than 0.05 apart at the moment of the call;
    /// Unity answers from the contacts found by its last physics step.
    /// </summary>
    public static bool IsTouchingLayers(Collider2D collider, int layerMask) =>
        Engine.All<BoxCollider2D>().Any(other => other != collider && other.enabled && (layerMask & 1 << other.gameObject.layer) != 0
            && Overlap((BoxCollider2D)collider, other, out _, out _) > -0.05f);

    // How far the two boxes overlap on each axis (negative: apart), and the smaller of the two.
    static float Overlap(BoxCollider2D a, BoxCollider2D b, out float x, out float y)
    {
        Vector3 pa = a.transform.position, pb = b.transform.position, sa = a.transform.localScale, sb = b.transform.localScale;
        x = (a.size.x * Math.Abs(sa.x) + b.size.x * Math.Abs(sb.x)) / 2 - Math.Abs(pa.x - pb.x);
        y = (a.size.y * Math.Abs(sa.y) + b.size.y * Math.Abs(sb.y)) / 2 - Math.Abs(pa.y - pb.y);
        return Math.Min(x, y);
    }

    /// <summary>
    /// Only OnTriggerEnter2D is sent, and only when the box of a body meets another box; Unity also
    /// sends OnTriggerStay2D, OnTriggerExit2D and the OnCollision2D messages.
    /// </summary>
    internal static void Simulate(float deltaTime)
    {
        var boxes = Engine.All<BoxCollider2D>();
        var entered = new List<(Collider2D, Collider2D)>();
        foreach (var body in Engine.All<Rigidbody2D>())
        {
            var transform = body.transform;
            body.velocity += gravity * body.gravityScale * deltaTime;
            transform.position += new Vector3(body.velocity.x, body.velocity.y, 0) * deltaTime;
            var own = body.GetComponent<BoxCollider2D>();
            foreach (var other in own != null && own.enabled ? boxes : new())
            {
                if (!other.enabled || other.gameObject == body.gameObject)
                    continue;
                if (Overlap(own, other, out var x, out var y) <= 0)
                    triggering.Remove((own, other));
                else if (own.isTrigger || other.isTrigger)
                {
                    if (triggering.Add((own, other)))
                        entered.Add((own, other));
                }
                else if (x < y)
                {
                    transform.position += new Vector3(Math.Sign(transform.position.x - other.transform.position.x) * x, 0, 0);
                    body.velocity.x = 0;
                }
                else
                {
                    transform.position += new Vector3(0, Math.Sign(transform.position.y - other.transform.position.y) * y, 0);
                    body.velocity.y = 0;
                }
            }
        }
        foreach (var (a, b) in entered)
        {
            foreach (var script in a.gameObject.GetComponents<MonoBehaviour>())
                Engine.Send(script, "OnTriggerEnter2D", b);
            foreach (var script in b.gameObject.GetComponents<MonoBehaviour>())
                Engine.Send(script, "OnTriggerEnter2D", a);
        }
    }
}
