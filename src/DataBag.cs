/*
 * Holds the player's 16-cell bag of items and, for the abyss mode, the hero, monster, stage and
 * timer state, and runs the abyss fight on that state. Items sit in the list `item` and are
 * addressed two ways: an order id is the 1-based list index, while a position id (pId) is the
 * 1-based board cell from 1 to 16. Helpers translate between the two, and each add or remove
 * through AddItemByOrder or RemoveItemByOrder sets the matching boardHasChanged flag. Init or
 * LoadAbyssHeroSlot sets up a run, LoadSlotData restores one from the XML long code or the
 * '$'-separated short code, and DataStr and ShortCode write those same formats back.
 * UpdateAbyssFight advances the environment, land/water, HP warning and AI timers and then the
 * hero and monster attack cycles. Feedback goes out as queued floating texts, message boxes and
 * GameSlot system orders.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Xml;
using System.Text;
using System.Globalization;
using UnityEngine.Networking;

/// <summary>
/// Some members, such as GetForgeAtkAfterDissolvePlus and ValueOfCombine, read GameSlot.dataBag
/// rather than this instance, so their results match this bag only when it is that shared one.
/// </summary>
public class DataBag
{

	/// <summary>
	/// Bag contents in order-id order: index i holds order id i+1, and each entry's pId names its
	/// board cell. AddNewItem inserts by cell so the list follows pId order, while AddItemBySystem
	/// and the loaders place entries in the order given. AddNewItem, AddItemBySystem and GetWorm
	/// stop at 16 entries, but AddItemByOrder itself does not check the count.
	/// </summary>
	public List<DataItem> item = new List<DataItem>();
	/// <summary>
	/// Per-cell redraw flags indexed by pId-1, so every pId passed through AddItemByOrder or
	/// RemoveItemByOrder must be 1 to 16 or the array index throws. Apart from the reset in Init,
	/// this class only ever sets them to true.
	/// </summary>
	public bool[] boardHasChanged = new bool[16];
	/// <summary>
	/// Bag level, used as bagLevel-1 into the mdBag expNeed and maxEnergy tables, so it must stay
	/// at least 1. The BagExp setter raises it up to MaxLevel, but the loaders assign whatever the
	/// save holds.
	/// </summary>
	public int bagLevel = 1;
	/// <summary>
	/// Experience carried toward the next bag level; the BagExp setter subtracts each level's cost
	/// as it is spent.
	/// </summary>
	int bagExp;

	/// <summary>
	/// Assigning a value runs every level-up it can afford in one go. With made-up table values
	/// expNeed[0]=100 and expNeed[1]=250, setting 380 at level 1 spends 100 (level 2, 280 left),
	/// then 250 (level 3, 30 left) and stops. Each step queues a '+1' floating text and an
	/// updateBagValues system order. At level 30 the loop stops and any surplus stays in bagExp.
	/// </summary>
	public int BagExp
	{
		get { return bagExp; }
		set
		{
			bagExp = value;
            while (bagLevel < MaxLevel && bagExp >= MapDataLib.mdBag.expNeed[bagLevel - 1])
            {
				bagExp -= MapDataLib.mdBag.expNeed[bagLevel - 1];
                bagLevel++;
                SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SentenceBank.GetStr("bagLv", "", "") + "+1", 39, new Color(0.7f, 0.2f, 0.2f), GameStatus.bagLvUpReportPosition, "", 0.5f, false, 0));
                GameSlot.AddSystemOrderFunction(SystemFunctionType.updateBagValues);
                if (bagLevel > MaxLevel) bagLevel = MaxLevel;
			}
		}
	}
	int bagEnergy = 300;
	/// <summary>
	/// Only an upper bound is applied: values above the current level's maxEnergy are cut to it,
	/// while negative values pass through. Init, ClearAll and the loaders write bagEnergy directly
	/// and skip this clamp.
	/// </summary>
	public int BagEnergy
	{
		get { return bagEnergy; }
		set {
            bagEnergy = value;
            if (bagEnergy > MapDataLib.mdBag.maxEnergy[bagLevel-1])
            {
                bagEnergy = MapDataLib.mdBag.maxEnergy[bagLevel - 1];
            }		
		}
	}

	/// <summary>
	/// Data version the current run or save started under. InitAbyssVariable sets it to
	/// MapDataLib.versionCode, the short-code loader reads it from the first version number, and
	/// the long-code loader takes it from GameSlot.slotVersionInRead.
	/// </summary>
	public int startVersion = 1;
	/// <summary>
	/// Second version number of a loaded short code; the long-code loader sets it to
	/// GameSlot.slotVersionInRead. The writers emit EndVersion in this slot, not preVersion.
	/// </summary>
	public int preVersion = 1;


    /// <summary>
    /// Board cell (pId) the player has selected, 0 for none. AIEat and AIChangeCloth compare it
    /// with a consumed item's cell so they can close the info panel.
    /// </summary>
    public int currentChoosedPositionId;
	public int CurrentChoosedOrderId
	{
		get
		{
            // Translates the selected cell into a 1-based order id through GetItemOrderId, giving
            // 0 when the cell is empty or nothing is selected.
            return GetItemOrderId(currentChoosedPositionId);
        }
	}
	public DataItem CurrentItem
	{
		get
		{
			// Requires an item at the selected cell: with none, the order id is 0, and the index
			// -1 makes the List indexer throw.
			return item[CurrentChoosedOrderId - 1];
		}
	}
	public int EndVersion
	{
		// Current data version from MapDataLib, written as the second version number by DataStr
		// and ShortCode.
		get { return MapDataLib.versionCode; }
	}
	public int NormalItemMaxLevel
	{
		get
		{
            // Ten item levels per bag level, so bag level 3 allows level 30;
            // GeneratePreviewCombineInfo passes the same bagLevel * 10 as its cap.
            return (bagLevel * 10);
		}
	}
    public int EvolveMaxLevel
    {
        get
        {
            // Without a virtual stage the cap is ten per stage, with a floor at stage 30 and a
            // ceiling of 999: stage 12 gives 300, stage 45 gives 450, and stage 120 gives 999.
            // With a virtual stage the base becomes 50 plus the virtual id, so virtual 20 gives
            // 700.
            if (currentAbyssStageId_virtual == 0)
            {
                return Mathf.Min(999, Mathf.Max(30, currentAbyssStageId) * 10);
            }
            else
            {
                return Mathf.Min(999, (50 + currentAbyssStageId_virtual) * 10);
            }
        }
    }

    /// <summary>
    /// Seconds accumulated toward the next two-second HP warning check in CheckHPCritical.
    /// </summary>
    float hpCriticalCheckCD;
    /// <summary>
    /// Seconds accumulated toward the next once-a-second AI pass (AIEat and AIChangeCloth) in
    /// UpdateAbyssFight.
    /// </summary>
    float AICD;
    /// <summary>
    /// Seconds accumulated toward the next environment tick in CheckEnvironment. It is saved as a
    /// field of the abyssBasic string, so a reloaded run keeps its place in the cycle.
    /// </summary>
    float environmentCD;
    /// <summary>
    /// Seconds accumulated toward the next once-a-second land/water HP change in
    /// CheckLandWaterChangeHP.
    /// </summary>
    float landWaterChangeHPCD;

    /// <summary>
    /// Length in seconds of one environment tick; it is also the amount the rain pool target drains
    /// on each tick.
    /// </summary>
    private const float environmentDelta = 10.0f;

    #region 深渊模式

    /// <summary>
    /// Kept as a field here, while loading and saving go through GameStatus.CurrentAbyssPlayMode
    /// instead.
    /// </summary>
    public AbyssPlayMode abyssPlayMode;
    /// <summary>
    /// Run time in seconds, saved with the invariant culture. The version-2 long-code loader fills
    /// in 9999 when the field is missing.
    /// </summary>
    public float currentAbyssRoundTime;
    public int currentAbyssStageId;         //一个Stage是一个点，一个区域是5个Stage
    public int currentAbyssStageId_virtual;     //当用虚拟坐标时
    /// <summary>
    /// ShortCode writes this as an extra trailing field, and only the short-code loader reads it
    /// back; InitAbyssVariable clears it.
    /// </summary>
    public bool isInRecordSameStage;
    public int currentExpGot;               //只用于结束统计，不需要存储
    public int currentMonsterId;            //一个区域5个怪，当前怪的id号
    /// <summary>
    /// Abyss money; LoadAbyssHeroSlot seeds it from the hero's StartMoney with a low-level bonus.
    /// </summary>
    public int money;
    public float monsterWaitCD;             //怪物没出现的间隔（可以减少或增加这个时间来增加怪或者避怪）

    /// <summary>
    /// Player's abyss character, created by LoadAbyssHeroSlot or parsed from a save. Many abyss
    /// members dereference it without a null check, so it must exist before the fight, AI or
    /// serialisers run.
    /// </summary>
    public DataAbyssHero hero;
    /// <summary>
    /// Current opponent. Only the version-2 long code restores it here; the version-3 long code and
    /// the short code do not read it. UpdateAbyssFight touches it only once monsterWaitCD is zero
    /// or below.
    /// </summary>
    public DataAbyssHero monster;
    public DataAbyssHero nextMonster;       //作弊用这个记怪物信息

    /// <summary>
    /// Reset to 0 by InitAbyssVariable; neither save format includes it.
    /// </summary>
    public int shopRefreshTimes;
    #endregion

    /// <summary>
    /// Set to 1 when the long-code loader catches an exception; Init resets it to 0.
    /// </summary>
    public int errorId;

    /// <summary>
    /// 深渊历程时，zEditor指定了关卡，或从LeanCloud下载了关卡
    /// </summary>
    public MapDataAbyssStage targetAbyssStage;              
    public int preScenePicId;                               //用于判断前面是否被污染/遗忘/小龙女帕丘能力，设定为0

    /// <summary>
    /// Written as the last two fields of AbyssBasicStr. The version-2 loader rebuilds it as (stage
    /// - 1, 0), and GenerateShortCode writes stageId - 1 as its x.
    /// </summary>
    public Vector2Int preAbyssStageCord; //用户分享时附加的记录信息
    /// <summary>
    /// Filled by SaveShortCodeForShare with a forced-abyss short code.
    /// </summary>
    public string backupStr;             //主要用于昼夜模式截图时记录dataStr
    #region 深渊模式功能

    public int CurrentAddExp
    {
        // Experience for beating the current monster, computed from the hero's and the monster's
        // levels, so both must be set.
        get { return MapDataAbyss.WinGotExp(hero.lv, monster.lv); }
    }

    public MapDataAbyssStage CurrentAbyssStage
    {
        get
        {
            // Clamps the stored id into the real stage range before indexing: 0 or a negative id
            // reads stage 1, and an id past AbyssRealStageCount reads the last stage. Several
            // other members index stageList with currentAbyssStageId - 1 unclamped and need an id
            // inside that range.
            int realAbyssStageId = currentAbyssStageId;
            if (realAbyssStageId < 1) realAbyssStageId = 1;
            if (realAbyssStageId > MapDataLib.abyss.AbyssRealStageCount) realAbyssStageId = MapDataLib.abyss.AbyssRealStageCount;
            return MapDataLib.abyss.stageList[realAbyssStageId-1];
        }
    }

    /// <summary>
    /// 是否深渊BOSS层
    /// </summary>
    public bool CurrentIsAbyssBossStage
    {
        get
        {
            // Outside the abyss play mode this is false whatever the stage ids, so
            // CheckEnvironment's tripled boss effects happen only in abyss mode.
            if (GameStatus.CurrentPlayMode == PlayMode.abyss)
            { 
                return MapDataAbyssStage.IsBossStage(currentAbyssStageId, currentAbyssStageId_virtual); 
            }else
            {
                return false;
            }         
        }
    }

    /// <summary>
    /// 是否开启进货机会
    /// </summary>
    public bool GetShopOpen
    {
        get
        {
            // Each read rolls a fresh random number and logs the total, so a caller gets a new
            // outcome every time it reads this. The chance is stage ShopProb plus hero
            // BasicShopRate plus the bag's add_shop_rate total. With 20, 5 and 10, the roll of 1
            // to 100 opens the shop on 35 rolls in 100; a total of 100 or more opens it on every
            // roll, and 0 or less never does. The stage is indexed without clamping.
            int shopProb = MapDataLib.abyss.stageList[currentAbyssStageId - 1].ShopProb;
            int ran = Random.Range(1, 101);
            int totalShopRate = shopProb + hero.BasicShopRate + TotalAddShopRate;
            Debug.Log("totalShopRate = "+totalShopRate);
            if (ran <= totalShopRate)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }

    public int GetShopItemId
    {
        get
        { 
		    // Mathf.Max keeps a stage id of 0 or below on stage 1, unlike the neighbouring
		    // properties.
		    return MapDataLib.abyss.stageList[Mathf.Max(1, currentAbyssStageId)-1].GetShopItemId; 
        }
    }

    public int BGMId
    {
        get
        {
            // Every fifth stage uses the boss track: stage 10 gives BGMId_Boss and stage 11 gives
            // BGMId_NotBoss. This check reads only currentAbyssStageId and ignores the virtual id
            // that CurrentIsAbyssBossStage passes on.
            if (currentAbyssStageId % 5 == 0)
            {
                return MapDataLib.abyss.stageList[currentAbyssStageId - 1].BGMId_Boss;
            }
            else
            {
                return MapDataLib.abyss.stageList[currentAbyssStageId - 1].BGMId_NotBoss;
            }
        }
    }

    /// <summary>
    /// 背景图Id
    /// </summary>
    public int ScenePicId
    {
        // Goes through CurrentAbyssStage, so the stage id is clamped here.
        get { return CurrentAbyssStage.ScenePicId; }
    }

    /// <summary>
    /// 阅读器上的当前场景记录
    /// </summary>
    public string CurrentSceneAttriReadStr
    {
        // Indexes stageList directly, so the stage id must be in range.
        get { return MapDataLib.abyss.stageList[currentAbyssStageId - 1].CurrentSceneAttriReadStr; }
    }
    public float CurrentEvolveMultiple
    {
        get 
        {
            // Grows by 0.2% per combined real and virtual stage id, so stage 100 with virtual 0
            // gives 1.2. It is passed to EquipEvolveWhileEvade when an attack misses.
            if (GameStatus.CurrentPlayMode == PlayMode.abyss)
            {
                return 1 + (currentAbyssStageId + currentAbyssStageId_virtual) * 0.002f;
            }
            else
            {
                return 1.0f;
            }
        }
    }

    public bool CurrentLayoutIsCheated
    {
        get
        {
            // Flags a layout whose best bag item is above max(3, hero level): hero level 10 with a
            // level-12 item is flagged, but a level-10 item is not. With no hero it reports false,
            // and an empty bag counts as level 1 through ItemLevelMax.
            if (hero == null) return false;
            if (ItemLevelMax > Mathf.Max(3, hero.lv))
            {
                return true;
            }
            return false;
        }
    }
    public int ShopRefreshPrice
    {
        get
        {
            // Refreshing the shop costs nothing as written.
            return 0;
        }
    }

    public int ShopMaxLv
    {
        get
        {
            // Three shop levels per combined stage id, at least 3 and at most 300: stage 40 gives
            // 120, and stage 150 gives 300.
            return Mathf.Min(300, Mathf.Max(1, currentAbyssStageId + currentAbyssStageId_virtual) * 3);//深渊探索最大商店等级为基础等级的3倍
        }
    }

    public int ItemLevelSum
    {
        get
        {
            // Plain sum of item levels; an empty bag gives 0.
            int levelGet = 0;
            for (int i = 1; i <= item.Count; i++)
            {
                levelGet += item[i - 1].lv;
            }
            return levelGet;
        }
    }

    public int ItemLevelMax
    {
        get
        {
            // Starts at 1, so an empty bag, or a bag of level-0 items, reports 1 rather than 0.
            int levelGet = 1;
            for (int i = 1; i <= item.Count; i++)
            {
                if (item[i - 1].lv > levelGet)
                {
                    levelGet = item[i - 1].lv;
                }
            }
            return levelGet;
        }
    }

    public int MaxLevel
    {
        get
        {
            // Fixed bag level cap used by the BagExp setter; the mdBag tables are indexed up to
            // this level minus one.
            return 30;
        }
    }
    public bool IsMonsterAlive
    {
        get
        {
            // Alive means the wait before the monster appears is over and its HP is positive. Any
            // exception, such as one from a null monster, is caught and reported as not alive.
            try
            {
                //排除等待期
                if (monsterWaitCD <= 0)
                {
                    if (monster.hp > 0)
                    {
                        return true;
                    }
                    return false;
                }
                else
                {
                    return false;
                }
            }
            catch
            {
                return false;
            }
        }
    }

    public int FirstArrowBagOrderId
    {
        get
        {
            // First order id whose item has arrows left, 0 when none; the hero's bow attack in
            // UpdateAbyssFight draws from this item.
            for (int i = 1; i <= item.Count; i++)
            {
                if (item[i - 1].ArrowCount > 0)
                {
                    return i;
                }
            }
            return 0;
        }
    }

    /// <summary>
    /// 总遗憾宝石属性
    /// </summary>
    /// <returns></returns>
    public int TotalAddStealRate
    {
        get { 
            // Reads element 0 of GetValueByAttribute for every item, so it relies on that call
            // returning a non-empty list even for items without the attribute. The drop, wait-time
            // and shop-rate totals below follow the same pattern.
            int sum = 0;
            for (int i = 1; i <= item.Count; i++)
            {
                sum +=item[i-1].GetValueByAttribute(AttributeType.add_steal_rate)[0];
            }
            return sum;
        }
    }

    /// <summary>
    /// 总时刻宝石属性
    /// </summary>
    /// <returns></returns>
    public int TotalAddDropRate
    {
        get
        {
            // Summed across the whole bag; FadeDropScroll is the matching reducer for the items
            // that contribute.
            int sum = 0;
            for (int i = 1; i <= item.Count; i++)
            {
                sum += item[i - 1].GetValueByAttribute(AttributeType.add_drop_rate)[0];
            }
            return sum;
        }
    }

    /// <summary>
    /// 总隐蔽宝石属性
    /// </summary>
    /// <returns></returns>
    public int TotalAddWaitTime
    {
        get
        {
            // Added to the first stage's wait seconds in LoadAbyssHeroSlot, before FadeHideScroll
            // halves the contributing items.
            int sum = 0;
            for (int i = 1; i <= item.Count; i++)
            {
                sum += item[i - 1].GetValueByAttribute(AttributeType.add_abyss_wait_time)[0];
            }
            return sum;
        }
    }

    /// <summary>
    /// 总进货加成
    /// </summary>
    public int TotalAddShopRate
    {
        get
        {
            // Added to stage ShopProb and hero BasicShopRate in GetShopOpen; FadeTradeScroll
            // lowers the items that supply it.
            int sum = 0;
            for(int i=1;i<=item.Count;i++)
            {
                sum += item[i - 1].GetValueByAttribute(AttributeType.add_shop_rate)[0];
            }
            return sum;
        }
    }

    public void AddItemByOrder(int orderId, DataItem newItem)
    {
        // Inserts a new DataItem built from newItem, not newItem itself, at the 0-based index
        // orderId - 1, so orderId may range from 1 to Count + 1; later items move up one order.
        // The cell flag uses newItem.pId, which must be 1 to 16.
        item.Insert(orderId - 1, new DataItem(newItem));
        boardHasChanged[newItem.pId - 1] = true;
    }
    public void RemoveItemByOrder(int orderId)
    {
        // The cell is read before RemoveAt because, after removal, that index belongs to the next
        // item.
        int position = item[orderId - 1].pId;
        item.RemoveAt(orderId - 1);
        boardHasChanged[position - 1] = true;
    }

    /// <summary>
    /// 变成打开某个后删除位置号，返回删除前的位置号，删除失败返回0
    /// </summary>
    /// <param name="id"></param>
    /// <param name="lv"></param>
    /// <returns></returns>
    public int RemoveItemBySystem(int id, int lv)
    {
        // HasItem with a negative lv can return 1 for an id that is not in the bag, so the second
        // check, HasItem(id, 1), makes sure the item really exists before anything is removed. The
        // method returns the removed item's cell, or 0 when nothing matched.
        int orderId = HasItem(id, lv);
        if (orderId > 0 && HasItem(id, 1) > 0)
        {
            int position = item[orderId - 1].pId;
            RemoveItemByOrder(orderId);
            return position;
        }
        else
        {
            return 0;
        }
    }

    /// <summary>
    /// 系统增加一个物品
    /// </summary>
    /// <param name="id"></param>
    /// <param name="lv"></param>
    /// <returns></returns>
    public int AddItemBySystem(int id, int lv)
    {
        // A full bag returns 17, one past the last cell, so callers can tell it apart from every
        // real cell and from 0.
        if (item.Count >= 16)
        {
            return 17;
        }
        else
        {
            int position = 0;
            // Takes the lowest empty cell, then appends the item at the end of the list instead of
            // at its pId-sorted place as AddNewItem does.
            for (int i = 1; i <= 16; i++)
            {
                if (GetItemId(i) == 0)
                {
                    position = i;
                    break;
                }
            }
            AddItemByOrder(item.Count+1, new DataItem(id, lv, 0, position));
            return position;
        }
    }

    /// <summary>
    /// 烧光所有的遗憾宝石
    /// </summary>
    public void FadeStealScroll()
    {
        // Walks backwards so RemoveItemByOrder shifts only items already visited. Each matching
        // item loses half its level, rounded down (7 becomes 3, 1 becomes 0), and its exp is set
        // to one below its ExpMax. A result of 0 announces the item as used up and removes it,
        // after its cell has been flagged.
        for (int i = item.Count; i >= 1; i--)
        {
            if (item[i - 1].GetValueByAttribute(AttributeType.add_steal_rate)[0] > 0)
            {
                item[i - 1].lv = Mathf.FloorToInt(item[i - 1].lv * 0.5f);//50%半衰
                item[i - 1].exp = item[i - 1].ExpMax-1;
                boardHasChanged[item[i - 1].pId - 1] = true;
                if (item[i - 1].lv <= 0)
                {
                    SuperTextBullet.superTextBulletList.Add(
                        new SuperTextBullet(SentenceBank.GetStr("abyss_scroll_used_up", "$n", item[i - 1].Name), 32, new Color(0.7f, 0.2f, 0.2f), new Vector3(0, -100, 0)));
                    RemoveItemByOrder(i);
                }
            }
        }
    }

    /// <summary>
    /// 烧光min(dropCount，时刻宝石的本身等级)的时刻宝石
    /// </summary>
    public void FadeDropScroll(int dropCount)
    {
        for (int i = item.Count; i >= 1; i--)
        {
            if (item[i - 1].GetValueByAttribute(AttributeType.add_drop_rate)[0] > 0)
            {
                // Halves the level up to dropCount times, stopping early once it reaches 0: level
                // 20 with dropCount 3 goes 20, 10, 5, 2. A dropCount of 0 leaves the level as it
                // is but still flags the cell.
                for (int j = 1; j <= dropCount; j++)
                {
                    item[i - 1].lv = Mathf.FloorToInt(item[i - 1].lv * 0.5f);//50%半衰
                    item[i - 1].exp = item[i - 1].ExpMax - 1;
                    if (item[i - 1].lv <= 0)
                    {
                        break;
                    }
                }
                boardHasChanged[item[i - 1].pId - 1] = true;
                if (item[i - 1].lv <= 0)
                {
                    SuperTextBullet.superTextBulletList.Add(
                        new SuperTextBullet(SentenceBank.GetStr("abyss_scroll_used_up", "$n", item[i - 1].Name), 32, new Color(0.7f, 0.2f, 0.2f), new Vector3(0, -100, 0)));
                    RemoveItemByOrder(i);
                }
            }
        }
    }

    /// <summary>
    /// 烧光所有的隐蔽宝石
    /// </summary>
    public void FadeHideScroll()
    {
        // Same halving as FadeStealScroll, applied to items that add abyss wait time.
        // LoadAbyssHeroSlot calls it after the opening wait has been computed.
        for (int i = item.Count; i >= 1; i--)
        {
            if (item[i - 1].GetValueByAttribute(AttributeType.add_abyss_wait_time)[0] > 0)
            {
                item[i - 1].lv = Mathf.FloorToInt(item[i - 1].lv * 0.5f);//50%半衰
                item[i - 1].exp = item[i - 1].ExpMax - 1;
                boardHasChanged[item[i - 1].pId - 1] = true;
                if (item[i - 1].lv <= 0)
                {
                    SuperTextBullet.superTextBulletList.Add(
                        new SuperTextBullet(SentenceBank.GetStr("abyss_scroll_used_up", "$n", item[i - 1].Name), 32, new Color(0.7f, 0.2f, 0.2f), new Vector3(0, -100, 0)));
                    RemoveItemByOrder(i);
                }
            }
        }
    }

    /// <summary>
    /// 商路开拓
    /// </summary>
    public void FadeTradeScroll()
    {
        for (int i = item.Count; i >= 1; i--)
        {
            if (item[i - 1].GetValueByAttribute(AttributeType.add_shop_rate)[0] > 0)
            {
                // Trade items lose a flat 10 levels instead of half: level 25 becomes 15, while
                // level 8 becomes -2 and is removed. The cell id is taken before a possible
                // removal, and the backwards walk keeps removal from skipping items.
                item[i - 1].lv -= 10;
                item[i - 1].exp = item[i - 1].ExpMax - 1;
                int pId = item[i - 1].pId;
                boardHasChanged[pId - 1] = true;
                if (item[i - 1].lv <= 0)
                {
                    SuperTextBullet.superTextBulletList.Add(
                        new SuperTextBullet(SentenceBank.GetStr("abyss_scroll_used_up", "$n", item[i - 1].Name), 32, new Color(0.7f, 0.2f, 0.2f), new Vector3(0, -100, 0)));
                    RemoveItemByOrder(i);
                }
            }
        }
    }

    public List<Vector3Int> AddPortDownRateList
    {
        get
        {
            // Each entry packs the item's abyss_port_down values as x (element 0) and y (element
            // 1), with its order id as z, for example (5, 30, 2). Items whose element 0 is not
            // positive are left out.
            List<Vector3Int> orderIsAndRateList = new List<Vector3Int>();
            for (int i = 1; i <= item.Count; i++)
            {
                List<int> thisItemPortDownList = item[i - 1].GetValueByAttribute(AttributeType.abyss_port_down);
                if (thisItemPortDownList[0] > 0)
                {
                    orderIsAndRateList.Add(new Vector3Int(thisItemPortDownList[0], thisItemPortDownList[1], i));
                }
            }
            return orderIsAndRateList;
        }
    }

    public List<Vector3Int> AddPortUpRateList
    {
        get
        {
            // Same packing as AddPortDownRateList: x and y from abyss_port_up, z the order id.
            List<Vector3Int> orderIsAndRateList = new List<Vector3Int>();
            for (int i = 1; i <= item.Count; i++)
            {
                List<int> thisItemPortUpList = item[i - 1].GetValueByAttribute(AttributeType.abyss_port_up);
                if (thisItemPortUpList[0] > 0)
                {
                    orderIsAndRateList.Add(new Vector3Int(thisItemPortUpList[0], thisItemPortUpList[1], i));
                }
            }
            return orderIsAndRateList;
        }
    }
    /// <summary>
    /// 尝试传送，成功返回-1，失败返回1，没有传送宝石返回0
    /// </summary>
    /// <returns></returns>
    public int TryPort()
    {
        // Scans in order and gives each port item one roll until one fires. An item with both
        // attributes is tried only as upward, because that branch is checked first. A roll of 1 to
        // 100 must be strictly below element 1, so a rate of 30 fires on 29 rolls in 100. The
        // fired item is announced and removed. The method returns -1 after an upward port, 1 after
        // a downward one, and 0 when none fired, in which case the stage simply advances by one.
        for(int i=1; i<=item.Count;i++)
        {
            if(item[i-1].AttriTypeList.Contains(AttributeType.abyss_port_up))
            {
                int ranForPort = Random.Range(1,101);
                if (ranForPort < item[i - 1].GetValueByAttribute(AttributeType.abyss_port_up)[1])
                {
                    int changeStageId = item[i - 1].GetValueByAttribute(AttributeType.abyss_port_up)[0];

                    SuperTextBullet.superTextBulletList.Add(
                        new SuperTextBullet(SentenceBank.GetStr("abyss_scroll_used_up", "$n", item[i - 1].Name), 32, new Color(0.7f, 0.2f, 0.2f), new Vector3(0, 100, 0)));
                    RemoveItemByOrder(i);
                    // Moves back from the current stage by element 0 minus one: stage 12 with
                    // value 5 lands on 8. Anything below 1 is held at 1, and the message adds the
                    // stop text.
                    int newId = currentAbyssStageId - changeStageId + 1;
                    string msgStr = SentenceBank.GetStr("abyss_port_up", "$n", changeStageId.ToString())+",";
                    if (newId < 1)
                    {
                        msgStr += SentenceBank.GetStr("abyss_port_stop", "$m", "1") + ",";
                        newId = 1;
                    }
                    msgStr +=SentenceBank.GetStr("abyss_port_scroll_used", "$m", "1");

                    currentAbyssStageId = newId;

                    COMsgbox.newMsgBoxList.Add(new MsgBox(SentenceBank.GetStr("abyss_port_happen","",""),msgStr, SystemFunctionType.none, false));

                    return -1;
                }
            }
            else if(item[i-1].AttriTypeList.Contains(AttributeType.abyss_port_down))
            {
                int ranForTrap = Random.Range(1, 101);
                if (ranForTrap < item[i - 1].GetValueByAttribute(AttributeType.abyss_port_down)[1])
                {
                    int changeValue = item[i - 1].GetValueByAttribute(AttributeType.abyss_port_down)[0];

                    SuperTextBullet.superTextBulletList.Add(
                        new SuperTextBullet(SentenceBank.GetStr("abyss_scroll_used_up", "$n", item[i - 1].Name), 32, new Color(0.7f, 0.2f, 0.2f), new Vector3(0, 100, 0)));
                    RemoveItemByOrder(i);
                    // The target stage comes from MapDataAbyssStage.NewPortStageId. When it falls
                    // short of stage + 1 + changeValue, meaning the jump was cut, the message adds
                    // the stop text naming the stage reached.
                    int newId = MapDataAbyssStage.NewPortStageId(currentAbyssStageId, changeValue);
                    string msgStr = SentenceBank.GetStr("abyss_port_down", "$n", changeValue.ToString()) + ",";
                    if (newId - currentAbyssStageId - 1 < changeValue)
                    {
                        msgStr += SentenceBank.GetStr("abyss_port_stop", "$m", newId.ToString()) + ",";
                    }
                    msgStr += SentenceBank.GetStr("abyss_port_scroll_used", "$m", "1");

                    currentAbyssStageId = newId;

                    COMsgbox.newMsgBoxList.Add(new MsgBox(SentenceBank.GetStr("abyss_port_happen", "", ""), msgStr, SystemFunctionType.none, false));


                    return 1;
                }
            }
        }

        // No port fired, so this is the normal step to the next stage.
        currentAbyssStageId += 1;
        return 0;
    }
    private void InitAbyssVariable()
    {
        // Resets both cheat flags, all four fight timers and the run counters, starts at stage 1
        // with no virtual stage, and stamps startVersion with the current data version. It does
        // not touch hero, monster or the bag items.
        GameSlot.abyssHasCheat = false;
        GameSlot.abyssHasCheat2 = false;

        hpCriticalCheckCD = 0;
        AICD = 0;
        environmentCD = 0;
        landWaterChangeHPCD = 0;

        currentAbyssRoundTime = 0;
        currentAbyssStageId = 1;
        currentAbyssStageId_virtual = 0;
        preAbyssStageCord = Vector2Int.zero;

        currentExpGot = 0;

        currentMonsterId = 1;
        money = 0;
        monsterWaitCD = 0;
        shopRefreshTimes = 0;

        startVersion = MapDataLib.versionCode;
        isInRecordSameStage = false;
    }
    #endregion

    public void Init()
    {
        // Empties the bag directly rather than through RemoveItemByOrder, so it clears the cell
        // flags itself. Energy is set to 300 without the BagEnergy clamp.
        item.Clear();
        for (int i = 1; i <= 16; i++)
        {
            boardHasChanged[i-1] = false;
        }
        bagLevel = 1;
        bagExp = 0;
        bagEnergy = 300;
        currentChoosedPositionId = 0;
        errorId = 0;
        InitAbyssVariable();
    }
    public DataBag()
    {
        // A new bag starts in the same state as one passed through Init, which also resets
        // GameSlot's cheat flags through InitAbyssVariable.
        Init();
    }

    /// <summary>
    /// 读取剧情节点的官方存档（玩家有更高等级的存档时优先使用玩家存档）
    /// </summary>
    public void LoadStoryOfficialSlot(int timeLineId, int knotId)
    {
        item.Clear();
        MapDataOfficialSlot slot;
        // Player copies are stored under a key per timeline and knot; timeline 2, knot 5 gives
        // "user_knot_slot_2_5". The stored copy is used unless the comparer ranks it below the
        // official slot.
        string userSlotKey = "user_knot_slot_" + timeLineId + "_" + knotId;
        if (PlayerPrefs.HasKey(userSlotKey))
        {
            Debug.Log("有玩家高等级存档#id =" + timeLineId + "_" + knotId);
            slot = new MapDataOfficialSlot(PlayerPrefs.GetString(userSlotKey), false);
            MapDataOfficialSlotComparer slotComparer = new MapDataOfficialSlotComparer();
            if (slotComparer.Compare(slot, MapDataLib.storyKnots.officialSlot[timeLineId - 1][knotId - 1]) < 0)
            {
                slot = MapDataLib.storyKnots.officialSlot[timeLineId - 1][knotId - 1];
            }
        }
        else
        {
            slot = MapDataLib.storyKnots.officialSlot[timeLineId - 1][knotId - 1];
        }

        int itemCount = slot.itemId.Count;
        // At most 16 items are taken, placed at cells 1, 2, 3 and onward in slot order; extra
        // entries in the slot are ignored.
        for (int i = 1; i <= Mathf.Min(16, itemCount); i++)
        {
            AddItemByOrder(i, new DataItem(slot.itemId[i - 1], slot.itemLv[i - 1], 0, i));
        }
        bagLevel = slot.bagLv;
        bagExp = slot.bagExp;
        // Energy starts full for the loaded bag level. Rain pool and reading speed are reset too,
        // while the abyss fields keep their values.
        bagEnergy = MapDataLib.mdBag.maxEnergy[bagLevel - 1];
        COWeather.rainPoolLevel = 0;
        COWeather.rainPoolTargetLevel = 0;
        GameSlot.playerReadRushPower = GameSlot.defaultReadSpeed;
    }

    /// <summary>
    /// 深渊模式开局：按所选人物初始化背包
    /// </summary>
    public void LoadAbyssHeroSlot(int restrictLv = 0)
    {
        // Starts from Init, so anything in the bag before is dropped. The hero level is the higher
        // of the hero's start level and the saved level, unless restrictLv is positive, in which
        // case it replaces both.
        Init();
        int heroId = GameSlot.currentChoosedAbyssHeroId;
        int heroLv = Mathf.Max(MapDataLib.abyss.abyssHeroList[heroId - 1].startLv, GameSlot.abyssHeroLvList[heroId - 1]);
        if (restrictLv > 0)
        {
            heroLv = restrictLv;
        }
        hero = new DataAbyssHero(heroId, heroLv, -1);
        money = hero.StartMoney;
        // Below level 15, start money grows by 50% per missing level: with a StartMoney of 100,
        // level 5 gives 100 × (1 + 10 × 0.5) = 600, and level 14 gives 150.
        if (heroLv < 15)
        {
            money = Mathf.RoundToInt(money * (1 + (15 - heroLv) * 0.5f));//低等级时起始金钱加成
        }

        // Each testTempItemList entry is added as id x at level y with no exp, through
        // AddNewItem's first-empty-cell placement.
        for (int i = 1; i <= MapDataAbyss.testTempItemList.Count; i++)
        {
            AddNewItem(MapDataAbyss.testTempItemList[i - 1].x, MapDataAbyss.testTempItemList[i - 1].y, 0);
        }

        // A special weapon id overrides the default weapon, which is id 20 plus the chosen weapon
        // type. The weapon gets the hero's level and an exp one short of GetExpNeedByLv for that
        // level.
        if (COAbyss.specialWeaponId > 0)
        {
            hero.equip[0].id = COAbyss.specialWeaponId;
        }
        else
        {
            hero.equip[0].id = 20 + COAbyss.initWeaponType;
        }
        hero.startWeaponId = hero.equip[0].id;
        hero.equip[0].lv = heroLv;
        hero.equip[0].exp = MapDataLib.mdItemLib.GetExpNeedByLv(heroLv) - 1;
        if (COAbyss.initWeaponType == 3)//弓需要箭袋
        {
            AddNewItem(24, Mathf.Max(3, heroLv), 0);
        }

        // Entries 6 to 9 of the hero's initItemList are optional starting items: x is the item id,
        // where 0 skips the entry, and y is the percent chance out of a roll of 1 to 100. Arrow
        // bags get at least level 3. Each item is appended with its pId equal to its new order id.
        for (int i = 6; i <= 9; i++)
        {
            if (MapDataLib.abyss.abyssHeroList[heroId - 1].initItemList[i - 1].x > 0)
            {
                if (Random.Range(1, 101) <= MapDataLib.abyss.abyssHeroList[heroId - 1].initItemList[i - 1].y)
                {
                    int initItemId = MapDataLib.abyss.abyssHeroList[heroId - 1].initItemList[i - 1].x;
                    if (MapDataLib.mdItemLib.item[initItemId - 1].IsArrowBag)
                    {
                        AddItemByOrder(item.Count + 1, new DataItem(initItemId, Mathf.Max(3, heroLv), 0, item.Count + 1));
                    }
                    else
                    {
                        AddItemByOrder(item.Count + 1, new DataItem(initItemId, heroLv, 0, item.Count + 1));
                    }
                }
            }
        }

        // The opening wait is the first stage's first wait value plus the bag's wait-time bonus.
        // It is taken before FadeHideScroll halves those items at the end.
        monsterWaitCD = MapDataLib.abyss.stageList[0].waitSecondsList[0] + TotalAddWaitTime;
        COWeather.rainPoolLevel = 0;
        COWeather.rainPoolTargetLevel = 0;
        // Hero id 22 starts with both rain pool levels at 804 instead of 0.
        if (heroId == 22)
        {
            COWeather.rainPoolLevel = 804f;
            COWeather.rainPoolTargetLevel = 804f;
        }
        FadeHideScroll();
    }

    /// <summary>
    /// 读取存档，以'<'开头的为长码存档，否则为短码存档
    /// </summary>
    public void LoadSlotData(string dataStr)
    {
        Debug.Log(dataStr);
        item.Clear();
        XmlDocument xmlDoc = new XmlDocument();
        // With no resolver, the XML parser does not fetch external DTDs or entities while reading
        // a save.
        xmlDoc.XmlResolver = null;
        // The first character picks the format, so dataStr must be non-empty; an empty string
        // throws here, outside the try block. The short-code branch has no try at all, so its
        // parse errors reach the caller.
        if (dataStr[0] == '<')
        {
            Debug.Log("解析长码存档中……");
            try
            {
                xmlDoc.LoadXml(dataStr);
                int slotVersion = 1;
                if (xmlDoc.GetElementsByTagName("version").Count > 0)
                {
                    // The slot version is the last '#' part of <version>, so "1200#1532" would
                    // give 1532. Without a <version> tag the save is read as version 1.
                    string[] versionStrs = xmlDoc.GetElementsByTagName("version")[0].InnerText.Split('#');
                    slotVersion = int.Parse(versionStrs[versionStrs.Length - 1]);
                }
                else
                {
                    slotVersion = 1;
                }
                // Both version fields come from GameSlot.slotVersionInRead, not from the parsed
                // tag.
                startVersion = GameSlot.slotVersionInRead;
                preVersion = GameSlot.slotVersionInRead;
                Debug.Log("slotversion = " + slotVersion);

                if (slotVersion == 1)
                {
                    // Version 1 keeps each value in its own tag: the i-th itemId, itemLv,
                    // itemProgress and itemPosition tags form item i, so all four tag lists must
                    // be at least as long as the itemId list.
                    bagLevel = int.Parse(xmlDoc.GetElementsByTagName("bagLevel")[0].InnerText);
                    bagExp = int.Parse(xmlDoc.GetElementsByTagName("bagExp")[0].InnerText);
                    bagEnergy = int.Parse(xmlDoc.GetElementsByTagName("bagEnergy")[0].InnerText);
                    int itemCount = xmlDoc.GetElementsByTagName("itemId").Count;
                    for (int i = 1; i <= itemCount; i++)
                    {
                        AddItemByOrder(i, new DataItem(
                            int.Parse(xmlDoc.GetElementsByTagName("itemId")[i - 1].InnerText),
                            int.Parse(xmlDoc.GetElementsByTagName("itemLv")[i - 1].InnerText),
                            int.Parse(xmlDoc.GetElementsByTagName("itemProgress")[i - 1].InnerText),
                            int.Parse(xmlDoc.GetElementsByTagName("itemPosition")[i - 1].InnerText)));
                    }
                }
                else if (slotVersion == 2)
                {
                    // Version 2 holds '#'-separated bag info, comma-separated items parsed in CSV
                    // style, and an abyssBasic list with no virtual-stage field, so its indexes
                    // differ from AbyssBasicStr's.
                    List<int> bagInfoList = MyStrFunc.GetSplitIntByChar(xmlDoc.GetElementsByTagName("bagInfo")[0].InnerText, '#');
                    bagLevel = bagInfoList[0];
                    bagExp = bagInfoList[1];
                    bagEnergy = bagInfoList[2];
                    Debug.Log("batinfolist=" + MyStrFunc.IntListString(bagInfoList));
                    Debug.Log(xmlDoc.GetElementsByTagName("item")[0].InnerText);

                    List<string> itemStrList = MyStrFunc.GetSplitStrByCSVFormat(xmlDoc.GetElementsByTagName("item")[0].InnerText, ',');
                    for (int i = 1; i <= itemStrList.Count; i++)
                    {
                        AddItemByOrder(i, new DataItem(itemStrList[i - 1]));
                    }
                    Debug.Log("itemStrList=" + MyStrFunc.StringListString(itemStrList));

                    List<float> abyssBasicList = MyStrFunc.GetSplitFloatByChar(xmlDoc.GetElementsByTagName("abyssBasic")[0].InnerText, '#');
                    currentAbyssStageId = Mathf.RoundToInt(abyssBasicList[0]);
                    currentMonsterId = Mathf.RoundToInt(abyssBasicList[1]);
                    // The loaded wait is kept at 0.1 or more, so right after loading the monster
                    // counts as not yet present until the wait runs out.
                    monsterWaitCD = Mathf.Max(0.1f, abyssBasicList[2]);
                    money = Mathf.RoundToInt(abyssBasicList[3]);
                    currentExpGot = Mathf.RoundToInt(abyssBasicList[4]);
                    // Fields 6 to 10 may be absent in saves with fewer fields. A missing round
                    // time becomes 9999, rain pool and environment timer become 0, and a missing
                    // result time copies the round time.
                    if (abyssBasicList.Count >= 6)
                    {
                        currentAbyssRoundTime = abyssBasicList[5];
                    }
                    else
                    {
                        currentAbyssRoundTime = 9999f;
                    }
                    if (abyssBasicList.Count >= 7)
                    {
                        COWeather.rainPoolTargetLevel = abyssBasicList[6];
                        COWeather.rainPoolLevel = abyssBasicList[6];
                    }
                    else
                    {
                        COWeather.rainPoolTargetLevel = 0;
                        COWeather.rainPoolLevel = 0;
                    }
                    if (abyssBasicList.Count >= 8)
                    {
                        environmentCD = abyssBasicList[7];
                    }
                    else
                    {
                        environmentCD = 0;
                    }
                    int abyssCheating = 0;
                    if (abyssBasicList.Count >= 9)
                    {
                        abyssCheating = Mathf.RoundToInt(abyssBasicList[8]);
                    }
                    Debug.Log("abyssBasic=" + MyStrFunc.FloatListString(abyssBasicList));
                    // A positive cheat field sets abyssHasCheat; this version never sets the
                    // second flag.
                    if (abyssCheating > 0)
                    {
                        GameSlot.abyssHasCheat = true;
                    }
                    if (abyssBasicList.Count >= 10)
                    {
                        GameSlot.currentAbyssRoundResultTime = abyssBasicList[9];
                    }
                    else
                    {
                        GameSlot.currentAbyssRoundResultTime = currentAbyssRoundTime;
                        Debug.Log("no new time record 2021-4-25");
                    }
                    Debug.Log("GameSlot.currentAbyssRoundResultTime in slot load= " + GameSlot.currentAbyssRoundResultTime);

                    // Unlike the later formats, this version also restores the monster. The play
                    // mode is forced to normal and the virtual stage to 0.
                    hero = new DataAbyssHero(xmlDoc.GetElementsByTagName("abyssHero")[0].InnerText);
                    monster = new DataAbyssHero(xmlDoc.GetElementsByTagName("abyssMonster")[0].InnerText);
                    GameStatus.CurrentAbyssPlayMode = AbyssPlayMode.normal;
                    preAbyssStageCord = new Vector2Int(currentAbyssStageId - 1, 0);
                    currentAbyssStageId_virtual = 0;
                }
                else
                {
                    // Version 3 and later follow DataStr. The abyssBasic tag holds either
                    // AbyssBasicStr or the literal "null" written outside abyss mode, and in the
                    // null case only the bag and items are restored. Item levels are capped by
                    // WashItemLv.
                    List<int> bagInfoList = MyStrFunc.GetSplitIntByChar(xmlDoc.GetElementsByTagName("bagInfo")[0].InnerText, '#');
                    bagLevel = bagInfoList[0];
                    bagExp = bagInfoList[1];
                    bagEnergy = bagInfoList[2];

                    List<string> itemStrList = MyStrFunc.GetSplitStrByCSVFormat(xmlDoc.GetElementsByTagName("item")[0].InnerText, ',');
                    for (int i = 1; i <= itemStrList.Count; i++)
                    {
                        AddItemByOrder(i, new DataItem(itemStrList[i - 1]));
                    }
                    WashItemLv();

                    string abyssBasicStr = xmlDoc.GetElementsByTagName("abyssBasic")[0].InnerText;
                    if (abyssBasicStr != "null")
                    {
                        List<float> abyssBasicList = MyStrFunc.GetSplitFloatByChar(abyssBasicStr, '#');
                        currentAbyssStageId = Mathf.RoundToInt(abyssBasicList[0]);
                        currentAbyssStageId_virtual = Mathf.RoundToInt(abyssBasicList[1]);
                        currentMonsterId = Mathf.RoundToInt(abyssBasicList[2]);
                        monsterWaitCD = Mathf.Max(0.1f, abyssBasicList[3]);
                        money = Mathf.RoundToInt(abyssBasicList[4]);
                        currentExpGot = Mathf.RoundToInt(abyssBasicList[5]);
                        currentAbyssRoundTime = abyssBasicList[6];
                        COWeather.rainPoolTargetLevel = abyssBasicList[7];
                        COWeather.rainPoolLevel = abyssBasicList[7];
                        environmentCD = abyssBasicList[8];
                        // Any positive cheat value sets both cheat flags, so a saved 1 and a saved
                        // 2 load the same way.
                        if (Mathf.RoundToInt(abyssBasicList[9]) > 0)
                        {
                            GameSlot.abyssHasCheat = true;
                            GameSlot.abyssHasCheat2 = true;
                        }
                        GameSlot.currentAbyssRoundResultTime = abyssBasicList[10];
                        preAbyssStageCord = new Vector2Int(Mathf.RoundToInt(abyssBasicList[11]), Mathf.RoundToInt(abyssBasicList[12]));
                        GameStatus.CurrentAbyssPlayMode = (AbyssPlayMode)int.Parse(xmlDoc.GetElementsByTagName("abyssMode")[0].InnerText);
                        hero = new DataAbyssHero(xmlDoc.GetElementsByTagName("abyssHero")[0].InnerText);
                    }
                }
            }
            catch
            {
                // Any parse failure in the long code lands here. Fields assigned before the
                // failure keep their new values, and items already added stay in the bag.
                errorId = 1;
                TextBullet.printErrorInfoBullet("存档损坏！", 80f);
            }
        }
        else
        {
            Debug.Log("解析短码存档中……");
            // Short-code sections split on '$': 0 versions, 1 bag info, 2 items, 3 abyssBasic, 4
            // play mode, 5 hero, and 6 an optional stage code. Sections 3 to 5 exist only when the
            // code was written in abyss mode or with forceAbyss.
            List<string> codeList = MyStrFunc.GetSplitStringByChar(dataStr, '$');
            string[] versionStrs = codeList[0].Split('#');
            startVersion = int.Parse(versionStrs[0]);
            preVersion = int.Parse(versionStrs[1]);

            List<int> bagInfoList = MyStrFunc.GetSplitIntByChar(codeList[1], '#');
            bagLevel = bagInfoList[0];
            bagExp = bagInfoList[1];
            bagEnergy = bagInfoList[2];

            List<string> itemStrList = MyStrFunc.GetSplitStrByCSVFormat(codeList[2], ',');
            for (int i = 1; i <= itemStrList.Count; i++)
            {
                AddItemByOrder(i, new DataItem(itemStrList[i - 1]));
            }
            WashItemLv();

            if (codeList.Count >= 4)
            {
                List<float> abyssBasicList = MyStrFunc.GetSplitFloatByChar(codeList[3], '#');
                // Stage ids above 10000 are cut to 10000 on load.
                currentAbyssStageId = Mathf.Min(10000, Mathf.RoundToInt(abyssBasicList[0]));
                currentAbyssStageId_virtual = Mathf.RoundToInt(abyssBasicList[1]);
                currentMonsterId = Mathf.RoundToInt(abyssBasicList[2]);
                monsterWaitCD = Mathf.Max(0.1f, abyssBasicList[3]);
                money = Mathf.RoundToInt(abyssBasicList[4]);
                currentExpGot = Mathf.RoundToInt(abyssBasicList[5]);
                currentAbyssRoundTime = abyssBasicList[6];
                COWeather.rainPoolTargetLevel = abyssBasicList[7];
                COWeather.rainPoolLevel = abyssBasicList[7];
                environmentCD = abyssBasicList[8];
                if (Mathf.RoundToInt(abyssBasicList[9]) > 0)
                {
                    GameSlot.abyssHasCheat = true;
                    GameSlot.abyssHasCheat2 = true;
                }
                GameSlot.currentAbyssRoundResultTime = abyssBasicList[10];
                preAbyssStageCord = new Vector2Int(Mathf.RoundToInt(abyssBasicList[11]), Mathf.RoundToInt(abyssBasicList[12]));
                // Field 13 is the share marker that ShortCode appends after AbyssBasicStr; codes
                // without it leave isInRecordSameStage as it was.
                if (abyssBasicList.Count > 13 && Mathf.RoundToInt(abyssBasicList[13]) > 0)
                {
                    isInRecordSameStage = true;
                }
                GameStatus.CurrentAbyssPlayMode = (AbyssPlayMode)int.Parse(codeList[4]);
                hero = new DataAbyssHero(codeList[5]);
                // The stage code is kept for later loading only in endless mode; otherwise, or
                // when the section is absent, stageCodeToLoad is cleared.
                if (codeList.Count > 6)
                {
                    if (GameStatus.CurrentAbyssPlayMode == AbyssPlayMode.endless)
                    {
                        MapDataLib.abyss.stageCodeToLoad = codeList[6];
                    }
                    else
                    {
                        MapDataLib.abyss.stageCodeToLoad = "";
                    }
                }
                else
                {
                    MapDataLib.abyss.stageCodeToLoad = "";
                }
            }
        }
    }

    /// <summary>
    /// 限制读入物品的最高等级
    /// </summary>
    private void WashItemLv()
    {
        // Equipment that is not a weapon, and arrow bags, are capped at level 999; all other items
        // at 9999. A capped item's exp is lowered to at most GetExpNeedByLv of the cap and is
        // never raised.
        for (int i = 1; i <= item.Count; i++)
        {
            int itemId = item[i - 1].id;
            int maxLv = 9999;
            if (MapDataLib.mdItemLib.item[itemId - 1].IsEquipment && !MapDataLib.mdItemLib.item[itemId - 1].IsWeapon)
            {
                maxLv = 999;
            }
            if (MapDataLib.mdItemLib.item[itemId - 1].IsArrowBag)
            {
                maxLv = 999;
            }
            if (item[i - 1].lv > maxLv)
            {
                item[i - 1].lv = maxLv;
                item[i - 1].exp = Mathf.Min(item[i - 1].exp, MapDataLib.mdItemLib.GetExpNeedByLv(maxLv));
            }
        }
    }

    public string DataStr
    {
        get
        {
            // Builds the long code by concatenation: version as startVersion#EndVersion, bag info
            // as level#exp#energy, the items' DataStr joined by commas, and then the abyss block.
            // The loader reads this layout as version 3 or later.
            string outputStr = "<bag>";
            outputStr += ("<version>"+ startVersion + "#" + EndVersion + "</version>");
            outputStr += ("<bagInfo>" + bagLevel + "#" + bagExp + "#" + bagEnergy + "</bagInfo>");

            outputStr += ("<item>");
            for (int i = 1; i <= item.Count; i++)
            {
                outputStr += (item[i - 1].DataStr);
                if (i < item.Count)
                {
                    outputStr += ",";
                }
            }
            outputStr += ("</item>");
            // In abyss mode, hero must be set because its DataStr is written. Outside abyss mode
            // the block is the literal null that the loader checks for.
            if (GameStatus.CurrentPlayMode == PlayMode.abyss)
            {
                outputStr += ("<abyssBasic>" + AbyssBasicStr + "</abyssBasic>");
                outputStr += ("<abyssMode>" + (int)GameStatus.CurrentAbyssPlayMode + "</abyssMode>");

                outputStr += ("<abyssHero>" + hero.DataStr + "</abyssHero>");
                outputStr += ("</bag>");
            }
            else
            {
                outputStr += "<abyssBasic>null</abyssBasic>";
                outputStr += "</bag>";
            }


			return outputStr;
		}
	}

    //abyssBasic：DataStr与ShortCode共用
    private string AbyssBasicStr
    {
        get
        {
            int abyssCheating = 0;//0没有作弊，1作弊，2小作弊
            if (GameSlot.abyssHasCheat)
            {
                abyssCheating = 1;
            }
            else if (GameSlot.abyssHasCheat2)
            {
                abyssCheating = 2;
            }
            // Thirteen '#'-separated fields in the order that the version-3 and short-code loaders
            // read them. Floats use the invariant culture, so the decimal mark is '.' whatever the
            // device locale, keeping it apart from the ',' and '#' separators. A set abyssHasCheat
            // is written as 1 and takes precedence over abyssHasCheat2, written as 2.
            return currentAbyssStageId + "#" + currentAbyssStageId_virtual + "#" + currentMonsterId + "#" + monsterWaitCD.ToString(CultureInfo.InvariantCulture) + "#" + money + "#" + currentExpGot + "#" +
                currentAbyssRoundTime.ToString(CultureInfo.InvariantCulture) + "#" + COWeather.rainPoolTargetLevel.ToString(CultureInfo.InvariantCulture) + "#" + environmentCD.ToString(CultureInfo.InvariantCulture) + "#" + abyssCheating + "#" + GameSlot.currentAbyssRoundResultTime.ToString(CultureInfo.InvariantCulture) + "#" +
                preAbyssStageCord.x + "#" + preAbyssStageCord.y;
        }
    }

    //2021-4-13更新，增加了根据虚拟坐标生成
    public string ShortCode(bool forceAbyss=false)
    {
        string outputStr = "";

        // The short code starts with the versions, bag info and items. Each section is closed by
        // '$' except the item list, which gets its '$' only when an abyss block follows.
        outputStr += (startVersion + "#" + EndVersion + "$");
        outputStr += (bagLevel + "#" + bagExp + "#" + bagEnergy + "$");
        for (int i = 1; i <= item.Count; i++)
        {
            outputStr += (item[i - 1].DataStr);
            if (i<item.Count)
            {
                outputStr += ",";
            }
        }
        // The non-short-circuit | evaluates both sides, which makes no difference for two bools.
        // forceAbyss writes the abyss block even outside abyss mode, so hero must then be set as
        // well.
        if (GameStatus.CurrentPlayMode == PlayMode.abyss | forceAbyss)
        {
            outputStr += "$";
            int isDelicateForShare = 0;
            if (isInRecordSameStage)
            {
                isDelicateForShare = 1;
            }
            // The share marker is appended as a fourteenth abyssBasic field, which the short-code
            // loader reads back as index 13.
            outputStr += (AbyssBasicStr + "#"+ isDelicateForShare + "$");
            outputStr += ((int)GameStatus.CurrentAbyssPlayMode + "$");
            outputStr += (hero.DataStr+"$");
            // The last section is the clamped current stage's ShortCodeWithSceneAttri; the loader
            // keeps it only in endless mode.
            outputStr += (CurrentAbyssStage.ShortCodeWithSceneAttri);
        }

        

        return outputStr;
    }

    public void SaveShortCodeForShare()
    {
        // forceAbyss makes the backup carry the abyss block whatever the current play mode.
        backupStr = ShortCode(true);
        Debug.Log(backupStr);
    }

    //2021-4-1
    public string GenerateShortCode(int heroId, int lv, int stageId,float roundTime, int version, AbyssPlayMode playMode)
    {
        string dataStr = "";
        // Builds a short code from fixed text for a given hero, level, stage and round time, with
        // the version number in both version slots. The sections follow the layout that
        // LoadSlotData reads, and the fixed item, hero and equipment parts are used as they stand.
        dataStr += (version + "#" + version + "$");
        dataStr += ("30#0#99999$");
        //起始给4块板
        dataStr += ("4#300#0#13#0,4#300#0#14#0,4#300#0#15#0,8#13#0#16#0$");
        // Thirteen abyssBasic fields: stageId first, roundTime in both the round-time and
        // result-time slots, and stageId - 1 as the previous stage x, with no share marker.
        dataStr += (stageId + "#0#1#25#777#0#"+roundTime+"#0#5#0#"+roundTime+"#"+(stageId-1) + "#0$");
        dataStr += ((int)playMode + "$");
        dataStr += (heroId + "," + lv + ",9999,-1,0.5,0.5,");
        dataStr += ("22#999#0#1#0|28#999#0#2#0|25#999#0#3#0|26#999#0#4#0|27#999#0#5#0,,");
        dataStr += ("68#0#0#1#0|69#0#0#2#0,70#0#0#3#0,,1,22,5");

        // Only versions from 1532 on get the extra stage section from
        // MapDataAbyssStage.StdStrForQuickUse.
        if (version >= 1532)
        {
            dataStr += "$"+ MapDataAbyssStage.StdStrForQuickUse;
        }
        

        return dataStr;
    }

    public void ClearAll()
    {
        // Resets only the bag items and bag values; unlike Init, it leaves the cell flags, the
        // selection and the abyss state untouched.
        item.Clear();
        bagLevel = 1;
        bagExp = 0;
        bagEnergy = 300;
    }
    public void ClearAllItem()
    {
        // Clears the items without flagging any cell.
        item.Clear();
    }

    public bool BagEnergyIsFull
    {
        get
        {
            // Checks for exact equality with the level's maximum. The BagEnergy setter cuts larger
            // values, but direct writes to bagEnergy are not cut.
            return bagEnergy == MapDataLib.mdBag.maxEnergy[bagLevel - 1];
        }
    }

    /// <summary>
    /// 检查背包中是否有满足条件的物品（id为负数时检查背包状态）
    /// </summary>
    /// <param name="id"></param>
    /// <param name="lv"></param>
    /// <returns>存在返回物品位置编号，否则0</returns>
    public int HasItem(int id, int lv)
    {
        // Positive ids test the bag's items; negative ids test bag values under a shared rule,
        // where an lv of 0 or more means 'at least lv' and a negative lv means 'below -lv'. A
        // match returns a positive number (an order id for items, 1 otherwise), and a failed test
        // returns 0.
        if (id > 0)
        {
            // For items, 'below -lv' is also met by not owning the item at all, and then 1 is
            // returned even though order 1 may hold something else. For example, HasItem(5, -10)
            // returns the order of an id-5 item under level 10, or 1 when there is no id-5 item.
            if (lv < 0 && HasItem(id, 1) == 0)
            {
                return 1;
            }
            for (int i = 1; i <= item.Count; i++)
            {
                // An lv of exactly 0 matches neither branch, so HasItem(id, 0) returns 0 for every
                // positive id.
                if (lv > 0)
                {
                    if (item[i - 1].id == id && item[i - 1].lv >= lv)
                    {
                        return i;
                    }
                }
                else if(lv<0)
                {
                    if (item[i - 1].id == id && item[i - 1].lv < -lv)
                    {
                        return i;
                    }
                }
            }
            return 0;
        }
        else
        {
            // -1 tests bag level: HasItem(-1, 5) is met from bag level 5 upward, and HasItem(-1,
            // -5) below it.
            if (id == -1)
            {
                if (lv >= 0)
                {
                    if (bagLevel >= lv)
                    {
                        return 1;
                    }
                    return 0;

                }
                else
                {
                    if (bagLevel < -lv)
                    {
                        return 1;
                    }
                    return 0;
                }

            }
            // -2 tests bagExp, the experience toward the next bag level.
            if (id == -2)
            {
                if (lv >= 0)
                {
                    if (bagExp >= lv)
                    {
                        return 1;
                    }
                    return 0;

                }
                else
                {
                    if (bagExp < -lv)
                    {
                        return 1;
                    }
                    return 0;
                }


            }
            // -3 tests bag energy.
            if (id == -3)
            {
                if (lv >= 0)
                {
                    if (bagEnergy >= lv)
                    {
                        return 1;
                    }
                    return 0;
                }
                else
                {
                    if (bagEnergy < -lv)
                    {
                        return 1;
                    }
                    return 0;
                }
            }
            // -4 tests empty cells: HasItem(-4, -3) is met when fewer than 3 cells are empty.
            if (id == -4)
            {
                if (lv >= 0)
                {
                    if (GetBlankCount >= lv)
                    {
                        return 1;
                    }
                    return 0;

                }
                else
                {
                    if (GetBlankCount < -lv)
                    {
                        return 1;
                    }
                    return 0;
                }
            }

            // -6 tests GameSlot.UnlockCalcKnotCount.
            if (id == -6)
            {
                if (lv >= 0)
                {
                    if (GameSlot.UnlockCalcKnotCount >= lv)
                    {
                        return 1;
                    }
                    return 0;
                }
                else
                {
                    if (GameSlot.UnlockCalcKnotCount < -lv)
                    {
                        return 1;
                    }
                    return 0;
                }
            }


            // Any other non-positive id, including 0 and -5, is never met.
            return 0;
        }
    }
    public int HasItemGroup(List<int> idList, List<int> lvList)
    {
        // AND of pairwise HasItem checks. When the lists differ in length, the extra entries in
        // the longer one are ignored, and an empty group counts as met.
        int getLenth = Mathf.Min(idList.Count, lvList.Count);
        if (getLenth == 0)
        {
            return 1;
        }

        for (int i = 1; i <= getLenth; i++)
        {
            if (HasItem(idList[i - 1], lvList[i - 1]) == 0)
            {
                return 0;
            }
        }
        return 1; ;
    }

    public int HasItemGroup(List<Vector2Int> andList)
    {
        // Same AND test, with each condition packed as (id, lv).
        int getLenth = andList.Count;
        if (getLenth == 0)
        {
            return 1;
        }

        for (int i = 1; i <= getLenth; i++)
        {
            if (HasItem(andList[i - 1].x, andList[i - 1].y) == 0)
            {
                return 0;
            }
        }
        return 1; ;
    }

    public int HasItemGroupByOr(List<List<int>> idOrList, List<List<int>> lvOrList)
    {
        // OR over AND groups: met when any group passes HasItemGroup. No groups at all counts as
        // met, and so does a group that is itself empty.
        int getLenth = Mathf.Min(idOrList.Count, lvOrList.Count);
        if (getLenth == 0)
        {
            return 1;
        }

        for (int i = 1; i <= getLenth; i++)
        {
            if (HasItemGroup(idOrList[i - 1], lvOrList[i - 1]) > 0)
            {
                return 1;
            }
        }
        return 0;
    }

    public int HasItemGroupByOr(List<List<Vector2Int>> orList)
    {
        // Same OR test over groups of (id, lv) conditions.
        int getLenth = orList.Count;
        if (getLenth == 0)
        {
            return 1;
        }

        for (int i = 1; i <= getLenth; i++)
        {
            if (HasItemGroup(orList[i - 1]) > 0)
            {
                return 1;
            }
        }
        return 0;
    }

    public bool HasProbToHasItemGroupByOr(List<List<int>> idOrList, List<List<int>> lvOrList)
    {
        // OR over HasProbToHasItemGroup; an empty list counts as possible.
        int getLenth = Mathf.Min(idOrList.Count, lvOrList.Count);
        if (getLenth == 0)
        {
            return true;
        }

        for (int i = 1; i <= getLenth; i++)
        {
            if (HasProbToHasItemGroup(idOrList[i - 1], lvOrList[i - 1]))
            {
                return true;
            }
        }
        return false;
    }

    public bool HasProbToHasItemGroup(List<int> idList, List<int> lvList)
    {
        // Asks whether the group could still be met. Conditions with a non-positive lv are
        // skipped, and the rest are checked at level 1 only. For example, needing id 7 at level 20
        // passes with id 7 at level 2, but fails with no id 7 at all.
        int getLenth = Mathf.Min(idList.Count, lvList.Count);
        if (getLenth == 0)
        {
            return true;
        }

        for (int i = 1; i <= getLenth; i++)
        {
            if (lvList[i - 1] > 0)
            {
                if (HasItem(idList[i - 1], 1) == 0)
                {
                    return false;
                }
            }
        }
        return true; ;
    }

    public int GetItemId(int position)
    {
        // Item id at a board cell, 0 when the cell is empty; AddItemBySystem uses this to find
        // free cells.
        for (int i = 1; i <= item.Count; i++)
        {
            if(position == item[i-1].pId)
            {
                return item[i - 1].id;
            }
        }
        return 0;
    }
    public int GetItemOrderId(int position)
    {
        // Maps a board cell to its 1-based order id, or 0 when the cell is empty.
        for (int i = 1; i <= item.Count; i++)
        {
            if (position == item[i - 1].pId)
            {
                return i;
            }
        }
        return 0;
    }

    public int GetInsertOrderId(int position)
    {
        // For an empty cell, returns the order id that keeps the list sorted by pId: with items in
        // cells 2, 5 and 9, cell 6 gets order 3 and cell 12 gets order 4. An occupied cell returns
        // 0. The result is right only while the list is already in pId order.
        if (GetItemOrderId(position) == 0)
        {
            for (int i = 1; i <= item.Count; i++)
            {
                if (position < item[i - 1].pId)
                {
                    return i;
                }
            }
            return item.Count+1;
        }
        return 0;
    }

    /// <summary>
    /// 找背包中给定类型宝石的最大等级（自适应版）
    /// </summary>
    /// <param name="theItemId"></param>
    /// <returns></returns>
    public int GetItemMaxLv(int theItemId)
    {
        // Highest level of the given item id in the bag, 0 when the id is absent.
        int maxLv = 0;
        for (int i = 1; i <= item.Count; i++)
        {
            if (item[i - 1].id == theItemId)
            {
                if (item[i - 1].lv > maxLv)
                {
                    maxLv = item[i - 1].lv;//记录最大等级
                }
            }
        }
        return maxLv;
    }

    /// <summary>
    /// 找到背包中最适合某位置装备物品的IdOrder
    /// </summary>
    /// <param name="equipPosition"></param>
    /// <param name="heroId"></param>
    /// <returns></returns>
    public int GetBestEquipOrderId(int equipPosition, int heroId)
    {
        // The current equipment sets the score to beat. A weapon scores level × weapon-type power
        // / 100, so level 50 with power 120 scores 60; other slots score their plain level, and an
        // empty slot scores 0.
        int bestEquipOrderId = 0;
        int maxLevelScore = 0;
        int weaponType = 0;

        if (hero.ExistEquip(equipPosition))
        {
            if (equipPosition == 1)//武器
            {
                weaponType = hero.equip[equipPosition-1].WeaponTypeInt;
                float power = hero.WeaponPowerList[weaponType-1];
                maxLevelScore = Mathf.RoundToInt(hero.equip[equipPosition - 1].lv * (power )* 0.01f);
            }
            else
            {
                maxLevelScore = hero.equip[equipPosition - 1].lv;
            }
        }

        for(int i=1;i<=item.Count;i++)
        {
            // Candidates must match the slot's equipment type, and weapons whose type power is 1
            // or less are skipped. A candidate must beat the score strictly, so a tie keeps the
            // current gear, and 0 means nothing better was found.
            if (item[i - 1].EquipTypeInt == equipPosition)//是一个装备
            {
                int thisEquipLv = item[i - 1].lv;
                if (equipPosition == 1)//是武器
                {
                    int weaponTypeThis = item[i - 1].WeaponTypeInt;
                    float power = hero.WeaponPowerList[weaponTypeThis-1];
                    if (power <= 1)//拳头不参与比较
                    {
                        continue;
                    }
                    else
                    {
                        thisEquipLv = Mathf.RoundToInt(thisEquipLv * power * 0.01f);
                    }
                }
                if(thisEquipLv>maxLevelScore)
                {
                    bestEquipOrderId = i;
                    maxLevelScore = thisEquipLv;
                }
            }
        }

        return bestEquipOrderId;
    }

    #region 矿物
    public void GeneratePreviewCombineInfo(int startOrderId)
    {
        int valueStart;

        // Every bag item, the start item included, gets a preview of what merging the start item's
        // value into it would give, capped at bagLevel * 10.
        valueStart = ValueOfCombine(startOrderId);
        for (int i = 1; i <= item.Count; i++)
        {
            item[i - 1].previewCombineResult = MapDataLib.mdItemLib.GetNewItemData(item[i - 1].lv, item[i - 1].exp, valueStart, bagLevel * 10, 1);
        }
    }

    public int GetProgressLeft(int orderId)
    {
        // Experience still needed to finish the item's current level: GetExpNeedByLv minus the
        // item's exp.
        int exp = item[orderId - 1].exp;
        int lv = item[orderId - 1].lv;
        int nextLvExpNeed = MapDataLib.mdItemLib.GetExpNeedByLv(lv);
        return nextLvExpNeed - exp; 
    }

    public int GetTotalForgeAtkPlus()
    {
        // Sums element 0 of forgeAtk over the items that list the attribute. Items without it are
        // skipped by the Contains check, unlike in the Total properties above.
        int sum = 0;
        for (int i = 1; i <= item.Count; i++)
        {
            if (item[i - 1].AttriTypeList.Contains(AttributeType.forgeAtk))
            {
                sum += item[i - 1].GetValueByAttribute(AttributeType.forgeAtk)[0];
            }
        }
        return sum;
    }

    public int GetTotalAutoForge(int autoOrder)
    {
        int sum = 0;
        // autoOrder 1 and 2 pick autoAtk and autoAtk2; any other value sums the 'other' attribute.
        AttributeType attri = AttributeType.other;
        if (autoOrder == 1)
        {
            attri = AttributeType.autoAtk;
        }
        else if (autoOrder == 2)
        {
            attri = AttributeType.autoAtk2;
        }
        for (int i = 1; i <= item.Count; i++)
        {
            if (item[i - 1].AttriTypeList.Contains(attri))
            {
                sum += item[i - 1].GetValueByAttribute(attri)[0];
            }
        }
        return sum;
    }

    public int GetTotalEnergyRecoverPlus()
    {
        // Sum of the bag's energyPct values; items without the attribute are skipped.
        int sum = 0;
        for (int i = 1; i <= item.Count; i++)
        {
            if (item[i - 1].AttriTypeList.Contains(AttributeType.energyPct))
            {
                sum += item[i - 1].GetValueByAttribute(AttributeType.energyPct)[0];
            }
        }
        return sum;
    }

    public int GetTotalDissolveGetPlus()
    {
        // The dissolve bonus is in tenths of a percent: ValueOfCombine and
        // GetForgeAtkAfterDissolvePlus both scale by 1 + sum / 1000.
        int sum = 0;
        for (int i = 1; i <= item.Count; i++)
        {
            if (item[i - 1].AttriTypeList.Contains(AttributeType.dissolvePct))
            {
                sum += item[i - 1].GetValueByAttribute(AttributeType.dissolvePct)[0];
            }
        }
        return sum;
    }

    //forgeAtk是负数
    public int GetForgeAtkAfterDissolvePlus(int forgeAtk, int orderId)
    {
        if (forgeAtk > 0)//意外的正数
        {
            return forgeAtk;
        }
        else
        {
            // Reads the item and the dissolve total from GameSlot.dataBag, not from this instance,
            // so orderId must be valid there.
            int thisOrderItemLv = GameSlot.dataBag.item[orderId-1].lv;
            int thisOrderItemExp = GameSlot.dataBag.item[orderId - 1].exp;
            int sumDissolvePlus = GameSlot.dataBag.GetTotalDissolveGetPlus();

            //老算法
            float value = -forgeAtk * (1 + sumDissolvePlus * 0.001f);//向下取整
            // Probabilistic rounding keeps the expected value: forgeAtk -10 with a dissolve total
            // of 150 gives 11.5, which becomes 11 or 12, each about half the time.
            int floor = Mathf.FloorToInt(value);
            float ran = Random.Range(0.0f, 1.0f);
            int finalValue;
            if (ran <= value - floor)
            {
                finalValue = floor + 1;
            }
            else
            {
                finalValue = floor;
            }

            // Caps the result at 5 plus all exp invested in the item: a level-1 item with 3 exp
            // caps at 8, so a rolled 12 comes back as -8. The sign is restored on return.
            int maxValueController;
            if (thisOrderItemLv == 1)
            {
                maxValueController = (5 + thisOrderItemExp);
            }
            else
            {
                maxValueController = (5 + MapDataLib.mdItemLib.ExpNeedSum(thisOrderItemLv-1) + thisOrderItemExp); 
            }
            return -Mathf.Min(maxValueController, finalValue);
        }
    }

    public int GetTotalExpBonus()
    {
        // Sum of the bag's ExpPct values; items without the attribute are skipped.
        int sum = 0;
        for (int i = 1; i <= item.Count; i++)
        {
            if (item[i - 1].AttriTypeList.Contains(AttributeType.ExpPct))
            {
                sum += item[i - 1].GetValueByAttribute(AttributeType.ExpPct)[0];
            }
        }
        return sum;
    }

    public List<int> GetTotalPotionGenerateLv()
    {
        // One entry per item that carries generatePotion, holding that item's element 0 in bag
        // order; the list is empty when no item does.
        List<int> lvList = new List<int>();
        for (int i = 1; i <= item.Count; i++)
        {
            if (item[i - 1].AttriTypeList.Contains(AttributeType.generatePotion))
            {
                lvList.Add(item[i - 1].GetValueByAttribute(AttributeType.generatePotion)[0]);
            }
        }
        return lvList;
    }

    //按顺序找空位
    public int GetFirstEmptyPosition()
    {
        // Lowest cell from 1 to 16 with no item, or 0 when the bag is full.
        for (int i = 1; i <= 16; i++)
        {
            if (GetItemOrderId(i) == 0)
            {
                return i;
            }
        }
        return 0;
    }

    //不参与战斗的矿物
    public int FirstUnattackPid
    {
        get
        {
            // Returns the cell of the first item without attack_unit_atk_value. When every item
            // has it, the first item's cell is used instead, and that access throws on an empty
            // bag.
            for (int i = 1; i <= item.Count; i++)
            {
                if (!item[i - 1].AttriTypeList.Contains(AttributeType.attack_unit_atk_value))
                {
                    return item[i-1].pId;
                }
            }
            return item[0].pId;
        }
    }

    public int GetTargetAttackPid(int targetId)
    {
        // Cell of the first item with the given id, 0 when absent.
        for (int i = 1; i <= item.Count; i++)
        {
            if (item[i - 1].id == targetId)
            {
                return item[i - 1].pId;
            }
        }
        return 0;
    }

    //不参与战斗的矿物
    public int FirstUnattackOrderId
    {
        get
        {
            // Order-id counterpart of FirstUnattackPid; it falls back to order 1 when every item
            // has the attack attribute or the bag is empty.
            for (int i = 1; i <= item.Count; i++)
            {
                if (!item[i - 1].AttriTypeList.Contains(AttributeType.attack_unit_atk_value))
                {
                    return i;
                }
            }
            return 1;
        }
    }



    //不活着的
    public int LastUnliveItemId
    {
        get
        {
            // Searches from the end for an item whose IsLive is 0 and returns its item id, not its
            // order or cell; with no such item it returns 1.
            for (int i = item.Count; i >= 1; i--)
            {
                if (item[i - 1].IsLive == 0)
                {
                    return item[i-1].id;
                }
            }
            return 1;
        }
    }

    public int GetBlankCount
    {
        get
        {
            // Empty cells out of 16; HasItem with id -4 tests this value.
            return 16 - item.Count;
        }
    }

    public int GetLeastLevelId()
    {
        // Returns the cell (pId), not the order id, of the lowest-level item. Ties keep the
        // earliest in the list, and an empty bag gives 0.
        if (item.Count == 0)
        {
            return 0;
        }
        else
        {
            int leastOrderId = 1;
            for (int i = 2; i <= item.Count; i++)
            {
                if (item[i - 1].lv < item[leastOrderId - 1].lv)
                {
                    leastOrderId = i;
                }
            }
            return item[leastOrderId-1].pId;
        }
    }

    public int GetPotionCount()
    {
        int count=0;
        for (int i = 1; i <= item.Count; i++)
        {
            // Counts items whose id is exactly 10, rather than matching by attribute as
            // PotionCount does.
            if (item[i - 1].id == 10)
            {
                count++;
            }
        }
        return count;
    }
    //矿物合并的奖励数值计算器
    public int ValueOfCombine(int orderId)
    {
        // Half of startExpNeed plus all exp invested in the item, scaled by combineProgressUsePct
        // and the dissolve bonus. With made-up values of startExpNeed 10, a level-3 item with 4
        // exp, ExpNeedSum(2) of 30, a pct of 0.8 and no dissolve bonus: 5 + 30 + 4 = 39, and 39 ×
        // 0.8 = 31.2 rounds to 31.
        int valueStart = Mathf.RoundToInt(MapDataLib.mdItemLib.startExpNeed * 0.5f);
        int lv = item[orderId - 1].lv;
        int exp = item[orderId - 1].exp;
        if (lv <= 1)
        {
            valueStart += exp;
        }
        else
        {
            valueStart += (MapDataLib.mdItemLib.ExpNeedSum(lv - 1) + exp);
        }
        valueStart = Mathf.RoundToInt(valueStart * MapDataLib.mdItemLib.combineProgressUsePct * (1000+ GameSlot.dataBag.GetTotalDissolveGetPlus())/1000f);
        return valueStart;
    }

    public Vector2Int GetFeedPotionGroup()
    {
        if (GetPotionCount()>0)//怀疑排除了原本就必需状态为“背包是空的”时遇到药处理错误的bug，这个不分离须设计一个解决状态
        {
            // Tries every target i with every other id-10 item j in list order, and returns the
            // first pair where j's combine value would push i past its level's exp need, as
            // (target cell, potion cell). The target may itself be a potion, and (0, 0) means no
            // pair fills a level.
            for (int i = 1; i <= item.Count; i++)
            {
                for (int j = 1; j <= item.Count; j++)
                {
                    if (i != j && item[j-1].id == 10)
                    {
                        int lvPlus=item[i-1].lv;
                        int expNeed=MapDataLib.mdItemLib.GetExpNeedByLv(lvPlus);
                        int value = ValueOfCombine(j);//获取掐入药的价值
                        if ((item[i-1].exp + value) > expNeed)//目标加满
                        {
                            return new Vector2Int(item[i-1].pId, item[j-1].pId);//使用药堆1到药堆2上面
                        }
                    }
                }
            }
            return new Vector2Int(0, 0);
        }
        return new Vector2Int(0, 0);
    }
    #endregion

    public int AddNewItem(int id, int lv, int exp)
    {
        // Places the item in the lowest empty cell, at the order that keeps the list sorted by
        // pId, and returns that cell. A full bag returns 0 and adds nothing. In abyss mode it also
        // queues a refresh of the abyss values.
        if (item.Count<16)
        {
            int orderCode = GetFirstEmptyPosition();
            int insertOrderCode = GetInsertOrderId(orderCode);
            AddItemByOrder(insertOrderCode, new DataItem(id, lv, exp, orderCode));

            if (GameStatus.CurrentPlayMode == PlayMode.abyss)
            {
                GameSlot.AddSystemOrderFunction(SystemFunctionType.UpdateAbyssBasicValue);//转换显示
            }

            return orderCode;
        }
        else
        {
            return 0;
        }
    }

    public static int RealDamage(int atk, int def)
    {
        // Non-positive attack passes through unchanged. Otherwise defence is subtracted, but the
        // result never drops below a fifth of the attack, rounded and at least 1: atk 50 against
        // def 45 gives max(5, 10) = 10, atk 50 against def 10 gives 40, and atk 3 against def 10
        // gives 1.
        if (atk <= 0)
        {
            return atk;
        }
        else
        {
            int limitRate=Mathf.Max(1, Mathf.RoundToInt(atk * 0.2f));
            return Mathf.Max(atk - def, limitRate);
        }
    }

    public void UpdateAbyssFight()
    {
        // Uses Time.deltaTime throughout, so it expects one call per frame. Environment,
        // land/water and HP checks run first, then the once-per-second AI and the hero's buff,
        // debuff, poison and item timers, all of which run even before the monster appears.
        // monsterWaitCD is read here but not counted down.
        CheckEnvironment();
        CheckLandWaterChangeHP();
        CheckHPCritical();
        AICD += Time.deltaTime;
        // Subtracting 1 instead of zeroing keeps the leftover fraction, so AI passes average one
        // per second even when frame times vary.
        if (AICD > 1)
        {
            AICD -= 1;
            //人物吃药
            //人物换装备
            AIEat();
            AIChangeCloth();
        }
        hero.UpdateDebuffFade();
        hero.UpdateBuffFade();
        hero.UpdatePoisonEquip();
        hero.ItemGenerate();

        if (monsterWaitCD <= 0)
        {


            // Speed shortens the attack interval: the timer runs 100 / (100 - speed) times as
            // fast, with speed capped at 60, so speed 20 gives 1.25 and speed 60 or more gives
            // 2.5. At most one attack happens per frame, and the remainder carries over.
            float heroFactor = 100.0f / (100 - Mathf.Min(60, hero.TotalSpeedWithAll));
            hero.attackCD += Time.deltaTime * heroFactor;
            if (hero.attackCD > hero.AttackDelta)
            {
                hero.attackCD -= hero.AttackDelta;

                // Hit chance is 100 minus the monster's evasion, held between 20 and 100, so
                // evasion 30 gives 70 hits in 100 rolls.
                float heroHitRate = Mathf.Max(20, Mathf.Min(100, 100 - monster.TotalEvadeWithEquipment));
                if (Random.Range(1, 101) <= heroHitRate)
                {
                    #region 抛物攻击
                    int heroThrowOrderId = hero.FirstThrowId;
                    // A throwable item is used before the weapon. It is thrown whole, passed to
                    // the monster's RecoverFromFood, and removed from the hero's hasList.
                    if (heroThrowOrderId > 0 && hero.CanThrow)
                    {
                        int id = hero.hasList[heroThrowOrderId - 1].id;
                        string name = hero.hasList[heroThrowOrderId - 1].Name;
                        int realThrowDamage = RealDamage(hero.CurrentThrowAtk, monster.Defence);
                        monster.RemoveHP(realThrowDamage, Random.Range(2, 6), hero.GetErosionAttackValue,true,1, id);
                        monster.RecoverFromFood(hero.hasList[heroThrowOrderId - 1],ThrowItemFromType.enemy);

                        GameSlot.AddSystemOrderFunction(SystemFunctionType.UpdateAbyssBasicValue);//转换显示


                        hero.hasList.RemoveAt(heroThrowOrderId - 1);


                        string throwText = SentenceBank.GetStr("abyss_chess_throw", "$i", name);
                        SuperTextBullet.superTextBulletList.Add(
                            new SuperTextBullet(throwText, 22, new Color(0.7f, 0.2f, 0.2f), new Vector3(-50, 240, 0)));
                    }
                    #endregion
                    #region 攻击
                    else
                    {
                        // Weapon type 3 fires from the first bag item with arrows, dealing hero
                        // attack plus the arrow item's arrow_atk before defence. Without arrows,
                        // the turn is spent on a message and deals no damage.
                        if (hero.equip[0].WeaponTypeInt == 3)
                        {
                            int heroArrowOrderId = FirstArrowBagOrderId;
                            if (heroArrowOrderId > 0)
                            {
                                // A copy is used for the damage and food effects, so UseArrow and
                                // a possible removal below cannot change it.
                                DataItem arrowItem = new DataItem(item[heroArrowOrderId - 1]);
                                int realArrowAtk = RealDamage(hero.ATKWithLowHPBonus + arrowItem.GetValueByAttribute(AttributeType.arrow_atk)[0], monster.Defence);
                                monster.RemoveHP(realArrowAtk, Random.Range(2, 6), hero.GetErosionAttackValue, true, 1, arrowItem.id);
                                monster.RecoverFromFood(arrowItem, ThrowItemFromType.enemy);
                                WeaponCastBuff(AbyssAttackDirection.HeroToMonster);
                                hero.EquipFade(EquipType.hand, 0, 1);

                                GameSlot.AddSystemOrderFunction(SystemFunctionType.UpdateAbyssBasicValue);//转换显示

                                // The cell is read before the bag item may be removed at level 0,
                                // so the right cell is flagged either way.
                                int atkItemPositionId = item[heroArrowOrderId - 1].pId;
                                item[heroArrowOrderId - 1].UseArrow();
                                if (item[heroArrowOrderId - 1].lv == 0)
                                {
                                    RemoveItemByOrder(heroArrowOrderId);
                                }
                                boardHasChanged[atkItemPositionId - 1] = true;
                            }
                            else
                            {
                                SuperTextBullet.superTextBulletList.Add(
                            new SuperTextBullet(SentenceBank.GetStr("abyss_out_of_arrow", "", ""), 39, new Color(0.7f, 0.2f, 0.2f), new Vector3(-135, 240, 0)));
                            }
                        }
                        else
                        {
                            // Plain weapon hit; with no weapon equipped, id 21 is passed as the
                            // weapon id. Life steal and the monster's reflection are both
                            // percentages of the damage after defence.
                            int rlDmgForAtk = RealDamage(hero.ATKWithLowHPBonus, monster.Defence);
                            int weaponId = 21;
                            if (hero.ExistEquip(1))
                            {
                                weaponId = hero.equip[0].id;
                            }
                            monster.RemoveHP(rlDmgForAtk, Random.Range(2, 6), hero.GetErosionAttackValue, true, 1, weaponId);

                            if (hero.SuckBloodPct > 0)
                            {
                                int suckHPValue=Mathf.RoundToInt(rlDmgForAtk * hero.SuckBloodPct / 100);
                                hero.RecoverHPBySuck(suckHPValue);
                            }

                            if (monster.ReflectDamagePct > 0)
                            {
                                int reflectDmgValue = Mathf.RoundToInt(rlDmgForAtk * monster.ReflectDamagePct / 100);
                                hero.RemoveHPByReflect(reflectDmgValue);
                            }

                            WeaponCastBuff(AbyssAttackDirection.HeroToMonster);
                            hero.EquipFade(EquipType.hand, 0, 1);

                            GameSlot.AddSystemOrderFunction(SystemFunctionType.UpdateAbyssBasicValue);//转换显示
                        }
                    }
                    #endregion
                }
                else
                {
                    SuperTextBullet.superTextBulletList.Add(
                        new SuperTextBullet(SentenceBank.GetStr("abyss_miss", "", ""), 39, new Color(0.7f, 0.2f, 0.2f), new Vector3(135, 240, 0)));
                    // On a miss, the dodging monster's equipment evolves, scaled by the stage
                    // multiplier.
                    monster.EquipEvolveWhileEvade(CurrentEvolveMultiple);
                }
            }

            // The monster's timers and attack mirror the hero's, with two differences: its arrows
            // come from its own hasList instead of the bag, and its arrow bag is removed from that
            // list at level 0.
            monster.UpdateDebuffFade();
            monster.UpdateBuffFade();
            monster.UpdatePoisonEquip();
            monster.ItemGenerate();
            monster.UpdateStolenCD();
            float monsterFactor = 100.0f / (100 - Mathf.Min(60, monster.TotalSpeedWithAll));
            monster.attackCD += Time.deltaTime * monsterFactor;
            if (monster.attackCD > monster.AttackDelta)
            {
                monster.attackCD -= monster.AttackDelta;
                float monsterHitRate = Mathf.Max(20, Mathf.Min(100, 100 - hero.TotalEvadeWithEquipment));
                if (Random.Range(1, 101) <= monsterHitRate)
                {
                    #region 抛物攻击
                    int monsterThrowOrderId = monster.FirstThrowId;
                    if (monsterThrowOrderId > 0 && monster.CanThrow)
                    {
                        int id = monster.hasList[monsterThrowOrderId - 1].id;
                        string name = monster.hasList[monsterThrowOrderId - 1].Name;
                        int realThrowDamage = RealDamage(monster.CurrentThrowAtk, hero.Defence);
                        hero.RemoveHP(realThrowDamage, Random.Range(2, 6), monster.GetErosionAttackValue, true, 1, id);
                        hero.RecoverFromFood(monster.hasList[monsterThrowOrderId - 1], ThrowItemFromType.enemy);

                        GameSlot.AddSystemOrderFunction(SystemFunctionType.UpdateAbyssBasicValue);//转换显示


                        monster.hasList.RemoveAt(monsterThrowOrderId - 1);

                        string throwText = SentenceBank.GetStr("abyss_chess_throw", "$i", name);
                        SuperTextBullet.superTextBulletList.Add(
                            new SuperTextBullet(throwText, 22, new Color(0.7f, 0.2f, 0.2f), new Vector3(50, 240, 0)));
                    }
                    #endregion
                    #region 攻击
                    else
                    {
                        if (monster.equip[0].WeaponTypeInt == 3)
                        {
                            int monsterArrowOrderId = monster.FirstArrowBagOrderId;
                            if (monsterArrowOrderId > 0)
                            {
                                DataItem arrowItem = new DataItem(monster.hasList[monsterArrowOrderId - 1]);
                                int realArrowAtk = RealDamage(monster.ATKWithLowHPBonus + arrowItem.GetValueByAttribute(AttributeType.arrow_atk)[0], hero.Defence);
                                hero.RemoveHP(realArrowAtk, Random.Range(2, 6), monster.GetErosionAttackValue,true,1, arrowItem.id);
                                hero.RecoverFromFood(arrowItem, ThrowItemFromType.enemy);
                                WeaponCastBuff(AbyssAttackDirection.MonsterToHero);
                                monster.EquipFade(EquipType.hand, 0, 1);

                                GameSlot.AddSystemOrderFunction(SystemFunctionType.UpdateAbyssBasicValue);//转换显示

                                monster.hasList[monsterArrowOrderId - 1].UseArrow();
                                if (monster.hasList[monsterArrowOrderId - 1].lv == 0)
                                {
                                    monster.hasList.RemoveAt(monsterArrowOrderId-1);
                                }
                            }
                            else
                            {
                                SuperTextBullet.superTextBulletList.Add(
                                new SuperTextBullet(SentenceBank.GetStr("abyss_out_of_arrow", "", ""), 39, new Color(0.7f, 0.2f, 0.2f), new Vector3(135, 240, 0)));
                            }
                        }
                        else
                        {
                            int rlDmgForAtk = RealDamage(monster.ATKWithLowHPBonus, hero.Defence);
                            int weaponId = 21;
                            if (monster.ExistEquip(1))
                            {
                                weaponId = monster.equip[0].id;
                            }
                            hero.RemoveHP(rlDmgForAtk, Random.Range(2, 6), monster.GetErosionAttackValue, true, 1, weaponId);

                            if (monster.SuckBloodPct > 0)
                            {
                                int suckHPValue = Mathf.RoundToInt(rlDmgForAtk * monster.SuckBloodPct / 100);
                                monster.RecoverHPBySuck(suckHPValue);
                            }

                            if (hero.ReflectDamagePct > 0)
                            {
                                int reflectDmgValue = Mathf.RoundToInt(rlDmgForAtk * hero.ReflectDamagePct / 100);
                                monster.RemoveHPByReflect(reflectDmgValue);
                            }

                            WeaponCastBuff(AbyssAttackDirection.MonsterToHero);
                            monster.EquipFade(EquipType.hand, 0, 1);

                            GameSlot.AddSystemOrderFunction(SystemFunctionType.UpdateAbyssBasicValue);//转换显示
                        }
                    }
                    #endregion
                }
                else
                {
                    SuperTextBullet.superTextBulletList.Add(
                        new SuperTextBullet(SentenceBank.GetStr("abyss_miss", "", ""), 39, new Color(0.7f, 0.2f, 0.2f), new Vector3(-135, 240, 0)));
                    hero.EquipEvolveWhileEvade(CurrentEvolveMultiple);
                }
            }
        }
    }

    private void WeaponCastBuff(AbyssAttackDirection direction)
    {
        // Adds the attacker's weapon hot and cold poison exp to the defender as poison, each only
        // when positive. UpdateAbyssFight calls it after every landed weapon or arrow hit, but not
        // after throws.
        if (direction == AbyssAttackDirection.HeroToMonster)
        {
            int hotValue = hero.TotalWeaponHotPoisonAddExp;
            int coldValue = hero.TotalWeaponColdPoisonAddExp;
            if (hotValue>0)
            {
                monster.GetPoison(AttributeType.add_hot_exp_per_attack, hotValue);
            }
            if (coldValue > 0)
            {
                monster.GetPoison(AttributeType.add_cold_exp_per_attack, coldValue);
            }
        }else if (direction == AbyssAttackDirection.MonsterToHero)
        {
            int hotValue = monster.TotalWeaponHotPoisonAddExp;
            int coldValue = monster.TotalWeaponColdPoisonAddExp;
            if (hotValue > 0)
            {
                hero.GetPoison(AttributeType.add_hot_exp_per_attack, hotValue);
            }
            if (coldValue > 0)
            {
                hero.GetPoison(AttributeType.add_cold_exp_per_attack, coldValue);
            }
        }
    }

    private void CheckLandWaterChangeHP()
    {
        // Runs once per second, with the fraction carried over. Land/water state 1 applies element
        // 0 of each side's LandWaterHPDropRate1000 as drought damage; any state other than 1 or 2
        // applies element 2, drowning when positive and healing when negative; state 2 does
        // nothing. Rates are per mille of max HP, so 800 max HP at rate 5 loses 4 HP per second.
        // The monster is affected only after its wait.
        landWaterChangeHPCD += Time.deltaTime;
        if (landWaterChangeHPCD > 1f)
        {
            landWaterChangeHPCD -= 1f;
            if (COWeather.LandWaterState == 1)
            {
                if (hero.LandWaterHPDropRate1000[0] > 0)
                {
                    hero.RemoveHPByDrought(Mathf.RoundToInt(hero.HPMaxWithEquipment * hero.LandWaterHPDropRate1000[0] / 1000f));
                }
                if (monsterWaitCD <= 0)
                {
                    if (monster.LandWaterHPDropRate1000[0] > 0)
                    {
                        monster.RemoveHPByDrought(Mathf.RoundToInt(monster.HPMaxWithEquipment * monster.LandWaterHPDropRate1000[0] / 1000f));
                    }
                }
            }
            else if (COWeather.LandWaterState != 2)
            {
                if (hero.LandWaterHPDropRate1000[2] > 0)
                {
                    hero.RemoveHPByDrown(Mathf.RoundToInt(hero.HPMaxWithEquipment * hero.LandWaterHPDropRate1000[2] / 1000f));
                }
                if (hero.LandWaterHPDropRate1000[2] < 0)
                {
                    hero.RecoverHPByDrown(Mathf.RoundToInt(hero.HPMaxWithEquipment * (-hero.LandWaterHPDropRate1000[2]) / 1000f));
                }
                if (monsterWaitCD <= 0)
                {
                    if (monster.LandWaterHPDropRate1000[2] > 0)
                    {
                        monster.RemoveHPByDrown(Mathf.RoundToInt(monster.HPMaxWithEquipment * monster.LandWaterHPDropRate1000[2] / 1000f));
                    }
                    if (monster.LandWaterHPDropRate1000[2] < 0)
                    {
                        monster.RecoverHPByDrown(Mathf.RoundToInt(monster.HPMaxWithEquipment * (-monster.LandWaterHPDropRate1000[2]) / 1000f));
                    }
                }
            }
        }
    }

    private void CheckEnvironment()
    {
        // Read on every call, before the timer check; the stage comes from the clamped
        // CurrentAbyssStage.
        MapDataAbyssStage currentStage = CurrentAbyssStage;
        environmentCD += Time.deltaTime;
        if (environmentCD > environmentDelta)
        {
            environmentCD -= environmentDelta;
            int sceneAttriCount = currentStage.sceneAttriList.Count;
            // A stage without scene attributes skips the effects but still drains the rain pool
            // below.
            if (sceneAttriCount > 0)
            {
                //boss层飘字动画间隔
                float flyDeltaX = 300.0f / sceneAttriCount;
                float flyDeltaY = 150.0f / sceneAttriCount;
                // Counts the boss banner sets already shown in this tick, so each later
                // attribute's three banners shift right by 300 / count and down by 150 / count.
                // With two attributes, the second set moves by 150 and 75.
                int tempFlyCount = 0;
                // Heat adds hot poison at the stage's value, three times on a boss stage and once
                // otherwise. Cold below works the same way with cold poison.
                if (currentStage.HasSceneAttriType(SceneWeatherType.hot))
                {
                    if (CurrentIsAbyssBossStage)
                    {
                        SuperTextBullet.superTextBulletList.Add(
                            new SuperTextBullet(
                                SuperTextBulletType.fly_by, SentenceBank.GetStr("weather_boss_hot", "","")
                                , 43, new Color(0.7f, 0.3f, 0.2f), new Vector3(500 + tempFlyCount * flyDeltaX, 200 - tempFlyCount * flyDeltaY, 0),
                                "", 0.5f, false, 14));
                        SuperTextBullet.superTextBulletList.Add(
                            new SuperTextBullet(
                                SuperTextBulletType.fly_by, SentenceBank.GetStr("weather_boss_hot", "","")
                                , 43, new Color(0.7f, 0.3f, 0.2f), new Vector3(800 + tempFlyCount * flyDeltaX, 50 - tempFlyCount * flyDeltaY, 0),
                                "", 0.5f, false, 14));
                        SuperTextBullet.superTextBulletList.Add(
                            new SuperTextBullet(
                                SuperTextBulletType.fly_by, SentenceBank.GetStr("weather_boss_hot", "","")
                                , 43, new Color(0.7f, 0.3f, 0.2f), new Vector3(1100 + tempFlyCount * flyDeltaX, -100 - tempFlyCount * flyDeltaY, 0),
                                "", 0.5f, false, 14));

                        //BOSS层每次地形效果作用3次
                        hero.GetPoison(AttributeType.hot_poison_lv, currentStage.GetSceneAttriValue(SceneWeatherType.hot));
                        hero.GetPoison(AttributeType.hot_poison_lv, currentStage.GetSceneAttriValue(SceneWeatherType.hot));
                        hero.GetPoison(AttributeType.hot_poison_lv, currentStage.GetSceneAttriValue(SceneWeatherType.hot));
                        tempFlyCount++;//增量叠加
                    }
                    else
                    {
                        hero.GetPoison(AttributeType.hot_poison_lv, currentStage.GetSceneAttriValue(SceneWeatherType.hot));
                    }
                }
                if (currentStage.HasSceneAttriType(SceneWeatherType.cold))
                {
                    if (CurrentIsAbyssBossStage)
                    {
                        SuperTextBullet.superTextBulletList.Add(
                            new SuperTextBullet(
                                SuperTextBulletType.fly_by, SentenceBank.GetStr("weather_boss_snow", "","")
                                , 43, new Color(0.2f, 0.3f, 0.7f), new Vector3(500 + tempFlyCount * flyDeltaX, 200 - tempFlyCount * flyDeltaY, 0),
                                "", 0.5f, false, 15));
                        SuperTextBullet.superTextBulletList.Add(
                            new SuperTextBullet(
                                SuperTextBulletType.fly_by, SentenceBank.GetStr("weather_boss_snow", "","")
                                , 43, new Color(0.2f, 0.3f, 0.7f), new Vector3(800 + tempFlyCount * flyDeltaX, 50 - tempFlyCount * flyDeltaY, 0),
                                "", 0.5f, false, 15));
                        SuperTextBullet.superTextBulletList.Add(
                            new SuperTextBullet(
                                SuperTextBulletType.fly_by, SentenceBank.GetStr("weather_boss_snow", "","")
                                , 43, new Color(0.2f, 0.3f, 0.7f), new Vector3(1100 + tempFlyCount * flyDeltaX, -100 - tempFlyCount * flyDeltaY, 0),
                                "", 0.5f, false, 15));

                        //BOSS层每次地形效果作用3次
                        hero.GetPoison(AttributeType.cold_poison_lv, currentStage.GetSceneAttriValue(SceneWeatherType.cold));
                        hero.GetPoison(AttributeType.cold_poison_lv, currentStage.GetSceneAttriValue(SceneWeatherType.cold));
                        hero.GetPoison(AttributeType.cold_poison_lv, currentStage.GetSceneAttriValue(SceneWeatherType.cold));
                        tempFlyCount++;//增量叠加
                    }
                    else
                    {
                        hero.GetPoison(AttributeType.cold_poison_lv, currentStage.GetSceneAttriValue(SceneWeatherType.cold));
                    }
                }

                // Stone plays a sound and sets COWeather.IsToAddWindStone; it applies no poison
                // and is not tripled.
                if (currentStage.HasSceneAttriType(SceneWeatherType.stone))//石头
                {
                    GameSound.PlayStorySound(26);

                    if (CurrentIsAbyssBossStage)
                    {
                        SuperTextBullet.superTextBulletList.Add(
                            new SuperTextBullet(
                                SuperTextBulletType.fly_by, SentenceBank.GetStr("weather_boss_stone", "", "")
                                , 43, new Color(0.3f, 0.3f, 0.3f), new Vector3(500 + tempFlyCount * flyDeltaX, 200 - tempFlyCount * flyDeltaY, 0),
                                "", 0.5f, false, 17));
                        SuperTextBullet.superTextBulletList.Add(
                            new SuperTextBullet(
                                SuperTextBulletType.fly_by, SentenceBank.GetStr("weather_boss_stone", "", "")
                                , 43, new Color(0.3f, 0.3f, 0.3f), new Vector3(800 + tempFlyCount * flyDeltaX, 50 - tempFlyCount * flyDeltaY, 0),
                                "", 0.5f, false, 17));
                        SuperTextBullet.superTextBulletList.Add(
                            new SuperTextBullet(
                                SuperTextBulletType.fly_by, SentenceBank.GetStr("weather_boss_stone", "", "")
                                , 43, new Color(0.3f, 0.3f, 0.3f), new Vector3(1100 + tempFlyCount * flyDeltaX, -100 - tempFlyCount * flyDeltaY, 0),
                                "", 0.5f, false, 17));
                        tempFlyCount++;
                    }
                    COWeather.IsToAddWindStone = true;
                }

                // Water raises the rain pool target by the stage value, tripled on boss stages.
                if (currentStage.HasSceneAttriType(SceneWeatherType.water))
                {
                    if (CurrentIsAbyssBossStage)
                    {
                        SuperTextBullet.superTextBulletList.Add(
                            new SuperTextBullet(
                                SuperTextBulletType.fly_by, SentenceBank.GetStr("weather_boss_water", "", "")
                                , 43, new Color(0.5f, 0.5f, 0.9f), new Vector3(500 + tempFlyCount * flyDeltaX, 200 - tempFlyCount * flyDeltaY, 0),
                                "", 0.5f, false, 36));
                        SuperTextBullet.superTextBulletList.Add(
                            new SuperTextBullet(
                                SuperTextBulletType.fly_by, SentenceBank.GetStr("weather_boss_water", "", "")
                                , 43, new Color(0.5f, 0.5f, 0.9f), new Vector3(800 + tempFlyCount * flyDeltaX, 50 - tempFlyCount * flyDeltaY, 0),
                                "", 0.5f, false, 36));
                        SuperTextBullet.superTextBulletList.Add(
                            new SuperTextBullet(
                                SuperTextBulletType.fly_by, SentenceBank.GetStr("weather_boss_water", "", "")
                                , 43, new Color(0.5f, 0.5f, 0.9f), new Vector3(1100 + tempFlyCount * flyDeltaX, -100 - tempFlyCount * flyDeltaY, 0),
                                "", 0.5f, false, 36));
                        //BOSS层涨水时效果作用3次
                        COWeather.rainPoolTargetLevel += currentStage.GetSceneAttriValue(SceneWeatherType.water) * 3;
                        tempFlyCount++;
                    }
                    else
                    {
                        COWeather.rainPoolTargetLevel += currentStage.GetSceneAttriValue(SceneWeatherType.water);
                    }

                    // The target is capped at 960 right after the increase.
                    if (COWeather.rainPoolTargetLevel > 960f)
                    {
                        COWeather.rainPoolTargetLevel = 960f;//后续计算用
                    }
                }

                // Worms go into the bag through GetWorm, three times on boss stages.
                if (currentStage.HasSceneAttriType(SceneWeatherType.worm))
                {
                    if (CurrentIsAbyssBossStage)
                    {
                        SuperTextBullet.superTextBulletList.Add(
                            new SuperTextBullet(
                                SuperTextBulletType.fly_by, SentenceBank.GetStr("weather_boss_worm", "", "")
                                , 43, new Color(0.7f, 0.3f, 0.2f), new Vector3(500 + tempFlyCount * flyDeltaX, 200 - tempFlyCount * flyDeltaY, 0),
                                "", 0.5f, false, 164));
                        SuperTextBullet.superTextBulletList.Add(
                            new SuperTextBullet(
                                SuperTextBulletType.fly_by, SentenceBank.GetStr("weather_boss_worm", "", "")
                                , 43, new Color(0.7f, 0.3f, 0.2f), new Vector3(800 + tempFlyCount * flyDeltaX, 50 - tempFlyCount * flyDeltaY, 0),
                                "", 0.5f, false, 164));
                        SuperTextBullet.superTextBulletList.Add(
                            new SuperTextBullet(
                                SuperTextBulletType.fly_by, SentenceBank.GetStr("weather_boss_worm", "", "")
                                , 43, new Color(0.7f, 0.3f, 0.2f), new Vector3(1100 + tempFlyCount * flyDeltaX, -100 - tempFlyCount * flyDeltaY, 0),
                                "", 0.5f, false, 164));
                        //BOSS层虫子降临效果作用3次
                        GetWorm(currentStage.GetSceneAttriValue(SceneWeatherType.worm));
                        GetWorm(currentStage.GetSceneAttriValue(SceneWeatherType.worm));
                        GetWorm(currentStage.GetSceneAttriValue(SceneWeatherType.worm));
                        tempFlyCount++;
                    }
                    else
                    {
                        GetWorm(currentStage.GetSceneAttriValue(SceneWeatherType.worm));
                    }
                }
            }
            // On every tick, after any additions, the target drains by environmentDelta and stops
            // at 0. A non-boss water stage of value 25 therefore nets 15 per tick.
            COWeather.rainPoolTargetLevel -= environmentDelta;
            if (COWeather.rainPoolTargetLevel < 0)
            {
                COWeather.rainPoolTargetLevel = 0;
            }
        }
    }

    private void GetWorm(int lv)
    {
        if (item.Count<16)
        {
            // A worm item, id 164, enters at 60% of the given level, rounded: level 10 gives 6 and
            // level 4 gives 2. Its cell is queued for cellCoverProtect with value 1.
            int wormLv = Mathf.RoundToInt(lv*0.6f);
            int orderCode = AddNewItem(164, wormLv, 0);
            GameSlot.AddSystemOrderFunction(SystemFunctionType.cellCoverProtect, new int[] { orderCode , 1 });
            string wormText = SentenceBank.GetStr("abyss_bag_absorb_worm", "", "");
            SuperTextBullet.superTextBulletList.Add(
                new SuperTextBullet(wormText, 39, new Color(0.7f, 0.2f, 0.2f), new Vector3(0, -100, 0),"worm"));
        }
        else
        {
            // With a full bag the hero takes 30 HP per level instead, so level 5 costs 150.
            hero.RemoveHPByWorm(lv * 30);
        }
    }

    //流血报警
    private void CheckHPCritical()
    {
        // Every two seconds, with the fraction carried over, the hero is warned when HP is at or
        // below a quarter of max. Vibration is tried only when the reported OS family is Other and
        // the vibration setting is on.
        hpCriticalCheckCD += Time.deltaTime;
        if (hpCriticalCheckCD > 2f)
        {
            hpCriticalCheckCD -= 2f;
           
            if (hero.hp <= hero.HPMaxWithEquipment*0.25f)
            {
                if (SystemInfo.operatingSystemFamily == OperatingSystemFamily.Other)
                {
                    if (GameSlot.isVibrationOn)
                    {
                        Handheld.Vibrate();
                    }  
                }               
                SuperTextBullet.superTextBulletList.Add(
        new SuperTextBullet(SentenceBank.GetStr("abyss_self_hp_danger", "", ""), 39, new Color(0.7f, 0.2f, 0.2f), new Vector3(0, -100, 0)));
            }          
        }
    }

    private int PotionCount
    {
        get
        {
            // Counts items that list potion_food_recover; AIEat uses it only in its log line.
            int sum = 0;
            for (int i = 1; i <= item.Count; i++)
            {
                if (item[i - 1].AttriTypeList.Contains(AttributeType.potion_food_recover))
                {
                    sum++;
                }
            }
            return sum;
        }
    }

    private List<DataItem> PotionPrepareList
    {
        
        // Copies of the food items the AI may eat: with BadFoodAI 1, only food whose recover value
        // is positive; otherwise every food, harmful ones included.
        get {
            List<DataItem> prepareList = new List<DataItem>();
            for (int i = 1; i <= item.Count; i++)
            {
                if (item[i - 1].IsFood)
                {
                    if (hero.BadFoodAI == 1)//只吃药
                    {
                        if (item[i - 1].GetValueByAttribute(AttributeType.potion_food_recover)[0] > 0)
                        {
                            prepareList.Add(new DataItem(item[i - 1]));
                        }
                    }
                    else//无脑吃，但会考虑是否比当前HP差太多
                    {
                        prepareList.Add(new DataItem(item[i - 1]));
                    }
                }
            }
            return prepareList;
        }
    }

    private int BestPotionOrderId
    {
        get
        {
            List<DataItem> itemList = PotionPrepareList;
            if (itemList.Count == 0)
            {
                return 0;
            }
            else
            {
                // Picks the candidate whose recovery brings HP closest to max, whether it
                // overshoots or not: with max 100, HP 30 and candidates of 50 and 80, the gaps are
                // 20 and 10, so 80 wins. Ties keep the earlier candidate. The list is rebuilt on
                // each access but in the same order, so its indexes line up with itemList.
                int diffValue = Mathf.Abs(hero.HPMaxWithEquipment - (hero.hp + PotionPrepareList[0].GetValueByAttribute(AttributeType.potion_food_recover)[0]));
                int orderIndex = 1;
                for (int i = 2; i <= itemList.Count; i++)
                {
                    int thisValueDiff = Mathf.Abs(hero.HPMaxWithEquipment - (hero.hp + PotionPrepareList[i-1].GetValueByAttribute(AttributeType.potion_food_recover)[0]));
                    if (thisValueDiff < diffValue)
                    {
                        diffValue = thisValueDiff;
                        orderIndex = i;
                    }
                }
                // Candidates are copies, so the choice is mapped back to the bag through its cell.
                int bestPotionLoc = itemList[orderIndex - 1].pId;
                return GetItemOrderId(bestPotionLoc);
            }        
        }
    }

    private void AIEat()
    {
        // The hero's own hasList eating and heat and cold cure routines run first, before any bag
        // item is considered.
        hero.AIEatFoodInHasList();
        hero.AICureHotPoison();
        hero.AICureColdPoison();
        //10点红药水,12点绿药水,11点解毒药水

        //血剩的很少吃药
        if (hero.hp <= Mathf.Min(hero.HPMaxWithEquipment - 1, GameSlot.abyss_hero_eat_alert* 0.01f*hero.HPMaxWithEquipment))
        {
            // Eating from the bag needs HP at or below the alert percentage of max and below max
            // itself: max 200 with alert 40 triggers at 80 or less. Taking the min with max - 1
            // stops a full-HP hero from eating even with an alert of 100 or more.
            int potionOrderId = BestPotionOrderId;

            if (potionOrderId > 0)
            {
                Debug.Log("PotionCount = " + PotionCount+",potionOrderId ="+potionOrderId);

                string itemName = item[potionOrderId - 1].Name;
                if (item[potionOrderId - 1].GetValueByAttribute(AttributeType.potion_food_recover)[0] < 0)//判断是否吃到毒药了
                {
                    COMsgbox.newMsgBoxList.Add(new MsgBox(SentenceBank.GetStr("abyss_eat_wrong_title", "", ""),
                        SentenceBank.GetStr("abyss_eat_wrong_desc", "$f", itemName).Replace("$n", hero.Name), SystemFunctionType.none, false));
                }
                hero.RecoverFromFood(new DataItem(item[potionOrderId - 1]),ThrowItemFromType.self);
                // Cell and id are read before removal. If the eaten item was the selected one, its
                // info panel is closed.
                int itemPositionId = item[potionOrderId - 1].pId;
                int itemId = item[potionOrderId - 1].id;
                RemoveItemByOrder(potionOrderId);
                GameSlot.AddSystemOrderFunction(SystemFunctionType.UpdateAbyssBasicValue);//转换显示
                if (itemPositionId == currentChoosedPositionId)
                {
                    GameSlot.AddSystemOrderFunction(SystemFunctionType.closeInfoPanel);
                }
                SuperTextBullet.superTextBulletList.Add(
                    new SuperTextBullet(SentenceBank.GetStr("abyss_eat_by_self", "$i", itemName), 39, new Color(0.7f, 0.2f, 0.2f), new Vector3(0, -100, 0)));
            }
        }

        // The monster's own eating and curing wait until it has appeared.
        if (monsterWaitCD <= 0)
        {
            monster.AIEatFoodInHasList();
            monster.AICureHotPoison();
            monster.AICureColdPoison();
        }
       
    }

    private void AIChangeCloth()
    {
        // Runs only for heroes allowed to wear equipment. Each of slots 1 to 5 whose level is at
        // or below the equip alert setting takes the best bag item from GetBestEquipOrderId.
        if (MapDataLib.abyss.abyssHeroList[hero.id-1].canWear)
        {
            for (int i = 1; i <= 5; i++)
            {
                if (hero.equip[i - 1].lv <= GameSlot.abyss_hero_equip_alert)
                {
                    int bestEquipOrderId = GetBestEquipOrderId(i, hero.id);
                    if (bestEquipOrderId > 0)
                    {
                        int itemPositionId = item[bestEquipOrderId - 1].pId;
                        if (hero.ExistEquip(i))//有装备换装
                        {
                            // With the slot occupied, the two swap in place: the bag entry takes
                            // the old gear's id, level and exp and keeps its cell, which is
                            // flagged and given cellCoverProtect value 2.
                            DataItem formerEquipItem = new DataItem(item[bestEquipOrderId - 1]);
                            item[bestEquipOrderId - 1].id = hero.equip[i - 1].id;
                            item[bestEquipOrderId - 1].lv = hero.equip[i - 1].lv;
                            item[bestEquipOrderId - 1].exp = hero.equip[i - 1].exp;
                            hero.equip[i - 1].id = formerEquipItem.id;
                            hero.equip[i - 1].lv = formerEquipItem.lv;
                            hero.equip[i - 1].exp = formerEquipItem.exp;

                            boardHasChanged[itemPositionId - 1] = true;
                            GameSlot.AddSystemOrderFunction(SystemFunctionType.cellCoverProtect, new int[] { itemPositionId , 2 });//换装备时的慢格子价值保护时间
                        }
                        else
                        {
                            // An empty slot takes the item, and the bag entry is removed.
                            hero.equip[i - 1].id = item[bestEquipOrderId - 1].id;
                            hero.equip[i - 1].lv = item[bestEquipOrderId - 1].lv;
                            hero.equip[i - 1].exp = item[bestEquipOrderId - 1].exp;
                            RemoveItemByOrder(bestEquipOrderId);
                            Debug.Log("空换装成功");
                        }
                        GameSlot.AddSystemOrderFunction(SystemFunctionType.UpdateAbyssBasicValue);//转换显示
                        if (itemPositionId == currentChoosedPositionId)
                        {
                            GameSlot.AddSystemOrderFunction(SystemFunctionType.closeInfoPanel);
                        }
                        SuperTextBullet.superTextBulletList.Add(
                        new SuperTextBullet(SentenceBank.GetStr("abyss_equip_changed", "", ""), 39, new Color(0.7f, 0.2f, 0.2f), new Vector3(0, -100, 0)));

                        // Max HP may drop with the new gear, so HP is cut back to it.
                        if (hero.hp > hero.HPMaxWithEquipment)
                        {
                            hero.hp = hero.HPMaxWithEquipment;
                        }
                    }
                }
            }
        }
    }

    //换装备
    public void ExchangeEquipment(int side, int pId, int itemOrderId)
    {
        // side -1 acts on the hero; any other value hands the item to the monster. pId here is an
        // equipment slot, with 1 for the weapon, not a board cell.
        if (side == -1)//对自己
        {
            //首先检查能否装备（锁定的人物时）
            if(!MapDataLib.abyss.abyssHeroList[hero.id - 1].canWear)
            {
                SuperTextBullet.superTextBulletList.Add(
                new SuperTextBullet(SentenceBank.GetStr("abyss_cannot_equip_all", "$n", hero.Name), 39, new Color(0.7f, 0.2f, 0.2f), new Vector3(0, -100, 0)));
                return;
            }

            if (pId==1)
            {
                //检查锁定（因为最强也不会拿拳头）
                int weaponTypeInt = item[itemOrderId - 1].WeaponTypeInt;
                // A weapon whose type has power 1 or less for this hero is refused;
                // GetBestEquipOrderId skips the same weapons.
                if (hero.WeaponPowerList[weaponTypeInt - 1] <= 1)
                {
                    SuperTextBullet.superTextBulletList.Add(
                    new SuperTextBullet(SentenceBank.GetStr("abyss_cannot_equip", "$n", hero.Name)
                        .Replace("$e", item[itemOrderId - 1].Name), 39, new Color(0.7f, 0.2f, 0.2f), new Vector3(0, -100, 0)));
                    return;
                }
            }

            // An occupied slot swaps with the bag entry, which keeps its cell; an empty slot takes
            // the item and removes it from the bag. HP is then cut to the new max.
            if (hero.ExistEquip(pId))
            {
                DataItem formerEquipItem = new DataItem(item[itemOrderId - 1]);
                item[itemOrderId - 1].id = hero.equip[pId - 1].id;
                item[itemOrderId - 1].lv = hero.equip[pId - 1].lv;
                item[itemOrderId - 1].exp = hero.equip[pId - 1].exp;
                hero.equip[pId - 1].id = formerEquipItem.id;
                hero.equip[pId - 1].lv = formerEquipItem.lv;
                hero.equip[pId - 1].exp = formerEquipItem.exp;
                boardHasChanged[formerEquipItem.pId - 1] = true;
            }
            else
            {
                hero.equip[pId - 1].id = item[itemOrderId - 1].id;
                hero.equip[pId - 1].lv = item[itemOrderId - 1].lv;
                hero.equip[pId - 1].exp = item[itemOrderId - 1].exp;
                RemoveItemByOrder(itemOrderId);
            }
            SuperTextBullet.superTextBulletList.Add(
                new SuperTextBullet(SentenceBank.GetStr("abyss_equip_changed", "", ""), 39, new Color(0.7f, 0.2f, 0.2f), new Vector3(0, -100, 0)));

            if (hero.hp > hero.HPMaxWithEquipment)
            {
                hero.hp = hero.HPMaxWithEquipment;
            }
        }
        else
        {
            // The item leaves the bag before any branch, so every outcome below uses it up,
            // refusals included.
            DataItem equipmentItem = new DataItem(item[itemOrderId - 1]);
            RemoveItemByOrder(itemOrderId);
            int monsterId = monster.id;
            bool monsterCanWear = MapDataLib.abyss.abyssHeroList[monsterId - 1].canWear;

            if (pId == 1)//武器直接掷出
            {
                // A weapon given to the monster is thrown at it instead. Damage comes from
                // GetThrowAtkValueByIdAndLv with weapon id 21 passed, the item's poison is
                // applied, and the method returns before the HP clamp.
                monster.RemoveHP(MapDataLib.mdItemLib.GetThrowAtkValueByIdAndLv(equipmentItem.id, equipmentItem.lv), 
                    Random.Range(2, 6), hero.GetErosionAttackValue,true,1, 21);
                SuperTextBullet.superTextBulletList.Add(
                    new SuperTextBullet(SentenceBank.GetStr("abyss_throw_attack", "", ""), 39, new Color(0.7f, 0.2f, 0.2f), new Vector3(50, 0, 0)));
                monster.GetPoison(equipmentItem);
                return;
            }
            else if (monsterCanWear)
            {
                int monsterEquipLv = monster.equip[pId - 1].lv;
                // A monster that can wear equipment takes an item at or above its current slot
                // level. Its old gear goes to hasList when that holds fewer than 4 entries;
                // otherwise it is queued as a drop through abyssMonsterDropAfterTake.
                if (equipmentItem.lv >= monsterEquipLv)
                {
                    string formerEquipName = monster.equip[pId - 1].Name;
                    if (monster.hasList.Count < 4)
                    {
                        if (monster.ExistEquip(pId))
                        {
                            monster.hasList.Add(new DataItem(monster.equip[pId - 1].id, monster.equip[pId - 1].lv, monster.equip[pId - 1].exp, 0));//0的id为代码格式，不存储
                        }
                        COMsgbox.newMsgBoxList.Add(new MsgBox(SentenceBank.GetStr("abyss_monster_pick_up_title", "", ""),
                        SentenceBank.GetStr("abyss_monster_pick_up_equip", "$n", monster.Name)
                        .Replace("$e", equipmentItem.Name), SystemFunctionType.none, false));
                    }
                    else
                    {
                        if (monster.ExistEquip(pId))
                        {
                            GameSlot.AddSystemOrderFunction(SystemFunctionType.abyssMonsterDropAfterTake, new int[] { monster.equip[pId - 1].id,monster.equip[pId - 1].lv,monster.equip[pId - 1].exp });
                        }
                        COMsgbox.newMsgBoxList.Add(new MsgBox(SentenceBank.GetStr("abyss_monster_pick_up_title", "", ""),
                        SentenceBank.GetStr("abyss_monster_pick_up_equip2", "$n", monster.Name)
                        .Replace("$e", equipmentItem.Name).Replace("$i", formerEquipName), SystemFunctionType.none, false));
                    }
                    monster.equip[pId - 1].id = equipmentItem.id;
                    monster.equip[pId - 1].lv = equipmentItem.lv;
                    monster.equip[pId - 1].exp = equipmentItem.exp;
                }
                else
                {
                    // A lower-level item is stored in hasList if there is room; otherwise only a
                    // failure message is shown.
                    if (monster.hasList.Count < 4)
                    {
                        monster.hasList.Add(new DataItem(equipmentItem.id, equipmentItem.lv, equipmentItem.exp, 0));//0的id为代码格式，不存储
                        COMsgbox.newMsgBoxList.Add(new MsgBox(SentenceBank.GetStr("abyss_monster_pick_up_title", "", ""),
                        SentenceBank.GetStr("abyss_monster_pick_up_equip_stored", "$n", monster.Name)
                        .Replace("$e", equipmentItem.Name), SystemFunctionType.none, false));
                    }
                    else
                    {
                        COMsgbox.newMsgBoxList.Add(new MsgBox(SentenceBank.GetStr("abyss_monster_pick_up_fail_title", "", ""),
                        SentenceBank.GetStr("abyss_monster_pick_up_equip_cannot_store", "$n", monster.Name)
                        .Replace("$e", equipmentItem.Name), SystemFunctionType.none, false));
                    }
                }      
            }
            else
            {
                COMsgbox.newMsgBoxList.Add(new MsgBox(SentenceBank.GetStr("abyss_monster_pick_up_fail_title", "", ""),
                    SentenceBank.GetStr("abyss_monster_pick_up_donot_like", "$n", monster.Name)
                    .Replace("$e", equipmentItem.Name), SystemFunctionType.none, false));
            }

            if (monster.hp > monster.HPMaxWithEquipment)//怪物扔药吃
            {
                monster.hp = monster.HPMaxWithEquipment;
            }
        }
    }



}
