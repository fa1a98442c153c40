using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The other functions from the start program: positive coins, links, the survey, cheat codes, the polygon hotspot.</summary>
public class OtherTests
{
    /// <summary>Starts with positive coins stored as the game stores them (if given) and closes the title's offline box.</summary>
    static void ToTitle(int coins = -1)
    {
        // DeleteAll runs first so coins, daily records and unlocks from an earlier test don't leak
        // in. With the default -1 the coin key stays absent, while 0 stores an explicit 0.
        PlayerPrefs.DeleteAll();
        if (coins >= 0) PlayerPrefs.SetInt("positive_coin", coins);
        // The prefs written above are meant to be read by this launch.
        GameRun.Launch(false);
        GameRun.Do("press COMsgbox.ConfirmMsgBox 1", "wait 1");
    }

    /// <summary>
    /// Same start as ToTitle, then through the mode list to the abyss hero list, where the
    /// ChooseHero presses act. The coins work as in ToTitle.
    /// </summary>
    static void ToAbyssChoose(int coins = -1)
    {
        ToTitle(coins);
        GameRun.Do("press COPanelList.OpenModeList", "wait 1", "press COPanelList.EnterAbyssModeChooseList", "wait 2");
    }

    /// <summary>Runs the lines and returns what the game printed to the console meanwhile.</summary>
    static string Printed(params string[] lines)
    {
        TextWriter console = Console.Out;
        StringWriter printed = new StringWriter();
        // Only output written while these lines run is captured.
        Console.SetOut(printed);
        try { GameRun.Do(lines); }
        finally { Console.SetOut(console); }
        return printed.ToString();
    }

    [Fact]
    public void DailyRewardIsGivenOnceADayAndKeptInPrefs()
    {
        ToTitle();
        // A fresh start shows 0 coins and the claim button still open.
        string screen = GameRun.Do("press COOtherFunction.OpenDailyCultivate", "wait 1");
        Assert.Contains("state: positive_main", screen);
        Assert.Contains("positiveCoinStr: 0", screen);
        Assert.Contains("positiveBtnStr[1]: 领取奖励", screen);

        // The first press only shows the task message. The 10 coins are paid when it is confirmed.
        Assert.Contains("msgBoxSentence: 完成今日的任务即可领取奖励。", GameRun.Do("press COOtherFunction.OpenDailyUp", "wait 1"));
        screen = GameRun.Do("press COMsgbox.ConfirmMsgBox 1", "wait 1");
        Assert.Equal(10, PlayerPrefs.GetInt("positive_coin"));
        // The record starts with today's StdDay and a '#'.
        Assert.StartsWith(MyMathf.StdDay() + "#", PlayerPrefs.GetString("positive_record_2"));
        Assert.Contains("positiveCoinStr: 10", screen);
        Assert.Contains("positiveBtnStr[1]: 今日已领取", screen);
        // After paying, the recorded coin event carries the new total of 0 + 10.
        Assert.Contains(TapDB.calls, c => c.Contains("positive_coin") && c.Contains("total_positive_coins=10"));

        screen = GameRun.Do("press COOtherFunction.CloseDailyCultivate", "wait 1");
        // The "\n" keeps states such as title_modeList from matching plain title.
        Assert.Contains("state: title\n", screen);
        Assert.DoesNotContain("positiveCoinStr", screen);

        // the next start keeps the balance and still refuses today's second try
        GameRun.Launch(false);
        // A relaunch without clearing prefs reads the balance and today's record back.
        GameRun.Do("press COMsgbox.ConfirmMsgBox 1", "wait 1", "press COOtherFunction.OpenDailyCultivate", "wait 1");
        screen = GameRun.Do("press COOtherFunction.OpenDailyUp", "wait 1");
        // The second press today shows no message box at all.
        Assert.DoesNotContain("msgBoxSentence", screen);
        Assert.Contains("positiveCoinStr: 10", screen);
        Assert.Contains("positiveBtnStr[1]: 今日已领取", screen);
        Assert.Equal(10, PlayerPrefs.GetInt("positive_coin"));
    }

    [Fact]
    public void ForumRewardNeedsAMinuteAwayOnTheLink()
    {
        ToTitle();
        GameRun.Do("press COOtherFunction.OpenDailyCultivate", "wait 1");
        string printed = Printed("press COOtherFunction.OpenDailyForum", "wait 1");
        // The opened link shows up only as an [OpenURL] line on the console.
        Assert.Contains("[OpenURL] https://forum.example/app/topic", printed);
        Assert.Equal(SceneState.positive_forum_pause, GameStatus.CurrentSceneState);

        // the pause's start is kept as a wall-clock second (MyMathf.StdSecond) in pauseStartTime, not in PlayerPrefs;
        // moving it back stands for the time away. Back after 30 s: not yet
        COOtherFunction.pauseStartTime -= 30;
        string screen = GameRun.Do("press COMsgbox.ConfirmMsgBox 1", "wait 1");
        Assert.Contains("state: positive_main", screen);
        // Either 30 or 31, because a second may tick between the subtraction and the screen. The
        // button shows elapsed/60.
        Assert.Matches(@"positiveBtnStr\[3\]: 3[01]/60", screen);
        // Before the minute is up, the button opens the link again instead of paying.
        Assert.Contains("[OpenURL]", Printed("press COOtherFunction.OpenDailyForum", "wait 1"));

        // another 30 s away makes the minute; the next press pays
        COOtherFunction.pauseStartTime -= 30;
        screen = GameRun.Do("press COMsgbox.ConfirmMsgBox 1", "wait 1");
        Assert.Contains("positiveBtnStr[3]: 领取奖励", screen);
        // Once the minute is reached, the press pays and opens no link.
        Assert.DoesNotContain("[OpenURL]", Printed("press COOtherFunction.OpenDailyForum", "wait 1"));
        // A Do with no lines only reads the screen again.
        screen = GameRun.Do();
        // ToTitle gave no coins, so this is 0 + 10.
        Assert.Equal(10, PlayerPrefs.GetInt("positive_coin"));
        Assert.Contains("positiveBtnStr[3]: 今日已领取", screen);
    }

    [Fact]
    public void CoinsRaiseTheHeroLevelCapAndBuyTheCoinHero()
    {
        // 9 coins is under both the cap's 10 and the hero's 50.
        ToAbyssChoose(9);
        // the coin hero (50 coins) with too few: the panel to earn them
        Assert.Contains("state: positive_main", GameRun.Do(GameRun.ChooseHero(11), "wait 1"));
        GameRun.Do("press COOtherFunction.CloseDailyCultivate", "wait 1");
        // No upgrade is bought, so the cap stays at its base of 50.
        Assert.Equal(50, GameSlot.CurrentVersionMaxHeroLv);

        // Set after launch: the purchase box shows the 60, so coins are read when the press
        // happens.
        PlayerPrefs.SetInt("positive_coin", 60);
        string screen = GameRun.Do("press COAbyss.UpgradeHeroLvMax", "wait 1");
        Assert.Contains("花费10枚硬币将等级上限提升到55吗？（持有60枚）", screen);
        GameRun.Do("press COMsgbox.ConfirmMsgBox 1", "wait 1");
        // 60 - 10 = 50.
        Assert.Equal(50, PlayerPrefs.GetInt("positive_coin"));
        Assert.Equal(1, PlayerPrefs.GetInt("abyss_hero_lv_max_upgrade"));
        // One upgrade moves the cap from 50 to 55.
        Assert.Equal(55, GameSlot.CurrentVersionMaxHeroLv);

        // The 50 left is exactly the hero's price.
        GameRun.Do(GameRun.ChooseHero(11), "wait 1");
        Assert.True(PlayerPrefs.HasKey("abyss_hero_unlock_11"));
        Assert.Equal(11, GameSlot.currentChoosedAbyssHeroId);
        // 50 - 50 = 0.
        Assert.Equal(0, PlayerPrefs.GetInt("positive_coin"));
    }

    [Fact]
    public void SecretClubButtonOpensItsLinkAndRemembersTheDay()
    {
        // a level-1 record of stage 50, stored after a first start, shows the club's button in the ranking list's help
        GameRun.Launch();
        // Written between the two launches, so the second launch reads this record at start.
        PlayerPrefs.SetString("AbyssRecordListStr2", "1#1#50#0#600#1532#1532#\"\"|||");
        GameRun.Launch(false);
        GameRun.Do("press COMsgbox.ConfirmMsgBox 1", "wait 1", "press COPanelList.OpenModeList", "wait 1", "press COPanelList.EnterAbyssModeChooseList", "wait 2",
            "press COPanelList.OpenAbyssRankingList", "wait 1", "press COAbyssRankingList.OpenRankingListHelp", "wait 1");
        Assert.Equal(SceneState.abyss_ranking_list_help, GameStatus.CurrentSceneState);
        // Scale one is shown. Elsewhere these tests use scale zero for hidden.
        Assert.Equal(Vector3.one, ((GameObject)Scenes.Get(GameRun.Find<COAbyssRankingList>(), "rankingListHelp_secretBtn")).transform.localScale);
        string printed = Printed("press COAbyssRankingList.JumpToSecreteQQGroup", "wait 1");
        Assert.Contains("[OpenURL] https://chat.example/group/secret", printed);
        // The day the link was opened is stored as the StdDay number.
        Assert.Equal(MyMathf.StdDay(), PlayerPrefs.GetInt("abyss_added_secret_group"));
    }

    [Fact]
    public void SurveyPagesChoicesAndCompletionUnlockItsHero()
    {
        ToAbyssChoose();
        string screen = GameRun.Do(GameRun.ChooseHero(12), "wait 1");
        Assert.Contains("msgBoxSentence: 完成问卷调查即可解锁这个角色。现在开始吗？", screen);
        screen = GameRun.Do("press COMsgbox.ConfirmMsgBox 1", "wait 1");
        Assert.Contains("surveyQuestion: 你的年龄段", screen);
        Assert.Contains("surveyPageId: 1/15", screen);
        Assert.Contains("surveyChoiceStr[3]: 31岁以上", screen);
        // The age question has four choices, indexes 0 to 3.
        Assert.DoesNotContain("surveyChoiceStr[4]", screen);

        // a one-choice question keeps the last choice; the chosen one takes the first colour
        screen = GameRun.Do("press COPanelList.SurveyChoose 1", "press COPanelList.SurveyChoose 2");
        // ResultStr holds one '#'-separated flag per choice, and SurveyChoose counts from 1.
        // Choice 2 sets index 1 and clears the earlier choice 1.
        Assert.Equal("0#1#0#0", MapDataLib.survey.questions[0].ResultStr);
        Text[] choices = (Text[])Scenes.Get(GameRun.Find<COPanelList>(), "surveyChoiceStrText");
        Assert.NotEqual(choices[0].color, choices[1].color);

        screen = GameRun.Do("press COPanelList.SurveyNextPage");
        Assert.Contains("surveyQuestion: 你的职业", screen);
        Assert.Contains("surveyPageId: 2/15", screen);
        Assert.Contains("surveyQuestion: 你的年龄段", GameRun.Do("press COPanelList.SurveyPrePage"));

        // completing is refused until every question is answered
        GameRun.Do("press COPanelList.CompleteSurvey");
        Assert.False(GameSlot.HasCompleteSurvey);
        // SurveyPrePage above left page 1 showing, so this steps to page 2 before the loop answers
        // pages 2 to 15.
        GameRun.Do("press COPanelList.SurveyNextPage");
        for (int page = 2; page <= 15; page++) GameRun.Do("press COPanelList.SurveyChoose 1", "press COPanelList.SurveyNextPage");
        // A next-page press on the last page stays at 15/15.
        Assert.Contains("surveyPageId: 15/15", GameRun.Do());
        screen = GameRun.Do("press COPanelList.CompleteSurvey", "wait 1");
        Assert.Contains("msgBoxSentence: 问卷已提交，角色已解锁。", screen);
        Assert.DoesNotContain("surveyQuestion", screen);
        Assert.True(GameSlot.HasCompleteSurvey);
        Assert.Equal(1, PlayerPrefs.GetInt("HasCompleteSurvey"));
        // Each question's ResultStr is joined with commas, in page order. Page 2 got choice 1, so
        // "1#0#0#0".
        Assert.StartsWith("0#1#0#0,1#0#0#0,", PlayerPrefs.GetString("survey_result"));
        Assert.Contains(TapDB.calls, c => c.Contains("survey_part_6") && c.Contains("expands_for_this_game=剧情扩展;"));

        // Choosing hero 12 again after the survey unlocks it.
        GameRun.Do("press COMsgbox.ConfirmMsgBox 1", "wait 1", GameRun.ChooseHero(12), "wait 1");
        Assert.True(PlayerPrefs.HasKey("abyss_hero_unlock_12"));
        Assert.Equal(12, GameSlot.currentChoosedAbyssHeroId);
    }

    [Fact]
    public void CheatKeysAndCornerClicksDoWhatTheySay()
    {
        ToTitle();
        // F1 in the coin panel gives 30 coins
        GameRun.Do("press COOtherFunction.OpenDailyCultivate", "wait 1", "key F1", "wait 1");
        // ToTitle gave no coins, so this is 0 + 30.
        Assert.Equal(30, PlayerPrefs.GetInt("positive_coin"));
        GameRun.Do("press COOtherFunction.CloseDailyCultivate", "wait 1");

        // right clicks in the corners 1 2 3 4 (top-left, top-right, bottom-left, bottom-right): every knot reached
        string screen = GameRun.Do("click 20 900 1", "click 520 900 1", "click 20 20 1", "click 520 20 1", "wait 1");
        Assert.Contains("msgBoxTitle: 秘籍——记忆解放！", screen);
        // Knot (2, 1) is one sample of the knots now marked reached.
        Assert.Equal(1, GameSlot.storyCompleteState.GetReachValue(2, 1));

        // a middle click clears the digits typed so far: 1 1 (clear) 1 1 is no code 1111
        GameRun.Do("press COMsgbox.ConfirmMsgBox 1", "wait 1", "click 20 900 1", "click 20 900 1", "click 270 480 2",
            "click 20 900 1", "click 20 900 1");
        // The time scale is still 1, so no code fired.
        Assert.Equal(1f, Time.timeScale);
        // Together with the two 1s after the clear, this makes 1111, which sets the time scale to
        // 12.
        GameRun.Do("click 20 900 1", "click 20 900 1");
        Assert.Equal(12f, Time.timeScale);
    }

    [Fact]
    public void ClickInsideThePolygonQueuesItsOrder()
    {
        // a new story up to its first mission, then the info panel of the iron sword (cell 2)
        GameRun.Launch();
        GameRun.Do("wait 1", "press COMsgbox.ConfirmMsgBox 1", "wait 1", "press COPanelList.FromTitleToPlaying_newgame", "wait 5",
            "click 90 200", "wait 1", "click 90 200", "wait 4", "press COMsgbox.ConfirmMsgBox 1", "wait 2", "click 210 570", "wait 0.5");
        Assert.Equal(SceneState.playing_infopanel, GameStatus.CurrentSceneState);
        // the scene's hotspot is the top strip (y 800 to 960) with the order closeInfoPanel
        GameRun.Do("click 270 700", "wait 0.5");
        // y 700 lies below the strip, so the panel stays open.
        Assert.Equal(SceneState.playing_infopanel, GameStatus.CurrentSceneState);
        GameRun.Do("click 270 900", "wait 0.5");
        Assert.Equal(SceneState.playing, GameStatus.CurrentSceneState);
    }
}
