/*
 * xUnit tests that play the story mode through GameRun commands and check both the screen text and
 * the static GameSlot state. Helpers start a run either fresh (NewGame) or at a knot with a
 * prepared completion state (FromKnot). They then move the story on by rush-read presses (ReadTo)
 * or single frames (Until), and report the position as "timeline#knot#part sN". The save tests
 * store slots in PlayerPrefs and relaunch with Launch(false), so slots and progress must outlive
 * the restart, while FromKnot clears all prefs first so every such test starts from the same
 * stored state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>The story mode from the start program: a new story, its playback, pause and back to the title, save/load/delete slots.
/// An empty bag cell for the manual-read click: column 4, row 4 (450, 210).</summary>
public class StoryTests
{
    /// <summary>
    /// Clicking an empty cell moves reading on; a click on an item would open its forge panel
    /// instead.
    /// </summary>
    const string emptyCell = "click 450 210";

    /// <summary>
    /// Dismisses the startup message box, starts a new story from the title, and returns the screen
    /// after two seconds.
    /// </summary>
    static string NewGame()
    {
        GameRun.Launch();
        return GameRun.Do("press COMsgbox.ConfirmMsgBox 1", "wait 1", "press COPanelList.FromTitleToPlaying_newgame", "wait 2");
    }

    /// <summary>A fresh start with the knots up to 1#4 reached (and the big ending 1#5 if asked), and the story begun at
    /// knot (1, knot) as its replay from the ending list begins it (choice 1) or at its switch mission (2), with the knot's official bag.</summary>
    static string FromKnot(int knot, bool bigEnding = false, int choice = 1)
    {
        // DeleteAll is needed because Launch(false) keeps stored prefs, so without it slots and
        // settings from an earlier test would carry over.
        PlayerPrefs.DeleteAll();
        PlayerPrefs.SetString("storyCompleteState", bigEnding ? "1#1#1#1#1#0#0#0,0#0#0|1#1#1#1#1#0#0#0,0#0#0" : "1#1#1#1#0#0#0#0,0#0#0|1#1#1#0#0#0#0#0,0#0#0");
        GameRun.Launch(false);
        // The ending list addresses knots as 100 plus the knot, so knot 2 is 102. The choice is
        // the button index on the confirm box that follows.
        return GameRun.Do("press COMsgbox.ConfirmMsgBox 1", "wait 1", "press COPanelList.OpenEndingList", "wait 3",
            "press COPanelList.TryStartGameFromKnot " + (100 + knot), "wait 1", "press COMsgbox.ConfirmMsgBox " + choice, "wait 3");
    }

    /// <summary>Reads on with the rush-reading button until the story is at that position ("t#k#p sN"), then waits a second.</summary>
    static string ReadTo(string position)
    {
        // Presses at most 40 times, half a second apart, which is 20 seconds of game time, and
        // stops early once the position matches; the assert then fails if it was never reached.
        for (int i = 0; i < 40 && Position != position; i++) GameRun.Do("press COPanelList.RushReadStory", "wait 0.5");
        Assert.Equal(position, Position);
        return GameRun.Do("wait 1");
    }

    /// <summary>Runs frames until the sentence (timeline, knot, part, id) is in that state (at most 10 s).</summary>
    static void Until(int knot, int part, int id, SentenceState state)
    {
        // Stops as soon as knot, part, sentence id and state all match, at 30 frames a second for
        // at most 300 frames. The assert afterwards checks only the state.
        for (int i = 0; i < 300 && !(GameSlot.currentStoryKnot == knot && GameSlot.currentStoryPartSmall == part && GameSlot.currentSentenceId == id && GameSlot.currentSentenceState == state); i++)
            GameRun.Do("frames 1");
        Assert.Equal(state, GameSlot.currentSentenceState);
    }

    /// <summary>
    /// Returns the first line of the screen text that begins with the prefix, or null when none
    /// does.
    /// </summary>
    static string Line(string screen, string start)
    {
        foreach (string line in screen.Split('\n'))
            if (line.StartsWith(start)) return line;
        return null;
    }

    /// <summary>
    /// Returns the first scene object with exactly that name; an ArgumentException carrying the
    /// name is thrown when none exists.
    /// </summary>
    static GameObject Named(string name)
    {
        foreach (GameObject g in Engine.SceneObjects())
            if (g.name == name) return g;
        throw new System.ArgumentException(name);
    }

    static T Component<T>(string name) where T : Component => Named(name).GetComponent<T>();

    static COPanelList Panels => Component<COPanelList>("Canvas");

    /// <summary>
    /// For example, "1#2#1 s4" is timeline 1, knot 2, part 1, sentence 4.
    /// </summary>
    static string Position => GameSlot.currentStoryTimeLine + "#" + GameSlot.currentStoryKnot + "#" + GameSlot.currentStoryPartSmall + " s" + GameSlot.currentSentenceId;

    [Fact]
    public void NewGameShowsTheFirstChapterAndTheBag()
    {
        string screen = NewGame();
        Assert.Contains("state: playing\n", screen);
        Assert.Equal(PlayMode.story, GameStatus.CurrentPlayMode);
        Assert.Equal("1#1#1 s1", Position);
        Assert.Contains("speaker: 序章", screen);
        Assert.Contains("sentence: 旧背包", screen);
        Assert.Contains("bagEnergyValue: 300/300", screen);
        Assert.Contains("bagExpValue: 0/20", screen);
        Assert.Equal(4, GameSound.nextMusicBoxId);
        // The first back layer at full scale is the one shown for the opening scene.
        Assert.Equal(Vector3.one, ((List<GameObject>)Scenes.Get(Panels, "playingBackLayer_list"))[0].transform.localScale);
        // the underwater background runs in the story
        Assert.NotEmpty((IList)Scenes.Get(Component<COBGUnderwater>("BGUnderwater"), "bubbleList"));

        // After the chapter card, the first spoken line has a speaker.
        screen = GameRun.Do("wait 3");
        Assert.Contains("speaker: 莉莉", screen);
        Assert.DoesNotContain("speaker: 莉莉 (×", screen);
    }

    [Fact]
    public void ManualReadMovesOnByClicksAndRushReadingDecays()
    {
        // rush reading during the chapter card only speeds it up, and decays back to the default read speed
        NewGame();
        // These presses come at once, with no wait, so the rush power is read before it decays.
        string screen = GameRun.Do("press COPanelList.RushReadStory", "press COPanelList.RushReadStory", "press COPanelList.RushReadStory");
        Assert.Contains("readRushHint: 加速阅读中……", screen);
        Assert.True(GameSlot.playerReadRushPower > GameSlot.defaultReadSpeed);
        // The chapter card is still showing, so rush reading does not move the sentence on.
        Assert.Equal("1#1#1 s1", Position);
        GameRun.Do("wait 1");
        Assert.Equal(GameSlot.defaultReadSpeed, GameSlot.playerReadRushPower);

        // in manual read a click finishes the text being typed, the next one moves on
        Until(1, 1, 2, SentenceState.reading);
        // Do() with no commands returns the current screen: while typing, the full sentence is not
        // there yet, and the click completes it at once.
        Assert.DoesNotContain("sentence: 爷爷留下的旧背包里，好像装着什么东西。", GameRun.Do());
        Assert.Contains("sentence: 爷爷留下的旧背包里，好像装着什么东西。", GameRun.Do(emptyCell));
        GameRun.Do("wait 3");
        Assert.Equal("1#1#1 s2", Position);
        // Once the sentence is fully shown, the next click moves on by exactly one sentence.
        GameRun.Do(emptyCell);
        Assert.Equal("1#1#1 s3", Position);
        Assert.Contains("speaker: 艾伦", GameRun.Do("wait 1"));
    }

    [Fact]
    public void MissionParagraphAndAutomaticJumpFollowTheStoryFile()
    {
        NewGame();
        // Two manual clicks bring the story to the mission's tutorial message box.
        string screen = GameRun.Do("wait 3", emptyCell, "wait 1", emptyCell, "wait 4");
        Assert.Contains("msgBoxSentence: 点击背包里的道具可以打开锻造面板。", screen);
        screen = GameRun.Do("press COMsgbox.ConfirmMsgBox 1", "wait 3");
        Assert.Contains("currentMission: 把红水晶锻造到3级", screen);
        Assert.Contains("readRushHint: 任务中无法加速。", screen);

        // forging the red crystal to level 3 checks the mission and goes on at its target part
        GameRun.Do("click 90 570", "wait 1", "press COPanelList.AddForgeTargetLv 2", "press COPanelList.TryForgeToEnd", "wait 1");
        Assert.Equal("1#1#2 s1", Position);
        Assert.True(Named("missionCheck").transform.localScale.x > 0);
        screen = GameRun.Do("wait 3");
        Assert.Contains("sentence: 水晶发出了温暖的光，背包现在是" + GameSlot.dataBag.bagLevel + "级。", screen);
        // The finished mission is removed from the list.
        Assert.Equal(0, GameSlot.MissionListCount);

        // the story paragraph hides the bag; reading it on leaves it at the story's time of day
        screen = GameRun.Do(emptyCell, "wait 3");
        Assert.Contains("state: playing_story", screen);
        Assert.Contains("storyParagraphStr: 就这样，两人背起旧背包，踏上了寻找爷爷足迹的旅程。", screen);
        // Bag values are missing from the screen while the paragraph covers the bag.
        Assert.DoesNotContain("bagEnergyValue", screen);
        screen = GameRun.RushRead(1);
        Assert.Contains("state: playing\n", screen);
        Assert.Contains("sentence: 出发吧！", screen);
        Assert.DoesNotContain("storyParagraphStr", screen);
        // The day-night clock is left at 8, checked to one decimal place.
        Assert.Equal(8f, Component<CODayNight>("DayNight").T, 1);

        // the part's end jumps on by itself to the next chapter
        screen = GameRun.Do("press COPanelList.RushReadStory", "wait 1");
        Assert.Equal("1#2#1 s1", Position);
        Assert.Contains("chapterBack(Clone)/speaker: 第一章", screen);
        Assert.Contains("chapterBack(Clone)/sentence: 岔路", screen);
        // Moving into the next chapter marks knot 1 of timeline 1 as complete.
        Assert.Equal(1, GameSlot.storyCompleteState.GetCompleteValue(1, 1));
    }

    [Fact]
    public void ChoiceMissionFailureAndKnotEndWithTheirSceneMusicAndWeather()
    {
        FromKnot(2);
        string screen = ReadTo("1#2#1 s4");
        Assert.Contains("chooseListTitle: 要往哪里走？", screen);
        // The third choice stays locked until a big ending has been reached.
        Assert.Contains("chooseListLockStr[2]: 需要获得1个大结局", screen);
        // Picking the locked choice shows its lock text as floating text and keeps the position at
        // the choice.
        screen = GameRun.Do("press COMsgbox.ConfirmMsgBox2 3", "wait 1");
        Assert.Contains("STB(Clone): 需要获得1个大结局", screen);
        Assert.Equal("1#2#1 s4", Position);

        // the cave: another background, its music, and the stone wind of its chapter card
        GameRun.Do("press COMsgbox.ConfirmMsgBox2 2", "wait 1");
        Assert.Equal("1#4#1 s1", Position);
        Assert.Equal(7, GameSound.nextMusicBoxId);
        Assert.NotEmpty((IList)Scenes.Get(Component<COWeather>("Weather"), "windTrailEffects"));
        GameRun.Do("wait 2");
        // Two seconds after the cave starts, the first back layer is hidden and the second is
        // shown.
        List<GameObject> backs = (List<GameObject>)Scenes.Get(Panels, "playingBackLayer_list");
        Assert.Equal(Vector3.zero, backs[0].transform.localScale);
        Assert.Equal(Vector3.one, backs[1].transform.localScale);

        screen = ReadTo("1#4#2 s1") + GameRun.Do("wait 2");
        Assert.Contains("currentMission: 60秒内把铁剑锻造到3级", screen);
        // After the wait, the countdown has dropped below a minute and shows "00:5".
        Assert.Contains("missionCountDownTime: 00:5", screen);
        // Giving up jumps to the failure knot 6 at once; a few frames are enough for the fail mark
        // and the new music.
        GameRun.Do("press COPanelList.GiveUpStoryMission", "frames 3");
        Assert.Equal("1#6#1 s1", Position);
        Assert.True(Named("missionFail").transform.localScale.x > 0);
        Assert.Equal(9, GameSound.nextMusicBoxId);

        // the ending's last paragraph stays; its knot is complete and the way out to the ending list is shown
        screen = ReadTo("1#6#1 s3") + GameRun.Do("wait 3");
        Assert.Contains("storyParagraphStr: 天黑了，两人只好原路返回。也许下次会有不同的选择。——普通结局·迷途——", screen);
        // The ending closes the mission, so its countdown is gone.
        Assert.DoesNotContain("missionCountDownTime", screen);
        Assert.Equal("1#6#1 s3", Position);
        Assert.Equal(1, GameSlot.storyCompleteState.GetCompleteValue(1, 6));
        Assert.Equal(Vector3.one, Named("storyParaExitBtn").transform.localScale);
        // Rush reading at the ending's last paragraph does not move past it.
        GameRun.RushRead(2);
        Assert.Equal("1#6#1 s3", Position);
    }

    [Fact]
    public void SwitchCaseAtThePartEndFollowsTheBag()
    {
        // from the forest's mission: the blue crystal (cell 3) onto the iron sword (cell 2) makes the ice sword
        FromKnot(3, false, 2);
        // Choice 2 in FromKnot begins the story at the forest's switch mission.
        Assert.Contains("currentMission: 把蓝水晶与铁剑合成为冰之剑", ReadTo("1#3#1 s4") + GameRun.Do("wait 2"));
        // Dragging from cell 3 (330, 570) onto cell 2 (210, 570) combines the two items.
        GameRun.Do("drag 330 570 210 570", "wait 1");
        Assert.Equal("1#3#2 s1", Position);
        // the red crystal is below level 5: the second way
        ReadTo("1#6#1 s1");
    }

    [Fact]
    public void DateLimitedKnotIsRefusedEvenWhenItsChoiceIsUnlocked()
    {
        // The big ending unlocks the third choice, but its knot is date limited.
        FromKnot(2, true);
        ReadTo("1#2#1 s4");
        string screen = GameRun.Do("press COMsgbox.ConfirmMsgBox2 3", "wait 2");
        Assert.Contains("msgBoxSentence: 试玩版的剧情到此为止，感谢游玩！", screen);
        Assert.Contains("state: endinglist", screen);
        // The refused knot is never marked complete.
        Assert.Equal(0, GameSlot.storyCompleteState.GetCompleteValue(2, 2));
        Assert.True(MapDataLib.mdTestSetting.isTestMode);
        Assert.False(MapDataLib.mdTestSetting.TodayIsUnderDateLimitFree());
    }

    [Fact]
    public void PauseStopsTheStoryAndLeadsBackToTheTitle()
    {
        NewGame();
        // no pause during the chapter card
        Assert.Contains("state: playing\n", GameRun.Do("press COPanelList.ClickPauseBtn"));
        Until(1, 1, 2, SentenceState.reading);
        string screen = GameRun.Do("press COPanelList.ClickPauseBtn", "wait 1");
        Assert.Contains("state: playing_pause", screen);
        Assert.Contains("defaultReadSpeedStr: 2倍速", screen);
        string typed = Line(GameRun.Do(), "sentence: ");
        // The typed text is the same two seconds later, so typing stops during the pause.
        Assert.Equal(typed, Line(GameRun.Do("wait 2"), "sentence: "));

        // read speed and read mode switch there; the history shows the sentences read so far
        screen = GameRun.Do("press COPanelList.SwitchReadSpeed", "press COPanelList.SwitchReadMode");
        Assert.Contains("defaultReadSpeedStr: 3倍速", screen);
        Assert.Contains("btnReadMode: 自动", screen);
        // The last two fields of the saved setting follow the read speed and read mode at once.
        Assert.EndsWith(",0.05,True", PlayerPrefs.GetString("setting"));
        screen = GameRun.Do("press COPanelList.OpenHistorySentences", "wait 1");
        Assert.Contains("state: playing_historySentences", screen);
        Assert.Contains("historySentencePara: 序章\\n旧背包", screen);
        Assert.Contains("state: playing_pause", GameRun.Do("press COPanelList.CloseHistorySentences", "wait 1"));
        Assert.DoesNotContain("historySentencePara", GameRun.Do());
        // both go round back to 2× and manual
        screen = GameRun.Do("press COPanelList.SwitchReadSpeed", "press COPanelList.SwitchReadSpeed", "press COPanelList.SwitchReadMode");
        Assert.Contains("defaultReadSpeedStr: 2倍速", screen);
        Assert.Contains("btnReadMode: 手动", screen);
        Assert.Contains("state: playing\n", GameRun.Do("press COPanelList.ExitPausePlaying", "wait 1"));
        Assert.DoesNotContain("defaultReadSpeedStr", GameRun.Do());

        // Escape toggles the pause on and off.
        Assert.Contains("state: playing_pause", GameRun.Do("key Escape", "wait 1"));
        Assert.Contains("state: playing\n", GameRun.Do("key Escape", "wait 1"));
        // Leaving for the title is ignored unless the game is paused.
        Assert.Contains("state: playing\n", GameRun.Do("press COPanelList.FromPlayingToTitle", "wait 1"));  // only from the pause

        screen = GameRun.Do("press COPanelList.ClickPauseBtn", "wait 1", "press COPanelList.FromPlayingToTitle", "wait 3");
        Assert.Contains("state: title", screen);
        // Back on the title, the play screen's bag and speaker lines are gone.
        Assert.DoesNotContain("bagEnergyValue", screen);
        Assert.DoesNotContain("speaker", screen);
    }

    [Fact]
    public void SavedSlotLoadsBackInPlayAndAfterARestart()
    {
        // the knot's title holds a markup character, which the slot keeps as text
        string original = GameRun.EditMapData(map => map.Replace("<knotTitle>第一章·岔路</knotTitle>", "<knotTitle>第一章·岔路&amp;</knotTitle>"));
        try { SaveAndLoadSlot(); }
        finally { Application.dataPath = original; }
    }

    static void SaveAndLoadSlot()
    {
        FromKnot(2);
        ReadTo("1#2#1 s2");
        string screen = GameRun.Do("press COPanelList.ClickPauseBtn", "wait 1", "press COPanelList.OpenSaveMenuInPlaying", "wait 1");
        Assert.Contains("state: playing_savelist", screen);
        Assert.Contains("saveLoadTitleStr: 保存进度", screen);
        Assert.Contains("btnSaveLoadSlotBrief[1]: 空存档", screen);
        screen = GameRun.Do("press COPanelList.TrySaveOrLoadInSlot 1", "wait 1");
        // The slot's brief shows the knot title with the "&" as text, followed by the bag level.
        Assert.Contains("btnSaveLoadSlotBrief[1]: 第一章·岔路& 等级1\\n", screen);
        // Slot 1 is stored under its own PlayerPrefs key, with the current knot, part and sentence
        // in the saved text.
        string slot = PlayerPrefs.GetString("ProgressSlotStr3_1");
        Assert.Contains("<currentStoryKnot>2</currentStoryKnot><currentStoryPartSmall>1</currentStoryPartSmall><currentSentenceId>2</currentSentenceId>", slot);

        // saving over it asks first; the pages go round
        Assert.Contains("msgBoxSentence: 确定覆盖此存档吗？", GameRun.Do("press COPanelList.TrySaveOrLoadInSlot 1", "wait 1"));
        // Paging back from the first page wraps round to the last page, 20 of 20.
        screen = GameRun.Do("press COMsgbox.CloseMsgBox", "wait 1", "press COPanelList.SwitchSaveLoadSlotPage -1", "wait 1");
        Assert.Contains("saveSlotPageStr: 页：20/20", screen);
        Assert.Contains("btnSaveLoadSlotId[1]: #115", screen);
        // Paging forward again returns to the first page before the list is closed.
        screen = GameRun.Do("press COPanelList.SwitchSaveLoadSlotPage 1", "press COPanelList.CloseSaveOrLoadList", "wait 1");
        Assert.Contains("state: playing_pause", screen);
        Assert.DoesNotContain("btnSaveLoadSlotBrief", screen);

        // read on, then load the slot in play: back at its sentence
        GameRun.Do("press COPanelList.ExitPausePlaying", "wait 1");
        ReadTo("1#2#1 s3");
        screen = GameRun.Do("press COPanelList.ClickPauseBtn", "wait 1", "press COPanelList.OpenLoadMenuInPlaying", "wait 1", "press COPanelList.TrySaveOrLoadInSlot 1", "wait 1");
        Assert.Contains("msgBoxSentence: 确定读取此存档吗？", screen);
        // Loading needs confirmation and puts the story back at the saved sentence, one before
        // where reading had got to.
        screen = GameRun.Do("press COMsgbox.ConfirmMsgBox 1", "wait 3");
        Assert.Contains("state: playing\n", screen);
        Assert.Equal("1#2#1 s2", Position);
        Assert.Contains("sentence: 前面有两条路。", screen);

        // a restart: the slot loads from the title, with its bag
        GameRun.Launch(false);
        screen = GameRun.Do("press COMsgbox.ConfirmMsgBox 1", "wait 1", "press COPanelList.OpenLoadMenuInTitle", "wait 1");
        Assert.Contains("state: title_loadlist", screen);
        Assert.Contains("btnSaveLoadSlotBrief[1]: 第一章·岔路& 等级1\\n", screen);
        screen = GameRun.Do("press COPanelList.TrySaveOrLoadInSlot 1", "wait 3");
        Assert.Contains("state: playing\n", screen);
        Assert.Equal("1#2#1 s2", Position);
        // The bag values come from the slot, because this launch starts without a story.
        Assert.Contains("bagExpValue: 20/20", screen);
        Assert.Equal(3, GameSlot.dataBag.GetItemMaxLv(1));
        Assert.DoesNotContain("btnSaveLoadSlotBrief", screen);
    }

    [Fact]
    public void AutosaveLoadsAndSlotsAreDeletedOneByOneOrAllCleared()
    {
        FromKnot(2);
        ReadTo("1#2#1 s4");
        GameRun.Do("press COMsgbox.ConfirmMsgBox2 2", "wait 1");
        ReadTo("1#4#1 s3");
        // Slot 0 is filled by itself with the current position, without any save press.
        Assert.Contains("<currentStoryKnot>4</currentStoryKnot><currentStoryPartSmall>1</currentStoryPartSmall><currentSentenceId>3</currentSentenceId>", PlayerPrefs.GetString("ProgressSlotStr3_0"));
        // Saves into slot 2 so that there is a manual slot to delete later.
        GameRun.Do("press COPanelList.ClickPauseBtn", "wait 1", "press COPanelList.OpenSaveMenuInPlaying", "wait 1", "press COPanelList.TrySaveOrLoadInSlot 2", "wait 1",
            "press COPanelList.CloseSaveOrLoadList", "wait 1", "press COPanelList.FromPlayingToTitle", "wait 3");

        GameRun.Launch(false);
        string screen = GameRun.Do("press COMsgbox.ConfirmMsgBox 1", "wait 1", "press COPanelList.OpenLoadMenuInTitle", "wait 1");
        Assert.Contains("btnSaveLoadSlotBrief[0]: 第三章·山洞 等级", screen);
        screen = GameRun.Do("press COPanelList.TrySaveOrLoadInSlot 0", "wait 3");
        Assert.Contains("state: playing\n", screen);
        Assert.Equal("1#4#1 s3", Position);

        screen = GameRun.Do("press COPanelList.ClickPauseBtn", "wait 1", "press COPanelList.OpenLoadMenuInPlaying", "wait 1", "press COPanelList.TryDeleteSlot 2", "wait 1");
        Assert.Contains("msgBoxSentence: 存档已删除。", screen);
        // Deleting slot 2 empties it and removes its key, but leaves the autosave in slot 0.
        Assert.Contains("btnSaveLoadSlotBrief[2]: 空存档", screen);
        Assert.False(PlayerPrefs.HasKey("ProgressSlotStr3_2"));
        Assert.True(PlayerPrefs.HasKey("ProgressSlotStr3_0"));

        // Clearing the story knots from the title also removes every slot, the autosave included,
        // and resets the reached values.
        screen = GameRun.Do("press COMsgbox.ConfirmMsgBox 1", "wait 1", "press COPanelList.CloseSaveOrLoadList", "wait 1", "press COPanelList.FromPlayingToTitle", "wait 3",
            "press COPanelList.ClearStoryKnots", "wait 1", "press COMsgbox.ConfirmMsgBox 1", "wait 2");
        Assert.Contains("msgBoxSentence: " + SentenceBank.GetStr("complete_all_slot_clear"), screen);
        Assert.False(PlayerPrefs.HasKey("ProgressSlotStr3_0"));
        Assert.Equal(0, GameSlot.storyCompleteState.GetReachValue(1, 2));

        // the cleared progress lasts after a restart
        GameRun.Launch(false);
        // The ending list's completion shows 0.00% after a relaunch that keeps prefs, which shows
        // the clear was stored.
        Assert.Contains("CompletePct: 0.00%", GameRun.Do("press COMsgbox.ConfirmMsgBox 1", "wait 1", "press COPanelList.OpenEndingList", "wait 3"));
    }

    [Fact]
    public void SaveDuringAMissionAndLoadOfAnEmptySlotAreRefused()
    {
        NewGame();
        // This sequence of clicks and waits brings the story to the first mission, the same as in
        // the mission test.
        GameRun.Do("wait 3", emptyCell, "wait 1", emptyCell, "wait 4", "press COMsgbox.ConfirmMsgBox 1", "wait 3");
        Assert.Equal(1, GameSlot.MissionListCount);
        string screen = GameRun.Do("press COPanelList.ClickPauseBtn", "wait 1", "press COPanelList.OpenSaveMenuInPlaying", "wait 1");
        Assert.Contains("state: playing_pause", screen);
        // Opening the save menu during a mission stays in the pause with a refusal message.
        Assert.Contains("msgBoxSentence: 剧情变化中，现在无法存档。", screen);

        screen = GameRun.Do("press COMsgbox.ConfirmMsgBox 1", "wait 1", "press COPanelList.OpenLoadMenuInPlaying", "wait 1", "press COPanelList.TrySaveOrLoadInSlot 3", "wait 1");
        Assert.Contains("state: playing_loadlist", screen);
        // Choosing the empty slot 3 in the load list opens no message box and leaves the position
        // unchanged.
        Assert.DoesNotContain("msgBox", screen);
        Assert.Equal("1#1#1 s5", Position);
    }

    [Fact]
    public void ItemLevelInAStoryTextIsTheItemsOwnNotAShorterIds()
    {
        GameData.Load();
        GameSlot.dataBag = new DataBag();
        GameSlot.dataBag.AddNewItem(1, 3, 0);
        GameSlot.dataBag.AddNewItem(10, 7, 0);
        // "$ItemLv10" resolves to item 10's level 7 rather than item 1's level followed by "0",
        // and "$ItemLv1" gives 3.
        Assert.Equal("红7级，蓝3级", GameSlot.ReplaceSentence("红$ItemLv10级，蓝$ItemLv1级"));
    }
}
