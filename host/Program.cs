// The short program that plays the engine's part: it makes the scene root, adds `main` and the ad
// component to it, runs the player loop and takes typed commands (see README). Nothing here decides
// game behaviour.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    static GameObject root;

    public static int Main(string[] args)
    {
        Console.OutputEncoding = Encoding.UTF8;
        TextReader input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
        root = new GameObject("Canvas");
        // The scene's log holds its two hidden row templates, a fight row and a text row, ahead of the rows.
        var log = root.transform.Find("BasePanel").Find("InfoScroll").Find("Viewport").Find("Content");
        log.Find("pupilItem").gameObject.SetActive(false);
        log.Find("Text").gameObject.SetActive(false);
        // The world panel and its event dialog sit beside BasePanel, hidden until opened.
        root.transform.Find("World").gameObject.SetActive(false);
        root.transform.Find("WorldEvent").gameObject.SetActive(false);
        root.AddComponent<main>();
        root.AddComponent<Example>();
        string line;
        while ((line = input.ReadLine()) != null)
        {
            line = line.Trim();
            if (line == "" || line.StartsWith("//")) continue;
            Console.WriteLine("> " + line);
            if (!Run(line)) break;
        }
        return 0;
    }

    /// <summary>Runs one command; false ends the session.</summary>
    static bool Run(string line)
    {
        var parts = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        try
        {
            switch (parts[0])
            {
                case "call":
                    Call(Resolve(parts[1]), parts[2], parts.Skip(3).ToArray());
                    break;
                case "set":
                    Set(Resolve(parts[1]), string.Join(" ", parts.Skip(2)));
                    break;
                case "step":
                    Steps(parts.Length > 1 ? int.Parse(parts[1]) : 1);
                    break;
                case "months":
                    Steps(66 * int.Parse(parts[1])); // 0.02 s steps add up to the 1.3 s month on the 66th
                    break;
                case "show":
                    Show(parts.Length > 1 ? Resolve(parts[1]) : root.transform, 0);
                    break;
                case "quit":
                    Engine.Broadcast("OnApplicationQuit");
                    return false;
                default:
                    Console.WriteLine("unknown command: " + parts[0]);
                    break;
            }
        }
        catch (Exception e)
        {
            Console.WriteLine("Exception: " + (e is TargetInvocationException && e.InnerException != null ? e.InnerException : e));
        }
        return true;
    }

    static void Steps(int n)
    {
        for (int i = 0; i < n; i++)
        {
            // A request the game sent is answered before the next step (the server is local).
            var wait = System.Diagnostics.Stopwatch.StartNew();
            while (BestHTTP.HTTPManager.Pending > 0 && wait.Elapsed.TotalSeconds < 60) System.Threading.Thread.Sleep(2);
            Engine.Step();
        }
    }

    /// <summary>PATH: names from the scene root split by '/', "#N" the N-th child; a name also matches its "(Clone)".</summary>
    static Transform Resolve(string path)
    {
        Transform t = root.transform;
        foreach (var part in path.Split('/', StringSplitOptions.RemoveEmptyEntries))
        {
            if (part.StartsWith("#")) { t = t.GetChild(int.Parse(part.Substring(1))); continue; }
            Transform found = null;
            foreach (Transform child in t)
            {
                if (child.name == part || child.name == part + "(Clone)") { found = child; break; }
            }
            t = found ?? t.Find(part);
        }
        return t;
    }

    static Type FindType(string name)
    {
        return AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => a.GetTypes())
            .FirstOrDefault(t => (t.Name == name || t.FullName == name) && typeof(Component).IsAssignableFrom(t))
            ?? throw new ArgumentException("no component type " + name);
    }

    /// <summary>A click: calls a public method of the component Type on the object, with the args converted.</summary>
    static void Call(Transform target, string typeAndMethod, string[] args)
    {
        var dot = typeAndMethod.LastIndexOf('.');
        var type = FindType(typeAndMethod.Substring(0, dot));
        var name = typeAndMethod.Substring(dot + 1);
        var component = target.GetComponent(type);
        var method = type.GetMethods(BindingFlags.Instance | BindingFlags.Public)
            .Where(m => m.Name == name)
            .FirstOrDefault(m => m.GetParameters().Length >= args.Length && m.GetParameters().Skip(args.Length).All(p => p.IsOptional))
            ?? throw new ArgumentException("no method " + typeAndMethod + " taking " + args.Length + " arguments");
        var values = method.GetParameters().Select((p, i) => i < args.Length ? Convert(args[i], p.ParameterType) : p.DefaultValue).ToArray();
        method.Invoke(component, values);
    }

    static object Convert(string value, Type type)
    {
        if (type.IsEnum) return Enum.Parse(type, value);
        return System.Convert.ChangeType(value, type);
    }

    /// <summary>Typing or choosing: sets the Dropdown, Toggle or InputField on the object.</summary>
    static void Set(Transform target, string value)
    {
        var go = target.gameObject;
        var dropdown = go.GetComponentsInChildren<Dropdown>().FirstOrDefault(d => d.gameObject == go);
        var toggle = go.GetComponentsInChildren<Toggle>().FirstOrDefault(t => t.gameObject == go);
        if (dropdown != null) dropdown.value = int.Parse(value);
        else if (toggle != null) toggle.isOn = bool.Parse(value);
        else go.GetComponent<InputField>().text = value;
    }

    /// <summary>Prints the active objects under t with every Text's text (and typed input).</summary>
    static void Show(Transform t, int depth)
    {
        if (!t.gameObject.activeSelf) return;
        var line = new StringBuilder(new string(' ', depth * 2)).Append(t.name);
        foreach (var text in t.gameObject.GetComponentsInChildren<Text>().Where(c => c.gameObject == t.gameObject))
            if (!string.IsNullOrEmpty(text.text)) line.Append(": ").Append(text.text);
        foreach (var field in t.gameObject.GetComponentsInChildren<InputField>().Where(c => c.gameObject == t.gameObject))
            line.Append(" [").Append(field.text).Append(']');
        Console.WriteLine(line);
        foreach (Transform child in t) Show(child, depth + 1);
    }
}
