/*
 * Shared global game types. StoryCompleteState keeps per-timeline, per-knot reach and complete
 * grids sized from MapStory.partStartId. It serialises them to and from a '|', ',' and '#'
 * separated string and raises the COEndingList and COEndingTree dirty flags when its setters
 * write. GameSound is static state: its Play methods only raise flags in arrays by id, and its
 * music methods set musicBoxChanged for a reader elsewhere. GameStatus holds static scene, mode
 * and loading state; assigning CurrentSceneState can reset weather, restore time scale and request
 * music. The remaining classes are small data holders for function coefficients, dialogue history
 * and particle effect requests.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Pairs a function type with an ordered list of integer coefficients. Every constructor clears
/// coef first and then appends the given values in order, so coef is a separate list from the
/// caller's array or list.
/// </summary>
public class SystemOrderFunctionUnit
{
    public SystemFunctionType funType;
    public List<int> coef = new List<int>();
    private void Init()
    {
        coef.Clear();
    }
    public SystemOrderFunctionUnit(SystemFunctionType funType1)
    {
        Init();
        funType = funType1;
    }
    /// <summary>
    /// With no extra arguments coefList is an empty array, so coef stays empty, the same as with
    /// the one-argument constructor.
    /// </summary>
    public SystemOrderFunctionUnit(SystemFunctionType funType1, params int[] coefList)
    {
        Init();
        funType = funType1;
        for (int i = 1; i <= coefList.Length; i++)
        {
            coef.Add(coefList[i - 1]);
        }
    }
    public SystemOrderFunctionUnit(SystemFunctionType funType1, List<int> coefList)
    {
        Init();
        funType = funType1;
        for (int i = 1; i <= coefList.Count; i++)
        {
            coef.Add(coefList[i - 1]);
        }
    }
}

public class HistorySentence
{
    public int timeLineId;
    public int knotId;
    public string speaker;
    public string sentence;
    public HistorySentence(int timeLineId1, int knotId1, string speaker1, string sentence1)
    {
        timeLineId = timeLineId1;
        knotId = knotId1;
        speaker = speaker1;
        sentence = sentence1;
    }

}

/// <summary>
/// Two parallel jagged grids, reach and complete, indexed by 1-based timeline id and then 1-based
/// knot id. A cell above 0 counts as reached or completed in the progress strings.
/// </summary>
public class StoryCompleteState
{
    private List<List<int>> reach;
    private List<List<int>> complete;

    /// <summary>
    /// Ids are 1-based: timeline 1, knot 1 reads reach[0][0]. Ids outside the grid throw
    /// ArgumentOutOfRangeException.
    /// </summary>
    public int GetReachValue(int timeLineId, int knotId)
    {
        return reach[timeLineId - 1][knotId - 1];
    }
    public int GetCompleteValue(int timeLineId, int knotId)
    {
        return complete[timeLineId - 1][knotId - 1];
    }
    /// <summary>
    /// Each write through these setters raises COEndingList.statisticsChanged and
    /// COEndingTree.KnotChanged. FullStoryState and OpenKnotsOfOldVersion write the grids directly
    /// and do not raise them.
    /// </summary>
    public void SetReachValue(int timeLineId, int knotId, int newValue)
    {
        reach[timeLineId - 1][knotId - 1] = newValue;
        COEndingList.statisticsChanged = true;
        COEndingTree.KnotChanged = true;
    }
    public void SetCompleteValue(int timeLineId, int knotId, int newValue)
    {
        complete[timeLineId - 1][knotId - 1] = newValue;
        COEndingList.statisticsChanged = true;
        COEndingTree.KnotChanged = true;
    }
    /// <summary>
    /// Returns a new list with the knot count of each reach row; for example, rows of 3 and 5 knots
    /// give [3, 5].
    /// </summary>
    public List<int> reachListCount
    {
        get
        {
            List<int> counts = new List<int>();
            for (int i = 1; i <= reach.Count; i++)
            {
                counts.Add(reach[i - 1].Count);
            }
            return counts;
        }
    }
    public List<int> completeListCount
    {
        get
        {
            List<int> counts = new List<int>();
            for (int i = 1; i <= complete.Count; i++)
            {
                counts.Add(complete[i - 1].Count);
            }
            return counts;
        }
    }
    //完全初始化
    private void Init()
    {
        reach = new List<List<int>>();
        complete = new List<List<int>>();
    }
    /// <summary>
    /// 默认生成，生成新档全部为0，除了第一个结局
    /// </summary>
    public StoryCompleteState()
    {
        Init();
        for (int i = 1; i <= MapStory.partStartId.Count; i++)
        {
            reach.Add(new List<int>());
            complete.Add(new List<int>());
            for (int j = 1; j <= MapStory.partStartId[i - 1].Count; j++)
            {
                reach[i - 1].Add(0);
                complete[i - 1].Add(0);
            }
        }
        reach[0][0] = 1;
    }
    /// <summary>
    /// 对z03的特殊情况进行解锁模块全开
    /// </summary>
    public void OpenKnotsOfOldVersion()
    {
        // Marks knots 1 to 44 of timeline 1 as both reached and completed. The first row must
        // already hold at least 44 cells.
        for (int i = 1; i <= 44; i++)
        {
            reach[0][i - 1] = 1;
            complete[0][i - 1] = 1;
        }
    }
    /// <summary>
    /// Load runs before CheckStateLength, so a save with fewer timelines or knots is padded to the
    /// current MapStory layout. Saved cells beyond that layout are kept.
    /// </summary>
    public StoryCompleteState(string dataStr)
    {
        Init();
        Load(dataStr);
        CheckStateLength();
    }
    private void Load(string dataStr)
    {
        // The text before the first '|' becomes reach and the text after it becomes complete. Each
        // part is parsed by MyStrFunc with ',' and '#' as its two separators, the same characters
        // DataStr writes.
        string[] listStr = dataStr.Split('|');
        reach = MyStrFunc.Get2DSplitIntListBy2Char(listStr[0], ',', '#');
        complete = MyStrFunc.Get2DSplitIntListBy2Char(listStr[1], ',', '#');
    }
    //由游戏数据初始化后，此时的State数据结构可能不够完善
    private void CheckStateLength()
    {
        // incCount counts every cell appended to either grid, so one knot missing from both grids
        // adds 2. Any non-zero total shows a notice bullet.
        int incCount = 0;
        //当前游戏
        for (int i = 1; i <= MapStory.partStartId.Count; i++)
        {
            // A missing row is appended empty and then filled by the inner loop, so a new timeline
            // gets all its knots set to 0 in both grids.
            if (i > reach.Count)
            {
                reach.Add(new List<int>());
            }
            if (i > complete.Count)
            {
                complete.Add(new List<int>());
            }
            for (int j = 1; j <= MapStory.partStartId[i - 1].Count; j++)
            {
                if (j > reach[i - 1].Count)
                {
                    reach[i - 1].Add(0);
                    incCount++;
                }
                if (j > complete[i - 1].Count)
                {
                    complete[i - 1].Add(0);
                    incCount++;
                }
            }
        }
        //提示新增节点
        if (incCount > 0)
        {
            TextBullet.printErrorInfoBullet("补充了新节点" + incCount + "个", 80);
        }
    }
    /// <summary>
    /// Sets every cell to 1 using the shape of reach for both grids, so complete must have at least
    /// the same rows and knot counts as reach.
    /// </summary>
    public void FullStoryState()
    {
        for (int i = 1; i <= reach.Count; i++)
        {
            for (int j = 1; j <= reach[i - 1].Count; j++)
            {
                reach[i - 1][j - 1] = 1;
                complete[i - 1][j - 1] = 1;
            }
        }
    }
    public string DataStr
    {
        get
        {
            // Example: reach rows [1,0] and [0], with the same complete rows, give "1#0,0|1#0,0".
            return DataStr_reach + "|" + DataStr_complete;
        }
    }
    public string DataStr_reach
    {
        get
        {
            // The string is built by repeated concatenation. '#' goes only between cells of a row
            // and ',' only between rows, so an empty row adds nothing between its commas.
            string s = "";
            for (int i = 1; i <= reach.Count; i++)
            {
                for (int j = 1; j <= reach[i - 1].Count; j++)
                {
                    s += reach[i - 1][j - 1].ToString();
                    if (j < reach[i - 1].Count)
                    {
                        s += "#";
                    }
                }
                if (i < reach.Count)
                {
                    s += ",";
                }
            }
            return s;
        }
    }
    public string DataStr_complete
    {
        get
        {
            string s = "";
            for (int i = 1; i <= complete.Count; i++)
            {
                for (int j = 1; j <= complete[i - 1].Count; j++)
                {
                    s += complete[i - 1][j - 1].ToString();
                    if (j < complete[i - 1].Count)
                    {
                        s += "#";
                    }
                }
                if (i < complete.Count)
                {
                    s += ",";
                }
            }
            return s;
        }
    }
    /// <summary>
    /// For each timeline, counts knots whose reach is above 0 and whose
    /// MapDataLib.storyKnots.endingType entry is 0, then joins the counts with '#'. endingType must
    /// cover every cell of reach. Example: reach row [1,1,0] with endingType [0,1,0] counts 1.
    /// </summary>
    public string TimeLineReachProgressStr
    {
        get
        {
            string s = "";
            for (int i = 1; i <= reach.Count; i++)
            {
                //计数
                int reachedCount = 0;
                for (int j = 1; j <= reach[i - 1].Count; j++)
                {
                    if (reach[i - 1][j - 1] > 0 && MapDataLib.storyKnots.endingType[i - 1][j - 1] == 0)
                    {
                        reachedCount++;
                    }
                }
                s += reachedCount.ToString();
                if (i < reach.Count)
                {
                    s += "#";
                }
            }
            return s;
        }
    }
    /// <summary>
    /// Applies the same counting rule as TimeLineReachProgressStr to the complete grid.
    /// </summary>
    public string TimeLineCompleteProgressStr
    {
        get
        {
            string s = "";
            for (int i = 1; i <= complete.Count; i++)
            {
                //计数
                int completedCount = 0;
                for (int j = 1; j <= complete[i - 1].Count; j++)
                {
                    if (complete[i - 1][j - 1] > 0 && MapDataLib.storyKnots.endingType[i - 1][j - 1] == 0)
                    {
                        completedCount++;
                    }
                }
                s += completedCount.ToString();
                if (i < complete.Count)
                {
                    s += "#";
                }
            }
            return s;
        }
    }
}
/// <summary>
/// Sounds are requested by setting flags in the isSoundStart arrays at index id - 1, and music
/// changes are signalled through musicBoxChanged; no code here plays audio.
/// </summary>
public class GameSound
{
    public static int soundCount_forge = 16;
    public static int soundCount_system = 17;
    public static int soundCount_story = 1;
    public static int musicCount = 14;
    public static int modeCount = 5;
    public static int volume_forge = 50;
    public static int volume_other = 50;
    public static int volume_music = 50;
    public static bool[] isSoundStart_forge;
    public static bool[] isSoundStart_system;
    public static bool[] isSoundStart_story;
    public static bool soundChanged = false;
    public static bool musicBoxChanged = false;
    public static int currentMusicBoxId = 0;
    public static int nextMusicBoxId = 0;
    public static List<int>[] modeLists = new List<int>[modeCount];
    public static void PlayForgeSound(int id)
    {
        isSoundStart_forge[id - 1] = true;
    }
    public static void PlaySystemSound(int id)
    {
        isSoundStart_system[id - 1] = true;
    }
    public static void PlayStorySound(int id)
    {
        isSoundStart_story[id - 1] = true;
    }
    /// <summary>
    /// currentMusicBoxId takes the previously requested id, and musicBoxChanged is raised only when
    /// the new id differs from it. Example starting from 0: requesting 2 raises it, a second 2 does
    /// not, then 3 raises it again.
    /// </summary>
    public static void NewMusicPage(int musicBoxId)
    {
        currentMusicBoxId = nextMusicBoxId;
        nextMusicBoxId = musicBoxId;
        if (nextMusicBoxId != currentMusicBoxId)
        {
            musicBoxChanged = true;
        }
    }
    //强制各项音乐生成，使用在OptionSet，各项音量改变的情形
    public static void UpdateMusicPage()
    {
        musicBoxChanged = true;
    }

    /// <summary>
    /// Clears the forge and story start flags and rebuilds the five modeLists, which hold ids from
    /// 1 to 8. It must run before the ByMode players, and both flag arrays must already hold at
    /// least their counts.
    /// </summary>
    public static void Init()
    {
        for (int i = 1; i <= soundCount_forge; i++)
        {
            isSoundStart_forge[i - 1] = false;
        }
        for (int i = 1; i <= soundCount_story; i++)
        {
            isSoundStart_story[i - 1] = false;
        }
        for (int i = 1; i <= modeCount; i++)
        {
            modeLists[i - 1] = new List<int>();
        }
        modeLists[0].Add(1);
        modeLists[0].Add(2);
        modeLists[0].Add(3);
        modeLists[0].Add(5);
        modeLists[1].Add(2);
        modeLists[1].Add(4);
        modeLists[1].Add(6);
        modeLists[1].Add(7);
        modeLists[2].Add(1);
        modeLists[2].Add(3);
        modeLists[2].Add(5);
        modeLists[3].Add(1);
        modeLists[3].Add(2);
        modeLists[3].Add(3);
        modeLists[3].Add(5);
        modeLists[3].Add(6);
        modeLists[3].Add(8);
        modeLists[4].Add(3);
        modeLists[4].Add(5);
        modeLists[4].Add(6);
        modeLists[4].Add(8);
    }
    /// <summary>
    /// Picks a random entry from the mode's list; integer Random.Range excludes its upper bound, so
    /// the index runs from 1 to Count. The tone then offsets the slot by 8 per step. Example: mode
    /// 3, drawn id 5, tone 2 sets isSoundStart_forge[12].
    /// </summary>
    public static void PlayForgeSoundByMode(int mode, int tone = 1)
    {
        int soundCountInMode = modeLists[mode - 1].Count;
        int index = UnityEngine.Random.Range(1, soundCountInMode + 1);
        int id = modeLists[mode - 1][index - 1];
        //1-8一种音色，9-16一种音色
        isSoundStart_forge[((tone - 1) * 8) + (id - 1)] = true;
    }
    /// <summary>
    /// Uses the same random pick as PlayForgeSoundByMode without a tone offset, so only system
    /// sounds 1 to 8 can be reached this way.
    /// </summary>
    public static void PlaySystemSoundByMode(int mode)
    {
        int soundCountInMode = modeLists[mode - 1].Count;
        int index = UnityEngine.Random.Range(1, soundCountInMode + 1);
        int id = modeLists[mode - 1][index - 1];
        isSoundStart_system[id - 1] = true;
    }
    public static void PlayCombineCrystalSound()
    {
        // Integer Random.Range excludes its maximum, so this picks system sound 11, 12 or 13. The
        // next two methods pick from 14–15 and 16–17.
        PlaySystemSound(UnityEngine.Random.Range(11, 14));
    }
    public static void PlayCombineItemSound()
    {
        PlaySystemSound(UnityEngine.Random.Range(14, 16));
    }
    public static void PlayFeedExpSound()
    {
        PlaySystemSound(UnityEngine.Random.Range(16, 18));
    }
}

public class GameStatus
{
    private static SceneState currentSceneState = SceneState.loading;
    public static SceneState CurrentSceneState
    {
        get
        {
            return currentSceneState;
        }
        // The weather reset and the time scale restore run only when the state actually changes.
        // The title and endinglist music requests run on every assignment, even when the state is
        // the same.
        set
        {
            SceneState oldSceneState = currentSceneState;
            currentSceneState = value;
            //当场景被改写时
            if (currentSceneState != oldSceneState)
            {
                //重置树上大雨和石头
                if (CurrentSceneState == SceneState.abyss_ranking_list || CurrentSceneState == SceneState.abyss_choose || IsInTitleSceneList)
                {
                    COWeather.IsToRemoveAllStone = true;
                    COWeather.rainPoolTargetLevel = 0;
                    COWeather.rainPoolLevel = 0;
                }
                //resume时间停止
                if (oldSceneState == SceneState.title)
                {
                    Time.timeScale = 1;
                }
            }
            if (currentSceneState == SceneState.title)
            {
                // Daytime means titleDayNightTime in [6, 18); in daytime, COTitle.day selects the
                // music box, and a day outside 1–4 requests nothing. Any other time requests box
                // 1.
                if (COTitle.titleDayNightTime >= 6 && COTitle.titleDayNightTime < 18)
                {
                    if (COTitle.day == 1)
                    {
                        GameSound.NewMusicPage(2);
                    }
                    else if (COTitle.day == 2)
                    {
                        GameSound.NewMusicPage(14);
                    }
                    else if (COTitle.day == 3)
                    {
                        GameSound.NewMusicPage(31);
                    }
                    else if (COTitle.day == 4)
                    {
                        GameSound.NewMusicPage(31);
                    }
                }
                else
                {
                    GameSound.NewMusicPage(1);
                }
            }
            else if (currentSceneState == SceneState.endinglist)
            {
                // Entering the ending list raises its statistics flag together with the music
                // request.
                COEndingList.statisticsChanged = true;
                GameSound.NewMusicPage(3);
            }
        }
    }
    /// <summary>
    /// Covers the in-game states, including the story, chapter, info panel and abyss shop states.
    /// Pause-type states are reported by IsInPauseSceneList instead.
    /// </summary>
    public static bool IsInPlayingSceneList
    {
        get
        {
            if (currentSceneState == SceneState.playing || currentSceneState == SceneState.playing_chapter || currentSceneState == SceneState.playing_historySentences || currentSceneState == SceneState.playing_infopanel || currentSceneState == SceneState.playing_story || currentSceneState == SceneState.abyss_shop_buy || currentSceneState == SceneState.abyss_shop_sell)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }
    public static bool IsInPauseSceneList
    {
        get
        {
            if (currentSceneState == SceneState.playing_pause || currentSceneState == SceneState.playing_loadlist || currentSceneState == SceneState.playing_savelist || currentSceneState == SceneState.abyss_hero_info_check_inplaying)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }
    public static bool IsInTitleSceneList
    {
        get
        {
            if (currentSceneState == SceneState.title || currentSceneState == SceneState.title_authorInfo || currentSceneState == SceneState.title_date_limit_desc || currentSceneState == SceneState.title_loadlist || currentSceneState == SceneState.title_modeList || currentSceneState == SceneState.title_other_function || currentSceneState == SceneState.title_thankAuthor || currentSceneState == SceneState.title_transing)
            {
                return true;
            }
            else
            {
                return false;
            }
            
        }
    }
    public static SceneState PreviousSceneState { get; set; }
    private static PlayMode currentPlayMode = PlayMode.story;
    public static PlayMode CurrentPlayMode
    {
        get
        {
            return currentPlayMode;
        }
        set
        {
            currentPlayMode = value;
            Debug.Log("currentPlayMode=" + currentPlayMode);
        }
    }
    private static AbyssPlayMode currentAbyssPlayMode = AbyssPlayMode.normal;
    public static AbyssPlayMode CurrentAbyssPlayMode
    {
        get
        {
            return currentAbyssPlayMode;
        }
        set
        {
            currentAbyssPlayMode = value;
            Debug.Log("currentAbyssPlayMode=" + currentAbyssPlayMode);
        }
    }
    public static LanguageType currentLanguageType = LanguageType.chinese;
    public static bool canControl = false;
    public static CombineBtnMode currentCombineMode = CombineBtnMode.combine_first;
    /// <summary>
    /// Recomputed on every read: scans all super text bullets and counts those whose text equals
    /// either absorb sentence from SentenceBank, so its cost grows with the bullet count.
    /// </summary>
    public static int weatherAbsorbTextBulletCount
    {
        get
        {
            int count = 0;
            for (int j = 1; j <= SuperTextBullet.superTextBulletList.Count; j++)
            {
                if (SuperTextBullet.superTextBulletList[j - 1].text == SentenceBank.GetStr("abyss_bag_absorb_hot", "", "") || SuperTextBullet.superTextBulletList[j - 1].text == SentenceBank.GetStr("abyss_bag_absorb_cold", "", ""))
                {
                    count++;
                }
            }
            return count;
        }
    }
    public static bool hasLoadMapData = false;
    public static bool hasLoadLanguage = false;
    public static bool hasLoadSound = false;
    public static bool hasLoadSlotData = false;
    public static bool hasLoadDisplay = false;
    public static bool hasLoadAll = false;
    public static float stateReadyCDTime = 0;
    public static int stateReadyShowCount = 0;
    public static List<ItemPanelEffect> itemPanelEffectList = new List<ItemPanelEffect>();
    public static List<Vector2Int> targetItemProgressList = new List<Vector2Int>();
    public static List<Vector2Int> targetBagEnergyList = new List<Vector2Int>();
    public static List<Vector2Int> targetBagExpList = new List<Vector2Int>();
    //经济流动特效现在有统一的列表了
    public static List<EconomyFlowEffect> economyFlowEffectList = new List<EconomyFlowEffect>();

    /// <summary>
    /// Matches the exact enum name with case-sensitive comparison and returns
    /// SystemFunctionType.none when nothing matches.
    /// </summary>
    public static SystemFunctionType GetSystemFunctionTypeByStr(string str)
    {
        foreach (SystemFunctionType type in Enum.GetValues(typeof(SystemFunctionType)))
        {
            if (type.ToString() == str)
            {
                return type;
            }
        }
        return SystemFunctionType.none;
    }
    /// <summary>
    /// 存留魔力浮空字位置
    /// </summary>
    public static Vector3 bagLvUpReportPosition = new Vector3(210, -380, 0);
    public static bool heroGetDamage = false;
    public static bool monsterGetDamage = false;
}
/// <summary>
/// The copy constructor copies all three fields; Vector3 is a struct, so the copy's position is
/// independent of the source's.
/// </summary>
public class ItemPanelEffect
{
    public ParticleEffectsType type;
    public float intensity;
    public Vector3 position;
    public ItemPanelEffect()
    {
        type = ParticleEffectsType.forge;
        intensity = 1;
        position = new Vector3(0, 0, 0);
    }
    public ItemPanelEffect(ParticleEffectsType type1, float intensity1, Vector3 position1)
    {
        type = type1;
        intensity = intensity1;
        position = position1;
    }
    public ItemPanelEffect(ItemPanelEffect ipe)
    {
        type = ipe.type;
        intensity = ipe.intensity;
        position = ipe.position;
    }
}
