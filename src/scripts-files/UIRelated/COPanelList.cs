using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public partial class COPanelList : MonoBehaviour
{
    private void UpdateAbyssHeroBuffs()
    {
        //debuff
        for (int i = 1; i <= 2; i++)
        {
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
        for (int i = 1; i <= buffNum; i++)
        {
            //show
            heroBuffs[i - 1].transform.localScale = Vector3.one;
            heroBuffsBar[i - 1].transform.localScale = new Vector3(GameSlot.dataBag.hero.buff[i - 1].ExpPct, 1, 1);
            heroBuffsLvText[i - 1].text = GameSlot.dataBag.hero.buff[i - 1].lv.ToString();
            int theId = GameSlot.dataBag.hero.buff[i - 1].id;
            Color numColor = MapDataLib.mdItemLib.item[theId - 1].numColor;
            Color barColor = MapDataLib.mdItemLib.item[theId - 1].barColor;
            heroBuffsLvText[i - 1].color = numColor;
            heroBuffsBarImage[i - 1].color = barColor;
        }
        for (int i = buffNum + 1; i <= 3; i++)
        {
            //hide
            heroBuffs[i - 1].transform.localScale = Vector3.zero;
        }
    }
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
    private void UpdateAbyssBuffsIcon()
    {
        int buffNum = GameSlot.dataBag.hero.buff.Count;
        for (int i = 1; i <= buffNum; i++)
        {
            //show
            heroBuffs[i - 1].transform.localScale = Vector3.one;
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
    private void UpdateAbyssBasicValue()
    {
        abyss_name_self_text.text = GameSlot.dataBag.hero.NameWithLv;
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
    private void UpdateAbyssFight()
    {
        GameSlot.dataBag.UpdateAbyssFight();
    }
    private void UpdateAbyssTimeHint()
    {
    }
    private void UpdateAbyssRoleCDBar()
    {
    }

    private void CheckShakeSuckWater()
    {
        if (GameStatus.CurrentSceneState == SceneState.playing && GameStatus.CurrentPlayMode == PlayMode.abyss)
        {
            if (COWeather.shakeCD < 0.01f)
            {
                if (Input.acceleration.magnitude > 2f || hasTrySuckWaterWithOutShake)
                {
                    hasTrySuckWaterWithOutShake = false;
                    //suck water pool
                    if (Mathf.RoundToInt(COWeather.rainPoolTargetLevel) >= 804)
                    {
                        COWeather.shakeCD = 10;
                        if (GameSlot.dataBag.item.Count < 16)
                        {
                            string theSucceedString = SentenceBank.GetStr("abyss_shake_suck_water");
                            SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(theSucceedString, 39, new Color(0.7f, 0.2f, 0.2f), new Vector3(0f, -100f, 0f), "", 0.5f));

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
                        string theString = SentenceBank.GetStr("abyss_shake_suck_water_too_low");
                        SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(theString, 39, new Color(0.7f, 0.2f, 0.2f), new Vector3(0f, -100f, 0f), "", 0.5f));
                        lowWaterLevelHintCD = 1f;
                    }
                }
            }
            else
            {
                if (Input.acceleration.magnitude > 2f || hasTrySuckWaterWithOutShake)
                {
                    hasTrySuckWaterWithOutShake = false;
                }
                COWeather.shakeCD -= Time.deltaTime;
            }

            lowWaterLevelHintCD -= Time.deltaTime;
        }
    }
    public void TrySuckWaterWithOutShake()
    {
        hasTrySuckWaterWithOutShake = true;
    }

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
    public void PausePlayingInAbyss()
    {
        if (GameStatus.CurrentSceneState == SceneState.playing && !COMsgbox.IsMsgBoxOn)
        {
            GameStatus.CurrentSceneState = SceneState.playing_pause;
            StopCoroutine("PausePlayingInAbyssCR");
            StopCoroutine("ExitPausePlayingInAbyssCR");

            StartCoroutine("PausePlayingInAbyssCR");
        }
    }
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
        ResetPauseBtnsPosition(0);
        pause_abyss_back_image.transform.localScale = Vector3.one;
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

        ResetPauseBtnsPosition(1);
    }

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
        ResetPauseBtnsPosition(1);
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
        ResetPauseBtnsPosition(0);
    }
    public void AbyssOpenHeroInfoPanel()
    {
    }
    public void AbyssCloseHeroInfoPanel()
    {
    }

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
        GameSlot.dataBag.hero.equip[0].id = GameSlot.dataBag.hero.startWeaponId;
        LoadNextMonsterForPreview();


        heroBodyImage.color = Color.white;
        enemyBodyImage.color = new Color(1, 1, 1, 0);

        UpdateAbyssBasicValue();

        UpdateAbyssBGMAndScene(true);
        GameSlot.dataBag.currentAbyssRoundTime = 0;

        StopCoroutine("StartNewAbyssGameCR");
        StartCoroutine("StartNewAbyssGameCR");

    }
    private void AbyssNextStage()
    {
    }
    private void AbyssNextMonster()
    {
    }
    private void SystemDropNewItem(int id, int lv, int exp, bool flag)
    {
    }
    private void GetResultBeforeExitAbyss()
    {
    }
    private void ExitAbyssAfterSaved()
    {
    }
    private void PauseAbyssAndReturnTitle()
    {
    }
    private void GiveUpToExitAbyss()
    {
    }
    private void UpdateAbyssSettingText()
    {
    }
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
    }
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
        if (isShareCode)
        {
            GameSlot.dataBag.LoadSlotData(COAbyssRankingList.currentShareCode);
            GameSlot.dataBag.SaveShortCodeForShare();
            GameSlot.dataBag.isInRecordSameStage = true;
        }
        else
        {
            GameSlot.LoadSingleSlot(-1);
        }
        GameSlot.currentChoosedAbyssHeroId = GameSlot.dataBag.hero.id;

        if (GameStatus.CurrentAbyssPlayMode == AbyssPlayMode.endless)
        {
            MapDataLib.abyss.ReGenerateAllExistStages();
            MapDataLib.abyss.FixAddStagesInEndlessMode(GameSlot.dataBag.currentAbyssStageId);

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
        if (GameSlot.dataBag.monsterWaitCD > 0)
        {
            LoadNextMonsterForPreview();
        }
        try
        {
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
        }

        StopCoroutine("ContinueAbyssGameCR");
        StartCoroutine("ContinueAbyssGameCR");
    }
    private IEnumerator CloseAbyssRankingListCR()
    {
        for (float t = 0f; t <= 1f; t += Time.deltaTime)
        {
            yield return 0;
        }
        abyss_rankinglist_panel.transform.localPosition = new Vector3(3000, 0, 0);
    }
    private void LoadNextMonsterForPreview()
    {
        int theId = GameSlot.dataBag.currentMonsterId;
        GameSlot.dataBag.nextMonster = new DataAbyssHero(GameSlot.dataBag.CurrentAbyssStage.monsterList[theId - 1], GameSlot.dataBag.CurrentAbyssStage.lvList[theId - 1], 1);
    }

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
        enemyBody.transform.localPosition = new Vector3(-rect.x, rect.y, 0);
        enemyBody.GetComponent<RectTransform>().sizeDelta = new Vector2(rect.width, rect.height);
    }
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
    void InitAbyssGamePublic()
    {

        playing.transform.localPosition = new Vector3(0, 0, 0);
        playing.transform.localScale = new Vector3(1f, 1f, 1f);

        bagCellBoardCanvas.UpdateItemCell();
        UpdateCurrentBagValue();
        GameSlot.AddSystemOrderFunction(SystemFunctionType.UpdateAbyssBuffsIcon);
        GameSlot.isSystemOrderFunctionOn = false;
        GameStatus.canControl = true;
    }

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
