/*
 * Runs the abyss mode screens: the per-frame fight loop, the hero and enemy stat and buff
 * displays, stage and monster progress, the pause and hero-info overlays, the mode-choose and
 * ranking-list transitions, starting or resuming a run, and a survey page. All run data lives in
 * GameSlot.dataBag and the screen state in GameStatus.CurrentSceneState, which many public entry
 * points check before acting. Monster arrival is gated by dataBag.monsterWaitCD: while it is
 * positive the enemy side stays blank, and when UpdateAbyssFight counts it past zero the
 * nextMonster built by LoadNextMonsterForPreview becomes the active monster. A beaten monster
 * leads through AbyssNextMonster to the next monster, the shop, the next stage or the result.
 * Animations are coroutines started by name, each stopped before it is restarted so only one copy
 * runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public partial class COPanelList : MonoBehaviour
{
    /// <summary>
    /// Refreshes the hero's status slots: two debuff slots, the erosion-defence slot and up to
    /// three buff slots. A slot is shown or hidden by setting its scale to one or zero, and its bar
    /// is a horizontal scale of ExpPct, so ExpPct 0.25 draws a quarter-width bar. Only visibility,
    /// bar widths, level numbers and colours are set here; buff icon sprites are set by
    /// UpdateAbyssBuffsIcon.
    /// </summary>
    private void UpdateAbyssHeroBuffs()
    {
        //debuff
        for (int i = 1; i <= 2; i++)
        {
            // A debuff whose level is 0 counts as absent and its slot is hidden; the 1-based loop
            // counter maps slot i - 1 to debuff[i - 1].
            if (GameSlot.dataBag.hero.debuff[i - 1].lv > 0)
            {
                //show
                heroDebuffs[i - 1].transform.localScale = Vector3.one;
                heroDebuffsBar[i - 1].transform.localScale = new Vector3(GameSlot.dataBag.hero.debuff[i - 1].ExpPct, 1, 1);
                heroDebuffsLvText[i - 1].text = GameSlot.dataBag.hero.debuff[i - 1].lv.ToString();
            }
            else
            {
                //hide
                heroDebuffs[i - 1].transform.localScale = Vector3.zero;
            }
        }
        if (GameSlot.dataBag.hero.erosionDefence.lv > 0)
        {
            //show
            heroErosionDef.transform.localScale = Vector3.one;
            heroErosionDefBar.transform.localScale = new Vector3(GameSlot.dataBag.hero.erosionDefence.ExpPct, 1, 1);
            heroErosionDefLvText.text = GameSlot.dataBag.hero.erosionDefence.lv.ToString();
        }
        else
        {
            //hide
            heroErosionDef.transform.localScale = Vector3.zero;
        }
        //buff

        int buffNum = GameSlot.dataBag.hero.buff.Count;
        // Buffs fill the first buffNum slots in list order and the following loop hides the rest
        // of the three slots; with two buffs, slots 0 and 1 show and slot 2 is hidden.
        for (int i = 1; i <= buffNum; i++)
        {
            //show
            heroBuffs[i - 1].transform.localScale = Vector3.one;
            heroBuffsBar[i - 1].transform.localScale = new Vector3(GameSlot.dataBag.hero.buff[i - 1].ExpPct, 1, 1);
            heroBuffsLvText[i - 1].text = GameSlot.dataBag.hero.buff[i - 1].lv.ToString();
            int theId = GameSlot.dataBag.hero.buff[i - 1].id;
            // Buff ids are 1-based into the item table, so id 5 reads item[4]; that item's colours
            // tint the level number and the bar image.
            Color numColor = MapDataLib.mdItemLib.item[theId - 1].numColor;
            Color barColor = MapDataLib.mdItemLib.item[theId - 1].barColor;
            heroBuffsLvText[i - 1].color = numColor;
            heroBuffsBarImage[i - 1].color = barColor;
        }
        // With three buffs this loop does nothing; with none it hides all three slots.
        for (int i = buffNum + 1; i <= 3; i++)
        {
            //hide
            heroBuffs[i - 1].transform.localScale = Vector3.zero;
        }
    }
    /// <summary>
    /// Same steps as UpdateAbyssHeroBuffs, applied to the current monster and the monster-side slot
    /// arrays. UpdateAbyssBasicValue calls it only once monsterWaitCD is zero or below, so it reads
    /// the arrived monster rather than the waiting preview.
    /// </summary>
    private void UpdateAbyssMonsterBuffs()
    {
        //debuff
        for (int i = 1; i <= 2; i++)
        {
            if (GameSlot.dataBag.monster.debuff[i - 1].lv > 0)
            {
                //show
                monsterDebuffs[i - 1].transform.localScale = Vector3.one;
                monsterDebuffsBar[i - 1].transform.localScale = new Vector3(GameSlot.dataBag.monster.debuff[i - 1].ExpPct, 1, 1);
                monsterDebuffsLvText[i - 1].text = GameSlot.dataBag.monster.debuff[i - 1].lv.ToString();
            }
            else
            {
                //hide
                monsterDebuffs[i - 1].transform.localScale = Vector3.zero;
            }
        }
        if (GameSlot.dataBag.monster.erosionDefence.lv > 0)
        {
            //show
            monsterErosionDef.transform.localScale = Vector3.one;
            monsterErosionDefBar.transform.localScale = new Vector3(GameSlot.dataBag.monster.erosionDefence.ExpPct, 1, 1);
            monsterErosionDefLvText.text = GameSlot.dataBag.monster.erosionDefence.lv.ToString();
        }
        else
        {
            //hide
            monsterErosionDef.transform.localScale = Vector3.zero;
        }
        //buff

        int buffNum = GameSlot.dataBag.monster.buff.Count;
        for (int i = 1; i <= buffNum; i++)
        {
            //show
            monsterBuffs[i - 1].transform.localScale = Vector3.one;
            monsterBuffsBar[i - 1].transform.localScale = new Vector3(GameSlot.dataBag.monster.buff[i - 1].ExpPct, 1, 1);
            monsterBuffsLvText[i - 1].text = GameSlot.dataBag.monster.buff[i - 1].lv.ToString();
            int theId = GameSlot.dataBag.monster.buff[i - 1].id;
            Color numColor = MapDataLib.mdItemLib.item[theId - 1].numColor;
            Color barColor = MapDataLib.mdItemLib.item[theId - 1].barColor;
            monsterBuffsLvText[i - 1].color = numColor;
            monsterBuffsBarImage[i - 1].color = barColor;
        }
        for (int i = buffNum + 1; i <= 3; i++)
        {
            //hide
            monsterBuffs[i - 1].transform.localScale = Vector3.zero;
        }
    }
    /// <summary>
    /// Sets the buff icon sprites, which the UpdateAbyss*Buffs methods leave alone, and repeats the
    /// same show/hide of buff slots. The monster side is only touched once the monster has arrived;
    /// before that its slots keep the hidden state ClearMonsterBuffsIcon gave them.
    /// </summary>
    private void UpdateAbyssBuffsIcon()
    {
        int buffNum = GameSlot.dataBag.hero.buff.Count;
        for (int i = 1; i <= buffNum; i++)
        {
            //show
            heroBuffs[i - 1].transform.localScale = Vector3.one;
            // Each icon becomes a new Sprite cut from the 112 by 112 region at the texture's
            // lower-left corner with a centred pivot; the buff id is 1-based into the item table.
            Texture2D theIconText2D = MapDataLib.mdItemLib.item[GameSlot.dataBag.hero.buff[i - 1].id - 1].pic;
            heroBuffsIconImage[i - 1].sprite = Sprite.Create(theIconText2D, new Rect(0, 0, 112, 112), new Vector2(0.5f, 0.5f));
        }
        for (int i = buffNum + 1; i <= 3; i++)
        {
            //hide
            heroBuffs[i - 1].transform.localScale = Vector3.zero;
        }
        if (GameSlot.dataBag.monsterWaitCD <= 0)
        {
            buffNum = GameSlot.dataBag.monster.buff.Count;
            for (int i = 1; i <= buffNum; i++)
            {
                //show
                monsterBuffs[i - 1].transform.localScale = Vector3.one;
                Texture2D theIconText2D = MapDataLib.mdItemLib.item[GameSlot.dataBag.monster.buff[i - 1].id - 1].pic;
                monsterBuffsIconImage[i - 1].sprite = Sprite.Create(theIconText2D, new Rect(0, 0, 112, 112), new Vector2(0.5f, 0.5f));
            }
            for (int i = buffNum + 1; i <= 3; i++)
            {
                //hide
                monsterBuffs[i - 1].transform.localScale = Vector3.zero;
            }
        }
    }
    /// <summary>
    /// Hides every monster status slot (three buffs, two debuffs and erosion defence) by zero
    /// scale, so nothing from the previous monster stays visible while the next one is waiting.
    /// </summary>
    private void ClearMonsterBuffsIcon()
    {
        for (int i = 1; i <= 3; i++)
        {
            monsterBuffs[i - 1].transform.localScale = Vector3.zero;
        }
        for (int i = 1; i <= 2; i++)
        {
            monsterDebuffs[i - 1].transform.localScale = Vector3.zero;
        }
        monsterErosionDef.transform.localScale = Vector3.zero;
    }
    /// <summary>
    /// Writes the hero's name, HP, attack and experience bar and refreshes its buffs, then does the
    /// same for the monster only if it has arrived; while it waits, the enemy texts are emptied and
    /// its slots hidden.
    /// </summary>
    private void UpdateAbyssBasicValue()
    {
        abyss_name_self_text.text = GameSlot.dataBag.hero.NameWithLv;
        // HP shows as current over equipment-adjusted maximum: hp 30 with HPMaxWithEquipment 120
        // reads "30/120".
        abyss_hp_self_text.text = GameSlot.dataBag.hero.hp + "/" + GameSlot.dataBag.hero.HPMaxWithEquipment;
        abyss_atk_self_text.text = GameSlot.dataBag.hero.ATKWithLowHPBonus.ToString();
        abyss_expbar_self.transform.localScale = new Vector3(GameSlot.dataBag.hero.ExpPct, 1, 1);
        UpdateAbyssHeroBuffs();
        if (GameSlot.dataBag.monsterWaitCD <= 0)
        {
            abyss_name_enemy_text.text = GameSlot.dataBag.monster.NameWithLv;
            abyss_hp_enemy_text.text = GameSlot.dataBag.monster.hp + "/" + GameSlot.dataBag.monster.HPMaxWithEquipment;
            abyss_atk_enemy_text.text = GameSlot.dataBag.monster.ATKWithLowHPBonus.ToString();
            UpdateAbyssMonsterBuffs();
        }
        else
        {
            abyss_name_enemy_text.text = "";
            abyss_hp_enemy_text.text = "";
            abyss_atk_enemy_text.text = "";
            ClearMonsterBuffsIcon();
        }
    }
    /// <summary>
    /// Per-frame abyss fight step. Order matters: the wait countdown runs first so a monster
    /// arriving this frame is installed before dataBag.UpdateAbyssFight, and the death checks
    /// follow the fight step so they see this frame's damage. The hero's death is tested first, so
    /// if both reach zero HP in the same frame the run ends and the monster is not counted as
    /// beaten.
    /// </summary>
    private void UpdateAbyssFight()
    {
        //等待中的怪物倒计时，到时出现
        if (GameSlot.dataBag.monsterWaitCD > 0)
        {
            // The wait drops by the frame time, so a 3-second wait lasts about 180 frames at 60
            // fps; it can end slightly below zero, which every check here treats as arrived.
            GameSlot.dataBag.monsterWaitCD -= Time.deltaTime;
            if (GameSlot.dataBag.monsterWaitCD <= 0)
            {
                // The preview built earlier becomes the active monster; its portrait is loaded and
                // made opaque, since it was kept at alpha 0 while waiting, and texts and icons are
                // refreshed.
                GameSlot.dataBag.monster = GameSlot.dataBag.nextMonster;
                LoadAbyssEnemyRolePic(GameSlot.dataBag.monster.id);
                enemyBodyImage.color = Color.white;
                UpdateAbyssBasicValue();
                UpdateAbyssBuffsIcon();
            }
        }
        GameSlot.dataBag.UpdateAbyssFight();
        UpdateAbyssRoleCDBar();
        if (GameSlot.dataBag.hero.hp <= 0)
        {
            //英雄死亡，结算
            GameStatus.CurrentSceneState = SceneState.transing;
            // The state leaves playing before the result order is queued, so PausePlayingInAbyss,
            // AbyssOpenHeroInfoPanel and CheckShakeSuckWater, which require playing, stop acting
            // on this run.
            GameSlot.AddSystemOrderFunction(SystemFunctionType.GetResultAndExitAbyss);
        }
        else if (GameSlot.dataBag.monsterWaitCD <= 0 && GameSlot.dataBag.monster.hp <= 0)
        {
            //怪物死亡：经验、击败次数、掉落，然后下一个怪物
            GameSlot.dataBag.currentExpGot += Mathf.RoundToInt(GameSlot.dataBag.CurrentAddExp * (1 + GameSlot.dataBag.hero.AbyssExpBonus / 100f));
            // The experience added just above scales CurrentAddExp by the hero's percentage bonus
            // and rounds: 50 exp with AbyssExpBonus 20 gives round(50 × 1.2) = 60. The beat is
            // then recorded under the monster's id.
            GameSlot.AddAbyssHeroBeatCount(GameSlot.dataBag.monster.id);
            // Drops are rolled once with the hero's basic drop rate; each one is queued as an
            // abyssMonsterDropAfterTake order carrying its id, level and exp instead of being put
            // in the bag here.
            List<DataItem> dropList = GameSlot.dataBag.monster.GetDropList(DropItemType.normal, GameSlot.dataBag.hero.BasicDropRate);
            for (int i = 1; i <= dropList.Count; i++)
            {
                GameSlot.AddSystemOrderFunction(SystemFunctionType.abyssMonsterDropAfterTake, new int[] { dropList[i - 1].id, dropList[i - 1].lv, dropList[i - 1].exp });
            }
            // The drop scroll effect fades in only when something dropped, and is told how many
            // items.
            if (dropList.Count > 0)
            {
                GameSlot.dataBag.FadeDropScroll(dropList.Count);
            }
            // AbyssNextMonster either starts the next monster's wait, opens the shop, moves to the
            // next stage or ends the run on the last stage.
            AbyssNextMonster();
        }
    }
    /// <summary>
    /// Shows the elapsed round time and, while a monster waits, its countdown in the stage's
    /// countdown colour; otherwise the countdown text is emptied.
    /// </summary>
    private void UpdateAbyssTimeHint()
    {
        abyss_roundTime_hint_text.text = MyStrFunc.GetRecordTimeByFloat(GameSlot.dataBag.currentAbyssRoundTime);
        if (GameSlot.dataBag.monsterWaitCD > 0)
        {
            abyss_countDown_text.color = GameSlot.dataBag.CurrentAbyssStage.CountDownFontColor;
            // Rounding up means 2.3 seconds left shows 3 and the text never reads 0 while the
            // monster is still waiting.
            abyss_countDown_text.text = Mathf.CeilToInt(GameSlot.dataBag.monsterWaitCD).ToString();
        }
        else
        {
            abyss_countDown_text.text = "";
        }
    }
    /// <summary>
    /// Fills the attack-charge bars as attackCD / AttackDelta, capped at 1: attackCD 0.6 with
    /// AttackDelta 1.2 gives half width. The enemy bar is flattened to zero width while no monster
    /// is present.
    /// </summary>
    private void UpdateAbyssRoleCDBar()
    {
        abyss_cdbar_self.transform.localScale = new Vector3(Mathf.Min(1f, GameSlot.dataBag.hero.attackCD / GameSlot.dataBag.hero.AttackDelta), 1, 1);
        if (GameSlot.dataBag.monsterWaitCD <= 0)
        {
            abyss_cdbar_enemy.transform.localScale = new Vector3(Mathf.Min(1f, GameSlot.dataBag.monster.attackCD / GameSlot.dataBag.monster.AttackDelta), 1, 1);
        }
        else
        {
            abyss_cdbar_enemy.transform.localScale = new Vector3(0, 1, 1);
        }
    }

    /// <summary>
    /// Turns the stage's rain pool into bag item 36 when the device is shaken or
    /// TrySuckWaterWithOutShake was called, but only while playing in abyss mode. An attempt with
    /// enough water, whether it succeeds or is blocked by a full bag, starts a 10-second
    /// COWeather.shakeCD; during it, shakes and button presses are consumed and ignored while the
    /// cooldown runs down.
    /// </summary>
    private void CheckShakeSuckWater()
    {
        if (GameStatus.CurrentSceneState == SceneState.playing && GameStatus.CurrentPlayMode == PlayMode.abyss)
        {
            if (COWeather.shakeCD < 0.01f)
            {
                // Input.acceleration is measured in g, so a magnitude above 2 needs more than
                // twice gravity; a pending button press counts the same and is cleared whatever
                // the outcome.
                if (Input.acceleration.magnitude > 2f || hasTrySuckWaterWithOutShake)
                {
                    hasTrySuckWaterWithOutShake = false;
                    //suck water pool
                    if (Mathf.RoundToInt(COWeather.rainPoolTargetLevel) >= COWeather.waterDeepLevel)
                    {
                        COWeather.shakeCD = 10;
                        // The bag must hold fewer than 16 items for the water to be taken;
                        // otherwise only the failure message shows, though the cooldown has
                        // already started.
                        if (GameSlot.dataBag.item.Count < 16)
                        {
                            string theSucceedString = SentenceBank.GetStr("abyss_shake_suck_water");
                            SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(theSucceedString, 39, new Color(0.7f, 0.2f, 0.2f), new Vector3(0f, -100f, 0f), "", 0.5f));

                            // The amount taken is the rounded pool level capped at ten per bag
                            // level: pool 37.6 with bagLevel 2 gives min(38, 20) = 20, leaving
                            // 17.6 in the pool.
                            int theSuck = Mathf.Min(Mathf.RoundToInt(COWeather.rainPoolTargetLevel), GameSlot.dataBag.bagLevel * 10);
                            COWeather.rainPoolTargetLevel -= theSuck;
                            GameSlot.dataBag.AddNewItem(36, theSuck, 0);
                        }
                        else
                        {
                            string theFailString = SentenceBank.GetStr("abyss_shake_suck_water_failed");
                            SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(theFailString, 39, new Color(0.7f, 0.2f, 0.2f), new Vector3(0f, -100f, 0f), "", 0.5f));
                        }
                    }
                    else if (lowWaterLevelHintCD <= 0f && Mathf.RoundToInt(COWeather.rainPoolTargetLevel) > 0)
                    {
                        // A pool above zero but below waterDeepLevel gives a "too low" message,
                        // limited to once per second by lowWaterLevelHintCD; an empty pool shows
                        // nothing and starts no cooldown.
                        string theString = SentenceBank.GetStr("abyss_shake_suck_water_too_low");
                        SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(theString, 39, new Color(0.7f, 0.2f, 0.2f), new Vector3(0f, -100f, 0f), "", 0.5f));
                        lowWaterLevelHintCD = 1f;
                    }
                }
            }
            else
            {
                // Shakes and button presses during the cooldown are cleared so they don't fire a
                // suck the moment the cooldown ends.
                if (Input.acceleration.magnitude > 2f || hasTrySuckWaterWithOutShake)
                {
                    hasTrySuckWaterWithOutShake = false;
                }
                COWeather.shakeCD -= Time.deltaTime;
            }

            // The hint timer keeps falling every playing frame, including during the cooldown, so
            // it can go far below zero; only its sign is checked.
            lowWaterLevelHintCD -= Time.deltaTime;
        }
    }
    /// <summary>
    /// Sets the flag CheckShakeSuckWater consumes on its next playing abyss frame; outside that
    /// state the flag stays set until then.
    /// </summary>
    public void TrySuckWaterWithOutShake()
    {
        hasTrySuckWaterWithOutShake = true;
    }

    /// <summary>
    /// One back/pause button whose effect depends on the state, in abyss mode only: ignored in the
    /// shop, pauses while playing, closes the info panel or the hero panel when open, skips the
    /// start countdown, and in every other state calls ExitPausePlayingInAbyss to resume.
    /// </summary>
    public void ClickPauseBtnInAbyss()
    {
        if (GameStatus.CurrentPlayMode == PlayMode.abyss)
        {
            if (GameStatus.CurrentSceneState == SceneState.abyss_shop_buy || GameStatus.CurrentSceneState == SceneState.abyss_shop_sell)
            {
                return;
            }
            else if (GameStatus.CurrentSceneState == SceneState.playing)
            {
                Debug.Log("into pause");
                PausePlayingInAbyss();
            }
            else if (GameStatus.CurrentSceneState == SceneState.playing_infopanel)
            {
                Debug.Log("in playing_infopanel");
                CloseInfoPanel();
            }
            else if (GameStatus.CurrentSceneState == SceneState.abyss_hero_info_check_inplaying)
            {
                Debug.Log("in abyss_hero_info_check");
                AbyssCloseHeroInfoPanel();
            }
            else if (GameStatus.CurrentSceneState == SceneState.abyss_start_count_down)
            {
                Debug.Log("skip countdown");
                EndAbyssContinueCountDown();
            }
            else
            {
                ExitPausePlayingInAbyss();
            }
        }
    }
    /// <summary>
    /// Pauses only from plain playing with no message box open.
    /// </summary>
    public void PausePlayingInAbyss()
    {
        if (GameStatus.CurrentSceneState == SceneState.playing && !COMsgbox.IsMsgBoxOn)
        {
            GameStatus.CurrentSceneState = SceneState.playing_pause;
            // Both pause coroutines are stopped before the open animation starts, so a
            // half-finished close animation can't keep moving the buttons.
            StopCoroutine("PausePlayingInAbyssCR");
            StopCoroutine("ExitPausePlayingInAbyssCR");

            StartCoroutine("PausePlayingInAbyssCR");
        }
    }
    /// <summary>
    /// Snaps the pause buttons at indices 1 and 2 and the backdrop to an end state: type 0
    /// collapses them at btnsAbyssPausePosition[0] with zero scale and a transparent backdrop; any
    /// other value puts them at their own positions, full scale, with an opaque backdrop. The
    /// coroutines start from one end state and finish on the other, so the result is exact even
    /// though the per-frame lerp never fully arrives.
    /// </summary>
    void ResetAbyssPauseBtnsPosition(int type = 0)
    {
        if (type == 0)
        {
            for (int i = 2; i <= 3; i++)
            {
                btnsAbyssPause[i - 1].transform.localPosition = btnsAbyssPausePosition[0];
                btnsAbyssPause[i - 1].transform.localScale = Vector3.zero;
            }
            pause_abyss_back_image.color = new Color(0, 0, 0, 0);
        }
        else
        {
            for (int i = 2; i <= 3; i++)
            {
                btnsAbyssPause[i - 1].transform.localPosition = btnsAbyssPausePosition[i - 1];
                btnsAbyssPause[i - 1].transform.localScale = new Vector3(1, 1, 1);
            }
            pause_abyss_back_image.color = new Color(1, 1, 1, 1);
        }
    }
    IEnumerator PausePlayingInAbyssCR()
    {
        ResetAbyssPauseBtnsPosition(0);
        pause_abyss_back_image.transform.localScale = Vector3.one;
        // Over 0.5 seconds the backdrop alpha rises from 0 to 1 (t × 2) and each button moves 40%
        // of its remaining distance per frame, so the ease depends on frame rate; after 10 frames
        // about 0.6^10 ≈ 0.6% of the distance remains.
        for (float t = 0f; t <= 0.5f; t += Time.deltaTime)
        {
            pause_abyss_back_image.color = new Color(1, 1, 1, t * 2);
            for (int i = 2; i <= 3; i++)
            {
                btnsAbyssPause[i - 1].transform.localPosition = Vector3.Lerp(btnsAbyssPause[i - 1].transform.localPosition, btnsAbyssPausePosition[i - 1], 0.4f);
                btnsAbyssPause[i - 1].transform.localScale = Vector3.Lerp(btnsAbyssPause[i - 1].transform.localScale, Vector3.one, 0.4f);
            }
            yield return 0;
        }

        ResetAbyssPauseBtnsPosition(1);
    }

    /// <summary>
    /// Sets playing whenever no message box is open, whatever the current state, then runs the
    /// close animation.
    /// </summary>
    public void ExitPausePlayingInAbyss()
    {
        if (!COMsgbox.IsMsgBoxOn)
        {
            GameStatus.CurrentSceneState = SceneState.playing;
            StopCoroutine("PausePlayingInAbyssCR");
            StopCoroutine("ExitPausePlayingInAbyssCR");

            StartCoroutine("ExitPausePlayingInAbyssCR");
        }
    }
    IEnumerator ExitPausePlayingInAbyssCR()
    {
        ResetAbyssPauseBtnsPosition(1);
        // Reverse of the open animation: alpha falls from 1 to 0 over half a second while the
        // buttons ease back to the collapsed spot, then the backdrop is shrunk to zero scale so it
        // no longer covers the screen.
        for (float t = .5f; t >= 0; t -= Time.deltaTime)
        {
            pause_abyss_back_image.color = new Color(1, 1, 1, t * 2);
            for (int i = 2; i <= 3; i++)
            {
                btnsAbyssPause[i - 1].transform.localPosition = Vector3.Lerp(btnsAbyssPause[i - 1].transform.localPosition, btnsAbyssPausePosition[0], 0.4f);
                btnsAbyssPause[i - 1].transform.localScale = Vector3.Lerp(btnsAbyssPause[i - 1].transform.localScale, Vector3.zero, 0.4f);
            }
            yield return 0;
        }
        pause_abyss_back_image.transform.localScale = Vector3.zero;
        ResetAbyssPauseBtnsPosition(0);
    }
    /// <summary>
    /// Opens the hero info overlay only from plain playing without a message box. The new state is
    /// the one ClickPauseBtnInAbyss maps to AbyssCloseHeroInfoPanel. Equipment slots 1 to 5 fill
    /// the weapon, body, head, leg and foot texts in that order.
    /// </summary>
    public void AbyssOpenHeroInfoPanel()
    {
        if (GameStatus.CurrentSceneState == SceneState.playing && !COMsgbox.IsMsgBoxOn)
        {
            GameStatus.CurrentSceneState = SceneState.abyss_hero_info_check_inplaying;
            abyss_hero_name_text.text = GameSlot.dataBag.hero.NameWithLv;
            abyss_hero_weapon_info_text.text = GameSlot.dataBag.hero.EquipmentNameWithLv(1);
            abyss_hero_body_info_text.text = GameSlot.dataBag.hero.EquipmentNameWithLv(2);
            abyss_hero_head_info_text.text = GameSlot.dataBag.hero.EquipmentNameWithLv(3);
            abyss_hero_leg_info_text.text = GameSlot.dataBag.hero.EquipmentNameWithLv(4);
            abyss_hero_foot_info_text.text = GameSlot.dataBag.hero.EquipmentNameWithLv(5);
            abyss_hero_weapon_power_hint_text.text = GameSlot.dataBag.hero.CurrentWeaponPowerStr;
            abyss_hero_set_eat_alert_text.text = GameSlot.Abyss_hero_eat_alert_str;
            abyss_hero_set_equip_alert_text.text = GameSlot.Abyss_hero_equip_alert_str;
            abyss_hero_set_brief_window_text.text = GameSlot.IsEquipBriefInfoWindowOn_str;
            abyss_hero_info_panel.transform.localScale = Vector3.one;
        }
    }
    /// <summary>
    /// Acts only while this overlay's state is active, so a stray call in another state can't
    /// switch the scene back to playing.
    /// </summary>
    public void AbyssCloseHeroInfoPanel()
    {
        if (GameStatus.CurrentSceneState == SceneState.abyss_hero_info_check_inplaying)
        {
            abyss_hero_info_panel.transform.localScale = Vector3.zero;
            GameStatus.CurrentSceneState = SceneState.playing;
        }
    }
    //暂停中的退出按钮：保存并返回标题，或放弃并结算
    public void ClickExitBtnInAbyss()
    {
        // Requires the pause state, abyss mode and no open message box; the two choices map to the
        // PauseAbyssAndReturnTitle and GiveUpAndExitAbyss system functions.
        if (GameStatus.CurrentSceneState == SceneState.playing_pause && GameStatus.CurrentPlayMode == PlayMode.abyss && !COMsgbox.IsMsgBoxOn)
        {
            COMsgbox.newMsgBoxList.Add(
                 new MsgBox
                 (SentenceBank.GetStr("abyss_exit_title"),
                  SentenceBank.GetStr("abyss_exit_save"), SystemFunctionType.PauseAbyssAndReturnTitle,
                  SentenceBank.GetStr("abyss_exit_give_up"), SystemFunctionType.GiveUpAndExitAbyss));
        }
    }

    /// <summary>
    /// Restarts with the same hero: its id, current level as the restrict level and start weapon's
    /// type are read before GameSlot.InitData, so the reload below uses the old run's hero and
    /// level.
    /// </summary>
    public void RestartAbyss()
    {
        GameSlot.currentChoosedAbyssHeroId = GameSlot.dataBag.hero.id;
        COAbyss.restrictLevel = GameSlot.dataBag.hero.lv;
        COAbyss.initWeaponType = MapDataLib.mdItemLib.item[GameSlot.dataBag.hero.startWeaponId - 1].WeaponTypeInt;

        StopCoroutine("PausePlayingInAbyssCR");
        StopCoroutine("ExitPausePlayingInAbyssCR");
        StartCoroutine("ExitPausePlayingInAbyssCR");
        GameSlot.InitData();
        GameSlot.dataBag.LoadAbyssHeroSlot(COAbyss.restrictLevel);
        Debug.Log($"GameSlot.dataBag.hero.startWeaponId={GameSlot.dataBag.hero.startWeaponId}");
        // The start weapon is written into equipment slot 0 after the hero slot is loaded.
        GameSlot.dataBag.hero.equip[0].id = GameSlot.dataBag.hero.startWeaponId;
        // The first monster preview is built, the enemy portrait stays transparent until it
        // arrives, and StartNewAbyssGameCR then takes over as for a fresh run.
        LoadNextMonsterForPreview();


        heroBodyImage.color = Color.white;
        enemyBodyImage.color = new Color(1, 1, 1, 0);

        UpdateAbyssBasicValue();

        UpdateAbyssBGMAndScene(true);
        GameSlot.dataBag.currentAbyssRoundTime = 0;

        StopCoroutine("StartNewAbyssGameCR");
        StartCoroutine("StartNewAbyssGameCR");

    }
    //商店的出发按钮
    public void ExitAbyssShop()
    {
        // Only while a shop page is open; AbyssNextStage closes the shop panel itself.
        if (GameStatus.CurrentSceneState == SceneState.abyss_shop_buy || GameStatus.CurrentSceneState == SceneState.abyss_shop_sell)
        {
            AbyssNextStage();
        }
    }
    //进入下一层（离开商店、通过一层后、作弊），TryPort使层数+1或传送
    private void AbyssNextStage()
    {
        // The shop panel is closed and play resumed only when the call comes from a shop page;
        // other callers skip this.
        if (GameStatus.CurrentSceneState == SceneState.abyss_shop_buy || GameStatus.CurrentSceneState == SceneState.abyss_shop_sell)
        {
            shopTotalPanel.transform.localScale = Vector3.zero;
            GameStatus.CurrentSceneState = SceneState.playing;
        }
        GameSlot.dataBag.TryPort();
        if (GameStatus.CurrentAbyssPlayMode == AbyssPlayMode.endless)
        {
            // Runs after TryPort so it sees the new stage id, and before CurrentAbyssStage is read
            // below.
            MapDataLib.abyss.FixAddStagesInEndlessMode(GameSlot.dataBag.currentAbyssStageId);
        }
        GameSlot.dataBag.currentMonsterId = 1;
        // The stage restarts at monster 1 with its first wait plus TotalAddWaitTime:
        // waitSecondsList[0] of 3 and an added 2 give a 5-second wait.
        GameSlot.dataBag.monsterWaitCD = GameSlot.dataBag.CurrentAbyssStage.waitSecondsList[0] + GameSlot.dataBag.TotalAddWaitTime;
        GameSlot.dataBag.FadeHideScroll();
        LoadNextMonsterForPreview();
        enemyBodyImage.color = new Color(1, 1, 1, 0);
        UpdateAbyssBasicValue();
        UpdateAbyssBGMAndScene(true);
        // The run is saved at each stage change to slot -1, the slot number ContinueAbyssGame
        // loads with LoadSingleSlot(-1).
        GameSlot.SaveSlot(-1);
    }
    /// <summary>
    /// currentMonsterId is 1-based and compared with the stage's monster count after the increment,
    /// so a 4-monster stage moves on for ids 2 to 4 and treats id 5 as cleared. The next wait is
    /// read from waitSecondsList at the same 1-based index.
    /// </summary>
    private void AbyssNextMonster()
    {
        GameSlot.dataBag.currentMonsterId++;
        enemyBodyImage.color = new Color(1, 1, 1, 0);
        if (GameSlot.dataBag.currentMonsterId <= GameSlot.dataBag.CurrentAbyssStage.monsterList.Count)
        {
            GameSlot.dataBag.monsterWaitCD = GameSlot.dataBag.CurrentAbyssStage.waitSecondsList[GameSlot.dataBag.currentMonsterId - 1] + GameSlot.dataBag.TotalAddWaitTime;
            GameSlot.dataBag.FadeHideScroll();
            LoadNextMonsterForPreview();
            UpdateAbyssBasicValue();
            return;
        }
        //本层通过：记录成绩，最后一层结算，否则进货或下一层
        GameSlot.dataBag.preAbyssStageCord = new Vector2Int(GameSlot.dataBag.currentAbyssStageId, GameSlot.dataBag.currentAbyssStageId_virtual);
        GameSlot.currentAbyssRoundResultTime = GameSlot.dataBag.currentAbyssRoundTime;
        // Outside endless mode, clearing the last real stage ends the run; endless mode never ends
        // through this branch and goes to the shop or the next stage.
        if (GameStatus.CurrentAbyssPlayMode != AbyssPlayMode.endless && GameSlot.dataBag.currentAbyssStageId >= MapDataLib.abyss.AbyssRealStageCount)
        {
            GameStatus.CurrentSceneState = SceneState.transing;
            GameSlot.AddSystemOrderFunction(SystemFunctionType.GetResultAndExitAbyss);
        }
        else if (GameSlot.dataBag.GetShopOpen)
        {
            // When the shop opens, the next stage waits until the player leaves through
            // ExitAbyssShop.
            GameSlot.dataBag.FadeTradeScroll();
            AbyssOpenShop();
        }
        else
        {
            AbyssNextStage();
        }
    }
    //怪物掉落或换下的装备放进背包
    private void SystemDropNewItem(int id, int lv, int exp, bool showBullet)
    {
        // A position above zero means the item was placed; only then is that cell protected and,
        // if showBullet is set, a floating message naming the item shown.
        int positionId = GameSlot.dataBag.AddNewItem(id, lv, exp);
        if (positionId > 0)
        {
            CellCoverProtect(positionId, 1);
            if (showBullet)
            {
                SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SentenceBank.GetStr("abyss_drop_item", "$i", MapDataLib.mdItemLib.item[id - 1].name), 39, new Color(0.7f, 0.2f, 0.2f), new Vector3(0, -100, 0)));
            }
        }
    }
    /// <summary>
    /// Settles a finished run: the continue key is deleted so TryEnterAbyssModeChooseList no longer
    /// offers to continue, records are checked, and the experience earned is passed on with the
    /// hero id.
    /// </summary>
    private void GetResultBeforeExitAbyss()
    {
        PlayerPrefs.DeleteKey("ProgressSlotStr3_-1");
        GameSlot.CheckNewRecord(true);
        GameSlot.CheckExpGrailSaveAfterAbyss(GameSlot.dataBag.hero.id, GameSlot.dataBag.currentExpGot);
    }
    /// <summary>
    /// Hides the playing layer by zeroing only its x scale, closes the shop panel and returns to
    /// the hero choose list through the curtain transition.
    /// </summary>
    private void ExitAbyssAfterSaved()
    {
        playing.transform.localScale = new Vector3(0f, 1f, 1f);
        shopTotalPanel.transform.localScale = Vector3.zero;
        GameStatus.CurrentSceneState = SceneState.abyss_transing;
        StopCoroutine("EnterAbyssModeChooseListCR");
        StartCoroutine("EnterAbyssModeChooseListCR");
    }
    /// <summary>
    /// Keeps the run: saves slot -1 first, parks the choose list off-screen at x 3000, closes the
    /// pause overlay and starts the move to the title.
    /// </summary>
    private void PauseAbyssAndReturnTitle()
    {
        GameSlot.SaveSlot(-1);
        abyss_chooseList_panel.transform.localPosition = new Vector3(3000, 0, 0);
        StopCoroutine("PausePlayingInAbyssCR");
        StopCoroutine("ExitPausePlayingInAbyssCR");
        StartCoroutine("ExitPausePlayingInAbyssCR");
        StopCoroutine("FromPlayingToTitleIn");
        StartCoroutine(FromPlayingToTitleIn());
    }
    /// <summary>
    /// Ends the run without saving: closes the pause overlay, settles the result, which deletes the
    /// continue key, then returns to the choose list.
    /// </summary>
    private void GiveUpToExitAbyss()
    {
        StopCoroutine("PausePlayingInAbyssCR");
        StopCoroutine("ExitPausePlayingInAbyssCR");
        StartCoroutine("ExitPausePlayingInAbyssCR");
        GetResultBeforeExitAbyss();
        ExitAbyssAfterSaved();
    }
    private void UpdateAbyssSettingText()
    {
    }
    /// <summary>
    /// With a message box open nothing happens. If the continue key exists, the player is asked
    /// whether to continue, each answer queuing ContinueAbyssGame or EnterAbyssModeChooseList;
    /// otherwise the list opens at once.
    /// </summary>
    public void TryEnterAbyssModeChooseList()
    {
        if (COMsgbox.IsMsgBoxOn)
        {
            return;
        }
        if (PlayerPrefs.HasKey("ProgressSlotStr3_-1"))
        {
            COMsgbox.newMsgBoxList.Add(
                 new MsgBox
                 (SentenceBank.GetStr("abyss_continue_title"),
                  SentenceBank.GetStr("abyss_continue_yes"), SystemFunctionType.ContinueAbyssGame,
                  SentenceBank.GetStr("abyss_continue_no"), SystemFunctionType.EnterAbyssModeChooseList));
        }
        else
        {
            EnterAbyssModeChooseList();
        }
    }
    /// <summary>
    /// Acts only from title_modeList: closes the mode list, sets abyss_transing for the duration of
    /// the transition and opens the choose list after the curtain.
    /// </summary>
    public void EnterAbyssModeChooseList()
    {
        if (GameStatus.CurrentSceneState == SceneState.title_modeList)
        {
            StopCoroutine("CloseModeListCR");
            StartCoroutine("CloseModeListCR");
            GameStatus.CurrentSceneState = SceneState.abyss_transing;
            StopCoroutine("EnterAbyssModeChooseListCR");
            StartCoroutine("EnterAbyssModeChooseListCR");
        }
    }

    /// <summary>
    /// Waits until t reaches 1 at speedScale 1, about one second, before placing the panel; the
    /// hero list scroll is restored from COAbyss.heroListLastScrollPosition, and only then does the
    /// state become abyss_choose.
    /// </summary>
    private IEnumerator EnterAbyssModeChooseListCR()
    {
        float speedScale = 1f;

        StopCoroutine("CurtainInOut");
        StartCoroutine("CurtainInOut", speedScale);

        for (float t = 0f; t <= 1f; t += Time.deltaTime * speedScale)
        {
            yield return 0;
        }
        heroChooseScrollBarInAbyss.GetComponent<Scrollbar>().value = COAbyss.heroListLastScrollPosition;
        Debug.Log($"heroChooseScrollBarInAbyss.GetComponent<Scrollbar>().value ={heroChooseScrollBarInAbyss.GetComponent<Scrollbar>().value}");
        abyss_chooseList_panel.transform.localPosition = Vector3.zero;
        abyss_chooseList_panel.transform.localScale = Vector3.one;

        GameStatus.CurrentSceneState = SceneState.abyss_choose;
    }

    /// <summary>
    /// Only from abyss_choose; the coroutine resets the title buttons and panels first, then after
    /// the same one-second wait parks the choose panel at x 3000 and returns to title.
    /// </summary>
    public void ExitAbyssModeChooseList()
    {
        if (GameStatus.CurrentSceneState == SceneState.abyss_choose)
        {
            GameStatus.CurrentSceneState = SceneState.abyss_transing;
            StopCoroutine("ExitAbyssModeChooseListCR");
            StartCoroutine("ExitAbyssModeChooseListCR");
        }
    }
    private IEnumerator ExitAbyssModeChooseListCR()
    {
        btn_otherModeList.transform.localPosition = catShowPosition;
        panel_otherFunctionList.transform.localPosition = otherFunctionPanelHidePosition;
        float speedScale = 1f;

        StopCoroutine("CurtainInOut");
        StartCoroutine("CurtainInOut", speedScale);

        for (float t = 0f; t <= 1f; t += Time.deltaTime * speedScale)
        {
            yield return 0;
        }
        abyss_chooseList_panel.transform.localPosition = new Vector3(3000, 0, 0);

        GameStatus.CurrentSceneState = SceneState.title;
    }
    private void StartSurvey()
    {
        // The survey always opens at page 1 and is drawn at once.
        MapDataLib.survey.currentPage = 1;
        surveyLayer.transform.localScale = Vector3.one;
        UpdateSurvey();
    }
    /// <summary>
    /// Draws the current page: up to nine choice rows, with rows past the question's choice count
    /// hidden; choices whose chooseState is 1 use std_color_1, others std_color_2. Previous and
    /// next hide on the first and last page, and Complete shows only once HasAllChoosed is true.
    /// </summary>
    private void UpdateSurvey()
    {
        MapDataSurveyQuestion question = MapDataLib.survey.CurrentQuestion;
        surveyQuestionText.text = question.title;
        surveyPageIdText.text = MapDataLib.survey.CurrentPageStr;
        for (int i = 1; i <= 9; i++)
        {
            if (i <= question.chooseList.Count)
            {
                surveyChoiceStr[i - 1].transform.localScale = Vector3.one;
                surveyChoiceStrText[i - 1].text = question.chooseList[i - 1];
                surveyChoiceStrText[i - 1].color = question.chooseState[i - 1] == 1 ? std_color_1 : std_color_2;
            }
            else
            {
                surveyChoiceStr[i - 1].transform.localScale = Vector3.zero;
            }
        }
        surveyBtnPre.transform.localScale = MapDataLib.survey.IsFirstPage ? Vector3.zero : Vector3.one;
        surveyBtnNext.transform.localScale = MapDataLib.survey.IsLastPage ? Vector3.zero : Vector3.one;
        surveyBtnComplete.transform.localScale = MapDataLib.survey.HasAllChoosed ? Vector3.one : Vector3.zero;
    }
    /// <summary>
    /// Passes the tapped choice id to the current question, then redraws so colours and the
    /// Complete button follow the new state.
    /// </summary>
    public void SurveyChoose(int id)
    {
        MapDataLib.survey.CurrentQuestion.Choose(id);
        UpdateSurvey();
    }
    /// <summary>
    /// The bound is checked before stepping, so a tap at either end only redraws.
    /// </summary>
    public void SurveyPrePage()
    {
        if (!MapDataLib.survey.IsFirstPage)
        {
            MapDataLib.survey.currentPage--;
        }
        UpdateSurvey();
    }
    public void SurveyNextPage()
    {
        if (!MapDataLib.survey.IsLastPage)
        {
            MapDataLib.survey.currentPage++;
        }
        UpdateSurvey();
    }
    /// <summary>
    /// Ignored until every question is answered; then the answers are saved and uploaded, the layer
    /// hidden and COAbyss.abyssHeroChanged set.
    /// </summary>
    public void CompleteSurvey()
    {
        if (!MapDataLib.survey.HasAllChoosed)
        {
            return;
        }
        MapDataLib.survey.SaveSurveyData();
        GameSlot.UploadSurvey();
        surveyLayer.transform.localScale = Vector3.zero;
        COAbyss.abyssHeroChanged = true;
    }
    /// <summary>
    /// Resumes a run from local slot -1 or, with isShareCode, from
    /// COAbyssRankingList.currentShareCode. Any exception while loading or rebuilding the scene
    /// lands in the catch, which shows an error box, returns to title_modeList and does not start
    /// ContinueAbyssGameCR.
    /// </summary>
    private void ContinueAbyssGame(bool isShareCode = false)
    {
        if (GameStatus.CurrentSceneState == SceneState.title_modeList)
        {
            StopCoroutine("CloseModeListCR");
            StartCoroutine("CloseModeListCR");
        }
        else if (GameStatus.CurrentSceneState == SceneState.abyss_ranking_list)
        {
            StopCoroutine("OpenAbyssRankingListCR");
            StopCoroutine("CloseAbyssRankingListCR");
            StartCoroutine("CloseAbyssRankingListCR");
        }
        GameStatus.CurrentSceneState = SceneState.transing;
        GameSlot.InitData();
        // Clearing the hero first means a load that leaves no hero fails at the hero.id read below
        // and is caught.
        GameSlot.dataBag.hero = null;
        try
        {
            if (isShareCode)
            {
                GameSlot.dataBag.LoadSlotData(COAbyssRankingList.currentShareCode);
                GameSlot.dataBag.SaveShortCodeForShare();
                // A shared run is stored again as a short code and flagged isInRecordSameStage.
                GameSlot.dataBag.isInRecordSameStage = true;
            }
            else
            {
                GameSlot.LoadSingleSlot(-1);
            }
            GameSlot.currentChoosedAbyssHeroId = GameSlot.dataBag.hero.id;

            if (GameStatus.CurrentAbyssPlayMode == AbyssPlayMode.endless)
            {
                // Endless stages are regenerated and extended up to the saved stage id before
                // anything reads CurrentAbyssStage.
                MapDataLib.abyss.ReGenerateAllExistStages();
                MapDataLib.abyss.FixAddStagesInEndlessMode(GameSlot.dataBag.currentAbyssStageId);

                // For a chosen record on ranking panel 3 (ids 1-based) whose endVersion_x1000 is
                // below 1532, its backupStr is replaced with the loaded run's short code, its
                // version raised to MapDataLib.versionCode and global data saved.
                if (COAbyssRankingList.panelId == 3 && COAbyssRankingList.currentChoosedRecordId >= 1)
                {
                    AbyssResult currentShareResult = GameSlot.abyssRecordList[COAbyssRankingList.panelId - 1][COAbyssRankingList.currentChoosedRecordId - 1];
                    if (currentShareResult.endVersion_x1000 < 1532)
                    {
                        currentShareResult.backupStr = GameSlot.dataBag.ShortCode(true);
                        TextBullet.printErrorInfoBullet("存档场景钢印完成", 80);
                        currentShareResult.endVersion_x1000 = MapDataLib.versionCode;
                        GameSlot.SaveAbyssGlobalData();
                    }

                }
            }
            // If the save was taken between monsters, the waiting monster's preview is built
            // again.
            if (GameSlot.dataBag.monsterWaitCD > 0)
            {
                LoadNextMonsterForPreview();
            }
            LoadAbyssSelfRolePic(GameSlot.currentChoosedAbyssHeroId);
            heroBodyImage.color = Color.white;
            enemyBodyImage.color = new Color(1, 1, 1, 0);
            UpdateAbyssBGMAndScene(true);
            GameSlot.dataBag.preScenePicId = GameSlot.dataBag.ScenePicId;

            UpdateAbyssBasicValue();
        }
        catch
        {
            COMsgbox.newMsgBoxList.Add(
                 new MsgBox
                 (SentenceBank.GetStr("error"),
                  SentenceBank.GetStr("abyss_continue_wrong"), SystemFunctionType.EnterAbyssModeChooseList, true));
            GameStatus.CurrentSceneState = SceneState.title_modeList;
            return;
        }

        StopCoroutine("ContinueAbyssGameCR");
        StartCoroutine("ContinueAbyssGameCR");
    }
    //英雄列表中的排行榜按钮
    public void OpenAbyssRankingList()
    {
        // Only from the hero choose list; flags COAbyssRankingList to refresh its text, then
        // slides the panel in.
        if (GameStatus.CurrentSceneState == SceneState.abyss_choose)
        {
            GameStatus.CurrentSceneState = SceneState.abyss_ranking_list;
            COAbyssRankingList.readyToUpdateRankingListStr = true;
            StopCoroutine("OpenAbyssRankingListCR");
            StopCoroutine("CloseAbyssRankingListCR");
            StartCoroutine("OpenAbyssRankingListCR");
        }
    }
    public void CloseAbyssRankingList()
    {
        // Blocked while a message box is open.
        if (GameStatus.CurrentSceneState == SceneState.abyss_ranking_list && !COMsgbox.IsMsgBoxOn)
        {
            GameStatus.CurrentSceneState = SceneState.abyss_choose;
            StopCoroutine("OpenAbyssRankingListCR");
            StopCoroutine("CloseAbyssRankingListCR");
            StartCoroutine("CloseAbyssRankingListCR");
        }
    }
    /// <summary>
    /// Slides in from x -540 with a per-frame lerp factor of 15 × deltaTime capped at 1 (0.25 at 60
    /// fps), then snaps to 0 after half a second.
    /// </summary>
    private IEnumerator OpenAbyssRankingListCR()
    {
        abyss_rankinglist_panel.transform.localPosition = new Vector3(-540f, 0f, 0f);
        abyss_rankinglist_panel.transform.localScale = Vector3.one;
        for (float t = 0f; t <= 0.5f; t += Time.deltaTime)
        {
            abyss_rankinglist_panel.transform.localPosition = Vector3.Lerp(abyss_rankinglist_panel.transform.localPosition, Vector3.zero, Mathf.Min(1f, 15f * Time.deltaTime));
            yield return 0;
        }
        abyss_rankinglist_panel.transform.localPosition = Vector3.zero;
    }
    /// <summary>
    /// Slides toward x 540 the same way, then parks the panel at x 3000.
    /// </summary>
    private IEnumerator CloseAbyssRankingListCR()
    {
        for (float t = 0f; t <= 0.5f; t += Time.deltaTime)
        {
            abyss_rankinglist_panel.transform.localPosition = Vector3.Lerp(abyss_rankinglist_panel.transform.localPosition, new Vector3(540f, 0f, 0f), Mathf.Min(1f, 15f * Time.deltaTime));
            yield return 0;
        }
        abyss_rankinglist_panel.transform.localPosition = new Vector3(3000, 0, 0);
    }
    /// <summary>
    /// Builds nextMonster from the current stage's monster and level lists at the 1-based
    /// currentMonsterId; it only becomes the active monster when the wait ends in UpdateAbyssFight.
    /// </summary>
    private void LoadNextMonsterForPreview()
    {
        int theId = GameSlot.dataBag.currentMonsterId;
        GameSlot.dataBag.nextMonster = new DataAbyssHero(GameSlot.dataBag.CurrentAbyssStage.monsterList[theId - 1], GameSlot.dataBag.CurrentAbyssStage.lvList[theId - 1], 1);
    }

    /// <summary>
    /// Starts a fresh run from the choose list or after a hero is chosen. restrictLv 0 loads with
    /// COAbyss.restrictLevel when COAbyss.IsRestrictLevel is set and with 0 otherwise; any other
    /// value is used directly. Endless mode generates its first stage anew, and standard stages are
    /// reset when MapDataAbyss.hasRandomInThisRun is set.
    /// </summary>
    public void StartNewAbyssGame(int restrictLv = 0)
    {
        if (GameStatus.CurrentSceneState == SceneState.abyss_choose || GameStatus.CurrentSceneState == SceneState.abyss_hero_choosed)
        {
            GameSlot.InitData();
            if (restrictLv == 0)
            {
                if (COAbyss.IsRestrictLevel)
                {
                    GameSlot.dataBag.LoadAbyssHeroSlot(COAbyss.restrictLevel);
                }
                else
                {
                    GameSlot.dataBag.LoadAbyssHeroSlot(restrictLv);
                }
            }
            else
            {
                GameSlot.dataBag.LoadAbyssHeroSlot(restrictLv);
            }

            //随机关卡
            if (GameStatus.CurrentAbyssPlayMode == AbyssPlayMode.endless)
            {
                GameSlot.dataBag.CurrentAbyssStage.GenerateNewStage(1, 0);
            }
            else if (MapDataAbyss.hasRandomInThisRun)
            {
                MapDataLib.abyss.ResetStandardStages();
            }


            COAbyss.readyToCloseHeroChoose = true;
            LoadAbyssSelfRolePic(GameSlot.currentChoosedAbyssHeroId);
            LoadNextMonsterForPreview();
            heroBodyImage.color = Color.white;
            enemyBodyImage.color = new Color(1, 1, 1, 0);
            UpdateAbyssBasicValue();
            UpdateAbyssBGMAndScene(true);
            GameSlot.dataBag.currentAbyssRoundTime = 0;

            StopCoroutine("StartNewAbyssGameCR");
            StartCoroutine("StartNewAbyssGameCR");
        }
    }
    /// <summary>
    /// Uses the whole hero texture as the sprite and places and sizes the body from that hero's
    /// fightUIRect; ids are 1-based.
    /// </summary>
    private void LoadAbyssSelfRolePic(int id)
    {
        Rect theRect = MapDataLib.abyss.abyssHeroList[id - 1].fightUIRect;
        heroBodyImage.sprite = Sprite.Create(MapDataAbyss.abyssHeroPic[id - 1], new Rect(0, 0, MapDataAbyss.abyssHeroPic[id - 1].width, MapDataAbyss.abyssHeroPic[id - 1].height), new Vector2(0.5f, 0.5f));
        heroBody.transform.localPosition = new Vector3(theRect.x, theRect.y, 0);
        heroBody.GetComponent<RectTransform>().sizeDelta = new Vector2(theRect.width, theRect.height);
    }
    private void LoadAbyssEnemyRolePic(int id)
    {
        Rect rect = MapDataLib.abyss.abyssHeroList[id - 1].fightUIRect;
        enemyBodyImage.sprite = Sprite.Create(MapDataAbyss.abyssHeroPic[id - 1], new Rect(0, 0, MapDataAbyss.abyssHeroPic[id - 1].width, MapDataAbyss.abyssHeroPic[id - 1].height), new Vector2(0.5f, 0.5f));
        // The x position is negated to mirror the hero layout onto the other side: a rect x of
        // -120 puts the enemy at 120.
        enemyBody.transform.localPosition = new Vector3(-rect.x, rect.y, 0);
        enemyBody.GetComponent<RectTransform>().sizeDelta = new Vector2(rect.width, rect.height);
    }
    /// <summary>
    /// After about one second sets up the playing UI and enters abyss_start_count_down with a
    /// 3-second ready timer and a "ready 3" message; ClickPauseBtnInAbyss can skip this countdown.
    /// </summary>
    private IEnumerator ContinueAbyssGameCR()
    {
        GameStatus.CurrentPlayMode = PlayMode.abyss;
        ResetPlayingUIUnits();
        for (float t = 0f; t <= 1f; t += Time.deltaTime)
        {
            yield return 0;
        }
        InitAbyssGamePublic();
        GameStatus.CurrentSceneState = SceneState.abyss_start_count_down;
        UpdateAbyssTimeHint();

        GameStatus.stateReadyCDTime = 3;
        SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SuperTextBulletType.rise, SentenceBank.GetStr("ready_count_down", "$n", "3"), 32, new Color(0.7f, 0.2f, 0.2f), new Vector3(0f, -150f, 0f), "", 0.5f));
        GameStatus.stateReadyShowCount = 1;
    }

    /// <summary>
    /// A fresh run begins in the shop: after the shared setup the stage id is set to 0 and the shop
    /// opened, so the first stage is entered through the shop's exit and AbyssNextStage.
    /// </summary>
    IEnumerator StartNewAbyssGameCR()
    {
        GameStatus.CurrentPlayMode = PlayMode.abyss;
        ResetPlayingUIUnits();
        for (float t = 0f; t <= 1f; t += Time.deltaTime)
        {
            yield return 0;
        }
        InitAbyssGamePublic();
        GameSlot.dataBag.currentAbyssStageId = 0;

        AbyssOpenShop();

    }
    /// <summary>
    /// Shared start-of-play setup: shows the playing layer, refreshes the bag cells and values,
    /// hides the hero info overlay, queues an UpdateAbyssBuffsIcon order, then sets
    /// isSystemOrderFunctionOn to false and gives control back.
    /// </summary>
    void InitAbyssGamePublic()
    {

        playing.transform.localPosition = new Vector3(0, 0, 0);
        playing.transform.localScale = new Vector3(1f, 1f, 1f);

        bagCellBoardCanvas.UpdateItemCell();
        UpdateCurrentBagValue();
        abyss_hero_info_panel.transform.localScale = Vector3.zero;
        GameSlot.AddSystemOrderFunction(SystemFunctionType.UpdateAbyssBuffsIcon);
        GameSlot.isSystemOrderFunctionOn = false;
        GameStatus.canControl = true;
    }

    /// <summary>
    /// Waits about one second, the same span the curtain in UpdateAbyssBGMAndScene uses, then swaps
    /// the background to a 540 by 960 region of the scene texture (ScenePicId is 1-based) and
    /// applies the stage's name position and text colours.
    /// </summary>
    IEnumerator AbyssChangeSceneCR()
    {
        for (float t = 0f; t <= 1f; t += Time.deltaTime)
        {
            yield return 0;
        }
        int theSceneId = GameSlot.dataBag.ScenePicId;
        abyssSceneBackPicImage.sprite = Sprite.Create(abyssScenePrefab[theSceneId - 1], new Rect(0, 0, 540, 960), new Vector2(0.5f, 0.5f));
        abyss_stageName.transform.localPosition = GameSlot.dataBag.CurrentAbyssStage.StageNamePosition;
        abyss_stageName_text.color = GameSlot.dataBag.CurrentAbyssStage.StageNameFontColor;
        abyss_roundTime_hint_text.color = GameSlot.dataBag.CurrentAbyssStage.TimeHintFontColor;
    }
    /// <summary>
    /// With picRefresh, runs the curtain and the delayed scene swap; music, the stage title (stage
    /// id line, newline, stage name), time hint and attack bars update at once either way.
    /// </summary>
    void UpdateAbyssBGMAndScene(bool picRefresh = false)
    {
        if (picRefresh)
        {
            StopCoroutine("CurtainInOut");
            StartCoroutine("CurtainInOut", 1);
            StopCoroutine("AbyssChangeSceneCR");
            StartCoroutine("AbyssChangeSceneCR");
        }
        GameSound.NewMusicPage(GameSlot.dataBag.BGMId);
        if (GameStatus.CurrentAbyssPlayMode == AbyssPlayMode.endless)
        {
            abyss_stageName_text.text = SentenceBank.GetStr("abyss_endless_stage_id", "$n", GameSlot.dataBag.currentAbyssStageId) + "\n" + GameSlot.dataBag.CurrentAbyssStage.Name;
        }
        else
        {
            abyss_stageName_text.text = SentenceBank.GetStr("abyss_stage_id", "$n", GameSlot.dataBag.currentAbyssStageId) + "\n" + GameSlot.dataBag.CurrentAbyssStage.Name;
        }
        UpdateAbyssTimeHint();
        UpdateAbyssRoleCDBar();
    }
}
