// Starts the game in a terminal: frames run in real time, typed lines are the player's clicks, and
// the table is printed when it changes. `es2 FILE` saves UI and line components through the Easy
// Save 2 handlers and loads them back instead.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    public static int Main(string[] args)
    {
        // The save-and-load mode needs exactly two arguments; any other arguments are all parsed
        // as game options, and an unknown one throws.
        if (args.Length == 2 && args[0] == "es2")
        {
            SaveAndLoad(args[1]);
            return 0;
        }
        GameHost.Start(GameOptions.Parse(args));
        Console.WriteLine("Commands: N (a card of your hand: select, then again to play, or another to move it beside), draw, skip, challenge,");
        Console.WriteLine("  red|blue|green|yellow, emoji [N], settings, back, home, ok, close, esc, continue, again, leave, pause, resume, join [NAME], part, quit");
        ConcurrentQueue<string> lines = new ConcurrentQueue<string>();
        // Reading runs on its own thread so the frame loop never blocks on ReadLine. As a
        // background thread it does not keep the process alive, and at end of input it stops while
        // the game runs on.
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                lines.Enqueue(line);
            }
        }) { IsBackground = true }.Start();

        Stopwatch clock = Stopwatch.StartNew();
        double last = 0;
        string shown = "";
        while (true)
        {
            // All queued lines are applied before the next frame; "quit" exits at once with code
            // 0.
            while (lines.TryDequeue(out string line))
            {
                if (!GameHost.Command(line))
                {
                    return 0;
                }
            }
            double now = clock.Elapsed.TotalSeconds;
            // Each step gets the real seconds since the previous step. For example, a 20 ms sleep
            // plus 5 ms of work gives about 0.025.
            Engine.Step((float)(now - last));
            last = now;
            // Reaching the Home scene, for example through "home" or "leave", ends the program.
            if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Home")
            {
                Console.WriteLine("Home.");
                return 0;
            }
            string table = GameHost.Table();
            // Prints only when the text changes, so an unchanged table is printed once.
            if (table != shown)
            {
                Console.WriteLine(table);
                shown = table;
            }
            // Caps the loop at about 50 frames a second.
            Thread.Sleep(20);
        }
    }

    static void SaveAndLoad(string path)
    {
        // Non-default values are set on each component so that a loaded copy can be compared field
        // by field with the saved one.
        LineRenderer line = new GameObject("Line").AddComponent<LineRenderer>();
        line.startWidth = 0.25f;
        line.endWidth = 0.5f;
        line.startColor = Color.red;
        line.colorGradient.colorKeys = new[] { new GradientColorKey { color = Color.gray, time = 0.5f } };
        line.positionCount = 3;
        line.SetPositions(new[] { new Vector3(0, 0, 0), new Vector3(1, 2, 0), new Vector3(3, 1, -1) });
        line.loop = true;
        line.textureMode = LineTextureMode.Tile;
        line.material = new Material { name = "LineMaterial" };
        line.materials = new[] { line.material, null };
        line.probeAnchor = new GameObject("Anchor").transform;
        line.sortingLayerName = "Front";
        line.sortingOrder = 3;
        Text text = new GameObject("Label", typeof(RectTransform), typeof(Text)).GetComponent<Text>();
        text.alignment = TextAnchor.MiddleCenter;
        text.horizontalOverflow = HorizontalWrapMode.Overflow;
        text.fontStyle = FontStyle.Bold;
        text.hideFlags = HideFlags.DontSave;
        text.transform.hideFlags = HideFlags.NotEditable;
        CanvasRenderer canvas = text.gameObject.AddComponent<CanvasRenderer>();
        canvas.hideFlags = HideFlags.HideInHierarchy;

        // Handlers and objects are paired by index, and the reader reads in the same handler
        // order. Reordering one array without the other mismatches the data.
        ES2Type[] handlers = { new ES2UserType_UnityEngineLineRenderer(), new ES2UserType_UnityEngineUIText(), new ES2UserType_UnityEngineRectTransform(), new ES2UserType_UnityEngineCanvasRenderer() };
        object[] saved = { line, text, text.transform, canvas };
        // The using block closes the file before it is opened again for reading.
        using (FileStream file = File.Create(path))
        {
            ES2Writer writer = new ES2Writer(file);
            for (int i = 0; i < handlers.Length; i++)
            {
                handlers[i].Write(saved[i], writer);
            }
        }
        Console.WriteLine("Saved to " + path + ":");
        foreach (object o in saved)
        {
            Console.WriteLine("  " + Describe(o));
        }
        using (FileStream file = File.OpenRead(path))
        {
            ES2Reader reader = new ES2Reader(file);
            Console.WriteLine("Loaded into new components:");
            foreach (ES2Type handler in handlers)
            {
                // Each Read returns a new component; its description is printed beside the saved
                // one for comparison.
                Console.WriteLine("  " + Describe(handler.Read(reader)));
            }
        }
    }

    /// <summary>A component's type and its public fields, with hideFlags.</summary>
    static string Describe(object o) =>
        o.GetType().Name + ": " + string.Join(", ", o.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance).Select(f => f.Name + "=" + Show(f.GetValue(o))));

    static string Show(object v)
    {
        if (v is UnityEngine.Object u)
        {
            // Uses Unity's own equality, so a destroyed object prints "null" instead of its name.
            return u == null ? "null" : u.name;
        }
        if (v is Array a)
        {
            // Arrays are shown element by element through Show, so materials print like
            // "[LineMaterial null]".
            return "[" + string.Join(" ", a.Cast<object>().Select(Show)) + "]";
        }
        if (v is Gradient g)
        {
            return "Gradient(" + string.Join(" ", g.colorKeys.Select(k => k.color + "@" + k.time)) + ")";
        }
        return v == null ? "null" : v.ToString();
    }
}
