using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Starts the game at its main menu, runs the frame loop and follows an input script (a file, or standard input).
/// Commands, one a line ('#' starts a comment):
///   frames N | seconds S               run N frames, or S seconds of frames
///   wait S                             run frames at their pace for S seconds of real time (a server's replies)
///   down KEY | up KEY | press KEY [N]  key down, key up, or held for N frames (default 1); KEY is a Unity KeyCode name
///   mouse X Y                          move the mouse (screen pixels)
///   click NAME-OR-TEXT                 pointer down, up and click on an object found by its name (or "Parent/Name") or its shown text
///   hold NAME-OR-TEXT                  pointer enter and down on that object (a finger that stays; it follows "mouse")
///   release NAME-OR-TEXT               pointer up and exit of the finger held there
///   type NAME-OR-TEXT = TEXT           type TEXT into an input field found by its name or its shown text
///   choose NAME-OR-TEXT = N            choose option N of a dropdown found by its name or its shown text
///   slide NAME-OR-TEXT = V             set a slider found by its name or its shown text to V
///   print                              print the screen
/// At the end of the script the program quits as Unity would (OnApplicationQuit).
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        TextReader script = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
        if (Environment.GetEnvironmentVariable("GAME_PLATFORM") == "Phone") Data.GamePlatform = GamePlatform.Phone;
        Scene.LoadScene("MainMenu", 0);
        Engine.Step();
        string line;
        while ((line = script.ReadLine()) != null && !Application.quitRequested)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#")) continue;
            Console.WriteLine("> " + line);
            try { Run(line); }
            catch (Exception e) { Console.WriteLine("! " + e.Message); }
        }
        Engine.Quit();
        return 0;
    }

    static void Run(string line)
    {
        string[] w = line.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        string rest = w.Length > 1 ? w[1].Trim() : "";
        switch (w[0])
        {
            case "frames": Engine.Run(int.Parse(rest)); break;
            case "seconds": Engine.Run((int)System.Math.Round(float.Parse(rest) / Time.FrameTime)); break;
            case "wait":
                for (var end = DateTime.Now.AddSeconds(float.Parse(rest)); DateTime.Now < end; System.Threading.Thread.Sleep((int)(Time.FrameTime * 1000))) Engine.Step();
                break;
            case "down": Input.SetKey(Key(rest), true); Engine.Step(); break;
            case "up": Input.SetKey(Key(rest), false); Engine.Step(); break;
            case "press":
                string[] p = rest.Split(' ');
                Input.SetKey(Key(p[0]), true);
                Engine.Run(p.Length > 1 ? int.Parse(p[1]) : 1);
                Input.SetKey(Key(p[0]), false);
                Engine.Step();
                break;
            case "mouse":
                string[] m = rest.Split(' ');
                Input.SetMousePosition(new Vector3(float.Parse(m[0]), float.Parse(m[1])));
                foreach (var f in held.Values) f.position = Input.mousePosition;
                Engine.Step();
                break;
            case "click": Click(Find(rest)); break;
            case "hold":
                var on = Find(rest);
                held[on] = new PointerEventData(EventSystem.current) { position = Input.mousePosition };
                ExecuteEvents.ExecuteHierarchy(on, held[on], ExecuteEvents.pointerEnterHandler);
                ExecuteEvents.ExecuteHierarchy(on, held[on], ExecuteEvents.pointerDownHandler);
                Engine.Step();
                break;
            case "release":
                var off = Find(rest);
                if (!held.Remove(off, out var finger)) throw new Exception("no finger held there");
                ExecuteEvents.ExecuteHierarchy(off, finger, ExecuteEvents.pointerUpHandler);
                ExecuteEvents.ExecuteHierarchy(off, finger, ExecuteEvents.pointerExitHandler);
                Engine.Step();
                break;
            case "type":
                int eq = rest.IndexOf('=');
                var field = Find(rest.Substring(0, eq).Trim()).GetComponentInParent<InputField>()
                    ?? throw new Exception("no input field there");
                field.text = rest.Substring(eq + 1).Trim();
                field.onEndEdit.Invoke(field.text);
                Engine.Step();
                break;
            case "choose":
                var dd = Find(rest.Substring(0, rest.IndexOf('=')).Trim()).GetComponentInParent<Dropdown>() ?? throw new Exception("no dropdown there");
                dd.value = int.Parse(rest.Substring(rest.IndexOf('=') + 1));
                Engine.Step();
                break;
            case "slide":
                var sl = Find(rest.Substring(0, rest.IndexOf('=')).Trim()).GetComponentInParent<Slider>() ?? throw new Exception("no slider there");
                sl.value = float.Parse(rest.Substring(rest.IndexOf('=') + 1));
                Engine.Step();
                break;
            case "print": Print(); break;
            default: throw new Exception("unknown command " + w[0]);
        }
    }

    /// <summary>The fingers held down by "hold", by the object they went down on.</summary>
    static readonly Dictionary<GameObject, PointerEventData> held = new Dictionary<GameObject, PointerEventData>();

    static KeyCode Key(string name) => (KeyCode)Enum.Parse(typeof(KeyCode), name, true);

    /// <summary>An active object by its name (or the end of its path, "Parent/Name"), else by the text it shows (whole,
    /// "Parent/text" below a parent, then a part).</summary>
    static GameObject Find(string what)
    {
        var all = UnityEngine.Object.FindObjectsOfType<Transform>().Select(t => t.gameObject).ToList();
        var texts = UnityEngine.Object.FindObjectsOfType<Text>();
        return all.FirstOrDefault(g => g.name == what || PathOf(g.transform).EndsWith("/" + what))
            ?? texts.FirstOrDefault(t => t.text == what)?.gameObject
            ?? texts.FirstOrDefault(t => what.Contains('/') && t.text == what[(what.LastIndexOf('/') + 1)..] && PathOf(t.transform).Contains("/" + what[..what.LastIndexOf('/')] + "/"))?.gameObject
            ?? texts.FirstOrDefault(t => t.text != null && t.text.Contains(what))?.gameObject
            ?? throw new Exception("nothing named or showing \"" + what + "\"");
    }

    /// <summary>As Unity's event system would: down, up and click go to the first handler up the hierarchy.</summary>
    static void Click(GameObject target)
    {
        var e = new PointerEventData(EventSystem.current) { position = Input.mousePosition };
        ExecuteEvents.ExecuteHierarchy(target, e, ExecuteEvents.pointerEnterHandler);
        ExecuteEvents.ExecuteHierarchy(target, e, ExecuteEvents.pointerDownHandler);
        ExecuteEvents.ExecuteHierarchy(target, e, ExecuteEvents.pointerUpHandler);
        ExecuteEvents.ExecuteHierarchy(target, e, ExecuteEvents.pointerClickHandler);
        ExecuteEvents.ExecuteHierarchy(target, e, ExecuteEvents.pointerExitHandler);
        Engine.Step();
    }

    static string PathOf(Transform t) => t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;

    /// <summary>Every active Text with its path (buttons marked), then every active unit, on-screen key and recording's ghost with its position,
    /// and in the editor every placed unit (its picture) and the mini map's camera and view frame.</summary>
    static void Print()
    {
        Console.WriteLine("== screen, frame " + Time.frameCount + " ==");
        foreach (var t in UnityEngine.Object.FindObjectsOfType<Text>())
        {
            if (string.IsNullOrEmpty(t.text)) continue;
            bool button = t.GetComponent<Button>() != null || (t.transform.parent != null && t.transform.parent.GetComponent<Button>() != null);
            Console.WriteLine((button ? "[button] " : "") + PathOf(t.transform) + ": " + t.text.Replace("\n", " / "));
        }
        foreach (var u in UnityEngine.Object.FindObjectsOfType<Unit>())
        {
            Vector3 p = u.transform.position;
            Console.WriteLine($"unit {u.name} ({p.x:F2}, {p.y:F2})");
        }
        foreach (var k in UnityEngine.Object.FindObjectsOfType<UI_VirtualKey>())
            Console.WriteLine($"on-screen key {k.name} {k.kc} ({k.transform.position.x:F0}, {k.transform.position.y:F0})");
        foreach (var g in UnityEngine.Object.FindObjectsOfType<UnitPlayback>())
            Console.WriteLine($"ghost {g.name} ({g.transform.position.x:F2}, {g.transform.position.y:F2})");
        foreach (var pu in UnityEngine.Object.FindObjectsOfType<PlaceUnit>())
            Console.WriteLine($"placed {pu.ID} {pu.UD.id} ({pu.transform.position.x:F2}, {pu.transform.position.y:F2}) picture {pu.GetComponent<SpriteRenderer>().sprite?.name} {pu.GetComponent<SpriteRenderer>().sprite?.rect.size}"
                + (pu.pud.scale != null ? $" scale ({pu.pud.scale.x}, {pu.pud.scale.y}) drawn {pu.GetComponent<SpriteRenderer>().drawMode} {pu.GetComponent<SpriteRenderer>().size}" : ""));
        foreach (var mm in UnityEngine.Object.FindObjectsOfType<UI_MiniMap>())
            Console.WriteLine($"mini map: camera ({mm.WorldCamera.transform.position.x:F2}, {mm.WorldCamera.transform.position.y:F2}), view frame at {mm.displayRangeImage.rectTransform.anchoredPosition} size {mm.displayRangeImage.rectTransform.sizeDelta}");
    }
}
