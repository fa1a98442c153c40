/*
 * Holds one item definition loaded from a CSV-style row, plus derived classification properties.
 * LoadData splits the row and fills the id, texts, attribute types, a three-level float
 * coefficient list, colors, price coefficient, picture ids and the live flag. The consumable and
 * throw checks look at attriTypeList. The equipment and weapon checks look up id ranges in the
 * global MapDataLib.mdItemLib, so that library must be loaded before they are read. LoadData does
 * not set throwPowerCoef or arrowFade; the item library assigns them after building all items. The
 * remaining string properties rebuild text for debugging.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Globalization;

public class MapDataItem//item类
{
    /// <summary>
    /// Only the lists are emptied here; scalar fields keep their previous values until LoadData
    /// overwrites them.
    /// </summary>
    public void Init()
    {
        attriTypeList.Clear();
        attriFuncCoefList.Clear();
        picIdList.Clear();

    }

    //public
    public int id;
    public string name="";
    public string desc="";
    public string attriTypeStr="";
    public string attriFuncCoefStr="";
    public List<AttributeType> attriTypeList = new List<AttributeType>(); 
    public List<List<List<float>>> attriFuncCoefList = new List<List<List<float>>>();
    public string barColorStr="";
    public string numColorStr="";
    public Color barColor=Color.black;
    public Color numColor=Color.black;  //比如policy（白人氏族）为白色

    public float basicPriceCoef;

    //pic:1~3pic,4#5pic包含水晶,picIdList.count>=1
    public List<int> picIdList = new List<int>();  //对应MapDataArea里的pic


    public int containCrystalId;
    public int isLive;
    public float throwPowerCoef;
    public int arrowFade;

    public Texture2D pic;

    /// <summary>
    /// Poison items and every food or potion kind count as instant.
    /// </summary>
    public bool IsInstantItem
    {
        get
        {
            if(IsPoisonItem || IsFoodOrPotion)
            {
                return true;
            }
                return false;
        }
    }

    public bool IsFoodOrPotion
    {
        get
        {
            if (IsFood || IsCurePotion||IsBuffPotion||IsFixPotion)
            {
                return true;
            }
                return false;
        }
    }

    public bool IsFood
    {
        get
        {
            // An arrow bag is never food, even when it carries a food attribute. IsArrowBag
            // depends on arrowFade, which stays 0 until the item library assigns it.
            if (!IsArrowBag)
            {
                // add_hp_generate_exp is also checked by IsBuffPotion, so an item with it counts
                // as both food and buff potion, unless it is an arrow bag.
                if (attriTypeList.Contains(AttributeType.potion_food_recover) || attriTypeList.Contains(AttributeType.add_hp_generate_exp))
                {
                    return true;
                }      
            }

            return false;
        }
    }

    public bool IsCurePotion
    {
        get
        {
            if(attriTypeList.Contains(AttributeType.hot_potion_cure_exp)|| attriTypeList.Contains(AttributeType.cold_potion_cure_exp) || attriTypeList.Contains(AttributeType.erosion_add_protect_exp))
            {
                return true;
            }
                return false;
        }
    }

    public bool IsFixPotion
    {
        get
        {
            if (attriTypeList.Contains(AttributeType.fix_worst_equipment))
            {
                return true;
            }

            return false;
        }
    }

    public bool IsBuffPotion
    {
        get
        {
            if (attriTypeList.Contains(AttributeType.add_atk_buff_exp) || attriTypeList.Contains(AttributeType.add_hp_generate_exp) || attriTypeList.Contains(AttributeType.add_abyss_exp_bonus_buff_exp) || attriTypeList.Contains(AttributeType.add_hpmax_buff_exp))
            {
                return true;
            }

            return false;
        }
    }

    public bool IsPoisonItem
    {
        get
        {
            if (attriTypeList.Contains(AttributeType.hot_poison_lv) || attriTypeList.Contains(AttributeType.cold_poison_lv) || attriTypeList.Contains(AttributeType.erosion_poison_exp))
            {
                return true;
            }

            return false;
        }
    }

    public bool IsStoneItem
    {
        get
        {
            if (attriTypeList.Contains(AttributeType.stone))
            {
                return true;
            }

            return false;
        }
    }

    public bool IsTrap
    {
        get
        {
            if (attriTypeList.Contains(AttributeType.trap))
            {
                return true;
            }

            return false;
        }
    }

    public bool IsThrowItem
    {
        get
        {
            if(IsStoneItem||IsPoisonItem||IsTrap)
            {
                return true;    
            }
                return false;
        }
    }

    /// <summary>
    /// Returns 0 for non-weapons. Otherwise it returns 1, 2 or 3 for the first weaponIdRangeList
    /// group, in order, that contains the id, and 4 if no group does. This needs at least three
    /// groups loaded.
    /// </summary>
    public int WeaponTypeInt
    {
        get
        {
            if (IsWeapon)
            {
                if (MapDataLib.mdItemLib.weaponIdRangeList[0].Contains(id))
                {
                    return 1;
                }
                else if (MapDataLib.mdItemLib.weaponIdRangeList[1].Contains(id))
                {
                    return 2;
                }
                else if(MapDataLib.mdItemLib.weaponIdRangeList[2].Contains(id))
                {
                    return 3;
                }
                else
                {
                    return 4;
                }
            }
            else return 0;
        
        }
    }

    /// <summary>
    /// equipIdRangeList positions 0 to 4 are read as weapon, head, body, leg and foot by this
    /// property and the four that follow.
    /// </summary>
    public bool IsWeapon
    {
        get
        {
            if (MapDataLib.mdItemLib.equipIdRangeList[0].Contains(id))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

    }

    public bool IsOnHead
    {
        get
        {

            if (MapDataLib.mdItemLib.equipIdRangeList[1].Contains(id))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

    }

    public bool IsOnBody
    {
        get
        {
            if (MapDataLib.mdItemLib.equipIdRangeList[2].Contains(id))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

    }

    public bool IsOnLeg
    {
        get
        {
            if (MapDataLib.mdItemLib.equipIdRangeList[3].Contains(id))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

    }

    public bool IsOnFoot
    {
        get
        {
            if (MapDataLib.mdItemLib.equipIdRangeList[4].Contains(id))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

    }

    public bool IsEquipment
    {
        get
        {
            if (IsWeapon || IsOnHead || IsOnBody || IsOnLeg || IsOnFoot)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

    }

    /// <summary>
    /// The checks run in slot order, so an id listed in several ranges gets the first matching
    /// number. It returns 0 when the id is in none.
    /// </summary>
    public int EquipTypeInt
    {
        get
        {
            if (IsWeapon)
            {
                return 1;
            }
            else if(IsOnHead)
            {
                return 2;
            }
            else if (IsOnBody)
            {
                return 3;
            }
            else if (IsOnLeg)
            {
                return 4;
            }
            else if (IsOnFoot)
            {
                return 5;
            }

            else return 0;
        }

    }

    public bool IsArrowBag
    {
        get
        {
            if (arrowFade > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

    }

    /// <summary>
    /// Any id of 9 or below counts, including 0 and negative ids.
    /// </summary>
    public bool IsCrystal
    {
        get
        {
            if (id <= 9)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

    }

    /// <summary>
    /// The first matching test decides the result. A poison item is both instant and throwable and
    /// returns 1, because instant is tested first. A stone that is also a weapon returns 2.
    /// Anything matching none of the tests returns 5.
    /// </summary>
    public int ThrowLevel
    {
        get
        {
            if (IsInstantItem)
            {
                return 1;
            }

            if (IsCrystal || IsWeapon)
            {
                return 2;
            }   
            
            if (IsStoneItem)
            {
                return 3;
            }

            if (IsOnHead || IsOnBody || IsOnLeg || IsOnFoot||IsTrap)
            {
                return 4;
            }

            else return 5;
        }

    }


    public MapDataItem()
    {
        Init();
    }

    public MapDataItem(string dataStr)
    {
        LoadData(dataStr);
    }
    /// <summary>
    /// Row columns: 0 id, 1 name, 2 desc, 3 attribute type ids joined by '|', 4 coefficient text
    /// split by '|', ',' and '#', 5 bar color, 6 number color, 7 price coefficient, 8 picture ids
    /// joined by '#', 9 isLive. There is no try here, so a short row or a bad number throws to the
    /// caller.
    /// </summary>
    public void LoadData(string dataStr)
    {
        Init();
        List<string> splitString = MyStrFunc.GetSplitStrByCSVFormat(dataStr, ',');

        id = int.Parse(splitString[0]);
        name = splitString[1];
        desc = splitString[2];
        attriTypeStr = splitString[3];

        List<int> attriTypeIds = MyStrFunc.GetSplitIntByChar(attriTypeStr, '|');

        for (int i = 1; i <= attriTypeIds.Count; i++)
        {
            // Integer ids are cast straight to AttributeType. An id with no matching enum member
            // is kept as a number without error.
            attriTypeList.Add((AttributeType)attriTypeIds[i - 1]);
        }

        attriFuncCoefStr = splitString[4];
        attriFuncCoefList = MyStrFunc.Get3DSplitFloatListBy3Char(attriFuncCoefStr,'|',',','#') ;

        barColorStr = splitString[5];
        numColorStr = splitString[6];
        ColorUtility.TryParseHtmlString(barColorStr, out barColor);
        ColorUtility.TryParseHtmlString(numColorStr, out numColor);

        // InvariantCulture makes the decimal point parse the same on any device locale.
        basicPriceCoef = float.Parse(splitString[7], CultureInfo.InvariantCulture);

        picIdList = MyStrFunc.GetSplitIntByChar(splitString[8], '#');
        // One picture id means the item holds no crystal. Otherwise the second entry is the
        // contained crystal id; for example, "4#5" gives containCrystalId 5.
        if (picIdList.Count == 1)
        {
            containCrystalId = 0;
        }
        else
        containCrystalId = picIdList[1];

        isLive = int.Parse(splitString[9]);

    }


    /// <summary>
    /// Writes the fields in LoadData's column order and quotes the coefficient text.
    /// containCrystalId is added as an extra column between the picture list and isLive, so this
    /// output has one more column than LoadData reads.
    /// </summary>
    public string OutputStr   //调试
    {
        get
        {
            string output = "";                            //           1--35-0#2#3  
            output += id + "," + name + "," + desc + "," + attriTypeStr+ ",\""+ attriFuncCoefStr + "\"," + barColorStr + "," + numColorStr + "," + basicPriceCoef + "," + picListStr + "," + containCrystalId+","+ isLive;
            return output;
        }
    }

    public string attriTypeListOutputStr   //调试
    {
        get
        {
            string output = "";//      a |  b  |  c  |  d #
            // Enum names are joined with no separator.
            for (int i = 1; i <= attriTypeList.Count; i++)
            {
                output+= attriTypeList[i-1].ToString();
            }
            return output;
        }
    }

    public string attriFuncCoefListOutputStr   //调试
    {
        get
        {
            string output = "";//      a |  b  |  c  |  d #
            for (int i = 1; i <= attriFuncCoefList.Count; i++)//3D List
            {
                // Each innermost list must hold at least four floats, printed after the labels a,
                // b, c and d.
                for (int j = 1; j <= attriFuncCoefList[i - 1].Count; j++)//2D List
                {
                    output += "a" + attriFuncCoefList[i - 1][j - 1][0] + "b" + attriFuncCoefList[i - 1][j - 1][1] + "c" + attriFuncCoefList[i - 1][j - 1][2] + "d" + attriFuncCoefList[i - 1][j - 1][3];
                }

            }
            return output;
        }
    }

    /// <summary>
    /// Joins the picture ids with '#' and no trailing separator; for example, [4, 5] becomes "4#5",
    /// the form LoadData reads from column 8.
    /// </summary>
    public string picListStr
    {
        get
        {
            string picListstr = "";
            int count = picIdList.Count;
            for (int i = 1; i <= count; i++)
            {
                picListstr += picIdList[i - 1];
                if (i < count)
                {
                    picListstr += "#";
                }
            }
            return picListstr;
        }
    }
}
