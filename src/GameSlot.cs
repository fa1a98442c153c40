/*
 * Holds the game's whole runtime state as static fields. Around that state it runs story playback
 * sentence by sentence, mission resolution, abyss hero growth and ranking lists, a buy/sell shop,
 * player settings, analytics events, and saving and loading through PlayerPrefs. StartNewSentence
 * is the hub: it loads current_mss from the four story position fields, applies the sentence's
 * item effects, picks the scene state, registers missions and queues follow-up work on
 * systemOrderFunctionList. CheckMissionComplete and CheckSwitchCase resolve missions through
 * StoryJumpTo followed by StartNewSentence. LoadGlobalSlot must run before story counts, hero data
 * or abyssRecordList are read, because it creates the four ranking lists those getters index
 * directly. Abyss results flow through CheckNewRecord into those lists, then into
 * SaveAbyssGlobalData and the upload methods.
 */
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class GameSlot {
	/// <summary>
	/// The sentence now being played. StartNewSentence assigns it, and so do the slot reset paths
	/// in LoadProgressSlotStr. Most getters below dereference it without a null check; only
	/// IsInWeather tests for null.
	/// </summary>
	public static MapStorySentence current_mss;
	/// <summary>
	/// Every mission-resolution path sets this to 4 just before calling StartNewSentence.
	/// StartNewSentence clears it to 0 only after the panel show/hide checks, so
	/// IsCurrentSentenceHidePanel sees 4 only while the first sentence after a mission jump is set
	/// up.
	/// </summary>
	public static int preSentenceType;
	/// <summary>
	/// Plain wrapper over targetForgeLv with no clamping or validation.
	/// </summary>
	public static int TargetForgeLv {
		get {
			return targetForgeLv;
		}
		set {
			targetForgeLv = value;
		}
	}

	/// <summary>
	/// ClickPerSecond reports a flat 1 until shousu_time holds at least this many samples.
	/// </summary>
	public const int ShouSuTimeListMaxCount = 10;
	public const float MaxClickPerSecond = 10f;
	public const int maxSlotPage = 20;
	/// <summary>
	/// AddHistorySentence drops the oldest entry once the list grows past this size.
	/// </summary>
	public const int MaxHistorySentence = 256;
	public const int MaxMissionMS = 99999999;
	/// <summary>
	/// Maps defaultReadSpeed onto the same three bands used by DefaultReadSpeedStr and
	/// SwitchDefaultReadSpeed. About 0 gives 0.5, about 0.025 gives 0.25, about 0.05 gives 0.25,
	/// and anything else gives 0.5. Ranges are used instead of equality because the speed
	/// round-trips through a text setting.
	/// </summary>
	public static float bubbleShiftInTime {
		get {
			if (defaultReadSpeed > -0.01f && defaultReadSpeed < 0.01f) {
				return 0.5f;
			} else if (defaultReadSpeed > 0.015f && defaultReadSpeed < 0.035f) {
				return 0.25f;
			} else if (defaultReadSpeed > 0.04f && defaultReadSpeed < 0.06f) {
				return 0.25f;
			} else {
				return 0.5f;
			}
		}
	}
	/// <summary>
	/// True outside story mode, or on a type-4 sentence that opens crystal creation.
	/// CheckMissionComplete uses it to choose full-speed or 10% countdown while the info panel is
	/// up.
	/// </summary>
	public static bool IsOpenPanelRealTime {
		get {
			return GameStatus.CurrentPlayMode != PlayMode.story || current_mss.sentenceType == 4 && current_mss.IsOpenCreateCrystal;
		}
	}
	public static int MissionListCount {
		get {
			return toShowMissionList.Count;
		}
	}
	/// <summary>
	/// Each overload appends one unit to the queue, so queued functions keep the order in which
	/// they were added.
	/// </summary>
	public static void AddSystemOrderFunction(SystemFunctionType funType1) {
		systemOrderFunctionList.Add(new SystemOrderFunctionUnit(funType1));
	}

	public static void AddSystemOrderFunction(SystemFunctionType funType1, params int[] coef1) {
		systemOrderFunctionList.Add(new SystemOrderFunctionUnit(funType1, coef1));
	}

	public static void AddSystemOrderFunction(SystemFunctionType funType1, List<int> coef1) {
		systemOrderFunctionList.Add(new SystemOrderFunctionUnit(funType1, coef1));
	}
	/// <summary>
	/// Re-wraps an existing unit by passing its funType and coef through the List overload, so a
	/// new unit object is queued.
	/// </summary>
	public static void AddSystemOrderFunction(SystemOrderFunctionUnit fun) {
		AddSystemOrderFunction(fun.funType, fun.coef);
	}

	/// <summary>
	/// Abyss mode never hides the panel. Pending missions, or a sentence reached straight from a
	/// mission jump (preSentenceType 4), also keep it visible. Otherwise the sentence's own
	/// isHideBagPanel flag decides.
	/// </summary>
	public static bool IsCurrentSentenceHidePanel {
		get {
			if (GameStatus.CurrentPlayMode == PlayMode.abyss) {
				return false;
			}
			if (toShowMissionList.Count > 0 || preSentenceType == 4) {
				return false;
			}
			return current_mss.isHideBagPanel;
		}
	}
	/// <summary>
	/// Read rush applies only in story mode, with no pending missions and a sentence that neither
	/// removes nor adds items. Otherwise it returns 0, so item and mission sentences always play at
	/// normal pace.
	/// </summary>
	public static float RealReadRushPower {
		get {
			if (GameStatus.CurrentPlayMode == PlayMode.abyss) {
				return 0f;
			}
			if (MissionListCount == 0 && current_mss.getOutItemIdList.Count == 0 && current_mss.putInItemIdList.Count == 0) {
				return playerReadRushPower;
			}
			return 0f;
		}
	}
	/// <summary>
	/// Picks the localized label for the current speed band; an out-of-band value gets the error
	/// label instead of a multiplier.
	/// </summary>
	public static string DefaultReadSpeedStr {
		get {
			string str1 = "";
			if (defaultReadSpeed > -0.01f && defaultReadSpeed < 0.01f) {
				str1 = SentenceBank.GetStr("speed_multiple_1X", "", "");
			} else if (defaultReadSpeed > 0.015f && defaultReadSpeed < 0.035f) {
				str1 = SentenceBank.GetStr("speed_multiple_2X", "", "");
			} else if (defaultReadSpeed > 0.04f && defaultReadSpeed < 0.06f) {
				str1 = SentenceBank.GetStr("speed_multiple_3X", "", "");
			} else {
				str1 = SentenceBank.GetStr("speed_multiple_error", "", "");
			}
			return str1;
		}
	}

	/// <summary>
	/// Cycles the speed 0 → 0.025 → 0.05 → 0; any value outside the three bands falls back to 0.
	/// For example, 0.025 lies in (0.015, 0.035) and becomes 0.05. The new value is copied into
	/// playerReadRushPower and persisted at once through SaveSetting.
	/// </summary>
	public static void SwitchDefaultReadSpeed() {
		if (defaultReadSpeed > -0.01f && defaultReadSpeed < 0.01f) {
			defaultReadSpeed = 0.025f;
		} else if (defaultReadSpeed > 0.015f && defaultReadSpeed < 0.035f) {
			defaultReadSpeed = 0.05f;
		} else if (defaultReadSpeed > 0.04f && defaultReadSpeed < 0.06f) {
			defaultReadSpeed = 0f;
		} else {
			defaultReadSpeed = 0f;
		}
		playerReadRushPower = defaultReadSpeed;
		SaveSetting();
	}
	/// <summary>
	/// Manual reading takes effect only in story mode, when the player chose it, the sentence moves
	/// no items, its type is 1 or 3, and the story panel is off. StartNewSentence uses this to
	/// credit the skipped wait time to timers.
	/// </summary>
	public static bool IsRealManualRead {
		get {
			if (GameStatus.CurrentPlayMode == PlayMode.abyss) {
				return false;
			}
			if (isManualRead && current_mss.getOutItemIdList.Count == 0 && current_mss.putInItemIdList.Count == 0) {
				if (current_mss.sentenceType == 1 || current_mss.sentenceType == 3) {
					if (!isStoryModePanelOn) {
						return true;
					}
				}
			}
			return false;
		}
	}
	/// <summary>
	/// Reflects the raw isManualRead choice, not the narrower IsRealManualRead condition.
	/// </summary>
	public static string ReadModeStr {
		get {
			if (isManualRead) {
				return SentenceBank.GetStr("manual", "", "");
			} else {
				return SentenceBank.GetStr("auto", "", "");
			}
		}
	}
	/// <summary>
	/// Any time scale above 1.1 counts as speed skipping. StartNewSentence drops the scale back to
	/// 1 when a type-2 or type-4 sentence arrives.
	/// </summary>
	public static bool IsInSpeedSkip {
		get {
			if (Time.timeScale > 1.1f) {
				return true;
			}
			return false;
		}
	}
	/// <summary>
	/// Outside effective manual reading this is always true. Under manual reading it is true only
	/// on a type-4 sentence with waitMissionId 0.
	/// </summary>
	public static bool IsRecoverByReadMode {
		get {
			if (IsRealManualRead) {
				if (current_mss.sentenceType == 4 && current_mss.waitMissionId == 0) {
					return true;
				}
				return false;
			} else {
				return true;
			}
		}
	}
	/// <summary>
	/// Concatenates the stored inputs as decimal text, so inputs [1,2,3,4] give "1234".
	/// </summary>
	private static string CurrentCheatCode {
		get {
			string str1 = "";
			for (int i = 1; i <= cheatCodeList.Count; i++) {
				str1 += cheatCodeList[i - 1];
			}
			return str1;
		}
	}

	/// <summary>
	/// Keeps a sliding window of the last four inputs: each call appends, logs, drops the oldest
	/// once the count passes four, and does nothing more until four are held. For example, inputs
	/// 5,1,2,3,4 leave [1,2,3,4] after the fifth. A code that acts clears the window so it must be
	/// entered again; branches gated on scene state leave the window as it is.
	/// </summary>
	public static void AddCheatCode(int n) {
		cheatCodeList.Add(n);
		Debug.Log("current cheat code = " + CurrentCheatCode);
		if (cheatCodeList.Count > 4) {
			cheatCodeList.RemoveAt(0);
		}
		if (cheatCodeList.Count < 4) {
			return;
		}
		// Marks every story knot through FullStoryKnots, then refreshes the ending views via the
		// flags it sets.
		if (CurrentCheatCode == "1234") {
			FullStoryKnots();
			COMsgbox.newMsgBoxList.Add(new MsgBox("秘籍——记忆解放！", "所有剧情节点被激活了！", SystemFunctionType.none));
			cheatCodeList.Clear();
			return;
		}
		if (CurrentCheatCode == "1122") {
			// maxEnergy is indexed by bagLevel - 1, so bag level 1 reads the first entry.
			dataBag.BagEnergy = MapDataLib.mdBag.maxEnergy[dataBag.bagLevel - 1];
			COMsgbox.newMsgBoxList.Add(new MsgBox("秘籍——大富翁！", "能量回复满了！", SystemFunctionType.none));
			cheatCodeList.Clear();
			return;
		}
		if (CurrentCheatCode == "3311") {
			// The level only rises while below 30; the message is shown either way.
			if (dataBag.bagLevel < 30) {
				dataBag.bagLevel += 1;
			}
			COMsgbox.newMsgBoxList.Add(new MsgBox("秘籍——进化！", "升级了！", SystemFunctionType.none));
			cheatCodeList.Clear();
			return;
		}
		if (CurrentCheatCode == "1413") {
			// Only while an abyss run is paused: adds 9 to currentAbyssStageId and queues
			// abyssNextStage. It sets abyssHasCheat2, which makes CheckNewRecord skip ranking
			// outside the editor.
			if (GameStatus.CurrentPlayMode == PlayMode.abyss && GameStatus.CurrentSceneState == SceneState.playing_pause) {
				dataBag.currentAbyssStageId += 9;
				AddSystemOrderFunction(SystemFunctionType.abyssNextStage);
				abyssHasCheat2 = true;
				COMsgbox.newMsgBoxList.Add(new MsgBox("秘籍——？？！", "深渊下10层！（已作弊，本轮成绩不计入排行榜）", SystemFunctionType.none));
				cheatCodeList.Clear();
			}
			// In the ending list this code only prints UnlockCalcKnotCount as a bullet and keeps
			// the window.
			if (GameStatus.CurrentSceneState == SceneState.endinglist) {
				TextBullet.printErrorInfoBullet("总时间线进度=" + UnlockCalcKnotCount);
				return;
			}
		} else if (CurrentCheatCode == "1414") {
			if (GameStatus.CurrentPlayMode == PlayMode.abyss && GameStatus.CurrentSceneState == SceneState.playing_pause) {
				for (int i = 1; i <= MapDataAbyss.cheatCodeGiveItem.Count; i++) {
					dataBag.AddNewItem(MapDataAbyss.cheatCodeGiveItem[i - 1].x, MapDataAbyss.cheatCodeGiveItem[i - 1].y, 0);
				}
				abyssHasCheat2 = true;
				dataBag.bagLevel = 30;
				COMsgbox.newMsgBoxList.Add(new MsgBox("秘籍——？？！", "深渊获得道具！（已作弊，本轮成绩不计入排行榜）", SystemFunctionType.none));
				cheatCodeList.Clear();
				return;
			}
			if (GameStatus.CurrentSceneState == SceneState.endinglist) {
				OpenKnotBeforeFirstTimeLock();
				COMsgbox.newMsgBoxList.Add(new MsgBox("二分之一剧情！", "激活且仅激活了第一个时间锁前的节点！", SystemFunctionType.none));
				cheatCodeList.Clear();
				return;
			}
		}
		//深渊排行补充
		else if (CurrentCheatCode == "4444") {
			// On ranking panel 1 this adds five normal records at stage 7 with times 140, 150,
			// 160, 170 and 180. On panel 3 it adds five endless records at stages 101 to 501 with
			// times 1010 to 5010. Each call overwrites the current play mode, hero and stage
			// coordinates.
			if (GameStatus.CurrentSceneState == SceneState.abyss_ranking_list) {
				if (COAbyssRankingList.panelId == 1) {
					for (int i = 1; i <= 5; i++) {
						TryAddNewRecordMannually(28, 10, 7, 130 + i * 10);
					}
					COMsgbox.newMsgBoxList.Add(new MsgBox("深渊填补！", "创建了部分深渊记录", SystemFunctionType.none));
				}
				if (COAbyssRankingList.panelId == 3) {
					for (int i = 1; i <= 5; i++) {
						TryAddEndlessRecordManually(6, 99, i * 100 + 1, i * 1000 + 10);
					}
					COMsgbox.newMsgBoxList.Add(new MsgBox("无尽高层测试！", "激活了部分无尽模式记录", SystemFunctionType.none));
					return;
				}
			}
		} else if (CurrentCheatCode == "1111") {
			// Only on the title screen; sets the time scale to 12.
			if (GameStatus.CurrentSceneState == SceneState.title) {
				Time.timeScale = 12f;
			}
		}
	}
	/// <summary>
	/// Rewrites every knot's state. A knot is reached (1) only if its (timeline, knot) pair is in
	/// stageBeforeFirstTimeLockList; all others are set to 0. Completion is cleared for all knots.
	/// Both ending views are then flagged to rebuild.
	/// </summary>
	public static void OpenKnotBeforeFirstTimeLock() {
		for (int i = 1; i <= MapDataLib.storyKnots.knotList.Count; i++) {
			int tlId = MapDataLib.storyKnots.knotList[i - 1].timeLineId;
			int knotId = MapDataLib.storyKnots.knotList[i - 1].knotId;
			if (MapDataLib.mdTestSetting.stageBeforeFirstTimeLockList.Contains(new Vector2Int(tlId, knotId))) {
				storyCompleteState.SetReachValue(tlId, knotId, 1);
			}else {
				storyCompleteState.SetReachValue(tlId, knotId, 0);
			}
			storyCompleteState.SetCompleteValue(tlId, knotId, 0);
		}
		COEndingList.statisticsChanged = true;
		COEndingTree.KnotChanged = true;
	}

	/// <summary>
	/// Timing samples behind ClickPerSecond.
	/// </summary>
	public static List<float> shousu_time = new List<float>();

	/// <summary>
	/// Returns the reciprocal of MyMathf.AverageDelta over the samples. For example, an average of
	/// 0.25 gives 4.
	/// </summary>
	public static float ClickPerSecond {
		get {
			if (shousu_time.Count < ShouSuTimeListMaxCount) {
				return 1f;
			}
			return 1f / MyMathf.AverageDelta(shousu_time);
		}
	}

	/// <summary>
	/// Percentage threshold stored as field 0 of SettingStr; values at or below 0 read as "never".
	/// </summary>
	public static int abyss_hero_eat_alert = 30;

	/// <summary>
	/// Level threshold stored as field 1 of SettingStr; -1 or less reads as "never" and 0 uses the
	/// broken label.
	/// </summary>
	public static int abyss_hero_equip_alert = 3;


	/// <summary>
	/// For 100 or more it shows "&lt;100%"; for 0 or less the localized "never"; otherwise
	/// "&lt;=N%", so 30 gives "&lt;=30%".
	/// </summary>
	public static string Abyss_hero_eat_alert_str {
		get {
			if (abyss_hero_eat_alert >= 100) {
				return "<100%";
			}
			if (abyss_hero_eat_alert <= 0) {
				return SentenceBank.GetStr("never", "", "");
			}
			return "<=" + abyss_hero_eat_alert + "%";
		}
	}
	/// <summary>
	/// Builds "&lt;=" plus the localized level text with $n replaced by the threshold, for
	/// thresholds of 1 and up.
	/// </summary>
	public static string Abyss_hero_equip_alert_str {
		get {
			if (abyss_hero_equip_alert <= -1) {
				return SentenceBank.GetStr("abyss_equip_alert_never", "", "");
			}
			if (abyss_hero_equip_alert == 0) {
				return SentenceBank.GetStr("abyss_equip_alert_broken", "", "");
			}
			return "<=" + SentenceBank.GetStr("lv_n", "$n", abyss_hero_equip_alert);
		}
	}
	public static bool isVibrationOn = false;

	public static bool isEquipBriefInfoWindowOn = true;

	public static bool isForgeEffectOn = true;

	public static string IsVibrationOn_str {
		get {
			if (isVibrationOn) {
				return SentenceBank.GetStr("on", "", "");
			}
			return SentenceBank.GetStr("off", "", "");
		}
	}

	public static string IsEquipBriefInfoWindowOn_str {
		get {
			return SentenceBank.GetStr(isEquipBriefInfoWindowOn ? "on" : "off", "", "");
		}
	}
	public static string IsForgeEffectOn_str {
		get {
			return SentenceBank.GetStr(isForgeEffectOn ? "on" : "off", "", "");
		}
	}
	/// <summary>
	/// Fields are comma-separated in a fixed order: eat alert, equip alert, vibration, forge
	/// volume, music volume, other volume, read speed, forge effect. LoadSetting reads by position,
	/// so new fields must go at the end. The read speed uses the invariant culture so a locale
	/// decimal comma cannot add a field. Bools print as "True" or "False", which bool.Parse
	/// accepts.
	/// </summary>
	public static string SettingStr {
		get {
			string dataStr="";
			dataStr += abyss_hero_eat_alert + "," + abyss_hero_equip_alert + "," + isVibrationOn.ToString() + ',';
			dataStr += GameSound.volume_forge + "," + GameSound.volume_music + "," + GameSound.volume_other;
			dataStr += "," + defaultReadSpeed.ToString(CultureInfo.InvariantCulture);
			dataStr += "," + isForgeEffectOn;
			return dataStr;
		}
	}
	/// <summary>
	/// Persists the whole setting string under one key; LoadGlobalSlot reads it back through
	/// LoadSetting.
	/// </summary>
	public static void SaveSetting() {
		PlayerPrefs.SetString("setting", SettingStr);
	}

	/// <summary>
	/// Fields 0 to 5 must exist. Field 6 is optional for shorter, older strings; when it is absent
	/// the read speed resets to 0.025, and field 7 is optional too. A parse failure jumps to the
	/// empty catch, leaving fields read so far applied and later ones unchanged. soundChanged is
	/// raised in every case.
	/// </summary>
	public static void LoadSetting(string dataStr) {
		string[] settingArray = dataStr.Split(',');
		try {
			abyss_hero_eat_alert = int.Parse(settingArray[0]);
			abyss_hero_equip_alert = int.Parse(settingArray[1]);
			isVibrationOn = bool.Parse(settingArray[2]);
			GameSound.volume_forge = int.Parse(settingArray[3]);
			GameSound.volume_music = int.Parse(settingArray[4]);
			GameSound.volume_other = int.Parse(settingArray[5]);
			if (settingArray.Length > 6) {
				defaultReadSpeed = float.Parse(settingArray[6], CultureInfo.InvariantCulture);
			} else {
				defaultReadSpeed = 0.025f;
			}
			if (settingArray.Length > 7) {
				isForgeEffectOn = bool.Parse(settingArray[7]);
			}
		} catch {
			//loadSetting error
		}
		GameSound.soundChanged = true;
	}
	/// <summary>
	/// The division is integer division done before RoundToInt, so the fraction is already
	/// truncated. For example, 37 reached knots gives 36 * 10000 / 359 = 1002, which CompletePctStr
	/// shows as "10.02%". With zero knots reached the result is -27.
	/// </summary>
	public static int CompletePctInt10000 {
		get {
			return Mathf.RoundToInt((KnotReachCount - 1) * 10000 / 359);
		}
	}
	/// <summary>
	/// Divides the ten-thousandths value by ten and rounds, so 1002 becomes 100.
	/// </summary>
	public static int CompletePctInt1000 {
		get {
			return Mathf.RoundToInt(CompletePctInt10000 * 0.1f);
		}
	}
	public static string StoryLineProgressStr {
		get {
			return "";
		}
	}
	/// <summary>
	/// Sets the analytics level to CompletePctInt10000. It sends a story_complete event with play
	/// hours rounded, knot and ending counts and the raw story state string. It then refreshes the
	/// user properties.
	/// </summary>
	public static void UploadLevelToTapDB() {
		TapDB.setLevel(CompletePctInt10000);
		Dictionary<string, object> properties = new Dictionary<string, object> {
			{
				"total_playing_time",
				Mathf.RoundToInt(totalPlayingTime / 3600f)
			},
			{
				"normal_knot_count_type",
				KnotReachCount
			},
			{
				"normal_ending_count_type",
				NormalEndingGotCount
			},
			{
				"egg_ending_count_type",
				EggEndingGotCount
			},
			{
				"big_ending_count_type",
				BigEndingGotCount
			},
			{
				"story_tree_state",
				storyCompleteState.DataStr
			}
		};
		TapDB.onEvent("story_complete", properties);
		UploadAllPropertiesToTAPDB();
	}
	/// <summary>
	/// The best 1-to-50 time is included only when positive; AbyssBest1_50_seconds returns 0 when
	/// no qualifying record exists.
	/// </summary>
	public static void UploadAbyssCompleteToTapDB() {
		Dictionary<string, object> properties = new Dictionary<string, object> {
			{
				"total_abyss_playing_hours",
				Mathf.RoundToInt(totalAbyssPlayingTime / 3600f)
			},
			{
				"best_stage_type",
				AbyssBestStageNormalStr
			},
			{
				"hero_unlock_count_type",
				AbyssHeroUnlockCount
			},
			{
				"hero_max_lv_type",
				AbyssHeroMaxLv
			}
		};
		if (AbyssBest1_50_seconds > 0f) {
			properties.Add(
				"best1_50_seconds",
				AbyssBest1_50_seconds
				);
		}
		TapDB.onEvent("abyss_complete", properties);
		UploadAllPropertiesToTAPDB();
	}
	/// <summary>
	/// Sends the stored positive_coin total together with today's count from COOtherFunction.
	/// </summary>
	public static void UploadPositiveCoin() {
		Dictionary<string, object> properties = new Dictionary<string, object> {
			{
				"total_positive_coins",
				PlayerPrefs.GetInt("positive_coin")
			},
			{
				"today_times",
				COOtherFunction.TodayGotCoinTimes()
			}
		};
		TapDB.onEvent("positive_coin", properties);
	}
	/// <summary>
	/// One dictionary reused across all six survey events; UploadSurvey clears it first and swaps
	/// one key between sends.
	/// </summary>
	static Dictionary<string, object> BasicSurveyPropeties = new Dictionary<string, object>();

	/// <summary>
	/// Logs every key;value pair run together with no separator between pairs.
	/// </summary>
	static void OutputBasicSurveyPropeties() {
		string debugInfo = "";
		foreach (KeyValuePair<string, object> item in BasicSurveyPropeties) {
			debugInfo += item.Key + ";" + item.Value;
		}
		Debug.Log(debugInfo);
	}


	/// <summary>
	/// Sends six events. The first carries answers 0 to 9. Each later event removes the previous
	/// extra key and adds the next answer, so events 2 to 6 carry answers 0 to 8 plus one of 10 to
	/// 14. Questions 0, 1, 2, 9, 11 and 12 send only their first choice; the rest send the joined
	/// choice string. A failed send sets err but the rest still go out. The survey is marked done
	/// and persisted only when all six succeed.
	/// </summary>
	public static void UploadSurvey() {
		bool err=false;
		BasicSurveyPropeties.Clear();
		BasicSurveyPropeties.Add("player_age", MapDataLib.survey.questions[0].ChooseUploadList[0]);
		BasicSurveyPropeties.Add("player_job", MapDataLib.survey.questions[1].ChooseUploadList[0]);
		BasicSurveyPropeties.Add("player_cost_per_month", MapDataLib.survey.questions[2].ChooseUploadList[0]);
		BasicSurveyPropeties.Add("favorite_game_platform", MapDataLib.survey.questions[3].ChooseUploadListStr);
		BasicSurveyPropeties.Add("favorite_game_type", MapDataLib.survey.questions[4].ChooseUploadListStr);
		BasicSurveyPropeties.Add("favorite_story_type", MapDataLib.survey.questions[5].ChooseUploadListStr);
		BasicSurveyPropeties.Add("favorite_art_part", MapDataLib.survey.questions[6].ChooseUploadListStr);
		BasicSurveyPropeties.Add("art_purpose", MapDataLib.survey.questions[7].ChooseUploadListStr);
		BasicSurveyPropeties.Add("favorite_pay_type", MapDataLib.survey.questions[8].ChooseUploadListStr);
		BasicSurveyPropeties.Add("where_know_this_game", MapDataLib.survey.questions[9].ChooseUploadList[0]);
		OutputBasicSurveyPropeties();
		try {
			TapDB.onEvent("survey_part_1", BasicSurveyPropeties);
		} catch {
			err = true;
		}
		BasicSurveyPropeties.Remove("where_know_this_game");
		BasicSurveyPropeties.Add("love_which_part_this_game", MapDataLib.survey.questions[10].ChooseUploadListStr);
		OutputBasicSurveyPropeties();
		try {
			TapDB.onEvent("survey_part_2", BasicSurveyPropeties);
		} catch {
			err = true;
		}
		BasicSurveyPropeties.Remove("love_which_part_this_game");
		BasicSurveyPropeties.Add("how_hard_story_this_game", MapDataLib.survey.questions[11].ChooseUploadList[0]);
		OutputBasicSurveyPropeties();
		try {
			TapDB.onEvent("survey_part_3", BasicSurveyPropeties);
		} catch {
			err = true;
		}
		BasicSurveyPropeties.Remove("how_hard_story_this_game");
		BasicSurveyPropeties.Add("want_to_pay_for_this_game", MapDataLib.survey.questions[12].ChooseUploadList[0]);
		OutputBasicSurveyPropeties();
		try {
			TapDB.onEvent("survey_part_4", BasicSurveyPropeties);
		} catch {
			err = true;
		}
		BasicSurveyPropeties.Remove("want_to_pay_for_this_game");
		BasicSurveyPropeties.Add("most_want_in_this_game", MapDataLib.survey.questions[13].ChooseUploadListStr);
		OutputBasicSurveyPropeties();
		try {
			TapDB.onEvent("survey_part_5", BasicSurveyPropeties);
		} catch {
			err = true;
		}
		BasicSurveyPropeties.Remove("most_want_in_this_game");
		BasicSurveyPropeties.Add("expands_for_this_game", MapDataLib.survey.questions[14].ChooseUploadListStr);
		OutputBasicSurveyPropeties();
		try {
			TapDB.onEvent("survey_part_6", BasicSurveyPropeties);
		} catch {
			err = true;
		}

		if (err) {
			COMsgbox.newMsgBoxList.Add(new MsgBox(
				SentenceBank.GetStr("error", "", ""),
				SentenceBank.GetStr("abyss_survey_upload_wrong", "", ""),
				SystemFunctionType.none
				));
		} else {
			HasCompleteSurvey = true;
			PlayerPrefs.SetInt("HasCompleteSurvey", 1);
			COMsgbox.newMsgBoxList.Add(new MsgBox(
				SentenceBank.GetStr("abyss_survey_upload_complete_title", "", ""),
				SentenceBank.GetStr("abyss_survey_upload_complete_desc", "", ""),
				SystemFunctionType.none
				));
		}
	}
	/// <summary>
	/// Writes user-level properties, with hours rounded from seconds.
	/// </summary>
	public static void UploadAllPropertiesToTAPDB() {
		Dictionary<string, object> properties = new Dictionary<string, object> {
			{
				"#game_total_time",
				Mathf.RoundToInt(totalPlayingTime / 3600f)
			},
			{
				"#story_reach_state",
				storyCompleteState.TimeLineReachProgressStr
			},
			{
				"#story_complete_state",
				storyCompleteState.TimeLineCompleteProgressStr
			},
			{
				"#abyss_total_time",
				Mathf.RoundToInt(totalAbyssPlayingTime / 3600f)
			},
			{
				"#abyss_best_lv1_50_seconds",
				AbyssBest1_50_seconds
			}
		};

		// The endless best stage goes under a separate key when LoadManager.isInnerVersion is set.
		if (LoadManager.isInnerVersion) {
			properties.Add(
				"#abyss_endless_best_stage_test",
				AbyssEndlessBestStage
				);
		} else {
			properties.Add(
				"#abyss_endless_best_stage",
				AbyssEndlessBestStage
				);
		}

		TapDB.userUpdate(properties);
	}

	static void CheckForNewKnotLockStatus() {

	}
	/// <summary>
	/// Counts knots whose reach value is positive, whether or not they are complete.
	/// </summary>
	public static int KnotReachCount {
		get {
			int count = 0;
			for (int i = 1; i <= MapDataLib.storyKnots.knotList.Count; i++) {
				int tlId = MapDataLib.storyKnots.knotList[i - 1].timeLineId;
				int knotId = MapDataLib.storyKnots.knotList[i - 1].knotId;
				if (storyCompleteState.GetReachValue(tlId, knotId) > 0) {
					count++;
				}
			}
			return count;
		}
	}

	/// <summary>
	/// Formats the ten-thousandths value as a percentage with two decimals: 1002 becomes "10.02%".
	/// </summary>
	public static string CompletePctStr {
		get {
			float pct = CompletePctInt10000 * 0.01f;
			return string.Format("{0:f2}", pct) + "%";
		}
	}
	/// <summary>
	/// The four counters below share one pattern. Each counts reached knots whose catalog
	/// endingType is 1, 2, 3 or 4 in turn.
	/// </summary>
	public static int NormalEndingGotCount {
		get {
			int count = 0;
			for (int i = 1; i <= MapDataLib.storyKnots.knotList.Count; i++) {
				int tlId = MapDataLib.storyKnots.knotList[i - 1].timeLineId;
				int knotId = MapDataLib.storyKnots.knotList[i - 1].knotId;
				if (storyCompleteState.GetReachValue(tlId, knotId) > 0 && MapDataLib.storyKnots.knotList[i - 1].endingType == 1) {
					count++;
				}
			}
			return count;
		}
	}
	public static int EggEndingGotCount {
		get {
			int count = 0;
			for (int i = 1; i <= MapDataLib.storyKnots.knotList.Count; i++) {
				int tlId = MapDataLib.storyKnots.knotList[i - 1].timeLineId;
				int knotId = MapDataLib.storyKnots.knotList[i - 1].knotId;
				if (storyCompleteState.GetReachValue(tlId, knotId) > 0 && MapDataLib.storyKnots.knotList[i - 1].endingType == 2) {
					count++;
				}
			}
			return count;
		}
	}
	public static int BigEndingGotCount {
		get {
			int count = 0;
			for (int i = 1; i <= MapDataLib.storyKnots.knotList.Count; i++) {
				int tlId = MapDataLib.storyKnots.knotList[i - 1].timeLineId;
				int knotId = MapDataLib.storyKnots.knotList[i - 1].knotId;
				if (storyCompleteState.GetReachValue(tlId, knotId) > 0 && MapDataLib.storyKnots.knotList[i - 1].endingType == 3) {
					count++;
				}
			}
			return count;
		}
	}
	public static int ToBeContinueGotCount {
		get {
			int count = 0;
			for (int i = 1; i <= MapDataLib.storyKnots.knotList.Count; i++) {
				int tlId = MapDataLib.storyKnots.knotList[i - 1].timeLineId;
				int knotId = MapDataLib.storyKnots.knotList[i - 1].knotId;
				if (storyCompleteState.GetReachValue(tlId, knotId) > 0 && MapDataLib.storyKnots.knotList[i - 1].endingType == 4) {
					count++;
				}
			}
			return count;
		}
	}
	/// <summary>
	/// Unlike the reach-based counters, this counts completed knots (complete value above 0) whose
	/// endingType is 3 or 4.
	/// </summary>
	public static int UnlockCalcKnotCount {
		get {
			int count = 0;
			for (int i = 1; i <= MapDataLib.storyKnots.knotList.Count; i++) {
				int tlId = MapDataLib.storyKnots.knotList[i - 1].timeLineId;
				int knotId = MapDataLib.storyKnots.knotList[i - 1].knotId;
				if (storyCompleteState.GetCompleteValue(tlId, knotId) > 0) {
					if (MapDataLib.storyKnots.knotList[i - 1].endingType == 3 || MapDataLib.storyKnots.knotList[i - 1].endingType == 4) {
						count++;
					}
				}
			}
			return count;
		}
	}
	/// <summary>
	/// Sums ending types 1 to 3 only; type 4 is not included.
	/// </summary>
	public static int EndingGotCount {
		get {
			return NormalEndingGotCount + EggEndingGotCount + BigEndingGotCount;
		}
	}
	/// <summary>
	/// Appends the egg and big counts only when nonzero. For example, 5 normal, 0 egg and 2 big
	/// gives "5+2", so the string alone cannot tell which kind the second number is.
	/// </summary>
	public static string EndingGotCountStr {
		get {
			string str1 = "" + NormalEndingGotCount;
			if (EggEndingGotCount > 0) {
				str1 += "+" + EggEndingGotCount;
			}
			if (BigEndingGotCount > 0) {
				str1 += "+" + BigEndingGotCount;
			}
			return str1;
		}
	}
	/// <summary>
	/// These three count catalog knots of ending type 1, 2 or 3, regardless of player progress.
	/// </summary>
	public static int TotalNormalEnding {
		get {
			int count = 0;
			for (int i = 1; i <= MapDataLib.storyKnots.knotList.Count; i++) {
				if (MapDataLib.storyKnots.knotList[i - 1].endingType == 1) {
					count++;
				}
			}
			return count;
		}
	}
	public static int TotalEggEnding {
		get {
			int count = 0;
			for (int i = 1; i <= MapDataLib.storyKnots.knotList.Count; i++) {
				if (MapDataLib.storyKnots.knotList[i - 1].endingType == 2) {
					count++;
				}
			}
			return count;
		}
	}
	public static int TotalBigEnding {
		get {
			int count = 0;
			for (int i = 1; i <= MapDataLib.storyKnots.knotList.Count; i++) {
				if (MapDataLib.storyKnots.knotList[i - 1].endingType == 3) {
					count++;
				}
			}
			return count;
		}
	}
	/// <summary>
	/// The cap is 50 plus 5 per stored upgrade, limited to 300. For example, 10 upgrades give 100,
	/// and 50 or more upgrades reach 300. When the key is missing it is created with 0 and 50 is
	/// returned. A read exception also resets the key to 0.
	/// </summary>
	public static int CurrentVersionMaxHeroLv {
		get {
			if (PlayerPrefs.HasKey("abyss_hero_lv_max_upgrade")) {
				int currentHeroLvCap=0;
				try {
					currentHeroLvCap = PlayerPrefs.GetInt("abyss_hero_lv_max_upgrade");
				} catch {
					currentHeroLvCap = 0;
					PlayerPrefs.SetInt("abyss_hero_lv_max_upgrade", 0);
				}
				return Mathf.Min(300, 50 + currentHeroLvCap * 5);
			} else {
				PlayerPrefs.SetInt("abyss_hero_lv_max_upgrade", 0);
				return 50;
			}
		}
	}
	/// <summary>
	/// Hero ids are 1-based; 0 means no hero is chosen.
	/// </summary>
	public static int currentChoosedAbyssHeroId = 0;
	/// <summary>
	/// Returns the higher of the catalog start level and the saved level, so a hero never reports
	/// below its start level.
	/// </summary>
	public static int CurrentChoosedAbyssHeroLv {
		get {
			if (currentChoosedAbyssHeroId == 0) {
				return 0;
			}
			return Mathf.Max(MapDataLib.abyss.abyssHeroList[currentChoosedAbyssHeroId - 1].startLv, abyssHeroLvList[currentChoosedAbyssHeroId - 1]);
		}
	}
	public static string CurrentChoosedAbyssHeroName {
		get {
			if (currentChoosedAbyssHeroId == 0) {
				return "";
			}
			return MapDataLib.abyss.abyssHeroList[currentChoosedAbyssHeroId - 1].name;
		}
	}
	/// <summary>
	/// A hero counts as unlocked when its saved level is above 0.
	/// </summary>
	private static int AbyssHeroUnlockCount {
		get {
			int count = 0;
			for (int i = 1; i <= abyssHeroLvList.Count; i++) {
				if (abyssHeroLvList[i - 1] > 0) {
					count++;
				}
			}
			return count;
		}
	}
	/// <summary>
	/// Highest saved level across all heroes; 0 when the list is empty.
	/// </summary>
	private static int AbyssHeroMaxLv {
		get {
			int maxLv = 0;
			for (int i = 1; i <= abyssHeroLvList.Count; i++) {
				if (abyssHeroLvList[i - 1] > maxLv) {
					maxLv = abyssHeroLvList[i - 1];
				}
			}
			return maxLv;
		}
	}
	/// <summary>
	/// Number of hero slots. FixAbyssHeroData pads the lists to this length and InitAbyssHeroData
	/// builds them at this length.
	/// </summary>
	public static int AbyssHeroCount = 1;
	/// <summary>
	/// Counts abyss_hero_unlock_1 to _N keys in PlayerPrefs, which is separate from the level-based
	/// unlock count.
	/// </summary>
	public static int HeroCollectCount {
		get {
			int unlockCount = 0;
			for (int i = 1; i <= AbyssHeroCount; i++) {
				if (PlayerPrefs.HasKey("abyss_hero_unlock_" + i)) {
					unlockCount++;
				}
			}
			return unlockCount;
		}
	}

	/// <summary>
	/// Level, exp and beat-count lists run in parallel, each indexed by hero id minus 1.
	/// </summary>
	public static List<int> abyssHeroLvList = new List<int>();

	public static List<int> abyssHeroExpList = new List<int>();

	public static List<int> abyssHeroBeatCountList = new List<int>();

	/// <summary>
	/// Joins each list with '#' and separates the three lists with ','. For example, levels [50,0],
	/// exp [10,0] and beats [3,0] give "50#0,10#0,3#0". Every list must hold at least one entry
	/// because its last element is read directly.
	/// </summary>
	public static string AbyssSlotDataStr {
		get {
			string dataStr = "";
			for (int i = 1; i <= abyssHeroLvList.Count - 1; i++) {
				dataStr += abyssHeroLvList[i - 1] + "#";
			}
			dataStr += abyssHeroLvList[abyssHeroLvList.Count - 1] + ",";
			for (int i = 1; i <= abyssHeroExpList.Count - 1; i++) {
				dataStr += abyssHeroExpList[i - 1] + "#";
			}
			dataStr += abyssHeroExpList[abyssHeroExpList.Count - 1] + ",";
			for (int i = 1; i <= abyssHeroBeatCountList.Count - 1; i++) {
				dataStr += abyssHeroBeatCountList[i - 1] + "#";
			}
			dataStr += abyssHeroBeatCountList[abyssHeroBeatCountList.Count - 1];
			return dataStr;
		}
	}

	/// <summary>
	/// Parses the three-part string written by AbyssSlotDataStr. A two-part string, without beat
	/// counts, gets AbyssHeroCount zeros appended to the beat list and an error bullet is shown.
	/// </summary>
	public static void LoadAbyssHeroData(string dataStr) {
		List<string> abyssHeroSlotStr = MyStrFunc.GetSplitStrByCSVFormat(dataStr, ',');
		abyssHeroLvList.Clear();
		abyssHeroExpList.Clear();
		abyssHeroLvList = MyStrFunc.GetSplitIntByChar(abyssHeroSlotStr[0], '#');
		abyssHeroExpList = MyStrFunc.GetSplitIntByChar(abyssHeroSlotStr[1], '#');

		if (abyssHeroSlotStr.Count <= 2) {
			for (int i = 1; i <= AbyssHeroCount; i++) {
				abyssHeroBeatCountList.Add(0);
			}
			TextBullet.printErrorInfoBullet("检测到旧版深渊存档，已补充新版统计数据结构");
		} else {
			abyssHeroBeatCountList = MyStrFunc.GetSplitIntByChar(abyssHeroSlotStr[2], '#');
		}

		// Raises any saved level below the catalog start level up to that level. This assumes the
		// catalog hero list is at least as long as the loaded level list.
		for (int i = 1; i <= abyssHeroLvList.Count; i++) {
			if (abyssHeroLvList[i - 1] < MapDataLib.abyss.abyssHeroList[i - 1].startLv) {
				abyssHeroLvList[i - 1] = MapDataLib.abyss.abyssHeroList[i - 1].startLv;
			}
		}
	}

	/// <summary>
	/// Writes hero data and ranking records under the keys LoadGlobalSlot reads, then flags the
	/// abyss hero view to refresh.
	/// </summary>
	public static void SaveAbyssGlobalData() {
		PlayerPrefs.SetString("abyssData2", AbyssSlotDataStr);
		PlayerPrefs.SetString("AbyssRecordListStr2", AbyssRecordListStr);
		Debug.Log("AbyssRecordListStr=" + AbyssRecordListStr);
		COAbyss.abyssHeroChanged = true;
	}

	/// <summary>
	/// Pads each list with zeros up to AbyssHeroCount, so heroes added to the catalog get entries.
	/// The bullet inside the first loop prints the count still missing after each addition.
	/// </summary>
	static void FixAbyssHeroData() {
		for (int i = abyssHeroLvList.Count + 1; i <= AbyssHeroCount; i++) {
			abyssHeroLvList.Add(0);
			TextBullet.printErrorInfoBullet("修补了" + (AbyssHeroCount - abyssHeroLvList.Count) + "个深渊角色数据");
		}
		for (int i = abyssHeroExpList.Count + 1; i <= AbyssHeroCount; i++) {
			abyssHeroExpList.Add(0);
		}
		for (int i = abyssHeroBeatCountList.Count + 1; i <= AbyssHeroCount; i++) {
			abyssHeroBeatCountList.Add(0);
		}
	}

	/// <summary>
	/// Rebuilds all three lists with zeros; only hero 1 gets its catalog start level, so it is the
	/// one that can count as unlocked.
	/// </summary>
	static void InitAbyssHeroData() {
		abyssHeroLvList.Clear();
		abyssHeroExpList.Clear();
		abyssHeroBeatCountList.Clear();
		Debug.Log("resetted. AbyssHeroCount = " + AbyssHeroCount);
		for (int i = 1; i <= AbyssHeroCount; i++) {
			abyssHeroLvList.Add(0);
			abyssHeroExpList.Add(0);
			abyssHeroBeatCountList.Add(0);
		}
		abyssHeroLvList[0] = MapDataLib.abyss.abyssHeroList[0].startLv;
	}
	/// <summary>
	/// Order matters: exp is granted only for normal runs, then the endless-mode and grail offers
	/// are checked, and saving comes last so the new exp is persisted.
	/// </summary>
	public static void CheckExpGrailSaveAfterAbyss(int id, int exp) {
		if (GameStatus.CurrentAbyssPlayMode == AbyssPlayMode.normal) {
			AddHeroExpAfterNormalAbyss(id, exp);
		}
		CheckAbyssModeOpen();
		CheckGrailAndSaveAfterAbyss();
	}
	public static void CheckGrailAndSaveAfterAbyss() {
		CheckGrailGroupOpen();
		SaveAbyssGlobalData();
	}
	/// <summary>
	/// Offers the endless mode after any run whose last stage x reached 50, until the
	/// abyss_endless_mode_open key exists; the box carries the function that opens it.
	/// </summary>
	public static void CheckAbyssModeOpen() {
		if (dataBag.preAbyssStageCord.x >= 50 && !PlayerPrefs.HasKey("abyss_endless_mode_open")) {
			COMsgbox.newMsgBoxList.Add(new MsgBox(
				SentenceBank.GetStr("abyss_complete_50_any_title", "", ""),
				SentenceBank.GetStr("abyss_complete_50_any_desc", "", ""),
				SystemFunctionType.abyss_endless_mode_open
				));
		}
	}

	/// <summary>
	/// Ignores out-of-range ids and heroes still at level 0. A hero already at the cap gets only
	/// the max-level message and no exp.
	/// </summary>
	public static void AddHeroExpAfterNormalAbyss(int id, int exp) {
		if (id <= 0 || id > abyssHeroLvList.Count) {
			return;
		}
		int lv = abyssHeroLvList[id - 1];
		if (lv == 0) {
			return;
		}
		string name = MapDataLib.abyss.abyssHeroList[id - 1].name;
		int targetLv = lv;
		if (targetLv >= CurrentVersionMaxHeroLv) {
			COMsgbox.newMsgBoxList.Add(new MsgBox(
				SentenceBank.GetStr("abyss_hero_maxlv_title", "", ""),
				SentenceBank.GetStr("abyss_hero_maxlv_desc", "$h", name),
				SystemFunctionType.none
				));
			return;
		}
		// Exp is added first, then whole levels are consumed from it while it covers the
		// requirement for the current target level. For example, level 10 with 0 exp plus 250,
		// needing 100, 120 and 150 for levels 10, 11 and 12: 250 → 150 at 11 → 30 at 12, stopping
		// because 30 < 150.
		abyssHeroExpList[id - 1] += exp;

		string strTitle = SentenceBank.GetStr("abyss_hero_got_exp", "$h", name);
		string strDesc = SentenceBank.GetStr("exp", "", "") + "+" + exp;
		while (abyssHeroExpList[id - 1] >= MapDataLib.mdItemLib.GetExpNeedByLv(targetLv)) {
			Debug.Log("need exp = " + MapDataLib.mdItemLib.GetExpNeedByLv(targetLv));
			abyssHeroExpList[id - 1] -= MapDataLib.mdItemLib.GetExpNeedByLv(targetLv);
			targetLv += 1;
		}
		// The level is clamped to the cap after the loop, while the leftover exp stays as
		// computed.
		if (targetLv > CurrentVersionMaxHeroLv) {
			targetLv = CurrentVersionMaxHeroLv;
		}
		abyssHeroLvList[id - 1] = targetLv;
		if (targetLv > lv) {
			// The level-up text takes the old level as $n1 and the new level as $n2, after $h is
			// replaced by the hero name.
			strDesc += "," + SentenceBank.GetStr("abyss_hero_lv_up", "$h", name).Replace("$n1", lv.ToString()).Replace("$n2", targetLv.ToString());
		}
		COMsgbox.newMsgBoxList.Add(new MsgBox(
			strTitle,
			strDesc,
			SystemFunctionType.none
			));
		// A second box follows when this gain reached the cap.
		if (abyssHeroLvList[id - 1] >= CurrentVersionMaxHeroLv) {
			COMsgbox.newMsgBoxList.Add(new MsgBox(
				SentenceBank.GetStr("abyss_hero_maxlv_title", "", ""),
				SentenceBank.GetStr("abyss_hero_maxlv_desc", "$h", name), SystemFunctionType.none
				));
		}
	}

	/// <summary>
	/// Endless stage that triggers the grail offer in CheckGrailGroupOpen.
	/// </summary>
	public const int EndlessModeGrailTarget = 75;
	/// <summary>
	/// In endless mode the condition is stage x at or above 75. Otherwise the hero must be level 1
	/// and the run must reach x 50 or any y above 0. The offer repeats until the
	/// abyss_added_secret_group key exists.
	/// </summary>
	public static void CheckGrailGroupOpen() {
		bool cond = false;
		if (GameStatus.CurrentAbyssPlayMode == AbyssPlayMode.endless) {
			if (dataBag.preAbyssStageCord.x >= EndlessModeGrailTarget) {
				cond = true;
			}
		} else {
			if (dataBag.hero.lv == 1) {
				if (dataBag.preAbyssStageCord.x >= 50 || dataBag.preAbyssStageCord.y >= 1) {
					cond = true;
				}
			}
		}
		if (cond && !PlayerPrefs.HasKey("abyss_added_secret_group")) {
			COMsgbox.newMsgBoxList.Add(new MsgBox(
				SentenceBank.GetStr("abyss_secret_offer_title", "", ""),
				SentenceBank.GetStr("abyss_secret_offer_desc", "", ""),
				SystemFunctionType.link_to_abyss_secret_club
				));
		}
	}
	/// <summary>
	/// The count saturates at 32767 rather than growing further.
	/// </summary>
	public static void AddAbyssHeroBeatCount(int id) {
		abyssHeroBeatCountList[id - 1] += 1;
		if (abyssHeroBeatCountList[id - 1] > 32767) {
			abyssHeroBeatCountList[id - 1] = 32767;
		}
	}
	/// <summary>
	/// Sets the current mode, hero, stage and result time globally and leaves them set afterwards.
	/// It then calls CheckNewRecord without saving or uploading and flags the ranking text for
	/// rebuild.
	/// </summary>
	public static void TryAddNewRecordMannually(int heroId, int heroLv, int stage, int time) {
		GameStatus.CurrentAbyssPlayMode = AbyssPlayMode.normal;
		dataBag.hero = new DataAbyssHero(heroId, heroLv, -1);
		dataBag.preAbyssStageCord = new Vector2Int(stage, 0);
		currentAbyssRoundResultTime = time;
		dataBag.startVersion = 1505;
		CheckNewRecord(false);
		COAbyssRankingList.readyToUpdateRankingListStr = true;
	}
	/// <summary>
	/// 1-based rank of the record CheckNewRecord last inserted; 0 when it was not ranked or fell
	/// past the kept count.
	/// </summary>
	public static int currentAbyssRankingId = 0;

	/// <summary>
	/// Same as the normal variant but in endless mode, with a backupStr from GenerateShortCode
	/// using stage + 1.
	/// </summary>
	public static void TryAddEndlessRecordManually(int heroId, int heroLv, int stage, int time) {
		GameStatus.CurrentAbyssPlayMode = AbyssPlayMode.endless;
		dataBag.hero = new DataAbyssHero(heroId, heroLv, -1);
		dataBag.preAbyssStageCord = new Vector2Int(stage, 0);
		currentAbyssRoundResultTime = time;
		dataBag.startVersion = 1530;
		dataBag.backupStr = dataBag.GenerateShortCode(heroId, heroLv, stage + 1, time, 1530, AbyssPlayMode.endless);
		CheckNewRecord(false);
		COAbyssRankingList.readyToUpdateRankingListStr = true;
	}

	/// <summary>
	/// Runs flagged as cheated are dropped, except in the editor. Endless runs flagged
	/// isInRecordSameStage are dropped as well.
	/// </summary>
	public static void CheckNewRecord(bool saveAndUpload = true) {
		currentAbyssRankingId = 0;//0=not new

		if (abyssHasCheat || abyssHasCheat2) {
			if (!LoadManager.isInEditor) {
				currentAbyssRankingId = 0;
				return;
			}
		}

		if (dataBag.isInRecordSameStage && GameStatus.CurrentAbyssPlayMode == AbyssPlayMode.endless) {
			currentAbyssRankingId = 0;//0=not new
			return;
		}
		AbyssResult temp_ar;
		// Only results with a start version of 1519 or above keep their backupStr.
		if (dataBag.startVersion >= 1519) {
			temp_ar = new AbyssResult(dataBag.hero.id, dataBag.hero.lv, dataBag.preAbyssStageCord.x, dataBag.preAbyssStageCord.y, currentAbyssRoundResultTime, dataBag.startVersion, dataBag.EndVersion, dataBag.backupStr);
		} else {
			temp_ar = new AbyssResult(dataBag.hero.id, dataBag.hero.lv, dataBag.preAbyssStageCord.x, dataBag.preAbyssStageCord.y, currentAbyssRoundResultTime, dataBag.startVersion, dataBag.EndVersion, "");
		}
		
		// A run with stage x 0 never ranks, and currentAbyssRankingId stays 0.
		if (dataBag.preAbyssStageCord.x == 0) {
			return;
		}
		// Picks the list by mode: normal runs with y above 0 go to panel 2, other normal runs to
		// panel 1, endless to panel 3, and any other mode to panel 4.
		if (GameStatus.CurrentAbyssPlayMode == AbyssPlayMode.normal) {
			if (dataBag.preAbyssStageCord.y > 0) {
				COAbyssRankingList.panelId = 2;
			} else {
				COAbyssRankingList.panelId = 1;
			}
		} else if (GameStatus.CurrentAbyssPlayMode == AbyssPlayMode.endless) {
			COAbyssRankingList.panelId = 3;
		} else {
			COAbyssRankingList.panelId = 4;
		}
		targetPanelId = COAbyssRankingList.panelId;
		List<AbyssResult> ls1 = abyssRecordList[targetPanelId - 1];
		if (ls1.Count == 0) {
			ls1.Add(temp_ar);
			currentAbyssRankingId = 1;
		} else {
			// The new record goes before the first one it beats: higher Progress, or equal
			// Progress with a lower hero level, or equal level with a shorter time. For example,
			// with progress [30, 20 at level 5], a new record at 20 and level 3 lands at position
			// 2 and gets rank 2.
			bool overWrote = false;
			for (int i = 1; i <= ls1.Count; i++) {
				if (temp_ar.Progress > ls1[i - 1].Progress) {
					ls1.Insert(i - 1, temp_ar);
					overWrote = true;
					currentAbyssRankingId = i;
					break;
				} else if (temp_ar.Progress == ls1[i - 1].Progress) {
					if (temp_ar.heroLv < ls1[i - 1].heroLv) {
						ls1.Insert(i - 1, temp_ar);
						overWrote = true;
						currentAbyssRankingId = i;
						break;
					} else if (temp_ar.heroLv == ls1[i - 1].heroLv && temp_ar.recordTime < ls1[i - 1].recordTime) {
						ls1.Insert(i - 1, temp_ar);
						overWrote = true;
						currentAbyssRankingId = i;
						break;
					}
				}
			}
			// When appended, it is trimmed again if that made 151 entries, so a record landing at
			// 151 is removed and its rank becomes 0.
			if (!overWrote) {
				ls1.Add(temp_ar);
				currentAbyssRankingId = ls1.Count;
				if (ls1.Count > maxAbyssRankingRecordSaveCount) {
					ls1.RemoveAt(maxAbyssRankingRecordSaveCount);
					currentAbyssRankingId = 0;
				}
			} else {
				if (ls1.Count > maxAbyssRankingRecordSaveCount) {
					ls1.RemoveAt(maxAbyssRankingRecordSaveCount);
				}
			}
		}
		// Turns the rank into a 15-per-page index, so rank 16 opens page 2.
		if (currentAbyssRankingId > 0) {
			COAbyssRankingList.pageId = Mathf.CeilToInt(currentAbyssRankingId / (float)maxAbyssRankingRecordShowCount);
		}
		if (saveAndUpload) {
			SaveAbyssGlobalData();
			UploadAbyssCompleteToTapDB();
		}
	}
	/// <summary>
	/// Lists are kept best-first, so entry 0 of the panel-3 list is the best endless result.
	/// </summary>
	public static int AbyssEndlessBestStage {
		get {
			if (abyssRecordList.Count == 0) {
				return 0;
			}
			if (abyssRecordList[2].Count == 0) {
				return 0;
			}
			return abyssRecordList[2][0].reachedStage;
		}
	}
	/// <summary>
	/// Writes eight '#'-separated fields per record, with backupStr wrapped in double quotes.
	/// Records are separated by ',' and panels by '|'. LoadAbyssRecordStr splits at all three
	/// levels with MyStrFunc.GetSplitStrByCSVFormat.
	/// </summary>
	public static string AbyssRecordListStr {
		get {
			string dataStr = "";
			for (int i1 = 1; i1 <= abyssRecordList.Count; i1++) {
				for (int i2 = 1; i2 <= abyssRecordList[i1 - 1].Count; i2++) {
					AbyssResult ar1 = abyssRecordList[i1 - 1][i2 - 1];
					dataStr += ar1.heroId + "#" + ar1.heroLv + "#" + ar1.reachedStage + "#" + ar1.reachedStage_virtual + "#" + ar1.recordTime.ToString(CultureInfo.InvariantCulture) + "#" + ar1.startVersion_x1000 + "#" + ar1.endVersion_x1000 + "#\"" + ar1.backupStr + "\"";
					if (i2 < abyssRecordList[i1 - 1].Count) {
						dataStr += ",";
					}
				}
				if (i1 < abyssRecordList.Count) {
					dataStr += "|";
				}
			}
			return dataStr;
		}
	}

	/// <summary>
	/// Indexed by panel id minus 1; each list is sorted best-first and holds at most
	/// maxAbyssRankingRecordSaveCount entries.
	/// </summary>
	public static List<List<AbyssResult>> abyssRecordList = new List<List<AbyssResult>>();

	public static int targetPanelId = 1;
	/// <summary>
	/// Creates exactly four empty lists, one per ranking panel. Getters here index them directly,
	/// so this must run before any ranking access.
	/// </summary>
	static void InitAbyssRecords() {
		abyssRecordList.Clear();
		for (int i = 1; i <= 4; i++) {
			abyssRecordList.Add(new List<AbyssResult>());
		}
	}
	/// <summary>
	/// Appends into the existing lists, so InitAbyssRecords has to run first, as LoadGlobalSlot
	/// does. The record's field count selects its layout. 4 fields have no virtual stage and use
	/// version 1354. 5 fields take the version from field 4. 6 fields add the virtual stage with
	/// one version. 7 fields add separate start and end versions. Anything longer also carries
	/// backupStr.
	/// </summary>
	static void LoadAbyssRecordStr(string dataStr) {
		List<List<string>> arrayAbyssRecords = new List<List<string>>();
		List<string> abyssRecordslist = MyStrFunc.GetSplitStrByCSVFormat(dataStr, '|');
		int n1 = abyssRecordslist.Count;
		for (int i = 1; i <= n1; i++) {
			arrayAbyssRecords.Add(new List<string>());
			arrayAbyssRecords[i - 1] = MyStrFunc.GetSplitStrByCSVFormat(abyssRecordslist[i - 1], ',');
		}

		for (int i1 = 1; i1 <= arrayAbyssRecords.Count; i1++) {
			for (int i2 = 1; i2 <= arrayAbyssRecords[i1 - 1].Count; i2++) {
				List<string> r = MyStrFunc.GetSplitStrByCSVFormat(arrayAbyssRecords[i1 - 1][i2 - 1], '#');
				if (r.Count == 4) {
					abyssRecordList[i1 - 1].Add(new AbyssResult(int.Parse(r[0]), int.Parse(r[1]), int.Parse(r[2]), 0, float.Parse(r[3], CultureInfo.InvariantCulture), 1354, 1354, ""));
				} else if (r.Count == 5) {
					abyssRecordList[i1 - 1].Add(new AbyssResult(int.Parse(r[0]), int.Parse(r[1]), int.Parse(r[2]), 0, float.Parse(r[3], CultureInfo.InvariantCulture), int.Parse(r[4]), int.Parse(r[4]), ""));
				} else if (r.Count == 6) {
					abyssRecordList[i1 - 1].Add(new AbyssResult(int.Parse(r[0]), int.Parse(r[1]), int.Parse(r[2]), int.Parse(r[3]), float.Parse(r[4], CultureInfo.InvariantCulture), int.Parse(r[5]), int.Parse(r[5]), ""));
				} else if (r.Count == 7) {//不带backupStr
					abyssRecordList[i1 - 1].Add(new AbyssResult(int.Parse(r[0]), int.Parse(r[1]), int.Parse(r[2]), int.Parse(r[3]), float.Parse(r[4], CultureInfo.InvariantCulture), int.Parse(r[5]), int.Parse(r[6]), ""));
				} else {//带backupStr
					abyssRecordList[i1 - 1].Add(new AbyssResult(int.Parse(r[0]), int.Parse(r[1]), int.Parse(r[2]), int.Parse(r[3]), float.Parse(r[4], CultureInfo.InvariantCulture), int.Parse(r[5]), int.Parse(r[6]), r[7]));
				}
			}
		}
		RemoveCheatRecord();
	}
	public const int maxAbyssRankingRecordSaveCount = 150;
	public const int maxAbyssRankingRecordShowCount = 15;
	/// <summary>
	/// Walks panel 1 backwards so removals do not skip entries. It drops records under 180 seconds
	/// whose start version is below 1519.
	/// </summary>
	static void RemoveCheatRecord() {
		for (int i = abyssRecordList[0].Count; i >= 1; i--) {
			if (abyssRecordList[0][i - 1].recordTime < 180f && abyssRecordList[0][i - 1].startVersion_x1000 < 1519) {
				abyssRecordList[0].RemoveAt(i - 1);
			}
		}
	}
	/// <summary>
	/// Higher of the best normal stage (panel 1) and the best endless stage (panel 3); 0 when both
	/// lists are empty.
	/// </summary>
	public static int AbyssBestStageTotal {
		get {
			int normalBestStage=0;
			int endlessBestStage=0;
			if (abyssRecordList[0].Count > 0) {
				normalBestStage = abyssRecordList[0][0].reachedStage;
			}
			if (abyssRecordList[2].Count > 0) {
				endlessBestStage = abyssRecordList[2][0].reachedStage;
			}
			return Mathf.Max(normalBestStage, endlessBestStage);
		}
	}
	/// <summary>
	/// Prefers the top panel-2 record, as (stage, virtual stage), over the top panel-1 record, as
	/// (stage, 0).
	/// </summary>
	public static Vector2Int AbyssBestStageNormal {
		get {
			if (abyssRecordList[1].Count > 0) {
				return new Vector2Int(abyssRecordList[1][0].reachedStage, abyssRecordList[1][0].reachedStage_virtual);
			} else if (abyssRecordList[0].Count > 0) {
				return new Vector2Int(abyssRecordList[0][0].reachedStage, 0);
			}
			return new Vector2Int(0, 0);
		}
	}
	/// <summary>
	/// A y of 0 prints only x; otherwise it prints "(x,y)", for example "(50,3)".
	/// </summary>
	public static string AbyssBestStageNormalStr {
		get {
			if (AbyssBestStageNormal.y == 0) {
				return "" + AbyssBestStageNormal.x;
			} else {
				return "(" + AbyssBestStageNormal.x + "," + AbyssBestStageNormal.y + ")";
			}
		}
	}
	/// <summary>
	/// Once the top panel-1 record reaches stage 50, this stores today's StdDay under the key so
	/// later calls succeed on the first check.
	/// </summary>
	public static bool IsOpenedEndlessMode {
		get {
			if (PlayerPrefs.HasKey("abyss_endless_mode_open")) {
				return true;
			}
			if (abyssRecordList[0].Count > 0) {
				if (abyssRecordList[0][0].reachedStage >= 50) {
					PlayerPrefs.SetInt("abyss_endless_mode_open", MyMathf.StdDay());
					return true;
				}
				return false;
			} else {
				//未玩过
				return false;
			}
		}
	}
	/// <summary>
	/// Only the single best panel-1 record is considered, and only when its hero level is 1 or less
	/// and it reached stage 50; otherwise the result is 0.
	/// </summary>
	public static float AbyssBest1_50_seconds {
		get {
			if (abyssRecordList.Count == 0) {
				return 0f;
			}
			if (abyssRecordList[0].Count == 0) {
				return 0f;
			}
			AbyssResult ar1 = abyssRecordList[0][0];
			if (ar1.heroLv > 1) {
				return 0f;
			}
			if (ar1.reachedStage < 50) {
				return 0f;
			}
			return ar1.recordTime;
		}
	}
	public static int currentSlotPage = 1;
	/// <summary>
	/// Gives the number of 15-record pages, with a minimum of 1; for example, 31 records give 3
	/// pages. Types above 3 always report 1.
	/// </summary>
	public static int MaxAbyssRecordListPage(int type) {
		if (type <= 3) {
			return Mathf.Max(1, Mathf.CeilToInt(abyssRecordList[type - 1].Count / (float)maxAbyssRankingRecordShowCount));
		}
		return 1;
	}
	/// <summary>
	/// Resets bag, shop, the energy and four auto-forge timers, the 16 icon flags, story position
	/// 1/1/1/1, rain levels and the mission list.
	/// </summary>
	public static void InitData() {
		dataBag.Init();
		shop.Init();
		energyRecoverCD = 0f;
		for (int i = 1; i <= 4; i++) {
			autoForgeCD[i - 1] = 0f;
		}
		for (int i = 1; i <= 16; i++) {
			itemIconIsMoving[i - 1] = false;
		}
		currentStoryTimeLine = 1;
		currentStoryKnot = 1;
		currentStoryPartSmall = 1;
		currentSentenceId = 1;
		justEndOfPart = false;
		COWeather.rainPoolLevel = 0f;
		COWeather.rainPoolTargetLevel = 0f;
		ClearSpeakBubbleAndMission();
	}
	//节点解锁进度信息
	public static int[] positiveCoin = new int[16];
	/// <summary>
	/// Reach and complete values per (timeline, knot), persisted as DataStr under
	/// storyCompleteState.
	/// </summary>
	public static StoryCompleteState storyCompleteState;
	/// <summary>
	/// Replaces the knot state with a fresh one, saves it and resets round time. It deletes
	/// progress slots 0 to 120. Only the manual and wrong-data cases show a message; the newApp
	/// case is silent.
	/// </summary>
	public static void ClearStoryKnots(ClearStoryKnotsType type = ClearStoryKnotsType.ManualClear) {
		storyCompleteState = new StoryCompleteState();
		PlayerPrefs.SetString("storyCompleteState", storyCompleteState.DataStr);
		currentRoundPlayingTime = 0f;
		for (int i = 0; i <= 120; i++) {
			PlayerPrefs.DeleteKey("ProgressSlotStr3_" + i);
		}
		if (type == ClearStoryKnotsType.ManualClear) {
			COMsgbox.newMsgBoxList.Add(new MsgBox(
				SentenceBank.GetStr("complete", "", ""),
				SentenceBank.GetStr("complete_all_slot_clear", "", ""), 
				SystemFunctionType.none
			));
		} else if (type == ClearStoryKnotsType.ClearAfterWrongData) {
			COMsgbox.newMsgBoxList.Add(new MsgBox(
				SentenceBank.GetStr("error_data_ana", "", ""),
				SentenceBank.GetStr("complete_all_slot_reset", "", ""), 
				SystemFunctionType.none
			));
		}
		COEndingList.statisticsChanged = true;
		COEndingTree.KnotChanged = true;
	}
	public static void FullStoryKnots() {
		storyCompleteState.FullStoryState();
		COEndingList.statisticsChanged = true;
		COEndingTree.KnotChanged = true;
	}

	/// <summary>
	/// Restores global data in a fixed order. Play times are stored as whole seconds, matching
	/// SaveSlot's floor.
	/// </summary>
	public static void LoadGlobalSlot() {
		if (PlayerPrefs.HasKey("storyCompleteState")) {
			storyCompleteState = new StoryCompleteState(PlayerPrefs.GetString("storyCompleteState"));
		} else {
			ClearStoryKnots(ClearStoryKnotsType.newApp);
			Debug.Log("no knot slot");
		}
		if (PlayerPrefs.HasKey("totalPlayingTime")) {
			try {
				totalPlayingTime = PlayerPrefs.GetInt("totalPlayingTime");
			} catch {
				totalPlayingTime = 0f;
				Debug.Log("wrong total playing time");
			}
		} else {
			totalPlayingTime = 0f;
			Debug.Log("no total playing time");
		}
		if (PlayerPrefs.HasKey("currentRoundPlayingTime")) {
			try {
				currentRoundPlayingTime = PlayerPrefs.GetInt("currentRoundPlayingTime");
			} catch {
				currentRoundPlayingTime = 0f;
				Debug.Log("wrong playing time");
			}
		} else {
			currentRoundPlayingTime = 0f;
			Debug.Log("no playing time");
		}
		if (PlayerPrefs.HasKey("totalAbyssPlayingTime")) {
			try {
				totalAbyssPlayingTime = PlayerPrefs.GetInt("totalAbyssPlayingTime");
			} catch {
				totalAbyssPlayingTime = 0f;
				Debug.Log("wrong abyss playing time");
			}
		} else {
			totalAbyssPlayingTime = 0f;
			Debug.Log("no abyss playing time");
		}
		// Saved hero data is parsed and then padded for new heroes; any exception rebuilds it from
		// scratch and warns the player. With no saved data it is built fresh and saved at once.
		if (PlayerPrefs.HasKey("abyssData2")) {
			try {
				LoadAbyssHeroData(PlayerPrefs.GetString("abyssData2"));
				FixAbyssHeroData();//检查是否有要额外添加的深渊角色，如果有则补充数据结构
			} catch {
				InitAbyssHeroData();
				COMsgbox.newMsgBoxList.Add(new MsgBox(
					"wrong abyss slot", 
					"abyss slot resetted", SystemFunctionType.none
				));
				Debug.Log("wrong abyss hero data");
			}
		} else {
			InitAbyssHeroData();
			Debug.Log("no abyss hero data");
			SaveAbyssGlobalData();
		}
		// The record lists are always recreated before loading. The older AbyssRecordListStr key
		// is only checked for the log message.
		InitAbyssRecords();
		if (PlayerPrefs.HasKey("AbyssRecordListStr2")) {
			LoadAbyssRecordStr(PlayerPrefs.GetString("AbyssRecordListStr2"));
		} else if (!PlayerPrefs.HasKey("AbyssRecordListStr")) {
			Debug.Log("no abyss record data");
		}
		if (PlayerPrefs.HasKey("setting")) {
			try {
				LoadSetting(PlayerPrefs.GetString("setting"));
			} catch {
				Debug.Log("wrong setting data");
			}
		} else {
			Debug.Log("no setting data");
		}
		// Raises refresh flags and marks slot data as loaded for the rest of the game.
		COEndingList.statisticsChanged = true;
		COAbyss.abyssHeroChanged = true;
		GameStatus.hasLoadSlotData = true;
	}
	public static int currentReadSlotId = 0;
	public static int slotVersionInRead = 0;
	/// <summary>
	/// currentReadSlotId is set first so reset paths inside LoadProgressSlotStr delete the right
	/// key.
	/// </summary>
	public static void LoadSingleSlot(int id = 0) {
		currentReadSlotId = id;
		if (PlayerPrefs.HasKey("ProgressSlotStr3_" + id)) {
			try {
				LoadProgressSlotStr(PlayerPrefs.GetString("ProgressSlotStr3_" + id));
			} catch {
				Debug.Log("wrong progress slot");
				PlayerPrefs.DeleteKey("ProgressSlotStr3_" + currentReadSlotId);
				COMsgbox.newMsgBoxList.Add(new MsgBox(
					SentenceBank.GetStr("error_data_ana", "", ""), 
					SentenceBank.GetStr("wrong_slot_delete", "", ""), 
					SystemFunctionType.none
				));
			}

		} else {
			Debug.Log("no progress slot");
			COMsgbox.newMsgBoxList.Add(new MsgBox(
				SentenceBank.GetStr("error", "", ""), 
				SentenceBank.GetStr("wrong_slot_exist", "", ""), 
				SystemFunctionType.none
			));
		}
	}
	public static void LoadSingleLayout(int realId = 0) {
		//事实上的布局
		DataBagLayout d1 = new DataBagLayout(PlayerPrefs.GetString("abyss_start_layout_" + realId));
		// Replaces money and every bag item from the stored layout and marks each item's board
		// position as changed; the layout's hero fields are not applied here.
		dataBag.money = d1.money;
		dataBag.ClearAllItem();
		for (int i = 1; i <= d1.item.Count; i++) {
			dataBag.AddNewItem(d1.item[i - 1].id, d1.item[i - 1].lv, d1.item[i - 1].exp);
			dataBag.boardHasChanged[d1.item[i - 1].pId - 1] = true;
		}
		COMsgbox.newMsgBoxList.Add(new MsgBox(
			SentenceBank.GetStr("complete", "", ""), 
			SentenceBank.GetStr("abyss_start_layout_load_complete", "", ""), 
			SystemFunctionType.none
		));
	}
	/// <summary>
	/// LoadXml runs outside the try, so malformed XML reaches the caller. The caller deletes that
	/// slot. XmlResolver is set to null so external resources are not resolved.
	/// </summary>
	static string GetSlotBriefStr(string dataStr) {
		System.Xml.XmlDocument xmlDocument1 = new System.Xml.XmlDocument();
		xmlDocument1.XmlResolver = null;
		xmlDocument1.LoadXml(dataStr);
		string retStr = "";
		try {
			int slotVer1 = Mathf.RoundToInt(float.Parse(xmlDocument1.GetElementsByTagName("slotVersion")[0].InnerText, CultureInfo.InvariantCulture) * 1000f);
			string knotName = xmlDocument1.GetElementsByTagName("knotName")[0].InnerText;
			string dateTime = MyStrFunc.ExtractStdDateFromLongString(xmlDocument1.GetElementsByTagName("dateTime")[0].InnerText);

			// Slots with version 1519 or above store the bag as short-code text, read through a
			// temporary DataBag. Older slots store a nested XML element whose bagInfo begins with
			// the level before the first '#'. Both produce "knot level" on one line and the date
			// on the next.
			if (slotVer1 >= 1519) {
				string dataStrBag = xmlDocument1.GetElementsByTagName("bag")[0].InnerText;
				DataBag d1 = new DataBag();
				d1.LoadSlotData(dataStrBag);
				int bagLv = d1.bagLevel;
				string bagInfo = SentenceBank.GetStr("lv", "", "") + bagLv;
				retStr += knotName + " " + bagInfo + "\n" + dateTime;
			} else {
				string dataStrBag = xmlDocument1.GetElementsByTagName("bag")[0].OuterXml;
				System.Xml.XmlDocument xmlBag = new System.Xml.XmlDocument();
				xmlBag.XmlResolver = null;
				xmlBag.LoadXml(dataStrBag);
				int bagLv = MyStrFunc.GetSplitIntByChar(xmlBag.GetElementsByTagName("bagInfo")[0].InnerText, '#')[0];
				string bagInfo = SentenceBank.GetStr("lv", "", "") + bagLv;
                retStr += knotName + " " + bagInfo + "\n" + dateTime;
			}
		} catch {
			retStr = SentenceBank.GetStr("error_data_ana", "", "");
			TextBullet.printErrorInfoBullet("存档摘要格式错误");
		}
		return retStr;
	}
	/// <summary>
	/// A layout flagged as cheated is deleted and replaced by a fixed notice. Otherwise it lists
	/// "[level hero]" and each item's name with level.
	/// </summary>
	static string GetLayoutBriefStr(string dataStr, int id) {
		DataBagLayout d1;
		string retStr = "";
		try {
			d1 = new DataBagLayout(dataStr);
			if (d1.CurrentLayoutIsCheated) {
				PlayerPrefs.DeleteKey("abyss_start_layout_" + id);
				return "作弊存档已清除";
			}

			string heroName = MapDataLib.abyss.abyssHeroList[d1.heroId - 1].name;
			retStr += "[" + SentenceBank.GetStr("lv_n", "$n", d1.lv) + heroName + "] ";
			for (int i = 1; i <= d1.item.Count; i++) {
				retStr += d1.item[i - 1].NameWithLv;
				if (i < d1.item.Count) {
					retStr += " ";
				}
			}
			// Text over 55 characters is cut to 51 plus " ...", which is exactly 55.
			if (retStr.Length > 55) {
				retStr = retStr.Substring(0, 51) + " ...";
			}
		} catch {
			retStr = SentenceBank.GetStr("error_data_ana", "", "");
			TextBullet.printErrorInfoBullet("存档摘要格式错误");
		}
		return retStr;
	}
	/// <summary>
	/// The scene state picks the source: story slots for the save and load lists, abyss start
	/// layouts for the layout screens, and an empty string elsewhere. A missing key gives the
	/// blank-slot label; a failed parse deletes that key, warns and returns "".
	/// </summary>
	public static string GetSlotBriefStr(int id = 0) {
		string str;
		if (GameStatus.CurrentSceneState == SceneState.playing_savelist
			|| GameStatus.CurrentSceneState == SceneState.playing_loadlist
			|| GameStatus.CurrentSceneState == SceneState.title_loadlist) {

			if (PlayerPrefs.HasKey("ProgressSlotStr3_" + id)) {
				try {
					str = GetSlotBriefStr(PlayerPrefs.GetString("ProgressSlotStr3_" + id));
				} catch {
					PlayerPrefs.DeleteKey("ProgressSlotStr3_" + id);
					COMsgbox.newMsgBoxList.Add(new MsgBox(
						SentenceBank.GetStr("error", "", ""),
						id + "号存档异常，已清除",
						SystemFunctionType.none
					));
					str = "";
				}
			} else {
				return SentenceBank.GetStr("blank_slot", "", "");
			}
		} else if (GameStatus.CurrentSceneState == SceneState.abyss_layout_save ||
			GameStatus.CurrentSceneState == SceneState.abyss_layout_load) {//abyss
			if (PlayerPrefs.HasKey("abyss_start_layout_" + id)) {
				try {
					str = GetLayoutBriefStr(PlayerPrefs.GetString("abyss_start_layout_" + id), id);
				} catch {
					PlayerPrefs.DeleteKey("abyss_start_layout_" + id);
					COMsgbox.newMsgBoxList.Add(new MsgBox(
						SentenceBank.GetStr("error", "", ""),
						id + "号存档异常，已清除",
						SystemFunctionType.none
					));
					str = "";
				}
			} else {
				return SentenceBank.GetStr("blank_slot", "", "");
			}
		} else {
			return "";
		}
		return str;
	}

	/// <summary>
	/// Always writes the progress XML and floored play times. Story mode also saves knot state;
	/// abyss mode saves abyss time and global abyss data.
	/// </summary>
	public static void SaveSlot(int id = 0) {
		PlayerPrefs.SetString("ProgressSlotStr3_" + id, ProgressSlotStr);
		PlayerPrefs.SetInt("totalPlayingTime", Mathf.FloorToInt(totalPlayingTime));
		PlayerPrefs.SetInt("currentRoundPlayingTime", Mathf.FloorToInt(currentRoundPlayingTime));
		if (GameStatus.CurrentPlayMode == PlayMode.story) {
			PlayerPrefs.SetString("storyCompleteState", storyCompleteState.DataStr);
		} else if (GameStatus.CurrentPlayMode == PlayMode.abyss) {
			PlayerPrefs.SetInt("totalAbyssPlayingTime", Mathf.FloorToInt(totalAbyssPlayingTime));
			SaveAbyssGlobalData();
			Debug.Log("深渊模式存档完成");
		}
		// Slot -1 also stores a share code and shows a rising notice.
		if (id == -1) {
			Debug.Log("深渊存档中");
			dataBag.SaveShortCodeForShare();
			SuperTextBullet.superTextBulletList.Add(
				new SuperTextBullet(
					SuperTextBulletType.rise,
					SentenceBank.GetStr("abyss_has_auto_saved", "", ""),
					32,
					new Color(0.7f, 0.2f, 0.2f),
					new Vector3(0f, 200f, 0f)
				)
			);
		}
	}
	/// <summary>
	/// Copies hero id and level, money and an item copy per bag item into a version-1 layout. Only
	/// ids above 0 confirm with a message.
	/// </summary>
	public static void SaveLayout(int id = 0) {
		DataBagLayout d1 = new DataBagLayout();
		d1.heroId = dataBag.hero.id;
		d1.lv = dataBag.hero.lv;
		d1.money = dataBag.money;
		d1.layoutVersion = 1;
		for (int i = 1; i <= dataBag.item.Count; i++) {
			d1.item.Add(new DataItem(dataBag.item[i - 1]));
		}
		PlayerPrefs.SetString("abyss_start_layout_" + id, d1.DataStr);
		if (id > 0) {
			COMsgbox.newMsgBoxList.Add(new MsgBox(
				SentenceBank.GetStr("complete", "", ""), 
				SentenceBank.GetStr("abyss_start_layout_save_complete", "", ""), 
				SystemFunctionType.none
			));
		}
	}
	//from slot reading
	public static void LoadProgressSlotStr(string dataStr) {
		// LoadXml is outside the try, so malformed XML propagates to LoadSingleSlot, which deletes
		// the slot. Any later failure is handled by the catch below.
		System.Xml.XmlDocument xmlDocument1 = new System.Xml.XmlDocument();
		xmlDocument1.XmlResolver = null;
		xmlDocument1.LoadXml(dataStr);
		Debug.Log(dataStr);
		try {
			// The slotVersion text is parsed as a float and scaled by 1000 with rounding; 1519 and
			// 775 below are thresholds on that scaled value.
			int ver1 = Mathf.RoundToInt(float.Parse(xmlDocument1.GetElementsByTagName("slotVersion")[0].InnerText, CultureInfo.InvariantCulture) * 1000f);
			slotVersionInRead = ver1;
			Debug.Log(ver1);
			if (ver1 >= 1519) {
				dataBag.LoadSlotData(xmlDocument1.GetElementsByTagName("bag")[0].InnerText);
			} else {
				dataBag.LoadSlotData(xmlDocument1.GetElementsByTagName("bag")[0].OuterXml);
			}
			if (xmlDocument1.GetElementsByTagName("playMode")[0].InnerText == "story") {
				currentStoryTimeLine = int.Parse(xmlDocument1.GetElementsByTagName("currentStoryTimeLine")[0].InnerText);
				currentStoryKnot = int.Parse(xmlDocument1.GetElementsByTagName("currentStoryKnot")[0].InnerText);
				currentStoryPartSmall = int.Parse(xmlDocument1.GetElementsByTagName("currentStoryPartSmall")[0].InnerText);
				currentSentenceId = int.Parse(xmlDocument1.GetElementsByTagName("currentSentenceId")[0].InnerText);
				// Slots at 775 or below stored a wait timer. Newer slots store the time already
				// spent on the sentence. Both end up in slotSaved_waitSentenceCD, which the next
				// StartNewSentence consumes once.
				if (ver1 <= 775) {
					slotSaved_waitSentenceCD = float.Parse(xmlDocument1.GetElementsByTagName("waitSentenceCD")[0].InnerText);
				} else {
					currentSentenceState = SentenceState.reading;
					currentSentenceTime = float.Parse(xmlDocument1.GetElementsByTagName("currentSentenceTime")[0].InnerText);
					slotSaved_waitSentenceCD = currentSentenceTime;
				}
				newDayNightTime = int.Parse(xmlDocument1.GetElementsByTagName("targetDayNightTime")[0].InnerText);
				instantTimeChange = true;
				toShowMissionList.Clear();
				missionListChanged = true;
				manualThrowOutItem.Clear();
				// throwId and throwLv elements are paired by index, so each throw is stored as one
				// id plus one level.
				for (int throwCount = xmlDocument1.GetElementsByTagName("throwId").Count, i = 1; i <= throwCount; i++) {
					manualThrowOutItem.Add(new Vector2Int(int.Parse(xmlDocument1.GetElementsByTagName("throwId")[i - 1].InnerText), int.Parse(xmlDocument1.GetElementsByTagName("throwLv")[i - 1].InnerText)));
				}
				playerReadRushPower = defaultReadSpeed;
				// checkString holds the saved sentence text. If the story data now gives different
				// text at that position, the slot is deleted. Play then restarts at part 1,
				// sentence 1 of the same knot, with missions and throws cleared. The check is
				// skipped when an abyss stage id is set.
				if (xmlDocument1.GetElementsByTagName("checkString").Count > 0 && dataBag.currentAbyssStageId == 0) {
					string savedCheckString = xmlDocument1.GetElementsByTagName("checkString")[0].InnerText;
					if (MapStory.GetSentence(currentStoryTimeLine, currentStoryKnot, currentStoryPartSmall, currentSentenceId).Sentence != savedCheckString) {
						PlayerPrefs.DeleteKey("ProgressSlotStr3_" + currentReadSlotId);
						currentStoryPartSmall = 1;
						currentSentenceId = 1;
						toShowMissionList.Clear();
						manualThrowOutItem.Clear();
						slotSaved_waitSentenceCD = -99999f;
						current_mss = MapStory.GetSentence(currentStoryTimeLine, currentStoryKnot, currentStoryPartSmall, currentSentenceId);
						newDayNightTime = current_mss.targetDayNightTime;
						instantTimeChange = true;
						COMsgbox.newMsgBoxList.Add(new MsgBox(
							SentenceBank.GetStr("error", "", ""), 
							SentenceBank.GetStr("wrong_slot_version_reset", "", ""), 
							SystemFunctionType.none
						));
					}
				}
			}
		} catch {
			// Any failure resets the bag and restarts at timeline 1, knot 2. It deletes the slot,
			// warns, and queues bag value and icon refreshes.
			Debug.Log("这个存档不行啊");
			dataBag.Init();
			currentStoryTimeLine = 1;
			currentStoryKnot = 2;
			currentStoryPartSmall = 1;
			currentSentenceId = 1;
			toShowMissionList.Clear();
			manualThrowOutItem.Clear();
			slotSaved_waitSentenceCD = -99999f;
			current_mss = MapStory.GetSentence(currentStoryTimeLine, currentStoryKnot, currentStoryPartSmall, currentSentenceId);
			newDayNightTime = current_mss.targetDayNightTime;
			instantTimeChange = true;
			PlayerPrefs.DeleteKey("ProgressSlotStr3_" + currentReadSlotId);
			COMsgbox.newMsgBoxList.Add(new MsgBox(
				SentenceBank.GetStr("error", "", ""), 
				SentenceBank.GetStr("wrong_slot_delete", "", ""), 
				SystemFunctionType.none
			));
			AddSystemOrderFunction(SystemFunctionType.updateBagValues);
			AddSystemOrderFunction(SystemFunctionType.forceUpdateAllItemIcon);
		}
	}
	//to slot saving
	public static string ProgressSlotStr {
		get {
			// Builds the slot XML by concatenation, so text taken from story data is escaped with
			// SecurityElement.Escape so that LoadXml can parse it back. The date uses local time.
			string prefsStr = "<ProgressSlot>";
			prefsStr += "<slotVersion>" + Application.version + "</slotVersion>";
			prefsStr += "<dateTime>" + System.DateTime.Now.ToString("yyyy-MM-dd HH:mm") + "</dateTime>";
			if (GameStatus.CurrentPlayMode == PlayMode.story) {
				prefsStr += "<playMode>story</playMode>";
			} else {
				prefsStr += "<playMode>abyss</playMode>";
			}
			prefsStr += "<bag>" + dataBag.ShortCode(false) + "</bag>";
			if (GameStatus.CurrentPlayMode == PlayMode.story) {
				prefsStr += "<knotName>" + System.Security.SecurityElement.Escape(MapDataLib.storyKnots.title[currentStoryTimeLine - 1][currentStoryKnot - 1]) + "</knotName>";
				prefsStr += "<currentStoryTimeLine>" + currentStoryTimeLine + "</currentStoryTimeLine>";
				prefsStr += "<currentStoryKnot>" + currentStoryKnot + "</currentStoryKnot>";
				prefsStr += "<currentStoryPartSmall>" + currentStoryPartSmall + "</currentStoryPartSmall>";
				prefsStr += "<currentSentenceId>" + currentSentenceId + "</currentSentenceId>";
				prefsStr += "<currentSentenceTime>" + currentSentenceTime + "</currentSentenceTime>";
				prefsStr += "<targetDayNightTime>" + current_mss.targetDayNightTime + "</targetDayNightTime>";
				for (int i = 1; i <= manualThrowOutItem.Count; i++) {
					prefsStr += "<throwId>" + manualThrowOutItem[i - 1].x + "</throwId>";
					prefsStr += "<throwLv>" + manualThrowOutItem[i - 1].y + "</throwLv>";
				}
				// Stores the current sentence text for the checkString comparison made when the
				// slot is loaded.
				prefsStr += "<checkString>" + System.Security.SecurityElement.Escape(current_mss.Sentence) + "</checkString>";
			} else {
				prefsStr += "<knotName>" + System.Security.SecurityElement.Escape(dataBag.CurrentAbyssStage.Name) + "</knotName>";
			}
			prefsStr += "</ProgressSlot>";
			return prefsStr;
		}
	}
	/// <summary>
	/// Runs only at sentence 1 of small part 1 of a knot. It keeps a per-knot best start slot, from
	/// the user's key or else the official slot, and raises bag level and bag exp independently.
	/// The slot is written back only when something changed.
	/// </summary>
	static void CheckHigherKnotSlot() {
		if (currentStoryPartSmall == 1 && currentSentenceId == 1) {
			Debug.Log(currentStoryTimeLine + "_" + currentStoryKnot);
			MapDataOfficialSlot highSlot;
			if (PlayerPrefs.HasKey("user_knot_slot_" + currentStoryTimeLine + "_" + currentStoryKnot)) {
				highSlot = new MapDataOfficialSlot(PlayerPrefs.GetString("user_knot_slot_" + currentStoryTimeLine + "_" + currentStoryKnot));
			} else {
				highSlot = new MapDataOfficialSlot(MapDataLib.storyKnots.officialSlot[currentStoryTimeLine - 1][currentStoryKnot - 1].DataStr);
			}
			bool changed = false;
			if (dataBag.bagLevel > highSlot.bagLv) {
				highSlot.bagLv = dataBag.bagLevel;
				changed = true;
				Debug.Log("更高的包等级");
			}

			if (dataBag.BagExp > highSlot.bagExp) {
				highSlot.bagExp = dataBag.BagExp;
				changed = true;
				Debug.Log("更高的包经验");
			}

			// When the bag's item level sum is higher, the slot's items are replaced by the
			// current bag. Room is left for official important items the bag lacks, by trimming
			// from the end to 16 minus their count, and then those items are appended. For
			// example, 16 bag items with 2 missing important ones become 14 plus 2.
			if (dataBag.ItemLevelSum > highSlot.ItemLevelSum) {
				//修改道具列表
				highSlot.itemId.Clear();
				highSlot.itemLv.Clear();
				highSlot.isImportant.Clear();
				for (int i = 1; i <= dataBag.item.Count; i++) {
					highSlot.itemId.Add(dataBag.item[i - 1].id);
					highSlot.itemLv.Add(dataBag.item[i - 1].lv);
					highSlot.isImportant.Add(0);
				}
				int importantItemCount = 0;
				for (int i = 1; i <= MapDataLib.storyKnots.officialSlot[currentStoryTimeLine - 1][currentStoryKnot - 1].itemId.Count; i++) {
					if (!highSlot.itemId.Contains(MapDataLib.storyKnots.officialSlot[currentStoryTimeLine - 1][currentStoryKnot - 1].itemId[i - 1]) && MapDataLib.storyKnots.officialSlot[currentStoryTimeLine - 1][currentStoryKnot - 1].isImportant[i - 1] == 1) {
						importantItemCount++;
					}
				}

				while (highSlot.itemId.Count > 16 - importantItemCount) {
					highSlot.itemId.RemoveAt(highSlot.itemId.Count - 1);
					highSlot.itemLv.RemoveAt(highSlot.itemLv.Count - 1);
					highSlot.isImportant.RemoveAt(highSlot.isImportant.Count - 1);
				}
				for (int i = 1; i <= MapDataLib.storyKnots.officialSlot[currentStoryTimeLine - 1][currentStoryKnot - 1].itemId.Count; i++) {
					if (!highSlot.itemId.Contains(MapDataLib.storyKnots.officialSlot[currentStoryTimeLine - 1][currentStoryKnot - 1].itemId[i - 1]) && MapDataLib.storyKnots.officialSlot[currentStoryTimeLine - 1][currentStoryKnot - 1].isImportant[i - 1] == 1) {
						highSlot.itemId.Add(MapDataLib.storyKnots.officialSlot[currentStoryTimeLine - 1][currentStoryKnot - 1].itemId[i - 1]);
						highSlot.itemLv.Add(MapDataLib.storyKnots.officialSlot[currentStoryTimeLine - 1][currentStoryKnot - 1].itemLv[i - 1]);
						highSlot.isImportant.Add(1);
						Debug.Log("必要道具补充中");
					}
				}

				changed = true;
				Debug.Log("更高的道具等级");
			}

			if (changed) {
				PlayerPrefs.SetString("user_knot_slot_" + currentStoryTimeLine + "_" + currentStoryKnot, highSlot.DataStr);
			}
		}

	}

	/// <summary>
	/// Saving needs the sentence's permission and an empty mission list.
	/// </summary>
	public static bool CanSave {
		get {
			return current_mss.CanSave && MissionListCount == 0;
		}
	}
	/// <summary>
	/// The gates below give fixed answers in abyss mode: panel, dissolve, combine, crystal
	/// creation, throw and advanced combine are open; auto forge and auto dissolve are closed;
	/// throw level is 4. In story mode each defers to current_mss.
	/// </summary>
	public static bool IsOpenPanel {
		get {
			if (GameStatus.CurrentPlayMode == PlayMode.abyss) {
				return true;
			}
			return current_mss.IsOpenPanel;
		}
	}
	public static bool IsOpenDissolve {
		get {
			if (GameStatus.CurrentPlayMode == PlayMode.abyss) {
				return true;
			}
			return current_mss.IsOpenDissolve;
		}
	}
	public static bool IsOpenAutoForge {
		get {
			if (GameStatus.CurrentPlayMode == PlayMode.abyss) {
				return false;
			}
			return current_mss.IsOpenAutoForge;
		}
	}
	public static bool IsOpenAutoDissolve {
		get {
			if (GameStatus.CurrentPlayMode == PlayMode.abyss) {
				return false;
			}
			return current_mss.IsOpenAutoDissolve;
		}
	}
	public static bool IsOpenCombine {
		get {
			if (GameStatus.CurrentPlayMode == PlayMode.abyss) {
				return true;
			}
			return current_mss.IsOpenCombine;
		}
	}
	public static bool IsOpenCreateCrystal {
		get {
			if (GameStatus.CurrentPlayMode == PlayMode.abyss) {
				return true;
			}
			return current_mss.IsOpenCreateCrystal;
		}
	}
	public static bool IsOpenThrow {
		get {
			if (GameStatus.CurrentPlayMode == PlayMode.abyss) {
				return true;
			}
			return current_mss.IsOpenThrow;
		}
	}
	public static int ThrowLevel {
		get {
			if (GameStatus.CurrentPlayMode == PlayMode.abyss) {
				return 4;
			}
			return current_mss.ThrowLevel;
		}
	}
	public static bool IsInWaterWeather {
		get { return IsInWeather(SceneWeatherType.water); }
	}
	public static bool IsInSnowWeather {
		get { return IsInWeather(SceneWeatherType.cold); }
	}
	public static bool IsInHotWeather {
		get { return IsInWeather(SceneWeatherType.hot); }
	}
	/// <summary>
	/// In playing scenes, abyss mode asks the stage, treating exceptions as false, and story mode
	/// compares only the first weather entry. On title scenes between titleT 6 and 18, day 2 means
	/// water, day 3 stone and day 4 cold.
	/// </summary>
	public static bool IsInWeather(SceneWeatherType type1) {
		if (GameStatus.IsInPlayingSceneList) {
			if (GameStatus.CurrentPlayMode == PlayMode.abyss) {
				try {
					return dataBag.CurrentAbyssStage.HasSceneAttriType(type1);
				} catch {
					return false;
				}
			}
			if (GameStatus.CurrentPlayMode == PlayMode.story && current_mss != null) {
				return current_mss.weather[0] == (int)type1;
			}
			return false;
		}
		if (GameStatus.IsInTitleSceneList && COTitle.titleT >= 6f && COTitle.titleT <= 18f) {
			if (COTitle.day == 2 && type1 == SceneWeatherType.water) {
				return true;
			}
			if (COTitle.day == 3 && type1 == SceneWeatherType.stone) {
				return true;
			}
			if (COTitle.day == 4 && type1 == SceneWeatherType.cold) {
				return true;
			}
		}
		return false;
	}
	public static bool IsOpenAdvanceCombine {
		get {
			if (GameStatus.CurrentPlayMode == PlayMode.abyss) {
				return true;
			}
			return current_mss.IsOpenAdvanceCombine;
		}
	}
	/// <summary>
	/// Groups consecutive history entries into blocks, starting a new block when the speaker,
	/// timeline or knot changes. A named block is headed by the speaker, concatenated and wrapped
	/// at 18 per line. Narration (empty speaker) keeps one line per sentence. Blocks are separated
	/// by a blank line. For example, A:"Hi", A:"Yo", narration "Rain" gives "A\n" + wrapped "HiYo"
	/// + "\n\n" + "Rain\n\n\n".
	/// </summary>
	public static string HistorySentenceParagraph {
		get {
			if (historySentenceList.Count == 0) {
				return SentenceBank.GetStr("no_history", "", "");
			}
			string paragraphStr = "";
			string preSpeaker = historySentenceList[0].speaker;
			string blockStr = "";
			if (preSpeaker != "") {
				paragraphStr += preSpeaker + "\n";
			}
			blockStr += historySentenceList[0].sentence + (preSpeaker == "" ? "\n" : "");
			for (int i = 2; i <= historySentenceList.Count; i++) {
				HistorySentence hs = historySentenceList[i - 1];
				HistorySentence preHs = historySentenceList[i - 2];
				if (hs.speaker != preSpeaker || hs.timeLineId != preHs.timeLineId || hs.knotId != preHs.knotId) {
					paragraphStr += (preSpeaker == "" ? blockStr : MyStrFunc.turnToLines(blockStr, 18)) + "\n\n";
					blockStr = "";
					if (hs.speaker != "") {
						paragraphStr += hs.speaker + "\n";
					}
				}
				blockStr += hs.sentence + (hs.speaker == "" ? "\n" : "");
				preSpeaker = hs.speaker;
			}
			paragraphStr += (preSpeaker == "" ? blockStr : MyStrFunc.turnToLines(blockStr, 18)) + "\n\n";
			return paragraphStr;
		}
	}
	/// <summary>
	/// Works as a bounded buffer: once past 256 entries the oldest is dropped.
	/// </summary>
	public static void AddHistorySentence(int timeLineId, int knotId, string newStrSpeaker, string newStrSentence) {
		historySentenceList.Add(new HistorySentence(timeLineId, knotId, newStrSpeaker, newStrSentence));
		if (historySentenceList.Count > MaxHistorySentence) {
			historySentenceList.RemoveAt(0);
		}
	}
	/// <summary>
	/// True for a story-mode type-4 sentence that is not waiting on another mission and has a time
	/// limit.
	/// </summary>
	public static bool IsLimitTimeStaticMission {
		get {
			return GameStatus.CurrentPlayMode == PlayMode.story
				&& current_mss.sentenceType == 4
				&& current_mss.waitMissionId == 0
				&& current_mss.msAfterSentence != 0;
		}
	}
	/// <summary>
	/// A positive removeId removes that 1-based entry. Otherwise the sentence is added and the
	/// single shared countdown is reset. msAfterSentence 0 sets the 1e8 no-timeout marker; other
	/// values convert milliseconds to seconds, so 30000 gives 30.
	/// </summary>
	public static void ChangeMissionList(MapStorySentence mss, int removeId) {
		if (removeId > 0) {
			toShowMissionList.RemoveAt(removeId - 1);
		} else {
			toShowMissionList.Add(mss);
			if (mss.msAfterSentence == 0) {
				missionCompleteCheckCD = 100000000f;
			} else {
				missionCompleteCheckCD = mss.msAfterSentence * 0.001f;
			}
		}
		missionListChanged = true;
	}
	/// <summary>
	/// Joins pending mission texts with no separator.
	/// </summary>
	public static string GetMissionListStr() {
		string str1 = "";
		for (int i = 1; i <= toShowMissionList.Count; i++) {
			str1 += toShowMissionList[i - 1].Sentence;
		}
		return str1;
	}
	/// <summary>
	/// Empties missions and re-enables mission checking in CheckMissionComplete.
	/// </summary>
	public static void ClearSpeakBubbleAndMission() {
		toShowMissionList.Clear();
		missionListChanged = true;
		hasCompleteMissionShowing = true;
	}
	/// <summary>
	/// Outer lists are OR groups and inner lists are AND groups of (id, minimum level). A group
	/// passes when each pair is matched by some thrown item with that id at that level or higher.
	/// For example, ids [[12,15]] with levels [[3,2]] pass with throws (12,4) and (15,2). An empty
	/// inner group passes; an empty outer list fails.
	/// </summary>
	public static bool HasThrownLegalItemOrList(List<List<int>> itemIdOrList, List<List<int>> itemLvOrList) {
		for (int i = 1; i <= itemIdOrList.Count; i++) {
			if (HasThrownLegalItemAndList(itemIdOrList[i - 1], itemLvOrList[i - 1])) {
				return true;
			}
		}
		return false;
	}
	static bool HasThrownLegalItemAndList(List<int> itemIdAndList, List<int> itemLvAndList) {
		for (int i = 1; i <= itemIdAndList.Count; i++) {
			if (!HasThrownLegalItem(itemIdAndList[i - 1], itemLvAndList[i - 1])) {
				return false;
			}
		}
		return true;
	}
	static bool HasThrownLegalItem(int itemId, int itemLv) {
		for (int i = 1; i <= manualThrowOutItem.Count; i++) {
			if (manualThrowOutItem[i - 1].x == itemId && manualThrowOutItem[i - 1].y >= itemLv) {
				return true;
			}
		}
		return false;
	}
	/// <summary>
	/// Does nothing unless checking is enabled and a mission is pending. The countdown runs at full
	/// speed while playing and at 10% in the info panel unless IsOpenPanelRealTime. The 1e8 marker
	/// is never decremented.
	/// </summary>
	public static void CheckMissionComplete() {
		if (!hasCompleteMissionShowing || toShowMissionList.Count == 0) {
			return;
		}
		if (missionCompleteCheckCD < 100000000f) {
			if (GameStatus.CurrentSceneState == SceneState.playing) {
				missionCompleteCheckCD -= Time.deltaTime;
			} else if (GameStatus.CurrentSceneState == SceneState.playing_infopanel) {
				missionCompleteCheckCD -= Time.deltaTime * (IsOpenPanelRealTime ? 1f : 0.1f);
			}
		}
		// On timeout, play jumps to the first mission's failure part, toPart[1], and the whole
		// list is cleared.
		if (missionCompleteCheckCD <= 0f) {
			if (GameStatus.CurrentSceneState == SceneState.playing_infopanel) {
				AddSystemOrderFunction(SystemFunctionType.closeInfoPanel);
			}
			Vector3Int timeoutPart = toShowMissionList[0].toPart[1];
			toShowMissionList.Clear();
			missionFailedToShow = true;
			missionListChanged = true;
			StoryJumpTo(timeoutPart.x, timeoutPart.y, timeoutPart.z, false);
			preSentenceType = 4;
			StartNewSentence();
			return;
		}
		// Scans newest to oldest and resolves at most one mission per call. A mission with a
		// failure branch fails once the bag can no longer reach its items. Met item conditions
		// jump to success, and a satisfied throw mission clears the throws first. StartNewSentence
		// only appends to the list, so index i - 1 still names the resolved mission when it is
		// removed afterwards.
		for (int i = toShowMissionList.Count; i >= 1; i--) {
			MapStorySentence mission = toShowMissionList[i - 1];
			if (mission.toPart[1].x > 0 && !dataBag.HasProbToHasItemGroupByOr(mission.caseItemIdList, mission.caseItemLvList)) {
				if (GameStatus.CurrentSceneState == SceneState.playing_infopanel) {
					AddSystemOrderFunction(SystemFunctionType.closeInfoPanel);
				}
				missionFailedToShow = true;
				missionListChanged = true;
				Debug.Log("impossible mission");
				Vector3Int failPart = mission.toPart[1];
				StoryJumpTo(failPart.x, failPart.y, failPart.z, false);
				preSentenceType = 4;
				StartNewSentence();
				toShowMissionList.RemoveAt(i - 1);
				return;
			}
			if (mission.caseItemIdList.Count > 0) {
				if (dataBag.HasItemGroupByOr(mission.caseItemIdList, mission.caseItemLvList) > 0) {
					if (GameStatus.CurrentSceneState == SceneState.playing_infopanel) {
						AddSystemOrderFunction(SystemFunctionType.closeInfoPanel);
					}
					missionCheckedToShow = true;
					missionListChanged = true;
					Vector3Int successPart = mission.toPart[0];
					StoryJumpTo(successPart.x, successPart.y, successPart.z, false);
					preSentenceType = 4;
					Debug.Log("jump");
					StartNewSentence();
					toShowMissionList.RemoveAt(i - 1);
					return;
				}
			} else if (mission.getOutItemIdList.Count > 0 && HasThrownLegalItemOrList(mission.getOutItemIdList, mission.getOutItemLvList)) {
				manualThrowOutItem.Clear();
				missionCheckedToShow = true;
				missionListChanged = true;
				Debug.Log("complete");
				Vector3Int completePart = mission.toPart[0];
				StoryJumpTo(completePart.x, completePart.y, completePart.z, false);
				preSentenceType = 4;
				StartNewSentence();
				toShowMissionList.RemoveAt(i - 1);
				return;
			}
		}
	}
	/// <summary>
	/// Returns 999 when no pending mission mentions the item. Otherwise it returns the required
	/// level at the first occurrence, scanning missions, then groups, then entries in order.
	/// </summary>
	public static int GetMissionMaxItemLevelByItemId(int itemId) {
		if (!MissionContainItem(itemId)) {
			return 999;
		}
		for (int i = 1; i <= toShowMissionList.Count; i++) {
			for (int j = 1; j <= toShowMissionList[i - 1].caseItemIdList.Count; j++) {
				for (int k = 1; k <= toShowMissionList[i - 1].caseItemIdList[j - 1].Count; k++) {
					if (toShowMissionList[i - 1].caseItemIdList[j - 1][k - 1] == itemId) {
						return toShowMissionList[i - 1].caseItemLvList[j - 1][k - 1];
					}
				}
			}
		}
		return 999;
	}
	/// <summary>
	/// Only for a type-4 sentence with waitMissionId 0 whose missions mention the item; true when
	/// any pending mission's item condition is already met.
	/// </summary>
	public static bool HasCompleteMissionWhileForgeToEnd(int itemId) {
		if (current_mss.sentenceType != 4 || current_mss.waitMissionId != 0) {
			return false;
		}
		if (!MissionContainItem(itemId)) {
			return false;
		}
		for (int i = 1; i <= toShowMissionList.Count; i++) {
			if (dataBag.HasItemGroupByOr(toShowMissionList[i - 1].caseItemIdList, toShowMissionList[i - 1].caseItemLvList) > 0) {
				return true;
			}
		}
		return false;
	}
	public static bool MissionContainItem(int itemId) {
		for (int i = 1; i <= toShowMissionList.Count; i++) {
			for (int j = 1; j <= toShowMissionList[i - 1].caseItemIdList.Count; j++) {
				if (toShowMissionList[i - 1].caseItemIdList[j - 1].Contains(itemId)) {
					return true;
				}
			}
		}
		return false;
	}
	/// <summary>
	/// In test mode, knots outside openStoryKnotList play only if they are date-limited free knots
	/// on a qualifying day. Otherwise the player is sent to the ending list and the method returns
	/// with current_mss unchanged.
	/// </summary>
	public static void StartNewSentence() {
		if (MapDataLib.mdTestSetting.isTestMode && !MapDataLib.mdTestSetting.openStoryKnotList.Contains(new Vector2Int(currentStoryTimeLine, currentStoryKnot))) {
			if (MapDataLib.mdTestSetting.dateLimitFreeKnotsList.Contains(new Vector2Int(currentStoryTimeLine, currentStoryKnot)) && MapDataLib.mdTestSetting.TodayIsUnderDateLimitFree()) {
				if (currentSentenceId == 1) {
					SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(
						SuperTextBulletType.rise,
						"进入限时免费剧情",
						32,
						new Color(0.7f, 0.2f, 0.2f),
						new Vector3(0f, 0f, 0f)
					));
				}
			} else {
				AddSystemOrderFunction(SystemFunctionType.fromPlayingToEndingList, 0);
				COMsgbox.newMsgBoxList.Add(new MsgBox(
					SentenceBank.GetStr("complete", "", ""),
					SentenceBank.GetStr("story_stop_here_for_test_version", "", ""),
					SystemFunctionType.none
				));
				return;
			}
		}
		try {
			// This runs before current_mss is replaced, so the finished sentence's wait time is
			// credited to the energy timer, four auto-forge timers and 16 item timers. The empty
			// catch ends the crediting at the first item index that fails.
			if (IsRealManualRead) {
				float skippedTime = current_mss.msAfterSentence * 0.001f;
				energyRecoverCD += skippedTime;
				for (int i = 1; i <= 4; i++) {
					autoForgeCD[i - 1] += skippedTime;
				}
				for (int i = 1; i <= 16; i++) {
					dataBag.item[i - 1].generateCD += skippedTime;
				}
			}
		} catch {
		}
		hasClickManualComplete = false;
		current_mss = MapStory.GetSentence(currentStoryTimeLine, currentStoryKnot, currentStoryPartSmall, currentSentenceId);
		// Keeps copies of the last six sentences.
		mssHistoryList.Add(new MapStorySentence(current_mss));
		if (mssHistoryList.Count > 6) {
			mssHistoryList.RemoveAt(0);
		}
		// Speed skip ends on the first type-2 or type-4 sentence, restoring the time scale and the
		// manual-read choice saved before skipping.
		if (IsInSpeedSkip && (current_mss.sentenceType == 2 || current_mss.sentenceType == 4)) {
			Time.timeScale = 1f;
			isManualRead = preIsManualReadState;
			AddSystemOrderFunction(SystemFunctionType.removeExitSpeedSkipCurtain);
		}
		if (!IsCurrentSentenceHidePanel) {
			try {
				Debug.Log("IsCurrentSentenceHidePanel = " + IsCurrentSentenceHidePanel + ",putInItemIdList[0][0]=" + current_mss.putInItemIdList[0][0]);
			} catch {
			}
			AddSystemOrderFunction(SystemFunctionType.showPlayingUIItemAndMission);
		}
		if (IsCurrentSentenceHidePanel) {
			AddSystemOrderFunction(SystemFunctionType.hidePlayingUIItemAndMission);
		}
		// The reset happens after the panel checks so a post-mission sentence still saw
		// preSentenceType 4.
		preSentenceType = 0;
		// Rewinds to knot 2, part 1, sentence 1 and resets the bag. current_mss is already loaded
		// here, so the new position is used on the next call.
		if (readWrongStory) {
			readWrongStory = false;
			COMsgbox.newMsgBoxList.Add(new MsgBox(
				SentenceBank.GetStr("error", "", ""),
				SentenceBank.GetStr("wrong_slot_delete", "", ""),
				SystemFunctionType.none
			));
			currentStoryKnot = 2;
			currentStoryPartSmall = 1;
			currentSentenceId = 1;
			dataBag.Init();
			AddSystemOrderFunction(SystemFunctionType.updateBagValues);
			AddSystemOrderFunction(SystemFunctionType.forceUpdateAllItemIcon);
		}
		// Day/night changes only when the target differs from the last applied one.
		if (current_mss.targetDayNightTime != oldDayNightTime) {
			newDayNightTime = current_mss.targetDayNightTime;
			oldDayNightTime = current_mss.targetDayNightTime;
		}
		// Type-2 sentences are not recorded in history.
		if (current_mss.sentenceType != 2) {
			AddHistorySentence(current_mss.timeLineId, current_mss.knotId, current_mss.speaker, current_mss.Sentence);
		}
		// Clearing throws here means only items thrown after this mission starts count toward it.
		if (current_mss.sentenceType == 4 && current_mss.getOutItemIdList.Count > 0) {
			manualThrowOutItem.Clear();
		}
		// Text flow time is msPerWord times a length in seconds: the speaker name's length for
		// type 3 with a speaker, otherwise the sentence's length. For example, 50 ms and 20
		// characters give 1.0 s.
		if (current_mss.sentenceType == 3 && current_mss.speaker != "") {
			textFlowTime = current_mss.msPerWord * 0.001f * current_mss.speaker.Length;
		} else {
			textFlowTime = current_mss.msPerWord * 0.001f * current_mss.Sentence.Length;
		}
		currentSentenceTime = 0f;
		justEndOfPart = current_mss.isEndSentence;
		if (current_mss.soundId > 0) {
			GameSound.PlayStorySound(current_mss.soundId);
		}
		GameSound.NewMusicPage(current_mss.BGMId);
		// A time restored from a slot is used once; anything above -99998 counts as real, and the
		// -99999 marker is put back afterwards.
		if (slotSaved_waitSentenceCD > -99998f) {
			currentSentenceTime = slotSaved_waitSentenceCD;
			slotSaved_waitSentenceCD = -99999f;
		} else {
			currentSentenceTime = 0f;
		}
		// Get-out effects apply only to sentences without a success branch, and only the first
		// group is read. Codes: positive removes that id at that level, 0 removes everything, -100
		// removes items with ids above 9, -5 hides the panel. Codes 0 and -100 end the loop.
		if (current_mss.getOutItemIdList.Count > 0 && current_mss.toPart[0].x == 0) {
			for (int i = 1; i <= current_mss.getOutItemIdList[0].Count; i++) {
				int outItemId = current_mss.getOutItemIdList[0][i - 1];
				if (outItemId > 0) {
					dataBag.RemoveItemBySystem(outItemId, current_mss.getOutItemLvList[0][i - 1]);
				} else if (outItemId == 0) {
					Debug.Log("clear all");
					for (int j = dataBag.item.Count; j >= 1; j--) {
						dataBag.RemoveItemByOrder(j);
					}
					break;
				} else if (outItemId == -100) {
					Debug.Log("clear all except crystal");
					for (int j = dataBag.item.Count; j >= 1; j--) {
						if (dataBag.item[j - 1].id > 9) {
							dataBag.RemoveItemByOrder(j);
						}
					}
					break;
				} else if (outItemId == -5) {
					Debug.Log("hide panel");
					isStoryModePanelOn = false;
					AddSystemOrderFunction(SystemFunctionType.hidePlayingUIItemAndMission);
				}
			}
		}
		// Positive ids are added to the bag; a position 1 to 16 means success. A failed add with a
		// success branch schedules an automatic jump there. Without one, a bag-full notice is
		// shown and the rest is skipped. Non-positive codes adjust bag exp (-2) or energy (-3), or
		// show the panel (-5).
		if (current_mss.putInItemIdList.Count > 0) {
			for (int i = 1; i <= current_mss.putInItemIdList[0].Count; i++) {
				int inItemId = current_mss.putInItemIdList[0][i - 1];
				if (inItemId > 0) {
					COItemBoard.IsInPutInProtect = false;
					int positionId = dataBag.AddItemBySystem(inItemId, current_mss.putInItemLvList[0][i - 1]);
					if (positionId >= 1 && positionId <= 16) {
						continue;
					}
					if (current_mss.toPart[0].x > 0) {
						justEndOfPart = true;
						current_mss.autoJumpTo = current_mss.toPart[0];
						current_mss.canAutoJump = true;
						continue;
					}
					SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(
						SentenceBank.GetStr("bag_has_full_failed_to_put_in", "", ""),
						39,
						new Color(0.7f, 0.2f, 0.2f),
						new Vector3(0f, -100f, 0f),
						"",
						0.5f,
						false,
						0
					));
					break;
				}
				if (inItemId == -2) {
					dataBag.BagExp += current_mss.putInItemLvList[0][i - 1];
					AddSystemOrderFunction(SystemFunctionType.updateBagValues);
				} else if (inItemId == -3) {
					dataBag.BagEnergy += current_mss.putInItemLvList[0][i - 1];
					AddSystemOrderFunction(SystemFunctionType.updateBagValues);
				} else if (inItemId == -5) {
					isStoryModePanelOn = true;
					AddSystemOrderFunction(SystemFunctionType.showPlayingUIItemAndMission);
				}
			}
		}
		if (current_mss.sentenceType == 1 || current_mss.sentenceType == 2 || current_mss.sentenceType == 5) {
			hasSwitchedPlayingBack = false;
		}
		// Types 1 and 5 use the story scene when the story panel is on, otherwise the playing
		// scene. Leaving the story scene requests the transition and an instant day/night update.
		if (current_mss.sentenceType == 1 || current_mss.sentenceType == 5) {
			if (isStoryModePanelOn) {
				GameStatus.CurrentSceneState = SceneState.playing_story;
				nextStoryState = SceneState.playing_story;
			} else {
				GameStatus.CurrentSceneState = SceneState.playing;
				nextStoryState = SceneState.playing;
				if (currentStoryState == SceneState.playing_story) {
					toChangeFromStoryToPlaying = true;
					newDayNightTime = current_mss.targetDayNightTime;
					instantTimeChange = true;
				}
			}
		} else if (current_mss.sentenceType == 2) {
			if (isStoryModePanelOn) {
				GameStatus.CurrentSceneState = SceneState.playing_story;
				nextStoryState = SceneState.playing_story;
			} else {
				GameStatus.CurrentSceneState = SceneState.playing;
				nextStoryState = SceneState.playing;
				if (currentStoryState == SceneState.playing_story) {
					toChangeFromStoryToPlaying = true;
				}
			}
			// diaBoxType 1 shows a plain box. Type 2 builds one choice per jump entry, and each
			// choice queues jumpToSentence with timeline, big knot, small knot, unlock type and
			// unlock value.
			if (current_mss.diaBoxType == 1) {
				COMsgbox.newMsgBoxList.Add(new MsgBox(current_mss.speaker, current_mss.Sentence, SystemFunctionType.none));
			} else if (current_mss.diaBoxType == 2) {
				List<string> choiceStrList = new List<string>();
				List<SystemOrderFunctionUnit> choiceFunList = new List<SystemOrderFunctionUnit>();
				for (int i = 1; i <= current_mss.diaBox2JumpList.Count; i++) {
					DiaBox2JumpData jumpData = current_mss.diaBox2JumpList[i - 1];
					choiceStrList.Add(jumpData.sentence);
					choiceFunList.Add(new SystemOrderFunctionUnit(SystemFunctionType.jumpToSentence, new int[] { jumpData.timeLineId, jumpData.bigKnotId, jumpData.smallKnotId, jumpData.unlockType, jumpData.unlockValue }));
				}
				COMsgbox.newMsgBoxList.Add(new MsgBox(current_mss.speaker, choiceStrList, choiceFunList));
			}
		} else if (current_mss.sentenceType == 3) {
			// Type 3 always uses the story scene. A full transition is requested when coming from
			// the playing scene or when the background id (diaBoxType) changed; otherwise the
			// story continues in place.
			GameStatus.CurrentSceneState = SceneState.playing_story;
			nextStoryState = SceneState.playing_story;
			if (currentStoryState == SceneState.playing || preStoryBackId != current_mss.diaBoxType) {
				toChangeFromPlayingToStory = true;
				toContinueStory = false;
			} else {
				toContinueStory = true;
			}
			showParagraphTime = 0f;
			preStoryBackId = current_mss.diaBoxType;
		} else if (current_mss.sentenceType == 4) {
			if (isStoryModePanelOn) {
				GameStatus.CurrentSceneState = SceneState.playing_story;
				nextStoryState = SceneState.playing_story;
			} else {
				GameStatus.CurrentSceneState = SceneState.playing;
				nextStoryState = SceneState.playing;
				if (currentStoryState == SceneState.playing_story) {
					toChangeFromStoryToPlaying = true;
				}
			}
			// Type 4 registers the sentence as a pending mission and may turn on put-in
			// protection.
			ChangeMissionList(current_mss, 0);
			CheckIsInPutInProtect();
		}
		// Updated only here, so the comparisons above saw the previous sentence's state.
		currentStoryState = nextStoryState;
		if (current_mss.isEndOfKnot) {
			storyCompleteState.SetCompleteValue(currentStoryTimeLine, currentStoryKnot, 1);
			CheckForNewKnotLockStatus();
		}
		// Auto-saves to slot 0 only in knots with ending type 0 or 4, and only after more than
		// three history entries.
		if (CanSave) {
			int endingType = MapDataLib.storyKnots.endingType[current_mss.timeLineId - 1][current_mss.knotId - 1];
			if ((endingType == 0 || endingType == 4) && historySentenceList.Count > 3) {
				SaveSlot(0);
			}
		}
		CheckHigherKnotSlot();
		CheckSystemActionInSentence();
		// Marking the sentence ready comes last, after the knot slot and any sentence system
		// function have been handled.
		currentSentenceState = SentenceState.readyToStart;
	}
	/// <summary>
	/// The first entry is the function id and the rest are its coefficients; an id of 0 or below
	/// means none. For example, [12, 3, 4] queues function 12 with [3, 4].
	/// </summary>
	static void CheckSystemActionInSentence() {
		if (current_mss.systemFunctionIdList[0] <= 0) {
			return;
		}
		SystemFunctionType funType = (SystemFunctionType)current_mss.systemFunctionIdList[0];
		if (current_mss.systemFunctionIdList.Count > 1) {
			List<int> coefList = new List<int>();
			for (int i = 2; i <= current_mss.systemFunctionIdList.Count; i++) {
				coefList.Add(current_mss.systemFunctionIdList[i - 1]);
			}
			AddSystemOrderFunction(funType, coefList);
		} else {
			AddSystemOrderFunction(funType);
		}
	}
	/// <summary>
	/// Removes the first pending mission sharing the current waitMissionId and reports whether one
	/// was found.
	/// </summary>
	static bool CurrentMMSIsInMission() {
		for (int i = 1; i <= toShowMissionList.Count; i++) {
			if (current_mss.waitMissionId == toShowMissionList[i - 1].waitMissionId) {
				toShowMissionList.RemoveAt(i - 1);
				missionListChanged = true;
				return true;
			}
		}
		return false;
	}
	/// <summary>
	/// Success jumps to toPart[0] and clears throws when the check was a throw check; failure jumps
	/// to toPart[1]. A matching pending mission is removed and flagged for the success or failure
	/// display.
	/// </summary>
	static void CheckCurrentMMSJumpAndMissionDisplayState(MapStorySentence mss, bool isYes, bool isThrownItem) {
		if (isYes) {
			if (CurrentMMSIsInMission()) {
				missionCheckedToShow = true;
			}
			StoryJumpTo(current_mss.toPart[0].x, current_mss.toPart[0].y, current_mss.toPart[0].z, false);
			if (isThrownItem) {
				manualThrowOutItem.Clear();
			}
		} else {
			if (CurrentMMSIsInMission()) {
				missionFailedToShow = true;
			}
			StoryJumpTo(current_mss.toPart[1].x, current_mss.toPart[1].y, current_mss.toPart[1].z, false);
		}
	}
	/// <summary>
	/// A sentence branches when it has a success target and either an item condition or a throw
	/// condition.
	/// </summary>
	public static bool HasSwitch {
		get {
			return current_mss.toPart[0].x > 0 && (current_mss.caseItemIdList.Count > 0 || current_mss.getOutItemIdList.Count > 0);
		}
	}
	/// <summary>
	/// The item condition is checked before the throw condition, and StartNewSentence always runs
	/// afterwards.
	/// </summary>
	public static void CheckSwitchCase() {
		Debug.Log("count = " + current_mss.caseItemIdList.Count);
		if (current_mss.caseItemIdList.Count > 0 && current_mss.toPart[0].x > 0) {
			CheckCurrentMMSJumpAndMissionDisplayState(current_mss, dataBag.HasItemGroupByOr(current_mss.caseItemIdList, current_mss.caseItemLvList) > 0, false);
		} else if (current_mss.getOutItemIdList.Count > 0 && current_mss.toPart[0].x > 0) {
			CheckCurrentMMSJumpAndMissionDisplayState(current_mss, HasThrownLegalItemOrList(current_mss.getOutItemIdList, current_mss.getOutItemLvList), true);
		}
		StartNewSentence();
	}
	/// <summary>
	/// Always lands on sentence 1 of the part and marks the knot reached. Day/night changes at once
	/// only when asked, using the target's first sentence.
	/// </summary>
	public static void StoryJumpTo(int timeLineId, int knotId, int smallPartId, bool instantChangeTime = false) {
		currentStoryTimeLine = timeLineId;
		currentStoryKnot = knotId;
		currentStoryPartSmall = smallPartId;
		currentSentenceId = 1;
		storyCompleteState.SetReachValue(timeLineId, knotId, 1);
		if (instantChangeTime) {
			newDayNightTime = MapStory.GetSentence(timeLineId, knotId, smallPartId, 1).targetDayNightTime;
			instantTimeChange = true;
		}
	}
	/// <summary>
	/// Moves to the first mission found from the given position, applies its day/night at once, and
	/// does not mark any knot reached.
	/// </summary>
	public static void StoryJumpToAndSkipToSwitchMission(int timeLineId, int knotId, int smallPartId, int sentenceId = 1) {
		SentencePosition firstMission = MapStory.GetFirstMissionPosition(timeLineId, knotId, smallPartId, sentenceId);
		currentStoryTimeLine = firstMission.timeLineId;
		currentStoryKnot = firstMission.knotId;
		currentStoryPartSmall = firstMission.smallPartId;
		currentSentenceId = firstMission.sentenceId;
		newDayNightTime = MapStory.GetSentence(firstMission.timeLineId, firstMission.knotId, firstMission.smallPartId, firstMission.sentenceId).targetDayNightTime;
		instantTimeChange = true;
	}
	/// <summary>
	/// Replaces $BagLv with the bag level. Each bag item's $ItemLv&lt;id&gt; is replaced with its
	/// highest level. The lookahead stops key $ItemLv1 from matching inside $ItemLv12, so with
	/// items 1 and 12 each placeholder gets its own value. Placeholders for items not in the bag
	/// stay as written.
	/// </summary>
	public static string ReplaceSentence(string rawSentence) {
		string str1 = rawSentence;
		if (str1.Contains("$BagLv")) {
			str1 = str1.Replace("$BagLv", dataBag.bagLevel.ToString());
		}
		if (str1.Contains("$ItemLv")) {
			for (int i = 1; i <= dataBag.item.Count; i++) {
				string itemKey = "$ItemLv" + dataBag.item[i - 1].id;
				if (str1.Contains(itemKey)) {
					str1 = System.Text.RegularExpressions.Regex.Replace(str1, System.Text.RegularExpressions.Regex.Escape(itemKey) + "(?![0-9])", dataBag.GetItemMaxLv(dataBag.item[i - 1].id).ToString());
				}
			}
		}
		return str1;
	}
	/// <summary>
	/// Only turns protection on; StartNewSentence turns it off when it puts items into the bag.
	/// </summary>
	public static void CheckIsInPutInProtect() {
		if (current_mss.ContainCaseItemId(-4)) {
			COItemBoard.IsInPutInProtect = true;
		}
	}
	/// <summary>
	/// Fills the shop with 14 items using the bag's shop item id and a level from 1 to ShopMaxLv
	/// inclusive, since the integer Random.Range excludes its upper bound.
	/// </summary>
	public static void GenerateShopItem() {
		shop.item.Clear();
		for (int i = 1; i <= 14; i++) {
			int itemId = dataBag.GetShopItemId;
			int itemLv = Random.Range(1, dataBag.ShopMaxLv + 1);
			shop.AddNewItem(itemId, itemLv, 0);
		}
	}
	public static void GenerateShopItem(int id, int lv) {
		shop.item.Clear();
		for (int i = 1; i <= 14; i++) {
			shop.AddNewItem(id, lv, 0);
		}
	}
	public static void GenerateBagItem(int id, int lv, int leftMoney) {
		dataBag.item.Clear();
		for (int i = 1; i <= 16; i++) {
			dataBag.AddNewItem(id, lv, 0);
		}
		dataBag.money = leftMoney;
	}
	/// <summary>
	/// Returns 1 when sold and 0 otherwise. A shop holding 16 items refuses positive-priced sales.
	/// A negative price is a fee the bag's money must cover.
	/// </summary>
	public static int TrySellItem(int positionId) {
		int orderId = dataBag.GetItemOrderId(positionId);
		if (orderId <= 0) {
			Debug.Log("no item here");
			return 0;
		}
		if (shop.item.Count >= 16 && dataBag.item[orderId - 1].SellPrice > 0) {
			SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(
				SentenceBank.GetStr("abyss_refuse_sell", "", ""),
				32,
				new Color(0.7f, 0.2f, 0.2f),
				new Vector3(0f, -100f, 0f),
				"",
				0.5f,
				false,
				0
			));
			return 0;
		}
		if (dataBag.item[orderId - 1].SellPrice < 0) {
			if (dataBag.money >= -dataBag.item[orderId - 1].SellPrice) {
				SellItem(orderId);
				return 1;
			}
			SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(
				SentenceBank.GetStr("abyss_not_enough_money3", "", ""),
				32,
				new Color(0.7f, 0.2f, 0.2f),
				new Vector3(0f, 100f, 0f),
				"",
				0.5f,
				false,
				0
			));
			return 0;
		}
		SellItem(orderId);
		return 1;
	}
	/// <summary>
	/// Reads the item before RemoveItemByOrder at the end, because oId is only valid until then.
	/// Only positive-priced items go to the shop. A money total pushed above 999999999, or wrapped
	/// below 0, is set to 999999999.
	/// </summary>
	public static void SellItem(int oId) {
		int sellPrice = dataBag.item[oId - 1].SellPrice;
		dataBag.money += sellPrice;
		if (sellPrice > 0) {
			shop.AddNewItem(dataBag.item[oId - 1].id, dataBag.item[oId - 1].lv, dataBag.item[oId - 1].exp);
			if (dataBag.money > 999999999 || dataBag.money < 0) {
				dataBag.money = 999999999;
			}
		}
		string bulletStr;
		float bulletY;
		if (dataBag.item[oId - 1].id <= 9) {
			bulletStr = SentenceBank.GetStr("abyss_shop_buy_crystal", "", "");
			bulletY = -100f;
		} else if (sellPrice < 0) {
			bulletStr = SentenceBank.GetStr("abyss_shop_complete_clean", "", "");
			bulletY = 100f;
		} else {
			bulletStr = SentenceBank.GetStr("abyss_complete_trade", "", "");
			bulletY = -100f;
		}
		SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(
			bulletStr,
			32,
			new Color(0.7f, 0.2f, 0.2f),
			new Vector3(0f, bulletY, 0f),
			"",
			0.5f,
			false,
			0
		));
		dataBag.RemoveItemByOrder(oId);
	}
	/// <summary>
	/// A full bag of 16 is checked before the item lookup. The price is deducted before BuyItem
	/// moves the item.
	/// </summary>
	public static int TryBuyItem(int positionId) {
		if (dataBag.item.Count >= 16) {
			SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(
				SentenceBank.GetStr("bag_has_full", "", ""),
				32,
				new Color(0.7f, 0.2f, 0.2f),
				new Vector3(0f, -100f, 0f),
				"",
				0.5f,
				false,
				0
			));
			return 0;
		}
		int orderId = shop.GetItemOrderId(positionId);
		if (orderId <= 0) {
			Debug.Log("no item here");
			return 0;
		}
		int price = shop.item[orderId - 1].Price;
		if (dataBag.money >= price) {
			dataBag.money -= price;
			BuyItem(orderId);
			return 1;
		}
		COMsgbox.newMsgBoxList.Add(new MsgBox("……", SentenceBank.GetStr("abyss_not_enough_money", "", ""), SystemFunctionType.none));
		return 0;
	}
	/// <summary>
	/// Copies id, level and exp into the bag and then removes the shop entry.
	/// </summary>
	public static void BuyItem(int oId) {
		dataBag.AddNewItem(shop.item[oId - 1].id, shop.item[oId - 1].lv, shop.item[oId - 1].exp);
		shop.RemoveItemByOrder(oId);
		SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(
			SentenceBank.GetStr("abyss_complete_trade", "", ""),
			32,
			new Color(0.7f, 0.2f, 0.2f),
			new Vector3(0f, -100f, 0f),
			"",
			0.5f,
			false,
			0
		));
	}

	/// <summary>
	/// Set from defaultReadSpeed by SwitchDefaultReadSpeed and by slot loading; read through
	/// RealReadRushPower.
	/// </summary>
	public static float playerReadRushPower = 0f;
	/// <summary>
	/// Expected to sit in one of three bands around 0, 0.025 and 0.05; the getters above treat
	/// other values separately.
	/// </summary>
	public static float defaultReadSpeed = 0.025f;
	//是否正在手动播放剧情
	public static bool isManualRead = true;

	/// <summary>
	/// The manual-read choice that StartNewSentence restores when speed skip ends.
	/// </summary>
	public static bool preIsManualReadState = true;
	public static bool hasClickManualComplete = false;
	public static bool toCompleteBubbleInManual = false;
	public static List<int> cheatCodeList = new List<int>();

	/// <summary>
	/// When either flag is set, CheckNewRecord skips ranking outside the editor.
	/// </summary>
	public static bool abyssHasCheat = false;
	public static bool abyssHasCheat2 = false;

	/// <summary>
	/// The bag and the shop share the DataBag type; the shop holds up to 16 items for the sell
	/// check.
	/// </summary>
	public static DataBag dataBag = new DataBag();
	public static DataBag shop = new DataBag();
	public static float energyRecoverCD = 0f;
	public static float[] autoForgeCD = new float[4];
	public static float autoSaveCD = 0f;
	public static ItemInfoPanelState itemInfoPanelState = ItemInfoPanelState.normal;
	public static int targetForgeLv = 1;
	public static int targetDissolveLv = 0;
	public static float currentPlayingDragTime = 0f;
	/// <summary>
	/// Story position fields are 1-based and used directly as indices by MapStory.GetSentence.
	/// </summary>
	public static int currentStoryTimeLine = 1;
	public static int currentStoryKnot = 1;
	public static int currentStoryPartSmall = 1;
	public static int currentSentenceId = 1;
	public static SentenceState currentSentenceState = SentenceState.readyToStart;
	public static float currentSentenceTime = 0f;
	public static float textFlowTime = 0f;
	public static bool justEndOfPart = false;
	public static float showParagraphTime = 0f;
	public static Vector3Int tempJumpFrom = Vector3Int.zero;
	/// <summary>
	/// Pending missions; new ones are always appended by ChangeMissionList.
	/// </summary>
	public static List<MapStorySentence> toShowMissionList = new List<MapStorySentence>();
	public static List<MapStorySentence> toShowSpeakList = new List<MapStorySentence>();
	public static SceneState currentStoryState = SceneState.playing;
	public static SceneState nextStoryState = SceneState.playing;
	public static int preStoryBackId = 0;
	public static bool toChangeFromPlayingToStory = false;
	public static bool toChangeFromStoryToPlaying = false;
	public static bool toContinueStory = false;
	public static bool missionListChanged = false;
	public static bool missionCheckedToShow = false;
	public static bool missionFailedToShow = false;
	public static bool hasCompleteMissionShowing = false;
	/// <summary>
	/// Single countdown shared by all pending missions; 1e8 or more means no time limit.
	/// </summary>
	public static float missionCompleteCheckCD = 0f;
	public static int ToConfirmThrowItemOrderId = 0;
	/// <summary>
	/// Thrown items as (id, level); HasThrownLegalItem matches on id with a level at or above the
	/// required one.
	/// </summary>
	public static List<Vector2Int> manualThrowOutItem = new List<Vector2Int>();
	public static int lastProtectDissolveValue = 0;
	public static bool lastProtectDissolveWarned = false;
	public static List<Vector2Int> systemPutInItemIdList = new List<Vector2Int>();
	public static List<Vector2Int> systemGetOutItemIdList = new List<Vector2Int>();
	public static bool[] itemIconIsMoving = new bool[16];
	public static int newDayNightTime = 0;
	public static int oldDayNightTime = 0;
	public static int currentDayNightTime = 0;
	public static bool instantTimeChange = false;
	/// <summary>
	/// -99999 means no time is restored; LoadProgressSlotStr sets a real value for StartNewSentence
	/// to consume.
	/// </summary>
	public static float slotSaved_waitSentenceCD = -99999f;
	/// <summary>
	/// Queue of pending system functions, filled in call order by AddSystemOrderFunction.
	/// </summary>
	public static List<SystemOrderFunctionUnit> systemOrderFunctionList = new List<SystemOrderFunctionUnit>();
	public static bool isSystemOrderFunctionOn = false;
	public static float isSystemOrderFunctionOnTime = 0f;
	public static bool dissolveUntilTargetLv = false;
	public static bool isStoryModePanelOn = false;
	public static bool isHidingPanel = false;
	public static int returnTargetOrderId = 1;
	public static int returnTargetPositionId = 1;
	public static int returnToItemId = 10;
	public static int returnToCrystalId = 1;
	public static string userId = "";
	public static bool HasCompleteSurvey = false;
	public static float totalPlayingTime = 0f;
	public static float currentRoundPlayingTime = 0f;
	public static float totalAbyssPlayingTime = 0f;
	public static float currentAbyssRoundResultTime = 0f;
	public static bool readWrongStory = false;
	public static string checkString = "";
	/// <summary>
	/// Bounded by MaxHistorySentence; HistorySentenceParagraph renders it.
	/// </summary>
	static List<HistorySentence> historySentenceList = new List<HistorySentence>();
	public static bool hasSwitchedPlayingBack = false;
	/// <summary>
	/// Copies of the last six sentences, kept by StartNewSentence.
	/// </summary>
	public static List<MapStorySentence> mssHistoryList = new List<MapStorySentence>();
}
