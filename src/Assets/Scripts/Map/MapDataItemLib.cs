/*
 * Loads the item library from one XML string: level-up curve parameters, the combine table,
 * equipment position names and id ranges, weapon id ranges, throw power groups, arrow fade groups
 * and the item rows. Each item row is parsed by MapDataItem. After all items are built, each one
 * gets its throw power coefficient and arrow fade from the groups. The class also holds the
 * forging math: the experience needed and gained per level, cumulative totals and their inverse,
 * and GetNewItemData, which moves an item up or down levels. Progress removed while going down is
 * turned into energy with random rounding. GetNewItemId maps ids into shared groups and then looks
 * up a combine rule.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Xml;
using System;
using System.Globalization;

public class MapDataItemLib//item类
{
    /// <summary>
    /// weaponIdRangeStr, weaponIdRangeList and arrowFadeCoefList are not cleared here, so a second
    /// LoadFromStr on the same instance appends to them.
    /// </summary>
    public void Init()
    {
        combineTable.Clear();
        item.Clear();
        equipPositionStrList.Clear();
        equipIdRangeStr.Clear();
        equipIdRangeList.Clear();
        basicThrowATKFuncCoefList.Clear();
        canPickList.Clear();
        throwPowerCoefList.Clear();

    }

    //public
    public List<MapDataItem> item = new List<MapDataItem>();
    public int count;

    public float combineProgressUsePct = 0.5f;
    public List<CombineRule> combineTable = new List<CombineRule>();

    public int startExpNeed;//1
    public int expNeedStep;//479
    public int startExpGot;//3
    public int expGotStep;//2

    public List<string> equipPositionStrList = new List<string>();  //{1,35,37.100}  武器匹配   {2,150,151,153.200} 防具匹配    //{1,1000}   //六神器...
    public List<string> equipIdRangeStr = new List<string>();
    /// <summary>
    /// Each entry holds the expanded ids for the equipIdRangeStr entry at the same index.
    /// MapDataItem reads positions 0 to 4 as equipment slots.
    /// </summary>
    public List<List<int>> equipIdRangeList = new List<List<int>>();

    public List<string> weaponIdRangeStr = new List<string>();
    public List<List<int>> weaponIdRangeList = new List<List<int>>();

    public string basicThrowATKFuncCoefStr = "";
    public List<float> basicThrowATKFuncCoefList = new List<float>();

    public string canPickListStr = "";
    public List<int> canPickList = new List<int>();

    public List<MapDataThrowCoef> throwPowerCoefList= new List<MapDataThrowCoef>();
    public List<MapDataArrowFadeCoef> arrowFadeCoefList = new List<MapDataArrowFadeCoef>();

    public const int MaxItemLv = 999;
    public int errorId;

    public static int[] originalCrystalId = { 1, 2, 3, 5, 6, 7 };

    public MapDataItemLib()
    {
        Init();
    }

    public MapDataItemLib(string dataStr)
    {
        LoadFromStr(dataStr);
    }
    public void LoadFromStr(string dataStr)
    {
        Init();

        XmlDocument doc = new XmlDocument();
        XmlDocument docChild = new XmlDocument();
        XmlDocument docChild2 = new XmlDocument();
        // A malformed document throws from here, outside the try. Any failure inside the try sets
        // errorId to 1 and leaves the lists partly loaded.
        doc.LoadXml(dataStr);


        try
        {

            //combine
            docChild.LoadXml(doc.GetElementsByTagName("levelUp")[0].OuterXml);
            startExpNeed = int.Parse(docChild.GetElementsByTagName("startExpNeed")[0].InnerText);
            expNeedStep = int.Parse(docChild.GetElementsByTagName("expNeedStep")[0].InnerText);
            startExpGot = int.Parse(docChild.GetElementsByTagName("startExpGot")[0].InnerText);
            expGotStep = int.Parse(docChild.GetElementsByTagName("expGotStep")[0].InnerText);

            docChild.LoadXml(doc.GetElementsByTagName("combineTable")[0].OuterXml);
            int maxlen = docChild.GetElementsByTagName("e").Count;
            for (int i = 1; i <= maxlen; i++)
            {
                // Each combine entry is four '#'-separated integers: a, b, c and the hint type.
                List<int> tempList = MyStrFunc.GetSplitIntByChar(docChild.GetElementsByTagName("e")[i - 1].InnerText, '#');
                combineTable.Add(new CombineRule(tempList[0], tempList[1], tempList[2], (CombineHintType)tempList[3]));
            }
            //read equip position
            docChild.LoadXml(doc.GetElementsByTagName("equipPositionStr")[0].OuterXml);
            maxlen = docChild.GetElementsByTagName("s").Count;
            for (int i = 1; i <= maxlen; i++)
            {
                                 equipPositionStrList.Add(docChild.GetElementsByTagName("s")[i-1].InnerText);
            }

            docChild.LoadXml(doc.GetElementsByTagName("equipIdRangeStr")[0].OuterXml);
            maxlen = docChild.GetElementsByTagName("e").Count;
            for (int i = 1; i <= maxlen; i++)
            {
                equipIdRangeStr.Add(docChild.GetElementsByTagName("e")[i - 1].InnerText);
                equipIdRangeList.Add(new List<int>());
                equipIdRangeList[i - 1] = MyStrFunc.GetSplitIntListByRangeFormat(equipIdRangeStr[i - 1], '#','~');
            }

            docChild.LoadXml(doc.GetElementsByTagName("weaponIdRangeStr")[0].OuterXml);
            maxlen = docChild.GetElementsByTagName("e").Count;
            for (int i = 1; i <= maxlen; i++)
            {
                weaponIdRangeStr.Add(docChild.GetElementsByTagName("e")[i - 1].InnerText);
                weaponIdRangeList.Add(new List<int>());
                weaponIdRangeList[i - 1] = MyStrFunc.GetSplitIntListByRangeFormat(weaponIdRangeStr[i - 1], '#', '~');
            }

            docChild.LoadXml(doc.GetElementsByTagName("throwPower")[0].OuterXml);
            basicThrowATKFuncCoefStr = docChild.GetElementsByTagName("basicATKFuncCoef")[0].InnerText;
            basicThrowATKFuncCoefList = MyStrFunc.GetSplitFloatByChar(basicThrowATKFuncCoefStr, '#');
            canPickListStr = docChild.GetElementsByTagName("canPickList")[0].InnerText;
            canPickList = MyStrFunc.GetSplitIntListByRangeFormat(canPickListStr,'#', '~');

            // These "e" elements belong to the throwPower section; each one has a coefficient and
            // an id list that shares it.
            maxlen = docChild.GetElementsByTagName("e").Count;
            for (int i = 1; i <= maxlen; i++)
            {
                docChild2.LoadXml(docChild.GetElementsByTagName("e")[i - 1].OuterXml);

                throwPowerCoefList.Add(new MapDataThrowCoef(float.Parse( docChild2.GetElementsByTagName("coef")[0].InnerText, CultureInfo.InvariantCulture) , docChild2.GetElementsByTagName("idList")[0].InnerText));
            }

            docChild.LoadXml(doc.GetElementsByTagName("arrowFade")[0].OuterXml);

            maxlen = docChild.GetElementsByTagName("e").Count;
            for (int i = 1; i <= maxlen; i++)
            {
                // Each arrow fade entry is "fade,idList"; the id list part is expanded with '#'
                // and '~'.
                string[] tempStr=docChild.GetElementsByTagName("e")[i-1].InnerText.Split(',');
                arrowFadeCoefList.Add(new MapDataArrowFadeCoef(int.Parse(tempStr[0]), tempStr[1]));
            }

            //read item table
            docChild.LoadXml(doc.GetElementsByTagName("itemTable")[0].OuterXml);
            count = docChild.GetElementsByTagName("e").Count;
            for (int i = 1; i <= count; i++)
            {
                item.Add(new MapDataItem( docChild.GetElementsByTagName("e")[i-1].InnerText));
            }

            // This must run after all items and both group lists are loaded. Items in no group get
            // 0 for both values.
            for(int i = 1; i <= item.Count; i++)
            {
                item[i - 1].throwPowerCoef = GetThrowPowerCoefById(item[i-1].id);
                item[i - 1].arrowFade = GetArrowFadeCoefById(item[i-1].id);
            }

            OutputItemNameList();

        }
        catch
        {
            errorId = 1;
            TextBullet.printErrorInfoBullet("item data wrong.", 80f);
        }


    }
    /// <summary>
    /// The first group whose list holds the id wins. It returns 0 when no group holds it.
    /// </summary>
    public float GetThrowPowerCoefById(int itemId)
    {
        for (int i = 1; i <= throwPowerCoefList.Count; i++)
        {
            for (int j = 1; j <= throwPowerCoefList[i - 1].idList.Count; j++)
            {
                if (itemId == throwPowerCoefList[i - 1].idList[j - 1])
                {
                    return throwPowerCoefList[i - 1].throwCoef;
                }
            }
        }
        return 0f;
    }
    public int GetThrowAtkValueByIdAndLv(int itemId, int lv)
    {
        float throwPowerCoef = GetThrowPowerCoefById(itemId);
        // The base value comes from the level curve coefficients and is scaled by the item's
        // coefficient, so ids with no throw group give 0.
        return Mathf.RoundToInt(MyMathf.GetFuncValueByCoefAndLv(basicThrowATKFuncCoefList, lv) * throwPowerCoef);
    }
    /// <summary>
    /// The first group holding the id wins. 0 means the item is not an arrow bag, since IsArrowBag
    /// tests for a value above 0.
    /// </summary>
    public int GetArrowFadeCoefById(int itemId)
    {
        for (int i = 1; i <= arrowFadeCoefList.Count; i++)
        {
            for (int j = 1; j <= arrowFadeCoefList[i - 1].idList.Count; j++)
            {
                if (itemId == arrowFadeCoefList[i - 1].idList[j - 1])
                {
                    return arrowFadeCoefList[i - 1].arrowFadeCoef;
                }
            }
        }
        return 0;
    }



    public void OutputItemNameList()
    {
        string output = "";

        for (int i = 1; i <= item.Count; i++)
        {
            output += item[i-1].name+"\n";
        }
    }

    public void Output()   //调试
    {
        string output = "";

        Debug.Log(CombineTableStr2);

        for (int i = 1; i <= count; i++)//map count
        {
            output+=("<e>"+item[i - 1].OutputStr + "</e>\n");
        }
        Debug.Log(output);

        output = "";
        for (int i = 1; i <= equipPositionStrList.Count; i++)
        {
            output+=(equipPositionStrList[i-1] + ":");
            // This assumes equipIdRangeList has at least as many entries as equipPositionStrList.
            for (int j = 1; j <= equipIdRangeList[i-1].Count; j++)
            {
                output += equipIdRangeList[i-1][j-1] + ",";
            }
            output += ";";
        }
        output += '\n';

        output += "basicThrowATKFuncCoefList:";
        for (int i = 1; i <= basicThrowATKFuncCoefList.Count; i++)
        {
            output += basicThrowATKFuncCoefList[i - 1] + ",";
        }
        output += '\n';

        output += "canPickList:";
        for (int i = 1; i <= canPickList.Count; i++)
        {
            output += canPickList[i - 1] + ",";
        }

        Debug.Log(output);

    }

    /// <summary>
    /// Joins the rules as "a#b#c#hint" with ',' between them; CombineTableStr2 wraps each "a#b#c"
    /// in an e tag and leaves out the hint.
    /// </summary>
    private string CombineTableStr
    {
        get
        {
            int maxline = combineTable.Count;
            string tempstr = "";
            for (int i = 1; i <= maxline; i++)
            {
                tempstr += combineTable[i - 1].a + "#" + combineTable[i - 1].b + "#" + combineTable[i - 1].c + "#" + combineTable[i - 1].hintType;
                if (i < maxline)
                {
                    tempstr += ",";
                }
                
            }
            return tempstr;
        }
    }

    private string CombineTableStr2
    {
        get
        {
            int maxline = combineTable.Count;
            string tempstr = "";
            for (int i = 1; i <= maxline; i++)
            {
                tempstr += "<e>"+combineTable[i - 1].a + "#" + combineTable[i - 1].b + "#" + combineTable[i - 1].c+"</e>";

            }
            return tempstr;
        }
    }

    /// <summary>
    /// A positive forgeAtk fills progress and raises the level while progress reaches the level's
    /// need. Each level-up adds the experience for the new level, and the rest is returned as
    /// overflow once maxLv is reached. For example, with need 10 + 5(lv-1) and got 3 + 2(lv-1), lv
    /// 1, progress 4 and forgeAtk 20 give lv 2, progress 14, getExp 5. Zero or negative forgeAtk
    /// takes the other branch.
    /// </summary>
    public ItemNewData GetNewItemData(int lv, int progress, int forgeAtk,int maxLv,int minLv)
    {
        int acGetExp = 0;
        int acGetEnergy = 0;
        if (forgeAtk > 0)//攻击力为正数
        {
            #region 满级后面的攻击力都不处理
            if (lv >= maxLv)
            {
                 return new ItemNewData(lv, progress, acGetExp, acGetEnergy, forgeAtk);
            }
            #endregion
            
            while (forgeAtk > 0 && lv < maxLv)
            {
                if (progress + forgeAtk >= GetExpNeedByLv(lv))//溢出升级
                {
                    forgeAtk -= GetExpNeedByLv(lv) - progress;
                    progress = 0;
                    acGetExp += GetExpGotByLv(lv + 1);
                    lv += 1;
                    if (lv >= maxLv)
                    {
                        return new ItemNewData(lv, progress, acGetExp, acGetEnergy, forgeAtk);
                    }
                }
                else
                {
                    progress += forgeAtk;
                    forgeAtk = 0;
                }
            }
        }
        else
        {
            // From here forgeAtk is the positive amount to remove; anything left when minLv is
            // reached is returned as overflow.
            forgeAtk *= -1;
#region 1基本攻击力的物品不处理
            if (lv <= minLv)
            {
                return new ItemNewData(lv, progress, acGetExp, acGetEnergy, forgeAtk);
            }
#endregion
            while (forgeAtk > 0 && lv >minLv)
            {
                // Crossing down a level costs progress + 1, but only progress is turned into
                // energy. For example, lv 2, progress 3, removal 10 with need(1) = 10 goes to lv
                // 1, progress 9, then lv 1, progress 3, dissolving 3 and then 6.
                if (progress - forgeAtk < 0)//溢出降级
                {
                    // This is reachable only when minLv is below 1. The item drops to level 0 and
                    // all of the remaining amount is dissolved.
                    if (lv <= 1)
                    {
                        lv = 0;
                        progress = 0;
                        acGetEnergy += GetEnergyByDissolveGetPlus(forgeAtk);
                        forgeAtk = 0;
                        break;
                    }
                    acGetEnergy += GetEnergyByDissolveGetPlus(progress);
                    forgeAtk -= (progress+1);
                    progress = GetExpNeedByLv(lv-1)-1;
                    lv -= 1;
                    if (lv <= minLv)
                    {
                        return new ItemNewData(lv, progress, acGetExp, acGetEnergy, forgeAtk);
                    }

                }
                else
                {
                    acGetEnergy += GetEnergyByDissolveGetPlus(forgeAtk);
                    progress -= forgeAtk;
                    forgeAtk = 0;
                }
            }
        }
        return new ItemNewData(lv, progress, acGetExp, acGetEnergy, forgeAtk);
    }
    /// <summary>
    /// The energy is progress × (1 + ratePlus/1000), rounded up with a chance equal to the
    /// fractional part. For example, progress 10 and ratePlus 250 give 12.5, so 13 about half the
    /// time and 12 otherwise.
    /// </summary>
    public int GetEnergyByDissolveGetPlus(int progress)
    {
        int ratePlus= GameSlot.dataBag.GetTotalDissolveGetPlus();
        float tempEnergy = progress * (1 + ratePlus * 0.001f);
        int tempEnergyInt = Mathf.FloorToInt(tempEnergy);
        float rate = UnityEngine.Random.Range(0f, 1f);
        int energyInt;
        if (rate <=tempEnergy - tempEnergyInt)
        {
            energyInt = tempEnergyInt + 1;
        }
        else
        {
            energyInt = tempEnergyInt;
        }
        return energyInt;
    }
    /// <summary>
    /// Maps both ids into shared group ids before the lookup, and cost id 29 is treated as 16.
    /// Rules match with the two ids in either order. With no match, the result keeps the mapped
    /// idLeft as c, with hint none.
    /// </summary>
    public CombineRule GetNewItemId(int idCost,int idLeft)  //物品a是材料
    {
        if (idCost==29)
        {
            idCost=16;
        }
        if (idCost==1||idCost==2||idCost==3||idCost==5||idCost==6||idCost==7||idCost==14||idCost==15)
        {
            if ((idLeft>=79 && idLeft <= 84) ||( idLeft >= 11 && idLeft <= 13))
            {
                idLeft = 10;
            }
            else if (idLeft==37 || idLeft==41 ||idLeft==45||idLeft==152||idLeft==153||(idLeft>=95 && idLeft <= 100))
            {
                idLeft = 21;
            }
            else if (idLeft==38 || idLeft==42 ||idLeft==183||idLeft==154|| (idLeft >= 101 && idLeft <= 106))
            {
                idLeft = 22;
            }
            else if (idLeft==39 || idLeft==43 ||idLeft==184||  (idLeft >= 185 && idLeft <= 190))
            {
                idLeft = 23;
            }
            else if (idLeft==40 || idLeft==44 ||idLeft==46|| (idLeft >= 89 && idLeft <= 94))
            {
                idLeft = 24;
            }
            else if (idLeft >= 107 && idLeft <= 130)
            {
                // Groups of six ids map to 25 to 28; for example, 110 gives ceil(4/6) + 24 = 25.
                idLeft = Mathf.CeilToInt((idLeft - 106) / 6f) + 24;
            }
            else if (idLeft >= 47 && idLeft <= 62)
            {
                // The ids cycle through four groups; for example, 50 gives (3 % 4) + 25 = 28.
                idLeft = (idLeft - 47) % 4 + 25;
            }
        }
        else if (idCost == 16)  //水晶降维
        {
            if ((idLeft >= 79 && idLeft <= 84) || (idLeft >= 11 && idLeft <= 13))
            {
                idLeft = 10;
            }
            else if (idLeft == 37 || idLeft == 41 || idLeft == 45 || idLeft == 152 || idLeft == 153 || (idLeft >= 95 && idLeft <= 100))
            {
                idLeft = 21;
            }
            else if (idLeft == 38 || idLeft == 42 || idLeft == 183 || idLeft == 154 || (idLeft >= 101 && idLeft <= 106))
            {
                idLeft = 22;
            }
            else if (idLeft == 39 || idLeft == 43 || idLeft == 184 || (idLeft >= 185 && idLeft <= 190))
            {
                idLeft = 23;
            }
            else if (idLeft == 40 || idLeft == 44 || idLeft == 46 || (idLeft >= 89 && idLeft <= 94))
            {
                idLeft = 24;
            }
        }
        else if (idCost == 11 || idCost == 12)
        {
            if (idLeft >= 107 && idLeft <= 130)
            {
                idLeft = Mathf.CeilToInt((idLeft - 106) / 6f) + 24;
            }
            else if (idLeft >= 47 && idLeft <= 62)
            {
                idLeft = (idLeft - 47) % 4 + 25;
            }
        }

        for (int i = 1; i <= combineTable.Count; i++)
        {
            if ((idCost == combineTable[i-1].a && idLeft == combineTable[i - 1].b) || (idCost == combineTable[i - 1].b && idLeft == combineTable[i - 1].a))
            {
                return combineTable[i - 1];
            }
        }
        return new CombineRule(idCost, idLeft, idLeft,CombineHintType.none);//合成表里没有的合成，idto=idleft
    }
    public int GetExpNeedByLv(int lv)
    {
        // Level 0 or below needs 1. Otherwise the need grows linearly; with start 10 and step 5,
        // level 3 needs 20.
        if (lv <= 0)
        {
            return 1;
        }
        else
        {
            return startExpNeed + (lv - 1) * expNeedStep;
        }
        
    }
    public int GetExpGotByLv(int lv)
    {
        if (lv <= 0)
        {
            // Level 0 or below gives no experience; above that the amount grows linearly by
            // expGotStep.
            return 0;
        }
        return startExpGot + (lv - 1) * expGotStep;
    }
    public int ExpNeedSum(int lv)
    {
        if (lv <= 0)
        {
            return 1;
        }
        // This is the total need of levels 1 through lv, lv×start + step×lv(lv−1)/2. With start 10
        // and step 5, lv 3 gives 10 + 35×2/2 = 45 = 10 + 15 + 20. The division comes after the
        // multiplication.
        return startExpNeed + (expNeedStep * lv + 2 * startExpNeed) * (lv - 1) / 2;
    }

    //Lv:0~999,progress:0~Infini,   lv0时progress=0
    public int GetLvByProgress(int progress)
    {
        if (progress < 0)
        {
            return 0;
        }
        // Solves the ExpNeedSum quadratic for progress + 1 and rounds up to get the smallest lv
        // whose total reaches it. With start 10 and step 5, progress 0–9 gives 1, progress 44
        // gives 3, and progress 45 gives 4.
        int progress2 = progress + 1;
        int sub = expNeedStep;
        int start = startExpNeed;
        return Mathf.CeilToInt((sub - 2 * start + Mathf.Sqrt(4 * start * start - 4 * sub * start + sub * sub + 8f * sub * progress2)) / (2 * sub));
    }









}
/// <summary>
/// A group of item ids that share one throw power coefficient; the id list is expanded with '#' and
/// '~'.
/// </summary>
public class MapDataThrowCoef
{
    public float throwCoef;
//private
    private void Init()
    {
        idList.Clear();
    }

//public
    public List<int> idList=new List<int>();
    public MapDataThrowCoef()
    {
        Init();
    }
    public MapDataThrowCoef(float newThrowCoef,string dataStr)
    {
        Init();
        throwCoef = newThrowCoef;

        idList = MyStrFunc.GetSplitIntListByRangeFormat(dataStr, '#', '~');
    }
}

/// <summary>
/// A group of item ids that share one arrow fade value, read the same way as the throw power
/// groups.
/// </summary>
public class MapDataArrowFadeCoef
{
    public int arrowFadeCoef;
//private
    private void Init()
    {
        idList.Clear();
    }

    //public
    public List<int> idList = new List<int>();
    public MapDataArrowFadeCoef()
    {
        Init();
    }
    public MapDataArrowFadeCoef(int newFadeCoef, string dataStr)
    {
        Init();
        arrowFadeCoef = newFadeCoef;

        idList = MyStrFunc.GetSplitIntListByRangeFormat(dataStr, '#', '~');
    }
}

public struct ItemNewData
{
    public int level;
    public int progress;
    public int getExp;
    public int getEnergy;
    /// <summary>
    /// The part of the forge amount that was not applied, as a positive number, when a level limit
    /// stopped GetNewItemData.
    /// </summary>
    public int overflow;
    public ItemNewData(int newLevel, int newProgress, int newGetExp, int newGetEnergy, int newOverflow)
    {
        level = newLevel;
        progress = newProgress;
        getExp = newGetExp;
        getEnergy = newGetEnergy;
        overflow = newOverflow;
    }
}
/// <summary>
/// GetNewItemId matches a and b in either order and returns the whole rule. Its fallback stores the
/// mapped idLeft in c.
/// </summary>
public struct CombineRule 
{
    public int a;
    public int b;
    public int c;
    public CombineHintType hintType;
    public CombineRule(int newa, int newb, int newc, CombineHintType newHintType)
    {
        a = newa;
        b = newb;
        c = newc;
        hintType = newHintType;
    }
}
