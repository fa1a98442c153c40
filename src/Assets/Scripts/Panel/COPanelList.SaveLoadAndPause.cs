/*
 * Runs the title, playing and pause screens of this panel, plus the lists for save slots and for
 * abyss start layouts. Every public entry point checks GameStatus.CurrentSceneState first, and
 * most also check that no message box is open. Each transition sets the new state before its
 * animation runs, so the gates already see the new screen while it is still moving. Coroutines are
 * started and stopped by name, so a second click restarts the animation instead of stacking a
 * copy. Saving, loading and other risky actions go through COMsgbox.newMsgBoxList with a
 * SystemOrderFunctionUnit, so they happen only after the player confirms.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public partial class COPanelList : MonoBehaviour
{

    /// <summary>
    /// Plays the leaf curtain: 10 passes over 17 columns give 170 leaves. Each leaf is randomly one
    /// of leaf[0] or leaf[1] (the upper bound of the int Random.Range is excluded) and is kept in
    /// leavesInTitle. After about one second the curtain is collapsed again.
    /// </summary>
    IEnumerator CurtainLeafInOutInPlaying()
    {

        // Opens the curtain at full scale with a fully transparent image, so only the leaves show
        // over the screen.
        imageCurtain.color = new Color(0f, 0f, 0f, 0f);
        curtain.transform.localScale = new Vector3(1f, 1f, 1f);

        // ii is not used inside the body, so this outer loop only repeats the column pass 10
        // times.
        for (int ii = -6; ii <= 3; ii++)
        {
            for (int jj = -8; jj <= 8; jj++)
            {
                leavesInTitle.Add(
                    Instantiate(leaf[Random.Range(0, 2)], effectsCurtain.transform)
                    );
                // Jitters each leaf by -50..49 units and tilts it by -30..29 degrees, so the 10
                // copies in a column do not overlap exactly.
                leavesInTitle[leavesInTitle.Count - 1].transform.localPosition = new Vector3(Random.Range(-50, 50), Random.Range(-50, 50), 0f);
                leavesInTitle[leavesInTitle.Count - 1].transform.localRotation = Quaternion.Euler(0f, 0f, Random.Range(-30, 30));

                // Each column has its own target x: 330 + (jj + 8) * 50, so jj = -8 gives 330 and
                // jj = 8 gives 1130, which spreads the swirl across the screen.
                leavesInTitle[leavesInTitle.Count - 1].GetComponent<TurningLeafUnit>().startLeaf(Random.Range(0, 180), new Vector3(330 + (jj + 8) * 50, 0f, 0f), 2f, LeafTurningType.swirlOutside);
            }
        }
        // Waits roughly one second of frame time so the leaves can play out before the curtain is
        // closed.
        for (float t = 0f; t <= 1f; t += Time.deltaTime)
        {
            yield return 0;
        }

        // A zero x-scale is how this panel hides a layer without deactivating it.
        curtain.transform.localScale = new Vector3(0f, 1f, 1f);
    }

    /// <summary>
    /// Zooms and shifts the whole title layer for 1/speedScale seconds, then puts the layer back at
    /// its base transform and hides the title.
    /// </summary>
    IEnumerator newGameBtnStartCR(float speedScale = 1f)
    {
        float t = 0f;
        while (t <= 1f)
        {
            // Scale and offset grow linearly with t. For example, t = 0.5 gives scale 1.4 and
            // position (-106.5, 186), and t = 1 gives 1.8 at (-213, 372).
            title_total_layer.transform.localScale = new Vector3(1f + t * .8f, 1f + t * .8f, 1f);
            title_total_layer.transform.localPosition = new Vector3(-t * 213f, t * 372f, 1f);
            yield return 0;
            t += Time.deltaTime * speedScale;
        }
        // The reset is safe only because the next line hides the title, so the jump back to
        // identity is never seen.
        title_total_layer.transform.localScale = new Vector3(1f, 1f, 1f);
        title_total_layer.transform.localPosition = new Vector3(0f, 0f, 0f);
        title.transform.localScale = new Vector3(0f, 1f, 1f);

    }

    /// <summary>
    /// Moves from the title into story play. With isNew set, it uses the curtain and the title zoom
    /// for a new game. Otherwise it uses the leaf curtain, as used after loading a slot from the
    /// title.
    /// </summary>
    IEnumerator FromTitleToPlayingIn(bool isNew = true)
    {
        // Input stays locked until the transition finishes, so clicks during the animation cannot
        // start another action.
        GameStatus.canControl = false;
        GameStatus.CurrentSceneState = SceneState.playing;
        GameStatus.CurrentPlayMode = PlayMode.story;

        // The playing UI is reset and the first sentence started before any animation, so the
        // screen under the curtain is already correct when it opens.
        ResetPlayingUIUnits();
        StartGameAndStartNewSentence();
        bagCellBoardCanvas.UpdateItemCell();
        UpdateCurrentBagValue();

        float speedScale = 1f;
        // The speedScale values here are passed as objects through the string overload of
        // StartCoroutine. This is what allows them to be stopped by name.
        if (isNew)
        {
            speedScale = 1f;
            StopCoroutine("CurtainInOut");
            StartCoroutine("CurtainInOut", speedScale);
            StopCoroutine("newGameBtnStartCR");
            StartCoroutine("newGameBtnStartCR", speedScale);

            float t = 0f;
            while (t <= 1f)
            {
                yield return 0;
                t += Time.deltaTime * speedScale;
            }
            // This wait lasts as long as the zoom started above, so the playing layer is placed
            // only after the title animation ends.
            playing.transform.localPosition = new Vector3(0f, 0f, 0f);
            playing.transform.localScale = new Vector3(1f, 1f, 1f);

        }
        else
        {
            // The loaded-game path places the playing layer at x = -540 and runs no wait, so
            // control is given back in the same frame.
            playing.transform.localPosition = new Vector3(-540, 0f, 0f);
            playing.transform.localScale = new Vector3(1f, 1f, 1f);

            StopCoroutine("CurtainLeafInOut");
            StartCoroutine("CurtainLeafInOut");
        }
        // Control is restored only if the state is still playing. If something moved the scene
        // elsewhere during the wait, input stays locked.
        if (GameStatus.CurrentSceneState == SceneState.playing)
        {
            GameStatus.canControl = true;
        }

    }

    /// <summary>
    /// Quits from the pause menu to the title. It acts only while control is enabled and the game
    /// is paused.
    /// </summary>
    public void FromPlayingToTitle()
    {
        if (GameStatus.canControl && GameStatus.CurrentSceneState == SceneState.playing_pause)
        {
            // The pause buttons are hidden at once. The pause overlay then fades out while the
            // title transition runs alongside it.
            ResetPauseBtnsPosition();
            StopCoroutine("StoryParagraphAnimationCRFull");
            StopCoroutine("StoryParagraphAnimationCR");
            StopCoroutine("FromPlayingToTitleIn");
            StartCoroutine(FromPlayingToTitleIn());
            StopCoroutine("PausePlayingCR");
            StopCoroutine("ExitPausePlayingCR");
            StartCoroutine("ExitPausePlayingCR");
        }

    }

    /// <summary>
    /// Fades a black curtain in over about one second, swaps the layers while the screen is fully
    /// black, then fades it out over about one second.
    /// </summary>
    IEnumerator FromPlayingToTitleIn()
    {

        // The state is set to title before the fade, so the playing-only entry points refuse input
        // during the transition.
        GameStatus.CurrentSceneState = SceneState.title;

        imageCurtain.color = new Color(0f, 0f, 0f, 0f);
        curtain.transform.localScale = new Vector3(1f, 1f, 1f);

        // Alpha rises with elapsed time, from 0 to 1, over about one second.
        for (float t = 0f; t <= 1; t += Time.deltaTime)
        {
            imageCurtain.color = new Color(0f, 0f, 0f, t);
            yield return 0;
        }
        imageCurtain.color = new Color(0f, 0f, 0f, 1f);
        // These layer swaps happen only while the curtain is opaque, so the player never sees the
        // story layers, title, playing layer and ending list change.
        storyParagraphBackLayer.transform.localScale = new Vector3(0f, 1f, 1f);
        storyParagraphBackBack.transform.localScale = new Vector3(0f, 1f, 1f);

        title.transform.localScale = new Vector3(1f, 1f, 1f);
        playing.transform.localScale = new Vector3(0f, 1f, 1f);

        endingList.transform.localScale = new Vector3(1f, 1f, 1f);

        // Mirror of the fade-in. The loop ends once t drops below zero, and the following lines
        // clamp alpha to exactly 0 and collapse the curtain.
        for (float t = 1f; t >= 0; t -= Time.deltaTime)
        {
            imageCurtain.color = new Color(0f, 0f, 0f, t);
            yield return 0;
        }
        imageCurtain.color = new Color(0f, 0f, 0f, 0f);
        curtain.transform.localScale = new Vector3(0f, 1f, 1f);

    }

    /// <summary>
    /// Advances the slot to a new sentence and then redraws the playing background. The background
    /// update runs second so it reflects the new sentence.
    /// </summary>
    void StartGameAndStartNewSentence()
    {
        GameSlot.StartNewSentence();
        UpdatePlayingBack();
    }

    /// <summary>
    /// Routes a slot button to save, load, layout save or layout load, based on which list the
    /// current state says is open. In any other state the click does nothing.
    /// </summary>
    public void TrySaveOrLoadInSlot(int id = 0)
    {
        if (GameStatus.CurrentSceneState == SceneState.playing_savelist)
        {
            TrySaveInSlot(id);
        }
        else if (GameStatus.CurrentSceneState == SceneState.playing_loadlist || GameStatus.CurrentSceneState == SceneState.title_loadlist)
        {
            TryLoadInSlot(id);
        }
        else if (GameStatus.CurrentSceneState == SceneState.abyss_layout_save)
        {
            AbyssStartLayoutSave(id);
        }
        else if (GameStatus.CurrentSceneState == SceneState.abyss_layout_load)
        {
            AbyssStartLayoutLoad(id);
        }
    }
    /// <summary>
    /// Saves the game into a slot, asking before it overwrites. The saveSlot order carries the
    /// absolute slot id, not the button index.
    /// </summary>
    void TrySaveInSlot(int id = 0)
    {
        if (GameSlot.CanSave)
        {
            int idNew = 0;
            // Button 0 always maps to slot 0 on every page. Other buttons map to page slots: page
            // 2, button 3 gives (2 - 1) * 6 + 3 = 9.
            if (id > 0)
            {
                idNew = (GameSlot.currentSlotPage - 1) * 6 + id;
            }
            // An existing progress key means the slot is occupied, so the save waits behind an
            // overwrite confirmation. An empty slot is queued directly.
            if (PlayerPrefs.HasKey("ProgressSlotStr3_" + idNew))
            {
                COMsgbox.newMsgBoxList.Add(new MsgBox(SentenceBank.GetStr("warning"), SentenceBank.GetStr("isOverWriteOrNot"), new SystemOrderFunctionUnit(SystemFunctionType.saveSlot, new int[] { idNew })));
            }
            else
            {
                GameSlot.AddSystemOrderFunction(SystemFunctionType.saveSlot, new int[] { idNew });
            }
        }
        else
        {
            //提示不能保存
            COMsgbox.newMsgBoxList.Add(new MsgBox(SentenceBank.GetStr("error"), SentenceBank.GetStr("cannot_save_in_this_slot"), SystemFunctionType.none));
        }
    }
    /// <summary>
    /// Loads a slot. Clicking an empty slot does nothing and shows no message.
    /// </summary>
    void TryLoadInSlot(int id = 0)
    {
        int idNew = 0;
        if (id > 0)
        {
            idNew = (GameSlot.currentSlotPage - 1) * 6 + id;
        }
        if (PlayerPrefs.HasKey("ProgressSlotStr3_" + idNew))
        {
            // During play, a load discards the current progress, so it is confirmed first. From
            // the title, it loads at once.
            if (
                GameStatus.CurrentSceneState == SceneState.playing_loadlist
                )
            {
                COMsgbox.newMsgBoxList.Add(new MsgBox(SentenceBank.GetStr("warning"), SentenceBank.GetStr("isLoadHereOrNot"), new SystemOrderFunctionUnit(SystemFunctionType.loadSlot, new int[] { idNew })));
            }
            else if (GameStatus.CurrentSceneState == SceneState.title_loadlist)
            {
                // The list close starts before the data is reset, so its animation runs alongside
                // the transition into play.
                StopCoroutine("CloseLoadListCR");
                StartCoroutine("CloseLoadListCR");

                // The slot data is reset before the single slot is loaded, so values from an
                // earlier session cannot leak into the loaded game.
                GameSlot.InitData();
                GameSlot.LoadSingleSlot(idNew);

                StopCoroutine("FromTitleToPlayingIn");
                // Passing false selects the loaded-game branch of FromTitleToPlayingIn, which uses
                // the leaf curtain and skips the title zoom.
                StartCoroutine("FromTitleToPlayingIn", false);
            }
        }
    }
    /// <summary>
    /// Works like TrySaveInSlot, but for abyss start layouts, which use their own key prefix. There
    /// is no CanSave check here.
    /// </summary>
    void AbyssStartLayoutSave(int id)
    {
        int idNew = 0;
        if (id > 0)
        {
            idNew = (GameSlot.currentSlotPage - 1) * 6 + id;
        }
        if (PlayerPrefs.HasKey("abyss_start_layout_" + idNew))
        {
            COMsgbox.newMsgBoxList.Add(new MsgBox(SentenceBank.GetStr("warning"), SentenceBank.GetStr("isOverWriteOrNot"), new SystemOrderFunctionUnit(SystemFunctionType.saveLayout, new int[] { idNew })));
        }
        else
        {
            GameSlot.AddSystemOrderFunction(SystemFunctionType.saveLayout, new int[] { idNew });
        }
    }
    /// <summary>
    /// Layout load always asks for confirmation. Clicking an empty layout slot does nothing.
    /// </summary>
    void AbyssStartLayoutLoad(int id)
    {
        int idNew = 0;
        if (id > 0)
        {
            idNew = (GameSlot.currentSlotPage - 1) * 6 + id;
        }
        if (PlayerPrefs.HasKey("abyss_start_layout_" + idNew))
        {
            COMsgbox.newMsgBoxList.Add(new MsgBox(SentenceBank.GetStr("warning"), SentenceBank.GetStr("isLoadHereOrNot"), new SystemOrderFunctionUnit(SystemFunctionType.loadLayout, new int[] { idNew })));
        }
    }

    /// <summary>
    /// Deletes the key right away, with no confirmation box. It then redraws the slot texts and
    /// reports completion.
    /// </summary>
    public void TryDeleteSlot(int id = 0)
    {
        int idNew = 0;
        if (id > 0)
        {
            idNew = (GameSlot.currentSlotPage - 1) * 6 + id;
        }
        // The key prefix follows the open list: progress slots for the save and load lists, layout
        // keys for the abyss layout lists.
        if (GameStatus.CurrentSceneState == SceneState.playing_savelist || GameStatus.CurrentSceneState == SceneState.playing_loadlist || GameStatus.CurrentSceneState == SceneState.title_loadlist)
        {
            PlayerPrefs.DeleteKey("ProgressSlotStr3_" + idNew);
        }
        else if (GameStatus.CurrentSceneState == SceneState.abyss_layout_save || GameStatus.CurrentSceneState == SceneState.abyss_layout_load)
        {
            PlayerPrefs.DeleteKey("abyss_start_layout_" + idNew);
        }
        // The refresh runs after the delete, so the cleared slot's brief text updates in the same
        // click.
        UpdateSaveLoadSlotBriefText();
        COMsgbox.newMsgBoxList.Add(new MsgBox(SentenceBank.GetStr("complete"), SentenceBank.GetStr("has_delete_slot"), SystemFunctionType.none));
    }

    /// <summary>
    /// Opens the save list from the pause menu. If saving is not allowed right now, it shows an
    /// error instead.
    /// </summary>
    public void OpenSaveMenuInPlaying()
    {
        if (GameStatus.CurrentSceneState == SceneState.playing_pause && !COMsgbox.IsMsgBoxOn)
        {
            if (GameSlot.CanSave)
            {
                GameStatus.CurrentSceneState = SceneState.playing_savelist;

                StopCoroutine("OpenSaveListCR");
                StopCoroutine("CloseSaveListCR");
                StartCoroutine("OpenSaveListCR");
                UpdateSaveLoadSlotBriefText();
            }
            else
            {
                COMsgbox.newMsgBoxList.Add(new MsgBox(SentenceBank.GetStr("error"), SentenceBank.GetStr("cannot_save_in_changing"), SystemFunctionType.none));
            }

        }
    }
    /// <summary>
    /// Opens the load list from the pause menu. Unlike saving, loading has no CanSave gate.
    /// </summary>
    public void OpenLoadMenuInPlaying()
    {
        if (GameStatus.CurrentSceneState == SceneState.playing_pause && !COMsgbox.IsMsgBoxOn)
        {
            GameStatus.CurrentSceneState = SceneState.playing_loadlist;

            StopCoroutine("OpenLoadListCR");
            StopCoroutine("CloseLoadListCR");
            StartCoroutine("OpenLoadListCR");
            UpdateSaveLoadSlotBriefText();
        }
    }
    /// <summary>
    /// The layout lists reuse the same save and load animations and buttons. Only the state set
    /// here tells the shared code which key prefix and title to use.
    /// </summary>
    public void OpenLayoutSaveList()
    {
        if (GameStatus.CurrentSceneState == SceneState.abyss_shop_sell && !COMsgbox.IsMsgBoxOn)
        {
            GameStatus.CurrentSceneState = SceneState.abyss_layout_save;

            StopCoroutine("OpenSaveListCR");
            StopCoroutine("CloseSaveListCR");
            StartCoroutine("OpenSaveListCR");
            UpdateSaveLoadSlotBriefText();
        }
    }
    public void OpenLayoutLoadList()
    {
        if (GameStatus.CurrentSceneState == SceneState.abyss_shop_sell && !COMsgbox.IsMsgBoxOn)
        {
            GameStatus.CurrentSceneState = SceneState.abyss_layout_load;

            StopCoroutine("OpenLoadListCR");
            StopCoroutine("CloseLoadListCR");
            StartCoroutine("OpenLoadListCR");
            UpdateSaveLoadSlotBriefText();
        }
    }
    /// <summary>
    /// Cycles the default reading speed in GameSlot and shows the new label. It acts only while
    /// paused.
    /// </summary>
    public void SwitchReadSpeed()
    {
        if (GameStatus.CurrentSceneState == SceneState.playing_pause && !COMsgbox.IsMsgBoxOn)
        {
            GameSlot.SwitchDefaultReadSpeed();
            defaultReadSpeedStrText.text = GameSlot.DefaultReadSpeedStr;
        }
    }
    /// <summary>
    /// Toggles between manual and automatic reading, then refreshes the button label from GameSlot.
    /// </summary>
    public void SwitchReadMode()
    {
        if (GameStatus.CurrentSceneState == SceneState.playing_pause && !COMsgbox.IsMsgBoxOn)
        {
            GameSlot.isManualRead = !GameSlot.isManualRead;
            btnReadModeText.text = GameSlot.ReadModeStr;
        }
    }
    /// <summary>
    /// Fills the history layer with the recorded sentences and the app version, then shows it by
    /// setting full scale.
    /// </summary>
    public void OpenHistorySentences()
    {
        if (GameStatus.CurrentSceneState == SceneState.playing_pause && !COMsgbox.IsMsgBoxOn)
        {
            GameStatus.CurrentSceneState = SceneState.playing_historySentences;
            historySentenceParaText.text = GameSlot.HistorySentenceParagraph;
            appVersionInHistoryLayerText.text = Application.version;
            historySentenceLayer.transform.localScale = Vector3.one;
        }
    }
    /// <summary>
    /// Only a history view that is open can close, and closing returns to pause. This keeps the
    /// states paired.
    /// </summary>
    public void CloseHistorySentences()
    {
        if (GameStatus.CurrentSceneState == SceneState.playing_historySentences && !COMsgbox.IsMsgBoxOn)
        {
            GameStatus.CurrentSceneState = SceneState.playing_pause;
            historySentenceLayer.transform.localScale = Vector3.zero;
        }
    }
    /// <summary>
    /// Opens the load list from the title. If an abyss progress is waiting, the player is first
    /// asked whether to continue it.
    /// </summary>
    public void OpenLoadMenuInTitle()
    {
        if (GameStatus.CurrentSceneState == SceneState.title && !COMsgbox.IsMsgBoxOn)
        {
            //存在空白存档，会有提示是否继续渊境的询问
            if (PlayerPrefs.HasKey("ProgressSlotStr3_-1"))
            {
                // Slot -1 is a key that the page arithmetic never produces for a positive button
                // id. The box's second choice carries openLoadMenuInTitle, so the player can still
                // reach the list.
                COMsgbox.newMsgBoxList.Add(new MsgBox(SentenceBank.GetStr("abyss_continue_title"),
                    SentenceBank.GetStr("abyss_continue_yes"),
                    SystemFunctionType.ContinueAbyssGame,
                    SentenceBank.GetStr("abyss_continue_no_in_title_load"),
                    SystemFunctionType.openLoadMenuInTitle
                    ));
            }
            else
            {
                OpenLoadMenuInTitle_step2();
            }
        }
    }
    /// <summary>
    /// Opens the title load list with no checks of its own. The callers are responsible for the
    /// state and message box gates.
    /// </summary>
    void OpenLoadMenuInTitle_step2()
    {
        GameStatus.CurrentSceneState = SceneState.title_loadlist;

        StopCoroutine("OpenLoadListCR");
        StopCoroutine("CloseLoadListCR");
        StartCoroutine("OpenLoadListCR");
        UpdateSaveLoadSlotBriefText();
    }

    /// <summary>
    /// Routes the list's exit button to the matching close method. Those methods check the state
    /// and message box again before they act.
    /// </summary>
    public void CloseSaveOrLoadList()
    {
        if (GameStatus.CurrentSceneState == SceneState.playing_savelist)
        {
            CloseSaveList();
        }
        else if (GameStatus.CurrentSceneState == SceneState.playing_loadlist || GameStatus.CurrentSceneState == SceneState.title_loadlist)
        {
            CloseLoadList();
        }
        else if (GameStatus.CurrentSceneState == SceneState.abyss_layout_save)
        {
            CloseSaveList();
        }
        else if (GameStatus.CurrentSceneState == SceneState.abyss_layout_load)
        {
            CloseLoadList();
        }
    }

    /// <summary>
    /// Index 0 always shows slot 0. Indices 1 to 6 show the six slots of the current page, together
    /// with their absolute ids.
    /// </summary>
    void UpdateSaveLoadSlotBriefText()
    {
        btnSaveLoadSlotBriefText[0].text = GameSlot.GetSlotBriefStr(0);
        for (int ii = 2; ii <= 7; ii++)
        {
            // Maps text index ii - 1 to an absolute slot id. On page 3, ii = 2 gives (3 - 1) * 6 +
            // 1 = 13.
            int id = (GameSlot.currentSlotPage - 1) * 6 + (ii - 1);

            btnSaveLoadSlotBriefText[ii - 1].text = GameSlot.GetSlotBriefStr(id);
            btnSaveLoadSlotIdText[ii - 1].text = "#" + id.ToString();
        }
        // The page label reads like "页：2/5", the current page over maxSlotPage.
        saveSlotPageStrText.text = "页：" + GameSlot.currentSlotPage + "/" + GameSlot.maxSlotPage;
    }

    /// <summary>
    /// Moves the slot page and wraps it at both ends. For example, with 5 pages, page 1 plus -1
    /// gives 5, and page 5 plus 1 gives 1.
    /// </summary>
    public void SwitchSaveLoadSlotPage(int delta)
    {
        GameSlot.currentSlotPage += delta;
        // The wrap jumps straight to the other end instead of taking a modulus. A delta larger
        // than one step therefore still lands on page 1 or on maxSlotPage.
        if (GameSlot.currentSlotPage < 1)
        {
            GameSlot.currentSlotPage = GameSlot.maxSlotPage;
        }
        if (GameSlot.currentSlotPage > GameSlot.maxSlotPage)
        {
            GameSlot.currentSlotPage = 1;
        }
        UpdateSaveLoadSlotBriefText();
    }
    
    /// <summary>
    /// Slides the save list in. It first jumps every part to its start pose, so a half-finished
    /// close animation cannot leave parts stranded.
    /// </summary>
    IEnumerator OpenSaveListCR()
    {
        saveLoadExitBtn.transform.localScale = Vector3.zero;
        saveLoadTitle.transform.localPosition = saveLoadTitleStartPosition;
        saveAndLoadWhiteMaskImage.color = new Color(1f, 1f, 1f, 0f);
        if (GameStatus.CurrentSceneState == SceneState.playing_savelist)
        {
            saveLoadTitleStrText.text = SentenceBank.GetStr("save_slots");
        }
        else if (GameStatus.CurrentSceneState == SceneState.abyss_layout_save)
        {
            saveLoadTitleStrText.text = SentenceBank.GetStr("save_layouts");
        }
        UpdateSaveLoadSlotBriefText();

        // The save list moves buttons 1 to 7 only. Button 0 keeps its current position here, while
        // the load list moves all 8.
        for (int ii = 2; ii <= 8; ii++)
        {
            btnSaveLoadSlot[ii - 1].transform.localPosition = btnSaveSlotStartPosition[ii - 1];
        }

        // Each frame moves 15 * deltaTime of the remaining gap. At 60 fps that is 0.25 per frame,
        // leaving about 0.75^30 ≈ 0.0002 of the gap after 0.5 s.
        for (float t = 0f; t <= 0.5f; t += Time.deltaTime)
        {

            saveLoadExitBtn.transform.localScale = Vector3.Lerp(saveLoadExitBtn.transform.localScale, Vector3.one, 15f * Time.deltaTime);
            saveLoadTitle.transform.localPosition = Vector3.Lerp(saveLoadTitle.transform.localPosition, saveLoadTitleEndPosition, 15f * Time.deltaTime);
            for (int ii = 2; ii <= 8; ii++)
            {
                btnSaveLoadSlot[ii - 1].transform.localPosition = Vector3.Lerp(btnSaveLoadSlot[ii - 1].transform.localPosition, btnSaveSlotEndPosition[ii - 1], 15f * Time.deltaTime);
            }
            saveAndLoadWhiteMaskImage.color = Color.Lerp(saveAndLoadWhiteMaskImage.color, new Color(1f, 1f, 1f, 1f), 15f * Time.deltaTime);
            yield return 0;
        }
        // The eased approach never fully arrives, so the end pose is set exactly once the half
        // second has passed.
        saveLoadExitBtn.transform.localScale = Vector3.one;
        saveLoadTitle.transform.localPosition = saveLoadTitleEndPosition;
        saveAndLoadWhiteMaskImage.color = new Color(1f, 1f, 1f, 1f);
        for (int ii = 2; ii <= 8; ii++)
        {
            btnSaveLoadSlot[ii - 1].transform.localPosition = btnSaveSlotEndPosition[ii - 1];
        }
    }
    /// <summary>
    /// Closes the save list. It returns to pause or to the abyss shop, depending on which list was
    /// open.
    /// </summary>
    void CloseSaveList()
    {
        if (GameStatus.CurrentSceneState == SceneState.playing_savelist && !COMsgbox.IsMsgBoxOn)
        {
            // The state returns first, so pause menu input works again while the list is still
            // sliding out.
            GameStatus.CurrentSceneState = SceneState.playing_pause;
            StopCoroutine("OpenSaveListCR");
            StopCoroutine("CloseSaveListCR");
            StartCoroutine("CloseSaveListCR");
        }
        else if (GameStatus.CurrentSceneState == SceneState.abyss_layout_save && !COMsgbox.IsMsgBoxOn)
        {
            GameStatus.CurrentSceneState = SceneState.abyss_shop_sell;
            StopCoroutine("OpenSaveListCR");
            StopCoroutine("CloseSaveListCR");
            StartCoroutine("CloseSaveListCR");
        }
    }
    /// <summary>
    /// Reverses OpenSaveListCR, starting from the exact end pose and easing back to each start
    /// pose.
    /// </summary>
    IEnumerator CloseSaveListCR()
    {
        saveLoadExitBtn.transform.localScale = Vector3.one;
        saveLoadTitle.transform.localPosition = saveLoadTitleEndPosition;
        saveAndLoadWhiteMaskImage.color = new Color(1f, 1f, 1f, 1f);
        for (int ii = 2; ii <= 8; ii++)
        {
            btnSaveLoadSlot[ii - 1].transform.localPosition = btnSaveSlotEndPosition[ii - 1];
        }

        for (float t = 0f; t <= 0.5f; t += Time.deltaTime)
        {

            saveLoadExitBtn.transform.localScale = Vector3.Lerp(saveLoadExitBtn.transform.localScale, Vector3.zero, 15f * Time.deltaTime);
            saveLoadTitle.transform.localPosition = Vector3.Lerp(saveLoadTitle.transform.localPosition, saveLoadTitleStartPosition, 15f * Time.deltaTime);
            for (int ii = 2; ii <= 8; ii++)
            {
                btnSaveLoadSlot[ii - 1].transform.localPosition = Vector3.Lerp(btnSaveLoadSlot[ii - 1].transform.localPosition, btnSaveSlotStartPosition[ii - 1], 15f * Time.deltaTime);
            }
            saveAndLoadWhiteMaskImage.color = Color.Lerp(saveAndLoadWhiteMaskImage.color, new Color(1f, 1f, 1f, 0f), 15f * Time.deltaTime);
            yield return 0;
        }
        saveLoadExitBtn.transform.localScale = Vector3.zero;
        saveLoadTitle.transform.localPosition = saveLoadTitleStartPosition;
        saveAndLoadWhiteMaskImage.color = new Color(1f, 1f, 1f, 0f);
        for (int ii = 2; ii <= 8; ii++)
        {
            btnSaveLoadSlot[ii - 1].transform.localPosition = btnSaveSlotStartPosition[ii - 1];
        }
    }

    /// <summary>
    /// Works like the save list opening, but uses the load start and end positions for all 8
    /// buttons, including button 0.
    /// </summary>
    IEnumerator OpenLoadListCR()
    {
        saveLoadExitBtn.transform.localScale = Vector3.zero;
        saveLoadTitle.transform.localPosition = saveLoadTitleStartPosition;
        saveAndLoadWhiteMaskImage.color = new Color(1f, 1f, 1f, 0f);
        if (GameStatus.CurrentSceneState == SceneState.playing_loadlist || GameStatus.CurrentSceneState == SceneState.title_loadlist)
        {
            saveLoadTitleStrText.text = SentenceBank.GetStr("load_slots");
        }
        else if (GameStatus.CurrentSceneState == SceneState.abyss_layout_load)
        {
            saveLoadTitleStrText.text = SentenceBank.GetStr("load_layouts");
        }
        UpdateSaveLoadSlotBriefText();

        // Every load button, from index 0 up, snaps to its start pose before the ease.
        for (int ii = 1; ii <= 8; ii++)
        {
            btnSaveLoadSlot[ii - 1].transform.localPosition = btnLoadSlotStartPosition[ii - 1];
        }

        for (float t = 0f; t <= 0.5f; t += Time.deltaTime)
        {
            saveLoadExitBtn.transform.localScale = Vector3.Lerp(saveLoadExitBtn.transform.localScale, Vector3.one, 15f * Time.deltaTime);
            saveLoadTitle.transform.localPosition = Vector3.Lerp(saveLoadTitle.transform.localPosition, saveLoadTitleEndPosition, 15f * Time.deltaTime);
            for (int ii = 1; ii <= 8; ii++)
            {
                btnSaveLoadSlot[ii - 1].transform.localPosition = Vector3.Lerp(btnSaveLoadSlot[ii - 1].transform.localPosition, btnLoadSlotEndPosition[ii - 1], 15f * Time.deltaTime);
            }
            saveAndLoadWhiteMaskImage.color = Color.Lerp(saveAndLoadWhiteMaskImage.color, new Color(1f, 1f, 1f, 1f), 15f * Time.deltaTime);
            yield return 0;
        }
        saveLoadExitBtn.transform.localScale = Vector3.one;
        saveLoadTitle.transform.localPosition = saveLoadTitleEndPosition;
        saveAndLoadWhiteMaskImage.color = new Color(1f, 1f, 1f, 1f);
        for (int ii = 1; ii <= 8; ii++)
        {
            btnSaveLoadSlot[ii - 1].transform.localPosition = btnLoadSlotEndPosition[ii - 1];
        }

    }

    /// <summary>
    /// Closes the load list. The state goes back to pause, to the title or to the abyss shop,
    /// whichever screen opened it.
    /// </summary>
    void CloseLoadList()
    {
        if (GameStatus.CurrentSceneState == SceneState.playing_loadlist && !COMsgbox.IsMsgBoxOn)
        {
            GameStatus.CurrentSceneState = SceneState.playing_pause;
            StopCoroutine("OpenLoadListCR");
            StopCoroutine("CloseLoadListCR");
            StartCoroutine("CloseLoadListCR");
        }
        else if (GameStatus.CurrentSceneState == SceneState.title_loadlist && !COMsgbox.IsMsgBoxOn)
        {
            GameStatus.CurrentSceneState = SceneState.title;
            StopCoroutine("OpenLoadListCR");
            StopCoroutine("CloseLoadListCR");
            StartCoroutine("CloseLoadListCR");
        }
        else if (GameStatus.CurrentSceneState == SceneState.abyss_layout_load && !COMsgbox.IsMsgBoxOn)
        {
            GameStatus.CurrentSceneState = SceneState.abyss_shop_sell;
            StopCoroutine("OpenLoadListCR");
            StopCoroutine("CloseLoadListCR");
            StartCoroutine("CloseLoadListCR");
        }
    }
    /// <summary>
    /// Reverses OpenLoadListCR for all 8 buttons and ends on the exact start poses.
    /// </summary>
    IEnumerator CloseLoadListCR()
    {
        saveLoadExitBtn.transform.localScale = Vector3.one;
        saveLoadTitle.transform.localPosition = saveLoadTitleEndPosition;
        saveAndLoadWhiteMaskImage.color = new Color(1f, 1f, 1f, 1f);
        for (int ii = 1; ii <= 8; ii++)
        {
            btnSaveLoadSlot[ii - 1].transform.localPosition = btnLoadSlotEndPosition[ii - 1];
        }

        for (float t = 0f; t <= 0.5f; t += Time.deltaTime)
        {
            saveLoadExitBtn.transform.localScale = Vector3.Lerp(saveLoadExitBtn.transform.localScale, Vector3.zero, 15f * Time.deltaTime);
            saveLoadTitle.transform.localPosition = Vector3.Lerp(saveLoadTitle.transform.localPosition, saveLoadTitleStartPosition, 15f * Time.deltaTime);
            for (int ii = 1; ii <= 8; ii++)
            {
                btnSaveLoadSlot[ii - 1].transform.localPosition = Vector3.Lerp(btnSaveLoadSlot[ii - 1].transform.localPosition, btnLoadSlotStartPosition[ii - 1], 15f * Time.deltaTime);
            }
            saveAndLoadWhiteMaskImage.color = Color.Lerp(saveAndLoadWhiteMaskImage.color, new Color(1f, 1f, 1f, 0f), 15f * Time.deltaTime);
            yield return 0;
        }
        saveLoadExitBtn.transform.localScale = Vector3.zero;
        saveLoadTitle.transform.localPosition = saveLoadTitleStartPosition;
        saveAndLoadWhiteMaskImage.color = new Color(1f, 1f, 1f, 0f);
        for (int ii = 1; ii <= 8; ii++)
        {
            btnSaveLoadSlot[ii - 1].transform.localPosition = btnLoadSlotStartPosition[ii - 1];
        }
    }

    /// <summary>
    /// Toggles pause. Entering pause also needs the current sentence to allow it, and the speed
    /// label is refreshed so it matches GameSlot.
    /// </summary>
    public void ClickPauseBtn()
    {
        if (GameStatus.CurrentSceneState == SceneState.playing && GameSlot.current_mss.CanPause)
        {
            PausePlaying();
            defaultReadSpeedStrText.text = GameSlot.DefaultReadSpeedStr;
        }
        else if (GameStatus.CurrentSceneState == SceneState.playing_pause)
        {
            ExitPausePlaying();
        }
    }
    /// <summary>
    /// Gated like the other entry points, so pausing while a message box is open does nothing.
    /// </summary>
    void PausePlaying()
    {
        if (GameStatus.CurrentSceneState == SceneState.playing && !COMsgbox.IsMsgBoxOn)
        {
            GameStatus.CurrentSceneState = SceneState.playing_pause;

            StopCoroutine("PausePlayingCR");
            StopCoroutine("ExitPausePlayingCR");
            StartCoroutine("PausePlayingCR");
        }
    }

    /// <summary>
    /// Type 0 is the hidden pose: buttons 1 to 6 are collapsed onto btnsPausePosition[0] and the
    /// backdrop is transparent. Any other type is the shown pose. Button 0 is never moved.
    /// </summary>
    void ResetPauseBtnsPosition(int type = 0)
    {
        if (type == 0)
        {
            for (int ii = 2; ii <= 7; ii++)
            {
                btnsPause[ii - 1].transform.localPosition = btnsPausePosition[0];
                btnsPause[ii - 1].transform.localScale = Vector3.zero;
            }
            pauseBackImage.color = new Color(0f, 0f, 0f, 0f);
        }
        else
        {
            for (int ii = 2; ii <= 7; ii++)
            {
                btnsPause[ii - 1].transform.localPosition = btnsPausePosition[ii - 1];
                btnsPause[ii - 1].transform.localScale = Vector3.one;
            }
            pauseBackImage.color = new Color(0f, 0f, 0f, 1f);
        }
    }

    /// <summary>
    /// Starts from the hidden pose, then fades the backdrop in and spreads the buttons out over
    /// half a second.
    /// </summary>
    IEnumerator PausePlayingCR()
    {
        ResetPauseBtnsPosition();
        pauseBack.transform.localScale = Vector3.one;
        for (float t = 0f; t <= 0.5f; t += Time.deltaTime)
        {
            // Multiplying t by 2 maps the 0 to 0.5 second window onto alpha 0 to 1.
            pauseBackImage.color = new Color(0f, 0f, 0f, t * 2f);
            for (int ii = 2; ii <= 7; ii++)
            {
                // The fixed 0.4 factor per frame depends on frame rate. After n frames, 0.6^n of
                // the gap remains, which is the reason for the exact snap afterwards.
                btnsPause[ii - 1].transform.localPosition = Vector3.Lerp(btnsPause[ii - 1].transform.localPosition, btnsPausePosition[ii - 1], 0.4f);
                btnsPause[ii - 1].transform.localScale = Vector3.Lerp(btnsPause[ii - 1].transform.localScale, Vector3.one, 0.4f);
            }
            yield return 0;
        }
        ResetPauseBtnsPosition(1);
    }

    /// <summary>
    /// Leaves pause. The state flips back to playing at once, so story input resumes while the menu
    /// fades out.
    /// </summary>
    public void ExitPausePlaying()
    {
        if (GameStatus.CurrentSceneState == SceneState.playing_pause && !COMsgbox.IsMsgBoxOn)
        {
            GameStatus.CurrentSceneState = SceneState.playing;

            StopCoroutine("PausePlayingCR");
            StopCoroutine("ExitPausePlayingCR");
            StartCoroutine("ExitPausePlayingCR");
        }
    }

    /// <summary>
    /// Mirror of PausePlayingCR. t counts down from 0.5, so the backdrop alpha falls from 1 to 0.
    /// </summary>
    IEnumerator ExitPausePlayingCR()
    {
        ResetPauseBtnsPosition(1);
        for (float t = 0.5f; t >= 0f; t -= Time.deltaTime)
        {
            pauseBackImage.color = new Color(0f, 0f, 0f, t * 2f);
            for (int ii = 2; ii <= 7; ii++)
            {
                btnsPause[ii - 1].transform.localPosition = Vector3.Lerp(btnsPause[ii - 1].transform.localPosition, btnsPausePosition[0], 0.4f);
                btnsPause[ii - 1].transform.localScale = Vector3.Lerp(btnsPause[ii - 1].transform.localScale, Vector3.zero, 0.4f);
            }
            yield return 0;
        }
        // The backdrop is collapsed only after the fade, so it keeps blocking clicks until it is
        // invisible.
        pauseBack.transform.localScale = Vector3.zero;
        ResetPauseBtnsPosition(0);
    }

    /// <summary>
    /// 清除剧情已开启状态
    /// </summary>
    public void ClearStoryKnots()
    {
        // Only queues a confirmation box. The clearSlot order runs when the player accepts it.
        COMsgbox.newMsgBoxList.Add(new MsgBox(SentenceBank.GetStr("warning"), SentenceBank.GetStr("isClearStoryKnotsOrNot"), SystemFunctionType.clearSlot));
    }

    /// <summary>
    /// 从章节选单中启动游戏
    /// </summary>
    /// <param name="TimeLineIdX100PluslargeKnotId"><item>从101开始，101，102，103，......</item>
    /// <item>201</item>
    /// <item>301</item>
    /// <item>401，402，403，......</item></param>
    public void TryStartGameFromKnot(int TimeLineIdX100PluslargeKnotId)
    {
        // Splits the packed id, so 402 gives timeline 4 and knot 2. Both parts are one-based and
        // are used as array indices after subtracting one.
        int idX = TimeLineIdX100PluslargeKnotId / 100;
        int idY = TimeLineIdX100PluslargeKnotId % 100;
        if (GameStatus.CurrentSceneState == SceneState.endinglist 
            && !COZoomingEndingTree.IsEndingListZoomOut) //并且不处于缩放状态
        {
            //测试模式下，此条目处于未解锁状态
            if (MapDataLib.mdTestSetting.isTestMode && !MapDataLib.mdTestSetting.openStoryKnotList.Contains(new Vector2Int(idX, idY)))
            {
                COMsgbox.newMsgBoxList.Add(new MsgBox(SentenceBank.GetStr("error"), SentenceBank.GetStr("knot_not_in_free_mode"), SystemFunctionType.none));
            }
            else {
                // endingType 1 to 3 marks an ending, 4 marks a story start, and any other value is
                // an ordinary knot, which gets the extra switch-mission choice.
                if (MapDataLib.storyKnots.endingType[idX - 1][idY - 1] >= 1 && MapDataLib.storyKnots.endingType[idX - 1][idY - 1] <= 3) 
                {//如果是结局条目
                    COMsgbox.newMsgBoxList.Add(new MsgBox(
                                MapDataLib.storyKnots.title[idX - 1][idY - 1],
                                SentenceBank.GetStr("isReWatchEnding"),
                                new SystemOrderFunctionUnit(SystemFunctionType.StartGameFromKnot, new int[] { idX, idY })
                                ));
                }
                else if (MapDataLib.storyKnots.endingType[idX - 1][idY - 1] == 4)
                {//如果是故事“开始”节点
                    COMsgbox.newMsgBoxList.Add(new MsgBox(
                                MapDataLib.storyKnots.title[idX - 1][idY - 1],
                                SentenceBank.GetStr("startFromKnotBegin"),
                                new SystemOrderFunctionUnit(SystemFunctionType.StartGameFromKnot, new int[] { idX, idY })
                                ));
                }
                else
                {
                    // Ordinary knots offer two confirmed actions: restart from the knot's
                    // beginning, or start at its switch mission. Both carry the same idX and idY
                    // pair.
                    COMsgbox.newMsgBoxList.Add(new MsgBox(MapDataLib.storyKnots.title[idX - 1][idY - 1],
                        SentenceBank.GetStr("startFromKnotBegin"),
                        new SystemOrderFunctionUnit(SystemFunctionType.StartGameFromKnot, new int[] { idX, idY }),
                        SentenceBank.GetStr("startFromKnotSwitch"),
                        new SystemOrderFunctionUnit(SystemFunctionType.StartGameFromKnotAtSwitchMission, new int[] { idX, idY })
                        ));
                }
            }
           
        }
    }
     
}
