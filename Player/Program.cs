// The start program: launches scene 0 and plays typed commands from standard input, one per line, until it ends.
//   press Component[n].Method [args]   call a public method of the first (or n-th) active component of that type (as its button would)
//   button objectName               invoke the Button on that object if it is visible (e.g. an ending-tree knot "1#2")
//   key KeyCode                     down for one frame, up the next
//   click x y [button] | drag x1 y1 x2 y2    mouse (button 0 left, 1 right, 2 middle), 540×960 screen coordinates, origin bottom-left
//   down x y [button] | move x y | up        hold the mouse, move it while held, let go (drag is down, move, up)
//   type objectName text            set the InputField on that object
//   scroll objectName value         set the Scrollbar on that object (1 top, 0 bottom)
//   wait seconds | frames n | screen
// Lines starting with # are comments. After an input command a few frames run so the game reacts.
using System;
using System.Globalization;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    const int settleFrames = 3;

    public static void Main()
    {
        if (Environment.GetEnvironmentVariable("UNITY_QUIET_LOG") != "0") Debug.quiet = true;
        Scenes.Launch();
        string line;
        while (!Application.isQuitting && (line = Console.ReadLine()) != null) Run(line);
    }

    /// <summary>Runs one command line; returns what it printed (also written to the console).</summary>
    public static string Run(string line)
    {
        string[] w = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        if (w.Length == 0 || w[0].StartsWith("#")) return "";
        Console.WriteLine("> " + line.Trim());
        string output = "";
        try
        {
            switch (w[0])
            {
                case "press": output = Press(w); Scenes.Frames(settleFrames); break;
                case "button": Find(w[1], true).GetComponent<Button>().onClick.Invoke(); Scenes.Frames(settleFrames); break;
                case "key": Key((KeyCode)Enum.Parse(typeof(KeyCode), w[1])); break;
                case "click": Down(F(w[1]), F(w[2]), w.Length > 3 ? int.Parse(w[3]) : 0); Up(); break;
                case "drag": Down(F(w[1]), F(w[2]), 0); Move(F(w[3]), F(w[4])); Up(); break;
                case "down": Down(F(w[1]), F(w[2]), w.Length > 3 ? int.Parse(w[3]) : 0); break;
                case "move": Move(F(w[1]), F(w[2])); break;
                case "up": Up(); break;
                case "type": Find(w[1]).GetComponent<InputField>().text = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries)[2]; Scenes.Frames(settleFrames); break;
                case "scroll": Find(w[1]).GetComponent<Scrollbar>().value = F(w[2]); Scenes.Frames(settleFrames); break;
                case "wait": Scenes.Wait(F(w[1])); break;
                case "frames": Scenes.Frames(int.Parse(w[1])); break;
                case "screen": output = Scenes.Screen(); break;
                default: output = "unknown command: " + w[0] + "\n"; break;
            }
        }
        catch (Exception e)
        {
            // an exception thrown by the game's method is shown whole; a bad command line by its message
            output = "error: " + (e is TargetInvocationException && e.InnerException != null ? e.InnerException.ToString() : e.Message) + "\n";
        }
        Console.Write(output);
        return output;
    }

    static float F(string s) => float.Parse(s, CultureInfo.InvariantCulture);

    static string Press(string[] w)
    {
        int dot = w[1].IndexOf('.');
        string typeName = w[1].Substring(0, dot), methodName = w[1].Substring(dot + 1);
        int bracket = typeName.IndexOf('['), index = bracket < 0 ? 1 : int.Parse(typeName.Substring(bracket + 1).TrimEnd(']'));
        if (bracket >= 0) typeName = typeName.Substring(0, bracket);
        Type type = typeof(COPanelList).Assembly.GetType(typeName);
        MonoBehaviour target = null;
        foreach (GameObject g in Engine.SceneObjects())
        {
            MonoBehaviour mb = type == null || !g.activeInHierarchy ? null : (MonoBehaviour)g.GetComponent(type);
            if (mb != null && mb.enabled && --index == 0) { target = mb; break; }
        }
        if (target == null) return "no active " + typeName + "\n";
        foreach (MethodInfo m in target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public))
        {
            ParameterInfo[] ps = m.GetParameters();
            if (m.Name != methodName || ps.Length < w.Length - 2 || (ps.Length > w.Length - 2 && !ps[w.Length - 2].HasDefaultValue)) continue;
            object[] args = new object[ps.Length];
            for (int i = 0; i < ps.Length; i++)
            {
                if (i >= w.Length - 2) args[i] = ps[i].DefaultValue;
                else if (ps[i].ParameterType.IsEnum) args[i] = Enum.Parse(ps[i].ParameterType, w[i + 2]);
                else args[i] = Convert.ChangeType(w[i + 2], ps[i].ParameterType, CultureInfo.InvariantCulture);
            }
            m.Invoke(target, args);
            return "";
        }
        return "no public " + typeName + "." + methodName + " taking " + (w.Length - 2) + " argument(s)\n";
    }

    static GameObject Find(string name, bool visible = false)
    {
        foreach (GameObject g in Engine.SceneObjects())
            if (g.name == name && (visible ? Scenes.Visible(g) : g.activeInHierarchy)) return g;
        throw new ArgumentException("no " + (visible ? "visible" : "active") + " object named " + name);
    }

    static void Key(KeyCode key)
    {
        Input.SetKey(key, true);
        Scenes.Frames(1);
        Input.SetKey(key, false);
        Scenes.Frames(settleFrames);
    }

    static void Down(float x, float y, int button)
    {
        Input.mousePosition = new Vector3(x, y, 0);
        Input.SetMouseButton(button, true);
        Scenes.Frames(2);
    }

    /// <summary>Ten moves over a third of a second.</summary>
    static void Move(float x, float y)
    {
        Vector3 from = Input.mousePosition;
        for (int i = 1; i <= 10; i++)
        {
            Input.mousePosition = from + (new Vector3(x, y, 0) - from) * i / 10;
            Scenes.Frames(1);
        }
    }

    static void Up()
    {
        for (int b = 0; b < 3; b++) Input.SetMouseButton(b, false);
        Scenes.Frames(settleFrames);
    }
}
