// The host: Unity's part in this project. It fills the engine stand-in's build list with the two scenes,
// loads the menu and runs frames of 0.02 s from the commands typed on standard input (see README.md).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Host
{
    public static void Main(string[] args)
    {
        // The optional first argument seeds Random, so runs with the same seed and the same
        // commands draw the same random numbers; a non-number throws here, before any frame runs.
        if (args.Length > 0)
            UnityEngine.Random.InitState(int.Parse(args[0]));
        Start();
        string line;
        // The quit flag is checked before each read, so a command that quits ends the run without
        // reading further; end of input ends it too.
        while (!Application.quitRequested && (line = Console.ReadLine()) != null)
        {
            try
            {
                Do(line);
            }
            catch (Exception e)
            {
                // A failing command is printed and skipped. An exception thrown by a script called
                // through reflection arrives wrapped, so its inner message is the one shown.
                Console.WriteLine("error: " + (e.InnerException ?? e).Message);
            }
        }
    }

    public static void Start()
    {
        SceneManager.scenesInBuild = new Action[] { Scenes.Menu, Scenes.Game };
        // Index 0 is the menu and index 1 the game, matching the order of the array above.
        Load(0);
    }

    // Unity loads a scene at the end of a frame
    public static void Load(int scene)
    {
        SceneManager.LoadScene(scene);
        // The end of this frame runs the pending load and then Start on the new scene's scripts,
        // so the next command finds the scene ready; the frame also advances time by 0.02 s.
        Engine.Frame();
    }

    public static void Do(string line)
    {
        line = line.Trim();
        if (line == "" || line.StartsWith('#'))
            return;
        int space = line.IndexOf(' ');
        // Splits at the first space: "hold LeftShift" gives command "hold" and rest "LeftShift"; a
        // line with no space gets an empty rest.
        string command = space < 0 ? line : line[..space], rest = space < 0 ? "" : line[(space + 1)..];
        switch (command)
        {
            case "wait":
                // Seconds become whole frames of 0.02 s: "wait 1" runs 50 frames, "wait 0.01"
                // gives 0.5, which Math.Round takes to 0 (round half to even), and a negative time
                // runs none.
                for (int i = (int)Math.Round(float.Parse(rest, CultureInfo.InvariantCulture) / 0.02f); i > 0; i--)
                    Engine.Frame();
                break;
            // Two frames: scripts see GetKeyDown in the first and GetKeyUp in the second, because
            // the end of each frame clears both.
            case "press":
                Input.SetKey(Enum.Parse<KeyCode>(rest), true);
                Engine.Frame();
                Input.SetKey(Enum.Parse<KeyCode>(rest), false);
                Engine.Frame();
                break;
            case "hold":
            // Only the key state changes here; the next frame that runs, as from a wait, sees it.
            case "release":
                Input.SetKey(Enum.Parse<KeyCode>(rest), command == "hold");
                break;
            case "click":
                Click(rest);
                // One frame lets a scene load or Destroy that the call asked for take effect
                // before the next command.
                Engine.Frame();
                break;
            case "show":
                Show(rest);
                break;
            default:
                Console.WriteLine("unknown command: " + line);
                break;
        }
    }

    // calls a public method of a script on the active object, as the button, slider or dropdown bound to it would
    static void Click(string target)
    {
        // The target reads "Object.Method word": the object name ends at the first dot. The single
        // word after the method name is converted to the type of every parameter, so only methods
        // with at most one parameter fit; with no parameter the word is never read.
        int dot = target.IndexOf('.');
        var words = target[(dot + 1)..].Split(' ');
        var gameObject = GameObject.Find(target[..dot]) ?? throw new ArgumentException("no active object " + target[..dot]);
        // The first script on the object with a public method of that name wins; if none has one,
        // method is null, and the Invoke throws an error that Main prints.
        var (script, method) = gameObject.GetComponents<MonoBehaviour>().Select(s => (s, s.GetType().GetMethod(words[0])))
            .FirstOrDefault(m => m.Item2 != null);
        method.Invoke(script, method.GetParameters().Select(p => Convert.ChangeType(words[1], p.ParameterType, CultureInfo.InvariantCulture)).ToArray());
    }

    static void Show(string name)
    {
        var scene = SceneManager.GetActiveScene();
        // With no name, this lists the active scene's root objects, inactive ones included.
        if (name == "")
        {
            Console.WriteLine("scene " + scene.buildIndex);
            foreach (var root in scene.GetRootGameObjects())
                Console.WriteLine($"  {root.name} active={root.activeSelf} position={root.transform.position}");
            return;
        }
        var gameObject = Find(name);
        Console.WriteLine($"{gameObject.name} active={gameObject.activeSelf} position={gameObject.transform.position} scale={gameObject.transform.localScale}");
        foreach (var component in gameObject.GetComponents<Component>().Where(c => c is not Transform))
        {
            var fields = new List<string>();
            // Walks up from the concrete type to Component. Engine types show all their fields;
            // game scripts show only public, static or [SerializeField] fields.
            for (var type = component.GetType(); type != typeof(Component); type = type.BaseType)
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (type.Assembly == typeof(Component).Assembly || field.IsPublic || field.IsStatic || field.IsDefined(typeof(SerializeField)))
                        fields.Add(field.Name + "=" + Format(field.GetValue(component)));
            Console.WriteLine($"  {component.GetType().Name}: {string.Join(", ", fields)}");
        }
    }

    /// <summary>The active object of that name, else an inactive one.</summary>
    public static GameObject Find(string name) =>
        GameObject.Find(name) ?? SceneManager.GetActiveScene().GetRootGameObjects().SelectMany(Tree).FirstOrDefault(g => g.name == name);

    /// <summary>
    /// Pre-order: each object comes before its children, so Find returns the first match in
    /// depth-first order from the scene's first root.
    /// </summary>
    static IEnumerable<GameObject> Tree(GameObject root) => root.transform.Cast<Transform>().SelectMany(t => Tree(t.gameObject)).Prepend(root);

    /// <summary>
    /// Cases are tried in order. string must come before IEnumerable, because a string is a
    /// sequence of chars. Objects print by name rather than by their fields, and numbers use the
    /// invariant culture, so 0.5 prints as 0.5 under any locale.
    /// </summary>
    static string Format(object value) => value switch
    {
        null => "null",
        GameObject gameObject => gameObject.name,
        Component component => component.gameObject.name + "." + component.GetType().Name,
        string text => '"' + text + '"',
        IEnumerable items => "[" + string.Join(", ", items.Cast<object>().Select(Format)) + "]",
        IFormattable number => number.ToString(null, CultureInfo.InvariantCulture),
        _ => value.ToString()
    };
}
