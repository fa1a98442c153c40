using System;
using System.IO;
using System.Text;
using UnityEngine;

/// <summary>Starts the game as the start program does, and plays its typed commands.</summary>
public static class GameRun
{
    static GameRun()
    {
        Environment.SetEnvironmentVariable("UNITY_PREFS_FILE", Path.Combine(Path.GetTempPath(), "game-tests-prefs-" + Environment.ProcessId + ".txt"));
        Debug.quiet = true;
    }

    /// <summary>A fresh start, as after quitting the program: the load flags are down; kept PlayerPrefs unless cleared.</summary>
    public static string Launch(bool clearPrefs = true)
    {
        if (clearPrefs) PlayerPrefs.DeleteAll();
        GameStatus.hasLoadMapData = GameStatus.hasLoadLanguage = GameStatus.hasLoadSound = GameStatus.hasLoadSlotData = GameStatus.hasLoadDisplay = GameStatus.hasLoadAll = false;
        COMsgbox.newMsgBoxList.Clear();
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
}
