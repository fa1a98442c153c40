/*
 * Parses the abyss-mode XML into unlock descriptions, abyss heroes and stages, and sets shared
 * static lists such as test items, cheat items, stage name positions and BGM ids. Parse problems
 * are reported through errorId, not thrown. It also builds, regenerates and extends stages for
 * endless mode, and computes experience for a won fight.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

public class MapDataAbyss
{

    /// <summary>
    /// 0 means success. 1 means the document itself failed to load, 2 the unlock or hero section,
    /// and 3 the stage section. A later section's code overwrites an earlier one.
    /// </summary>
    public int errorId = 0;

    private void Init()
    {
        unlockDescList.Clear();
        abyssHeroList.Clear();
        stageList.Clear();
    }
    public List<IntStringPair> unlockDescList = new List<IntStringPair>();
    public List<MapDataAbyssHero> abyssHeroList = new List<MapDataAbyssHero>();

    public static List<Vector2Int> testTempItemList = new List<Vector2Int>();
    public string testTempItemListStr = "";

    public List<MapDataAbyssStage> stageList = new List<MapDataAbyssStage>();

    /// <summary>
    /// Outer XML of the stage element; LoadStage parses the stage list from it.
    /// </summary>
    public string stageBackupStr = "";
    public static List<Vector2Int> cheatCodeGiveItem = new List<Vector2Int>();

    public static List<Vector2> sceneStageNamePosition = new List<Vector2>();
    public static List<int> bgmId = new List<int>();

    public MapDataAbyss()
    {
        Init();
    }

    public static List<Texture2D> abyssHeroPanel = new List<Texture2D>();
    public static List<Texture2D> abyssHeroPic = new List<Texture2D>();


    /// <summary>
    /// Each list section is read by loading an element's outer XML into doc2 and then each "e"
    /// child into doc3. XmlResolver is null on all three, so external references in the data are
    /// not resolved. The sections are parsed in their own try blocks, so a failure in one does not
    /// stop the next.
    /// </summary>
    public MapDataAbyss(string dataStr)
    {
        XmlDocument doc = new XmlDocument();
        XmlDocument doc2 = new XmlDocument();
        XmlDocument doc3 = new XmlDocument();
        doc.XmlResolver = null;
        doc2.XmlResolver = null;
        doc3.XmlResolver = null;

        try
        {
            doc.LoadXml(dataStr);

            int heroCheckPid = 0;

            try
            {
                // The hero use count goes straight into GameSlot's static field.
                GameSlot.AbyssHeroCount = int.Parse(doc.GetElementsByTagName("heroUseCount")[0].InnerText);

                doc2.LoadXml(doc.GetElementsByTagName("unlockType")[0].OuterXml);
                int unlockTypeCount = doc2.GetElementsByTagName("e").Count;
                for (int i = 1; i <= unlockTypeCount; i++)
                {
                    doc3.LoadXml(doc2.GetElementsByTagName("e")[i - 1].OuterXml);
                    unlockDescList.Add(new IntStringPair(int.Parse(doc3.GetElementsByTagName("id")[0].InnerText), doc3.GetElementsByTagName("desc")[0].InnerText));

                }

                doc2.LoadXml(doc.GetElementsByTagName("abyssHero")[0].OuterXml);

                int abyssHeroCount = doc2.GetElementsByTagName("e").Count;
                for (int i = 1; i <= abyssHeroCount; i++)
                {

                    // Records which 1-based hero entry was being parsed, so the catch below can
                    // log it; it stays 0 if the failure happens before the hero loop.
                    heroCheckPid = i;
                    abyssHeroList.Add(new MapDataAbyssHero(doc2.GetElementsByTagName("e")[i - 1].InnerText));
                    // Hero ids are 1-based positions in the XML, not values read from the data.
                    abyssHeroList[i - 1].id = i;
                }


            }
            catch
            {
                Debug.Log("heroCheckPid = " + heroCheckPid);
                errorId = 2;
            }

            try
            {
                stageBackupStr = doc.GetElementsByTagName("stage")[0].OuterXml;

                LoadStage();
                // Reads the 50th stage; if fewer than 50 stages were parsed, this throws and
                // errorId becomes 3.
                Debug.Log(stageList[49].ShortCodeWithSceneAttri);
            }
            catch
            {
                errorId = 3;
            }

            // This section's failures are ignored, so any static list not yet reassigned keeps its
            // earlier value.
            try
            {
                testTempItemListStr = doc.GetElementsByTagName("testTempItemListStr")[0].InnerText;
                testTempItemList = MyStrFunc.GetSplitVector2IntListBy2Char(testTempItemListStr, ',', '#');
                cheatCodeGiveItem = MyStrFunc.GetSplitVector2IntListBy2Char(doc.GetElementsByTagName("cheatCodeGiveItemStr")[0].InnerText, ',', '#');
                sceneStageNamePosition = MyStrFunc.GetSplitVector2ListBy2Char(doc.GetElementsByTagName("sceneStageNamePosition")[0].InnerText, ',', '#');
                bgmId = MyStrFunc.GetSplitIntByChar(doc.GetElementsByTagName("bgmId")[0].InnerText, '#');
            }
            catch
            {

            }
        }
        catch
        {
            errorId = 1;
        }


    }

    /// <summary>
    /// Builds one stage per "e" element, with 1-based ids such as (1,0), (2,0) and so on.
    /// </summary>
    void LoadStage()
    {


        XmlDocument doc = new XmlDocument();
        doc.XmlResolver = null;
        doc.LoadXml(stageBackupStr);
        int stageCount = doc.GetElementsByTagName("e").Count;
        for (int i = 1; i <= stageCount; i++)
        {
            stageList.Add(new MapDataAbyssStage(doc.GetElementsByTagName("e")[i - 1].InnerText, new Vector2Int(i, 0)));
        }


    }

    /// <summary>
    /// Logs all unlock entries, heroes and stage codes as one ";"-separated line.
    /// </summary>
    public void Output()
    {
        string str = "";

        for (int i = 1; i <= unlockDescList.Count; i++)
        {
            str += unlockDescList[i - 1].id + "," + unlockDescList[i - 1].text + ";";
        }

        for (int i = 1; i <= abyssHeroList.Count; i++)
        {
            str += abyssHeroList[i - 1].OutputStr + ";";
        }

        for (int i = 1; i <= stageList.Count; i++)
        {
            str += stageList[i - 1].ShortCodeWithSceneAttri + ";";
        }

        Debug.Log(str);

    }

    /// <summary>
    /// Endless mode and normal play use every stage. Test mode outside endless play caps the count
    /// at the test setting's abyssMaxStage.
    /// </summary>
    public int AbyssRealStageCount
    {
        get
        {
            if (GameStatus.CurrentAbyssPlayMode == AbyssPlayMode.endless)
                return stageList.Count;
            else if (MapDataLib.mdTestSetting.isTestMode)
                return Mathf.Min(stageList.Count, MapDataLib.mdTestSetting.abyssMaxStage);
            else
                return stageList.Count;
        }
    }

    public static bool hasRandomInThisRun = false;

    /// <summary>
    /// Returns the text of the first entry with a matching id, or "" if there is none.
    /// </summary>
    public string GetUnlockDesc(int id)
    {
        string result = "";

        for (int i = 1; i <= unlockDescList.Count; i++)
        {
            if (id == unlockDescList[i - 1].id)
            {
                result = unlockDescList[i - 1].text;
                break;
            }
        }

        return result;
    }

    public void ReGenerateAllExistStages()
    {
        for (int i = 1; i <= stageList.Count; i++)
        {
            stageList[i - 1].GenerateNewStage(i,0);
        }

        Debug.Log("全随机后的关卡数为：" + stageList.Count);
    }

    /// <summary>
    /// currentStageId must be at least 1. When it is beyond the list, stages are added up to it,
    /// each copied from the 50th stage's backup string and then regenerated; for example, 50 stages
    /// and id 53 add stages 51, 52 and 53. Otherwise only that stage is regenerated. A pending
    /// stageCodeToLoad then overwrites the stage once and is cleared.
    /// </summary>
    public void FixAddStagesInEndlessMode(int currentStageId)
    {
        if (currentStageId > stageList.Count)
        {
            for (int i = stageList.Count + 1; i <= currentStageId; i++)
            {
                stageList.Add(new MapDataAbyssStage(stageList[49].backupStr, new Vector2Int(i,0)));
                stageList[i - 1].GenerateNewStage(i,0);
            }

            Debug.Log("修复后的关卡数为：" + stageList.Count);
        }
        else
        {
            stageList[currentStageId - 1].GenerateNewStage(currentStageId,0);
        }


        if (stageCodeToLoad != "" && currentStageId <= 9999)
        {
            stageList[currentStageId - 1].LoadOutMap(stageCodeToLoad);
            stageCodeToLoad = "";
        }


    }

    /// <summary>
    /// Assumes at least 50 stages exist and resets only the first 50.
    /// </summary>
    public void ResetStandardStages()
    {
        for (int i = 1; i <= 50; i++)
        {
            stageList[i-1].Reset(new Vector2Int(i,0));

        }
    }

    /// <summary>
    /// Builds a standalone stage outside stageList and generates it at once.
    /// </summary>
    public static MapDataAbyssStage GetQuickStage(int stageId, int stageId_virtual)
    {
        MapDataAbyssStage newStage = new MapDataAbyssStage(new Vector2Int(stageId, stageId_virtual));
        newStage.GenerateNewStage(stageId, stageId_virtual);
        return newStage;
    }

    public static string GetQuickStageCode(int stageId, int stageId_virtual)
    {
        return GetQuickStage(stageId, stageId_virtual).ShortCodeWithSceneAttri;
    }

    /// <summary>
    /// The experience gained depends on how much higher the loser's level is. A gap of -10 or less
    /// gives 1, a gap from -9 to 0 gives 5, and above that each started 5 levels adds 5. For
    /// example, a winner at level 10 beating a loser at level 17 has a gap of 7, and 5 + ceil(1.4)
    /// * 5 = 15.
    /// </summary>
    public static int WinGotExp(int winnerLv, int loserLv)
    {
        int gap = loserLv - winnerLv;
        int getExp = 0;
        if (gap <= -10)
        {
            getExp = 1;
        }
        else if (gap <= 0)
        {
            getExp = 5;
        }
        else
        {
            getExp = 5 + Mathf.CeilToInt(gap * 0.2f) * 5;
        }
        return getExp;
    }


    /// <summary>
    /// When not empty, FixAddStagesInEndlessMode loads this code into the current stage and clears
    /// it.
    /// </summary>
    public string stageCodeToLoad = "";
}

public struct IntStringPair
{
    public int id;
    public string text;
    public IntStringPair(int newId, string newText)
    {
        id = newId;
        text = newText;

    }
}
