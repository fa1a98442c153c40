/*
 * Parses one XML data string into the game's static tables: MapDataLib.Load takes each named
 * section by tag and passes its outer XML to a section class, then reads colour data and three
 * LoadManager counts. Each section class parses its XML in its constructor and catches its own
 * exceptions, reporting failure through an errorId field. Load folds those errorIds into one
 * static code by scaling each by a power of ten, then shows the code on screen if it is nonzero.
 * The survey classes also hold paging and choice state and keep the choices in PlayerPrefs. The
 * test-setting class compares the current date against a cutoff read from the data.
 */
using System.Xml;
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Globalization;
using static LoadManager;

/// <summary>
/// Static holder for every parsed data section; the fields are null until Load has run once.
/// </summary>
public class MapDataLib
{
    public static MapDataTestSetting mdTestSetting;
    public static MapDataItemLib mdItemLib;
    public static MapDataAttriLib mdAttriLib;
    public static MapDataBag mdBag;
    public static MapDataMusic musicBox;
    public static MapDataStoryKnotLib storyKnots;
    public static MapDataAbyss abyss;

    public static MapDataSurvey survey;


    public static int versionCode;

    /// <summary>
    /// Combined load error code: the item and attribute errors share the units place, then bag ×10,
    /// music ×100, story knots ×1000, abyss ×10000 and survey ×100000. Example: bag errorId 2 and
    /// music errorId 3 give 2×10 + 3×100 = 320.
    /// </summary>
    public static int errorId = 0;
    public static void Load(string dataStr)
    {

        // Version string times 1000, rounded, so "1.25" gives 1250; a version float.Parse cannot
        // read (such as three dot-separated parts) throws here before any section loads.
        versionCode = Mathf.RoundToInt(float.Parse(Application.version, CultureInfo.InvariantCulture) * 1000);

        XmlDocument xmlDoc = new XmlDocument();
        xmlDoc.LoadXml(dataStr);

        // The systemCoef text is '#'-separated integers and needs at least two entries: the first
        // sets the all-hero cheat flag and the second sets the edit-mode flag.
        List<int> systemCoefs = MyStrFunc.GetSplitIntByChar(xmlDoc.GetElementsByTagName("systemCoef")[0].InnerText, '#');
        LoadManager.isAllHeroOpenCheatOn = MyMathf.IntToBool(systemCoefs[0]);
        COPanelList.isEditModeOn = MyMathf.IntToBool(systemCoefs[1]);

        // A test-setting failure is only logged; it adds nothing to errorId.
        mdTestSetting = new MapDataTestSetting(xmlDoc.GetElementsByTagName("testVersionSetting")[0].OuterXml);
        if (mdTestSetting.errorId > 0)
        {
            Debug.Log("error at testSetting");
        }

        mdItemLib = new MapDataItemLib(xmlDoc.GetElementsByTagName("item")[0].OuterXml);
        if (mdItemLib.errorId > 0)
        {
            Debug.Log("error at mdItem");
            // Sections whose errorId grows past 9 spill into the next decimal place. Music reports
            // the 1-based index of the failing box, so box 12 adds 1200, which overlaps the
            // story-knot place.
            errorId = mdItemLib.errorId;
        }

        mdAttriLib = new MapDataAttriLib(xmlDoc.GetElementsByTagName("attriLib")[0].OuterXml);
        if (mdAttriLib.errorId > 0)
        {
            Debug.Log("error at mdAttriLib");
            errorId = errorId + mdAttriLib.errorId;
        }

        mdBag = new MapDataBag(xmlDoc.GetElementsByTagName("bag")[0].OuterXml);
        if (mdBag.errorId > 0)
        {
            Debug.Log("error at mdBag");
            errorId = errorId + mdBag.errorId * 10;
        }

        musicBox = new MapDataMusic(xmlDoc.GetElementsByTagName("musicManager")[0].OuterXml);
        if(musicBox.errorId > 0)
        {
            Debug.Log("error at musicBox= " + musicBox.errorId);
            errorId = errorId + musicBox.errorId * 100;
        }

        storyKnots = new MapDataStoryKnotLib(xmlDoc.GetElementsByTagName("storyKnots")[0].OuterXml);
        if (storyKnots.errorId > 0)
        {
            Debug.Log("error at storyKnot #" + storyKnots.errorId);
            errorId = errorId + storyKnots.errorId * 1000;
        }
        abyss = new MapDataAbyss(xmlDoc.GetElementsByTagName("abyss")[0].OuterXml);
        if(abyss.errorId > 0)
        {
            Debug.Log("error at abyss #"+ abyss.errorId);
            errorId = errorId + abyss.errorId * 10000;
        }

        survey = new MapDataSurvey(xmlDoc.GetElementsByTagName("survey")[0].OuterXml);
        if (survey.errorId > 0)
        {
            Debug.Log("error at survey #" + survey.errorId);
            errorId = errorId + survey.errorId * 100000;
        }

        // Colour data is loaded through a static method with no error code checked here. The
        // lookups that follow are not inside any try, so a missing tag or a bad integer throws out
        // of Load.
        MapDataColor.LoadData(xmlDoc.GetElementsByTagName("color")[0].OuterXml);

        // The loadManager section is reparsed on its own so that its child tags are looked up only
        // inside it; the three counts are LoadManager statics brought in by the using static
        // import.
        XmlDocument loadDoc = new XmlDocument();
        loadDoc.LoadXml(xmlDoc.GetElementsByTagName("loadManager")[0].OuterXml);
        heroCount = int.Parse(loadDoc.GetElementsByTagName("heroCount")[0].InnerText);
        heroPanelCount = int.Parse(loadDoc.GetElementsByTagName("heroPanelCount")[0].InnerText);
        itemCount = int.Parse(loadDoc.GetElementsByTagName("itemCount")[0].InnerText);


        // errorId is only reported here; loading has already finished, and every section keeps
        // whatever it parsed.
        if (errorId > 0)
        {
            Debug.Log(errorId);
            TextBullet.printErrorInfoBullet("load errorId#" + errorId, 80f);
        }

    }
    

}

/// <summary>
/// Per music-box settings kept in parallel lists. List index 0 is a built-in silent entry, so the
/// box that is n-th in the XML sits at index n.
/// </summary>
public class MapDataMusic
{
    public int musicBoxNum;
    public int errorId;

    public List<float[]> volume = new List<float[]>();
    public List<float[]> pan = new List<float[]>();
    public List<bool> isRestart = new List<bool>();
    public List<int> restartLinkId = new List<int>();
    public List<float> fadeTime = new List<float>();

    private void Init()
    {
        volume.Clear();
        pan.Clear();
        isRestart.Clear();
        restartLinkId.Clear();
        fadeTime.Clear();
    }
    public MapDataMusic()
    {
        Init();
    }

    public MapDataMusic(string dataStr)
    {
        Init();
        LoadFromXML(dataStr);
    }

    /// <summary>
    /// Init is not called here, so calling this again appends after the entries already present.
    /// </summary>
    public void LoadFromXML(string dataStr)
    {

        XmlDocument xmlDoc = new XmlDocument();
        try
        {
            xmlDoc.LoadXml(dataStr);

            musicBoxNum = xmlDoc.GetElementsByTagName("musicBox").Count;
            // Default entry 0: every track has volume 0 and pan 0, with no restart and a fade time
            // of 1.
            volume.Add(new float[GameSound.musicCount]);
            pan.Add(new float[GameSound.musicCount]);
            for (int j = 1; j <= GameSound.musicCount; j++)
            {
                volume[0][j - 1] = 0;
                pan[0][j - 1] = 0;
            }
            isRestart.Add(false);
            restartLinkId.Add(0);
            fadeTime.Add(1);
            for (int i = 1; i <= musicBoxNum; i++)
            {
                // errorId holds the current box number while it is parsed, so the catch reports
                // which box failed; it is set back to 0 only after all boxes succeed.
                errorId = i;

                // The CSV fields used are [1] '#'-separated music ids, [2] volumes, [3] pans, [4]
                // "t" to restart, [5] restart link id and [6] fade time; field 0 is not read.
                List<string> strListThisline = MyStrFunc.GetSplitStrByCSVFormat(xmlDoc.GetElementsByTagName("musicBox")[i - 1].InnerText, ',');

                List<float> musicID = MyStrFunc.GetSplitFloatByChar(strListThisline[1], '#');
                List<float> volumeThisLine = MyStrFunc.GetSplitFloatByChar(strListThisline[2], '#');
                List<float> panThisLine = MyStrFunc.GetSplitFloatByChar(strListThisline[3], '#');
                int coupleNum = musicID.Count;

                volume.Add(new float[GameSound.musicCount]);
                pan.Add(new float[GameSound.musicCount]);

                // Music ids are 1-based and compared as floats against j, and any track not listed
                // stays at 0. Example: ids "2#5" with volumes "0.8#0.5" set slots 1 and 4 to 0.8
                // and 0.5. If an id repeats, the later pair wins, and a volume list shorter than
                // the id list throws.
                for (int j = 1; j <= GameSound.musicCount; j++)
                {
                    volume[i][j - 1] = 0;
                    pan[i][j - 1] = 0;
                    for (int k = 1; k <= coupleNum; k++)
                    {
                        if (j == musicID[k - 1])
                        {
                            volume[i][j - 1] = volumeThisLine[k - 1];
                            pan[i][j - 1] = panThisLine[k - 1];
                        }
                    }

                }
                if (strListThisline[4] == "t")
                {
                    isRestart.Add(true);
                    restartLinkId.Add(int.Parse(strListThisline[5]));
                }
                else
                {
                    isRestart.Add(false);
                    restartLinkId.Add(0);
                }
                fadeTime.Add(float.Parse(strListThisline[6], CultureInfo.InvariantCulture));
            }

            errorId = 0;
        }
        catch
        {
            // Max with 1 gives a nonzero code even when the failure happens before the first box,
            // for example invalid XML.
            errorId = Mathf.Max(errorId, 1);
        }
    }

}

/// <summary>
/// Survey questions with a 1-based page cursor; the selected choices are saved to and restored from
/// PlayerPrefs.
/// </summary>
public class MapDataSurvey
{

    public List<MapDataSurveyQuestion> questions = new List<MapDataSurveyQuestion>();
    public int errorId;

    public int currentPage = 1;
    /// <summary>
    /// Throws unless currentPage is between 1 and the number of questions.
    /// </summary>
    public MapDataSurveyQuestion CurrentQuestion
    {
        get
        {
            return questions[currentPage - 1];
        }
    }
    public bool IsFirstPage
    {
        get
        {
            if (currentPage == 1)
            {
                return true;
            }
            return false;
        }
    }
    /// <summary>
    /// With no questions this is false, because currentPage starts at 1.
    /// </summary>
    public bool IsLastPage
    {
        get
        {
            if (currentPage == questions.Count)
            {
                return true;
            }
            return false;
        }
    }
    /// <summary>
    /// True when there are no questions.
    /// </summary>
    public bool HasAllChoosed
    {
        get
        {
            for (int i = 1; i <= questions.Count; i++)
            {
                if (questions[i-1].HasChoosed == false)
                {
                    return false;
                }
            }
            return true;
        }
    }

    public string CurrentPageStr
    {
        get
        {
            return currentPage + "/" + questions.Count;
        }
    }

    private void Init()
    {
        questions.Clear();
    }
    public MapDataSurvey()
    {
        Init();
    }
    public MapDataSurvey(string dataStr)
    {
        Init();
        LoadFromStr(dataStr);
    }

    /// <summary>
    /// Builds one question per "e" element, then restores the saved choices onto the fresh
    /// questions. Any exception, including one from a question's own parse, sets errorId to 1, and
    /// questions added before the failure remain.
    /// </summary>
    void LoadFromStr(string dataStr)
    {
        XmlDocument xmlDoc = new XmlDocument();
        try
        {
            xmlDoc.LoadXml(dataStr);
            int questionCount = xmlDoc.GetElementsByTagName("e").Count;
            for (int i = 1; i <= questionCount; i++)
            {
                questions.Add(new MapDataSurveyQuestion(xmlDoc.GetElementsByTagName("e")[i - 1].OuterXml));
            }

            LoadSurveyData();
        }
        catch
        {
            errorId = 1;
        }
    }
    public void Output()
    {
        string outStr = "";
        for (int i = 1; i <= questions.Count; i++)
        {
            outStr = outStr + questions[i - 1].OutputStr + "\n";
            Debug.Log("questions[i - 1].chooseState.Count=" + questions[i - 1].chooseState.Count);
        }
        Debug.Log(outStr);
    }

    /// <summary>
    /// Questions are joined by ',' and each question's states by '#'. Example: states 0,1,0 and 1,0
    /// give "0#1#0,1#0", the format LoadSurveyData reads back.
    /// </summary>
    public string ResultStr
    {
        get
        {
            string outStr = "";
            for (int i = 1; i <= questions.Count; i++)
            {
                outStr = outStr + questions[i - 1].ResultStr;
                if (i < questions.Count)
                {
                    outStr = outStr + ",";
                }
            }
            return outStr;
        }
    }

    /// <summary>
    /// Only the choice states are written here; the completion flag read later under
    /// HasCompleteSurvey is not set by this method.
    /// </summary>
    public void SaveSurveyData()
    {
        PlayerPrefs.SetString("survey_result", ResultStr);
        Debug.Log(ResultStr);
    }

    public void LoadSurveyData()
    {

        try
        {
            // Saved entries are applied by position onto the current questions and choices.
            string[] resultQuestions = PlayerPrefs.GetString("survey_result").Split(',');
            
            for (int i = 1; i <= resultQuestions.Length; i++)
            {
                List<int> resultStates = MyStrFunc.GetSplitIntByChar(resultQuestions[i - 1], '#');
                // An index beyond the current questions or choices lands in this inner catch;
                // states written before the mismatch keep their restored values, and the remaining
                // questions are still processed.
                try
                {
                    for (int j = 1; j <= resultStates.Count; j++)
                    {
                        questions[i - 1].chooseState[j - 1] = resultStates[j - 1];


                    }
                }
                catch
                {
                    Debug.Log("检测到损坏的存档");
                }
            }


        }
        catch
        {
            Debug.Log("调查问卷存档不存在");
        }
        try
        {
            // Unity's GetInt returns 0 for a missing key, so no saved value leaves the flag false.
            if(PlayerPrefs.GetInt("HasCompleteSurvey") == 1)
            {
                GameSlot.HasCompleteSurvey = true;
            }
            else
            {
                GameSlot.HasCompleteSurvey = false;
            }
        }
        catch
        {
            Debug.Log("之前问卷未完成");
        }
    }
}

/// <summary>
/// One survey question; chooseState runs parallel to chooseList, holding 1 for a chosen option and
/// 0 otherwise.
/// </summary>
public class MapDataSurveyQuestion
{
    public string title = "";
    public int maxChoiceCount = 1;
    public List<string> chooseList = new List<string>();
    public List<int> chooseState = new List<int>();

    /// <summary>
    /// Only states exactly equal to 1 are included, while HasChoosed and HasChooseCount count any
    /// value above 0.
    /// </summary>
    public List<string> ChooseUploadList
    {
        get
        {
            List<string> result = new List<string>();
            for (int i = 1; i <= chooseState.Count; i++)
            {
                if(chooseState[i-1] == 1)
                {
                    result.Add(chooseList[i-1]); 
                }
            }
            return result;
        }
    }

    /// <summary>
    /// Each chosen option is followed by ';', so choosing the first and third of A, B, C gives
    /// "A;C;".
    /// </summary>
    public string ChooseUploadListStr
    {
        get
        {
            string result = "";
            for (int i = 1; i <= chooseState.Count; i++)
            {
                if (chooseState[i - 1] == 1)
                {
                    result = result + chooseList[i - 1] +";";
                }
            }
            return result;
        }
    }
    public bool HasChoosed
    {
        get
        {
            for (int i = 1; i <= chooseState.Count; i++)
            {
                if(chooseState[i-1] > 0)
                {
                    return true;
                }
            }
            return false;
        }
    }
    public int HasChooseCount
    {
        get
        {
            int result = 0;
            for (int i = 1; i <= chooseState.Count; i++)
            {
                if (chooseState[i - 1] > 0)
                {
                    result++;
                }
            }
            return result;
        }
    }
    public bool CanChooseMore
    {
        get
        {
            if(HasChooseCount < maxChoiceCount)
            {
                return true;
            }
            return false;
        }
    }
    /// <summary>
    /// position is 1-based. A chosen option is deselected; otherwise it is chosen if the limit
    /// allows. At the limit, every choice is cleared first. Example: with maxChoiceCount 2 and
    /// options 1 and 3 chosen, Choose(2) leaves only option 2; a single-choice question simply
    /// switches its answer.
    /// </summary>
    public void Choose(int position)
    {
        if (chooseState[position - 1] == 1)
        {
            chooseState[position - 1] = 0;
            Debug.Log("remove choice at " + position);

        }
        else
        {
            if (CanChooseMore)
            {
                chooseState[position - 1] = 1;
                Debug.Log("make choice at " + position);
            }
            else
            {
                // clear other choosed
                for (int i = 1; i <= chooseState.Count; i++)
                {
                    if (chooseState[i - 1] == 1)
                    {
                        chooseState[i - 1] = 0;
                    }
                }
                Debug.Log("clear and then make choice at " + position);
                chooseState[position - 1] = 1;


            }
        }
    }
    private void Init()
    {
        chooseList.Clear();
        chooseState.Clear();
    }
    public MapDataSurveyQuestion()
    {
        Init();
    }
    public MapDataSurveyQuestion(string dataStr)
    {
        Init();
        LoadFromStr(dataStr);
    }
    /// <summary>
    /// Reads tag t for the title, c for the choice limit and l for the CSV option list; exceptions
    /// are not caught here and pass up to MapDataSurvey.
    /// </summary>
    void LoadFromStr(string dataStr)
    {
        XmlDocument xmlDoc = new XmlDocument();
        xmlDoc.LoadXml(dataStr);
        title = xmlDoc.GetElementsByTagName("t")[0].InnerText;
        maxChoiceCount = int.Parse(xmlDoc.GetElementsByTagName("c")[0].InnerText);
        
        string choice = xmlDoc.GetElementsByTagName("l")[0].InnerText;
        chooseList = MyStrFunc.GetSplitStrByCSVFormat(choice, ',');
        InitChoice();
    }

    /// <summary>
    /// Starts with every option unchosen and keeps chooseState the same length as chooseList.
    /// </summary>
    void InitChoice()
    {
        chooseState.Clear();
        for (int i = 1; i <= chooseList.Count; i++)
        {
            chooseState.Add(0);
        }
    }

    /// <summary>
    /// Text for debug logging: "title,max," followed by each option and then each state, every one
    /// ending in '#'.
    /// </summary>
    public string OutputStr
    {
        get
        {
            string outStr = "";
            outStr = outStr + title + "," + maxChoiceCount + ",";
            for (int i = 1; i <= chooseList.Count; i++)
            {
                outStr = outStr + chooseList[i-1] + "#";
            }
            for (int i = 1; i <= chooseState.Count; i++)
            {
                outStr = outStr + chooseState[i - 1] + "#";
            }

            return outStr;
        }
    }

    public string ResultStr
    {
        get
        {
            string outStr = "";
            for (int i = 1; i <= chooseState.Count; i++)
            {
                outStr = outStr +chooseState[i - 1];
                if (i < chooseState.Count)
                {
                    outStr = outStr + "#";
                }
            }
            return outStr;
        }
    }
}

public class MapDataTestSetting
{
    public bool isTestMode = false;

    /// <summary>
    /// Keeps 50 if parsing fails before this tag is read.
    /// </summary>
    public int abyssMaxStage = 50; 
    public List<int> openAbyssHeroList = new List<int>();
    public List<Vector2Int> openStoryKnotList = new List<Vector2Int>();
    public List<Vector2Int> stageBeforeFirstTimeLockList = new List<Vector2Int>();
    public List<Vector2Int> testToBeContinueKnotsList = new List<Vector2Int>();
    public List<Vector2Int> dateLimitFreeKnotsList = new List<Vector2Int>();
    public List<string> dateLimitFreeDesc = new List<string>();
    public int dateLimitFreeAbyssStage = 0;
    public Vector3Int dateLimitFreeDate;

    public int errorId = 0;


    private void Init()
    {
        openAbyssHeroList.Clear();
        openStoryKnotList.Clear();
        stageBeforeFirstTimeLockList.Clear();
        testToBeContinueKnotsList.Clear();
        dateLimitFreeKnotsList.Clear();
    }

    public MapDataTestSetting()
    {
        Init();
    }
    /// <summary>
    /// Any failure sets errorId to 1. Fields parsed before the failure keep their new values, and
    /// the rest stay at their defaults.
    /// </summary>
    public MapDataTestSetting(string dataStr)
    {
        Init();

        XmlDocument xmlDoc = new XmlDocument();
        try
        {
            xmlDoc.LoadXml(dataStr);
            if (int.Parse(xmlDoc.GetElementsByTagName("isTestMode")[0].InnerText) > 0)
            {
                isTestMode = true;
            }
            else
            {
                isTestMode = false;
            }
            abyssMaxStage = int.Parse(xmlDoc.GetElementsByTagName("abyssMaxStage")[0].InnerText);
            string openAbyssHero = xmlDoc.GetElementsByTagName("abyssHeroList")[0].InnerText;
            string openStoryKnot = xmlDoc.GetElementsByTagName("storyKnotList")[0].InnerText;
            string open_StageBeforeFirstTimeLock = xmlDoc.GetElementsByTagName("cheatOpenStageBeforeFirstTimeLock")[0].InnerText;
            string open_TestToBeContinueKnots = xmlDoc.GetElementsByTagName("testToBeContinueKnots")[0].InnerText;
            string open_DateLimitFreeKnotsList = xmlDoc.GetElementsByTagName("dateLimitFreeKnotsList")[0].InnerText;
            // The date is '#'-separated year, month and day packed into x, y and z; fewer than
            // three parts throws and sets errorId.
            string[] date_string = xmlDoc.GetElementsByTagName("dateLimitFreeDate")[0].InnerText.Split('#');
            string[] dateLimitFreeDescArr = xmlDoc.GetElementsByTagName("dateLimitFreeDesc")[0].InnerText.Split(',');

            // Each list is parsed by the MyStrFunc range helpers, with '#' and '~' as separators
            // and ',' added for the Vector2Int lists.
            openAbyssHeroList = MyStrFunc.GetSplitIntListByRangeFormat(openAbyssHero, '#', '~');
            openStoryKnotList = MyStrFunc.GetSplitVector2IntListByRangeFormat(openStoryKnot, ',', '#', '~');
            stageBeforeFirstTimeLockList = MyStrFunc.GetSplitVector2IntListByRangeFormat(open_StageBeforeFirstTimeLock, ',', '#', '~');
            testToBeContinueKnotsList = MyStrFunc.GetSplitVector2IntListByRangeFormat(open_TestToBeContinueKnots, ',', '#', '~');
            dateLimitFreeKnotsList = MyStrFunc.GetSplitVector2IntListByRangeFormat(open_DateLimitFreeKnotsList, ',', '#', '~');
            dateLimitFreeAbyssStage = int.Parse(xmlDoc.GetElementsByTagName("dateLimitFreeAbyssStage")[0].InnerText);
            dateLimitFreeDate = new Vector3Int(int.Parse(date_string[0]), int.Parse(date_string[1]), int.Parse(date_string[2]));
            
            for(int i = 1; i <= dateLimitFreeDescArr.Length; i++)
            {
                dateLimitFreeDesc.Add(dateLimitFreeDescArr[i - 1]);
            }
        }
        catch
        {
            errorId = 1;
        }
    }
    /// <summary>
    /// Compares year, then month, then day of the local clock against the cutoff, and returns true
    /// through the cutoff day inclusive. Example: with a cutoff of month 5, day 10 in the current
    /// year, day 10 returns true, while day 11 or any day in month 6 returns false.
    /// </summary>
    public bool TodayIsUnderDateLimitFree()
    {
        if (System.DateTime.Now.Year > dateLimitFreeDate.x)
        {
            return false;

        }
        else if (System.DateTime.Now.Year < dateLimitFreeDate.x)
        {
            return true;
        }
        else
        {
            if (System.DateTime.Now.Month > dateLimitFreeDate.y)
            {

                return false;
            }
            else if (System.DateTime.Now.Month < dateLimitFreeDate.y)
            {
                return true;
            }
            else
            {
                if (System.DateTime.Now.Day > dateLimitFreeDate.z)
                {
                    return false;
                }
            }
        }


        return true;
    }

    /// <summary>
    /// Joins the description parts with newlines. Split always yields at least one part, so the
    /// list has an entry after a successful parse; if parsing fails before the parts are added, the
    /// list is empty and index 0 throws.
    /// </summary>
    public string DateLimitDescStr
    {
        get
        {
            string str1 = dateLimitFreeDesc[0];
            for (int i = 2; i <= dateLimitFreeDesc.Count; i++)
            {
                {
                    str1 = str1 + "\n" + dateLimitFreeDesc[i-1];
                }
            }
            return str1;
        }
    }

}
