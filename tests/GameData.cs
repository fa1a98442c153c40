using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Loads the shipped language pack and map data once, as LoadManager does.</summary>
public static class GameData
{
    static bool loaded;

    public static void Load()
    {
        if (loaded) return;
        loaded = true;
        SentenceBank.LoadData(File.ReadAllText(Application.streamingAssetsPath + "/chinese_pack.txt"));
        MapDataLib.Load(File.ReadAllText(Application.streamingAssetsPath + "/chinese_mapdata.xml"));
    }
}
