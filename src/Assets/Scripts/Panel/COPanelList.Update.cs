/*
 * Runs the main panel's setup and its per-frame game loop. Start caches UI components from the
 * serialized GameObjects, records the positions that animations use as start and end points, and
 * hides overlays by setting their scale to zero. Update waits until every load flag is set, then
 * initializes the shop and bag boards once and shows the title. After that, each frame it
 * accumulates play time, limits click rate and sends work to per-state routines chosen by
 * GameStatus.CurrentSceneState and CurrentPlayMode. The timed bag effects share one pattern: they
 * add to a cooldown in GameSlot and, once past an interval, subtract that interval so any overflow
 * carries into the next cycle.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public partial class COPanelList : MonoBehaviour
{
	/// <summary>
	/// Fills the cached component fields that Update and the helper routines read. It also sets
	/// GameStatus.hasLoadDisplay, which is one of the five flags Update needs before it will
	/// initialize the boards, so Update cannot reach that initialization until Start has run.
	/// </summary>
	private void Start()
	{
		this.imageCurtain = this.curtain.GetComponent<Image>();
		this.btn_newGame_startPosition = this.btn_newGame.transform.localPosition;
		this.readRushHintText = this.readRushHint.GetComponent<Text>();
		this.btnReadModeText = this.btnReadMode.GetComponent<Text>();
		this.missionCountDownTimeText = this.missionCountDownTime.GetComponent<Text>();
		this.endingListMoreInfoBtnPositionBeforeZoom = this.endingListMoreInfoBtn.transform.localPosition;
		// Puts the zooming ending tree into a static field, where code without a reference to this
		// panel can reach it.
		COZoomingEndingTree.tree = this.zoomingEndingTree;
		// The loops use 1-based counters and index with i - 1. Here otherModePanelHidePosition
		// needs at least as many entries as otherModePanel, or indexing throws.
		for (int i = 1; i <= this.otherModePanel.Count; i++)
		{
			this.otherModePanel[i - 1].transform.localPosition = this.otherModePanelHidePosition[i - 1];
		}
		this.otherModeExitBack.transform.localScale = Vector3.zero;
		// The fixed bound of 6 means bubbleArray and bubbleUnitArray must each hold at least six
		// slots.
		for (int i = 1; i <= 6; i++)
		{
			this.bubbleArray[i - 1] = null;
			this.bubbleUnitArray[i - 1] = null;
		}
		// The parse result is ignored, so a malformed colour string gives no error here.
		ColorUtility.TryParseHtmlString(this.std_color_str_1, out this.std_color_1);
		ColorUtility.TryParseHtmlString(this.std_color_str_2, out this.std_color_2);
		for (int i = 1; i <= 3; i++)
		{
			this.btn_combine_mode_image[i - 1] = this.btn_combine_mode[i - 1].GetComponent<Image>();
			this.btn_combine_mode_str_text[i - 1] = this.btn_combine_mode_str[i - 1].GetComponent<Text>();
		}
		// This is called only after the combine-mode Image and Text caches above are filled, so
		// any of those caches it reads are already set.
		this.SwitchCombineMode(2);
		this.shopTotalPanel.transform.localScale = Vector3.zero;
		for (int i = 1; i <= 2; i++)
		{
			this.shopBtnImage[i - 1] = this.shopBtn[i - 1].GetComponent<Image>();
			this.shopBtnIconImage[i - 1] = this.shopBtnIcon[i - 1].GetComponent<Image>();
			this.shopBtnStrText[i - 1] = this.shopBtnStr[i - 1].GetComponent<Text>();
		}
		this.shopItemNameStrText = this.shopItemNameStr.GetComponent<Text>();
		this.shopItemPriceStrText = this.shopItemPriceStr.GetComponent<Text>();
		this.shopItemDescStrText = this.shopItemDescStr.GetComponent<Text>();
		this.shopItemConfirmStrText = this.shopItemConfirmStr.GetComponent<Text>();
		this.shopMoneyStrText = this.shopMoneyStr.GetComponent<Text>();
		this.abyssShopCursorImage = this.abyssShopCursor.GetComponent<Image>();
		this.saveLoadExitBtn.transform.localScale = Vector3.zero;
		this.saveLoadTitleStartPosition = this.saveLoadTitle.transform.localPosition;
		// Unlike the start position, which comes from the scene, the title's end position is a
		// fixed point.
		this.saveLoadTitleEndPosition = new Vector3(0f, 430f, 0f);
		this.saveLoadTitleStrText = this.saveLoadTitleStr.GetComponent<Text>();
		// Each of the 8 slots keeps its y and slides to x = 0. The save layout is the load layout
		// shifted up by 50. Example: a slot at (300, -100) gives load end (0, -100), save start
		// (300, -50) and save end (0, -50).
		for (int i = 1; i <= 8; i++)
		{
			this.btnLoadSlotStartPosition[i - 1] = this.btnSaveLoadSlot[i - 1].transform.localPosition;
			this.btnLoadSlotEndPosition[i - 1] = new Vector3(0f, this.btnSaveLoadSlot[i - 1].transform.localPosition.y, 0f);
			this.btnSaveSlotStartPosition[i - 1] = new Vector3(this.btnLoadSlotStartPosition[i - 1].x, this.btnLoadSlotStartPosition[i - 1].y + 50f, 0f);
			this.btnSaveSlotEndPosition[i - 1] = new Vector3(0f, this.btnLoadSlotStartPosition[i - 1].y + 50f, 0f);
		}
		// Only seven brief and id texts are cached, so these arrays need seven entries, not eight.
		for (int i = 1; i <= 7; i++)
		{
			this.btnSaveLoadSlotBriefText[i - 1] = this.btnSaveLoadSlotBrief[i - 1].GetComponent<Text>();
			this.btnSaveLoadSlotIdText[i - 1] = this.btnSaveLoadSlotId[i - 1].GetComponent<Text>();
		}
		this.saveSlotPageStrText = this.saveSlotPageStr.GetComponent<Text>();
		this.saveAndLoadWhiteMaskImage = this.saveAndLoadWhiteMask.GetComponent<Image>();
		this.pauseBack.transform.localScale = Vector3.zero;
		this.pauseBackImage = this.pauseBack.GetComponent<Image>();
		this.pauseBackImage.color = new Color(0f, 0f, 0f, 0f);
		for (int i = 1; i <= 7; i++)
		{
			this.btnsPausePosition[i - 1] = this.btnsPause[i - 1].transform.localPosition;
		}
		// Called after btnsPausePosition is filled from the scene, so the reset has recorded
		// positions to work from.
		this.ResetPauseBtnsPosition(0);
		this.defaultReadSpeedStrText = this.defaultReadSpeedStr.GetComponent<Text>();
		this.pause_abyss_back.transform.localScale = Vector3.zero;
		this.pause_abyss_back_image = this.pause_abyss_back.GetComponent<Image>();
		this.pause_abyss_back_image.color = new Color(0f, 0f, 0f, 0f);
		for (int i = 1; i <= 3; i++)
		{
			this.btnsAbyssPausePosition[i - 1] = this.btnsAbyssPause[i - 1].transform.localPosition;
		}
		// Same order as the pause buttons: record the abyss pause button positions first, then
		// reset them.
		this.ResetAbyssPauseBtnsPosition(0);
		this.historySentencePara.transform.localPosition = new Vector3(-3f, -386.4f, 0f);
		this.historySentenceParaText = this.historySentencePara.GetComponent<Text>();
		this.appVersionInHistoryLayerText = this.appVersionInHistoryLayer.GetComponent<Text>();
		this.historySentenceLayer.transform.localScale = Vector3.zero;
		// Zero X scale with Y kept at 1 collapses the backing horizontally. Update treats an X
		// scale below 0.02 as closed before it checks the mission display.
		this.storyParagraphBackBack.transform.localScale = new Vector3(0f, 1f, 1f);
		// The first backing prefab is cloned under storyParagraphBackLayer, and storyParaBack
		// holds that clone.
		this.storyParaBack = UnityEngine.Object.Instantiate<GameObject>(this.storyParaBackPrefab[0], this.storyParagraphBackLayer.transform);
		this.storyParagraphStrText = this.storyParagraphStr.GetComponent<Text>();
		this.storyParagraphTitleStrText = this.storyParagraphTitleStr.GetComponent<Text>();
		this.storyParagraphStrText.text = "";
		this.storyParagraphTitleStrText.text = "";
		this.storyParagraphBackLayer.transform.localScale = new Vector3(0f, 1f, 1f);
		this.currentMissionText = this.currentMission.GetComponent<Text>();
		this.itemNameText = this.itemName.GetComponent<Text>();
		this.itemLevelText = this.itemLevel.GetComponent<Text>();
		this.itemDescText = this.itemDesc.GetComponent<Text>();
		this.itemProgressValueText = this.itemProgressValue.GetComponent<Text>();
		this.bagEnergyText = this.bagEnergyValue.GetComponent<Text>();
		this.bagExpText = this.bagExpValue.GetComponent<Text>();
		this.bagLvText = this.bagLv.GetComponent<Text>();
		// The auto-forge titles are parked far off to the side at x = 999. AutoCrystalForge moves
		// them over cells when a channel is active. autoForgeTitleText must be at least as long as
		// autoForgeTitle.
		for (int i = 1; i <= this.autoForgeTitle.Length; i++)
		{
			this.autoForgeTitle[i - 1].transform.localPosition = new Vector3(999f, 0f, 0f);
			this.autoForgeTitleText[i - 1] = this.autoForgeTitle[i - 1].GetComponent<Text>();
		}
		// dragHintText grows through Add, while dragHintBack is indexed directly, so dragHintBack
		// needs at least as many entries as dragHint.
		for (int j = 1; j <= this.dragHint.Count; j++)
		{
			this.dragHintText.Add(this.dragHint[j - 1].GetComponent<Text>());
			this.dragHintBack[j - 1].transform.localScale = Vector3.zero;
		}
		// Placeholder bag values are shown until real data is drawn. The bars start collapsed at
		// zero X scale.
		this.bagEnergyText.text = "100/100";
		this.bagExpText.text = "0/50";
		this.bagEnergyBar.transform.localScale = new Vector3(0f, 1f, 1f);
		this.bagExpBar.transform.localScale = new Vector3(0f, 1f, 1f);
		this.versionStrText = this.versionStr.GetComponent<Text>();
		GameStatus.hasLoadDisplay = true;
		this.playingPanelMissionShowPosition = this.playingPanelMission.transform.localPosition;
		this.playingPanelItemCellShowPosition = this.playingPanelItemCell.transform.localPosition;
		// Each hide position is its show position moved 540 units: the mission panel slides right
		// and the item cell slides left.
		this.playingPanelMissionHidePosition = this.playingPanelMissionShowPosition + new Vector3(540f, 0f, 0f);
		this.playingPanelItemCellHidePosition = this.playingPanelItemCellShowPosition + new Vector3(-540f, 0f, 0f);
		this.btnAutoForgeToEndStrText = this.btnAutoForgeToEndStr.GetComponent<Text>();
		this.btnAutoDissolveToEndStrText = this.btnAutoDissolveToEndStr.GetComponent<Text>();
		this.autoForgeTargetLvStrText = this.autoForgeTargetLvStr.GetComponent<InputField>();
		this.autoDissolveTargetLvStrText = this.autoDissolveTargetLvStr.GetComponent<InputField>();
		this.abyss_name_self_text = this.abyss_name_self.GetComponent<Text>();
		this.abyss_hp_self_text = this.abyss_hp_self.GetComponent<Text>();
		this.abyss_atk_self_text = this.abyss_atk_self.GetComponent<Text>();
		this.abyss_name_enemy_text = this.abyss_name_enemy.GetComponent<Text>();
		this.abyss_hp_enemy_text = this.abyss_hp_enemy.GetComponent<Text>();
		this.abyss_atk_enemy_text = this.abyss_atk_enemy.GetComponent<Text>();
		this.heroBodyImage = this.heroBody.GetComponent<Image>();
		this.enemyBodyImage = this.enemyBody.GetComponent<Image>();
		this.abyss_countDown_text = this.abyss_countDown.GetComponent<Text>();
		this.abyss_stageName_text = this.abyss_stageName.GetComponent<Text>();
		this.abyssSceneBackPicImage = this.abyssSceneBackPic.GetComponent<Image>();
		for (int i = 1; i <= 2; i++)
		{
			this.heroDebuffsLvText[i - 1] = this.heroDebuffsLv[i - 1].GetComponent<Text>();
			this.monsterDebuffsLvText[i - 1] = this.monsterDebuffsLv[i - 1].GetComponent<Text>();
			this.heroDebuffs[i - 1].transform.localScale = Vector3.zero;
			this.monsterDebuffs[i - 1].transform.localScale = Vector3.zero;
		}
		this.heroErosionDefLvText = this.heroErosionDefLv.GetComponent<Text>();
		this.monsterErosionDefLvText = this.monsterErosionDefLv.GetComponent<Text>();
		this.heroErosionDef.transform.localScale = Vector3.zero;
		this.monsterErosionDef.transform.localScale = Vector3.zero;
		for (int i = 1; i <= 3; i++)
		{
			this.heroBuffsLvText[i - 1] = this.heroBuffsLv[i - 1].GetComponent<Text>();
			this.monsterBuffsLvText[i - 1] = this.monsterBuffsLv[i - 1].GetComponent<Text>();
			this.heroBuffsIconImage[i - 1] = this.heroBuffsIcon[i - 1].GetComponent<Image>();
			this.monsterBuffsIconImage[i - 1] = this.monsterBuffsIcon[i - 1].GetComponent<Image>();
			this.heroBuffsBarImage[i - 1] = this.heroBuffsBar[i - 1].GetComponent<Image>();
			this.monsterBuffsBarImage[i - 1] = this.monsterBuffsBar[i - 1].GetComponent<Image>();
			this.heroBuffs[i - 1].transform.localScale = Vector3.zero;
			this.monsterBuffs[i - 1].transform.localScale = Vector3.zero;
		}
		this.abyss_hero_name_text = this.abyss_hero_name.GetComponent<Text>();
		this.abyss_hero_weapon_info_text = this.abyss_hero_weapon_info.GetComponent<Text>();
		this.abyss_hero_head_info_text = this.abyss_hero_head_info.GetComponent<Text>();
		this.abyss_hero_body_info_text = this.abyss_hero_body_info.GetComponent<Text>();
		this.abyss_hero_leg_info_text = this.abyss_hero_leg_info.GetComponent<Text>();
		this.abyss_hero_foot_info_text = this.abyss_hero_foot_info.GetComponent<Text>();
		this.abyss_hero_set_eat_alert_text = this.abyss_hero_set_eat_alert.GetComponent<Text>();
		this.abyss_hero_set_equip_alert_text = this.abyss_hero_set_equip_alert.GetComponent<Text>();
		this.abyss_hero_set_brief_window_text = this.abyss_hero_set_brief_window.GetComponent<Text>();
		this.abyss_hero_weapon_power_hint_text = this.abyss_hero_weapon_power_hint.GetComponent<Text>();
		this.abyss_roundTime_hint_text = this.abyss_roundTime_hint.GetComponent<Text>();
		this.abyssFightUISettingPageIdText = this.abyssFightUISettingPageId.GetComponent<Text>();
		this.abyssFightUISettingXText = this.abyssFightUISettingX.GetComponent<Text>();
		this.abyssFightUISettingYText = this.abyssFightUISettingY.GetComponent<Text>();
		this.abyssFightUISettingWidthText = this.abyssFightUISettingWidth.GetComponent<Text>();
		this.abyssFightUISettingHeightText = this.abyssFightUISettingHeight.GetComponent<Text>();
		this.surveyLayer.transform.localScale = Vector3.zero;
		this.surveyLayer.transform.localPosition = Vector3.zero;
		this.surveyQuestionText = this.surveyQuestion.GetComponent<Text>();
		this.surveyPageIdText = this.surveyPageId.GetComponent<Text>();
		for (int i = 1; i <= 9; i++)
		{
			this.surveyChoiceStrText[i - 1] = this.surveyChoiceStr[i - 1].GetComponent<Text>();
		}
		this.playingBackLayer_mask_image = this.playingBackLayer_mask.GetComponent<Image>();
		this.endingListScrollViewScrollRect = this.endingListScrollView.GetComponent<ScrollRect>();
		this.shousuText = this.shousu.GetComponent<Text>();
	}

	/// <summary>
	/// Update has two phases. Before loading completes, it waits for the five load flags and runs
	/// the one-time board setup. After that, it runs the game loop. The early returns below also
	/// skip the escape-key check at the end.
	/// </summary>
	private void Update()
	{
		// Runs every frame, even before loading, so floating text keeps animating on loading
		// screens.
		SuperTextBullet.Update();
		if (GameStatus.hasLoadAll)
		{
			GameSlot.totalPlayingTime += Time.deltaTime;
			GameSlot.currentRoundPlayingTime += Time.deltaTime;
			this.Cheat();
			this.CheckSystemOrderList();
			this.CheckSystemOrderListOnTime();
			// Each left click records Time.time. The list is capped at ShouSuTimeListMaxCount by
			// dropping the oldest entry, and ClickPerSecond is read from it.
			if (Input.GetMouseButtonDown(0))
			{
				GameSlot.shousu_time.Add(Time.time);
				if (GameSlot.shousu_time.Count > GameSlot.ShouSuTimeListMaxCount)
				{
					GameSlot.shousu_time.RemoveAt(0);
					// The clicks-per-second label is refreshed only on frames where the list was
					// trimmed, meaning once it has filled.
					this.shousuText.text = "每秒点击次数=" + GameSlot.ClickPerSecond;
				}
				if (GameSlot.ClickPerSecond >= GameSlot.MaxClickPerSecond)
				{
					Debug.Log("GameSlot.ClickPerSecond = " + GameSlot.ClickPerSecond);
					SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SentenceBank.GetStr("click_too_fast", "", ""), 30, new Color(0.7f, 0.2f, 0.2f), this.forgeErrorPosition + new Vector3(0f, 200f, 0f), "cps", 0.5f, true, 0));
					// Clicking too fast shows a warning and ends this frame's Update, so no state
					// logic or escape handling runs that frame.
					return;
				}
			}
			this.UpdatePrePositionCD();
			this.CheckCombineModePanelDisplay();
			// Drag time grows while the left button is held and goes back to zero on release. The
			// 0.1 second threshold below decides whether this counts as a drag.
			if (Input.GetMouseButton(0))
			{
				GameSlot.currentPlayingDragTime += Time.deltaTime;
			}
			else
			{
				GameSlot.currentPlayingDragTime = 0f;
			}
			// During the abyss start countdown, only the countdown runs this frame.
			if (GameStatus.CurrentSceneState == SceneState.abyss_start_count_down)
			{
				this.UpdateAbyssStartCountDown();
				return;
			}
			// Drag time is cleared in every state except playing, and whenever a message box is
			// open. As a result, isDragging below can only become true in the playing state with
			// no message box.
			if (GameStatus.CurrentSceneState != SceneState.playing || COMsgbox.IsMsgBoxOn)
			{
				GameSlot.currentPlayingDragTime = 0f;
			}
			if (GameStatus.CurrentSceneState == SceneState.playing || GameStatus.CurrentSceneState == SceneState.playing_infopanel || GameStatus.CurrentSceneState == SceneState.playing_story)
			{
				bool isShiftHeld = false;
				bool isDragging = false;
				// Slow motion starts when Left Shift is held on Windows, or when a drag has lasted
				// 0.1 s. A drag counts in abyss mode always, and in play mode only when the
				// current mss's IsAllFunctionClose is false.
				if (SystemInfo.operatingSystemFamily == OperatingSystemFamily.Windows && Input.GetKey(KeyCode.LeftShift))
				{
					isShiftHeld = true;
				}
				if (GameSlot.currentPlayingDragTime >= 0.1f)
				{
					if (GameStatus.CurrentPlayMode == PlayMode.abyss)
					{
						isDragging = true;
					}
					else if (GameStatus.CurrentPlayMode == PlayMode.play && !GameSlot.current_mss.IsAllFunctionClose)
					{
						isDragging = true;
					}
				}
				if (isShiftHeld || isDragging)
				{
					COWeather.isInSlowMotion = true;
				}
				else
				{
					COWeather.isInSlowMotion = false;
				}
				if (GameStatus.CurrentPlayMode == PlayMode.play)
				{
					this.CheckUIHintDisplay();
				}
				else if (GameStatus.CurrentPlayMode == PlayMode.abyss)
				{
					GameSlot.totalAbyssPlayingTime += Time.deltaTime;
					this.UpdateAbyssTimeHint();
					// The abyss round timer and fight step stop while a message box is open or a
					// drag is active, so dragging pauses the fight.
					if (!COMsgbox.IsMsgBoxOn && !isDragging)
					{
						GameSlot.dataBag.currentAbyssRoundTime += Time.deltaTime;
						this.UpdateAbyssFight();
					}
					// The S key acts on release. The shake check still runs every frame, including
					// while the fight is paused.
					if (Input.GetKeyUp(KeyCode.S))
					{
						this.TrySuckWaterWithOutShake();
					}
					this.CheckShakeSuckWater();
				}
				if (GameStatus.CurrentSceneState == SceneState.playing || GameStatus.CurrentSceneState == SceneState.playing_story)
				{
					if (!COMsgbox.IsMsgBoxOn)
					{
						if (GameStatus.canControl)
						{
							this.CheckBagCellClick();
						}
						// The passive effects below run only in the playing state and only while
						// not dragging. Potion generation and copying are also skipped while
						// COItemBoard.IsInPutInProtect is true.
						if (!isDragging)
						{
							if (GameStatus.CurrentSceneState == SceneState.playing)
							{
								this.EnergyRecover();
								this.AutoCrystalForge();
								if (!COItemBoard.IsInPutInProtect)
								{
									this.PotionGenerate();
									this.CopyItems();
								}
								this.AttackItem();
								if (GameStatus.CurrentPlayMode == PlayMode.play)
								{
									this.SwitchPlayingBack();
								}
							}
							if (GameStatus.CurrentPlayMode == PlayMode.play)
							{
								this.CheckMissionComplete();
								this.UpdateShowStorySpeak();
								this.CheckExitStoryParagraph();
								this.UpdateShowStoryParagraph();
								this.CheckEndingExitBtn();
							}
						}
					}
					// Numbers and bars update even while a message box is open.
					this.CheckNumAndBarChange();
				}
				else if (GameStatus.CurrentSceneState == SceneState.playing_infopanel)
				{
					if (!COMsgbox.IsMsgBoxOn)
					{
						this.CheckPanelBtnDisplay();
						if (GameStatus.CurrentPlayMode == PlayMode.play)
						{
							this.CheckMissionComplete();
						}
						if (GameSlot.IsOpenPanelRealTime)
						{
							this.EnergyRecover();
							this.AutoCrystalForge();
							this.PotionGenerate();
							this.CopyItems();
							this.AttackItem();
						}
					}
					this.CheckNumAndBarChange();
				}
			}
			// The mission display is checked in two cases: in playing, once the story backing has
			// collapsed below 0.02 X scale; or in playing_story, while the story mode panel is on.
			if ((GameStatus.CurrentSceneState == SceneState.playing && this.storyParagraphBackBack.transform.localScale.x < 0.02f) || (GameStatus.CurrentSceneState == SceneState.playing_story && GameSlot.isStoryModePanelOn))
			{
				this.CheckMissionDisplay();
			}
			if (GameStatus.CurrentSceneState == SceneState.abyss_shop_buy || GameStatus.CurrentSceneState == SceneState.abyss_shop_sell)
			{
				if (!COMsgbox.IsMsgBoxOn)
				{
					this.CheckShopCellClick();
				}
				this.UpdateShopCursor();
			}
			// Any state outside these five clears slow motion, so it cannot persist into menus or
			// other screens.
			if (GameStatus.CurrentSceneState != SceneState.playing && GameStatus.CurrentSceneState != SceneState.playing_infopanel && GameStatus.CurrentSceneState != SceneState.playing_story && GameStatus.CurrentSceneState != SceneState.abyss_hero_info_check_inplaying && GameStatus.CurrentSceneState != SceneState.playing_pause)
			{
				COWeather.isInSlowMotion = false;
			}
			this.CheckClear();
			this.CheckKeyboardZoomingEndingList();
			this.CheckMobileZoomingEndingList();
		}
		else if (GameStatus.hasLoadSlotData && GameStatus.hasLoadLanguage && GameStatus.hasLoadSound && GameStatus.hasLoadMapData && GameStatus.hasLoadDisplay)
		{
			this.shopBoardPanelCanvas = this.shopBoardPanel.GetComponent<COItemBoard>();
			this.shopBoardPanelCanvas.InitDataBoard(GameSlot.shop, COItemBoardType.shop);
			this.bagCellBoardCanvas = this.bagCellBoard.GetComponent<COItemBoard>();
			this.bagCellBoardCanvas.InitDataBoard(GameSlot.dataBag, COItemBoardType.bag);
			GameStatus.hasLoadAll = true;
			GameStatus.CurrentSceneState = SceneState.title;
			this.title.transform.localScale = new Vector3(1f, 1f, 1f);
			// The playing layer is hidden by zero X scale, the same way Start collapses other
			// panels.
			this.playing.transform.localScale = new Vector3(0f, 1f, 1f);
			this.CheckLayerNotHide();
			// When this flag is set, three error bullets are shown and music page 15 starts.
			if (LoadManager.isAllHeroOpenCheatOn)
			{
				TextBullet.printErrorInfoBullet("调试模式开启，不要发布此版本！", 80f);
				TextBullet.printErrorInfoBullet("调试模式开启，不要发布此版本！", 80f);
				TextBullet.printErrorInfoBullet("调试模式开启，不要发布此版本！", 80f);
				GameSound.NewMusicPage(15);
			}
			// Edit mode replaces the title state with the abyss UI setting state and opens its
			// choose-list panel.
			if (COPanelList.isEditModeOn)
			{
				this.abyss_chooseList_panel.transform.localPosition = Vector3.zero;
				this.abyss_chooseList_panel.transform.localScale = Vector3.one;
				GameStatus.CurrentSceneState = SceneState.abyss_choose_ui_setting;
				GameSound.NewMusicPage(1);
			}
		}
		// The escape check runs on loading frames too, but not on frames ended early by the click
		// limit or the countdown.
		if (!COMsgbox.IsMsgBoxOn)
		{
			this.CheckEscapeBtn();
		}
	}

	/// <summary>
	/// Counts stateReadyCDTime down, and uses stateReadyShowCount to limit which numbers appear.
	/// Trace starting from a count of 1: at 1.95 s it shows "2" (count 2), at 0.98 s it shows "1"
	/// (count 3), and at or below 0 s it ends. If the count is above 3 when time reaches zero, the
	/// state stays unchanged.
	/// </summary>
	private void UpdateAbyssStartCountDown()
	{
		GameStatus.stateReadyCDTime -= Time.deltaTime;
		if (GameStatus.stateReadyCDTime <= 0f)
		{
			if (GameStatus.stateReadyShowCount <= 3)
			{
				this.EndAbyssContinueCountDown();
				return;
			}
		}
		else if (GameStatus.stateReadyCDTime <= 1f)
		{
			if (GameStatus.stateReadyShowCount <= 2)
			{
				SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SuperTextBulletType.rise, SentenceBank.GetStr("ready_count_down", "$n", "1"), 32, new Color(0.7f, 0.2f, 0.2f), new Vector3(0f, -150f, 0f), "", 0.5f, false, 0));
				GameStatus.stateReadyShowCount++;
				return;
			}
		}
		else if (GameStatus.stateReadyCDTime <= 2f && GameStatus.stateReadyShowCount <= 1)
		{
			SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SuperTextBulletType.rise, SentenceBank.GetStr("ready_count_down", "$n", "2"), 32, new Color(0.7f, 0.2f, 0.2f), new Vector3(0f, -150f, 0f), "", 0.5f, false, 0));
			GameStatus.stateReadyShowCount++;
		}
	}

	/// <summary>
	/// Shows the start text, returns to the playing state and resets the show counter to 0 for the
	/// next countdown.
	/// </summary>
	private void EndAbyssContinueCountDown()
	{
		SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SuperTextBulletType.rise, SentenceBank.GetStr("ready_start", "", ""), 32, new Color(0.7f, 0.2f, 0.2f), new Vector3(0f, -150f, 0f), "", 0.5f, false, 0));
		GameStatus.CurrentSceneState = SceneState.playing;
		GameStatus.stateReadyShowCount = 0;
		Debug.Log("end count down1");
	}

	/// <summary>
	/// Runs two auto-forge channels, each with a 3 second interval. Channel 1 targets the cell of
	/// the first bag item, so the item list must not be empty. Channel 2 targets GetLeastLevelId,
	/// and a result of 0 hides its title and skips it. The cooldown grows only while
	/// IsRecoverByReadMode is true, adding deltaTime + RealReadRushPower each frame. At most one
	/// forge fires per channel per frame.
	/// </summary>
	private void AutoCrystalForge()
	{
		float autoForgeInterval = 3f;
		for (int i = 1; i <= 2; i++)
		{
			int totalAutoForge = GameSlot.dataBag.GetTotalAutoForge(i);
			if (totalAutoForge > 0)
			{
				int positionId = 0;
				int orderId = 0;
				if (i == 1)
				{
					positionId = GameSlot.dataBag.item[0].pId;
				}
				else if (i == 2)
				{
					positionId = GameSlot.dataBag.GetLeastLevelId();
					if (positionId == 0)
					{
						this.autoForgeTitle[i - 1].transform.localPosition = new Vector3(999f, 0f, 0f);
						continue;
					}
				}
				// The title floats 130 units above the cell center and bobs with cos(4t) * 6, so
				// its height moves between 124 and 136.
				this.autoForgeTitle[i - 1].transform.localPosition = this.bagCellBoardCanvas.cellCenterPosition[positionId - 1] + new Vector3(0f, 130f + Mathf.Cos(Time.time * 4f) * 6f, 0f);
				if (GameSlot.IsRecoverByReadMode)
				{
					GameSlot.autoForgeCD[i - 1] += Time.deltaTime + GameSlot.RealReadRushPower;
				}
				if (GameSlot.autoForgeCD[i - 1] >= autoForgeInterval)
				{
					// The interval is subtracted before the state check, so a tick that breaks out
					// below is used up without forging.
					GameSlot.autoForgeCD[i - 1] -= autoForgeInterval;
					orderId = GameSlot.dataBag.GetItemOrderId(positionId);
					int lv = GameSlot.dataBag.item[orderId - 1].lv;
					if (GameStatus.CurrentSceneState != SceneState.playing_infopanel && GameStatus.CurrentSceneState != SceneState.playing)
					{
						break;
					}
					// The level cap is bagLevel * 10. With bagLevel 2, an item at lv 20 only gets
					// its title marked as full level.
					if (lv >= GameSlot.dataBag.bagLevel * 10)
					{
						this.autoForgeTitleText[i - 1].text = SentenceBank.GetStr("auto", "", "") + "(" + SentenceBank.GetStr("fullLv", "", "") + ")";
						continue;
					}
					else
					{
						this.autoForgeTitleText[i - 1].text = SentenceBank.GetStr("auto", "", "");
						this.ItemAddProgress(positionId, totalAutoForge, true, false, false, -1, -1);
						GameSlot.dataBag.boardHasChanged[positionId - 1] = true;
					}
				}
			}
			else
			{
				// A channel with no auto-forge total is moved further away, to x = 9999.
				this.autoForgeTitle[i - 1].transform.localPosition = new Vector3(9999f, 0f, 0f);
			}
		}
	}

	/// <summary>
	/// Resets energyRecoverCD and adds 100 plus the bag's total recover bonus on every call. With a
	/// bonus of 20, that is 120 per call, with no cooldown gating it.
	/// </summary>
	private void EnergyRecover()
	{
		GameSlot.energyRecoverCD = 0f;
		int power = 100 + GameSlot.dataBag.GetTotalEnergyRecoverPlus();
		this.BagAddEnergy(power, false);
	}

	/// <summary>
	/// For each item with generatePotion, generateCD grows while IsRecoverByReadMode is true. When
	/// generateCD strictly exceeds MaxGenerateCD, the maximum is subtracted and item id 10 is
	/// created in the first empty cell, using the attribute's first value.
	/// </summary>
	private void PotionGenerate()
	{
		for (int i = 1; i <= GameSlot.dataBag.item.Count; i++)
		{
			if (GameSlot.dataBag.item[i - 1].AttriTypeList.Contains(AttributeType.generatePotion))
			{
				if (GameSlot.IsRecoverByReadMode)
				{
					GameSlot.dataBag.item[i - 1].generateCD += Time.deltaTime + GameSlot.RealReadRushPower;
				}
				if (GameSlot.dataBag.item[i - 1].generateCD > GameSlot.dataBag.item[i - 1].MaxGenerateCD)
				{
					GameSlot.dataBag.item[i - 1].generateCD -= GameSlot.dataBag.item[i - 1].MaxGenerateCD;
					int firstEmptyPosition = GameSlot.dataBag.GetFirstEmptyPosition();
					// When no cell is empty, the whole loop stops for this frame. The interval was
					// already subtracted, so that cycle produces nothing.
					if (firstEmptyPosition <= 0)
					{
						break;
					}
					this.CreateItem(10, firstEmptyPosition, GameSlot.dataBag.item[i - 1].GetValueByAttribute(AttributeType.generatePotion)[0], 0);
					// The new cell gets a protection window; see CellCoverProtect.
					this.CellCoverProtect(firstEmptyPosition, 1);
				}
			}
		}
	}

	/// <summary>
	/// Follows the same cooldown pattern as PotionGenerate, but creates a copy of
	/// GameSlot.dataBag.LastUnliveItemId in the first empty cell. Its level comes from the copyItem
	/// attribute's first value.
	/// </summary>
	private void CopyItems()
	{
		for (int i = 1; i <= GameSlot.dataBag.item.Count; i++)
		{
			if (GameSlot.dataBag.item[i - 1].AttriTypeList.Contains(AttributeType.copyItem))
			{
				if (GameSlot.IsRecoverByReadMode)
				{
					GameSlot.dataBag.item[i - 1].generateCD += Time.deltaTime + GameSlot.RealReadRushPower;
				}
				if (GameSlot.dataBag.item[i - 1].generateCD > GameSlot.dataBag.item[i - 1].MaxGenerateCD)
				{
					GameSlot.dataBag.item[i - 1].generateCD -= GameSlot.dataBag.item[i - 1].MaxGenerateCD;
					int firstEmptyPosition = GameSlot.dataBag.GetFirstEmptyPosition();
					if (firstEmptyPosition <= 0)
					{
						break;
					}
					this.CreateItem(GameSlot.dataBag.LastUnliveItemId, firstEmptyPosition, GameSlot.dataBag.item[i - 1].GetValueByAttribute(AttributeType.copyItem)[0], 0);
					this.CellCoverProtect(firstEmptyPosition, 1);
				}
			}
		}
	}

	/// <summary>
	/// Items with an attack attribute push negative progress onto a cell when their generateCD
	/// passes MaxGenerateCD. Because of the else-if, an item with both attack attributes acts only
	/// as the first kind.
	/// </summary>
	private void AttackItem()
	{
		for (int i = 1; i <= GameSlot.dataBag.item.Count; i++)
		{
			if (GameSlot.dataBag.item[i - 1].AttriTypeList.Contains(AttributeType.attack_unit_atk_value))
			{
				if (GameSlot.IsRecoverByReadMode)
				{
					GameSlot.dataBag.item[i - 1].generateCD += Time.deltaTime + GameSlot.RealReadRushPower;
				}
				if (GameSlot.dataBag.item[i - 1].generateCD > GameSlot.dataBag.item[i - 1].MaxGenerateCD)
				{
					GameSlot.dataBag.item[i - 1].generateCD -= GameSlot.dataBag.item[i - 1].MaxGenerateCD;
					int firstUnattackPid = GameSlot.dataBag.FirstUnattackPid;
					// The attack value is negated into progress. An attribute value of 15 calls
					// ItemAddProgress(pid, -15, ...) on the first unattacked cell.
					int forgeAtk = -1 * GameSlot.dataBag.item[i - 1].GetValueByAttribute(AttributeType.attack_unit_atk_value)[0];
					Debug.Log("attackPositionId = " + firstUnattackPid + ",forgeAtk=" + forgeAtk);
					this.ItemAddProgress(firstUnattackPid, forgeAtk, true, false, true, -1, -1);
					GameSlot.dataBag.boardHasChanged[firstUnattackPid - 1] = true;
				}
			}
			else if (GameSlot.dataBag.item[i - 1].AttriTypeList.Contains(AttributeType.attack_target_unit_atk_value))
			{
				if (GameSlot.IsRecoverByReadMode)
				{
					GameSlot.dataBag.item[i - 1].generateCD += Time.deltaTime + GameSlot.RealReadRushPower;
				}
				if (GameSlot.dataBag.item[i - 1].generateCD > GameSlot.dataBag.item[i - 1].MaxGenerateCD)
				{
					GameSlot.dataBag.item[i - 1].generateCD -= GameSlot.dataBag.item[i - 1].MaxGenerateCD;
					// For targeted attacks, value [1] selects the target and value [0] is the
					// attack strength. The resolved pid must be at least 1, because
					// boardHasChanged is indexed with pid - 1.
					int targetId = GameSlot.dataBag.item[i - 1].GetValueByAttribute(AttributeType.attack_target_unit_atk_value)[1];
					int targetAttackPid = GameSlot.dataBag.GetTargetAttackPid(targetId);
					int forgeAtk = -1 * GameSlot.dataBag.item[i - 1].GetValueByAttribute(AttributeType.attack_target_unit_atk_value)[0];
					this.ItemAddProgress(targetAttackPid, forgeAtk, true, false, true, -1, -1);
					GameSlot.dataBag.boardHasChanged[targetAttackPid - 1] = true;
				}
			}
		}
	}

	/// <summary>
	/// Gives a 1-based cell a fresh protection timer of 1 and a protection type, both stored on the
	/// bag board at index pId - 1.
	/// </summary>
	private void CellCoverProtect(int pId, int type = 1)
	{
		this.bagCellBoardCanvas.newGenerateCD[pId - 1] = 1f;
		this.bagCellBoardCanvas.cellProtectType[pId - 1] = type;
	}
}
