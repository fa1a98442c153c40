/*
 * Tests of the item bag that play the game as a user would. Each test starts the game fresh,
 * replays typed commands (clicks and drags at screen pixels, button presses, waits in seconds),
 * then checks the bag through GameSlot.dataBag and the printed screen text. ToFirstMission and
 * ToKnot replay fixed scripts to reach set story points, and later tests build on them, so a
 * change to the story or data order breaks many tests at once. The last two tests only load the
 * data with GameData.Load and call the item and bag rules directly, without starting the game.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The item bag from the start program: the board, the drag hint, the item info panel, idle production.
/// Cells: column c, row r (row 1 at the top) is at x = 30 + 120c - 60, y = 630 - 120r + 60.</summary>
public class ItemTests
{
    // a new story up to its first mission (bag: red crystal in cell 1, iron sword in cell 2)
    static void ToFirstMission()
    {
        // Launch clears PlayerPrefs, so every test starts from a new save, not from a previous
        // test's.
        GameRun.Launch();
        GameRun.Do("wait 1", "press COMsgbox.ConfirmMsgBox 1", "wait 1", "press COPanelList.FromTitleToPlaying_newgame", "wait 5",
            "click 90 200", "wait 1", "click 90 200", "wait 4", "press COMsgbox.ConfirmMsgBox 1", "wait 2");
    }

    // the first mission done (red crystal forged to level 3), on to the fork: choice 1 the forest, 2 the cave
    static void ToKnot(int choice)
    {
        // The forge target is reset to 1 with -100 and raised by 2, so TryForgeToEnd stops at
        // level 3 whatever target was left before.
        ToFirstMission();
        GameRun.Do("click 90 570", "wait 1", "press COPanelList.AddForgeTargetLv -100", "press COPanelList.AddForgeTargetLv 2", "press COPanelList.TryForgeToEnd", "wait 2",
            "click 450 200", "wait 2", "press COPanelList.RushReadStory", "wait 2", "press COPanelList.RushReadStory", "wait 3",
            "press COPanelList.RushReadStory", "wait 2", "press COPanelList.RushReadStory", "wait 3",
            "press COMsgbox.ConfirmMsgBox2 " + choice, "wait 3", "press COPanelList.RushReadStory", "wait 2", "press COPanelList.RushReadStory", "wait 2",
            "press COPanelList.RushReadStory", "wait 2");
    }

    /// <summary>
    /// Cells are numbered four to a row, so cell = 4(r - 1) + c; cell 6 is column 2, row 2, drawn
    /// at (210, 450).
    /// </summary>
    static DataItem At(int cell)
    {
        // The bag keeps, per cell, a 1-based order into its item list; an order of 0 or less is
        // read as an empty cell, giving null.
        int order = GameSlot.dataBag.GetItemOrderId(cell);
        return order > 0 ? GameSlot.dataBag.item[order - 1] : null;
    }

    /// <summary>
    /// The story position as timeline#knot#part, so "1#3#1" is timeline 1, knot 3, part 1.
    /// </summary>
    static string Knot => GameSlot.current_mss.timeLineId + "#" + GameSlot.current_mss.knotId + "#" + GameSlot.current_mss.smallPartId;

    /// <summary>
    /// Counts scene objects by exact name, clones included, so a test can see whether an effect was
    /// spawned.
    /// </summary>
    static int Count(string name)
    {
        int n = 0;
        foreach (GameObject g in Engine.SceneObjects()) if (g.name == name) n++;
        return n;
    }

    /// <summary>
    /// COPanelList's dragHintText list is read through Scenes.Get. Text 0 and text 1 are two hint
    /// lines, and the local scale of each one's parent (one or zero) shows which is visible.
    /// </summary>
    static List<Text> PanelHints => (List<Text>)Scenes.Get(GameRun.Find<COPanelList>(), "dragHintText");

    [Fact]
    public void TapOnEmptyCellReadsOnAndDragMovesItem()
    {
        GameRun.Launch();
        GameRun.Do("wait 1", "press COMsgbox.ConfirmMsgBox 1", "wait 1", "press COPanelList.FromTitleToPlaying_newgame", "wait 5");
        // The first click only brings the sentence to its wait state. The second moves on by one
        // sentence.
        int sentence = GameSlot.currentSentenceId;
        GameRun.Do("click 450 200");
        Assert.Equal(SentenceState.wait, GameSlot.currentSentenceState);
        string screen = GameRun.Do("click 450 200", "wait 0.5");
        Assert.Equal(sentence + 1, GameSlot.currentSentenceId);
        Assert.Equal("是一块红水晶和一把铁剑。", GameSlot.current_mss.sentence);

        GameRun.Do("wait 4", "press COMsgbox.ConfirmMsgBox 1", "wait 2");
        // Drag from cell 2 to the empty cell 6. The screen names cells by row, then column, so
        // item1-2 (the emptied cell 2) disappears and item2-2 shows the sword.
        screen = GameRun.Do("drag 210 570 210 450", "wait 1");
        Assert.Null(At(2));
        Assert.Equal(21, At(6).id);
        Assert.Contains("item2-2/lvStr: 1", screen);
        Assert.DoesNotContain("item1-2/", screen);
    }

    [Fact]
    public void DragHintShowsWhatTheDropWillDo()
    {
        ToFirstMission();
        // Pressed on cell 1 and moved inside it: the first hint names the held item.
        GameRun.Do("down 90 570", "move 90 540");
        Assert.Equal("选择：红水晶", PanelHints[0].text);
        // Over the empty cell 7, the second hint shows a move and the first is hidden.
        GameRun.Do("move 330 450");
        Assert.Equal("移动", PanelHints[1].text);
        Assert.Equal(Vector3.one, PanelHints[1].transform.parent.localScale);
        Assert.Equal(Vector3.zero, PanelHints[0].transform.parent.localScale);
        // the first knot has not opened combining: a drop onto another item is refused
        GameRun.Do("move 210 570");
        Assert.Equal("合成功能尚未开放。", PanelHints[0].text);
        Assert.Equal(Vector3.one, PanelHints[0].transform.parent.localScale);
        GameRun.Do("up");
        Assert.Equal(Vector3.zero, PanelHints[0].transform.parent.localScale);
        // A refused drop leaves the red crystal (id 1) in cell 1.
        Assert.Equal(1, At(1).id);
    }

    [Fact]
    public void ForestCombineFollowsTableWithLevelAndExpAndTapCreatesCrystal()
    {
        ToKnot(1);
        Assert.Equal("1#3#1", Knot);
        // Tapping the empty cell 4 creates a level-1 red crystal; the screen shows the cost as
        // minus the exp needed for level 1.
        string screen = GameRun.Do("click 450 570", "wait 1");
        Assert.Equal(1, At(4).id);
        Assert.Equal(1, At(4).lv);
        Assert.Contains("STB(Clone): -" + MapDataLib.mdItemLib.GetExpNeedByLv(1), screen);

        int bagExp = GameSlot.dataBag.BagExp;
        // The crystal in cell 1 is dropped on the sword in cell 2 and turns it into item 37.
        screen = GameRun.Do("drag 90 570 210 570", "wait 1");
        Assert.Null(At(1));
        Assert.Equal(37, At(2).id);
        // red crystal level 3: (10 / 2 + 25 needed below level 3) / 2 = 15 exp onto the level-1 sword: level 2 with 5, bag +2
        Assert.Equal(2, At(2).lv);
        Assert.Equal(5, At(2).exp);
        Assert.Equal(bagExp + 2, GameSlot.dataBag.BagExp);
        Assert.Contains("等级+1", screen);

        // The item in cell 3 combines with 37 into 41; the bag exp shows out of 20.
        screen = GameRun.Do("drag 330 570 210 570", "wait 1");
        Assert.Null(At(3));
        Assert.Equal(41, At(2).id);
        Assert.Contains("bagExpValue: " + GameSlot.dataBag.BagExp + "/20", screen);
    }

    [Fact]
    public void CaveRefusesLiveItemsNewItemCellsAndForgeAboveTheBagLevel()
    {
        ToKnot(2);
        Assert.Equal("1#4#2", Knot);
        // the worm in cell 8 is alive: it does not move, and the copy tool (cell 4) does not copy it
        string screen = GameRun.Do("drag 450 450 450 330");
        Assert.Equal(164, At(8).id);
        Assert.Null(At(12));
        Assert.Contains("活着的道具不能移动。", screen);
        GameRun.Do("drag 450 570 450 450");
        Assert.Equal(8, At(4).id);
        Assert.Equal(164, At(8).id);

        // a potion the black crystal makes lands in the first free cell (9), which waits a moment for new items
        for (int i = 0; i < 600 && At(9) == null; i++) Scenes.Frames(1);
        Assert.Equal(10, At(9).id);
        // Dropping the sword on cell 9 right after the potion appeared is refused, and both items
        // stay put.
        screen = GameRun.Do("drag 210 570 90 330");
        Assert.Equal(21, At(2).id);
        Assert.Equal(10, At(9).id);
        Assert.Contains("目标格子里刚生成了新道具。", screen);

        // the wind stone came at level 10 = the bag level 1 cap
        GameRun.Do("click 330 570", "wait 0.5");
        // Forging the level-10 wind stone in cell 3 leaves it at level 10.
        screen = GameRun.Do("press COPanelList.Forge");
        Assert.Equal(10, At(3).lv);
        Assert.Contains("背包等级不足。", screen);
    }

    [Fact]
    public void CaveCopyToolAndCombineModesWithTheirDragHints()
    {
        ToKnot(2);
        // the copy tool (cell 4) dropped on the sword (cell 2) becomes a sword
        GameRun.Do("drag 450 570 210 570");
        Assert.Equal(21, At(4).id);
        Assert.Equal(1, At(4).lv);

        // feed first: the red crystal feeds the sword in cell 4, which stays a sword
        GameRun.Do("press COPanelList.SwitchCombineMode 3");
        GameRun.Do("down 90 570", "move 450 570");
        Assert.StartsWith("喂养经验", PanelHints[1].text);
        Assert.Equal(Vector3.zero, PanelHints[0].transform.parent.localScale);
        GameRun.Do("up");
        Assert.Null(At(1));
        Assert.Equal(21, At(4).id);
        Assert.True(At(4).lv > 1);

        // combine first: a new crystal turns the sword in cell 2 into a fire sword
        GameRun.Do("click 90 330", "press COPanelList.SwitchCombineMode 2");
        Assert.Equal(1, At(9).id);
        GameRun.Do("down 90 330", "move 210 570");
        Assert.Equal("合成Lv.1炎之剑", PanelHints[0].text);
        Assert.Equal(Vector3.zero, PanelHints[1].transform.parent.localScale);
        GameRun.Do("up");
        Assert.Null(At(9));
        Assert.Equal(37, At(2).id);

        // mixed: the lower half of the target cell feeds, the upper half combines
        GameRun.Do("click 90 330", "press COPanelList.SwitchCombineMode 1", "drag 90 330 450 530");
        Assert.Equal(21, At(4).id);
        GameRun.Do("click 90 330", "drag 90 330 450 610");
        Assert.Equal(37, At(4).id);
    }

    [Fact]
    public void CaveThrowAsksThenFollowsTheStorysThrowJumps()
    {
        ToKnot(2);
        // dragged above the board, the hint marks the throw zone; the story then refuses the red crystal
        GameRun.Do("down 90 570", "move 90 800");
        CODragHint zones = GameRun.Find<CODragHint>();
        List<GameObject> backs = (List<GameObject>)Scenes.Get(zones, "dragHintBack");
        Assert.Equal(1.5f, backs[3].transform.localScale.x);
        Assert.Equal("丢掉", ((List<Text>)Scenes.Get(zones, "dragHintText"))[3].text);
        GameRun.Do("up");
        string screen = GameRun.Do("wait 1");
        Assert.Contains("确定要丢出红水晶吗？", screen);
        // Confirming the throw moves the story to 1#4#3, but the crystal stays in cell 1.
        GameRun.Do("press COMsgbox.ConfirmMsgBox 1", "wait 1");
        Assert.Equal(1, At(1).id);
        Assert.Equal("1#4#3", Knot);

        // back in the mission, the wind stone is thrown and opens the egg ending
        GameRun.Do("press COPanelList.RushReadStory", "wait 2");
        Assert.Equal("1#4#2", Knot);
        // Dragging the wind stone from cell 3 to y 800 throws it. After confirming, cell 3 is
        // empty and the story jumps to 1#7#1.
        screen = GameRun.Do("drag 330 570 330 800", "wait 1");
        Assert.Contains("确定要丢出风石吗？", screen);
        GameRun.Do("press COMsgbox.ConfirmMsgBox 1", "wait 1");
        Assert.Null(At(3));
        Assert.Equal("1#7#1", Knot);
    }

    [Fact]
    public void CaveIdleProductionFollowsTheItemsAttributes()
    {
        ToKnot(2);
        // The black crystal is in cell 6 and the copy tool in cell 4. Their cooldowns set the
        // waits.
        DataItem black = At(6), copy = At(4);
        Assert.Equal(7, black.id);
        // Half a second past the black crystal's cooldown, its potion (id 10) is in cell 9 at the
        // level given by the first value of its generatePotion attribute.
        string screen = GameRun.Do("wait " + (black.MaxGenerateCD + 0.5f));
        Assert.Equal(10, At(9).id);
        Assert.Equal(black.GetValueByAttribute(AttributeType.generatePotion)[0], At(9).lv);
        Assert.Contains("autoForgeTitle[0]: 自动", screen);
        // This adds only the difference between the two cooldowns. The half second carried over
        // places the check half a second after the copy tool's cooldown, and its potion takes the
        // next free cell, 10.
        GameRun.Do("wait " + (copy.MaxGenerateCD - black.MaxGenerateCD));
        Assert.Equal(10, At(10).id);
    }

    [Fact]
    public void InfoPanelForgeAndDissolveChangeLevelEnergyAndExp()
    {
        ToFirstMission();
        string screen = GameRun.Do("click 210 570", "wait 0.5");
        Assert.Equal(SceneState.playing_infopanel, GameStatus.CurrentSceneState);
        Assert.Contains("itemName: 铁剑", screen);
        Assert.Contains("itemLevel: 等级\\n1", screen);
        Assert.Contains("itemDesc: 普通的铁剑。", screen);
        // The level-1 sword shows 0 of 10 exp.
        Assert.Contains("itemProgressValue: 0/10", screen);

        int effects = Count("itemPanelEffect1(Clone)"), flows = Count("eFlow(Clone)");
        // Five forges take the sword from level 1 (0/10) to level 2 (0/15), use 10 of the 300
        // energy and add 2 bag exp.
        for (int i = 0; i < 5; i++) GameRun.Do("press COPanelList.Forge");
        screen = GameRun.Do("wait 0.5");
        Assert.Equal(2, At(2).lv);
        Assert.Equal(0, At(2).exp);
        Assert.Equal(290, GameSlot.dataBag.BagEnergy);
        Assert.Equal(2, GameSlot.dataBag.BagExp);
        Assert.Contains("bagEnergyValue: 290/300", screen);
        Assert.Contains("itemProgressValue: 0/15", screen);
        Assert.True(Count("itemPanelEffect1(Clone)") > effects);
        // Each forge spawns an energy flow, so at least four new ones are expected.
        Assert.True(Count("eFlow(Clone)") >= flows + 4);

        // One dissolve drops the sword back to level 1 with 6 exp and returns 3 energy.
        screen = GameRun.Do("press COPanelList.Dissolve", "wait 0.5");
        Assert.Equal(1, At(2).lv);
        Assert.Equal(6, At(2).exp);
        Assert.Equal(293, GameSlot.dataBag.BagEnergy);
        Assert.Contains("等级-1", screen);

        // Escape and the close button both return from the info panel to the playing state.
        GameRun.Do("key Escape", "wait 0.5");
        Assert.Equal(SceneState.playing, GameStatus.CurrentSceneState);
        GameRun.Do("click 210 570", "wait 0.5", "press COPanelList.CloseInfoPanel", "wait 0.5");
        Assert.Equal(SceneState.playing, GameStatus.CurrentSceneState);
    }

    [Fact]
    public void ForgeIsRefusedForWantOfEnergy()
    {
        ToFirstMission();
        // to level 10 (270 of the 300 energy), then on to the raised bag level cap
        GameRun.Do("click 210 570", "wait 0.5", "press COPanelList.TryForgeToEnd", "wait 1", "press COPanelList.AddForgeTargetLv 100");
        string screen = GameRun.Do("press COPanelList.TryForgeToEnd");
        Assert.True(GameSlot.dataBag.BagEnergy < 2);
        Assert.True(At(2).lv < GameSlot.TargetForgeLv);
        Assert.Contains("能量不足。", screen);
        // The level and exp are saved so the next check shows that a single Forge after a wait
        // changes nothing.
        int lv = At(2).lv, exp = At(2).exp;
        GameRun.Do("wait 1");
        screen = GameRun.Do("press COPanelList.Forge");
        Assert.Equal(lv, At(2).lv);
        Assert.Equal(exp, At(2).exp);
        Assert.Contains("能量不足。", screen);
    }

    [Fact]
    public void TargetLevelsAreSetByButtonsAndInputsAndReached()
    {
        ToFirstMission();
        // -100 sets the target to its minimum, 1.
        GameRun.Do("click 210 570", "wait 0.5", "press COPanelList.AddForgeTargetLv -100");
        Assert.Equal(1, GameSlot.TargetForgeLv);
        GameRun.Do("type autoForgeTargetLvStr 4", "press COPanelList.TargetLvForgeValueChanged");
        Assert.Equal(4, GameSlot.TargetForgeLv);
        GameRun.Do("press COPanelList.TryForgeToEnd");
        Assert.Equal(4, At(2).lv);

        // The typed 9 becomes 4, the sword's current level, so the dissolve target is held at the
        // item's level.
        GameRun.Do("type autoDissolveTargetLvStr 9", "press COPanelList.TargetLvDissolveValueChanged");
        Assert.Equal(4, GameSlot.targetDissolveLv);
        GameRun.Do("press COPanelList.AddDissolveTargetLv -2");
        Assert.Equal(2, GameSlot.targetDissolveLv);
        GameRun.Do("press COPanelList.TryDissolveToEnd", "wait 0.5");
        Assert.Equal(2, At(2).lv);
    }

    [Fact]
    public void AutoForgeAndDissolveStepOnTheTempo()
    {
        ToFirstMission();
        // The target is reset to 1, then raised to 3.
        GameRun.Do("click 210 570", "wait 0.5", "press COPanelList.AddForgeTargetLv -100", "press COPanelList.AddForgeTargetLv 2");
        GameRun.Do("press COPanelList.OpenPanelAutoForge");
        // Energy used so far. It must still be rising half a second later, so auto forge works
        // step by step rather than all at once.
        int early = 300 - GameSlot.dataBag.BagEnergy;
        GameRun.Do("wait 0.5");
        Assert.True(300 - GameSlot.dataBag.BagEnergy > early);
        GameRun.Do("wait 3");
        // After 3 s the forge has reached level 3. A further second uses no energy, so it has
        // stopped.
        int energy = GameSlot.dataBag.BagEnergy;
        GameRun.Do("wait 1");
        Assert.Equal(3, At(2).lv);
        Assert.Equal(energy, GameSlot.dataBag.BagEnergy);

        // Auto dissolve brings the sword down to level 1 within 2 s and gives energy back.
        GameRun.Do("press COPanelList.AddDissolveTargetLv 1", "press COPanelList.OpenPanelAutoDissolve", "wait 2");
        Assert.Equal(1, At(2).lv);
        Assert.True(GameSlot.dataBag.BagEnergy > energy);
    }

    [Fact]
    public void DissolvingIntoFullEnergyAsksFirst()
    {
        ToKnot(2);
        // In the cave, forging the sword to level 3 moves the story on to knot 1#8#1.
        GameRun.Do("click 210 570", "wait 0.5", "press COPanelList.AddForgeTargetLv -100", "press COPanelList.AddForgeTargetLv 2",
            "press COPanelList.TryForgeToEnd", "wait 5");
        Assert.Equal("1#8#1", Knot);
        GameRun.Do("click 210 570", "wait 0.5", "press COPanelList.AddDissolveTargetLv 1");
        // At full energy, the dissolve asks first and leaves the level alone until confirmed.
        string screen = GameRun.Do("press COPanelList.TryDissolveToEnd", "wait 1");
        Assert.Contains("能量已满。", screen);
        Assert.True(At(2).lv > 1);
        GameRun.Do("press COMsgbox.ConfirmMsgBox 1", "wait 1");
        Assert.Equal(1, At(2).lv);
    }

    [Fact]
    public void CombineTableIsSymmetricAndMapsUpgradedGearToItsBase()
    {
        GameData.Load();
        // The order of the two ids does not matter: 1 with 21 and 21 with 1 both give 37.
        Assert.Equal(37, MapDataLib.mdItemLib.GetNewItemId(1, 21).c);
        Assert.Equal(37, MapDataLib.mdItemLib.GetNewItemId(21, 1).c);
        Assert.Equal(41, MapDataLib.mdItemLib.GetNewItemId(2, 37).c);
        Assert.Equal(CombineHintType.combine, MapDataLib.mdItemLib.GetNewItemId(2, 37).hintType);
        // 17 with 21 has no rule. The result gives back the second id, 21, with hint none.
        CombineRule none = MapDataLib.mdItemLib.GetNewItemId(17, 21);
        Assert.Equal(21, none.c);
        Assert.Equal(CombineHintType.none, none.hintType);
    }

    [Fact]
    public void LevelRulesHoldAtTheirLimits()
    {
        GameData.Load();
        DataBag bag = new DataBag();
        // 1,000,000 exp at bag level 29 takes one level, costing expNeed[28], and the rest stays
        // as exp, so the level stops at 30.
        bag.bagLevel = 29;
        bag.BagExp = 1000000;
        Assert.Equal(30, bag.bagLevel);
        Assert.Equal(1000000 - MapDataLib.mdBag.expNeed[28], bag.BagExp);
        // 100 000 000 progress lies between the sums needed for levels 6323 and 6324
        Assert.True(MapDataLib.mdItemLib.ExpNeedSum(6323) < 100000000 && MapDataLib.mdItemLib.ExpNeedSum(6324) > 100000000);
        // The level for some progress is the first level whose exp sum is greater than that
        // progress.
        Assert.Equal(6324, MapDataLib.mdItemLib.GetLvByProgress(100000000));
    }
}
