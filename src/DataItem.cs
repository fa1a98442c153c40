/*
 * Holds one saved item instance: its level, exp, slot and generate timer, while its fixed data
 * comes from a shared definition looked up by id. The item converts to and from a '#'-separated
 * string. Upgrade and Fade move exp across level boundaries using the exp each level needs.
 * Attribute values, generate progress, prices and arrow counts are worked out from the current
 * level and the definition's coefficients.
 */
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class DataItem//物品实例，定义见MapDataItem
{
    public int id;
    public int lv;
    public int exp;
    public int pId;             //背包格1~16，装备部位1~5
    public float generateCD;
    public ItemNewData previewCombineResult;

    /// <summary>
    /// Every instance with id 0 or below shares this one definition, so Name, Desc and the flags of
    /// an empty slot read from it instead of indexing item[-1].
    /// </summary>
    private static MapDataItem blankItem = new MapDataItem();   //id=0的空装备位

    private MapDataItem ItemData
    {
        get
        {
            if (id <= 0)
            {
                return blankItem;
            }
            // Ids are 1-based in the library list, so id 3 reads item[2].
            return MapDataLib.mdItemLib.item[id - 1];
        }
    }

    public DataItem(int newId, int newLv, int newExp, int newPId)
    {
        id = newId;
        lv = newLv;
        exp = newExp;
        pId = newPId;
    }

    public DataItem(int newId, int newLv, int newExp, int newPId, float newGenerateCD) : this(newId, newLv, newExp, newPId)
    {
        generateCD = newGenerateCD;
    }

    public DataItem(DataItem other) : this(other.id, other.lv, other.exp, other.pId, other.generateCD)
    {
        previewCombineResult = other.previewCombineResult;
    }

    //id#lv#exp#pId#generateCD
    public DataItem(string dataStr)
    {
        // With only four fields generateCD stays 0, and fewer than four throws. The float is
        // parsed with the invariant culture, so "1.5" reads the same on every locale. DataStr
        // always writes all five fields, so its output parses back here.
        string[] strs = dataStr.Split('#');
        id = int.Parse(strs[0]);
        lv = int.Parse(strs[1]);
        exp = int.Parse(strs[2]);
        pId = int.Parse(strs[3]);
        if (strs.Length >= 5)
        {
            generateCD = float.Parse(strs[4], CultureInfo.InvariantCulture);
        }
    }

    public string DataStr
    {
        get { return id + "#" + lv + "#" + exp + "#" + pId + "#" + generateCD.ToString(CultureInfo.InvariantCulture); }
    }

    public string Name
    {
        get { return ItemData.name; }
    }
    public string NameWithLv
    {
        get { return SentenceBank.GetStr("lv_n", "$n", lv) + Name; }
    }
    public string Desc
    {
        get { return ItemData.desc; }
    }

    public List<AttributeType> AttriTypeList
    {
        get { return ItemData.attriTypeList; }
    }

    /// <summary>
    /// 该属性在当前等级下每组系数的值；物品没有该属性时返回{0}
    /// </summary>
    public List<int> GetValueByAttribute(AttributeType type)
    {
        // Gives one value per coefficient group at the current level, so two groups give two
        // values. A missing attribute gives [0] rather than an empty list, so callers can always
        // read the last element.
        List<int> values = new List<int>();
        int index = AttriTypeList.IndexOf(type);
        if (index >= 0)
        {
            List<List<float>> coefGroups = ItemData.attriFuncCoefList[index];
            for (int i = 1; i <= coefGroups.Count; i++)
            {
                values.Add(MyMathf.GetFuncValueByCoefAndLv(coefGroups[i - 1], lv));
            }
        }
        if (values.Count == 0)
        {
            values.Add(0);
        }
        return values;
    }

    public int ExpMax
    {
        get { return MapDataLib.mdItemLib.GetExpNeedByLv(lv); }
    }
    public float ExpPct
    {
        get { return exp * 1f / ExpMax; }
    }

    //加经验，满则升级
    public void Upgrade(int addExp)
    {
        exp += addExp;
        // ExpMax is read again for each new level. For example, at lv 2 with ExpMax 100 and exp
        // 30, adding 150 gives 180, then exp 80 at lv 3, and the loop repeats only if 80 reaches
        // lv 3's need.
        while (exp >= ExpMax && lv < MapDataItemLib.MaxItemLv)
        {
            exp -= ExpMax;
            lv++;
        }
        // At the cap the leftover exp is held one short of the bar, so it never shows full.
        if (lv >= MapDataItemLib.MaxItemLv)
        {
            exp = Mathf.Min(exp, ExpMax - 1);
        }
    }

    //减经验，不足则降级，降到0级为止
    public void Fade(int fadeExp)
    {
        exp -= fadeExp;
        // Each missing point borrows a whole previous level. For example, lv 3 with exp 10 fading
        // 30 gives -20, then lv 2 with exp -20 plus ExpMax at lv 2.
        while (exp < 0)
        {
            lv--;
            if (lv < 1)
            {
                lv = 0;
                exp = 0;
                break;
            }
            exp += ExpMax;
        }
    }

    //当前背包等级允许的锻造上限
    public int CurrentMaxLevel
    {
        get { return GameSlot.dataBag.NormalItemMaxLevel; }
    }
    public bool CanForge
    {
        get { return lv < CurrentMaxLevel; }
    }

    //生成类属性的最后一组值为生成间隔（秒）
    public int MaxGenerateCD
    {
        get
        {
            AttributeType[] generateTypes = { AttributeType.generatePotion, AttributeType.copyItem, AttributeType.attack_unit_atk_value, AttributeType.attack_target_unit_atk_value };
            // The types are checked in array order, and the first one the item has decides the
            // result.
            for (int i = 1; i <= generateTypes.Length; i++)
            {
                if (AttriTypeList.Contains(generateTypes[i - 1]))
                {
                    List<int> values = GetValueByAttribute(generateTypes[i - 1]);
                    return values[values.Count - 1];
                }
            }
            return 0;
        }
    }
    public float GeneratePct
    {
        get
        {
            // MaxGenerateCD is zero for items with no generate attribute. That case returns 0
            // before dividing, and the result is capped at 1 once the timer passes the interval.
            if (MaxGenerateCD <= 0)
            {
                return 0;
            }
            return Mathf.Min(1f, generateCD / MaxGenerateCD);
        }
    }

    public float PriceCoef
    {
        get { return ItemData.basicPriceCoef; }
    }
    public int Price
    {
        // For example, lv 4 with coefficient 1.5 gives a price of 60 and a sell price of 30. Price
        // is floored at 0, while SellPrice is not.
        get { return Mathf.Max(0, Mathf.RoundToInt(lv * 10 * PriceCoef)); }
    }
    //负数为付费清理
    public int SellPrice
    {
        get { return Mathf.RoundToInt(lv * 5 * PriceCoef); }
    }

    //箭袋：每射一箭降arrowFade级
    public int ArrowCount
    {
        get
        {
            if (ItemData.arrowFade <= 0 || lv <= 0)
            {
                return 0;
            }
            // This counts shots until UseArrow reaches 0. For example, lv 5 with fade 2 gives 3
            // arrows: 5 to 3, to 1, then to 0 after clamping.
            return Mathf.CeilToInt(lv * 1f / ItemData.arrowFade);
        }
    }
    public void UseArrow()
    {
        lv -= ItemData.arrowFade;
        if (lv <= 0)
        {
            lv = 0;
            exp = 0;
        }
    }

    public int IsLive
    {
        get { return ItemData.isLive; }
    }
    public bool IsFood
    {
        get { return ItemData.IsFood; }
    }
    public bool IsFoodOrPotion
    {
        get { return ItemData.IsFoodOrPotion; }
    }
    public bool IsStoneItem
    {
        get { return ItemData.IsStoneItem; }
    }
    public bool IsThrowItem
    {
        get { return ItemData.IsThrowItem; }
    }
    public bool IsArrowBag
    {
        get { return ItemData.IsArrowBag; }
    }
    public bool IsEquipment
    {
        get { return ItemData.IsEquipment; }
    }
    public int WeaponTypeInt
    {
        get { return ItemData.WeaponTypeInt; }
    }
    public int EquipTypeInt
    {
        get { return ItemData.EquipTypeInt; }
    }
    public int ThrowLevel
    {
        get { return ItemData.ThrowLevel; }
    }
}
