/*
 * Runs forging and dissolving of bag items, plus the item info panel and title-to-play transitions
 * around them. ItemAddProgress does the core work. It charges or grants bag energy and writes the
 * progress and level returned by the item library. It also shows text bullets and particle
 * effects, adds bag experience on a level gain and removes an item dissolved to level zero.
 * TryDissolve and Dissolve call it with a negative strength. Displayed numbers are not set
 * directly: the update methods queue (value, max) pairs in GameStatus lists, and
 * CheckNumAndBarChange eases each bar toward the head of its queue and then pops it. Panels and
 * curtains animate in coroutines started by name, so each start first stops any running copy.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;


public partial class COPanelList : MonoBehaviour
{
    #region  ============================锻造熔解行为==============================

    /// <summary>
    /// A positive forgeAtk forges and a negative one dissolves. Returns -1 when a forge lacks
    /// energy and 1 when the item dropped to level zero and was removed. Returns 2 when a dissolve
    /// ends the session, either at the target dissolve level or at the abyss floor for crystals and
    /// potions. Returns 0 otherwise. isAuto sends level text to the item's own cell and refreshes
    /// that cell. isMute suppresses text, effects and display refreshes. A maxLv or minLv of -1
    /// asks for the defaults below.
    /// </summary>
    int ItemAddProgress(int addPositionId, int forgeAtk, bool isAuto = false, bool isMute = false, bool isBite = false, int maxLv = -1, int minLv = -1)
    {
        // Order ids index the item list from 1, hence every orderId - 1.
        int orderId = GameSlot.dataBag.GetItemOrderId(addPositionId);
        int lvBeforeAdd = GameSlot.dataBag.item[orderId - 1].lv;//forge前的lv
        int progress = GameSlot.dataBag.item[orderId - 1].exp;//forge前的progress值
        int progressBorderValue = GameSlot.dataBag.item[orderId - 1].exp;

        // Items carrying generatePotion or copyItem get a default floor of 1 instead of 0, except
        // on a bite.
        bool isCrystalOrPotion = GameSlot.dataBag.item[orderId - 1].AttriTypeList.Contains(AttributeType.generatePotion) || GameSlot.dataBag.item[orderId - 1].AttriTypeList.Contains(AttributeType.copyItem);

        if (maxLv == -1)
        {
            // The default cap is ten levels per bag level, e.g. bag level 3 gives maxLv 30.
            maxLv = GameSlot.dataBag.bagLevel * 10;
        }
        if (minLv == -1)
        {
            if (isCrystalOrPotion) { if (isBite) { minLv = 0; } else { minLv = 1; } } else { minLv = 0; }
        }

        // The check runs before any state is touched, so a failed forge changes nothing. The error
        // text only appears for a manual forge.
        if (forgeAtk > 0 && GameSlot.dataBag.BagEnergy < forgeAtk)
        {
            if (!isAuto) SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SentenceBank.GetStr("error_notenouphenergy", ""), 39, new Color(0.7f, 0.2f, 0.2f), this.forgeErrorPosition, "error_notenouphenergy", 0.5f, true));
            return -1;
        }

        // All later effects come from this result: overflow, getEnergy, progress, level and
        // getExp.
        ItemNewData itemNewData = MapDataLib.mdItemLib.GetNewItemData(lvBeforeAdd, progressBorderValue, forgeAtk, maxLv, minLv);

        //通过物品的lv与exp算出ForgeEnergy或Dissolve的获得值
        if (forgeAtk > 0)
        {
            // The overflow reported by the library is taken off the cost. For example, forgeAtk 10
            // with overflow 3 lowers energy by 7.
            BagAddEnergy(-(forgeAtk - itemNewData.overflow), isMute);
        }
        else
        {
            // A dissolve grants getEnergy to the bag, while a bite grants nothing.
            if (!isBite) BagAddEnergy(itemNewData.getEnergy, isMute);
        }

        // Progress is written here for every outcome, but the level is written only in the
        // branches below where it changed.
        GameSlot.dataBag.item[orderId - 1].exp = itemNewData.progress;

        // Random offset within ±150 x and ±270 y, shared by both dissolve particle effects below.
        Vector3 dropEffectPosition = new Vector3(UnityEngine.Random.Range(-150, 150), UnityEngine.Random.Range(-270, 270), 0);

        if (!isAuto && !isMute)
        {
            if (forgeAtk > 0)
            {
                if (GameSlot.isForgeEffectOn) GameStatus.itemPanelEffectList.Add(new ItemPanelEffect(ParticleEffectsType.forge, 1f, Vector3.zero));

                GameSound.PlayForgeSoundByMode(1, 1);
                // The text shows the full forgeAtk, not the net energy cost after overflow.
                SuperTextBullet.superTextBulletList.Add(new SuperTextBullet("+" + forgeAtk, 39, new Color(0.2f, 0.5f, 0.2f), this.forgeResultPosition, "", 0.5f));
            }
            else
            {
                if (GameSlot.isForgeEffectOn) GameStatus.itemPanelEffectList.Add(new ItemPanelEffect(ParticleEffectsType.dissolve, 1f, dropEffectPosition));
                GameSound.PlayForgeSoundByMode(1, 2);
                // forgeAtk is negative here, so ToString already carries the minus sign.
                SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SuperTextBulletType.drop, forgeAtk.ToString(), 39, new Color(0.2f, 0.5f, 0.2f), this.forgeResultPosition, "", 0.5f));
            }
        }
        //检查是不是有lvUp
        if (itemNewData.level > lvBeforeAdd)
        {
            if (!isMute)
            {
                //自动Forge的Lv提示Text显示在物品旁边，否则显示在itemReport那里
                string lvUpStr = SentenceBank.GetStr("lv", "") + "+" + (itemNewData.level - lvBeforeAdd);
                if (isAuto)
                {
                    SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(lvUpStr, 39, new Color(0.7f, 0.2f, 0.2f), this.bagCellBoardCanvas.cellCenterPosition[addPositionId - 1], "", 0.5f));
                }
                else
                {
                    SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(lvUpStr, 39, new Color(0.7f, 0.2f, 0.2f), this.itemLvUpReportPosition, "", 0.5f));

                    if (GameSlot.isForgeEffectOn) GameStatus.itemPanelEffectList.Add(new ItemPanelEffect(ParticleEffectsType.forge, 2f, Vector3.zero));
                }
            }

            // The level is stored before the bag gains experience. The gain is getExp scaled by
            // the total bonus percent and rounded, e.g. getExp 50 with bonus 20 gives
            // RoundToInt(50 * 120 / 100f) = 60.
            GameSlot.dataBag.item[orderId - 1].lv = itemNewData.level;
            //增经验
            BagAddExp(addPositionId, Mathf.RoundToInt(itemNewData.getExp * (100 + GameSlot.dataBag.GetTotalExpBonus()) / 100f), isAuto);
        }
        else if (itemNewData.level < lvBeforeAdd)
        {

            if (!isMute)
            {
                if (GameSlot.isForgeEffectOn) GameStatus.itemPanelEffectList.Add(new ItemPanelEffect(ParticleEffectsType.dissolve, 2f, dropEffectPosition));
            }

            //熔解至零级，移除物品
            if (itemNewData.level == 0)
            {
                // With no chosen position, or on a bite, the item at addPositionId is removed.
                // Otherwise the removed item is the one at the chosen position.
                if (GameSlot.dataBag.currentChoosedPositionId == 0 | isBite)
                {
                    this.RemoveItem(addPositionId);
                }
                else
                {
                    this.RemoveItem(GameSlot.dataBag.currentChoosedPositionId);
                }

                // The panel is closed because its item no longer exists, and no further refresh
                // runs after the return.
                this.CloseInfoPanel();
                return 1;
            }
            else
            {
                GameSlot.dataBag.item[orderId - 1].lv = itemNewData.level;

                if (!isMute)
                {
                    SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SuperTextBulletType.drop, SentenceBank.GetStr("lv", "") + "-" + (lvBeforeAdd - itemNewData.level), 39, new Color(0.7f, 0.2f, 0.2f), this.itemLvUpReportPosition, "", 0.5f));
                }
                // This compares the level before this step, not the new one. For example, with
                // targetDissolveLv 5, a drop from 5 to 4 closes the panel and returns 2.
                if (lvBeforeAdd <= GameSlot.targetDissolveLv)
                {
                    UpdateCurrentItemValue();
                    this.CloseInfoPanel();
                    return 2;
                }
            }
        }

        // This floor rule applies only in abyss mode, only to crystal or potion items, and only to
        // a non-bite dissolve. It stops the session with a message box when the new level equals
        // minLv.
        if (itemNewData.level == minLv)
        {
            if (isCrystalOrPotion)
            {
                if (GameStatus.CurrentPlayMode == PlayMode.abyss)
                {
                    if (!isBite)
                    {
                        if (forgeAtk < 0)
                        {
                            UpdateCurrentItemValue();
                            COMsgbox.newMsgBoxList.Add(new MsgBox(SentenceBank.GetStr("dissolve_disappear_high_crystal_ban_title", ""), SentenceBank.GetStr("dissolve_disappear_high_crystal_ban_desc", ""), SystemFunctionType.none, false));
                            this.CloseInfoPanel();
                            return 2;
                        }
                    }
                }
            }
        }

        // An auto step refreshes its own cell. A manual unmuted step refreshes the chosen item. A
        // muted manual step refreshes neither.
        if (isAuto) this.UpdateCurrentItemValue(addPositionId);
        else if (!isMute) this.UpdateCurrentItemValue();

        if (!isMute) this.UpdateCurrentBagValue();

        return 0;

    }
    /// <summary>
    /// At MaxLevel no experience is added and no effect plays. A positive pId starts the flow
    /// effect at that cell, while 0 uses the default start position.
    /// </summary>
    void BagAddExp(int pId, int expValue, bool isAuto)
    {
        if (GameSlot.dataBag.bagLevel < GameSlot.dataBag.MaxLevel)
        {
            GameSlot.dataBag.BagExp += expValue;

            if (isAuto)
            {
                AddExpFlowEffect(pId);
            }
            else
            {
                AddExpFlowEffect(0);

            }
        }
    }
    /// <summary>
    /// Energy changes even when muted, and no bound is applied here. A zero value returns before
    /// the bag display refresh.
    /// </summary>
    void BagAddEnergy(int value, bool isMute = false)
    {
        GameSlot.dataBag.BagEnergy += value;

        if (!isMute)
        {
            if (value == 0) return;
            // Gains show as "+value". Losses show as a drop bullet whose text already carries the
            // minus sign from ToString.
            if (value > 0) SuperTextBullet.superTextBulletList.Add(new SuperTextBullet("+" + value, 32, new Color(0.7f, 0.7f, 0.3f), this.energyGotResultPosition, "", 0.5f));
            else SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SuperTextBulletType.drop, value.ToString(), 26, new Color(0.7f, 0.2f, 0.2f), this.energyGotResultPosition, "", 0.5f));
            UpdateCurrentBagValue();

        }

    }
    /// <summary>
    /// Four particles start at one point and are aimed one into each quadrant. Each axis offset is
    /// an int from 10 to 89, because the int Random.Range excludes its max.
    /// </summary>
    void AddExpFlowEffect(int pId)
    {
        Vector3[] effectVecs = new Vector3[4];
        Vector3 startPos = this.expGotFlowStartPosition;
        if (pId > 0)
        {
            // A cell center is offset by the board's local position so that the start lines up
            // with the other effect positions.
            startPos = this.bagCellBoardCanvas.cellCenterPosition[pId - 1] - this.bagCellBoard.transform.localPosition;
        }

        effectVecs[0] = startPos + new Vector3(UnityEngine.Random.Range(10, 90), UnityEngine.Random.Range(10, 90));
        effectVecs[1] = startPos + new Vector3(UnityEngine.Random.Range(10, 90), UnityEngine.Random.Range(10, 90) * -1);
        effectVecs[2] = startPos + new Vector3(UnityEngine.Random.Range(10, 90) * -1, UnityEngine.Random.Range(10, 90) * -1);
        effectVecs[3] = startPos + new Vector3(UnityEngine.Random.Range(10, 90) * -1, UnityEngine.Random.Range(10, 90));

        for (int i = 1; i <= 4; i++)
        {
            GameStatus.economyFlowEffectList.Add(
                new EconomyFlowEffect(startPos, effectVecs[i - 1], expGotResultPosition, new Color(UnityEngine.Random.Range(0.3f, 0.5f), UnityEngine.Random.Range(0.3f, 0.5f), UnityEngine.Random.Range(0.3f, 0.5f)))
            );
        }
    }

    /// <summary>
    /// Returns 1 without acting when the info panel is not open. Otherwise returns
    /// ItemAddProgress's result. The item lookup runs before that state check.
    /// </summary>
    int TryDissolve(bool isMute = false)
    {
        int posId = GameSlot.dataBag.currentChoosedPositionId;
        int orderId = GameSlot.dataBag.GetItemOrderId(posId);
        int lvBeforeAdd = GameSlot.dataBag.item[orderId - 1].lv;//forge前的lv
        if (GameStatus.CurrentSceneState != SceneState.playing_infopanel) return 1;

        // Strength is (forge attack bonus + 1) * 2, e.g. a bonus of 4 gives 10, passed on as -10.
        // TargetForgeLv and targetDissolveLv serve as the level cap and floor.
        int dissolveValue = (GameSlot.dataBag.GetTotalForgeAtkPlus() + 1) * 2;

        return ItemAddProgress(posId, -dissolveValue, false, isMute, false, GameSlot.TargetForgeLv, GameSlot.targetDissolveLv);
    }
    //现在的熔解是通过item熔解界面中的熔解按钮触发
    public void Dissolve()
    {
        // Same path as TryDissolve, but never muted and its result is discarded.
        if (GameStatus.CurrentSceneState != SceneState.playing_infopanel) return;
        int posId = GameSlot.dataBag.currentChoosedPositionId;
        int orderId = GameSlot.dataBag.GetItemOrderId(posId);
        int lvBeforeAdd = GameSlot.dataBag.item[orderId - 1].lv;//forge前的lv

        int dissolveValue = (GameSlot.dataBag.GetTotalForgeAtkPlus() + 1) * 2;

        ItemAddProgress(posId, -dissolveValue, false, false, false, GameSlot.TargetForgeLv, GameSlot.targetDissolveLv);
    }
    /// <summary>
    /// With autoPositionId 0 this refreshes the chosen item; otherwise it refreshes the item at
    /// that position. The cell icon is always updated. The info panel texts and progress bar are
    /// updated only when the refreshed position is the chosen one.
    /// </summary>
    void UpdateCurrentItemValue(int autoPositionId = 0)
    {
        int posId = 0;
        int itemLv;
        int itemOrderId = 0;

        if (autoPositionId > 0)
        {
            itemOrderId = GameSlot.dataBag.GetItemOrderId(autoPositionId);
        }
        else
        {
            itemOrderId = GameSlot.dataBag.CurrentChoosedOrderId;

        }

        // An out-of-range order id, such as after a removal, only refreshes the cell icon. Any
        // exception from that, such as position 0 indexing -1, is swallowed.
        if (itemOrderId < 1 || itemOrderId > GameSlot.dataBag.item.Count)
        {
            Debug.Log("item can't find");
            posId = autoPositionId > 0 ? autoPositionId : GameSlot.dataBag.currentChoosedPositionId;
            try
            {
                this.bagCellBoardCanvas.itemIconUnitList[posId - 1].UpdateItemId(0.5f);
            }
            catch
            {

            }
            return;
        }

        if (autoPositionId == 0)
        {
            posId = GameSlot.dataBag.currentChoosedPositionId;
            // A manual refresh assumes the chosen position is at least 1.
            this.bagCellBoardCanvas.itemIconUnitList[posId - 1].ChangeValue(posId);
        }
        else
        {
            this.bagCellBoardCanvas.itemIconUnitList[autoPositionId - 1].ChangeValue(autoPositionId);
            if (autoPositionId == GameSlot.dataBag.currentChoosedPositionId)
            {
                posId = GameSlot.dataBag.currentChoosedPositionId;
            }
        }
        //这种情况是pos为空，且没滑动过
        if (posId == 0) return;

        itemLv = GameSlot.dataBag.item[itemOrderId - 1].lv;

        itemNameText.text = GameSlot.dataBag.item[itemOrderId - 1].Name;

        itemLevelText.text = SentenceBank.GetStr("lv", "") + "\n" + itemLv;

        itemDescText.text = GameSlot.dataBag.item[itemOrderId - 1].Desc;

        // Queues (current exp, exp needed at this level) for CheckNumAndBarChange to animate the
        // item bar.
        GameStatus.targetItemProgressList.Add(new Vector2Int(GameSlot.dataBag.item[itemOrderId - 1].exp, MapDataLib.mdItemLib.GetExpNeedByLv(itemLv)));
    }
    void UpdateCurrentItemValue2(int pId)
    {

    }
    /// <summary>
    /// bagLevel starts at 1, so the level tables are read at bagLevel - 1. Energy is always queued.
    /// At MaxLevel the experience bar is collapsed and its text replaced rather than queued.
    /// </summary>
    void UpdateCurrentBagValue()
    {
        int bagLevel = GameSlot.dataBag.bagLevel;
        int bagEnergy = GameSlot.dataBag.BagEnergy;
        int bagExp = GameSlot.dataBag.BagExp;

        GameStatus.targetBagEnergyList.Add(new Vector2Int(bagEnergy, MapDataLib.mdBag.maxEnergy[bagLevel - 1]));

        if (bagLevel == GameSlot.dataBag.MaxLevel)
        {
            this.bagExpBar.transform.localScale = new Vector3(0, 1, 1);
            this.bagExpText.text = SentenceBank.GetStr("has_maxlv", "");

        }
        else
        {
            GameStatus.targetBagExpList.Add(new Vector2Int(bagExp, MapDataLib.mdBag.expNeed[bagLevel - 1]));
        }

        this.bagLvText.text = bagLevel.ToString();

    }
    /// <summary>
    /// Positions are translated to order ids before removal from the ordered item list.
    /// </summary>
    void RemoveItem(int removePositionId)
    {
        int orderId = GameSlot.dataBag.GetItemOrderId(removePositionId);
        GameSlot.dataBag.RemoveItemByOrder(orderId);

    }
    void CreatePotion(int pId, int lv)
    {

        // The new item takes the order slot computed for pId, with zero progress.
        int insertId = GameSlot.dataBag.GetInsertOrderId(pId);
        GameSlot.dataBag.AddItemByOrder(insertId, new DataItem(10, lv, 0, pId));
    }

    void CreateItem(int itemId, int pId, int lv, int exp = 0)
    {

        int insertId = GameSlot.dataBag.GetInsertOrderId(pId);
        GameSlot.dataBag.AddItemByOrder(insertId, new DataItem(itemId, lv, exp, pId));
    }

    void CreateCrystal(int id = 1)
    {
        // The cost equals the experience needed at level 1, and it is charged without an energy
        // check. The new item goes in at the chosen position at level 1.
        this.BagAddEnergy(-MapDataLib.mdItemLib.GetExpNeedByLv(1), false);
        int posId = GameSlot.dataBag.currentChoosedPositionId;

        int insertId = GameSlot.dataBag.GetInsertOrderId(posId);
        GameSlot.dataBag.AddItemByOrder(insertId, new DataItem(id, 1, 0, posId));
    }

    public void CloseInfoPanel()
    {
        // The bag display is refreshed on every call, even when no close follows.
        this.UpdateCurrentBagValue();
        // Each closing path stops both panel coroutines before restarting the close, so an opening
        // animation cannot fight it.
        if (GameStatus.CurrentSceneState != SceneState.playing_infopanel)
        {
            this.StopCoroutine("OpenInfoPanelCR");
            this.StopCoroutine("CloseInfoPanelCR");
            this.StartCoroutine("CloseInfoPanelCR");
            return;
        }
        if (GameSlot.itemInfoPanelState == ItemInfoPanelState.normal)
        {
            this.StopCoroutine("OpenInfoPanelCR");
            this.StopCoroutine("CloseInfoPanelCR");
            this.StartCoroutine("CloseInfoPanelCR");
            return;
        }
        // In an auto state with an item chosen, auto mode is exited first. States other than the
        // three checked here only get the bag refresh.
        if (GameSlot.itemInfoPanelState == ItemInfoPanelState.auto_forge || GameSlot.itemInfoPanelState == ItemInfoPanelState.auto_dissolve)
        {
            Debug.Log("???");
            if (GameSlot.dataBag.CurrentChoosedOrderId == 0)
            {
                this.StopCoroutine("OpenInfoPanelCR");
                this.StopCoroutine("CloseInfoPanelCR");
                this.StartCoroutine("CloseInfoPanelCR");
                return;
            }
            else
            {
                ExitAutoForgeDissovle();
                this.StopCoroutine("OpenInfoPanelCR");
                this.StopCoroutine("CloseInfoPanelCR");
                this.StartCoroutine("CloseInfoPanelCR");
                return;
            }
        }

    }

    IEnumerator CloseInfoPanelCR()
    {
        // The scene leaves the info panel state at once, so calls made during the animation
        // already see it closed.
        GameStatus.CurrentSceneState = SceneState.playing;


        Vector3 forgeTarget = new Vector3(-400, 120, 0);
        Vector3 dissolveTarget = new Vector3(400, 120, 0);

        this.itemInfoPanelExitBtn.transform.localScale = Vector3.zero;

        // Lerp with speed * deltaTime eases the panel toward its target without reaching it in
        // time, so the values are snapped after the loop.
        for (float t = 0; t <= transTime; t += Time.deltaTime)
        {
            if (GameSlot.dataBag.currentChoosedPositionId > 0)
            {
                this.infoPanel.transform.localPosition = Vector3.Lerp(this.infoPanel.transform.localPosition, this.bagCellBoardCanvas.cellCenterPosition[GameSlot.dataBag.currentChoosedPositionId - 1], this.info_panel_trans_speed1 * Time.deltaTime);
            }

            this.infoPanel.transform.localScale = Vector3.Lerp(this.infoPanel.transform.localScale, Vector3.zero, this.info_panel_trans_speed1 * Time.deltaTime);

            this.btnForgePanel.transform.localPosition = Vector3.Lerp(this.btnForgePanel.transform.localPosition, forgeTarget, this.info_panel_trans_speed1 * Time.deltaTime);
            this.btnDissolvePanel.transform.localPosition = Vector3.Lerp(this.btnDissolvePanel.transform.localPosition, dissolveTarget, this.info_panel_trans_speed1 * Time.deltaTime);

            this.btnForgePanelPic.transform.localPosition = Vector3.Lerp(this.btnForgePanelPic.transform.localPosition, Vector3.zero, this.info_panel_trans_speed1 * Time.deltaTime);
            this.btnDissolvePanelPic.transform.localPosition = Vector3.Lerp(this.btnDissolvePanelPic.transform.localPosition, Vector3.zero, this.info_panel_trans_speed1 * Time.deltaTime);
            this.btnAutoForgeToEndPanelPic.transform.localPosition = Vector3.Lerp(this.btnAutoForgeToEndPanelPic.transform.localPosition, Vector3.zero, this.info_panel_trans_speed1 * Time.deltaTime);
            this.btnAutoDissolveToEndPanelPic.transform.localPosition = Vector3.Lerp(this.btnAutoDissolveToEndPanelPic.transform.localPosition, Vector3.zero, this.info_panel_trans_speed1 * Time.deltaTime);

            yield return 0;
        }
        // With no chosen position, the first cell serves as the rest position.
        if (GameSlot.dataBag.currentChoosedPositionId >= 1)
            this.infoPanel.transform.localPosition = this.bagCellBoardCanvas.cellCenterPosition[GameSlot.dataBag.currentChoosedPositionId - 1];
        else
            this.infoPanel.transform.localPosition = this.bagCellBoardCanvas.cellCenterPosition[0];

        this.infoPanel.transform.localScale = Vector3.zero;
        this.btnForgePanel.transform.localPosition = forgeTarget;
        this.btnDissolvePanel.transform.localPosition = dissolveTarget;
    }
    void ExitAutoForgeDissovle()
    {
        // Only the button art animates back; the panel state returns to normal immediately, before
        // the coroutine finishes.
        this.StopCoroutine("ExitAutoForgeDissovleCR");
        this.StartCoroutine("ExitAutoForgeDissovleCR");
        GameSlot.itemInfoPanelState = ItemInfoPanelState.normal;
    }
    IEnumerator ExitAutoForgeDissovleCR()
    {
        for (float t = 0; t <= 0.5f; t += Time.deltaTime)
        {
            this.btnForgePanelPic.transform.localPosition = Vector3.Lerp(this.btnForgePanelPic.transform.localPosition, Vector3.zero, this.info_panel_trans_speed1 * Time.deltaTime);
            this.btnAutoForgeToEndPanelPic.transform.localPosition = Vector3.Lerp(this.btnAutoForgeToEndPanelPic.transform.localPosition, Vector3.zero, this.info_panel_trans_speed1 * Time.deltaTime);

            this.btnDissolvePanelPic.transform.localPosition = Vector3.Lerp(this.btnDissolvePanelPic.transform.localPosition, Vector3.zero, this.info_panel_trans_speed1 * Time.deltaTime);
            this.btnAutoDissolveToEndPanelPic.transform.localPosition = Vector3.Lerp(this.btnAutoDissolveToEndPanelPic.transform.localPosition, Vector3.zero, this.info_panel_trans_speed1 * Time.deltaTime);

            yield return 0;
        }
        this.btnForgePanelPic.transform.localPosition = Vector3.zero;
        this.btnAutoForgeToEndPanelPic.transform.localPosition = Vector3.zero;
        this.btnDissolvePanelPic.transform.localPosition = Vector3.zero;
        this.btnAutoDissolveToEndPanelPic.transform.localPosition = Vector3.zero;
    }

    void ResetTargetLvPanel(bool strongReset = false)
    {
        if (strongReset)
        {
            // A strong reset sets the target forge level to the item's current maximum. It then
            // clears firstOpenInfoPanel, so this happens on the first open only.
            GameSlot.TargetForgeLv = GameSlot.dataBag.CurrentItem.CurrentMaxLevel;
            CheckTargetLvLegal();
            firstOpenInfoPanel = false;
        }
        else
        {
            CheckTargetLvLegal();
        }
        UpdateTargetLvText();
    }


    void OpenInfoPanel()
    {
        // The open coroutine runs to its first yield inside StartCoroutine, so the scene state and
        // queued values are set before the target-level reset below.
        this.StopCoroutine("CloseInfoPanelCR");
        this.StopCoroutine("OpenInfoPanelCR");
        this.StartCoroutine("OpenInfoPanelCR");

        ResetTargetLvPanel(firstOpenInfoPanel);
    }

    /// <summary>
    /// Needs a chosen position of at least 1, because the panel starts from that cell's center.
    /// </summary>
    IEnumerator OpenInfoPanelCR()
    {
        GameStatus.CurrentSceneState = SceneState.playing_infopanel;
        GameSlot.itemInfoPanelState = ItemInfoPanelState.normal;


        this.UpdateCurrentItemValue();
        this.UpdateCurrentBagValue();

        Vector3 forgeTarget;
        // Without dissolve the forge button is centered; with it, forge sits at x -90 and dissolve
        // at 90.
        if (!GameSlot.IsOpenDissolve)
            forgeTarget = new Vector3(0, 120, 0);
        else
            forgeTarget = new Vector3(-90, 120, 0);

        Vector3 dissolveTarget = new Vector3(90, 120, 0);

        this.itemInfoPanelExitBtn.transform.localScale = Vector3.one;
        this.infoPanel.transform.localPosition = this.bagCellBoardCanvas.cellCenterPosition[GameSlot.dataBag.currentChoosedPositionId - 1];
        this.infoPanel.transform.localScale = Vector3.zero;

        for (float t = 0; t <= transTime; t += Time.deltaTime)
        {
            this.infoPanel.transform.localPosition = Vector3.Lerp(this.infoPanel.transform.localPosition, new Vector3(0, -90, 0), this.info_panel_trans_speed1 * Time.deltaTime);
            this.infoPanel.transform.localScale = Vector3.Lerp(this.infoPanel.transform.localScale, Vector3.one, this.info_panel_trans_speed1 * Time.deltaTime);

            this.btnForgePanel.transform.localPosition = Vector3.Lerp(this.btnForgePanel.transform.localPosition, forgeTarget, this.info_panel_trans_speed1 * Time.deltaTime);
            this.btnDissolvePanel.transform.localPosition = Vector3.Lerp(this.btnDissolvePanel.transform.localPosition, dissolveTarget, this.info_panel_trans_speed1 * Time.deltaTime);

            yield return 0;
        }
        this.infoPanel.transform.localPosition = new Vector3(0, -90, 0);
        this.infoPanel.transform.localScale = Vector3.one;
        this.btnForgePanel.transform.localPosition = forgeTarget;
        this.btnDissolvePanel.transform.localPosition = dissolveTarget;
    }

    /// <summary>
    /// Each queue is eased toward x / y of its head entry. The blend factor is min(1, speed *
    /// deltaTime * queue length), so a longer queue moves faster. Within 0.001 of the target, the
    /// exact text is shown and the entry is popped.
    /// </summary>
    void CheckNumAndBarChange()
    {

        #region item值
        if (GameStatus.targetItemProgressList.Count > 0)
        {
            if (Mathf.Abs(itemProgressBar.transform.localScale.x - GameStatus.targetItemProgressList[0].x * 1f / GameStatus.targetItemProgressList[0].y) > 0.001f)
            {
                // The text shows the value implied by the current bar scale. For example, energy
                // 30/120 targets scale 0.25, and a scale of 0.2 reads as 24/120.
                itemProgressBar.transform.localScale = Vector3.Lerp(itemProgressBar.transform.localScale, new Vector3(GameStatus.targetItemProgressList[0].x * 1f / GameStatus.targetItemProgressList[0].y, 1f, 1f), Mathf.Min(1f, bar_trans_speed * Time.deltaTime * GameStatus.targetItemProgressList.Count));
                int shownValue = Mathf.RoundToInt(itemProgressBar.transform.localScale.x * GameStatus.targetItemProgressList[0].y);
                int maxValue = GameStatus.targetItemProgressList[0].y;
                itemProgressValueText.text = shownValue + "/" + maxValue;
            }
            else
            {
                // The item bar is not snapped on pop, unlike the energy and experience bars below.
                itemProgressValueText.text = GameStatus.targetItemProgressList[0].x + "/" + GameStatus.targetItemProgressList[0].y;
                GameStatus.targetItemProgressList.RemoveAt(0);
            }
        }
        #endregion

        #region 背包值

        if (GameStatus.targetBagEnergyList.Count > 0)
        {
            if (Mathf.Abs(bagEnergyBar.transform.localScale.x - GameStatus.targetBagEnergyList[0].x * 1f / GameStatus.targetBagEnergyList[0].y) > 0.001f)
            {
                bagEnergyBar.transform.localScale = Vector3.Lerp(bagEnergyBar.transform.localScale, new Vector3(GameStatus.targetBagEnergyList[0].x * 1f / GameStatus.targetBagEnergyList[0].y, 1f, 1f), Mathf.Min(1f, bar_trans_speed * Time.deltaTime * GameStatus.targetBagEnergyList.Count));
                int shownValue = Mathf.RoundToInt(bagEnergyBar.transform.localScale.x * GameStatus.targetBagEnergyList[0].y);
                int maxValue = GameStatus.targetBagEnergyList[0].y;
                bagEnergyText.text = shownValue + "/" + maxValue;
            }
            else
            {
                bagEnergyBar.transform.localScale = new Vector3(GameStatus.targetBagEnergyList[0].x * 1f / GameStatus.targetBagEnergyList[0].y, 1f, 1f);
                bagEnergyText.text = GameStatus.targetBagEnergyList[0].x + "/" + GameStatus.targetBagEnergyList[0].y;
                GameStatus.targetBagEnergyList.RemoveAt(0);
            }
        }
        if (GameStatus.targetBagExpList.Count > 0)
        {
            if (Mathf.Abs(bagExpBar.transform.localScale.x - GameStatus.targetBagExpList[0].x * 1f / GameStatus.targetBagExpList[0].y) > 0.001f)
            {
                bagExpBar.transform.localScale = Vector3.Lerp(bagExpBar.transform.localScale, new Vector3(GameStatus.targetBagExpList[0].x * 1f / GameStatus.targetBagExpList[0].y, 1f, 1f), Mathf.Min(1f, bar_trans_speed * Time.deltaTime * GameStatus.targetBagExpList.Count));
                int shownValue = Mathf.RoundToInt(bagExpBar.transform.localScale.x * GameStatus.targetBagExpList[0].y);
                int maxValue = GameStatus.targetBagExpList[0].y;
                bagExpText.text = shownValue + "/" + maxValue;
            }
            else
            {
                bagExpBar.transform.localScale = new Vector3(GameStatus.targetBagExpList[0].x * 1f / GameStatus.targetBagExpList[0].y, 1f, 1f);
                bagExpText.text = GameStatus.targetBagExpList[0].x + "/" + GameStatus.targetBagExpList[0].y;
                GameStatus.targetBagExpList.RemoveAt(0);
            }
        }
        #endregion

    }

    public void FromTitleToPlaying_newgame()
    {
        // Starting is only allowed from the title or the mode list while no message box is up.
        // Data is reset before the transition begins.
        if (GameStatus.CurrentSceneState == SceneState.title && !COMsgbox.IsMsgBoxOn)
        {

            GameSlot.InitData();

            this.StopCoroutine("FromTitleToPlayingIn");
            this.StartCoroutine("FromTitleToPlayingIn", true);
        }
        else if (GameStatus.CurrentSceneState == SceneState.title_modeList && !COMsgbox.IsMsgBoxOn)
        {
            GameSlot.InitData();

            // From the mode list, the list is closed alongside the transition.
            this.StopCoroutine("CloseModeListCR");
            this.StartCoroutine("CloseModeListCR");
            this.StopCoroutine("FromTitleToPlayingIn");

            this.StartCoroutine("FromTitleToPlayingIn", true);



        }

    }

    public void ShowModeList()
    {

    }

    /// <summary>
    /// Fades the black curtain in at speedScale per second, holds for 0.25 s regardless of
    /// speedScale, fades out, then collapses it. For example, speedScale 2 gives 0.5 s in, 0.25 s
    /// hold and 0.5 s out.
    /// </summary>
    IEnumerator CurtainInOut(float speedScale = 1)
    {
        this.imageCurtain.color = new Color(0, 0, 0, 0);
        this.curtain.transform.localScale = new Vector3(1, 1, 1);
        for (float t = 0; t <= 1f; t += Time.deltaTime * speedScale)
        {
            this.imageCurtain.color = new Color(0, 0, 0, t);
            yield return 0;

        }

        this.imageCurtain.color = new Color(0, 0, 0, 1);

        for (float t = 0; t <= 0.25f; t += Time.deltaTime)
        {

            yield return 0;

        }

        for (float t = 1; t >= 0f; t -= Time.deltaTime * speedScale)
        {
            this.imageCurtain.color = new Color(0, 0, 0, t);
            yield return 0;

        }
        this.imageCurtain.color = new Color(0, 0, 0, 0);
        this.curtain.transform.localScale = new Vector3(0, 1, 1);
    }

    IEnumerator CurtainLeafInOut()
    {
        this.imageCurtain.color = new Color(0, 0, 0, 0);
        this.curtain.transform.localScale = new Vector3(1, 1, 1);
        // Spawns a 10 by 17 grid of 170 leaves, each randomly one of the first two leaf prefabs.
        // Base x runs from -1020 to -300 and y from -440 to 440, each with -20 to 19 jitter. Each
        // leaf is sent moving right. They are kept in leavesInTitle and not destroyed here.
        for (int i = -6; i <= 3; i++)
        {
            for (int j = -8; j <= 8; j++)
            {
                this.leavesInTitle.Add(Instantiate(this.leaf[UnityEngine.Random.Range(0, 2)], this.effectsCurtain.transform));
                this.leavesInTitle[this.leavesInTitle.Count - 1].transform.localPosition = new Vector3(i * 80 + UnityEngine.Random.Range(-20, 20) - 540, j * 55 + UnityEngine.Random.Range(-20, 20), 0);
                this.leavesInTitle[this.leavesInTitle.Count - 1].transform.localRotation = Quaternion.Euler(0, 0, UnityEngine.Random.Range(-30, 30));
                this.leavesInTitle[this.leavesInTitle.Count - 1].GetComponent<TurningLeafUnit>().startLeaf(UnityEngine.Random.Range(0, 180), new Vector3(660 + UnityEngine.Random.Range(0, 300), 0, 0), 3f, LeafTurningType.moveToRight);
            }
        }
        // Over one second the play view slides from x -540 to 0 while the title slides from 0 to
        // 540. The title is then collapsed and both views reset to 0.
        for (float t = 0; t <= 1f; t += Time.deltaTime)
        {
            playing.transform.localPosition = new Vector3(-540 + 540 * t, 0, 0);
            title.transform.localPosition = new Vector3(540 * t, 0, 0);
            yield return 0;
        }

        this.title.transform.localScale = new Vector3(0, 1, 1);
        title.transform.localPosition = new Vector3(0, 0, 0);
        playing.transform.localPosition = new Vector3(0, 0, 0);
        this.curtain.transform.localScale = new Vector3(0, 1, 1);
    }
    #endregion


}
