/*
 * One command a line, as the program reads them from standard input:
 * frames N, key NAME, hold NAME, release NAME, click PATH, type PATH TEXT, show, quit.
 * A PATH is the chain of object names below the GameManager object (UIRoot/..., ObjRoot/...), as
 * show prints them; name[i] picks the i-th of siblings sharing a name.
 */
using System;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Commands
{
    /// <summary>
    /// Runs one command line; false for quit.
    /// </summary>
    public static bool Run(string line)
    {
        var parts = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        if (parts.Length == 0) return true;
        string arg = parts.Length > 1 ? parts[1] : "";
        switch (parts[0])
        {
            case "frames":
                for (int i = int.Parse(arg); i > 0; i--) Scene.Frame();
                break;
            case "key":
                EngineLoop.Tap(Key(arg));
                Scene.Frame();
                break;
            case "hold":
                EngineLoop.Press(Key(arg));
                break;
            case "release":
                EngineLoop.Release(Key(arg));
                break;
            case "click":
                Click(Find(arg).gameObject);
                break;
            case "type":
                Find(arg).GetComponent<InputField>().text = parts.Length > 2 ? parts[2] : "";
                break;
            case "show":
                Console.Write(Show());
                break;
            case "quit":
                return false;
            default:
                Console.WriteLine("unknown command: " + line);
                break;
        }
        return true;
    }

    static KeyCode Key(string name)
    {
        return (KeyCode)Enum.Parse(typeof(KeyCode), name, true);
    }

    public static Transform Find(string path)
    {
        Transform t = Scene.root.transform;
        foreach (var part in path.Split('/'))
        {
            string name = part;
            int n = 0, b = part.LastIndexOf('[');
            if (b > 0 && part.EndsWith("]"))
            {
                name = part.Substring(0, b);
                n = int.Parse(part.Substring(b + 1, part.Length - b - 2));
            }
            Transform next = null;
            for (int i = 0; i < t.childCount && next == null; i++)
                if (t.GetChild(i).name == name && n-- == 0) next = t.GetChild(i);
            t = next ?? throw new ArgumentException("no object " + path);
        }
        return t;
    }

    /// <summary>
    /// The pointer-click handlers of the object: a Button's invokes its onClick.
    /// </summary>
    static void Click(GameObject go)
    {
        foreach (var c in go.GetComponents<MonoBehaviour>())
            if (c is IPointerClickHandler h) h.OnPointerClick(new PointerEventData(null));
    }

    /// <summary>
    /// The active objects under UIRoot and ObjRoot, indented by depth, each Text (or InputField)
    /// with its content.
    /// </summary>
    public static string Show()
    {
        var sb = new StringBuilder();
        Show(Scene.root.transform.Find("UIRoot"), 0, "", sb);
        Show(Scene.root.transform.Find("ObjRoot"), 0, "", sb);
        return sb.ToString();
    }

    static void Show(Transform t, int depth, string suffix, StringBuilder sb)
    {
        if (!t.gameObject.activeSelf) return;
        var text = t.GetComponent<Text>();
        var field = t.GetComponent<InputField>();
        sb.Append(new string(' ', depth * 2)).Append(t.name).Append(suffix);
        if (text != null || field != null) sb.Append(" \"").Append(text != null ? text.text : field.text).Append('"');
        sb.AppendLine();
        for (int i = 0; i < t.childCount; i++)
        {
            var c = t.GetChild(i);
            int n = 0, same = 0;
            for (int j = 0; j < t.childCount; j++)
                if (t.GetChild(j).name == c.name) { same++; if (j < i) n++; }
            Show(c, depth + 1, same > 1 ? "[" + n + "]" : "", sb);
        }
    }
}
