/*
 * Declares the state of a Unity MonoBehaviour that works with many UI panels. Most fields are
 * inspector-assigned GameObjects, grouped by names such as title, pause, save/load, history,
 * ending list, item board, story paragraph, abyss fight, survey and shop. Each group is paired
 * with private Text, Image or InputField slots that start null or as fixed-size arrays for cached
 * components. A block of public static fields holds pointer state: a press position, start and end
 * ids, click and drag flags, a previous id and a cooldown. Because those fields are static, every
 * instance and any other class can reach them without an instance. The one method,
 * OutputOtherInfo, loops over abyss hero ids and logs whether an unlock key for each exists in
 * PlayerPrefs.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public partial class COPanelList : MonoBehaviour {
    /// <summary>
    /// Static, so one flag is shared by every COPanelList and can be read or set through the class
    /// name; it starts false and is not serialized, so the inspector cannot change it.
    /// </summary>
    public static bool isEditModeOn = false;

    /// <summary>
    /// Unity serializes a private field marked SerializeField and shows it in the inspector, so the
    /// scene or prefab supplies these references rather than code.
    /// </summary>
    [SerializeField]
    private GameObject title;
    [SerializeField]
    private GameObject playing;
    [SerializeField]
    private GameObject curtain;
    [SerializeField]
    private GameObject effectsCurtain;
    /// <summary>
    /// Not serialized and initialized to null, so this cached Image must be assigned in code before
    /// any use, or a NullReferenceException follows.
    /// </summary>
    Image imageCurtain = null;
    [SerializeField]
    private GameObject[] leaf;
    /// <summary>
    /// Starts as an empty list rather than null, so Add, Count and foreach work at once; a freshly
    /// constructed list has Count 0.
    /// </summary>
    private List<GameObject> leavesInTitle = new List<GameObject>();
    [SerializeField]
    private List<GameObject> checkLayerList_Show;
    [SerializeField]
    private List<GameObject> checkLayerList_Hide;
    //btns in title
    [SerializeField]
    private GameObject btn_newGame;
    /// <summary>
    /// new Vector3() is (0,0,0); this field is not serialized, so it stays at zero until code
    /// stores a start position.
    /// </summary>
    Vector3 btn_newGame_startPosition = new Vector3();
    [SerializeField]
    private GameObject title_total_layer;
    [SerializeField]
    private GameObject pauseBack;
    private Image pauseBackImage;
    [SerializeField]
    private GameObject[] btnsPause;
    /// <summary>
    /// Fixed at 7 entries, indices 0 to 6. Any index paired with an element of the inspector-sized
    /// btnsPause array must stay in that range or the access throws IndexOutOfRangeException.
    /// </summary>
    private Vector3[] btnsPausePosition = new Vector3[7];
    [SerializeField]
    private GameObject defaultReadSpeedStr;
    private Text defaultReadSpeedStrText;
    [SerializeField]
    private GameObject btnReadMode;
    private Text btnReadModeText;

    [SerializeField]
    private GameObject ExitSpeedSkipCurtain;

    [SerializeField]
    private GameObject pause_panel_abyss;
    [SerializeField]
    private GameObject pause_abyss_back;
    /// <summary>
    /// Cached Image for pause_abyss_back, null until assigned in code.
    /// </summary>
    Image pause_abyss_back_image = null;
    [SerializeField]
    private GameObject[] btnsAbyssPause;
    /// <summary>
    /// Fixed at 3 entries, indices 0 to 2, for positions paired with btnsAbyssPause.
    /// </summary>
    private Vector3[] btnsAbyssPausePosition = new Vector3[3];
    [SerializeField]
    private GameObject saveLoadExitBtn;

    [SerializeField]
    private GameObject saveLoadTitle;
    /// <summary>
    /// Both Vector3 fields default to (0,0,0) and are not serialized, so any start/end pair read
    /// before assignment describes no movement.
    /// </summary>
    Vector3 saveLoadTitleStartPosition;
    Vector3 saveLoadTitleEndPosition;
    [SerializeField]
    private GameObject saveLoadTitleStr;
    private Text saveLoadTitleStrText;
    [SerializeField]
    private GameObject saveSlotPageStr;
    private Text saveSlotPageStrText;
    [SerializeField]
    private GameObject saveAndLoadWhiteMask;
    Image saveAndLoadWhiteMaskImage;
    [SerializeField]
    private GameObject[] btnSaveLoadSlot;
    /// <summary>
    /// Four parallel arrays of 8 entries each hold separate start and end positions for load and
    /// save, indices 0 to 7. A slot index from btnSaveLoadSlot must fit in that range.
    /// </summary>
    private Vector3[] btnLoadSlotStartPosition = new Vector3[8];
    private Vector3[] btnLoadSlotEndPosition = new Vector3[8];
    private Vector3[] btnSaveSlotStartPosition = new Vector3[8];
    private Vector3[] btnSaveSlotEndPosition = new Vector3[8];
    [SerializeField]
    private GameObject[] btnSaveLoadSlotBrief;
    [SerializeField]
    private GameObject[] btnSaveLoadSlotId;
    /// <summary>
    /// These Text arrays hold 7 entries each, indices 0 to 6, and every element starts null until a
    /// component is cached into it.
    /// </summary>
    private Text[] btnSaveLoadSlotBriefText = new Text[7];
    private Text[] btnSaveLoadSlotIdText = new Text[7];

    [SerializeField]
    private GameObject historySentenceLayer;
    [SerializeField]
    private GameObject historySentencePara;
    private Text historySentenceParaText;
    [SerializeField]
    private GameObject appVersionInHistoryLayer;
    private Text appVersionInHistoryLayerText;
    [SerializeField]
    private GameObject authorInfoTitle;
    [SerializeField]
    private GameObject otherAuthorInfo;
    [SerializeField]
    private GameObject btn_closeAuthorInfo;
    [SerializeField]
    private GameObject thankAuthorPanel;

    [SerializeField]
    private GameObject versionStr;
    private Text versionStrText;

    [SerializeField]
    private GameObject endingList;

    [SerializeField]
    private GameObject endingListTitle;
    [SerializeField]
    private GameObject endingListExitBtn;
    [SerializeField]
    private GameObject endingListMoreInfo;
    /// <summary>
    /// For a serialized Vector3, the value saved in the scene or prefab replaces the field
    /// initializer when Unity deserializes, so these two positions come from the inspector.
    /// </summary>
    [SerializeField]
    private Vector3 endingListMoreInfoStartPosition;
    [SerializeField]
    private Vector3 endingListMoreInfoEndPosition;

    /// <summary>
    /// Not serialized, so this COItemBoard reference is null until code assigns it.
    /// </summary>
    private COItemBoard bagCellBoardCanvas;

    [SerializeField]
    private GameObject bagCellBoard;
    [SerializeField]
    private List<GameObject> dragHint;
    [SerializeField]
    private List<GameObject> dragHintBack;
    /// <summary>
    /// Empty list to be filled with Text components, presumably one per dragHint entry; until
    /// filled, indexing it throws ArgumentOutOfRangeException.
    /// </summary>
    private List<Text> dragHintText = new List<Text>();

    [SerializeField]
    private GameObject readRushHint;
    private Text readRushHintText;

    [SerializeField]
    private Vector3 bagExitPosition;

    /// <summary>
    /// Static pointer state, shared across all instances and kept until code resets it. Positions
    /// start at (0,0,0), ids at 0 and both flags at false.
    /// </summary>
    public static Vector3 startPosition = new Vector3();
    public static int startPositionId = 0;
    public static int endPositionId = 0;
    public static bool hasClickDown = false;
    public static bool hasDrag = false;
    public static Vector3 endPosition = new Vector3();
    /// <summary>
    /// prePositionId and prePositionCD start at 0 and, being static, keep their last values between
    /// frames and between instances.
    /// </summary>
    public static int prePositionId = 0;
    public static float prePositionCD = 0;
    /// <summary>
    /// const, so 0.3f is fixed at compile time and cannot be tuned from the inspector or at
    /// runtime.
    /// </summary>
    private const float doubleClickDelta = 0.3f;
    
    [SerializeField]
    private GameObject missionCountDownArea;
    [SerializeField]
    private GameObject missionCountDownBar;//swiper rect
    [SerializeField]
    private GameObject missionSkip;
    [SerializeField]
    private GameObject missionCountDownTime;
    private Text missionCountDownTimeText;

    [SerializeField]
    private GameObject itemInfoPanel;
    /// <summary>
    /// These three floats are serialized, so their values come from the inspector; a field left
    /// unset there reads as 0.
    /// </summary>
    [SerializeField]
    private float info_panel_trans_speed1;
    [SerializeField]
    private float bar_trans_speed;
    [SerializeField]
    private float transTime;
    /// <summary>
    /// Starts true and is not serialized, so each new instance begins in the first-open state until
    /// code clears it.
    /// </summary>
    private bool firstOpenInfoPanel = true;
    [SerializeField]
    private GameObject infoPanel;
    [SerializeField]
    private GameObject btnForgePanel;
    [SerializeField]
    private GameObject btnDissolvePanel;
    [SerializeField]
    private GameObject btnAutoForgePanel;
    [SerializeField]
    private GameObject btnAutoDissolvePanel;
    [SerializeField]
    private GameObject btnForgePanelPic;
    [SerializeField]
    private GameObject btnDissolvePanelPic;
    [SerializeField]
    private GameObject btnAutoForgePanelPic;
    [SerializeField]
    private GameObject btnAutoDissolvePanelPic;
    
    [SerializeField]
    private GameObject btnAutoForgeToEndPanelPic;
    [SerializeField]
    private GameObject btnAutoDissolveToEndPanelPic;
    [SerializeField]
    private GameObject btnAutoForgeToEndStr;
    [SerializeField]
    private GameObject btnAutoDissolveToEndStr;
    private Text btnAutoForgeToEndStrText;
    private Text btnAutoDissolveToEndStrText;

    [SerializeField]
    private GameObject autoForgeTargeLvPanel;
    [SerializeField]
    private GameObject autoDissolveTargetLvPanel;
    [SerializeField]
    private GameObject autoForgeTargetLvStr;
    [SerializeField]
    private GameObject autoDissolveTargetLvStr;
    /// <summary>
    /// InputField slots for the two target-level fields, null until cached from
    /// autoForgeTargetLvStr and autoDissolveTargetLvStr.
    /// </summary>
    private InputField autoForgeTargetLvStrText;
    private InputField autoDissolveTargetLvStrText;
    [SerializeField]
    private GameObject[] autoForgeTitle;
    /// <summary>
    /// Four Text slots, indices 0 to 3, to be matched with the inspector-sized autoForgeTitle
    /// array.
    /// </summary>
    private Text[] autoForgeTitleText = new Text[4];

    [SerializeField]
    private GameObject itemName;
    [SerializeField]
    private GameObject itemLevel;
    [SerializeField]
    private GameObject itemDesc;
    [SerializeField]
    private GameObject itemProgressBar;//swiper rect
    [SerializeField]
    private GameObject itemProgressValue;//value str
    [SerializeField]
    private GameObject itemInfoPanelExitBtn;

    private Text itemNameText;
    private Text itemLevelText;
    private Text itemDescText;
    private Text itemProgressValueText;


    [SerializeField]
    private GameObject bagEnergyBar;//swiper rect
    [SerializeField]
    private GameObject bagEnergyValue;//value str
    [SerializeField]
    private GameObject bagExpBar;//swiper rect
    [SerializeField]
    private GameObject bagExpValue;//value str
    [SerializeField]
    private GameObject bagLv;//value str
    /// <summary>
    /// Both counters start at 0 and are not serialized, so they hold runtime values only.
    /// </summary>
    private int currentBagEnergyValue = 0;
    private int currentBagExpValue = 0;

    private Text bagEnergyText;
    private Text bagExpText;
    private Text bagLvText;
    

    /**forge and dissovle report**/
        [SerializeField]
        private Vector3 forgeResultPosition;
        [SerializeField]
        private Vector3 forgeErrorPosition;
        [SerializeField]
        private Vector3 energyGotResultPosition;
        [SerializeField]
        private Vector3 expGotResultPosition;

        [SerializeField]
        private Vector3 itemLvUpReportPosition;
        [SerializeField]
        private Vector3 bagLvUpReportPosition;

    /**exp got start position in flow**/
        [SerializeField]
        private Vector3 expGotFlowStartPosition;


    /**story paragraph**/
    [SerializeField]
    private GameObject storyParagraphBackBack;
    [SerializeField]
    private GameObject storyParagraphBackLayer;
    /// <summary>
    /// Not serialized, unlike the storyParaBackPrefab array beside it, so this reference is null
    /// until code assigns it.
    /// </summary>
    private GameObject storyParaBack;
    [SerializeField]
    private GameObject[] storyParaBackPrefab;
    [SerializeField]
    private GameObject storyAccHint;


    [SerializeField]
    private GameObject storyParagraphStr;
    private Text storyParagraphStrText;
    [SerializeField]
    private GameObject storyParagraphTitleStr;
    private Text storyParagraphTitleStrText;
    [SerializeField]
    private GameObject storyParaExitBtn;


    /**playing panel**/
    [SerializeField]
    private GameObject playingPanelMission;
    [SerializeField]
    private GameObject playingPanelItemCell;
    [SerializeField]
    private GameObject playingPanelBagInfo;
    [SerializeField]
    private GameObject playingPanelPausePanel;
    [SerializeField]
    private GameObject btn_rush_reading;
    [SerializeField]
    private GameObject playingPanelAbyssFight;

    /**positions for slide effects**/
    private Vector3 playingPanelMissionShowPosition;

    /// <summary>
    /// These four positions are not serialized and start at (0,0,0), so code must store show and
    /// hide positions before any slide uses them.
    /// </summary>
    private Vector3 playingPanelMissionHidePosition;
    private Vector3 playingPanelItemCellShowPosition;
    private Vector3 playingPanelItemCellHidePosition;
    [SerializeField]
    private GameObject LayerSpeakCenter;
    [SerializeField]
    private GameObject chapterBackPrefab;
    [SerializeField]
    private GameObject chapterStageLayer;
    [SerializeField]
    private GameObject[] bubblePrefab;
    [SerializeField]
    private Vector3[] startBubblePosition;
    /// <summary>
    /// bubbleArray and bubbleUnitArray each have 6 entries, indices 0 to 5, with null elements
    /// until filled. The two lists below start empty and can grow without a fixed bound.
    /// </summary>
    private GameObject[] bubbleArray = new GameObject[6];
    private SpeakBubbleUnit[] bubbleUnitArray = new SpeakBubbleUnit[6];
    private List<GameObject> newBubbleList = new List<GameObject>();
    private List<SpeakBubbleUnit> bubbleUnitList = new List<SpeakBubbleUnit>();
    
    
    [SerializeField]
    private GameObject currentMission;
    [SerializeField]
    private GameObject missionCheck;
    [SerializeField]
    private GameObject missionFail;

    private Text currentMissionText;

    /// <summary>
    /// Integer constants fixed at 150 and 70, inlined at compile time.
    /// </summary>
    private const int bubbleHeight = 150;
    private const int displaySideWidth = 70;

    #region OtherMode
    [SerializeField]
    private GameObject btn_otherModeList;
    [SerializeField]
    private GameObject panel_otherFunctionList;
    [SerializeField]
    private Vector3 catShowPosition;
    [SerializeField]
    private Vector3 catHidePosition;
    [SerializeField]
    private Vector3 otherFunctionPanelShowPosition;
    [SerializeField]
    private Vector3 otherFunctionPanelHidePosition;
    [SerializeField]
    private GameObject abyss_chooseList_panel;
    [SerializeField]
    private GameObject heroChooseScrollBarInAbyss;
    [SerializeField]
    private GameObject abyss_name_self;
    [SerializeField]
    private GameObject abyss_hp_self;
    [SerializeField]
    private GameObject abyss_atk_self;
    [SerializeField]
    private GameObject abyss_name_enemy;
    [SerializeField]
    private GameObject abyss_hp_enemy;
    [SerializeField]
    private GameObject abyss_atk_enemy;
    /// <summary>
    /// Text caches for the self and enemy name, hp and atk objects; each starts null until cached.
    /// </summary>
    Text abyss_name_self_text = null;
    Text abyss_hp_self_text = null;
    Text abyss_atk_self_text = null;
    Text abyss_name_enemy_text = null;
    Text abyss_hp_enemy_text = null;
    Text abyss_atk_enemy_text = null;

    [SerializeField]
    private GameObject abyss_cdbar_self;
    [SerializeField]
    private GameObject abyss_cdbar_enemy;
    [SerializeField]
    private GameObject abyss_expbar_self;
    [SerializeField]
    private GameObject abyssSceneBackPic;
    Image abyssSceneBackPicImage = null;
    /// <summary>
    /// Texture2D assets rather than Sprites. An Image component displays a Sprite, so a texture
    /// from this array would need a Sprite made from it before it can be shown through
    /// abyssSceneBackPicImage.
    /// </summary>
    [SerializeField]
    private Texture2D[] abyssScenePrefab;
    [SerializeField]
    private GameObject abyss_countDown;
    Text abyss_countDown_text = null;
    [SerializeField]
    private GameObject abyss_stageName;
    Text abyss_stageName_text = null;
    [SerializeField]
    private GameObject abyss_countDown_skip;
    [SerializeField]
    private GameObject heroErosionDef;
    [SerializeField]
    private GameObject monsterErosionDef;
    [SerializeField]
    private GameObject heroErosionDefBar;
    [SerializeField]
    private GameObject monsterErosionDefBar;
    [SerializeField]
    private GameObject heroErosionDefLv;
    [SerializeField]
    private GameObject monsterErosionDefLv;
    Text heroErosionDefLvText = null;
    Text monsterErosionDefLvText = null;
    [SerializeField]
    private GameObject[] heroDebuffs;
    [SerializeField]
    private GameObject[] heroDebuffsLv;
    [SerializeField]
    private GameObject[] heroDebuffsBar;
    [SerializeField]
    private GameObject[] monsterDebuffs;
    [SerializeField]
    private GameObject[] monsterDebuffsLv;
    [SerializeField]
    private GameObject[] monsterDebuffsBar;
    /// <summary>
    /// Two Text slots per side, indices 0 and 1, for the debuff level objects.
    /// </summary>
    Text[] heroDebuffsLvText = new Text[2];
    Text[] monsterDebuffsLvText = new Text[2];
    [SerializeField]
    private GameObject[] heroBuffs;
    [SerializeField]
    private GameObject[] heroBuffsLv;
    [SerializeField]
    private GameObject[] heroBuffsIcon;
    [SerializeField]
    private GameObject[] heroBuffsBar;
    [SerializeField]
    private GameObject[] monsterBuffs;
    [SerializeField]
    private GameObject[] monsterBuffsLv;
    [SerializeField]
    private GameObject[] monsterBuffsIcon;
    [SerializeField]
    private GameObject[] monsterBuffsBar;
    /// <summary>
    /// Three slots per side, indices 0 to 2, for buff level Text, icon Image and bar Image; all
    /// elements start null.
    /// </summary>
    Text[] heroBuffsLvText = new Text[3];
    Text[] monsterBuffsLvText = new Text[3];
    Image[] heroBuffsIconImage = new Image[3];
    Image[] monsterBuffsIconImage = new Image[3];
    Image[] heroBuffsBarImage = new Image[3];
    Image[] monsterBuffsBarImage = new Image[3];

    [SerializeField]
    private GameObject abyss_hero_info_panel;
    [SerializeField]
    private GameObject abyss_hero_name;
    [SerializeField]
    private GameObject abyss_hero_weapon_info;
    [SerializeField]
    private GameObject abyss_hero_head_info;
    [SerializeField]
    private GameObject abyss_hero_body_info;
    [SerializeField]
    private GameObject abyss_hero_leg_info;
    [SerializeField]
    private GameObject abyss_hero_foot_info;

    [SerializeField]
    private GameObject abyss_hero_set_eat_alert;
    [SerializeField]
    private GameObject abyss_hero_set_equip_alert;
    [SerializeField]
    private GameObject abyss_hero_set_brief_window;
    [SerializeField]
    private GameObject abyss_hero_weapon_power_hint;
    
    /// <summary>
    /// Text caches for the hero info panel and its alert, brief and hint objects, each null until
    /// cached.
    /// </summary>
    Text abyss_hero_name_text = null;
    Text abyss_hero_weapon_info_text = null;
    Text abyss_hero_head_info_text = null;
    Text abyss_hero_body_info_text = null;
    Text abyss_hero_leg_info_text = null;
    Text abyss_hero_foot_info_text = null;
    Text abyss_hero_set_eat_alert_text = null;
    Text abyss_hero_set_equip_alert_text = null;
    Text abyss_hero_set_brief_window_text = null;
    Text abyss_hero_weapon_power_hint_text = null;

    [SerializeField]
    private GameObject heroBody;
    Image heroBodyImage = null;
    [SerializeField]
    private GameObject enemyBody;
    Image enemyBodyImage = null;
    [SerializeField]
    private GameObject abyss_rankinglist_panel;
    [SerializeField]
    private GameObject abyss_roundTime_hint;
    Text abyss_roundTime_hint_text = null;

    [SerializeField]
    private GameObject abyssFightUISettingArea;
    [SerializeField]
    private GameObject abyssFightUISettingPageId;
    [SerializeField]
    private GameObject abyssFightUISettingX;
    [SerializeField]
    private GameObject abyssFightUISettingY;
    [SerializeField]
    private GameObject abyssFightUISettingWidth;
    [SerializeField]
    private GameObject abyssFightUISettingHeight;
    /// <summary>
    /// Text caches for the page id, X, Y, width and height setting fields, null until assigned.
    /// </summary>
    Text abyssFightUISettingPageIdText;
    Text abyssFightUISettingXText;
    Text abyssFightUISettingYText;
    Text abyssFightUISettingWidthText;
    Text abyssFightUISettingHeightText;
    

    [SerializeField]
    private GameObject surveyLayer;
    [SerializeField]
    private GameObject surveyQuestion;
    Text surveyQuestionText = null;
    [SerializeField]
    private GameObject surveyPageId;
    Text surveyPageIdText = null;
    [SerializeField]
    private GameObject surveyBtnPre;
    [SerializeField]
    private GameObject surveyBtnNext;
    [SerializeField]
    private GameObject surveyBtnComplete;
    [SerializeField]
    private GameObject[] surveyChoiceStr;
    /// <summary>
    /// Nine Text slots, indices 0 to 8, to be matched with the inspector-sized surveyChoiceStr
    /// array.
    /// </summary>
    Text[] surveyChoiceStrText = new Text[9];
    /// <summary>
    /// A Color field that is not assigned defaults to (0,0,0,0), fully transparent black. Anything
    /// that reads std_color_1 or std_color_2 before they are set draws nothing visible.
    /// </summary>
    Color std_color_1;
    Color std_color_2;
    [SerializeField]
    private string std_color_str_1;
    [SerializeField]
    private string std_color_str_2;

    [SerializeField]
    private GameObject btn_combine_panel;
    [SerializeField]
    private GameObject[] btn_combine_mode;
    [SerializeField]
    private GameObject[] btn_combine_mode_str;
    /// <summary>
    /// Three Image and three Text slots, indices 0 to 2, for the combine mode buttons.
    /// </summary>
    Image[] btn_combine_mode_image = new Image[3];
    Text[] btn_combine_mode_str_text = new Text[3];
    [SerializeField]
    private GameObject shopTotalPanel;
    [SerializeField]
    private GameObject[] shopBtn;
    [SerializeField]
    private GameObject[] shopBtnIcon;
    [SerializeField]
    private GameObject[] shopBtnStr;
    /// <summary>
    /// Two slots each, indices 0 and 1, for the shop buttons' Image, icon Image and Text.
    /// </summary>
    Image[] shopBtnImage = new Image[2];
    Image[] shopBtnIconImage = new Image[2];
    Text[] shopBtnStrText = new Text[2];
    [SerializeField]
    private GameObject shopMainPanel;
    [SerializeField]
    private GameObject shopBoardPanel;
    /// <summary>
    /// Not serialized, so this COItemBoard is null until assigned in code.
    /// </summary>
    private COItemBoard shopBoardPanelCanvas;
    [SerializeField]
    private GameObject shopItemInfoPanel;
    [SerializeField]
    private GameObject abyssShopCursor;
    Image abyssShopCursorImage = null;
    [SerializeField]
    private GameObject shopRefreshBtn;
    [SerializeField]
    private GameObject abyssStartLayoutSaveBtn;
    [SerializeField]
    private GameObject abyssStartLayoutLoadBtn;

    [SerializeField]
    private GameObject shopItemNameStr;
    Text shopItemNameStrText = null;
    [SerializeField]
    private GameObject shopItemPriceStr;
    Text shopItemPriceStrText = null;
    [SerializeField]
    private GameObject shopItemDescStr;
    Text shopItemDescStrText = null;
    [SerializeField]
    private GameObject shopItemConfirmStr;
    Text shopItemConfirmStrText = null;
    [SerializeField]
    private GameObject shopMoneyStr;
    Text shopMoneyStrText = null;
    [SerializeField]
    private GameObject shousu;
    Text shousuText = null;
    
    [SerializeField]
    private GameObject playingBackLayer_mask;
    Image playingBackLayer_mask_image = null;
    [SerializeField]
    private List<GameObject> playingBackLayer_list;

    /// <summary>
    /// preSceneBackId starts at 0. isSwitchingPlayingBackCR starts false and can act as a busy flag
    /// while a playing-back switch is in progress.
    /// </summary>
    int preSceneBackId = 0;
    bool isSwitchingPlayingBackCR = false;
   
    [SerializeField]
    private GameObject zoomingEndingTree;
    [SerializeField]
    private GameObject endingListMoreInfoBtn;
    [SerializeField]
    private GameObject endingListScrollView;
    /// <summary>
    /// ScrollRect cache for endingListScrollView, null until assigned.
    /// </summary>
    ScrollRect endingListScrollViewScrollRect;
    Vector3 endingListMoreInfoBtnPositionBeforeZoom;
    bool IsTouchedInEndingList = false;
    float startTouchDistanceInEndingList = 0;
    /// <summary>
    /// Starts at (1,1,1), the unscaled size, not at the (0,0,0) default a Vector3 would otherwise
    /// have.
    /// </summary>
    Vector3 pre_zoomingEndingTree_scale = new Vector3(1.0f,1.0f,1.0f);
    Vector3 endingTreeTargetPositionBeforeZoom;
    /// <summary>
    /// Touch is a struct, so both entries, indices 0 and 1, hold default Touch values rather than
    /// null.
    /// </summary>
    Touch[] startTouchInEndingList = new Touch[2];

    [SerializeField]
    private List<GameObject> otherModePanel;
    [SerializeField]
    private List<Vector3> otherModePanelHidePosition;
    [SerializeField]
    private List<Vector3> otherModePanelShowPosition;
    [SerializeField]
    private GameObject otherModeExitBack;
    #endregion

    /// <summary>
    /// Both float counters start at 0 and the two flags start false; none is serialized, so each
    /// instance begins from these values.
    /// </summary>
    float abyssNextHitDieWarningCD = 0f;
    float lowWaterLevelHintCD = 0f;
    bool hasTrySuckWaterWithOutShake = false;
    bool isInAbyssLayoutAutoSaving = false;
    /// <summary>
    /// Logs one line for each abyss hero id in PlayerPrefs: True when the unlock key exists,
    /// otherwise a not-exist message naming the key. It only reads PlayerPrefs and never writes to
    /// it.
    /// </summary>
    private void OutputOtherInfo()
    {
        // Ids run from 1 up to and including GameSlot.AbyssHeroCount. With a count of 3 the keys
        // checked are abyss_hero_unlock_1, abyss_hero_unlock_2 and abyss_hero_unlock_3; with a
        // count of 0 or less the loop logs nothing.
        for(int i = 1;i <= GameSlot.AbyssHeroCount; i++)
        {
            // HasKey reports only whether the key exists, not its value. The unbraced if controls
            // only the next statement, and that Debug.Log prints the boolean, which is True in
            // this branch.
            if(PlayerPrefs.HasKey("abyss_hero_unlock_"+i))
            Debug.Log(PlayerPrefs.HasKey("abyss_hero_unlock_"+i));
            else
            {
                // The else branch is reached only when the key is absent. It builds the message by
                // string concatenation, so id 2 prints "not exist abyss_hero_unlock_2".
                Debug.Log("not exist abyss_hero_unlock_"+i);
            }
        }
    }
}
