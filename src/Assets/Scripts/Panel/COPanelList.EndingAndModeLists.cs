/*
 * Drives the panel controller's screen transitions: entering story play from the ending tree,
 * going back from play to the ending tree, opening and closing the ending list and its info panel,
 * zooming the ending tree by key, pinch or button, and opening and closing the title screen's mode
 * list and other-function list. Each public entry point checks GameStatus.CurrentSceneState, then
 * stops and restarts a coroutine by name so only one copy of an animation runs, and that coroutine
 * moves or scales UI transforms frame by frame and updates the scene state. Panels are hidden by
 * scaling them to zero or moving them away. endingTreeTargetPositionBeforeZoom is shared state: it
 * is written when leaving play, when closing the list and when zooming out, and it is read when
 * opening the list and when zooming in. The two Check methods read input once per call and do
 * nothing outside the endinglist state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// #EndingList Category
/// </summary>
public partial class COPanelList : MonoBehaviour
{
    // 通过关卡列表的关卡按钮进入游戏
    void StartGameFromKnot(int timeLineId, int largeKnotId)
    {
        // Resets slot data, loads the official story slot for the chosen timeline and knot, and
        // jumps the story there before the transition starts. Stopping the coroutine by name first
        // keeps a second tap from running two transitions that would fight over the curtain alpha
        // and the panel transforms.
        GameSlot.InitData();
        GameSlot.dataBag.LoadStoryOfficialSlot(timeLineId, largeKnotId);
        GameSlot.StoryJumpTo(timeLineId, largeKnotId, 1, true);
        StopCoroutine("FromEndingListToPlayingIn");
        StartCoroutine("FromEndingListToPlayingIn");
    }


    /// <summary>
    /// Follows the same sequence as StartGameFromKnot, except the jump goes through
    /// StoryJumpToAndSkipToSwitchMission. The order must stay the same: init, load, jump, then
    /// transition.
    /// </summary>
    void StartGameFromKnotAtSwitchMission(int timeLineId, int largeKnotId) {
        GameSlot.InitData();
        GameSlot.dataBag.LoadStoryOfficialSlot(timeLineId, largeKnotId);
        GameSlot.StoryJumpToAndSkipToSwitchMission(timeLineId, largeKnotId, 1, 1);
        StopCoroutine("FromEndingListToPlayingIn");
        StartCoroutine("FromEndingListToPlayingIn");
    }



    /// <summary>
    /// 通过结局图鉴的结局开始游戏
    /// </summary>
    IEnumerator FromEndingListToPlayingIn()
    {
        // Input stays locked while the state, the UI and the first sentence are set up.
        // CurrentPlayMode is set to story before ResetPlayingUIUnits runs, so that method takes
        // its story branch.
        GameStatus.canControl = false;
        GameStatus.CurrentSceneState = SceneState.playing;
        GameStatus.CurrentPlayMode = PlayMode.story;
        ResetPlayingUIUnits();
        StartGameAndStartNewSentence();
        bagCellBoardCanvas.UpdateItemCell();
        UpdateCurrentBagValue();
        // Control comes back only if the scene state is still playing after the setup calls above.
        // If one of them moved to another state, input stays locked.
        if (GameStatus.CurrentSceneState == SceneState.playing)
        {
            GameStatus.canControl = true;
        }
        // The curtain starts transparent and is stretched back to full width. Its alpha then rises
        // by the frame time each frame, so the fade to black lasts about one second, which is
        // about 60 frames at 60 frames per second.
        imageCurtain.color = new Color(0, 0f, 0f, 0f);
        curtain.transform.localScale = new Vector3(1f, 1f, 1f);
        for (float t = 0f; t <= 1f; t += Time.deltaTime)
        {
            imageCurtain.color = new Color(0f, 0f, 0f, t);
            yield return 0;
        }
        imageCurtain.color = new Color(0f, 0f, 0f, 1f);
        // The panels are swapped while the screen is fully black, so the swap itself is never
        // visible. Playing goes to the origin at full scale, the ending list drops to y -960 with
        // zero width, and the title is collapsed to zero width.
        playing.transform.localPosition = new Vector3(0f, 0f, 0f);
        playing.transform.localScale = new Vector3(1f, 1f, 1f);
        endingList.transform.localPosition = new Vector3(0f, -960f, 0f);
        endingList.transform.localScale = new Vector3(0f, 1f, 1f);
        title.transform.localPosition = new Vector3(0f, 0f, 0f);
        title.transform.localScale = new Vector3(0f, 1f, 1f);
        // Fades back out over about one second. The curtain is then collapsed to zero width so it
        // stops covering the playing view.
        for (float t = 1f; t >= 0f; t -= Time.deltaTime)
        {
            imageCurtain.color = new Color(0f, 0f, 0f, t);
            yield return 0;
        }
        imageCurtain.color = new Color(0f, 0f, 0f, 0f);
        curtain.transform.localScale = new Vector3(0f, 1f, 1f);
        // isSystemOrderFunctionOn is cleared only after both fades have finished.
        GameSlot.isSystemOrderFunctionOn = false;
    }

    /// <summary>
    /// 点击“查看”，从playing回到endingList
    /// </summary>
    public void FromPlayingToEndingList()
    {
        // The upload is tried only when the OS family reports Other. Any exception it throws is
        // swallowed, so leaving play never stops because of it.
        if (SystemInfo.operatingSystemFamily == OperatingSystemFamily.Other)
        {
            try { GameSlot.UploadLevelToTapDB(); }
            catch { }
        }
        // The story completion string is saved to PlayerPrefs before the view changes.
        PlayerPrefs.SetString("storyCompleteState", GameSlot.storyCompleteState.DataStr);
        // Timeline and knot ids are 1-based, so both indexes subtract one. The knot id that comes
        // back is 1-based again for knotsCord. Example: timeline 2, knot 3 reads
        // storyKnots.id[1][2].
        int currentKnotId = (MapDataLib.storyKnots.id[GameSlot.current_mss.timeLineId - 1][GameSlot.current_mss.knotId - 1]);
        Vector3 currentKnotCord = MapDataCord.knotsCord[currentKnotId - 1];
        Debug.Log("knotCord = " + currentKnotCord);
        // The tree is moved by the negative of the knot's coordinate, which puts the knot at the
        // view centre. The result is clamped to ±1073 horizontally and ±1920 vertically. Example:
        // a knot at (500, -2500) gives (-500, 2500), which clamps to (-500, 1920).
        float targetX = Mathf.Max(-1073f, Mathf.Min(1073f, -currentKnotCord.x));
        float targetY = Mathf.Max(-1920f, Mathf.Min(1920f, -currentKnotCord.y));
        // The position goes into the shared before-zoom field, which OpenEndingList and ZoomInCR
        // read until another record overwrites it. The tree is also reset to scale 1 to match that
        // position.
        endingTreeTargetPositionBeforeZoom = new Vector3(targetX, targetY, 0f);
        zoomingEndingTree.transform.localScale = new Vector3(1f, 1f, 1f);
        zoomingEndingTree.transform.localPosition = endingTreeTargetPositionBeforeZoom;
        StopCoroutine("FromPlayingToEndingListCR");
        StartCoroutine("FromPlayingToEndingListCR");
    }



    /// <summary>
    /// Starts the curtain coroutine with argument 1. Meanwhile the story paragraph backing shrinks
    /// from full size to zero over about one second, and only then are the panels swapped.
    /// </summary>
    IEnumerator FromPlayingToEndingListCR()
    {
        StopCoroutine("CurtainInOut");
        StartCoroutine("CurtainInOut", 1);
        for (float t = 0f; t <= 1f; t += Time.deltaTime)
        {
            storyParagraphBackBack.transform.localScale = new Vector3(1f - t, 1f - t, 1f);
            yield return 0;
        }
        storyParagraphBackBack.transform.localScale = Vector3.zero;
        playing.transform.localPosition = new Vector3(0f, 0, 0f);
        playing.transform.localScale = new Vector3(0f, 1f, 1f);
        endingList.transform.localPosition = new Vector3(0f, 0f, 0f);
        endingList.transform.localScale = new Vector3(1f, 1f, 1f);
        title.transform.localPosition = new Vector3(0f, 960f, 0f);
        title.transform.localScale = new Vector3(1f, 1f, 1f);
        endingListTitle.transform.localScale = new Vector3(1f, 1f, 1f);
        endingListExitBtn.transform.localScale = new Vector3(1f, 1f, 1f);
        // The story state is remembered as playing. The scene becomes endinglist only after the
        // layout is in place, so the handlers that require endinglist ignore input during the
        // animation.
        GameSlot.currentStoryState = SceneState.playing;
        GameStatus.CurrentSceneState = SceneState.endinglist;
        // The first-ending hint is queued when EndingGotCount is 0 or 1. With two or more endings
        // it is skipped.
        if (GameSlot.EndingGotCount <= 1) {
            COMsgbox.newMsgBoxList.Add(new MsgBox(SentenceBank.GetStr("knot_first_ending_warning_tile", "", ""),
                SentenceBank.GetStr("knot_first_ending_warning_desc", "", ""), SystemFunctionType.none, true));
        }
    }

    public void OpenEndingList()
    {
        // Accepted only from the title state. The tree is put back at scale 1 at the stored
        // before-zoom position. Both the open and close coroutines are stopped, so a half-finished
        // close cannot keep pulling the list down while it opens.
        if (GameStatus.CurrentSceneState == SceneState.title)
        {
            zoomingEndingTree.transform.localScale = new Vector3(1f, 1f, 1f);
            zoomingEndingTree.transform.localPosition = endingTreeTargetPositionBeforeZoom;
            StopCoroutine("OpenEndingListCR");
            StopCoroutine("CloseEndingListCR");
            StartCoroutine("OpenEndingListCR");
        }
    }

    IEnumerator OpenEndingListCR()
    {
        // The state flips to endinglist at the start, so CloseEndingList is accepted
        // mid-animation. The list title and exit button start at zero scale and grow back in the
        // second phase.
        GameStatus.CurrentSceneState = SceneState.endinglist;
        endingList.GetComponent<COEndingList>().CreateALotOfBubble();
        endingListTitle.transform.localScale = Vector3.zero;
        endingListExitBtn.transform.localScale = Vector3.zero;
        for (float t = 0f; t <= 1f; t += Time.deltaTime)
        {
            // The first phase accelerates both panels upward. Each frame adds deltaTime*2000*t,
            // which sums to about 1000 units over one second. Starting from the title at 0 and the
            // list at -960, they reach roughly 1000 and 40.
            title.transform.localPosition += new Vector3(0f, Time.deltaTime * 2000f * t, 0f);
            endingList.transform.localPosition += new Vector3(0f, Time.deltaTime * 2000f * t, 0f);
            yield return 0;
        }
        for (float t = 0f; t <= 1f; t += Time.deltaTime)
        {
            // The second phase eases toward the final spots with a factor of min(1, 5*deltaTime)
            // per frame, which closes about 8% of the remaining gap per frame at 60 frames per
            // second. The buttons use 10*deltaTime, so they settle about twice as fast.
            title.transform.localPosition = Vector3.Lerp(title.transform.localPosition, new Vector3(0f, 960f, 0f), Mathf.Min(1f, 5f * Time.deltaTime));
            endingList.transform.localPosition = Vector3.Lerp(endingList.transform.localPosition, new Vector3(0f, 0f, 0f), Mathf.Min(1f, 5f * Time.deltaTime));
            endingListTitle.transform.localScale = Vector3.Lerp(endingListTitle.transform.localScale, new Vector3(1f, 1f, 1f), Mathf.Min(1f, 10f * Time.deltaTime));
            endingListExitBtn.transform.localScale = Vector3.Lerp(endingListExitBtn.transform.localScale, new Vector3(1f, 1f, 1f), Mathf.Min(1f, 10f * Time.deltaTime));
            yield return 0;
        }
        // Eased motion never lands exactly, so the final positions and scales are snapped after
        // the loop.
        title.transform.localPosition = new Vector3(0f, 960f, 0f);
        endingList.transform.localPosition = new Vector3(0f, 0f, 0f);
        endingListTitle.transform.localScale = new Vector3(1f, 1f, 1f);
        endingListExitBtn.transform.localScale = new Vector3(1f, 1f, 1f);
    }
    public void CloseEndingList()
    {
        // Accepted only in endinglist, so it is ignored while the info panel is open, because that
        // state is endinglist_moreinfo.
        if (GameStatus.CurrentSceneState == SceneState.endinglist)
        {
            StopCoroutine("OpenEndingListCR");
            StopCoroutine("CloseEndingListCR");
            StartCoroutine("CloseEndingListCR");
        }
    }
    IEnumerator CloseEndingListCR()
    {
        // The state returns to title at once. The current tree position is recorded so the next
        // OpenEndingList restores the same view.
        GameStatus.CurrentSceneState = SceneState.title;
        RecordEndingTreeTargetPositionBeforeZoom();
        endingListTitle.transform.localScale = new Vector3(1f, 1f, 1f);
        endingListExitBtn.transform.localScale = new Vector3(1f, 1f, 1f);
        // For half a second the buttons shrink and both panels ease back at 8*deltaTime. For
        // another second only the panels keep easing. Everything is then snapped: the title to 0
        // and the list to -960.
        for (float t = 0f; t <= 0.5f; t += Time.deltaTime)
        {
            endingListTitle.transform.localScale = Vector3.Lerp(endingListTitle.transform.localScale, new Vector3(0f, 0f, 0f), Mathf.Min(1f, 10f * Time.deltaTime));
            endingListExitBtn.transform.localScale = Vector3.Lerp(endingListExitBtn.transform.localScale, new Vector3(0f, 0f, 0f), Mathf.Min(1f, 10f * Time.deltaTime));
            title.transform.localPosition = Vector3.Lerp(title.transform.localPosition, new Vector3(0f, 0f, 0f), Mathf.Min(1f, 8f * Time.deltaTime));
            endingList.transform.localPosition = Vector3.Lerp(endingList.transform.localPosition, new Vector3(0f, -960f, 0f), Mathf.Min(1f, 8f * Time.deltaTime));
            yield return 0;
        }
        for (float t = 0f; t <= 1f; t += Time.deltaTime)
        {
            title.transform.localPosition = Vector3.Lerp(title.transform.localPosition, new Vector3(0f, 0f, 0f), Mathf.Min(1f, 8f * Time.deltaTime));
            endingList.transform.localPosition = Vector3.Lerp(endingList.transform.localPosition, new Vector3(0f, -960f, 0f), Mathf.Min(1f, 8f * Time.deltaTime));
            yield return 0;
        }
        title.transform.localPosition = new Vector3(0f, 0f, 0f);
        endingList.transform.localPosition = new Vector3(0f, -960f, 0f);
        endingListTitle.transform.localScale = new Vector3(0f, 0f, 0f);
        endingListExitBtn.transform.localScale = new Vector3(0f, 0f, 0f);
    }

    public void OpenEndingListMoreInfoPanel()
    {
        // Opens only in the endinglist state and only while the tree is not marked as zoomed out.
        if (GameStatus.CurrentSceneState == SceneState.endinglist && COZoomingEndingTree.IsEndingListZoomOut == false)
        {
            StopCoroutine("OpenEndingListMoreInfoPanelCR");
            StopCoroutine("CloseEndingListMoreInfoPanelCR");
            StartCoroutine("OpenEndingListMoreInfoPanelCR");
        }
    }
    IEnumerator OpenEndingListMoreInfoPanelCR()
    {
        GameStatus.CurrentSceneState = SceneState.endinglist_moreinfo;
        // Raises the shared COEndingList.statisticsChanged flag each time the panel opens.
        COEndingList.statisticsChanged = true;
        endingListMoreInfo.transform.localScale = Vector3.zero;
        endingListMoreInfo.transform.localPosition = endingListMoreInfoStartPosition;
        // Uses a fixed Lerp factor of 0.4 per frame that does not depend on frame time, so after n
        // frames the remaining gap is 0.6^n of its size. After 10 frames about 0.6% is left. The
        // loop still runs for about half a second before the values are snapped.
        for (float t = 0f; t <= 0.5f; t += Time.deltaTime)
        {
            endingListMoreInfo.transform.localPosition = Vector3.Lerp(endingListMoreInfo.transform.localPosition, endingListMoreInfoEndPosition, 0.4f);
            endingListMoreInfo.transform.localScale = Vector3.Lerp(endingListMoreInfo.transform.localScale, new Vector3(1f, 1f, 1f), 0.4f);
            yield return 0;
        }
        endingListMoreInfo.transform.localPosition = endingListMoreInfoEndPosition;
        endingListMoreInfo.transform.localScale = new Vector3(1f, 1f, 1f);
    }
    public void CloseEndingListMoreInfoPanel()
    {
        if (GameStatus.CurrentSceneState == SceneState.endinglist_moreinfo)
        {
            StopCoroutine("OpenEndingListMoreInfoPanelCR");
            StopCoroutine("CloseEndingListMoreInfoPanelCR");
            StartCoroutine("CloseEndingListMoreInfoPanelCR");
        }

    }
    IEnumerator CloseEndingListMoreInfoPanelCR()
    {
        // The state goes back to endinglist at once. The panel is first placed at its open pose,
        // so a close that interrupts an open still starts from the full panel.
        GameStatus.CurrentSceneState = SceneState.endinglist;
        endingListMoreInfo.transform.localPosition = endingListMoreInfoEndPosition;
        endingListMoreInfo.transform.localScale = new Vector3(1f, 1f, 1f);
        // Counts down from 0.5 by frame time, which is about half a second. It uses the same 0.4
        // per-frame factor toward the start position and zero scale.
        for (float t = 0.5f; t >= 0f; t -= Time.deltaTime)
        {
            endingListMoreInfo.transform.localPosition = Vector3.Lerp(endingListMoreInfo.transform.localPosition, endingListMoreInfoStartPosition, 0.4f);
            endingListMoreInfo.transform.localScale = Vector3.Lerp(endingListMoreInfo.transform.localScale, Vector3.zero, 0.4f);
            yield return 0;
        }
        endingListMoreInfo.transform.localPosition = endingListMoreInfoStartPosition;
        endingListMoreInfo.transform.localScale = Vector3.zero;
    }


    /// <summary>
    /// 近期活动，开放时间占位，功能未开放提示
    /// </summary>
    public void OpenUnlockEventPanel()
    {
        // Always queues the not-open notice. Unlike the WiFi entries, it does not check the scene
        // state or whether a message box is up.
        COMsgbox.newMsgBoxList.Add(new MsgBox("404", SentenceBank.GetStr("unopened_function", "", ""), SystemFunctionType.none, false));
    }




    // 缩放大树
    void CheckKeyboardZoomingEndingList()
    {
        // Holding Up grows the tree by 0.01 per call, and holding Down shrinks it. If both are
        // held, Up wins.
        if (GameStatus.CurrentSceneState == SceneState.endinglist)
        {
            if (Input.GetKey(KeyCode.UpArrow))
            {
                // Dividing the position by the old scale gives the unscaled tree point that sits
                // at the view centre. Multiplying by the new scale keeps that same point centred.
                // Example: position (100, 50) at scale 1 becomes (101, 50.5) at scale 1.01.
                float pre_scale = zoomingEndingTree.transform.localScale.x;
                Vector3 pivot_pos = zoomingEndingTree.transform.localPosition / pre_scale;
                zoomingEndingTree.transform.localScale += new Vector3(0.01f, 0.01f, 0f);
                float after_scale = zoomingEndingTree.transform.localScale.x;
                zoomingEndingTree.transform.localPosition = new Vector3(pivot_pos.x * after_scale, pivot_pos.y * after_scale, 0f);
            }
            else if (Input.GetKey(KeyCode.DownArrow))
            {
                float pre_scale = zoomingEndingTree.transform.localScale.x;
                Vector3 pivot_pos = zoomingEndingTree.transform.localPosition / pre_scale;
                // Shrinking stops at 0.2. This branch also sets the z scale to 1, while the Up
                // branch leaves z unchanged.
                zoomingEndingTree.transform.localScale = new Vector3(Mathf.Max(0.2f, pre_scale - 0.01f), Mathf.Max(0.2f, pre_scale - 0.01f), 1f);
                float after_scale = zoomingEndingTree.transform.localScale.x;
                zoomingEndingTree.transform.localPosition = new Vector3(pivot_pos.x * after_scale, pivot_pos.y * after_scale, 0f);
            }
        }
    }
    // 缩放大树
    void CheckMobileZoomingEndingList()
    {
        if (GameStatus.CurrentSceneState == SceneState.endinglist)
        {
            // Pinching needs two or more touches, and only the first two are read.
            if (Input.touchCount >= 2)
            {
                // When the second finger lands, the starting touches, their distance and the tree
                // scale are captured as the reference for the whole pinch. The ScrollRect is
                // disabled so the pinch does not also drag the list.
                if (Input.touches[1].phase == TouchPhase.Began)
                {
                    startTouchInEndingList[0] = Input.touches[0];
                    startTouchInEndingList[1] = Input.touches[1];
                    startTouchDistanceInEndingList = Vector2.Distance(startTouchInEndingList[0].position, startTouchInEndingList[1].position);
                    pre_zoomingEndingTree_scale = zoomingEndingTree.transform.localScale;
                    IsTouchedInEndingList = true;
                    endingListScrollViewScrollRect.enabled = false;
                }
                else if (Input.touches[0].phase == TouchPhase.Moved ||
                    Input.touches[0].phase == TouchPhase.Ended ||
                    Input.touches[0].phase == TouchPhase.Canceled ||
                    Input.touches[1].phase == TouchPhase.Moved ||
                    Input.touches[1].phase == TouchPhase.Ended ||
                    Input.touches[1].phase == TouchPhase.Canceled)
                {
                    // Scaling is applied only to pinches whose second-finger Began was recorded.
                    if (IsTouchedInEndingList)
                    {
                        float touchDistance = Vector2.Distance(Input.touches[0].position, Input.touches[1].position);
                        // A 1% dead zone ignores tiny changes in finger distance. The new scale is
                        // the starting scale times current distance over starting distance,
                        // clamped to 0.2..2. The centre point is kept with the same pivot step as
                        // the keyboard zoom. Example: with start distance 200 and scale 1, a
                        // distance of 300 gives 1.5, and 500 would give 2.5, which clamps to 2.
                        if (touchDistance < startTouchDistanceInEndingList * 0.99f || touchDistance > startTouchDistanceInEndingList * 1.01f)
                        {
                            float pre_scale = zoomingEndingTree.transform.localScale.x;
                            Vector3 pivot_pos = zoomingEndingTree.transform.localPosition / pre_scale;
                            float sizeCoefficient = touchDistance / startTouchDistanceInEndingList;
                            Vector3 temp_scale = pre_zoomingEndingTree_scale * sizeCoefficient;
                            zoomingEndingTree.transform.localScale = new Vector3(
                                Mathf.Max(0.2f, Mathf.Min(2f, temp_scale.x)), Mathf.Max(0.2f, Mathf.Min(2f, temp_scale.y)), 1f);
                            float after_scale = zoomingEndingTree.transform.localScale.x;
                            zoomingEndingTree.transform.localPosition =
                                new Vector3(pivot_pos.x * after_scale, pivot_pos.y * after_scale, 0f);
                        }
                    }
                }
                // A cancelled touch ends the pinch and hands scrolling back to the ScrollRect.
                if (Input.touches[0].phase == TouchPhase.Canceled || Input.touches[1].phase == TouchPhase.Canceled)
                {
                    IsTouchedInEndingList = false;
                    endingListScrollViewScrollRect.enabled = true;
                }
            }
            else
            {
                // With fewer than two touches, the pinch state is cleared and scrolling is
                // re-enabled on every call.
                IsTouchedInEndingList = false;
                endingListScrollViewScrollRect.enabled = true;
            }
        }
    }


    public void ZoomEndingList()
    {
        // Toggles the zoom. If the tree is marked zoomed out it zooms back in, otherwise it zooms
        // out. Both coroutines are stopped first, so they never run together.
        if (COZoomingEndingTree.IsEndingListZoomOut)
        {
            StopCoroutine("ZoomInCR");
            StopCoroutine("ZoomOutCR");
            StartCoroutine("ZoomInCR");
        }
        else
        {
            StopCoroutine("ZoomInCR");
            StopCoroutine("ZoomOutCR");
            StartCoroutine("ZoomOutCR");
        }
    }
    // 缩小比例为0.2，大树回到中心
    IEnumerator ZoomOutCR()
    {
        // Scrolling is off during the animation so drag input cannot fight the eased position. The
        // current position is recorded first so ZoomInCR can return to it.
        endingListScrollViewScrollRect.enabled = false;
        RecordEndingTreeTargetPositionBeforeZoom();
        Debug.Log(endingTreeTargetPositionBeforeZoom);
        // Over 0.6 seconds the tree eases to the centre at scale 0.2 with factor min(1,
        // 15*deltaTime). The info button slides 200 units left of its stored position. All three
        // are snapped at the end.
        for (float t = 0; t <= 0.6f; t += Time.deltaTime)
        {
            zoomingEndingTree.transform.localPosition = Vector3.Lerp(zoomingEndingTree.transform.localPosition, new Vector3(0f, 0f, 0f), Mathf.Min(1f, 15 * Time.deltaTime));
            zoomingEndingTree.transform.localScale = Vector3.Lerp(zoomingEndingTree.transform.localScale, Vector3.one * 0.2f, Mathf.Min(1f, 15 * Time.deltaTime));
            endingListMoreInfoBtn.transform.localPosition = Vector3.Lerp(endingListMoreInfoBtn.transform.localPosition, endingListMoreInfoBtnPositionBeforeZoom + new Vector3(-200f, 0f, 0f), Mathf.Min(1f, 15 * Time.deltaTime));
            yield return 0;
        }
        zoomingEndingTree.transform.localPosition = Vector3.zero;
        zoomingEndingTree.transform.localScale = Vector3.one * 0.2f;
        endingListMoreInfoBtn.transform.localPosition = endingListMoreInfoBtnPositionBeforeZoom + new Vector3(-200f, 0f, 0f);
        endingListScrollViewScrollRect.enabled = true;
    }

    // 过度到原位置
    IEnumerator ZoomInCR()
    {
        // Mirrors ZoomOutCR: the tree eases back to the recorded position at scale 1 and the info
        // button returns to its place. Then everything is snapped and scrolling is re-enabled.
        endingListScrollViewScrollRect.enabled = false;
        for (float t = 0; t <= 0.6f; t += Time.deltaTime)
        {
            zoomingEndingTree.transform.localPosition = Vector3.Lerp(zoomingEndingTree.transform.localPosition, endingTreeTargetPositionBeforeZoom, Mathf.Min(1f, 15 * Time.deltaTime));
            zoomingEndingTree.transform.localScale = Vector3.Lerp(zoomingEndingTree.transform.localScale, Vector3.one * 1f, Mathf.Min(1f, 15 * Time.deltaTime));
            endingListMoreInfoBtn.transform.localPosition = Vector3.Lerp(endingListMoreInfoBtn.transform.localPosition, endingListMoreInfoBtnPositionBeforeZoom, Mathf.Min(1f, 15 * Time.deltaTime));
            yield return 0;
        }
        zoomingEndingTree.transform.localPosition = endingTreeTargetPositionBeforeZoom;
        zoomingEndingTree.transform.localScale = Vector3.one;
        endingListMoreInfoBtn.transform.localPosition = endingListMoreInfoBtnPositionBeforeZoom;
        endingListScrollViewScrollRect.enabled = true;
    }

    void RecordEndingTreeTargetPositionBeforeZoom()
    {
        // Writes the tree's current local position into the shared before-zoom field, which
        // OpenEndingList and ZoomInCR read back.
        endingTreeTargetPositionBeforeZoom = zoomingEndingTree.transform.localPosition;
    }


    void ResetPlayingUIUnits()
    {
        ClearAllBubble(); // 清空所有聊天气泡
        // isHidingPanel is set on every reset, before the layout for the current mode is applied.
        GameSlot.isHidingPanel = true;
        //---切换读写模式---//
        btnReadModeText.text = GameSlot.ReadModeStr;
        // Panels are shown with scale one and hidden with scale zero. Each branch sets only its
        // own subset, so a mode not listed here leaves the previous layout in place. In story, the
        // mission and item cell panels are placed at their hidden positions and all abyss parts
        // are zeroed.
        if (GameStatus.CurrentPlayMode == PlayMode.story)
        {
            playingPanelMission.transform.localScale = Vector3.one;
            playingPanelItemCell.transform.localScale = Vector3.one;
            playingPanelBagInfo.transform.localScale = Vector3.one;
            playingPanelPausePanel.transform.localScale = Vector3.one;
            playingPanelMission.transform.localPosition = playingPanelMissionHidePosition;
            playingPanelItemCell.transform.localPosition = playingPanelItemCellHidePosition;
            playingPanelAbyssFight.transform.localScale = Vector3.zero;
            pause_panel_abyss.transform.localScale = Vector3.zero;
            abyssFightUISettingArea.transform.localScale = Vector3.zero;


        }
        else if (GameStatus.CurrentPlayMode == PlayMode.abyss)
        {
            // Abyss hides the mission and pause panels. It shows the item cell at its shown
            // position, plus the abyss fight and abyss pause panels.
            playingPanelMission.transform.localScale = Vector3.zero;
            playingPanelItemCell.transform.localScale = Vector3.one;
            playingPanelBagInfo.transform.localScale = Vector3.one;
            playingPanelPausePanel.transform.localScale = Vector3.zero;
            playingPanelItemCell.transform.localPosition = playingPanelItemCellShowPosition;
            playingPanelAbyssFight.transform.localScale = Vector3.one;
            pause_panel_abyss.transform.localScale = Vector3.one;
            abyssFightUISettingArea.transform.localScale = Vector3.zero;
        }
        else if (GameStatus.CurrentPlayMode == PlayMode.abyss_setting)
        {
            // Abyss setting hides all story panels and the abyss pause panel, and shows the fight
            // panel and the setting area. It is the only branch that touches abyss_countDown_skip.
            playingPanelMission.transform.localScale = Vector3.zero;
            playingPanelItemCell.transform.localScale = Vector3.zero;
            playingPanelBagInfo.transform.localScale = Vector3.zero;
            playingPanelPausePanel.transform.localScale = Vector3.zero;
            playingPanelItemCell.transform.localPosition = playingPanelItemCellShowPosition;
            playingPanelAbyssFight.transform.localScale = Vector3.one;
            pause_panel_abyss.transform.localScale = Vector3.zero;
            abyss_countDown_skip.transform.localScale = Vector3.zero;
            abyssFightUISettingArea.transform.localScale = Vector3.one;
        }
    }


    public void OpenModeList()
    {
        // Accepted only on the title with no message box up. The state changes before the
        // animation starts, so further taps are rejected until CloseModeList.
        if (GameStatus.CurrentSceneState == SceneState.title && COMsgbox.IsMsgBoxOn == false)
        {
            GameStatus.CurrentSceneState = SceneState.title_modeList;
            StopCoroutine("CloseModeListCR");
            StopCoroutine("OpenModeListCR");
            StartCoroutine("OpenModeListCR");
        }
    }
    IEnumerator OpenModeListCR()
    {
        otherModeExitBack.transform.localScale = Vector3.zero;
        // Panels are counted from 1 and read at i-1. otherModePanelHidePosition and
        // otherModePanelShowPosition therefore need at least as many entries as otherModePanel.
        for (int i = 1; i <= otherModePanel.Count; ++i)
        {
            otherModePanel[i - 1].transform.localPosition = otherModePanelHidePosition[i - 1];
        }
        // For 0.6 seconds the exit backing grows with factor min(1, 12*deltaTime) and each panel
        // eases toward its show position with 15*deltaTime. Everything is then snapped.
        for (float t = 0f; t <= 0.6f; t += Time.deltaTime)
        {
            otherModeExitBack.transform.localScale = Vector3.Lerp(otherModeExitBack.transform.localScale, Vector3.one, Mathf.Min(1f, Time.deltaTime * 12));
            for (int i = 1; i <= otherModePanel.Count; ++i)
            {
                otherModePanel[i - 1].transform.localPosition = Vector3.Lerp(otherModePanel[i - 1].transform.localPosition, otherModePanelShowPosition[i - 1], Mathf.Min(1f, Time.deltaTime * 15));
            }
            yield return 0;
        }
        otherModeExitBack.transform.localScale = Vector3.one;
        for (int i = 1; i <= otherModePanel.Count; ++i)
        {
            otherModePanel[i - 1].transform.localPosition = otherModePanelShowPosition[i - 1];
        }
    }

    public void CloseModeList()
    {
        // The state returns to title as soon as the close starts. OpenModeList can therefore be
        // accepted again mid-close, and it stops this coroutine.
        if (GameStatus.CurrentSceneState == SceneState.title_modeList)
        {
            StopCoroutine("OpenModeListCR");
            StopCoroutine("CloseModeListCR");
            StartCoroutine("CloseModeListCR");
            GameStatus.CurrentSceneState = SceneState.title;
        }
    }
    IEnumerator CloseModeListCR()
    {
        // Mirrors OpenModeListCR. It starts from the shown pose, eases the backing to zero and the
        // panels to their hide positions over 0.6 seconds, then snaps.
        otherModeExitBack.transform.localScale = Vector3.one;
        for (int i = 1; i <= otherModePanel.Count; ++i)
        {
            otherModePanel[i - 1].transform.localPosition = otherModePanelShowPosition[i - 1];
        }
        for (float t = 0f; t <= 0.6f; t += Time.deltaTime)
        {
            otherModeExitBack.transform.localScale = Vector3.Lerp(otherModeExitBack.transform.localScale, Vector3.zero, Mathf.Min(1f, Time.deltaTime * 12));
            for (int i = 1; i <= otherModePanel.Count; ++i)
            {
                otherModePanel[i - 1].transform.localPosition = Vector3.Lerp(otherModePanel[i - 1].transform.localPosition, otherModePanelHidePosition[i - 1], Mathf.Min(1f, Time.deltaTime * 15));
            }
            yield return 0;
        }
        otherModeExitBack.transform.localScale = Vector3.zero;
        for (int i = 1; i <= otherModePanel.Count; ++i)
        {
            otherModePanel[i - 1].transform.localPosition = otherModePanelHidePosition[i - 1];
        }
    }


    /// <summary>
    /// 打开WiFi对战功能列表
    /// </summary>
    public void OpenWifiContestMode()
    {
        // Accepted only in the mode list with no message box up, and it only queues the not-open
        // notice.
        if (GameStatus.CurrentSceneState == SceneState.title_modeList && COMsgbox.IsMsgBoxOn == false)
        {
            COMsgbox.newMsgBoxList.Add(new MsgBox("404", SentenceBank.GetStr("unopened_function", "", ""), SystemFunctionType.none, false));
        }
    }


    /// <summary>
    /// 打开wifi派对功能列表
    /// </summary>
    public void OpenWifiPartyMode()
    {
        // Uses the same guard and notice as the contest mode above.
        if (GameStatus.CurrentSceneState == SceneState.title_modeList && COMsgbox.IsMsgBoxOn == false)
        {
            COMsgbox.newMsgBoxList.Add(new MsgBox("404", SentenceBank.GetStr("unopened_function", "", ""), SystemFunctionType.none, false));
        }
    }






    /// <summary>
    /// 打开“其他功能”按钮列表
    /// </summary>
    public void OpenOtherFunctionList()
    {
        if (GameStatus.CurrentSceneState == SceneState.title)
        {
            // The state changes before the animation, so repeated taps are ignored while the list
            // is open.
            GameStatus.CurrentSceneState = SceneState.title_other_function;
            StopCoroutine("CloseOtherFunctionListCR");
            StopCoroutine("OpenOtherFunctionListCR");
            StartCoroutine("OpenOtherFunctionListCR");
        }
    }
    IEnumerator OpenOtherFunctionListCR()
    {
        // Runs two linear phases of 0.6 seconds each: the button moves from catShowPosition to
        // catHidePosition, then the panel moves from hidden to shown. Each position is start +
        // (end - start) * t/0.6, so at t = 0.3 it is halfway. The whole open takes about 1.2
        // seconds.
        btn_otherModeList.transform.localPosition = catShowPosition;
        panel_otherFunctionList.transform.localPosition = otherFunctionPanelHidePosition;

        for (float t = 0f; t <= 0.6f; t += Time.deltaTime)
        {
            btn_otherModeList.transform.localPosition = catShowPosition + (catHidePosition - catShowPosition) * (t / 0.6f);
            yield return 0;
        }
        btn_otherModeList.transform.localPosition = catHidePosition;

        for (float t = 0f; t <= 0.6f; t += Time.deltaTime)
        {
            panel_otherFunctionList.transform.localPosition = otherFunctionPanelHidePosition + (otherFunctionPanelShowPosition - otherFunctionPanelHidePosition) * (t / 0.6f);
            yield return 0;
        }
        panel_otherFunctionList.transform.localPosition = otherFunctionPanelShowPosition;
    }

    /// <summary>
    /// 关闭“其他功能”按钮列表
    /// </summary>
    public void CloseOtherFunctionList()
    {
        // Accepted only in title_other_function. The state stays there until the close coroutine
        // ends, so a repeated call restarts the close from its start pose.
        if (GameStatus.CurrentSceneState == SceneState.title_other_function)
        {
            StopCoroutine("OpenOtherFunctionListCR");
            StopCoroutine("CloseOtherFunctionListCR");
            StartCoroutine("CloseOtherFunctionListCR");
        }
    }
    IEnumerator CloseOtherFunctionListCR()
    {
        // Runs in the reverse order of opening: the panel slides out first, then the button
        // returns. Each phase is linear over 0.6 seconds.
        btn_otherModeList.transform.localPosition = catHidePosition;
        panel_otherFunctionList.transform.localPosition = otherFunctionPanelShowPosition;

        for (float t = 0f; t <= 0.6f; t += Time.deltaTime)
        {
            panel_otherFunctionList.transform.localPosition = otherFunctionPanelShowPosition + (otherFunctionPanelHidePosition - otherFunctionPanelShowPosition) * (t / 0.6f);
            yield return 0;
        }
        panel_otherFunctionList.transform.localPosition = otherFunctionPanelHidePosition;

        for (float t = 0f; t <= 0.6f; t += Time.deltaTime)
        {
            btn_otherModeList.transform.localPosition = catHidePosition + (catShowPosition - catHidePosition) * (t / 0.6f);
            yield return 0;
        }
        btn_otherModeList.transform.localPosition = catShowPosition;
        // The title state comes back only after both phases finish, so OpenOtherFunctionList is
        // refused during the closing animation.
        GameStatus.CurrentSceneState = SceneState.title;
    }

}
