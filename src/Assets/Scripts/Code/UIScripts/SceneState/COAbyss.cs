/*
 * Drives the abyss hero-selection screen: it builds a scrollable column of hero bars, then slides
 * in a detail panel for the chosen hero, where the player picks a mode, a level restriction and a
 * starting weapon type. Other code talks to it mostly through public static flags
 * (readyToOpenHeroChoosedPanel, readyToChangeHeroInfo, readyToCloseHeroChoose, abyssHeroChanged,
 * toRemember_heroListLastScrollPosition). Update polls and clears each flag, so each request runs
 * once on the next frame. The open and close animations are coroutines started by name, so they
 * can be stopped by name before a restart. Their last step sets GameStatus.CurrentSceneState,
 * which in turn gates what Update refreshes. InitBarList must run before the bar list can be
 * refreshed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class COAbyss : MonoBehaviour
{
    /// <summary>
    /// Read by UpdateAbyssHeroList. It is cleared only after the bars exist, so a change raised
    /// before InitBarList stays pending until the bars are built.
    /// </summary>
    public static bool abyssHeroChanged = false;
    /// <summary>
    /// Update consumes this flag and copies the current scrollbar value into
    /// heroListLastScrollPosition.
    /// </summary>
    public static bool toRemember_heroListLastScrollPosition = false;
    public static float heroListLastScrollPosition = 1f;

    List<GameObject> heroList = new List<GameObject>();

    #region 面板中*
    [SerializeField]
    GameObject HeroBarPrefab;
    [SerializeField]
    GameObject content;
    [SerializeField]
    GameObject back;
    /// <summary>
    /// Overwritten by InitBarList from the hero count, so this initial value only holds until the
    /// bars are built.
    /// </summary>
    Vector3 startPosition = new Vector3(-9, 120f, 0f);
    List<HeroBar> heroBarList = new List<HeroBar>();

    [SerializeField]
    GameObject heroChooseScrollBarInAbyss;

    /// <summary>
    /// Vertical spacing in pixels between hero bars; InitBarList also uses it to size the scroll
    /// content.
    /// </summary>
    const int heightDelta = 300;

    /// <summary>
    /// Becomes true only when InitBarList finishes creating the bars; until then
    /// UpdateAbyssHeroList does nothing.
    /// </summary>
    bool hasLoadUITexts = false;

    #endregion

    /// <summary>
    /// One-shot requests: Update clears each one and then refreshes the detail texts or closes the
    /// panel.
    /// </summary>
    public static bool readyToChangeHeroInfo = false;
    public static bool readyToCloseHeroChoose = false;

    #region 面板中已显示ui
    [SerializeField]
    GameObject heroName;
    [SerializeField]
    GameObject maxLv;
    [SerializeField]
    GameObject job;
    [SerializeField]
    GameObject initWeaponTypeStr;
    [SerializeField]
    GameObject desc;
    [SerializeField]
    GameObject attributes;
    [SerializeField]
    GameObject isRestrict;
    [SerializeField]
    GameObject restrictLv;
    [SerializeField]
    GameObject confirmBtnStr;

    Text heroNameText;
    Text maxLvText;
    Text jobText;
    Text initWeaponTypeStrText;
    Text descText;
    Text attributesText;
    Text isRestrictText;
    Text restrictLvText;
    Text confirmBtnStrText;
    #endregion

    //英雄准入等级
    public static bool IsRestrictLevel = false;
    /// <summary>
    /// Kept between 1 and the chosen hero's level by AdjustRestrictLevel; it is shown only while
    /// IsRestrictLevel is true, and endless mode forces it to 1.
    /// </summary>
    public static int restrictLevel = 1;

    /// <summary>
    /// Honoured only while the scene is in one of the abyss choose states; otherwise it stays set
    /// until such a state is reached.
    /// </summary>
    public static bool readyToOpenHeroChoosedPanel = false;

    #region 已选择英雄面板ui镶嵌
    //英雄选择面板
    [SerializeField]
    GameObject heroChoosedPanel;
    //半透明背景
    [SerializeField]
    GameObject heroChoosedPanelBackExit;
    Image heroChoosedPanelBackExitImage;
    /// <summary>
    /// Captured once in Start so the animations can reuse its RGB and animate only the alpha.
    /// </summary>
    Color heroChoosedPanelBackExitColor;
    [SerializeField]
    GameObject restrictLvPanel;
    [SerializeField]
    GameObject avatar;
    RectTransform avatarRt;
    Image avatarImage;

    #endregion

    //确认面板背景
    [SerializeField]
    List<GameObject> confirmBarBack = new List<GameObject>();
    /// <summary>
    /// Filled in Start: each target is the bar's position as laid out in the editor, and each start
    /// position keeps that bar's x but uses the first bar's y, so the bars fan out from the first
    /// one.
    /// </summary>
    List<Vector3> confirmBarBackTargetPosition = new List<Vector3>();
    List<Vector3> confirmBarBackStartPosition = new List<Vector3>();

    //武器类型
    public static int initWeaponType = 1;//1，2，3分别为剑、棍、环

    /// <summary>
    /// Reset on every read of InitWeaponName and set to the hero's own first item id only when that
    /// item's weapon type matches the chosen type.
    /// </summary>
    public static int specialWeaponId = 0;
    /// <summary>
    /// Chooses the weapon name shown for the chosen type. The hero's own first initial item wins
    /// when its type equals initWeaponType; otherwise the name comes from the item table at
    /// initWeaponType + 19 (type 1 reads item[20], type 3 reads item[22]).
    /// </summary>
    public string InitWeaponName
    {
        get
        {
            specialWeaponId = 0;

            string weaponName = "";
            // Item ids are 1-based, so id - 1 indexes the table; an id of 0 gives type 0, which
            // never equals initWeaponType (1 to 3), so the generic entry is used.
            int id = MapDataLib.abyss.abyssHeroList[GameSlot.currentChoosedAbyssHeroId - 1].initItemList[0].x;
            int type = id > 0 ? MapDataLib.mdItemLib.item[id - 1].WeaponTypeInt : 0;
            if (initWeaponType == type)
            {
                if (id > 0)
                {
                    weaponName = MapDataLib.mdItemLib.item[id - 1].name;
                    specialWeaponId = id;
                }
                else
                {
                    weaponName = MapDataLib.mdItemLib.item[initWeaponType + 19].name;                    
                }
            }
            else
            {
                weaponName = MapDataLib.mdItemLib.item[initWeaponType + 19].name;
            }

            return weaponName;
        }
    }

    [SerializeField]
    GameObject outputSettingBtn;
    [SerializeField]
    GameObject switchToFightUISettingBtn;

    [SerializeField]
    GameObject cursor;
    Image cursorImage;
    [SerializeField]
    private List<GameObject> modeIconList = new List<GameObject>();

    [SerializeField]
    private List<GameObject> lockIconList = new List<GameObject>();

    // Start is called before the first frame update
    void Start()
    {
        //初始化界面信息
        heroNameText = heroName.GetComponent<Text>();
        maxLvText = maxLv.GetComponent<Text>();
        jobText = job.GetComponent<Text>();
        initWeaponTypeStrText = initWeaponTypeStr.GetComponent<Text>();
        descText = desc.GetComponent<Text>();
        attributesText = attributes.GetComponent<Text>();
        isRestrictText = isRestrict.GetComponent<Text>();
        restrictLvText = restrictLv.GetComponent<Text>();
        confirmBtnStrText = confirmBtnStr.GetComponent<Text>();

        // Zero scale hides the detail panel and its backdrop until ChoosedHeroInAbyssCR opens
        // them.
        heroChoosedPanel.transform.localScale = Vector3.zero;

        heroChoosedPanelBackExitImage = heroChoosedPanelBackExit.GetComponent<Image>();
        heroChoosedPanelBackExit.transform.localScale = Vector3.zero;
        heroChoosedPanelBackExitColor = heroChoosedPanelBackExitImage.color;

        // The enlarged icon marks the selected mode; normal mode (index 0) is highlighted at
        // startup, and UpdateModeChoose keeps this in step afterwards.
        modeIconList[0].transform.localScale = new Vector3(1.2f, 1.2f,1.2f);
        modeIconList[1].transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);

        // Must run before any ChoosedHeroInAbyssCR_ExpandBars run, because that coroutine indexes
        // both position lists by bar.
        for (int i = 1; i <= confirmBarBack.Count; i++)
        {
            confirmBarBackTargetPosition.Add(confirmBarBack[i - 1].transform.localPosition);
            confirmBarBackStartPosition.Add(new Vector3(confirmBarBackTargetPosition[i - 1].x, confirmBarBackTargetPosition[0].y, 0f));
        }

        avatarImage = avatar.GetComponent<Image>();
        avatarRt = avatar.GetComponent<RectTransform>();

        // The two coordinate-export buttons are visible only in edit mode; otherwise zero scale
        // hides them.
        if (COPanelList.isEditModeOn)//debug模式下使用，输出坐标
        {
            outputSettingBtn.transform.localScale = Vector3.one;
            switchToFightUISettingBtn.transform.localScale = Vector3.one;
        }
        else//正常使用
        {
            outputSettingBtn.transform.localScale = Vector3.zero;
            switchToFightUISettingBtn.transform.localScale = Vector3.zero;
        }

        cursorImage = cursor.GetComponent<Image>();

        // Every lock icon starts hidden; UpdateModeLockDisplay later shows only the endless-mode
        // lock when needed.
        for (int i = 1; i <= lockIconList.Count; i++)
        {
            lockIconList[i - 1].transform.localScale = Vector3.zero;
        }
    }

    // Update is called once per frame
    void Update()
    {
        // On release of the S key, logs each hero bar's local position and parent name.
        Cheat();
        
        // The bar list and the open request are handled only while the list screen is shown,
        // animating or in UI-setting mode.
        if (GameStatus.CurrentSceneState == SceneState.abyss_choose ||
            GameStatus.CurrentSceneState == SceneState.abyss_transing ||
            GameStatus.CurrentSceneState == SceneState.abyss_choose_ui_setting)
        {
            UpdateAbyssHeroList();

            if (readyToOpenHeroChoosedPanel)
            {
                readyToOpenHeroChoosedPanel = false;
                UpdateAbyssChoosedHeroInfo();                

                // Stops a running close animation first, so it cannot shrink the panel again while
                // it is opening.
                StopCoroutine("CloseHeroChoosedInAbyssCR");

                // Stopping before starting restarts the animation from its first step, not
                // alongside an older run.
                StopCoroutine("ChoosedHeroInAbyssCR");
                StartCoroutine("ChoosedHeroInAbyssCR");
                StopCoroutine("ChoosedHeroInAbyssCR_ExpandBars");
                StartCoroutine("ChoosedHeroInAbyssCR_ExpandBars");
            }
        }

        if (toRemember_heroListLastScrollPosition)
        {
            toRemember_heroListLastScrollPosition = false;
            RememberLastPosition();
        }

        if (readyToChangeHeroInfo)
        {
            readyToChangeHeroInfo = false;
            UpdateAbyssChoosedHeroInfo();
        }

        if (readyToCloseHeroChoose)
        {
            readyToCloseHeroChoose = false;
            CloseHeroChoosed();
        }

        // Mode icons, lock and cursor are refreshed every frame only once the open animation has
        // set abyss_hero_choosed.
        if (GameStatus.CurrentSceneState == SceneState.abyss_hero_choosed)
        {
            UpdateModeLockDisplay();
            UpdateCursorShinning();
            UpdateModeChoose();
        }
    }

    void Cheat()
    {
        if (Input.GetKeyUp(KeyCode.S))
        {
            for (int i = 1; i <= heroList.Count; i++)
            {
                Debug.Log(heroList[i - 1].transform.localPosition);
                Debug.Log(heroList[i - 1].transform.parent.name);
            }
        }
    }

    void UpdateModeLockDisplay()
    {
        // lockIconList[1] sits over the endless-mode icon and shows while endless mode is not
        // opened.
        if (!GameSlot.IsOpenedEndlessMode)
        {
            lockIconList[1].transform.localScale = Vector3.one;
        }
        else
        {
            lockIconList[1].transform.localScale = Vector3.zero;
        }
    }

    /// <summary>
    /// The selected mode is drawn at 1.2 scale and the other at 0.8; any mode other than normal
    /// enlarges icon 1.
    /// </summary>
    void UpdateModeChoose()
    {
        if (GameStatus.CurrentAbyssPlayMode == AbyssPlayMode.normal)
        {
            modeIconList[0].transform.localScale = new Vector3(1.2f, 1.2f, 1.2f);
            modeIconList[1].transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
        }
        else
        {
            modeIconList[0].transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
            modeIconList[1].transform.localScale = new Vector3(1.2f, 1.2f, 1.2f);
        }
    }

    void UpdateCursorShinning()
    {
        // Keeps the cursor hidden on every frame while the detail panel is open.
        cursor.transform.localScale = Vector3.zero;
    }

    public void OutputChooseUIRectString()
    {
        //获取
        string outputStr = "选择界面坐标：\n";

        int heroCount = MapDataLib.abyss.abyssHeroList.Count;
        // Joins all entries with newlines except the last, so the copied text has no trailing
        // newline.
        for (int i = 1; i <= heroCount - 1; i++)
        {
            outputStr += (MapDataLib.abyss.abyssHeroList[i - 1].chooseUIRectStr + "\n");
        }
        outputStr += MapDataLib.abyss.abyssHeroList[heroCount - 1].chooseUIRectStr;
        //输出
        GUIUtility.systemCopyBuffer = outputStr;

        // GUIUtility.systemCopyBuffer has already put the text on the system clipboard; the queued
        // message box confirms it.
        COMsgbox.newMsgBoxList.Add(new MsgBox("复制完成", "坐标配置已复制到剪贴板", SystemFunctionType.none, false));
    }

    public void OutputFightUIRectString()
    {
        //获取
        string outputStr = "战斗界面坐标：\n";

        int heroCount = MapDataLib.abyss.abyssHeroList.Count;
        for (int i = 1; i <= heroCount - 1; i++)
        {
            outputStr += (MapDataLib.abyss.abyssHeroList[i - 1].fightUIRectStr + "\n");
        }
        outputStr += MapDataLib.abyss.abyssHeroList[heroCount - 1].fightUIRectStr;
        //输出
        GUIUtility.systemCopyBuffer = outputStr;

        COMsgbox.newMsgBoxList.Add(new MsgBox("复制完成", "坐标配置已复制到剪贴板", SystemFunctionType.none, false));
    }

    public void InitBarList()
    {
        try
        {
            int delta = 0;

            // Content height is 300 per hero plus 120; with 10 heroes it is 3120, so
            // startPosition.y = 1560 - 90 - 150 = 1320 and bar i sits at 1320 - 300 * (i - 1).
            int localHeight = GameSlot.AbyssHeroCount * heightDelta + 120;

            content.GetComponent<RectTransform>().sizeDelta = new Vector2(540f, localHeight);
            // localHeight / 2 is integer division, so an odd height rounds down before the offsets
            // are subtracted.
            startPosition = new Vector3(-9f, localHeight/2 - 90 - 150f - delta, 0f);            

            // In this branch only one bar is created, with id 22, and hero entry 21 (the same hero
            // in 0-based indexing) gets AbyssUnlockType.none.
            if (LoadManager.isFisherVersion)
            {
                heroList.Add(Instantiate(HeroBarPrefab, back.transform));
                heroList[0].transform.parent = back.transform;
                heroList[0].transform.localPosition = startPosition;
                
                heroBarList.Add(heroList[0].GetComponent<HeroBar>());
                heroBarList[0].id = 22;
                MapDataLib.abyss.abyssHeroList[21].unlockCaseType = AbyssUnlockType.none;
            }
            else
            {
                for (int i = 1; i <= GameSlot.AbyssHeroCount; i++)
                {
                    heroList.Add(Instantiate(HeroBarPrefab, back.transform));
                    heroList[i - 1].transform.parent = back.transform;
                    // Bars are stacked downward from startPosition, heightDelta apart, with ids 1
                    // to AbyssHeroCount matching abyssHeroList order.
                    heroList[i - 1].transform.localPosition = startPosition - new Vector3(0f, heightDelta, 0f) * (i - 1);
                    heroBarList.Add(heroList[i - 1].GetComponent<HeroBar>());
                    heroBarList[i - 1].id = i ;
                }
            }
            hasLoadUITexts = true;
        }
        catch
        {
        }
        
    }

    void UpdateAbyssHeroList()
    {
        // Reloads every bar's texts and pictures once per change, and only after the bars exist.
        if (abyssHeroChanged && hasLoadUITexts)
        {
            abyssHeroChanged = false;

            for (int i = 1; i <= heroBarList.Count; i++)
            {
                heroBarList[i - 1].LoadTextsAndPics();
            }
        }        
    }

    void UpdateAbyssChoosedHeroInfo()
    {
        // Endless mode always applies the level restriction at level 1, before the clamp and the
        // texts below run.
        if (GameStatus.CurrentAbyssPlayMode == AbyssPlayMode.endless)
        {
            IsRestrictLevel = true;
            restrictLevel = 1;
        }

        UpdateModeChoose();

        // Clamps restrictLevel to the hero's current level before it is displayed or used in the
        // button text.
        AdjustRestrictLevel();

        int lv = GameSlot.CurrentChoosedAbyssHeroLv;
        string name = GameSlot.CurrentChoosedAbyssHeroName;
        // Prefixes the hero name with a localized level string, whose $n placeholder receives the
        // hero's level.
        heroNameText.text = SentenceBank.GetStr("lv_n", "$n", lv) + name;

        maxLvText.text = GameSlot.CurrentVersionMaxHeroLv.ToString();

        jobText.text = MapDataLib.abyss.abyssHeroList[GameSlot.currentChoosedAbyssHeroId - 1].job;
        descText.text = MapDataLib.abyss.abyssHeroList[GameSlot.currentChoosedAbyssHeroId - 1].desc;
        int evade = MapDataLib.abyss.abyssHeroList[GameSlot.currentChoosedAbyssHeroId - 1].evadeRate;
        float atkDelta = MapDataLib.abyss.abyssHeroList[GameSlot.currentChoosedAbyssHeroId - 1].atkDelta;
        // The localized template gets the evade rate in $n and the attack delta in $d.
        attributesText.text = SentenceBank.GetStr("abyss_choosed_hero_attribute_info", "$n", evade.ToString()).Replace("$d", atkDelta.ToString());
        // Heroes that cannot wear gear show the localized "none" in place of a weapon name.
        if (MapDataLib.abyss.abyssHeroList[GameSlot.currentChoosedAbyssHeroId - 1].canWear)
        {
            initWeaponTypeStrText.text = InitWeaponName;
        }
        else
        {
            initWeaponTypeStrText.text = SentenceBank.GetStr("none", "", "");
        }
        isRestrictText.text = IsRestrictLevel ? SentenceBank.GetStr("yes", "", "") : SentenceBank.GetStr("no", "", "");

        // Normal mode adds nothing; endless and any other mode append their own localized suffix
        // to the confirm button text.
        string strAddOn = "";
        if (GameStatus.CurrentAbyssPlayMode == AbyssPlayMode.normal)
        {
        }
        else if (GameStatus.CurrentAbyssPlayMode == AbyssPlayMode.endless)
        {
            strAddOn = SentenceBank.GetStr("abyss_endless_mode", "", "");

        }
        else
        {
            strAddOn = SentenceBank.GetStr("abyss_endless_square_mode", "", "");
        }


        // With the restriction on, the button text shows restrictLevel; with it off, it shows the
        // hero's own level and the restriction panel is hidden.
        if (IsRestrictLevel)
        {
            restrictLvPanel.transform.localScale = Vector3.one;
            restrictLvText.text = restrictLevel.ToString();
            confirmBtnStrText.text = SentenceBank.GetStr("use_this_abyss_hero_start_lv", "$n", restrictLevel.ToString()) + strAddOn;
        }
        else
        {
            restrictLvPanel.transform.localScale = Vector3.zero;
            confirmBtnStrText.text = SentenceBank.GetStr("use_this_abyss_hero_start_lv", "$n", lv.ToString()) + strAddOn;
        }
    }

    public void RememberLastPosition()
    {
        // Stores the scrollbar value in a static field, so the position survives while this
        // component is gone.
        heroListLastScrollPosition = heroChooseScrollBarInAbyss.GetComponent<Scrollbar>().value;
    }

    /// <summary>
    /// The panel enters from the left position and stops at the centre; the right position is
    /// declared here as well.
    /// </summary>
    Vector3 heroChoosedPanelLeftPosition = new Vector3(-540f, 0f, 0f);
    Vector3 heroChoosedPanelCenterPosition = new Vector3(0f, 0f, 0f);
    Vector3 heroChoosedPanelRightPosition = new Vector3(540f, 0f, 0f);
    
    /// <summary>
    /// Opens the detail panel: the panel slides in from the left while the backdrop fades to half
    /// alpha over about 0.6 s, then the state switches to abyss_hero_choosed.
    /// </summary>
    IEnumerator ChoosedHeroInAbyssCR()
    {
        heroChoosedPanelBackExit.transform.localScale = Vector3.one;
        Color c = heroChoosedPanelBackExitColor;
        heroChoosedPanelBackExitImage.color = new Color(c.r, c.g, c.b, 0);
        heroChoosedPanel.transform.localPosition = heroChoosedPanelLeftPosition;
        heroChoosedPanel.transform.localScale = Vector3.one;
        
        Texture2D pic = MapDataAbyss.abyssHeroPic[GameSlot.currentChoosedAbyssHeroId - 1];
        avatarImage.sprite = null;
        // The avatar is sized to the texture's pixel size, and the sprite covers the whole texture
        // with a centred pivot.
        avatarRt.sizeDelta = new Vector2(pic.width, pic.height);
        avatarImage.sprite = Sprite.Create(MapDataAbyss.abyssHeroPic[GameSlot.currentChoosedAbyssHeroId - 1], new Rect(0, 0, pic.width, pic.height), new Vector2(0.5f, 0.5f));
        avatarImage.color = new Color(1f, 1f, 1f, 0.25f);
        // The negative x scale mirrors the avatar horizontally at twice its size, and alpha 0.25
        // makes it faint.
        avatar.transform.localScale = new Vector3(-2, 2, 0);

        float time = 0.6f;
        for (float t = 0f; t <= time; t += Time.deltaTime)
        {
            // Moving a fraction min(1, 15·dt) of the remaining distance each frame gives an
            // ease-out; at 60 fps that is about a quarter of the gap per frame.
            heroChoosedPanel.transform.localPosition = Vector3.Lerp(heroChoosedPanel.transform.localPosition,
                                              heroChoosedPanelCenterPosition,
                                              Mathf.Min(1f, 15 * Time.deltaTime));

            // The alpha target rises linearly to 0.5 over 0.3 s; at t = 0.15 it is 0.25.
            heroChoosedPanelBackExitImage.color = Color.Lerp(heroChoosedPanelBackExitImage.color,
                                              new Color(c.r, c.g, c.b, Mathf.Min(0.5f, t/0.3f*0.5f)),
                                              Mathf.Min(1f, 15 * Time.deltaTime));

            yield return null;
        }
        // Snaps to the exact end values, because the per-frame lerp never quite reaches its
        // target.
        heroChoosedPanel.transform.localPosition = heroChoosedPanelCenterPosition;
        heroChoosedPanelBackExitImage.color = new Color(c.r, c.g, c.b, 0.5f);

        // Setting the state last lets Update run the mode and cursor refresh only once the panel
        // is fully in.
        GameStatus.CurrentSceneState = SceneState.abyss_hero_choosed;
    }

    IEnumerator ChoosedHeroInAbyssCR_ExpandBars()
    {
        for (int i = 1; i <= confirmBarBack.Count; i++)
        {
            // Resets each bar to its start position so that every run of the animation expands
            // from the same point.
            confirmBarBack[i - 1].transform.localPosition = confirmBarBackStartPosition[i - 1];
        }

        float time = 1.5f;
        for (float t = 0f; t <= time; t += Time.deltaTime)
        {
            for (int i = 1; i <= confirmBarBack.Count; i++)
            {
                // The lerp fraction is capped at 0.5, so even a long frame moves a bar at most
                // halfway to its target.
                confirmBarBack[i - 1].transform.localPosition = Vector3.Lerp(confirmBarBack[i - 1].transform.localPosition,
                                                  confirmBarBackTargetPosition[i - 1],
                                                  Mathf.Min(0.5f, 6 * Time.deltaTime));
            }

            yield return null;
        }
        for (int i = 1; i <= confirmBarBack.Count; i++)
        {
            confirmBarBack[i - 1].transform.localPosition = confirmBarBackTargetPosition[i - 1];
        }
    }

    public void CloseHeroChoosed()
    {
        // Closing is allowed only from the open or list states, which keeps it from acting
        // mid-transition or elsewhere.
        if (GameStatus.CurrentSceneState == SceneState.abyss_hero_choosed || GameStatus.CurrentSceneState == SceneState.abyss_choose)
        {
            // Stopping the open coroutine keeps its final step from setting abyss_hero_choosed
            // after the panel has closed.
            StopCoroutine("ChoosedHeroInAbyssCR");

            StopCoroutine("CloseHeroChoosedInAbyssCR");
            StartCoroutine("CloseHeroChoosedInAbyssCR");
        }
    }

    /// <summary>
    /// Shrinks the panel toward zero scale while the backdrop alpha falls from 0.5 to 0 within 0.3
    /// s. After 0.6 s it hides both and returns the state to abyss_choose.
    /// </summary>
    IEnumerator CloseHeroChoosedInAbyssCR()
    {
        heroChoosedPanel.transform.localScale = Vector3.one;
        Color c = heroChoosedPanelBackExitColor;
        
        const float time = 0.6f;
        for (float t = 0f; t <= time; t += Time.deltaTime)
        {
            heroChoosedPanel.transform.localScale = Vector3.Lerp(heroChoosedPanel.transform.localScale,
                                              Vector3.zero,
                                              Mathf.Min(1f, 15 * Time.deltaTime));

            heroChoosedPanelBackExitImage.color = Color.Lerp(heroChoosedPanelBackExitImage.color,
                                              new Color(c.r, c.g, c.b, Mathf.Max(0, 0.5f - t / 0.3f * 0.5f)),
                                              Mathf.Min(1f, 15 * Time.deltaTime));

            yield return null;
        }
        heroChoosedPanel.transform.localScale = Vector3.zero;
        heroChoosedPanelBackExit.transform.localScale = Vector3.zero;

        GameStatus.CurrentSceneState = SceneState.abyss_choose;
    }

    public void AddRestrictLevel(int delta)
    {
        // In endless mode the level restriction is fixed at 1, so changes are refused with an
        // error message.
        if (GameStatus.CurrentAbyssPlayMode == AbyssPlayMode.endless)
        {
            COMsgbox.newMsgBoxList.Add(new MsgBox(SentenceBank.GetStr("error", "", ""), SentenceBank.GetStr("abyss_endless_roguelike_must_lv1", "", ""), SystemFunctionType.none, false));
            return;
        }

        // No bounds check here; UpdateAbyssChoosedHeroInfo clamps the result through
        // AdjustRestrictLevel before showing it.
        restrictLevel += delta;
        UpdateAbyssChoosedHeroInfo();
    }

    void AdjustRestrictLevel()
    {
        // Example: with a hero at level 40, a requested 45 becomes 40 and a requested 0 becomes 1.
        if (restrictLevel < 1)
        {
            restrictLevel = 1;
        }
        else if (restrictLevel > GameSlot.CurrentChoosedAbyssHeroLv)
        {
            restrictLevel = GameSlot.CurrentChoosedAbyssHeroLv;
        }
    }

    public void SwitchLevelRestrict()
    {
        if (GameStatus.CurrentAbyssPlayMode == AbyssPlayMode.endless)
        {
            COMsgbox.newMsgBoxList.Add(new MsgBox(SentenceBank.GetStr("error", "", ""), SentenceBank.GetStr("abyss_endless_roguelike_must_lv1", "", ""), SystemFunctionType.none, false));
            return;
        }

        // Toggling refreshes the detail texts so the restriction panel and the button text follow
        // at once.
        IsRestrictLevel = !IsRestrictLevel;
        UpdateAbyssChoosedHeroInfo();
    }

    public void UpgradeHeroLvMax()
    {
        // Does nothing while a message box is already shown, so repeated presses cannot stack
        // dialogs.
        if (COMsgbox.IsMsgBoxOn)
        {
            return;
        }

        int lv = GameSlot.CurrentVersionMaxHeroLv;
        // Upgrades are refused once the maximum hero level reaches 300.
        if (lv >= 300)
        {
            COMsgbox.newMsgBoxList.Add(new MsgBox("404", SentenceBank.GetStr("abyss_hero_max_lv_has_max", "", ""), SystemFunctionType.none, false));
            return;
        }
        // The stored count of past upgrades plus one gives the upgrade number; with 2 stored,
        // upgrade 3 costs 5 + 5·3 = 20 coins.
        int delta = UpgradeHeroLevelNeedPositiveCoin(PlayerPrefs.GetInt("abyss_hero_lv_max_upgrade") + 1);
        if (COOtherFunction.GetPositiveCoin < delta)
        {
            // Each upgrade raises the maximum by 5, so the target shown is the current maximum
            // plus 5.
            int next_lv = lv + 5;
            string s = SentenceBank.GetStr("abyss_hero_max_lv_upgrade_wrong_desc", "$n", next_lv.ToString()).
                       Replace("$m1", delta.ToString()).
                       Replace("$m2", COOtherFunction.GetPositiveCoin.ToString());
            COMsgbox.newMsgBoxList.Add(new MsgBox(SentenceBank.GetStr("abyss_hero_max_lv_upgrade_wrong_title", "", "") + "\n" + s,
                                          SentenceBank.GetStr("abyss_hero_max_lv_upgrade_wrong_yes", "", ""),
                                          SystemFunctionType.positive_open_panel,
                                          SentenceBank.GetStr("abyss_hero_max_lv_upgrade_wrong_no", "", ""),
                                          SystemFunctionType.none));
        }
        else
        {
            int next_lv = lv + 5;
            string s = SentenceBank.GetStr("abyss_hero_max_lv_upgrade_desc", "$n", next_lv, "$m1", delta, "$m2", COOtherFunction.GetPositiveCoin);

            COMsgbox.newMsgBoxList.Add(new MsgBox(SentenceBank.GetStr("abyss_hero_max_lv_upgrade_title", "", ""),
                                              s,
                                              new SystemOrderFunctionUnit(SystemFunctionType.positive_cost_to_upgrade_hero_max_lv, new int[] { delta * (-1) }),
                                              false));
        }
    }

    public static int UpgradeHeroLevelNeedPositiveCoin(int upgradeLv)
    {
        // Linear cost: upgrade 1 costs 10, upgrade 2 costs 15, and so on.
        return 5 + 5 * upgradeLv;
    }

    public void ChangeInitWeaponType(int delta)
    {
        if (!MapDataLib.abyss.abyssHeroList[GameSlot.currentChoosedAbyssHeroId - 1].canWear)
        {
            COMsgbox.newMsgBoxList.Add(new MsgBox(SentenceBank.GetStr("error", "", ""), SentenceBank.GetStr("abyss_choose_can_not_change_weapon_desc", "", ""), SystemFunctionType.none, false));
            return;
        }

        // Wraps around within 1 to 3: moving up from 3 gives 1, and moving down from 1 gives 3.
        initWeaponType += delta;
        if (initWeaponType > 3) 
        {
            initWeaponType = 1; 
        }
        else if (initWeaponType < 1) 
        {
            initWeaponType = 3; 
        }
        initWeaponTypeStrText.text = InitWeaponName;
    }

    public void ChangeToNormalMode()
    {
        // Switching to normal mode needs no unlock check; the detail refresh updates the icons and
        // texts right away.
        GameStatus.CurrentAbyssPlayMode = AbyssPlayMode.normal;
        UpdateAbyssChoosedHeroInfo();
    }

    public void ChangeToEndlessMode()
    {
        // Endless mode needs GameSlot.IsOpenedEndlessMode; otherwise an error is queued and the
        // mode stays unchanged, but the info is refreshed either way.
        if (GameSlot.IsOpenedEndlessMode)
        {
            GameStatus.CurrentAbyssPlayMode = AbyssPlayMode.endless;
        }
        else
        {
            COMsgbox.newMsgBoxList.Add(new MsgBox(SentenceBank.GetStr("error", "", ""), SentenceBank.GetStr("abyss_not_complete_50_any_desc", "", ""), SystemFunctionType.none, false));
        }

        UpdateAbyssChoosedHeroInfo();
    }
}
