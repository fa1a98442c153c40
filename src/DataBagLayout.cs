/*
 * Holds a saved abyss starting layout (hero, level, money, items) and turns it to and from one
 * string, which the constructor parses back. CurrentLayoutIsCheated flags item levels above max(3,
 * hero level).
 */
using System.Collections.Generic;
using UnityEngine;

public class DataBagLayout//深渊开局布局存档
{
    public int heroId;
    public int lv;
    public int money;
    public int layoutVersion;
    public List<DataItem> item = new List<DataItem>();

    public DataBagLayout()
    {
    }

    //DataStr格式：layoutVersion#heroId#lv#money$物品DataStr,物品DataStr,…
    public DataBagLayout(string dataStr)
    {
        // A missing '$' part or '#' field throws IndexOutOfRangeException, and a non-number throws
        // FormatException.
        string[] parts = dataStr.Split('$');
        string[] basic = parts[0].Split('#');
        layoutVersion = int.Parse(basic[0]);
        heroId = int.Parse(basic[1]);
        lv = int.Parse(basic[2]);
        money = int.Parse(basic[3]);
        List<string> itemStrList = MyStrFunc.GetSplitStrByCSVFormat(parts[1], ',');
        for (int i = 1; i <= itemStrList.Count; i++)
        {
            item.Add(new DataItem(itemStrList[i - 1]));
        }
    }

    public string DataStr
    {
        get
        {
            string str = layoutVersion + "#" + heroId + "#" + lv + "#" + money + "$";
            // Items are comma-joined with none trailing; version 2, hero 5, lv 4, money 100 and no
            // items give 2#5#4#100$.
            for (int i = 1; i <= item.Count; i++)
            {
                str += item[i - 1].DataStr;
                if (i < item.Count)
                {
                    str += ",";
                }
            }
            return str;
        }
    }

    //与DataBag.CurrentLayoutIsCheated相同：物品最高等级超过max(3,人物等级)
    public bool CurrentLayoutIsCheated
    {
        get
        {
            // Starting at 1, an empty bag is never cheated. E.g. hero lv 2 allows level 3, and an
            // item of level 4 flags it.
            int levelGet = 1;
            for (int i = 1; i <= item.Count; i++)
            {
                if (item[i - 1].lv > levelGet)
                {
                    levelGet = item[i - 1].lv;
                }
            }
            if (levelGet > Mathf.Max(3, lv))
            {
                return true;
            }
            return false;
        }
    }
}
