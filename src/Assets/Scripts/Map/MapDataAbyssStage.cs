/*
 * Describes one abyss stage: parallel monster-id and level lists, wave wait times, scene weather
 * attributes, shop item ids, and cord (x is the stage id, y the virtual stage id). A stage is
 * filled either by Load from a comma-separated short code or randomly by GenerateNewStage.
 * ShortCode and ShortCodeWithSceneAttri write the columns back in the order Load reads them.
 * Derived getters turn the main scene attribute into a picture id, which then indexes the
 * position, music and color tables in MapDataAbyss and MapDataColor. Reset reloads backupStr,
 * which only the string constructor sets.
 */
using System.Collections.Generic;
using UnityEngine;

public class MapDataAbyssStage
{
    public int versionCode;
    public string backupStr;
    public string randomBackupStr;
    public string name = "???";
    /// <summary>
    /// lvList[i] holds the level of monsterList[i]; the generators always add to both lists
    /// together.
    /// </summary>
    public List<int> monsterList = new List<int>();
    public List<int> lvList = new List<int>();
    public List<int> waitSecondsList = new List<int>();
    public List<AbyssSceneAttributePair> sceneAttriList = new List<AbyssSceneAttributePair>();
    public List<int> shopItemList = new List<int>();
    /// <summary>
    /// x is the stage id used by the range and modulo rules below; y is the virtual id passed to
    /// GenerateNewStage.
    /// </summary>
    public Vector2Int cord=new Vector2Int( 0,  0);

    /// <summary>
    /// Concatenates a localized word for each scene attribute in list order, then the abyss title.
    /// An empty list uses the type-0 word. Each attribute is also written to the Unity log.
    /// </summary>
    public string Name
    {
        get
        {
            if (sceneAttriList.Count == 0)
                return SentenceBank.GetStr("stage_type_0") + SentenceBank.GetStr("stage_title_abyss");
            else
            {
                string returnStr="";
                for (int i = 1; i <= sceneAttriList.Count; i++)
                {
                    Debug.Log(sceneAttriList[i-1].type.ToString());
                    returnStr += SentenceBank.GetStr("stage_type_" + (int)sceneAttriList[i-1].type);
                }
                returnStr += SentenceBank.GetStr("stage_title_abyss");
                return returnStr;
            }
        }

    }
    private void Init()
    {
        monsterList.Clear();
        lvList.Clear();
        waitSecondsList.Clear();
        sceneAttriList.Clear();
        shopItemList.Clear();
    }
    /// <summary>
    /// Linear scan for the highest level; throws if lvList is empty.
    /// </summary>
    public int MaxLv
    {
        get
        {
            int max = lvList[0];
            for (int i=2;i<=lvList.Count;i++)
            {
                if (lvList[i - 1] > max)
                    max = lvList[i - 1];
            }
            return max;
        }
    }
    /// <summary>
    /// Stage ids above 9999 never have a shop. Ids where x % 5 == 4 (4, 9, 14…), the stage before
    /// each boss stage, always have one, and so does stage 1. Every other stage gets 20.
    /// </summary>
    public int ShopProb
    {
        get
        {
            if (cord.x > 9999) return 0;

            if (cord.x % 5 == 4) return 100;
            if (cord.x == 1) return 100;
            return 20;
        }
    }
    /// <summary>
    /// Returns nine values. Stages where x % 5 == 0, the boss stages when y is 0, get zeros for the
    /// first five entries.
    /// </summary>
    public List<int> StealRate
    {
        get
        {
            List<int> returnList = new List<int>();
            if (cord.x % 5 == 0)
                returnList = MyStrFunc.GetSplitIntByChar("0#0#0#0#0#5#5#5#5");
            else
                returnList = MyStrFunc.GetSplitIntByChar("1#1#1#1#1#5#5#5#5");
            return returnList;
        }
    }
    public List<int> DropRate
    {
        get
        {
            List<int> returnList = new List<int>();
            if (cord.x % 5 == 0)
                returnList = MyStrFunc.GetSplitIntByChar("20#20#20#20#20#50#50#50#50");
            else
                returnList = MyStrFunc.GetSplitIntByChar("1#1#1#1#1#5#5#5#5");
            return returnList;
        }
    }
    /// <summary>
    /// Random.Range with int arguments excludes the maximum, so randomNum runs from 1 to Count and
    /// each item is equally likely. An empty list gives 1 and indexing [0] throws.
    /// </summary>
    public int GetShopItemId
    {
        get
        {
            int randomNum = Random.Range(1, shopItemList.Count + 1);
            return shopItemList[randomNum - 1];
        }
    }
    public Vector3 StageNamePosition
    {
        get
        {
            // ScenePicId is 1-based, so 1 is subtracted before indexing the table.
            Vector2 position = MapDataAbyss.sceneStageNamePosition[ScenePicId-1];
            return new Vector3(position.x,position.y , 0);
        }            
    }
    public SceneWeatherType MainSceneAttri
    {
        get
        {
            // The last attribute in the list counts as the main one. Callers must make sure the
            // list is not empty, which ScenePicId checks before calling this.
            return sceneAttriList[sceneAttriList.Count - 1].type;
        }

    }
    public int BGMId_NotBoss
    {
        get
        {
            return MapDataAbyss.bgmId[ScenePicId - 1];

        }
    }
    public int BGMId_Boss
    {
        get
        {
            return 17;

        }
    }
    public int ScenePicId
    {
        get
        {
            if (sceneAttriList.Count == 0)
                return 1;

            // The enum value plus one; for example, an attribute whose type value is 3 gives
            // picture 4. A stage with no attributes uses picture 1.
            return (int)MainSceneAttri+1;
        }
    }
    public Color StageNameFontColor
    {
        get
        {
            // Each picture's entry in the color table holds three colors: [0] stage name, [1]
            // countdown, [2] time hint.
            return MapDataColor.abyssSceneTextColor[ScenePicId - 1][0];
        }
    }
    public Color CountDownFontColor
    {
        get
        {
            return MapDataColor.abyssSceneTextColor[ScenePicId - 1][1];
        }
    }
    public Color TimeHintFontColor
    {
        get
        {
            return  MapDataColor.abyssSceneTextColor[ScenePicId - 1][2];

        }
    }
    public string CurrentSceneAttriReadStr
    {
        get
        {
            string returnStr = "";

            for (int i=1;i<=sceneAttriList.Count; i++)
            {
                // Writes the enum name rather than its number and leaves a trailing '|', so this
                // text is not in the format Load reads.
                returnStr += sceneAttriList[i - 1].type + "#" + sceneAttriList[i - 1].value + "|";
            }
            return returnStr; 
        }
    }
    public bool HasSceneAttriType(SceneWeatherType type)
    {
        for (int i = 1; i <= sceneAttriList.Count; i++)
        {
            if (sceneAttriList[i-1].type == type) return true;
        }
        return false;
    }
    /// <summary>
    /// Returns the value of the first matching attribute, or 0 when none matches, so an absent type
    /// looks the same as a stored 0.
    /// </summary>
    public int GetSceneAttriValue(SceneWeatherType type)
    {
        for (int i = 1; i <= sceneAttriList.Count; i++)
        {
            if (sceneAttriList[i - 1].type == type) return sceneAttriList[i - 1].value;
        }
        return 0;
    }
    public MapDataAbyssStage()
    {
        Init();
    }
    public MapDataAbyssStage(Vector2Int newCord)
    {
        Init();
        cord = newCord;
    }
    public MapDataAbyssStage(string dataStr, Vector2Int newCord)
    {
        Init();
        cord = newCord;
        // Kept so that Reset can parse the same text again later.
        backupStr = dataStr;
        versionCode = MapDataLib.versionCode; 
        Load(dataStr);
    }
    void Load(string dataStr)
    {
        // Columns 0–3 are required; column 4 with scene attributes is optional. cord has to be set
        // before this call, because InitStdSceneAttriList builds the default attribute from
        // cord.x. When column 4 exists it replaces that default. Init must have emptied
        // sceneAttriList first, or the default would be added twice.
        List<string> dataStrList = MyStrFunc.GetSplitStrByCSVFormat(dataStr);
        monsterList = MyStrFunc.GetSplitIntByChar(dataStrList[0]);
        lvList = MyStrFunc.GetSplitIntByChar(dataStrList[1]);
        waitSecondsList = MyStrFunc.GetSplitIntByChar(dataStrList[2]);
        InitStdSceneAttriList();
        shopItemList = MyStrFunc.GetSplitIntByChar(dataStrList[3]);
        if (dataStrList.Count > 4)
        {
            sceneAttriList.Clear();
            // Column 4 is a '|'-separated list of "type#value" pairs, for example "1#100|2#100".
            List<Vector2Int> sceneAttriV2IntList = MyStrFunc.GetSplitVector2IntListBy2Char(dataStrList[4], '|', '#');
            for (int i = 1; i <= sceneAttriV2IntList.Count; i++)
            {
                sceneAttriList.Add(new AbyssSceneAttributePair((SceneWeatherType)sceneAttriV2IntList[i - 1].x, sceneAttriV2IntList[i-1].y));
            }
        }         
    }
    /// <summary>
    /// Gives stages 11–20 hot, 21–30 cold, 31–40 stone and 41–50 water, each with value cord.x
    /// (stage 23 gives cold with value 23). Stages up to 10 or above 50 get no attribute.
    /// </summary>
    void InitStdSceneAttriList()
    {
        if (cord.x <= 10) return;

        if (cord.x <= 20)
        {
            sceneAttriList.Add(new AbyssSceneAttributePair(SceneWeatherType.hot,cord.x));
            return;
        }
        else if (cord.x <= 30)
        {
            sceneAttriList.Add(new AbyssSceneAttributePair(SceneWeatherType.cold, cord.x));
            return;
        }
        else if (cord.x <= 40)
        {
            sceneAttriList.Add(new AbyssSceneAttributePair(SceneWeatherType.stone, cord.x));
            return;
        }
        else if (cord.x <= 50)
        {
            sceneAttriList.Add(new AbyssSceneAttributePair(SceneWeatherType.water, cord.x));
            return;
        }
    }
    
    /// <summary>
    /// Reloads from backupStr while keeping the current cord; the overload below changes cord
    /// first, so the default attribute follows the new position.
    /// </summary>
    public void Reset()
    {
        Init();
        Load(backupStr);
    }
    public void Reset(Vector2Int newCord)
    {
        Init();
        cord = newCord;
        Load(backupStr);
    }
    /// <summary>
    /// cord is left unchanged, so the default scene attribute comes from the stage's current
    /// position.
    /// </summary>
    public void LoadOutMap(string shortCode)
    {
        Init();
        Load(shortCode);
    }

    #region Generate
    /// <summary>
    /// Writes only the four required columns, so loading this code rebuilds the scene attributes
    /// from cord.x.
    /// </summary>
    public string ShortCode
    {
        get
        {
            return MonsterStr + "," + LvStr+ "," + WaitSecondsStr
                + "," + ShopListStr;
        }
    }
    public string ShortCodeWithSceneAttri
    {
        get
        {
            return MonsterStr + "," + LvStr + "," + WaitSecondsStr
                + "," + ShopListStr+ "," + SceneAttriListStr;
        }
    }
    /// <summary>
    /// Joins the list with '#', for example [5,7] gives "5#7". An empty list throws on the index
    /// -1. LvStr and WaitSecondsStr work the same way.
    /// </summary>
    string MonsterStr
    {
        get
        {
            string monsterStr = "";
            for (int i = 1; i <= monsterList.Count - 1; i++)
            {
                monsterStr += monsterList[i - 1] + "#";
            }
            monsterStr += monsterList[monsterList.Count - 1];
            return monsterStr;
        }

    }
    string LvStr
    {
        get
        {
            string lvStr = "";
            for (int i = 1; i <= lvList.Count - 1; i++)
            {
                lvStr += lvList[i - 1] + "#";
            }
            lvStr += lvList[lvList.Count - 1];

            return lvStr;
        }
    }
    string WaitSecondsStr
    {
        get
        {
            string str = "";
            for (var i = 1; i <= waitSecondsList.Count - 1; i++)
            {
                str += waitSecondsList[i - 1] + "#";
            }
            str += waitSecondsList[waitSecondsList.Count - 1];
            return str;
        }
    }
    /// <summary>
    /// Writes numeric "type#value" pairs separated by '|' with no trailing separator, matching the
    /// format Load parses from column 4.
    /// </summary>
    string SceneAttriListStr
    {
        get
        {
            string str = "";
            for (var i = 1; i <=sceneAttriList.Count; i++)
            {
                str += sceneAttriList[i-1].ShortCode;
                if(i<sceneAttriList.Count)
                    str +="|";
            }
            return str;
        }
    }

    /// <summary>
    /// A ready-made five-column code: two monsters, their levels, two waits, a long shop list, and
    /// two scene attributes.
    /// </summary>
    public static string StdStrForQuickUse
    {
        get
        {
            string str = "1#1,300#300,25#25,";
            str+="79#80#81";
            str += "#3#4#10#19#20#21#22#23#24#25#26#27#28#29#30#30#30";
            str += "#71#72#73#74#75#76";
            str += "#95#96#97#101#102#103#107#108#109#113#114#115#119#120#121#125#126#127";
            str += "#157#158#191";
            str +=",";

            str += "1#100|2#100";
            return str;
        }
    }
    /// <summary>
    /// Same '#' join, but an empty shop list gives "" instead of throwing.
    /// </summary>
    string ShopListStr
    {
        get
        {
            string str = "";
            int maxId = shopItemList.Count;
            for (var i = 1; i <= maxId; i++)
            {
                str += shopItemList[i - 1];
                if (i < maxId)
                    str += "#";
            }
            return str;
        }
    }
    #endregion

    /// <summary>
    /// Sets cord before generating because the generators rely on the stage id. The shop list is
    /// not changed here. MapDataAbyss.hasRandomInThisRun is set even when GenerateNewMonsterList
    /// returns early outside endless mode.
    /// </summary>
    public void GenerateNewStage(int currentStageId,int currentStageIdVirtual)
    {
        cord= new Vector2Int( currentStageId,  currentStageIdVirtual);
        GenerateNewSceneAttriList(currentStageId, currentStageIdVirtual);
        GenerateNewMonsterList(currentStageId, currentStageIdVirtual);
        MapDataAbyss.hasRandomInThisRun = true;
    }
    /// <summary>
    /// Each attribute's value is the stage id capped at 100. Random.Range(1,5) picks a type from
    /// 1–4 and Random.Range(1,6) from 1–5. Stages up to 30 get one attribute. Stages 31–200 either
    /// get worm alone or two different types from 1–4. Stages 201–5000 get two different types and
    /// stages 5001–9999 get three, both from 1–5. Beyond 9999 the list is left empty.
    /// </summary>
    public void GenerateNewSceneAttriList(int currentStageId,int currentStageIdVirtual)
    {
        sceneAttriList.Clear();
        if (currentStageId <= 30)
        {
            sceneAttriList.Add(new AbyssSceneAttributePair((SceneWeatherType)(Random.Range(1, 5)), Mathf.Min(currentStageId, 100)));
        }
        else if (currentStageId <= 80)
        {
            bool hasWorm = false;
            // A 1-in-5 chance of worm, and only on stages that are not a multiple of 5.
            if (Random.Range(1, 6) == 5 && currentStageId % 5 > 0) hasWorm = true;
            if (hasWorm)
            {
                sceneAttriList.Add(new AbyssSceneAttributePair(SceneWeatherType.worm, Mathf.Min(currentStageId, 100)));
            }else
            {
                int type1 = Random.Range(1, 5);
                int type2 = Random.Range(1, 5);
                // Rerolls until the two types differ; the same rejection loop below guarantees
                // distinct types.
                while (type2 == type1)
                    type2 = Random.Range(1, 5);
                sceneAttriList.Add(new AbyssSceneAttributePair((SceneWeatherType)type1, Mathf.Min(currentStageId, 100)));
                sceneAttriList.Add(new AbyssSceneAttributePair((SceneWeatherType)type2, Mathf.Min(currentStageId, 100)));
            }
        }else if(currentStageId <= 200)
        {
            if (Random.Range(1, 6) == 5)
            {
                sceneAttriList.Add(new AbyssSceneAttributePair(SceneWeatherType.worm, Mathf.Min(currentStageId, 100)));
            }
            else
            {
                int type1 = Random.Range(1, 5);
                int type2 = Random.Range(1, 5);
                while (type2 == type1)
                    type2 = Random.Range(1, 5);
                sceneAttriList.Add(new AbyssSceneAttributePair((SceneWeatherType)type1, Mathf.Min(currentStageId, 100)));
                sceneAttriList.Add(new AbyssSceneAttributePair((SceneWeatherType)type2, Mathf.Min(currentStageId, 100)));
            }
        }
        else if(currentStageId<=5000)
        {
            int type1 = Random.Range(1, 6);
            int type2 = Random.Range(1, 6);
            while (type2 == type1)
                type2 = Random.Range(1, 6);
            sceneAttriList.Add(new AbyssSceneAttributePair((SceneWeatherType)type1, Mathf.Min(currentStageId, 100)));
            sceneAttriList.Add(new AbyssSceneAttributePair((SceneWeatherType)type2, Mathf.Min(currentStageId, 100)));
        }
        else if (currentStageId <= 9999)
        {
            int type1 = Random.Range(1, 6);
            int type2 = Random.Range(1, 6);
            while (type2 == type1)
                type2 = Random.Range(1, 6);
            int type3 = Random.Range(1, 6);
            while (type3 == type1 || type3 == type2)
                type3 = Random.Range(1, 6);
            sceneAttriList.Add(new AbyssSceneAttributePair((SceneWeatherType)type1, Mathf.Min(currentStageId, 100)));
            sceneAttriList.Add(new AbyssSceneAttributePair((SceneWeatherType)type2, Mathf.Min(currentStageId, 100)));
            sceneAttriList.Add(new AbyssSceneAttributePair((SceneWeatherType)type3, Mathf.Min(currentStageId, 100)));
        }        
    }
    public void GenerateNewMonsterList(int currentStageId, int currentStageIdVirtual)
    {
        // Outside endless mode the loaded monsters, levels and waits are left unchanged.
        if (GameStatus.CurrentAbyssPlayMode != AbyssPlayMode.endless) return;
        
        monsterList.Clear();
        lvList.Clear();
        if (currentStageId <= 100)
        {
            // A stage that is a multiple of 5 gets one monster at level 3 × id, for example stage
            // 15 gives level 45.
            if (currentStageId % 5 == 0)
            {
                monsterList.Add(GetHalfMonsterId(currentStageId));
                lvList.Add(currentStageId * 3);
            }
            else
            {
                // Both monsters get the same level. For stage 7, baseLv = floor(1.4)×10 = 10 and
                // lvStep = ceil(1.4) = 2, so the level is 10 + (7 % 5)×2 = 14.
                int baseLv = Mathf.FloorToInt(currentStageId / 5f) * 10;
                int lvStep = Mathf.CeilToInt(currentStageId / 5f);

                monsterList.Add(GetHalfMonsterId(currentStageId));
                lvList.Add(baseLv + currentStageId % 5 * lvStep);

                monsterList.Add(GetHalfMonsterId(currentStageId));
                lvList.Add(baseLv + currentStageId % 5 * lvStep);
            }
        }
        else if(currentStageId<=9999)
        {
            if (currentStageId % 5 == 0)
            {
                monsterList.Add(GetHalfMonsterId(currentStageId));
                // For example, stage 105 gives a single monster at level 305.
                lvList.Add(currentStageId+200);
            }
            else
            {
                // For example, stage 103 has position 3 in its block, so it takes 247 from the
                // table and adds 3, giving level 250.
                int selfLv = currentStageId % 5;
                int[] selfLvAddArr = new int[4] {209,228,247,266 };
                int stageLv = selfLvAddArr[selfLv-1]+ (currentStageId-100);
                monsterList.Add(GetHalfMonsterId(currentStageId));
                lvList.Add(stageLv);
                monsterList.Add(GetHalfMonsterId(currentStageId));
                lvList.Add(stageLv);
            }            
        }else
        {
            monsterList.Add(1);
            lvList.Add(23333);
        }
            waitSecondsList.Clear();
        // A stage that is a multiple of 5 gets one 30-second wait. Other stages get two waits: the
        // first is 25 s on stages 1–2 and 20 s after that, and the second is 20 s.
        if (currentStageId % 5 == 0)
        {
            waitSecondsList.Add(30);
        }
        else
        {
            if (currentStageId <= 2)
            {
                waitSecondsList.Add(25);
            }else
            {
                waitSecondsList.Add(20);
            }
            
            waitSecondsList.Add(20);
        }
    }
    /// <summary>
    /// Random.Range(1,39) gives 1–38. Stages 1 and 2 are fixed to 25 and 26. Because 24 is replaced
    /// by 40, 24 is never returned.
    /// </summary>
    public int GetHalfMonsterId(int stageId)
    {
        int id = Random.Range(1, 39);
        if (stageId == 1) id = 25;
        if (stageId == 2) id = 26;
        if (id == 24) id = 40;
        return id;
    }
    /// <summary>
    /// The target is current + 1 + portLv. In endless mode a target past 50 may not cross into a
    /// later 50-stage block. For example, current 48 with portLv 5 gives 54, whose block (2)
    /// differs from block 1, so the result is 50. Current 60 with portLv 3 gives 64, in the same
    /// block, so 64 is returned. Other modes cap the result at 50.
    /// </summary>
    public static int NewPortStageId(int currentStageId,int portLv)
    {
        int targetId = currentStageId + 1 + portLv;
        if (GameStatus.CurrentAbyssPlayMode == AbyssPlayMode.endless)
        {
            if (targetId > 50)
            {
                int nextStageBlock = Mathf.CeilToInt((currentStageId+1)/ 50f);
                if (Mathf.CeilToInt(targetId / 50f) == nextStageBlock)
                    return targetId;
                else
                    return Mathf.FloorToInt(targetId / 50f) * 50;
            }
            else
                return targetId;
        }
        else
        {
            if (targetId > 50)
                return 50;
            else
            return targetId;
        }
    }

    /// <summary>
    /// Checks y when it is non-zero and x otherwise; every fifth stage is a boss stage.
    /// </summary>
    public static bool IsBossStage(int x, int y)
    {

        if (y == 0)
        {
            if (x % 5 == 0) return true;
            return false;
        }
        else
        {
            if (y % 5 == 0) return true;
            return false;
        }
    }
}
public class AbyssSceneAttributePair
{
    public SceneWeatherType type;
    public int value;
    public AbyssSceneAttributePair(SceneWeatherType newType,int newValue)
    {
        type = newType;
        value = newValue;
    }
    public string ShortCode
    {
        get
        {
            // Writes the enum as its number, the form Load reads back.
            return (int)type + "#" + value;
        }
    }
}
