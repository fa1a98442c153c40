/// <summary>
/// Declares the game's enums: scene states, ids cast from story, item, hero and combine data, play
/// modes, animation kinds and small flags. Several enums give one value more than one name. Many
/// numbered values are read from data or saved as ints, so their numbers must stay as they are.
/// </summary>
public enum SceneState
{
	/// <summary>
	/// Values are implicit, from loading = 0 upward, so inserting a name renumbers every state
	/// after it.
	/// </summary>
	loading,
	loadingFailed,
	title,
	title_transing,
	title_modeList,
	title_loadlist,
	title_other_function,
	title_authorInfo,
	title_thankAuthor,
	title_date_limit_desc,
	volume_setting,
	transing,
	playing,
	playing_story,
	playing_chapter,
	playing_pause,
	playing_savelist,
	playing_loadlist,
	playing_infopanel,
	playing_historySentences,
	endinglist,
	endinglist_moreinfo,
	endinglist_search,
	endinglist_searching,
	positive_main,
	positive_QQGroup_pause,
	positive_forum_pause,
	abyss_choose,
	abyss_choose_ui_setting,
	abyss_hero_choosed,
	abyss_start_count_down,
	abyss_transing,
	abyss_hero_info_check_inplaying,
	abyss_shop_buy,
	abyss_shop_sell,
	abyss_layout_save,
	abyss_layout_load,
	abyss_ranking_list,
	abyss_ranking_list_detail,
	abyss_ranking_list_help,
	abyss_ranking_list_outside
}

// data ids: story column 8 and MyPolygonBtn.systemOrderId are cast to this (0 = no order)
public enum SystemFunctionType
{
	/// <summary>
	/// Read straight from data by cast, so a number with no name here still becomes a value and
	/// simply matches no case.
	/// </summary>
	none = 0,
	clearSlot = 1,
	updateBagValues = 2,
	autoDissolveUntilTargetLevel = 3,
	autoDissolveUntileTargetLevel_instantly = 4,
	forceUpdateAllItemIcon = 5,
	updateItemPanel = 6,
	updateSlotBrief = 7,
	advancedCrystalDissolveWarning = 8,
	forge = 9,
	confirmThrowItem = 10,
	cellCoverProtect = 11,
	abyssMonsterDropAfterTake = 12,
	showPlayingUIItemAndMission = 13,
	hidePlayingUIItemAndMission = 14,
	clearAllBubble = 15,
	closeInfoPanel = 16,
	saveSlot = 17,
	loadSlot = 18,
	StartGameFromKnot = 19,
	StartGameFromKnotAtSwitchMission = 20,
	jumpToSentence = 21,
	fromPlayingToEndingList = 22,
	openLoadMenuInTitle = 23,
	startNewAbyssGame = 24,
	abyssNextStage = 25,
	GetResultAndExitAbyss = 26,
	PauseAbyssAndReturnTitle = 27,
	UpdateAbyssBasicValue = 28,
	AbyssNextMonster = 29,
	UpdateAbyssSettingText = 30,
	StartNewAbyssGameWithLevelOne = 31,
	GiveUpAndExitAbyss = 32,
	EnterAbyssModeChooseList = 33,
	StartSurvey = 34,
	ContinueAbyssGame = 35,
	EnterAbyssModeChooseList2 = 36,
	PayToRefreshShopItems = 37,
	UpdateAbyssBuffsIcon = 38,
	saveLayout = 39,
	loadLayout = 40,
	skipStory = 41,
	removeExitSpeedSkipCurtain = 42,
	removeExitSpeedSkipCurtain2 = 43,
	restartAbyss = 44,
	recoverToBasicItem = 45,
	recoverToCrystal = 46,
	timelineIconChange = 47,
	showSpiritComputerScreenAnimation = 48,
	recoverMindAni_1 = 49,
	recoverMindAni_2 = 50,
	stopChangeAni_1 = 51,
	stopChangeAni_2 = 52,
	link_to_abyss_secret_club = 53,
	abyss_secret_club_failed = 54,
	abyss_secret_club_fix_copy = 55,
	abyss_endless_mode_open = 56,
	abyss_code_continue = 57,
	abyss_rankinglist_delete = 58,
	positive_open_panel = 59,
	positive_add_coin_daily_kind = 60,
	positive_add_coin_daily_up = 61,
	positive_add_coin_daily_health = 62,
	positive_add_coin_forum = 63,
	positive_add_coin_QQGroup = 64,
	positive_cost_to_upgrade_hero_max_lv = 65,
	positive_exit_forum = 66,
	positive_exit_QQGroup = 67
}

// data ids: item field 3 and attriLib <id> are these ints
public enum AttributeType
{
	/// <summary>
	/// Unnamed ids cast from data keep their number and print as that number.
	/// </summary>
	other = 0,
	ExpPct = 1,
	energyPct = 2,
	dissolvePct = 3,
	forgeAtk = 4,
	copyItem = 5,
	never_fade = 6,
	stone = 7,
	trap = 8,
	weapon_atk = 9,
	arrow_atk = 10,
	defence = 11,
	evade = 12,
	speed = 13,
	cloth_hp_max = 14,
	hp_add_per_second = 15,
	suck_blood_pml = 16,
	reflect_demage_pml = 17,
	autoAtk = 18,
	autoAtk2 = 19,
	attack_unit_atk_value = 20,
	attack_target_unit_atk_value = 21,
	potion_food_recover = 22,
	generatePotion = 23,
	hot_poison_lv = 24,
	cold_poison_lv = 25,
	hot_potion_cure_exp = 26,
	cold_potion_cure_exp = 27,
	protect_from_hot = 28,
	protect_from_cold = 29,
	add_hot_exp_per_attack = 30,
	add_cold_exp_per_attack = 31,
	add_hot_exp_from_cloth_perXsec = 32,
	add_cold_exp_from_cloth_perXsec = 33,
	erosion_poison_exp = 34,
	add_erosion_per_attack = 35,
	erosion_add_protect_exp = 36,
	fast_debuff_fade = 37,
	add_hp_generate_exp = 38,
	add_hpmax_buff_exp = 39,
	add_atk_buff_exp = 40,
	add_abyss_exp_bonus_buff_exp = 41,
	abyss_exp_bonus = 42,
	add_abyss_wait_time = 43,
	add_drop_rate = 44,
	add_steal_rate = 45,
	add_shop_rate = 46,
	abyss_port_up = 47,
	abyss_port_down = 48,
	evolve_equip = 49,
	fix_worst_equipment = 50
}

public enum PlayMode
{
	/// <summary>
	/// Only story (0), abyss (1) and abyss_setting (2) are distinct. The six names below all equal
	/// story, so a switch can use only one of them as a case label, and which name 0 prints as is
	/// not fixed.
	/// </summary>
	story,
	abyss,
	abyss_setting,
	normal = story,
	NormalMode = story,
	play = story,
	scene = story,
	world = story,
	none = story
}

public enum SuperTextBulletType
{
	/// <summary>
	/// In SuperTextBulletUnit, fly_by moves left without fading, rise climbs, and drop or any other
	/// value takes the bounce.
	/// </summary>
	rise,
	drop,
	fly_by
}

// saved as int in bag codes; 2 = endless square (reached only through else branches)
public enum AbyssPlayMode
{
	/// <summary>
	/// A stored 2 still casts to a valid value that has no name and prints as "2".
	/// </summary>
	normal = 0,
	endless = 1
}

// data ids: hero field 8 `type#value` and unlockType <id> are these ints
public enum AbyssUnlockType
{
	/// <summary>
	/// Each number pairs with the value after '#' in hero data, so reordering these changes which
	/// unlock rule a hero uses.
	/// </summary>
	none = 0,
	gameCompletePct = 1,
	normalEndingGot = 2,
	eggEndingGot = 3,
	bigEndingGot = 4,
	totalPlayTime = 5,
	abyssTime = 6,
	abyssRecordStage = 7,
	abyssLv1RecordTimeHalf = 8,
	abyssLv1RecordTimeFull = 9,
	beatTheMonsterTimes = 10,
	hasBoughtByCoin = 11,
	completeSurvey = 12
}

public enum ThrowItemFromType
{
	self,
	bag,
	enemy
}

public enum SentenceState
{
	toNext,
	/// <summary>
	/// readyToStart is another name for toNext (0), so bubbleShift is 1, reading 2 and wait 3.
	/// </summary>
	readyToStart = toNext,
	bubbleShift,
	reading,
	wait
}

public enum ItemInfoPanelState
{
	none,
	/// <summary>
	/// normal equals none (0), leaving auto_forge 1 and auto_dissolve 2.
	/// </summary>
	normal = none,
	auto_forge,
	auto_dissolve
}

// (int) indexes COItemPanelEffects.effectPrefab[]
public enum ParticleEffectsType
{
	forge = 0,
	dissolve = 1
}

public enum CombineBtnMode
{
	stable,
	combine_first,
	feed_first,
	/// <summary>
	/// mixture equals stable (0), so the three buttons modes are 0, 1 and 2.
	/// </summary>
	mixture = stable
}

// data ids: combineTable hint ints; names are language keys
public enum CombineHintType
{
	none = 0,
	combine = 1
}

public enum AbyssAttackDirection
{
	HeroToMonster,
	MonsterToHero
}

// equipment slot position (1 bow/hand, 2 body, 3 head, 4 foot, 5 accessory)
public enum EquipType
{
	/// <summary>
	/// Only hand is named; the other slot numbers are plain casts such as (EquipType)2.
	/// </summary>
	hand = 1
}

public enum ThrowTargetType
{
	none,
	self,
	enemy
}

public enum ClearStoryKnotsType
{
	ManualClear,
	ClearAfterWrongData,
	newApp
}

public enum DropItemType
{
	normal,
	steal
}

public enum MsgBoxType
{
	/// <summary>
	/// chooseList follows as 1.
	/// </summary>
	choice = 0,
	chooseList
}

// cast from hero data (otherFightAttri [7])
public enum HeroSpecialSkill
{
	/// <summary>
	/// Other skill numbers from data remain unnamed values.
	/// </summary>
	none = 0
}

public enum LeafTurningType
{
	/// <summary>
	/// In TurningLeafUnit, moveToRight drifts sideways and swirlOutside, or any other value,
	/// spirals outward.
	/// </summary>
	moveToRight,
	swirlOutside
}

// name is the data file prefix: chinese_pack.txt
public enum LanguageType
{
	chinese
}
