using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using UnityEngine;

/// <summary>Starts the game as the start program does, and plays its typed commands.</summary>
public static class GameRun
{
    static GameRun()
    {
        Environment.SetEnvironmentVariable("UNITY_PREFS_FILE", Path.Combine(Path.GetTempPath(), "game-tests-prefs-" + Environment.ProcessId + ".txt"));
        Debug.quiet = true;
    }

    /// <summary>A fresh start, as after quitting the program: the game's static state is new; PlayerPrefs are kept unless cleared.</summary>
    public static string Launch(bool clearPrefs = true)
    {
        if (clearPrefs) PlayerPrefs.DeleteAll();
        foreach (Type t in typeof(GameStatus).Assembly.GetTypes())
        {
            if (t.IsGenericTypeDefinition) continue;
            foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                if (!f.IsLiteral && !f.IsInitOnly) f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
            if (t.TypeInitializer == null) continue;
            // a static constructor runs once per process; a DynamicMethod may call it again
            DynamicMethod rerun = new DynamicMethod("rerun", null, Type.EmptyTypes, t.Module, true);
            ILGenerator il = rerun.GetILGenerator();
            il.Emit(OpCodes.Call, t.TypeInitializer);
            il.Emit(OpCodes.Ret);
            ((Action)rerun.CreateDelegate(typeof(Action)))();
        }
        Time.timeScale = 1;
        Scenes.Launch();
        Scenes.Wait(5);
        return Scenes.Screen();
    }

    /// <summary>Runs command lines; returns the last screen.</summary>
    public static string Do(params string[] lines)
    {
        foreach (string line in lines) Program.Run(line);
        return Scenes.Screen();
    }

    /// <summary>Points the game at a copy of its StreamingAssets with the map data edited; returns the data path to set back.</summary>
    public static string EditMapData(Func<string, string> edit)
    {
        string original = Application.dataPath, edited = Path.Combine(Path.GetTempPath(), "edited-assets-" + Environment.ProcessId);
        Directory.CreateDirectory(edited + "/StreamingAssets");
        foreach (string f in Directory.GetFiles(original + "/StreamingAssets")) File.Copy(f, edited + "/StreamingAssets/" + Path.GetFileName(f), true);
        File.WriteAllText(edited + "/StreamingAssets/chinese_mapdata.xml", edit(File.ReadAllText(original + "/StreamingAssets/chinese_mapdata.xml")));
        Application.dataPath = edited;
        return original;
    }

    /// <summary>Presses the rush-reading button that many times, a second apart; returns the screen a second later.</summary>
    public static string RushRead(int times)
    {
        for (int i = 0; i < times; i++) Do("press COPanelList.RushReadStory", "wait 1");
        return Do("wait 1");
    }

    /// <summary>Runs the action with a comma as the decimal separator and a dot between thousands, as on a German system.</summary>
    public static void WithCommaDecimals(Action action)
    {
        CultureInfo culture = CultureInfo.CurrentCulture, comma = (CultureInfo)CultureInfo.InvariantCulture.Clone();
        comma.NumberFormat.NumberDecimalSeparator = ",";
        comma.NumberFormat.NumberGroupSeparator = ".";
        CultureInfo.CurrentCulture = comma;
        try { action(); }
        finally { CultureInfo.CurrentCulture = culture; }
    }

    /// <summary>The first component of that type in the scene.</summary>
    public static T Find<T>() where T : Component
    {
        foreach (GameObject g in Engine.SceneObjects())
            if (g.GetComponent<T>() != null) return g.GetComponent<T>();
        throw new ArgumentException(typeof(T).Name);
    }

    /// <summary>The press line that picks the hero bar of that hero id.</summary>
    public static string ChooseHero(int id)
    {
        int n = 0;
        foreach (GameObject g in Engine.SceneObjects())
        {
            HeroBar bar = g.GetComponent<HeroBar>();
            if (bar == null || !g.activeInHierarchy || !bar.enabled) continue;
            n++;
            if (bar.id == id) return "press HeroBar[" + n + "].ChooseHero";
        }
        throw new ArgumentException("no hero bar " + id);
    }
}
