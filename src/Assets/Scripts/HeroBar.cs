/*
 * Drives one row of the abyss hero list: it shows the hero's art, name, job, level, experience,
 * lock state and unlock condition, and handles a click on the row. The int id is a 1-based index
 * into MapDataLib.abyss.abyssHeroList, the GameSlot per-hero lists and MapDataAbyss.abyssHeroPic.
 * Start caches the Image and Text components, and LoadTextsAndPics writes to the private setting
 * texts, so Start must run before it. A hero counts as unlocked once the PlayerPrefs key
 * "abyss_hero_unlock_" + id exists. ChooseHero passes a set of gates and then either confirms the
 * hero, unlocks and confirms it, or queues a message box or system order. In edit mode the
 * AddHero* methods move and resize the hero picture and write the new rect back to the shared hero
 * data.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class HeroBar : MonoBehaviour
{
    /// <summary>
    /// 1-based: every lookup uses id - 1, so id must be at least 1 and no larger than the hero
    /// list.
    /// </summary>
    public int id; //编号
    public GameObject barBackPic;
    public GameObject heroPic;
    public GameObject heroName;
    public GameObject job;

    public GameObject lv;

    public GameObject desc;
    public GameObject lockIcon;//待解锁标志

    public GameObject expBar;
    public GameObject lockDesc;//解锁条件描述

    /// <summary>
    /// Start overwrites these public Image and Text fields with GetComponent results from the
    /// matching GameObjects, so values assigned in the Inspector are replaced.
    /// </summary>
    public Image barBackPicImage;
    public Image heroPicImage;
    Image lockIconImage;

    public Text heroNameText;
    public Text jobText;
    public Text lvText;
    public Text descText;
    public Text lockDescText;
    public GameObject editArea;
    public GameObject settingX;
    public GameObject settingY;
    public GameObject settingWidth;
    public GameObject settingHeight;
    Text settingXText;
    Text settingYText;
    Text settingWidthText;
    Text settingHeightText;

    /// <summary>
    /// Caches components and sets the edit area's visibility. Scale zero hides the edit area while
    /// the object stays active and its buttons stay wired.
    /// </summary>
    void Start()
    {
        barBackPicImage = barBackPic.GetComponent<Image>();
        heroPicImage = heroPic.GetComponent<Image>();
        lockIconImage = lockIcon.GetComponent<Image>();
        heroNameText = heroName.GetComponent<Text>();

        jobText = job.GetComponent<Text>();


        lvText = lv.GetComponent<Text>();
        descText = desc.GetComponent<Text>();
        lockDescText = lockDesc.GetComponent<Text>();
        // COPanelList.isEditModeOn is read only here, so toggling it later does not show or hide
        // the edit area of bars that already exist.
        if (COPanelList.isEditModeOn)
        {
            editArea.transform.localScale = Vector3.one;
        }
        else
        {
            editArea.transform.localScale = Vector3.zero;
        }
        // These four texts are private and only assigned here. AddHero* and LoadTextsAndPics write
        // to them, so calling those before Start would hit null references.
        settingXText = settingX.GetComponent<Text>();
        settingYText = settingY.GetComponent<Text>();
        settingWidthText = settingWidth.GetComponent<Text>();
        settingHeightText = settingHeight.GetComponent<Text>();

    }




    /// <summary>
    /// Reads the stored choose rect, shifts x by delta, moves the picture, refreshes the label and
    /// stores the rect again. For example, x 10 with delta -5 gives 5.
    /// </summary>
    public void AddHeroX(int delta)
    {
        Rect r = MapDataLib.abyss.abyssHeroList[id - 1].chooseUIRect;
        r = new Rect(r.x + delta, r.y, r.width, r.height);
        heroPic.transform.localPosition = new Vector3(r.x, r.y, 0);
        settingXText.text = r.x.ToString();
        // Rect is a value type and r is a local copy, so this write-back is what keeps the edit.
        // Without it the next LoadTextsAndPics would restore the old x.
        MapDataLib.abyss.abyssHeroList[id - 1].chooseUIRect = r;
    }

    /// <summary>
    /// Same pattern as AddHeroX, applied to y.
    /// </summary>
    public void AddHeroY(int delta)
    {
        Rect r = MapDataLib.abyss.abyssHeroList[id - 1].chooseUIRect;
        r = new Rect(r.x, r.y + delta, r.width, r.height);
        heroPic.transform.localPosition = new Vector3(r.x, r.y, 0);
        settingYText.text = r.y.ToString();
        MapDataLib.abyss.abyssHeroList[id - 1].chooseUIRect = r;
    }

    /// <summary>
    /// Width and height change RectTransform.sizeDelta rather than the position. Both dimensions
    /// are re-applied from the rect, so the current height is kept.
    /// </summary>
    public void AddHeroWidth(int delta)
    {
        Rect r = MapDataLib.abyss.abyssHeroList[id - 1].chooseUIRect;
        r = new Rect(r.x, r.y, r.width + delta, r.height);
        heroPic.GetComponent<RectTransform>().sizeDelta = new Vector2(r.width, r.height);
        settingWidthText.text = r.width.ToString();
        MapDataLib.abyss.abyssHeroList[id - 1].chooseUIRect = r;
    }

    /// <summary>
    /// Same as AddHeroWidth, applied to the height.
    /// </summary>
    public void AddHeroHeight(int delta)
    {
        Rect r = MapDataLib.abyss.abyssHeroList[id - 1].chooseUIRect;
        r = new Rect(r.x, r.y, r.width, r.height + delta);
        heroPic.GetComponent<RectTransform>().sizeDelta = new Vector2(r.width, r.height);
        settingHeightText.text = r.height.ToString();
        MapDataLib.abyss.abyssHeroList[id - 1].chooseUIRect = r;
    }


    // Update is called once per frame
    void Update()
    {
        CheckToUnlockShining();
    }

    /// <summary>
    /// Cycles the lock icon's color for a hero whose unlock condition is met but whose unlock key
    /// has not been written yet, as a cue that a click will unlock it.
    /// </summary>
    void CheckToUnlockShining()
    {
        // In test mode the flashing is limited to ids listed in openAbyssHeroList. Outside test
        // mode every qualifying hero flashes.
        if ((PlayerPrefs.HasKey("abyss_hero_unlock_" + id) == false) && IsReachUnlock)
        {
            if (MapDataLib.mdTestSetting.isTestMode && MapDataLib.mdTestSetting.openAbyssHeroList.Contains(id))
            {
                // Each channel follows cos(8t) with phase offsets of 8 and 16 radians, so it
                // repeats every 2π/8 ≈ 0.785 s. At t = 0 this gives r = 1, g ≈ -0.146 and b ≈
                // -0.958. Alpha stays at 1.
                lockIconImage.color = new Color(Mathf.Cos(Time.time * 8), Mathf.Cos(Time.time * 8 + 8), Mathf.Cos(Time.time * 8 + 16), 1.0f);
            }
            else if (MapDataLib.mdTestSetting.isTestMode == false)
            {
                lockIconImage.color = new Color(Mathf.Cos(Time.time * 8), Mathf.Cos(Time.time * 8 + 8), Mathf.Cos(Time.time * 8 + 16), 1.0f);
            }
        }
    }

    /// <summary>
    /// Fills the whole row from the static hero data and the save slot. It builds new sprites from
    /// the panel texture, selected by the 1-based panelType, and from the hero texture. Each sprite
    /// covers the full texture with its pivot at the centre.
    /// </summary>
    public void LoadTextsAndPics()
    {
        int panelType = MapDataLib.abyss.abyssHeroList[id - 1].panelType;
        barBackPicImage.sprite = Sprite.Create(MapDataAbyss.abyssHeroPanel[panelType - 1], new Rect(0, 0, MapDataAbyss.abyssHeroPanel[panelType - 1].width, MapDataAbyss.abyssHeroPanel[panelType - 1].height), new Vector2(0.5f, 0.5f));
        heroPicImage.sprite = Sprite.Create(MapDataAbyss.abyssHeroPic[id - 1], new Rect(0, 0, MapDataAbyss.abyssHeroPic[id - 1].width, MapDataAbyss.abyssHeroPic[id - 1].height), new Vector2(0.5f, 0.5f));
        // Applies the stored layout rect to the picture and mirrors its four numbers into the edit
        // labels, so the edit mode starts from the saved values.
        Rect r = MapDataLib.abyss.abyssHeroList[id - 1].chooseUIRect;
        heroPic.transform.localPosition = new Vector3(r.x, r.y, 0);
        heroPic.GetComponent<RectTransform>().sizeDelta = new Vector2(r.width, r.height);
        settingXText.text = r.x.ToString();
        settingYText.text = r.y.ToString();
        settingWidthText.text = r.width.ToString();
        settingHeightText.text = r.height.ToString();

        heroNameText.text = MapDataLib.abyss.abyssHeroList[id - 1].name;
        jobText.text = MapDataLib.abyss.abyssHeroList[id - 1].job;
        UpdateUnlockDescStr();

        // Shows the saved level when it is above zero, otherwise the hero's startLv. For example,
        // a saved 0 with startLv 3 fetches the "lv_n" string with 3 passed alongside "$n".
        int lv = 0;
        if (GameSlot.abyssHeroLvList[id - 1] > 0)
        {
            lv = GameSlot.abyssHeroLvList[id - 1];
        }
        else
        {
            lv = MapDataLib.abyss.abyssHeroList[id - 1].startLv;
        }
        lvText.text = SentenceBank.GetStr("lv_n", "$n", lv);
        descText.text = MapDataLib.abyss.abyssHeroList[id - 1].desc;
        // The lock icon stays visible unless the unlock key is stored.
        if (PlayerPrefs.HasKey("abyss_hero_unlock_" + id))
        {
            lockIcon.transform.localScale = Vector3.zero;
        }
        else
        {
            lockIcon.transform.localScale = Vector3.one;
        }



        // The bar's x scale is exp divided by the experience needed for the current level. For
        // example, exp 30 with 120 needed gives 0.25. A saved level of 0 hides the bar.
        int nowLv = GameSlot.abyssHeroLvList[id - 1];
        if (nowLv > 0)
        {
            int maxExp = MapDataLib.mdItemLib.GetExpNeedByLv(nowLv);
            expBar.transform.localScale = new Vector3(GameSlot.abyssHeroExpList[id - 1] * 1.0f / maxExp, 1, 1);
        }
        else
        {
            expBar.transform.localScale = Vector3.zero;
        }
        // This override runs after the lock-state logic above, so the icon stays hidden in that
        // version whatever the unlock key says.
        if (LoadManager.isFisherVersion)//Fisher版本，隐藏未解锁的锁
        {
            lockIcon.transform.localScale = Vector3.zero;
        }
    }

    /// <summary>
    /// Test mode shows a fixed locked message for ids outside openAbyssHeroList. Otherwise it
    /// appends the hero's condition text, built with the current IsReachUnlock result, to the
    /// "abyss_unlock_case" prefix.
    /// </summary>
    public void UpdateUnlockDescStr()
    {
        if (MapDataLib.mdTestSetting.isTestMode == true && MapDataLib.mdTestSetting.openAbyssHeroList.Contains(id) == false)
        {
            lockDescText.text = SentenceBank.GetStr("abyss_hero_lock_in_test_mode", "", "");
        }
        else
        {
            lockDescText.text = SentenceBank.GetStr("abyss_unlock_case", "", "") + MapDataLib.abyss.abyssHeroList[id - 1].UnlockCaseDesc(IsReachUnlock);
        }
    }

    /// <summary>
    /// The first three gates each log and return: edit mode, a scene other than abyss_choose, and a
    /// test-mode id that is not open. The scroll-position flag is then set before any branch, so it
    /// is also set on the paths that only queue a message box.
    /// </summary>
    public void ChooseHero()
    {
        if (COPanelList.isEditModeOn)
        {
            Debug.Log("COPanelList.isEditModeOn= " + COPanelList.isEditModeOn);
            return;
        }

        if (GameStatus.CurrentSceneState != SceneState.abyss_choose)
        {
            Debug.Log("current scenestage= " + GameStatus.CurrentSceneState);
            return;
        }
        if (MapDataLib.mdTestSetting.isTestMode == true && MapDataLib.mdTestSetting.openAbyssHeroList.Contains(id) == false)
        {
            Debug.Log(MapDataLib.mdTestSetting.isTestMode + "，" + MapDataLib.mdTestSetting.openAbyssHeroList.Contains(id));
            return;
        }
        COAbyss.toRemember_heroListLastScrollPosition = true;

        if (PlayerPrefs.HasKey("abyss_hero_unlock_" + id))
        {
            StartConfirm();
        }
        else
        {

            // With IsAllHeroOpen set, the hero is confirmed without writing the unlock key or
            // setting the starting level. It stays locked once that switch is off.
            if (LoadManager.IsAllHeroOpen)
            {
                StartConfirm();
            }
            else if (MapDataLib.abyss.abyssHeroList[id - 1].unlockCaseType == AbyssUnlockType.completeSurvey)
            {

                if (GameSlot.HasCompleteSurvey)
                {
                    UnlockRoleAndStartConfirm();
                }
                else
                {
                    COMsgbox.newMsgBoxList.Add(new MsgBox(SentenceBank.GetStr("abyss_survey_need_title", "", ""), SentenceBank.GetStr("abyss_survey_need_desc", "", ""), SystemFunctionType.StartSurvey, false));
                }
            }
            else if (IsReachUnlock)
            {
                UnlockRoleAndStartConfirm();
            }
            else
            {
                // A coin-unlocked hero the player cannot yet afford queues a positive_open_panel
                // system order. Any other unmet condition shows the "abyss_not_reach_unlock_case"
                // message box.
                if (MapDataLib.abyss.abyssHeroList[id - 1].unlockCaseType == AbyssUnlockType.hasBoughtByCoin)
                {
                    GameSlot.systemOrderFunctionList.Add(new SystemOrderFunctionUnit(SystemFunctionType.positive_open_panel));
                }
                else
                {
                    COMsgbox.newMsgBoxList.Add(new MsgBox("404", SentenceBank.GetStr("abyss_not_reach_unlock_case", "", ""), SystemFunctionType.none, false));
                }
            }
        }
    }

    /// <summary>
    /// Compares one progress value per unlockCaseType against unlockCaseValue with &gt;=. Types not
    /// matched above return false, except none, which returns true.
    /// </summary>
    bool IsReachUnlock
    {
        get
        {
            if (MapDataLib.abyss.abyssHeroList[id - 1].unlockCaseType == AbyssUnlockType.completeSurvey)
            {
                if (GameSlot.HasCompleteSurvey)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else if (MapDataLib.abyss.abyssHeroList[id - 1].unlockCaseType == AbyssUnlockType.abyssRecordStage)
            {
                // The best abyss stage total must reach the required value.
                if (GameSlot.AbyssBestStageTotal >= MapDataLib.abyss.abyssHeroList[id - 1].unlockCaseValue)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else if (MapDataLib.abyss.abyssHeroList[id - 1].unlockCaseType == AbyssUnlockType.abyssTime)
            {
                // Playing time is converted from seconds to hours. For example, 5400 s becomes
                // 1.5, which meets a value of 1 but not 2.
                if (GameSlot.totalAbyssPlayingTime / 3600.0f >= MapDataLib.abyss.abyssHeroList[id - 1].unlockCaseValue)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else if (MapDataLib.abyss.abyssHeroList[id - 1].unlockCaseType == AbyssUnlockType.beatTheMonsterTimes)
            {
                // Uses this hero's own beat counter, also indexed by id - 1.
                if (GameSlot.abyssHeroBeatCountList[id - 1] >= MapDataLib.abyss.abyssHeroList[id - 1].unlockCaseValue)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else if (MapDataLib.abyss.abyssHeroList[id - 1].unlockCaseType == AbyssUnlockType.bigEndingGot)
            {
                if (GameSlot.BigEndingGotCount >= MapDataLib.abyss.abyssHeroList[id - 1].unlockCaseValue)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else if (MapDataLib.abyss.abyssHeroList[id - 1].unlockCaseType == AbyssUnlockType.eggEndingGot)
            {
                if (GameSlot.EggEndingGotCount >= MapDataLib.abyss.abyssHeroList[id - 1].unlockCaseValue)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else if (MapDataLib.abyss.abyssHeroList[id - 1].unlockCaseType == AbyssUnlockType.gameCompletePct)
            {
                // CompletePctInt10000 is divided by 100. For example, 4550 becomes 45.5, which
                // meets a value of 45 but not 46.
                if ((GameSlot.CompletePctInt10000) / 100.0f >= MapDataLib.abyss.abyssHeroList[id - 1].unlockCaseValue)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else if (MapDataLib.abyss.abyssHeroList[id - 1].unlockCaseType == AbyssUnlockType.normalEndingGot)
            {
                if (GameSlot.NormalEndingGotCount >= MapDataLib.abyss.abyssHeroList[id - 1].unlockCaseValue)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else if (MapDataLib.abyss.abyssHeroList[id - 1].unlockCaseType == AbyssUnlockType.totalPlayTime)
            {
                // Same seconds-to-hours conversion as the abyss case, but using the total playing
                // time.
                if (GameSlot.totalPlayingTime / 3600.0f >= MapDataLib.abyss.abyssHeroList[id - 1].unlockCaseValue)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else if (MapDataLib.abyss.abyssHeroList[id - 1].unlockCaseType == AbyssUnlockType.hasBoughtByCoin)
            {
                // The coin case only checks that the stored "positive_coin" balance covers the
                // price. The coins are deducted in UnlockRoleAndStartConfirm. A missing key, or
                // any exception while reading it, counts as not reached.
                if (PlayerPrefs.HasKey("positive_coin"))
                {
                    try
                    {
                        if (PlayerPrefs.GetInt("positive_coin") >= MapDataLib.abyss.abyssHeroList[id - 1].unlockCaseValue)
                        {
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                    catch
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            else
            {
                if (MapDataLib.abyss.abyssHeroList[id - 1].unlockCaseType == AbyssUnlockType.none)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }
    }

    /// <summary>
    /// Persists the unlock with the current local time as the value; this class only ever checks
    /// that the key exists. It then sets the hero's level to startLv, so LoadTextsAndPics will show
    /// the saved level and the exp bar.
    /// </summary>
    void UnlockRoleAndStartConfirm()
    {
        PlayerPrefs.SetString("abyss_hero_unlock_" + id, System.DateTime.Now.ToString("yyyy-MM-dd HH:mm"));
        GameSlot.abyssHeroLvList[id - 1] = MapDataLib.abyss.abyssHeroList[id - 1].startLv;
        if (MapDataLib.abyss.abyssHeroList[id - 1].unlockCaseType == AbyssUnlockType.hasBoughtByCoin)
        {
            // For coin unlocks, queues a negative coin change equal to the price (a price of 500
            // gives -500) with type 100, and flags the hero list as changed.
            COOtherFunction.readyToAddCoinType = 100;
            COOtherFunction.readyToAddCoinValue = -1 * MapDataLib.abyss.abyssHeroList[id - 1].unlockCaseValue;
            COAbyss.abyssHeroChanged = true;
        }

        StartConfirm();
        // The lock icon is hidden straight away instead of waiting for the next LoadTextsAndPics.
        lockIcon.transform.localScale = Vector3.zero;
    }

    /// <summary>
    /// Records the chosen hero, then picks the 1-based index of the largest of the first three
    /// weaponPowerList entries. Because the comparison is a strict &gt;, ties keep the earlier
    /// index: [0.5, 0.9, 0.9] gives 2. The list needs at least three entries.
    /// </summary>
    void StartConfirm()
    {
        GameSlot.currentChoosedAbyssHeroId = id;
        List<float> wpList = MapDataLib.abyss.abyssHeroList[id - 1].weaponPowerList;
        int max = 1;
        for (int i = 2; i <= 3; ++i)
        {
            if (wpList[i - 1] > wpList[max - 1])
            {
                max = i;
            }
        }
        COAbyss.initWeaponType = max;//选角色的时候设置一下初始炮台
        COAbyss.readyToOpenHeroChoosedPanel = true;
    }

}
