/*
 * Holds one hero's definition for the abyss mode, read from a single comma-separated row. Both
 * constructors run Init first, which sets default values and empties every list. The string
 * constructor then calls LoadData, which reads columns by fixed index and splits the '#'-packed
 * columns into fields and lists using MyStrFunc helpers. UnlockCaseDesc builds the unlock text
 * from a template in MapDataLib.abyss and adds the player's progress read from GameSlot. OutputStr
 * and the *Str properties turn the fields back into text, mainly for logging.
 */
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class MapDataAbyssHero 
{
    public int id;
    public string name;
    public string job;
    public string desc;
    public int startLv;
    public int throwPower;
    public int attackRange;
    /// <summary>
    /// Raw '#'-split pieces of column 6, kept so OutputStr can print them again.
    /// </summary>
    string[] otherFightAttriStr = new string[0];
    public int evadeRate;
    public int suckBloodPct;
    public int reflectDamagePct;
    public int lifes;
    public int isSealPanel;
    public int buffTimeMultipleX100;
    /// <summary>
    /// Filled from sub-field 6 of column 6, whose values are separated by '|' rather than '#'.
    /// </summary>
    public List<float> atkTimeBonusCoefList=new List<float>();
    public HeroSpecialSkill specialSkill;
    public int badFoodAI;
    public float atkDelta ;
    public string unlockCaseStr;
    public AbyssUnlockType unlockCaseType;
    public int unlockCaseValue;

    public string weaponPowerStr;
    public List<float> weaponPowerList = new List<float>();
    public string lessHpAtkBonusCoefStr;
    public List<float> lessHpAtkBonusCoefList = new List<float>();
    public string hpFuncCoefStr;
    public List<float> hpFuncCoefList = new List<float>();
    public string atkFuncCoefStr;
    public List<float> atkFuncCoefList = new List<float>();

    public string generateItemIdStr;
    public List<int> generateItemIdList = new List<int>();
    public string generateItemLvCoefStr;
    public List<float> generateItemLvCoefList = new List<float>();
    public string generateItemCDCoefStr;
    public List<float> generateItemCDCoefList = new List<float>();

    public string initItemStr="";
    /// <summary>
    /// Each entry pairs an item id (x) with the second number of its pair (y), both parsed from
    /// initItemStr.
    /// </summary>
    public List<Vector2Int> initItemList=new List<Vector2Int>();

    public bool canWear;
    public int defaultAIEat;
    public List<int> landWaterHPDropRate1000 = new List<int>();
    public int panelType;
    public string expBarColorStr="";
    /// <summary>
    /// Stays black until LoadData parses column 22.
    /// </summary>
    public Color expBarColor=Color.black;
    public Rect chooseUIRect;
    public Rect fightUIRect;
    string[] otherEconomicAttriStr = new string[0];
    public int startMoney;
    public int shopRate;
    public int dropRate;
    public int stealRate;

    /// <summary>
    /// Init sets default strings such as hpFuncCoefStr, but it never parses them, so the matching
    /// lists stay empty for a hero built without data. The Clear calls matter because LoadData
    /// appends to initItemList instead of replacing it.
    /// </summary>
    private void Init()
    {
        name = "user";
        job="player";
        desc = "???";
        startLv = 10;
        throwPower = 0;
        attackRange = 1;
        evadeRate = 0;
        atkDelta = 2;
        unlockCaseStr= "0#1";
        unlockCaseType=AbyssUnlockType.none;
        unlockCaseValue = 1;
        lessHpAtkBonusCoefStr = "300#-2";
        weaponPowerStr = "1";
        hpFuncCoefStr = "0#50#0#9999"; 
        atkFuncCoefStr = "0#5#0#9999";  
        generateItemIdStr = "";
        generateItemLvCoefStr = "0#0.2#1#9999";
        generateItemCDCoefStr = "0#-2#0#5#0.5#9";    
        initItemStr = "";

        weaponPowerList.Clear();
        lessHpAtkBonusCoefList.Clear();
        hpFuncCoefList.Clear();
        atkFuncCoefList.Clear(); 
        generateItemIdList.Clear();
        generateItemLvCoefList.Clear(); 
        generateItemCDCoefList.Clear(); 
        initItemList.Clear();

        landWaterHPDropRate1000.Clear();
    }
    public MapDataAbyssHero()
    {
        Init();
    }
    public MapDataAbyssHero(string dataStr)
    {
        Init();
        // LoadData has to run after Init so that parsed values overwrite the defaults, and so
        // initItemList starts empty before LoadData appends to it.
        LoadData(dataStr);
    }
    void LoadData(string dataStr)
    {
        // Needs at least 26 columns (indices 0–25); a shorter row makes an index throw. Any
        // numeric column that does not parse makes int.Parse throw FormatException, and the
        // constructor fails.
        List<string> strList = MyStrFunc.GetSplitStrByCSVFormat(dataStr);
        name = strList[0];
        job = strList[1];
        desc = strList[2];
        MyStrFunc.HasOneAndLConfusion(strList, 4, 0);
        startLv = int.Parse(strList[3]);
        throwPower = int.Parse(strList[4]);
        attackRange = int.Parse(strList[5]);
        // Column 6 packs nine '#'-separated values in this order: evade, suck-blood pct, reflect
        // pct, lifes, seal flag, buff-time multiplier ×100, the '|' list of attack-time
        // coefficients, special skill, and bad-food AI. Fewer than nine values throws.
        otherFightAttriStr = strList[6].Split('#');
        evadeRate =int.Parse( otherFightAttriStr[0]);
        suckBloodPct = int.Parse(otherFightAttriStr[1]);
        reflectDamagePct = int.Parse(otherFightAttriStr[2]);
        lifes = int.Parse(otherFightAttriStr[3]);
        isSealPanel = int.Parse(otherFightAttriStr[4]);
        buffTimeMultipleX100 = int.Parse(otherFightAttriStr[5]);
        atkTimeBonusCoefList = MyStrFunc.GetSplitFloatByChar(otherFightAttriStr[6], '|');

        specialSkill =(HeroSpecialSkill)int.Parse( otherFightAttriStr[7]);
        badFoodAI = int.Parse(otherFightAttriStr[8]);

        // InvariantCulture makes a value such as "2.5" parse the same on machines whose locale
        // uses a decimal comma.
        atkDelta = float.Parse(strList[7], CultureInfo.InvariantCulture);

        unlockCaseStr = strList[8];
        // Column 8 is a type/value pair. The default "0#1" gives type 0 and value 1.
        List<int> typeAndValue = MyStrFunc.GetSplitIntByChar(unlockCaseStr);
        unlockCaseType = (AbyssUnlockType)typeAndValue[0];
        unlockCaseValue = typeAndValue[1];

        weaponPowerStr = strList[9];
        weaponPowerList = MyStrFunc.GetSplitFloatByChar(weaponPowerStr);
        lessHpAtkBonusCoefStr = strList[10];
        lessHpAtkBonusCoefList= MyStrFunc.GetSplitFloatByChar(lessHpAtkBonusCoefStr);
        hpFuncCoefStr = strList[11];
        hpFuncCoefList= MyStrFunc.GetSplitFloatByChar(hpFuncCoefStr);
        atkFuncCoefStr = strList[12];
        atkFuncCoefList = MyStrFunc.GetSplitFloatByChar(atkFuncCoefStr);        
        generateItemIdStr = strList[13];
        generateItemIdList = MyStrFunc.GetSplitIntByChar(generateItemIdStr);
        generateItemLvCoefStr = strList[14];
        generateItemLvCoefList = MyStrFunc.GetSplitFloatByChar(generateItemLvCoefStr);
        generateItemCDCoefStr = strList[15];
        generateItemCDCoefList= MyStrFunc.GetSplitFloatByChar(generateItemCDCoefStr);
        initItemStr = strList[16];
        // Column 16 is itself a comma-separated list of id pairs, for example "12#50,7#100" gives
        // (12,50) and (7,100). An empty column adds whatever pairs the splitter returns for "".
        List<string> initItemStrList = MyStrFunc.GetSplitStrByCSVFormat( initItemStr);
        for (int i = 1; i <= initItemStrList.Count; i++)
        {
            // Each pair needs at least two numbers, or the [1] index throws.
            List<int> idAndChance = MyStrFunc.GetSplitIntByChar(initItemStrList[i-1]);
            initItemList.Add(new Vector2Int(idAndChance[0], idAndChance[1]));
        }

        // Only exactly 1 turns wearing on; 0, 2 or any other integer gives false.
        if (int.Parse( strList[17]) == 1)
        {
            canWear = true;
        }else
        {
            canWear = false;
        }

        defaultAIEat = int.Parse(strList[18]);
        startMoney= int.Parse(strList[19]);
        landWaterHPDropRate1000= MyStrFunc.GetSplitIntByChar(strList[20]);
        panelType = int.Parse(strList[21]);
        expBarColorStr = strList[22];
        // The bool result is ignored, so a malformed color string does not throw here.
        ColorUtility.TryParseHtmlString(expBarColorStr, out expBarColor);
        chooseUIRect =MyStrFunc.GetRectByChar( strList[23]);
        fightUIRect = MyStrFunc.GetRectByChar(strList[24]);
        // Column 25 holds three '#'-separated rates: shop, drop and steal. Starting money comes
        // separately from column 19.
        otherEconomicAttriStr = strList[25].Split('#');
        shopRate= int.Parse(otherEconomicAttriStr[0]);
        dropRate= int.Parse(otherEconomicAttriStr[1]);
        stealRate= int.Parse(otherEconomicAttriStr[2]);
    }
   
    /// <summary>
    /// Takes the template for the unlock type and replaces every lowercase 'n' character with the
    /// target value. When isComplete is true it appends the "reached" sentence. Otherwise it
    /// appends "(current/target)" in full-width parentheses, but only for the types checked below;
    /// any other type gets no progress line.
    /// </summary>
    public string UnlockCaseDesc(bool isComplete=false)
    {
        string returnStr = MapDataLib.abyss.GetUnlockDesc((int)unlockCaseType);
        returnStr = returnStr.Replace("n", unlockCaseValue.ToString());
        if (isComplete)
        {
            returnStr = returnStr +"\n"+ SentenceBank.GetStr("abyss_reach_unlock_case");
        }else
        {
            if(unlockCaseType== AbyssUnlockType.gameCompletePct)
            {
                // CompletePctInt10000 is in hundredths of a percent. For example, 4567 × 0.01 =
                // 45.67, which rounds to 46.
                int gameCompletePct_int= Mathf.RoundToInt(GameSlot.CompletePctInt10000*0.01f);
                returnStr =returnStr+ "\n（" + gameCompletePct_int.ToString()+ "/"
                    +unlockCaseValue.ToString()+"）";
            }
            else if (unlockCaseType == AbyssUnlockType.normalEndingGot)
            {
                returnStr = returnStr + "\n（" + GameSlot.NormalEndingGotCount.ToString() + "/"
                    + unlockCaseValue.ToString() + "）";
            }
            else if (unlockCaseType == AbyssUnlockType.eggEndingGot)
            {
                returnStr = returnStr + "\n（" + GameSlot.EggEndingGotCount.ToString() + "/"
                    + unlockCaseValue.ToString() + "）";
            }
            else if (unlockCaseType == AbyssUnlockType.bigEndingGot)
            {
                returnStr = returnStr + "\n（" + GameSlot.BigEndingGotCount.ToString() + "/"
                    + unlockCaseValue.ToString() + "）";
            }
            else if (unlockCaseType == AbyssUnlockType.totalPlayTime)
            {
                // Converts seconds to rounded hours. For example, 5400 s is 1.5 h, which
                // Mathf.RoundToInt gives as 2.
                int totalPlayingHour = Mathf.RoundToInt(GameSlot.totalPlayingTime / (60f * 60f));
                returnStr = returnStr + "\n（" +totalPlayingHour.ToString()+ "/"
                    + unlockCaseValue.ToString() + "）";
            }else if (unlockCaseType == AbyssUnlockType.abyssTime)
            {
                int abyssPlayingHour= Mathf.RoundToInt(GameSlot.totalAbyssPlayingTime / (60f * 60f));
                returnStr = returnStr + "\n（" + abyssPlayingHour.ToString() + "/"
                    + unlockCaseValue.ToString() + "）";
            }else if (unlockCaseType == AbyssUnlockType.abyssRecordStage)
            {
                returnStr = returnStr + "\n（" + GameSlot.AbyssBestStageTotal.ToString() + "/"
                    + unlockCaseValue.ToString() + "）";
            }
            else if (unlockCaseType == AbyssUnlockType.abyssLv1RecordTimeHalf)
            {
                // Shows the best time in whole minutes, rounded up (61 s gives 2), and separates
                // it from the target with ">" instead of "/".
                returnStr = returnStr + "\n（" + Mathf.CeilToInt(GameSlot.AbyssBest1_50_seconds/60f).ToString() + ">"
                   + unlockCaseValue.ToString() + "）";
            }
            else if (unlockCaseType == AbyssUnlockType.abyssLv1RecordTimeFull)
            {
                // The current value here is the fixed text 9999 and is not read from any save
                // data.
                returnStr = returnStr + "\n（9999/"
                   + unlockCaseValue.ToString() + "）";
            }            
            else if (unlockCaseType == AbyssUnlockType.beatTheMonsterTimes)
            {
                // The list is indexed by id - 1, so ids are 1-based; an id of 0 makes the index -1
                // and throws.
                returnStr = returnStr + "\n（"+ GameSlot.abyssHeroBeatCountList[id-1].ToString()+ "/"
                   + unlockCaseValue .ToString()+ "）";
            }else if (unlockCaseType == AbyssUnlockType.hasBoughtByCoin)
            {
                // PlayerPrefs.GetInt returns 0 when the "positive_coin" key is missing.
                returnStr = returnStr + "\n（"+ PlayerPrefs.GetInt("positive_coin").ToString()+ "/"
                   + unlockCaseValue.ToString() + "）";
            }
        }
        return returnStr;
    }
    public string OutputStr
    {
        get
        {
            string outputStr = "";
            // Produces a labelled, one-way summary for logging; LoadData cannot read this format
            // back.
            outputStr += name + "," + job + "," + desc
                + ",lv=" + startLv.ToString()
                +",throwPower=" + throwPower.ToString()
                + ",range=" + attackRange.ToString()
                + ",evade=" + evadeRate.ToString()
                + ",atkDelta=" + atkDelta.ToString()+",unlockCaseType =" + unlockCaseType+"," + unlockCaseValue
                + ",lessHpAtkBonusCoefStr=" + lessHpAtkBonusCoefStr+",canUseWeaponStr=" +weaponPowerStr
                + ",hpFuncCoefStr=" + hpFuncCoefStr + ",atkFuncCoefStr=" + atkFuncCoefStr
                + ",generateItemIdStr=" + generateItemIdStr + ",generateItemLvCoefStr=" + generateItemLvCoefStr
                 + ",generateItemCDCoefStr=" + generateItemCDCoefStr
                + ",initItemStr=" + initItemStr
                + ",=canWear" + canWear.ToString()
                +",=defaultAIEat" + defaultAIEat.ToString()
                +",landWaterHPDropRate1000="+LandWaterHPDropRate1000Str
                +",panelType = "+panelType
                + ",expBarColor="+expBarColor.ToString()
                + ",chooseUIRect="+chooseUIRect.ToString()
                + ",fightUIRect="+fightUIRect.ToString()
                +",otherfightattri = "+string.Join("#", otherFightAttriStr)
                +",otherEconomicAttriStr = "+string.Join("#", otherEconomicAttriStr)
                ;
            return outputStr;
        }
    }
    /// <summary>
    /// Joins the list with '#' and no trailing separator, for example [10,20,30] gives "10#20#30".
    /// An empty list gives "".
    /// </summary>
    public string LandWaterHPDropRate1000Str
    {
        get
        {
            string returnStr = "";
            int max = landWaterHPDropRate1000.Count;
            if (max == 0)
            {
                return returnStr;
            }
            for (int i = 1; i < max; i++)
            {
                returnStr += landWaterHPDropRate1000[i-1]+"#";
            }
            returnStr += landWaterHPDropRate1000[max - 1];
            return returnStr;
        }
    }
    public string chooseUIRectStr
    {
        get
        {
            // Format is "x#y#width#height", using the current culture's float formatting.
            string rectStr = chooseUIRect.x.ToString() + "#" + chooseUIRect.y.ToString()
                 + "#" + chooseUIRect.width.ToString() + "#" + chooseUIRect.height.ToString();
            return rectStr;
        }
    }
    public string fightUIRectStr
    {
        get
        {
            string rectStr = fightUIRect.x.ToString() + "#" + fightUIRect.y.ToString()
                 + "#" + fightUIRect.width.ToString() + "#" + fightUIRect.height.ToString();
            return rectStr;
        }
    }
}
