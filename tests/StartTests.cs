/*
 * xUnit tests that run the game from launch through GameRun and check both the screen text it
 * returns and the game's static state. GameRun.Launch starts the game and GameRun.Do runs command
 * strings (press, wait, frames, key) in order, each returning the screen as "name: value" lines.
 * State shared across tests, such as the map data path and the quit flag, is put back in a finally
 * block or reset at the test's end.
 */
using UnityEngine;
using Xunit;

/// <summary>From the start program: loading, the title, its menus, settings, sound, boxes, floating texts.</summary>
public class StartTests
{
    /// <summary>
    /// Checks that loading finishes on the title with no data error, and that the parsed numbers
    /// come out right under a comma culture.
    /// </summary>
    [Fact]
    public void LoadingReachesTheTitle()
    {
        // on a system with decimal commas the data and the version keep their dots
        GameRun.WithCommaDecimals(() =>
        {
            string screen = GameRun.Launch();
            // The "\n" after "title" is needed: without it, sub-states such as title_modeList
            // would also match.
            Assert.Contains("state: title\n", screen);
            Assert.Contains("msgBoxSentence: 网络未连接", screen);
            Assert.Equal(0, MapDataLib.errorId);
            Assert.Contains(TapDB.calls, c => c.StartsWith("onStart"));
            // Both values are read from the data, so a culture-dependent parse would give wrong
            // numbers here.
            Assert.Equal(1532, MapDataLib.versionCode);
            Assert.Equal(0.5f, MapDataLib.mdItemLib.item[130].basicPriceCoef);
        });
    }

    [Fact]
    public void BrokenMapDataStopsOnTheLoadingScreen()
    {
        // EditMapData replaces the map data with a truncated document and returns the previous
        // Application.dataPath, which the finally block restores so that later tests load the full
        // data.
        string original = GameRun.EditMapData(map => "<mapdata><systemCoef>0#0</systemCoef>");
        try
        {
            string screen = GameRun.Launch();
            Assert.Contains("state: loadingFailed", screen);
            Assert.Contains("加载失败", screen);
            // Waiting does not leave the failed state or retry the load.
            Assert.Contains("state: loadingFailed", GameRun.Do("wait 2"));
        }
        finally { Application.dataPath = original; }
    }

    [Fact]
    public void TitleAnimatesPlaysItsMusicAndShowsTheDateLimitPanel()
    {
        GameRun.Launch();
        // The title picks its music from these four boxes.
        Assert.Contains(GameSound.nextMusicBoxId, new[] { 1, 2, 14, 31 });
        string screen = GameRun.Do("press COMsgbox.ConfirmMsgBox 1", "wait 3");
        int playing = 0;
        foreach (GameObject g in Engine.SceneObjects())
            if (g.GetComponent<AudioSource>() is AudioSource a && a.isPlaying && a.volume > 0) playing++;
        // Counts sources that are both playing and above zero volume, because a silent playing
        // source would not show that the music is heard.
        Assert.True(playing > 0);

        screen = GameRun.Do("press COTitle.OpenDateLimitDesc", "wait 1");
        Assert.Contains("state: title_date_limit_desc", screen);
        Assert.Contains("限时免费截止：2020/1/1", screen);
        // Closing the panel returns to the plain title, and a second later its text is gone.
        Assert.Contains("state: title\n", GameRun.Do("press COTitle.CloseDateLimitDesc", "wait 1"));
        Assert.DoesNotContain("限时免费截止", GameRun.Do("wait 1"));
    }

    [Fact]
    public void TitleMenusOpenCloseAndRefuseUnopenedFunctions()
    {
        GameRun.Launch();
        GameRun.Do("press COMsgbox.ConfirmMsgBox 1", "wait 1");
        Assert.Contains("state: title_modeList", GameRun.Do("press COPanelList.OpenModeList", "wait 1"));
        string screen = GameRun.Do("press COPanelList.OpenWifiContestMode", "wait 1");
        Assert.Contains("msgBoxSentence: 该功能尚未开放。", screen);
        Assert.Contains("state: title\n", GameRun.Do("press COMsgbox.ConfirmMsgBox 1", "wait 1", "press COPanelList.CloseModeList", "wait 1"));
        Assert.Contains("state: title_other_function", GameRun.Do("press COPanelList.OpenOtherFunctionList", "wait 1"));
        Assert.Contains("state: title\n", GameRun.Do("press COPanelList.CloseOtherFunctionList", "wait 2"));
        Assert.False(Application.isQuitting);
        GameRun.Do("key Escape");
        Assert.True(Application.isQuitting);
        // The quit flag is static, so it is cleared here to keep later tests from seeing it set.
        Application.isQuitting = false;
    }

    [Fact]
    public void SettingsAreSavedAndReadBackAtTheNextStart()
    {
        GameRun.Launch();
        GameRun.Do("press COMsgbox.ConfirmMsgBox 1", "wait 1");
        // The music volume starts at 50, and with these presses it becomes 40; the forge volume
        // goes from 50 to 70, the forge effect turns off, and vibration turns on.
        string screen = GameRun.Do("press SoundManager.VolumeSetPanelOpen", "wait 1", "press SoundManager.AddMusicVolume -10",
            "press SoundManager.AddForgeVolume 20", "press SoundManager.ChangeForgeEffectOn", "press COTitleSetting.ChangeHeroSettingVibration");
        Assert.Contains("state: volume_setting", screen);
        Assert.Contains("volume_set_music_value: 40", screen);
        Assert.Contains("volume_set_forge_value: 70", screen);
        Assert.Contains("state: title\n", GameRun.Do("press SoundManager.VolumeSetPanelClose", "wait 1"));
        // The saved setting string holds the forge volume (70), the music volume (40) and the
        // toggles.
        Assert.Equal("30,3,True,70,40,50,0.025,False", PlayerPrefs.GetString("setting"));

        // Setting the music volume back to 50 before relaunching means that reading 40 afterwards
        // shows the value came from the stored setting. Launch(false) keeps the stored
        // PlayerPrefs.
        GameSound.volume_music = 50;
        GameRun.Launch(false);
        Assert.Equal(40, GameSound.volume_music);
        Assert.True(GameSlot.isVibrationOn);
        Assert.False(GameSlot.isForgeEffectOn);
        GameRun.Do("frames 1");
        // One frame lets the sound manager apply the forge volume: 70 maps to an AudioSource
        // volume of 0.7, checked to 3 digits.
        Assert.Equal(0.7, GameRun.Find<SoundManager>().soundList_forge[0].GetComponent<AudioSource>().volume, 3);
    }

    [Fact]
    public void MessageBoxesCancelOrDispatchTheirOrder()
    {
        GameRun.Launch();
        GameRun.Do("press COMsgbox.ConfirmMsgBox 1", "wait 1");
        GameSlot.storyCompleteState.SetReachValue(1, 2, 1);
        string screen = GameRun.Do("press COPanelList.ClearStoryKnots", "wait 1");
        Assert.Contains("msgBoxSentence: " + SentenceBank.GetStr("isClearStoryKnotsOrNot"), screen);
        // Closing the box cancels, so the reached value set above stays at 1.
        GameRun.Do("press COMsgbox.CloseMsgBox", "wait 1");
        Assert.Equal(1, GameSlot.storyCompleteState.GetReachValue(1, 2));

        // too few coins to raise the hero level cap: the first choice's order opens the panel to earn them
        screen = GameRun.Do("press COPanelList.OpenModeList", "wait 1",
            "press COPanelList.EnterAbyssModeChooseList", "wait 2", "press COAbyss.UpgradeHeroLvMax", "wait 1");
        Assert.Contains("需要10枚硬币才能将等级上限提升到55（持有0枚）", screen);
        Assert.Contains("strChoice[0]: 去获取", screen);
        // Confirming the first choice carries out that choice's order instead of only closing the
        // box.
        Assert.Contains("state: positive_main", GameRun.Do("press COMsgbox.ConfirmMsgBox 1", "wait 2"));
    }

    [Fact]
    public void FloatingTextsAndErrorLinesShow()
    {
        GameRun.Launch();
        // A bullet added straight to the static list shows within two frames and is gone after
        // three seconds.
        SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SuperTextBulletType.rise, "浮字", 32, Color.white, Vector3.zero));
        Assert.Contains("浮字", GameRun.Do("frames 2"));
        Assert.DoesNotContain("浮字", GameRun.Do("wait 3"));

        TextBullet.printErrorInfoBullet("错误行", 80f);
        Assert.Contains("gui: 错误行", GameRun.Do("frames 1"));
        // it moves by its speed, 80 a second, once a frame
        TextBullet line = TextBullet.textBulletList[TextBullet.textBulletList.Count - 1];
        float x = line.position.x;
        GameRun.Do("frames 30");
        // Thirty frames count as one second here, so x drops by 80, checked to one decimal place.
        Assert.Equal(x - 80f, line.position.x, 1);
    }
}
