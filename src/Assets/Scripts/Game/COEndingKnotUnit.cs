/*
 * Makes a button in the ending list offer a replay of one story knot. Start wires the click to
 * TryStartGameFromKnot and to a debug log, and InitData must fill the ids before any click. The
 * click only queues a message box, and the choice in that box carries a StartGameFromKnot order.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class COEndingKnotUnit : MonoBehaviour
{
    private void Start()
    {
        GetComponent<Button>().onClick.AddListener(TryStartGameFromKnot);
        GetComponent<Button>().onClick.AddListener(delegate ()
        {
            BtnEventTest(99);
        });
    }

    /// <summary>
    /// Index 0 is the 1-based story id and index 1 is the knot id; the list stays empty until
    /// InitData runs.
    /// </summary>
    List<int> storyKnotId = new List<int>();
    public void InitData()
    {
        // The ids come from this object's name split at '#'.
        storyKnotId = MyStrFunc.GetSplitIntByChar(name, '#');
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void TryStartGameFromKnot()
    {
        int storyId = storyKnotId[0];
        int knotId = storyKnotId[1];
        // Clicks act only while the ending list is shown and not zoomed out.
        if (GameStatus.CurrentSceneState == SceneState.endinglist && !COZoomingEndingTree.IsEndingListZoomOut)
        {
            // In test mode a knot outside the open list passes only if it is in the date-limited
            // free list and today falls in that window; otherwise an error box is shown.
            if (MapDataLib.mdTestSetting.isTestMode && !MapDataLib.mdTestSetting.openStoryKnotList.Contains(new Vector2Int(storyId, knotId)))
            {
                if (!MapDataLib.mdTestSetting.dateLimitFreeKnotsList.Contains(new Vector2Int(storyId, knotId)) || !MapDataLib.mdTestSetting.TodayIsUnderDateLimitFree())
                {
                    COMsgbox.newMsgBoxList.Add(new MsgBox(SentenceBank.GetStr("error", "", ""), SentenceBank.GetStr("knot_not_in_free_mode", "", ""), SystemFunctionType.none, false));
                    return;
                }
            }
            // Ending types 1 to 3 ask to rewatch, type 4 offers the knot's start, and any other
            // type adds a second button for the switch mission.
            if (MapDataLib.storyKnots.endingType[storyId - 1][knotId - 1] >= 1 && MapDataLib.storyKnots.endingType[storyId - 1][knotId - 1] <= 3)
            {
                COMsgbox.newMsgBoxList.Add(new MsgBox(MapDataLib.storyKnots.title[storyId - 1][knotId - 1], SentenceBank.GetStr("isReWatchEnding", "", ""), new SystemOrderFunctionUnit(SystemFunctionType.StartGameFromKnot, new int[] { storyId, knotId }), false));
            }
            else if (MapDataLib.storyKnots.endingType[storyId - 1][knotId - 1] == 4)
            {
                COMsgbox.newMsgBoxList.Add(new MsgBox(MapDataLib.storyKnots.title[storyId - 1][knotId - 1], SentenceBank.GetStr("startFromKnotBegin", "", ""), new SystemOrderFunctionUnit(SystemFunctionType.StartGameFromKnot, new int[] { storyId, knotId }), false));
            }
            else
            {
                COMsgbox.newMsgBoxList.Add(new MsgBox(MapDataLib.storyKnots.title[storyId - 1][knotId - 1], SentenceBank.GetStr("startFromKnotBegin", "", ""), new SystemOrderFunctionUnit(SystemFunctionType.StartGameFromKnot, new int[] { storyId, knotId }), SentenceBank.GetStr("startFromKnotSwitch", "", ""), new SystemOrderFunctionUnit(SystemFunctionType.StartGameFromKnotAtSwitchMission, new int[] { storyId, knotId })));
            }
        }
    }

    public void BtnEventTest(int id)
    {
        Debug.Log("test id=" + id);
    }
}
