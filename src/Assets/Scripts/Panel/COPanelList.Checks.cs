/*
 * Keeps the panel's UI in step with the shared GameSlot and GameStatus state, reacts to Escape,
 * test keys and mouse buttons, and runs queued system orders. Visibility is switched through
 * localScale, so objects stay active. CheckLayerNotHide relies on this by treating any watched
 * object that is inactive as a load failure. CheckSystemOrderList takes only the head of
 * GameSlot.systemOrderFunctionList on each call, runs the matching panel method and removes the
 * entry. Orders queued together therefore run one call apart, in the order they were added.
 */
using UnityEngine;
using UnityEngine.UI;

public partial class COPanelList : MonoBehaviour {
    /// <summary>
    /// On each call, every object in checkLayerList_Show is set to full scale and every one in
    /// checkLayerList_Hide to zero scale. Any of them found inactive prints an error bullet,
    /// switches to music page 15 and sets the scene to loadingFailed.
    /// </summary>
    private void CheckLayerNotHide() {
        for (int i = 1; i <= checkLayerList_Show.Count; i++) {
            checkLayerList_Show[i - 1].transform.localScale = Vector3.one;
            if (!checkLayerList_Show[i - 1].activeSelf) {
                TextBullet.printErrorInfoBullet("重要图层被隐藏！！！");
                GameSound.NewMusicPage(15);
                GameStatus.CurrentSceneState = SceneState.loadingFailed;
            }
        }
        // The hidden list gets the same active check. Zero scale already hides these objects, so
        // an inactive one still counts as a failure.
        for (int j = 1; j <= checkLayerList_Hide.Count; j++) {
            checkLayerList_Hide[j - 1].transform.localScale = Vector3.zero;
            if (!checkLayerList_Hide[j - 1].activeSelf) {
                TextBullet.printErrorInfoBullet("重要图层被隐藏！！！");
                GameSound.NewMusicPage(15);
                GameStatus.CurrentSceneState = SceneState.loadingFailed;
            }
        }
    }

    private void CheckPanelBtnDisplay() {
        // The dissolve button shows only while GameSlot.IsOpenDissolve is true, and both auto
        // target-level panels show only in NormalMode.
        if (GameSlot.IsOpenDissolve) {
            btnDissolvePanel.transform.localScale = new Vector3(1f, 1f, 1f);
        }
        else {
            btnDissolvePanel.transform.localScale = Vector3.zero;
        }
        if (GameStatus.CurrentPlayMode == PlayMode.NormalMode) {
            autoForgeTargeLvPanel.transform.localScale = Vector3.one;
            autoDissolveTargetLvPanel.transform.localScale = Vector3.one;
        }
        else {
            autoForgeTargeLvPanel.transform.localScale = Vector3.zero;
            autoDissolveTargetLvPanel.transform.localScale = Vector3.zero;
        }
    }

    private void CheckUIHintDisplay() {
        // Any rush power above 0.01 shows the speed hint. If a mission is listed, the text says
        // speeding is not possible instead of the speeding text.
        if (GameSlot.playerReadRushPower > 0.01f) {
            storyAccHint.transform.localScale = new Vector3(1f, 1f, 1f);
            if (GameSlot.MissionListCount > 0) {
                readRushHintText.text = SentenceBank.GetStr("hint_cannot_speed_in_mission");
            }
            else {
                readRushHintText.text = SentenceBank.GetStr("hint_speeding");
            }
        }
        else {
            // Scale (0,1,1) collapses the hint to zero width.
            storyAccHint.transform.localScale = new Vector3(0f, 1f, 1f);
            readRushHintText.text = "";
        }
        // Rush power above defaultReadSpeed decays by 0.1 per second of frame time and is clamped
        // at defaultReadSpeed. From 0.5 with a default of 0.2, it takes 3 seconds to settle.
        if (GameSlot.playerReadRushPower > GameSlot.defaultReadSpeed) {
            GameSlot.playerReadRushPower -= Time.deltaTime * 0.1f;
            if (GameSlot.playerReadRushPower < GameSlot.defaultReadSpeed) {
                GameSlot.playerReadRushPower = GameSlot.defaultReadSpeed;
            }
        }
        // A functionOpenState of exactly 11111 turns on the board lock hint and blanks the four
        // auto-forge titles. Any other value leaves both as they are.
        if (GameSlot.current_mss.functionOpenState == 11111) {
            bagCellBoardCanvas.isLockHintOn = true;
            for (int i = 1; i <= 4; i++) {
                autoForgeTitleText[i - 1].text = "";
            }
        }
        // The countdown shows only for sentence type 4 with a positive msAfterSentence, which also
        // keeps the division below from dividing by zero.
        if (GameSlot.current_mss.sentenceType == 4 && GameSlot.current_mss.msAfterSentence > 0) {
            missionCountDownArea.transform.localScale = Vector3.one;
            // missionCompleteCheckCD is in seconds and msAfterSentence in milliseconds, hence the
            // factor of 1000. With 2.5 s left of a 5000 ms wait, the bar is scaled to 0.5 wide.
            missionCountDownBar.transform.localScale = new Vector3(GameSlot.missionCompleteCheckCD * 1000f / GameSlot.current_mss.msAfterSentence, 1f, 1f);
            missionSkip.transform.localScale = Vector3.one;
            missionCountDownTimeText.text = MyStrFunc.GetRecordTimeByFloat(GameSlot.missionCompleteCheckCD);
        }
        else {
            missionCountDownArea.transform.localScale = Vector3.zero;
            missionSkip.transform.localScale = Vector3.zero;
        }
        // The rush-reading button shows only in the playing state.
        if (GameStatus.CurrentSceneState == SceneState.playing) {
            btn_rush_reading.transform.localScale = Vector3.one;
        }
        else {
            btn_rush_reading.transform.localScale = Vector3.zero;
        }
    }

    private void CheckEndingExitBtn() {
        // Outside playing_story, this leaves the exit button at whatever scale it already has.
        if (GameStatus.CurrentSceneState == SceneState.playing_story) {
            if (GameSlot.current_mss.CanReturnToEndingList) {
                storyParaExitBtn.transform.localScale = Vector3.one;
            }
            else {
                storyParaExitBtn.transform.localScale = Vector3.zero;
            }
        }
    }

    private void CheckCombineModePanelDisplay() {
        // The combine button can show only in these four play states, and then only when advanced
        // combine is open. Every other state hides it.
        if (GameStatus.CurrentSceneState == SceneState.playing ||
            GameStatus.CurrentSceneState == SceneState.playing_chapter ||
            GameStatus.CurrentSceneState == SceneState.playing_infopanel || 
            GameStatus.CurrentSceneState == SceneState.playing_pause) {
            if (GameSlot.IsOpenAdvanceCombine) {
                btn_combine_panel.transform.localScale = Vector3.one;
            }
            else {
                btn_combine_panel.transform.localScale = Vector3.zero;
            }
        }
        else {
            btn_combine_panel.transform.localScale = Vector3.zero;
        }
    }

    private void enterGameContent() {
        FromTitleToPlayingIn(true);
        TryLoadInSlot(0);
    }

    private void CheckEscapeBtn() {
        // Escape is ignored entirely while edit mode is on.
        if (isEditModeOn) {
            return;
        }
        // GetKeyUp fires once on release, and each branch returns after its action, so one press
        // triggers at most one action.
        if (Input.GetKeyUp(KeyCode.Escape)) {
            // On the title screen, Escape quits the application.
            if (GameStatus.CurrentSceneState == SceneState.title) {
                Application.Quit();
                return;
            }
            // During play, Escape opens the pause menu in NormalMode and the hero info panel in
            // abyss mode. Other play modes do nothing.
            if (GameStatus.CurrentSceneState == SceneState.playing) {
                if (GameStatus.CurrentPlayMode == PlayMode.NormalMode) {
                    ClickPauseBtn();
                    return;
                }
                if (GameStatus.CurrentPlayMode == PlayMode.abyss) {
                    AbyssOpenHeroInfoPanel();
                    return;
                }
            }
            else if (GameStatus.CurrentSceneState == SceneState.playing_pause) {
                // While paused, only NormalMode responds, through the same ClickPauseBtn used to
                // pause. An abyss pause ignores Escape.
                if (GameStatus.CurrentPlayMode == PlayMode.NormalMode) {
                    ClickPauseBtn();
                    return;
                }
            }
            else {
                // In other states, Escape closes whatever the state names: the info panel, the
                // in-play hero info, the ending list or the abyss mode list.
                if (GameStatus.CurrentSceneState == SceneState.playing_infopanel) {
                    CloseInfoPanel();
                    return;
                }
                if (GameStatus.CurrentSceneState == SceneState.abyss_hero_info_check_inplaying) {
                    AbyssCloseHeroInfoPanel();
                    return;
                }
                if (GameStatus.CurrentSceneState == SceneState.endinglist) {
                    CloseEndingList();
                    return;
                }
                if (GameStatus.CurrentSceneState == SceneState.abyss_choose) {
                    ExitAbyssModeChooseList();
                }
            }
        }
    }

    /// <summary>
    /// F1 to F7 and C act according to scene state and play mode. The digit keys 1 to 8 play forge
    /// sounds 1 to 8. The right mouse button adds codes by screen corner, and the middle button
    /// clears them. Several abyss branches set GameSlot.abyssHasCheat2.
    /// </summary>
    private void Cheat() {
        if (Input.GetKeyUp(KeyCode.F1)) {
            Debug.Log(System.DateTime.Now.ToString("yyyy-MM-dd HH:mm"));
            // Logs the first abyss hero's level and exp, so abyssHeroLvList and abyssHeroExpList
            // need at least one entry.
            Debug.Log(GameSlot.abyssHeroLvList[0] + ":" + GameSlot.abyssHeroExpList[0]);
            Debug.Log(GameStatus.CurrentSceneState);
            if (GameStatus.CurrentSceneState == SceneState.playing) {
                // In abyss play, F1 adds 1000 exp only on stage 2. In positive_main it queues 30
                // coins of type 100 and flags the abyss hero as changed.
                if (GameStatus.CurrentPlayMode == PlayMode.abyss && GameSlot.dataBag.currentAbyssStageId == 2) {
                    GameSlot.dataBag.currentExpGot += 1000;
                }
            }
            else if (GameStatus.CurrentSceneState == SceneState.positive_main) {
                COOtherFunction.readyToAddCoinType = 100;
                COOtherFunction.readyToAddCoinValue = 30;
                COAbyss.abyssHeroChanged = true;
            }
        }
        else if (Input.GetKeyUp(KeyCode.F2)) {
            if (GameStatus.CurrentSceneState == SceneState.playing) {
                // Each (x, y) in cheatCodeGiveItem becomes the first two arguments of AddNewItem.
                // The bag level is then set to 30.
                for (int j = 1; j <= MapDataAbyss.cheatCodeGiveItem.Count; j++) {
                    GameSlot.dataBag.AddNewItem(MapDataAbyss.cheatCodeGiveItem[j - 1].x, MapDataAbyss.cheatCodeGiveItem[j - 1].y, 0);
                }
                GameSlot.dataBag.bagLevel = 30;
                GameSlot.abyssHasCheat2 = true;
            }
            else if (GameStatus.CurrentSceneState == SceneState.abyss_shop_buy) {
                // In the buy shop, F2 regenerates the shop items. In the sell shop, it regenerates
                // the bag from the current money and refreshes the shop info.
                GameSlot.GenerateShopItem(4, 1);
            }
            else if (GameStatus.CurrentSceneState == SceneState.abyss_shop_sell) {
                GameSlot.GenerateBagItem(4, 1, GameSlot.dataBag.money);
                UpdateShopItemInfo();
            }
            // F2 logs the current stage id whatever the state.
            Debug.Log(GameSlot.dataBag.currentAbyssStageId);
        }
        else if (Input.GetKeyUp(KeyCode.F3)) {
            // F3 moves to the next abyss stage from play, the info panel or the in-play hero info.
            // In the ending list, it activates every story knot and reports this in a message box.
            if ((GameStatus.CurrentSceneState == SceneState.playing ||
                 GameStatus.CurrentSceneState == SceneState.playing_infopanel ||
                 GameStatus.CurrentSceneState == SceneState.abyss_hero_info_check_inplaying) &&
                 GameStatus.CurrentPlayMode == PlayMode.abyss) {
                AbyssNextStage();
                GameSlot.abyssHasCheat2 = true;
            }
            else if (GameStatus.CurrentSceneState == SceneState.endinglist) {
                GameSlot.FullStoryKnots();
                COMsgbox.newMsgBoxList.Add(new MsgBox("秘籍——记忆解放！", "所有剧情节点被激活了！", SystemFunctionType.none));
            }
        }
        else if (Input.GetKeyUp(KeyCode.F4)) {
            if (GameStatus.CurrentSceneState == SceneState.abyss_ranking_list) {
                // Adds five ranking records whose last argument runs 140, 150, 160, 170 and 180.
                for (int k = 1; k <= 5; k++) {
                    GameSlot.TryAddNewRecordMannually(28, 10, 7, 130 + k * 10);
                }
            }
        }
        else if (Input.GetKeyUp(KeyCode.F5)) {
            if (GameStatus.CurrentPlayMode == PlayMode.abyss) {
                // F5 sets the stage id to 45, and F6 and F7 add 10 or 100 to it. In each case
                // AbyssNextStage is called after the id has changed.
                GameSlot.dataBag.currentAbyssStageId = 45;
                AbyssNextStage();
                GameSlot.abyssHasCheat2 = true;
            }
        }
        else if (Input.GetKeyUp(KeyCode.F6)) {
            if (GameStatus.CurrentPlayMode == PlayMode.abyss) {
                GameSlot.dataBag.currentAbyssStageId += 10;
                AbyssNextStage();
                GameSlot.abyssHasCheat2 = true;
            }
        }
        else if (Input.GetKeyUp(KeyCode.F7)) {
            // On ranking panel 3, F7 adds five endless records instead. l = 1..5 gives third and
            // fourth arguments from (101, 1010) up to (501, 5010).
            if (GameStatus.CurrentSceneState == SceneState.abyss_ranking_list && COAbyssRankingList.panelId == 3) {
                for (int l = 1; l <= 5; l++) {
                    GameSlot.TryAddEndlessRecordManually(6, 99, l * 100 + 1, l * 1000 + 10);
                }
            }
            else {
                if (GameStatus.CurrentPlayMode == PlayMode.abyss) {
                    GameSlot.dataBag.currentAbyssStageId += 100;
                    AbyssNextStage();
                    GameSlot.abyssHasCheat2 = true;
                }
            }
        }
        else if (Input.GetKeyUp(KeyCode.C)) {
            // C logs the current stage's short code together with its scene attributes.
            Debug.Log(GameSlot.dataBag.CurrentAbyssStage.ShortCodeWithSceneAttri);
        }

        // 音效测试
        if (Input.GetKeyUp(KeyCode.Alpha1)) {
            GameSound.PlayForgeSound(1);
        }
        if (Input.GetKeyUp(KeyCode.Alpha2)) {
            GameSound.PlayForgeSound(2);
        }
        if (Input.GetKeyUp(KeyCode.Alpha3)) {
            GameSound.PlayForgeSound(3);
        }
        if (Input.GetKeyUp(KeyCode.Alpha4)) {
            GameSound.PlayForgeSound(4);
        }
        if (Input.GetKeyUp(KeyCode.Alpha5)) {
            GameSound.PlayForgeSound(5);
        }
        if (Input.GetKeyUp(KeyCode.Alpha6)) {
            GameSound.PlayForgeSound(6);
        }
        if (Input.GetKeyUp(KeyCode.Alpha7)) {
            GameSound.PlayForgeSound(7);
        }
        if (Input.GetKeyUp(KeyCode.Alpha8)) {
            GameSound.PlayForgeSound(8);
        }

        // Positions are measured from (270, 480), with screen y growing upward. A right-click more
        // than 100 px left and 200 px above that point adds code 1, right and above adds 2, left
        // and below adds 3, and right and below adds 4. Clicks nearer the middle add nothing.
        if (Input.GetMouseButtonDown(1)) {
            if (Input.mousePosition.x - 270f < -100f && Input.mousePosition.y - 480f > 200f) {
                Debug.Log("code 1");
                GameSlot.AddCheatCode(1);
            }
            if (Input.mousePosition.x - 270f > 100f && Input.mousePosition.y - 480f > 200f) {
                Debug.Log("code 2");
                GameSlot.AddCheatCode(2);
            }
            if (Input.mousePosition.x - 270f < -100f && Input.mousePosition.y - 480f < -200f) {
                Debug.Log("code 3");
                GameSlot.AddCheatCode(3);
            }
            if (Input.mousePosition.x - 270f > 100f && Input.mousePosition.y - 480f < -200f) {
                Debug.Log("code 4");
                GameSlot.AddCheatCode(4);
            }
        }
        // A middle-click clears the code list first, then acts by state: a paused abyss game
        // restarts, and the buy shop regenerates its items and returns.
        if (Input.GetMouseButtonDown(2)) {
            Debug.Log("cheat code cleared");
            GameSlot.cheatCodeList.Clear();
            if (GameStatus.CurrentSceneState == SceneState.playing_pause) {
                if (GameStatus.CurrentPlayMode == PlayMode.abyss) {
                    RestartAbyss();
                }
            }
            else {
                if (GameStatus.CurrentSceneState == SceneState.abyss_shop_buy) {
                    GameSlot.GenerateShopItem(4, 1);
                    return;
                }
                if (GameStatus.CurrentSceneState == SceneState.abyss_shop_sell) {
                    if (GameSlot.dataBag.item.Count > 0) {
                        int itemCount = GameSlot.dataBag.item.Count;
                        // In the sell shop, a bag whose first and last items both have id 4 is
                        // levelled up in place, but only inside the editor. Outside the editor,
                        // such a bag is left unchanged.
                        if (GameSlot.dataBag.item[0].id == 4 && GameSlot.dataBag.item[itemCount - 1].id == 4) {
                            if (LoadManager.isInEditor) {
                                for (int i = 1; i <= itemCount; i++) {
                                    // Each item gains one level, capped at 990, and its board
                                    // position is flagged as changed.
                                    GameSlot.dataBag.item[i - 1].lv++;
                                    if (GameSlot.dataBag.item[i - 1].lv > 990) {
                                        GameSlot.dataBag.item[i - 1].lv = 990;
                                    }
                                    int pId = GameSlot.dataBag.item[i - 1].pId;
                                    GameSlot.dataBag.boardHasChanged[pId - 1] = true;
                                    GameSlot.abyssHasCheat2 = true;
                                    UpdateShopItemInfo();
                                }
                            }
                        }
                        else {
                            // Any other sell-shop bag, empty or not, is regenerated from the
                            // current money, and the shop info is refreshed.
                            GameSlot.GenerateBagItem(4, 1, GameSlot.dataBag.money);
                            UpdateShopItemInfo();
                        }
                    }
                    else {
                        GameSlot.GenerateBagItem(4, 1, GameSlot.dataBag.money);
                        UpdateShopItemInfo();
                    }
                }
            }
        }
    }

    /// <summary>
    /// isSystemOrderFunctionOn is true while an order runs, and most branches clear it. The
    /// timeline, spirit-screen, four animation and both StartGameFromKnot types are removed from
    /// the queue with the flag still true.
    /// </summary>
    private void CheckSystemOrderList() {
        if (GameSlot.systemOrderFunctionList.Count > 0) {
            GameSlot.isSystemOrderFunctionOn = true;
            if (GameSlot.systemOrderFunctionList[0].funType == SystemFunctionType.clearSlot) {
                GameSlot.ClearStoryKnots(ClearStoryKnotsType.ManualClear);
                GameSlot.isSystemOrderFunctionOn = false;
            }
            else if (GameSlot.systemOrderFunctionList[0].funType == SystemFunctionType.updateBagValues) {
                UpdateCurrentBagValue();
                GameSlot.isSystemOrderFunctionOn = false;
            }
            else if (GameSlot.systemOrderFunctionList[0].funType == SystemFunctionType.autoDissolveUntilTargetLevel) {
                AutoDissolveUntilDisappear();
                GameSlot.isSystemOrderFunctionOn = false;
            }
            else if (GameSlot.systemOrderFunctionList[0].funType == SystemFunctionType.autoDissolveUntileTargetLevel_instantly) {
                // dissolveUntilTargetLv is set first, so it is already in place when
                // TryDissolveToEndStep2 runs.
                GameSlot.dissolveUntilTargetLv = true;
                Debug.Log("target lv =" + GameSlot.targetDissolveLv);
                TryDissolveToEndStep2();
                GameSlot.isSystemOrderFunctionOn = false;
            }
            else if (GameSlot.systemOrderFunctionList[0].funType == SystemFunctionType.forceUpdateAllItemIcon) {
                bagCellBoardCanvas.UpdateItemCell();
                GameSlot.isSystemOrderFunctionOn = false;
            }
            else if (GameSlot.systemOrderFunctionList[0].funType == SystemFunctionType.updateItemPanel) {
                UpdateCurrentItemValue(0);
                GameSlot.isSystemOrderFunctionOn = false;
            }
            else if (GameSlot.systemOrderFunctionList[0].funType == SystemFunctionType.updateSlotBrief) {
                UpdateSaveLoadSlotBriefText();
                GameSlot.isSystemOrderFunctionOn = false;
            }
            else if (GameSlot.systemOrderFunctionList[0].funType == SystemFunctionType.advancedCrystalDissolveWarning) {
                // This warning type only resets lastProtectDissolveWarned and logs the target
                // level.
                GameSlot.lastProtectDissolveWarned = false;
                Debug.Log("target lv =" + GameSlot.targetDissolveLv);
                GameSlot.isSystemOrderFunctionOn = false;
            }
            else if (GameSlot.systemOrderFunctionList[0].funType == SystemFunctionType.forge) {
                Forge();
                GameSlot.isSystemOrderFunctionOn = false;
            }
            else if (GameSlot.systemOrderFunctionList[0].funType == SystemFunctionType.confirmThrowItem) {
                ConfirmThrowItem();
                GameSlot.isSystemOrderFunctionOn = false;
            }
            else if (GameSlot.systemOrderFunctionList[0].funType == SystemFunctionType.cellCoverProtect) {
                // coef carries the order's arguments: two for cellCoverProtect, and three plus
                // true for the drop below. coef must hold that many, or indexing throws.
                CellCoverProtect(GameSlot.systemOrderFunctionList[0].coef[0], GameSlot.systemOrderFunctionList[0].coef[1]);
                GameSlot.isSystemOrderFunctionOn = false;
            }
            else if (GameSlot.systemOrderFunctionList[0].funType == SystemFunctionType.abyssMonsterDropAfterTake) {
                SystemDropNewItem(GameSlot.systemOrderFunctionList[0].coef[0], GameSlot.systemOrderFunctionList[0].coef[1], GameSlot.systemOrderFunctionList[0].coef[2], true);
                GameSlot.isSystemOrderFunctionOn = false;
            }
            else if (GameSlot.systemOrderFunctionList[0].funType == SystemFunctionType.showPlayingUIItemAndMission) {
                // A distance over 100 from playingPanelItemCellShowPosition counts as hidden, so
                // showing starts only from the hidden position. Both coroutines are stopped by
                // name first, so the new show doesn't run alongside an earlier show or hide.
                if (Vector3.Distance(playingPanelItemCell.transform.localPosition, playingPanelItemCellShowPosition) > 100f) {
                    StopCoroutine("HidePlayingUIItemAndMissionCR");
                    StopCoroutine("ShowPlayingUIItemAndMissionCR");
                    StartCoroutine("ShowPlayingUIItemAndMissionCR");
                }
                GameSlot.isSystemOrderFunctionOn = false;
            }
            else if (GameSlot.systemOrderFunctionList[0].funType == SystemFunctionType.hidePlayingUIItemAndMission) {
                // Hiding is the mirror case: it starts only while the cell is within 100 of the
                // show position.
                if (Vector3.Distance(playingPanelItemCell.transform.localPosition, playingPanelItemCellShowPosition) < 100f) {
                    StopCoroutine("ShowPlayingUIItemAndMissionCR");
                    StopCoroutine("HidePlayingUIItemAndMissionCR");
                    StartCoroutine("HidePlayingUIItemAndMissionCR");
                }
                GameSlot.isSystemOrderFunctionOn = false;
            }
            else if (GameSlot.systemOrderFunctionList[0].funType == SystemFunctionType.clearAllBubble) {
                ClearAllBubble();
                GameSlot.isSystemOrderFunctionOn = false;
            }
            else if (GameSlot.systemOrderFunctionList[0].funType == SystemFunctionType.closeInfoPanel) {
                CloseInfoPanel();
                GameSlot.isSystemOrderFunctionOn = false;
            }
            else if (GameSlot.systemOrderFunctionList[0].funType == SystemFunctionType.skipStory) {
                // Skipping keeps the manual-read setting in preIsManualReadState, turns manual
                // reading off and speeds up time. With defaultReadSpeed 0.08, the scale is 0.5 /
                // 0.1 = 5.
                GameSlot.preIsManualReadState = GameSlot.isManualRead;
                GameSlot.isManualRead = false;
                Time.timeScale = 0.5f / (0.02f + GameSlot.defaultReadSpeed);
                ExitSpeedSkipCurtain.transform.localScale = Vector3.one;
                GameSlot.isSystemOrderFunctionOn = false;
            }
            else if (GameSlot.systemOrderFunctionList[0].funType == SystemFunctionType.removeExitSpeedSkipCurtain) {
                // Both curtain-removal types only hide the skip curtain and log which call it was.
                // They leave timeScale and isManualRead untouched.
                ExitSpeedSkipCurtain.transform.localScale = Vector3.zero;
                Debug.Log("system call #42");
                GameSlot.isSystemOrderFunctionOn = false;
            }
            else if (GameSlot.systemOrderFunctionList[0].funType == SystemFunctionType.removeExitSpeedSkipCurtain2) {
                ExitSpeedSkipCurtain.transform.localScale = Vector3.zero;
                Debug.Log("system call #43");
                GameSlot.isSystemOrderFunctionOn = false;
            }
            else if (GameSlot.systemOrderFunctionList[0].funType == SystemFunctionType.fromPlayingToEndingList) {
                FromPlayingToEndingList();
                GameSlot.isSystemOrderFunctionOn = false;
            }
            else if (GameSlot.systemOrderFunctionList[0].funType == SystemFunctionType.startNewAbyssGame) {
                // StartNewAbyssGame gets 0 here and 1 for StartNewAbyssGameWithLevelOne.
                StartNewAbyssGame(0);
                GameSlot.isSystemOrderFunctionOn = false;
            }
            else if (GameSlot.systemOrderFunctionList[0].funType == SystemFunctionType.abyssNextStage) {
                AbyssNextStage();
                GameSlot.isSystemOrderFunctionOn = false;
            }
            else if (GameSlot.systemOrderFunctionList[0].funType == SystemFunctionType.GetResultAndExitAbyss) {
                // The result is taken before leaving abyss mode.
                GetResultBeforeExitAbyss();
                ExitAbyssAfterSaved();
                GameSlot.isSystemOrderFunctionOn = false;
            }
            else if (GameSlot.systemOrderFunctionList[0].funType == SystemFunctionType.PauseAbyssAndReturnTitle) {
                PauseAbyssAndReturnTitle();
                GameSlot.isSystemOrderFunctionOn = false;
            }
            else if (GameSlot.systemOrderFunctionList[0].funType == SystemFunctionType.UpdateAbyssBasicValue) {
                UpdateAbyssBasicValue();
                GameSlot.isSystemOrderFunctionOn = false;
            }
            else if (GameSlot.systemOrderFunctionList[0].funType == SystemFunctionType.AbyssNextMonster) {
                Debug.Log("打败了一个怪物，进入下一个怪物//被引用位置：无？");
                AbyssNextMonster();
                GameSlot.isSystemOrderFunctionOn = false;
            }
            else if (GameSlot.systemOrderFunctionList[0].funType == SystemFunctionType.UpdateAbyssSettingText) {
                UpdateAbyssSettingText();
                GameSlot.isSystemOrderFunctionOn = false;
            }
            else if (GameSlot.systemOrderFunctionList[0].funType == SystemFunctionType.StartNewAbyssGameWithLevelOne) {
                StartNewAbyssGame(1);
                GameSlot.isSystemOrderFunctionOn = false;
            }
            else if (GameSlot.systemOrderFunctionList[0].funType == SystemFunctionType.GiveUpAndExitAbyss) {
                GiveUpToExitAbyss();
                GameSlot.isSystemOrderFunctionOn = false;
            }
            else if (GameSlot.systemOrderFunctionList[0].funType == SystemFunctionType.EnterAbyssModeChooseList) {
                EnterAbyssModeChooseList();
                GameSlot.isSystemOrderFunctionOn = false;
            }
            else if (GameSlot.systemOrderFunctionList[0].funType == SystemFunctionType.StartSurvey) {
                StartSurvey();
                GameSlot.isSystemOrderFunctionOn = false;
            }
            else if (GameSlot.systemOrderFunctionList[0].funType == SystemFunctionType.ContinueAbyssGame) {
                // ContinueAbyssGame gets false here and true for abyss_code_continue.
                ContinueAbyssGame(false);
                GameSlot.isSystemOrderFunctionOn = false;
            }
            else if (GameSlot.systemOrderFunctionList[0].funType == SystemFunctionType.EnterAbyssModeChooseList2) {
                // EnterAbyssModeChooseList2 runs the same method as EnterAbyssModeChooseList.
                EnterAbyssModeChooseList();
                GameSlot.isSystemOrderFunctionOn = false;
            }
            else if (GameSlot.systemOrderFunctionList[0].funType == SystemFunctionType.PayToRefreshShopItems) {
                PayToRefreshShopItems();
                GameSlot.isSystemOrderFunctionOn = false;
            }
            else if (GameSlot.systemOrderFunctionList[0].funType == SystemFunctionType.UpdateAbyssBuffsIcon) {
                UpdateAbyssBuffsIcon();
                GameSlot.isSystemOrderFunctionOn = false;
            }
            else if (GameSlot.systemOrderFunctionList[0].funType == SystemFunctionType.restartAbyss) {
                RestartAbyss();
                GameSlot.isSystemOrderFunctionOn = false;
            }
            else if (GameSlot.systemOrderFunctionList[0].funType == SystemFunctionType.recoverToBasicItem) {
                // returnTargetOrderId is a 1-based index into the bag's item list, and
                // returnTargetPositionId is a 1-based board position. The item's id is replaced
                // and that position is flagged as changed.
                GameSlot.dataBag.item[GameSlot.returnTargetOrderId - 1].id = GameSlot.returnToItemId;
                GameSlot.dataBag.boardHasChanged[GameSlot.returnTargetPositionId - 1] = true;
                GameSlot.isSystemOrderFunctionOn = false;
            }
            else if (GameSlot.systemOrderFunctionList[0].funType == SystemFunctionType.recoverToCrystal) {
                // Same as recoverToBasicItem, but the item takes returnToCrystalId.
                GameSlot.dataBag.item[GameSlot.returnTargetOrderId - 1].id = GameSlot.returnToCrystalId;
                GameSlot.dataBag.boardHasChanged[GameSlot.returnTargetPositionId - 1] = true;
                GameSlot.isSystemOrderFunctionOn = false;
            }
            else if (GameSlot.systemOrderFunctionList[0].funType == SystemFunctionType.timelineIconChange) {
                // The timeline and spirit-screen types only print a bullet, and the four animation
                // types below do nothing here. All of them are still removed from the queue.
                TextBullet.printErrorInfoBullet("时间线图标变动");
            }
            else if (GameSlot.systemOrderFunctionList[0].funType == SystemFunctionType.showSpiritComputerScreenAnimation) {
                TextBullet.printErrorInfoBullet("精灵界标题出现");
            }
            else if (GameSlot.systemOrderFunctionList[0].funType == SystemFunctionType.recoverMindAni_1 || 
                GameSlot.systemOrderFunctionList[0].funType == SystemFunctionType.recoverMindAni_2 || 
                GameSlot.systemOrderFunctionList[0].funType == SystemFunctionType.stopChangeAni_1 || 
                GameSlot.systemOrderFunctionList[0].funType == SystemFunctionType.stopChangeAni_2) {
            }
            else if (GameSlot.systemOrderFunctionList[0].funType == SystemFunctionType.openLoadMenuInTitle) {
                OpenLoadMenuInTitle_step2();
                GameSlot.isSystemOrderFunctionOn = false;
            }
            else if (GameSlot.systemOrderFunctionList[0].funType == SystemFunctionType.link_to_abyss_secret_club) {
                COAbyssRankingList.JumpToSecreteQQGroup_Static();
                GameSlot.isSystemOrderFunctionOn = false;
            }
            else if (GameSlot.systemOrderFunctionList[0].funType == SystemFunctionType.abyss_secret_club_failed) {
                // If the link fails, a message box offers the abyss_secret_club_fix_copy order.
                // That order copies the group string from MyLinks to the clipboard and confirms in
                // a second message box.
                COMsgbox.newMsgBoxList.Add(new MsgBox(SentenceBank.GetStr("abyss_secret_offer_fix_title"),
                                                      SentenceBank.GetStr("abyss_secret_offer_fix_desc") + MyLinks.SecretQQGroupStr,
                                                      SystemFunctionType.abyss_secret_club_fix_copy, true));
                GameSlot.isSystemOrderFunctionOn = false;
            }
            else if (GameSlot.systemOrderFunctionList[0].funType == SystemFunctionType.abyss_secret_club_fix_copy) {
                GUIUtility.systemCopyBuffer = MyLinks.SecretQQGroupStr;
                COMsgbox.newMsgBoxList.Add(new MsgBox(SentenceBank.GetStr("complete"), SentenceBank.GetStr("abyss_secret_offer_fix_complete"), SystemFunctionType.none));
                GameSlot.isSystemOrderFunctionOn = false;
            }
            else if (GameSlot.systemOrderFunctionList[0].funType == SystemFunctionType.abyss_endless_mode_open) {
                // Stores today's day count since 2000-01-01, from MyMathf.StdDay, under the key
                // abyss_endless_mode_open.
                PlayerPrefs.SetInt("abyss_endless_mode_open", MyMathf.StdDay());
                GameSlot.isSystemOrderFunctionOn = false;
            }
            else if (GameSlot.systemOrderFunctionList[0].funType == SystemFunctionType.abyss_code_continue) {
                ContinueAbyssGame(true);
                GameSlot.isSystemOrderFunctionOn = false;
            }
            else if (GameSlot.systemOrderFunctionList[0].funType == SystemFunctionType.saveSlot) {
                // coef[0] is the slot number. The brief text is rebuilt so the slot list shows the
                // new save.
                GameSlot.SaveSlot(GameSlot.systemOrderFunctionList[0].coef[0]);
                UpdateSaveLoadSlotBriefText();
                GameSlot.isSystemOrderFunctionOn = false;
            }
            else if (GameSlot.systemOrderFunctionList[0].funType == SystemFunctionType.loadSlot) {
                // Loading closes the load list, leaves pause and plays the curtain, stopping each
                // coroutine by name first so it restarts rather than runs twice. The slot is
                // loaded after the playing UI is reset. The sentence, board and bag refreshes come
                // after the load, so they read the loaded data.
                StopCoroutine("CloseLoadListCR");
                StartCoroutine("CloseLoadListCR");
                StopCoroutine("ExitPausePlayingCR");
                StartCoroutine("ExitPausePlayingCR");
                StopCoroutine("CurtainLeafInOutInPlaying");
                StartCoroutine("CurtainLeafInOutInPlaying");
                ResetPlayingUIUnits();
                GameSlot.LoadSingleSlot(GameSlot.systemOrderFunctionList[0].coef[0]);
                StartGameAndStartNewSentence();
                bagCellBoardCanvas.UpdateItemCell();
                UpdateCurrentBagValue();
                GameSlot.isSystemOrderFunctionOn = false;
            }
            else if (GameSlot.systemOrderFunctionList[0].funType == SystemFunctionType.saveLayout) {
                // Saving a layout also rebuilds the slot brief text.
                GameSlot.SaveLayout(GameSlot.systemOrderFunctionList[0].coef[0]);
                UpdateSaveLoadSlotBriefText();
                GameSlot.isSystemOrderFunctionOn = false;
            }
            else if (GameSlot.systemOrderFunctionList[0].funType == SystemFunctionType.loadLayout) {
                StopCoroutine("CloseLoadListCR");
                StartCoroutine("CloseLoadListCR");
                // A layout load puts the scene into the sell shop, then refreshes shop info and
                // the board from the loaded layout.
                GameSlot.LoadSingleLayout(GameSlot.systemOrderFunctionList[0].coef[0]);
                GameStatus.CurrentSceneState = SceneState.abyss_shop_sell;
                UpdateShopItemInfo();
                bagCellBoardCanvas.UpdateItemCell();
                GameSlot.isSystemOrderFunctionOn = false;
            }
            else if (GameSlot.systemOrderFunctionList[0].funType == SystemFunctionType.StartGameFromKnot) {
                StartGameFromKnot(GameSlot.systemOrderFunctionList[0].coef[0], GameSlot.systemOrderFunctionList[0].coef[1]);
            }
            else if (GameSlot.systemOrderFunctionList[0].funType == SystemFunctionType.StartGameFromKnotAtSwitchMission) {
                StartGameFromKnotAtSwitchMission(GameSlot.systemOrderFunctionList[0].coef[0], GameSlot.systemOrderFunctionList[0].coef[1]);
            }
            else if (GameSlot.systemOrderFunctionList[0].funType == SystemFunctionType.jumpToSentence) {
                // coef gives type, id and knotType for StoryJumpTo. StartNewSentence follows so
                // play resumes at the jump target.
                int type = GameSlot.systemOrderFunctionList[0].coef[0];
                int id = GameSlot.systemOrderFunctionList[0].coef[1];
                int knotType = GameSlot.systemOrderFunctionList[0].coef[2];
                GameSlot.StoryJumpTo(type, id, knotType, false);
                GameSlot.StartNewSentence();
                GameSlot.isSystemOrderFunctionOn = false;
            }
            else {
                // An unhandled type logs and returns before RemoveAt. It stays at the head of the
                // queue with isSystemOrderFunctionOn still true, and later orders wait behind it.
                Debug.Log("function not in copanellist");
                return;
            }
            // Removal comes after the handler, so an order leaves the queue only once its branch
            // has run.
            GameSlot.systemOrderFunctionList.RemoveAt(0);
        }
    }
}
