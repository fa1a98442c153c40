/*
 * Drives the abyss ranking list screen. Each frame, once GameStatus.hasLoadAll is set, it flashes
 * an alert beside the newest record, opens the detail panel when readyToUpdateDetail is raised,
 * switches panels on Tab, redraws the record bars when readyToUpdateRankingListStr is raised, and
 * runs a pending delete order from GameSlot.systemOrderFunctionList. Records come from
 * GameSlot.abyssRecordList, chosen by panelId (1 to 4) and paged by pageId; these static fields
 * are the state this component shares with other scripts. The help and detail panels slide in and
 * out through paired coroutines, which also move GameStatus.CurrentSceneState between the list,
 * help and detail states. Deleting a record is a two-step flow: a message box is queued first, and
 * the confirmed delete comes back as a system order.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class COAbyssRankingList : MonoBehaviour
{
    /// <summary>
    /// 1-based index into the current panel's record list, read by the detail, delete and
    /// share-code methods, so it must be set before readyToUpdateDetail is raised.
    /// </summary>
    public static int currentChoosedRecordId = 0;
    /// <summary>
    /// Raised from outside this class; Update clears it and calls OpenRankingListDetail, which only
    /// acts in the abyss_ranking_list state.
    /// </summary>
    public static bool readyToUpdateDetail = false;
    /// <summary>
    /// Set by ContinueShareCode to the chosen record's backupStr just before the
    /// abyss_code_continue order is queued.
    /// </summary>
    public static string currentShareCode = "";
    /// <summary>
    /// 1-based page number. AddPage wraps it at both ends and AddPanelId resets it to 1.
    /// </summary>
    public static int pageId = 1;
    /// <summary>
    /// 1-based panel number kept in 1..4. It selects the record list, the title key suffix and the
    /// background texture (backTexList[panelId - 1]).
    /// </summary>
    public static int panelId = 1;
    /// <summary>
    /// Raised from outside this class; Update clears it and redraws the list texts in any scene
    /// state once loading is done.
    /// </summary>
    public static bool readyToUpdateRankingListStr = false;


    #region [AbyssRankingList]

    [SerializeField]
    private List<Texture2D> backTexList = new List<Texture2D>();
    [SerializeField]
    private List<GameObject> panelChoice = new List<GameObject>();
    [SerializeField]
    private List<GameObject> detailStrList = new List<GameObject>();
    /// <summary>
    /// Filled in Start in the same order as detailStrList. UpdateRankingListDetail writes indices 0
    /// to 3.
    /// </summary>
    private List<Text> detailStrText = new List<Text>();
    [SerializeField]
    private List<GameObject> detailBtnList = new List<GameObject>();
    [SerializeField]
    private GameObject abyss_rankinglist_newRecord_alert;
    private Text abyss_rankinglist_newRecord_alert_text;
    [SerializeField]
    private GameObject versionStr;
    private Text versionStrText;
    [SerializeField]
    private List<GameObject> abyss_rankinglist_record_bar_list = new List<GameObject>();
    /// <summary>
    /// Parallel to abyss_rankinglist_record_bar_list. Each bar's id is its 1-based slot on the
    /// page.
    /// </summary>
    private List<RecordUnitBar> recordUnitBarList = new List<RecordUnitBar>();
    [SerializeField]
    private GameObject abyss_rankinglist_title;
    private Text abyss_rankinglist_title_text;
    [SerializeField]
    private GameObject backPic;
    private Image backPicImage;
    /// <summary>
    /// The backPic RectTransform size, read once in Start and used as the source rect for every
    /// Sprite.Create from a panel background texture.
    /// </summary>
    private float backPicWidth;
    private float backPicHeight;


    [SerializeField]
    private GameObject rankingListHelpPanel;
    [SerializeField]
    private GameObject rankingListHelp_helpTitleStr;
    private Text rankingListHelp_helpTitleStrText;
    [SerializeField]
    private GameObject rankingListHelp_helpDescStr;
    private Text rankingListHelp_helpDescStrText;
    [SerializeField]
    private GameObject rankingListHelp_secretHintStr;
    private Text rankingListHelp_secretHintStrText;
    [SerializeField]
    private GameObject rankingListHelp_secretBtn;

    [SerializeField]
    private GameObject detailPanel;
    /// <summary>
    /// Left and right are the two detail buttons' positions captured in Start. Middle keeps the
    /// left button's height at x 0 and is used when only one button shows.
    /// </summary>
    Vector3 detailBtnPosition_left;
    Vector3 detailBtnPosition_middle;
    Vector3 detailBtnPosition_right;

    [SerializeField]
    private GameObject pageStr;
    private Text pageStrText;

    

    // Start is called before the first frame update
    void Start()
    {
        abyss_rankinglist_newRecord_alert_text = abyss_rankinglist_newRecord_alert.GetComponent<Text>();
        versionStrText = versionStr.GetComponent<Text>();



        // Bar ids are 1-based, so the bar at list index 0 gets id 1.
        for (int i = 1; i <= abyss_rankinglist_record_bar_list.Count; i++)
        {
            recordUnitBarList.Add(abyss_rankinglist_record_bar_list[i - 1].GetComponent<RecordUnitBar>());
            recordUnitBarList[i - 1].id = i;
        }


        pageStrText = pageStr.GetComponent<Text>();
        



        abyss_rankinglist_title_text = abyss_rankinglist_title.GetComponent<Text>();
        backPicImage = backPic.GetComponent<Image>();
        backPicWidth = backPic.GetComponent<RectTransform>().sizeDelta.x;
        backPicHeight = backPic.GetComponent<RectTransform>().sizeDelta.y;



        // The first choice is full size and the second is at 0.7 scale, which matches the starting
        // panelId of 1. AddPanelId applies the same rule whenever the panel changes.
        panelChoice[0].transform.localScale = Vector3.one;
        panelChoice[1].transform.localScale = new Vector3(0.7f, 0.7f, 1f);

        // Zero scale keeps the help and detail panels hidden until their open coroutines set the
        // scale to one.
        rankingListHelpPanel.transform.localScale = Vector3.zero;
        rankingListHelp_helpTitleStrText = rankingListHelp_helpTitleStr.GetComponent<Text>();
        rankingListHelp_helpDescStrText = rankingListHelp_helpDescStr.GetComponent<Text>();
        rankingListHelp_secretHintStrText = rankingListHelp_secretHintStr.GetComponent<Text>();

        detailPanel.transform.localScale = Vector3.zero;
        for (int a = 1; a <= detailStrList.Count; a++)
        {
            detailStrText.Add(detailStrList[a - 1].GetComponent<Text>());
        }
        detailPanel.transform.localPosition = new Vector3(-540f, 0f, 0f);

        detailBtnPosition_left = detailBtnList[0].transform.localPosition;
        detailBtnPosition_right = detailBtnList[1].transform.localPosition;
        detailBtnPosition_middle = new Vector3(0f, detailBtnPosition_left.y, 0f);
    }

    // Update is called once per frame
    void Update()
    {
        if (GameStatus.hasLoadAll)
        {
            // Record flashing, detail opening and Tab switching only run on the list screens. The
            // text redraw and the system order check below run in any scene.
            if (GameStatus.CurrentSceneState == SceneState.abyss_ranking_list || GameStatus.CurrentSceneState == SceneState.abyss_ranking_list_outside)
            {
                UpdateShinningRecord();

                if (readyToUpdateDetail == true)
                {
                    readyToUpdateDetail = false;
                    OpenRankingListDetail();
                }


                if (Input.GetKeyUp(KeyCode.Tab))
                {
                    // Tab steps by two, so panels alternate 1 and 3, or 2 and 4. For example 3 + 2
                    // = 5 wraps through (5 - 1) % 4 + 1 to 1.
                    AddPanelId(2);
                }
            }


            if (readyToUpdateRankingListStr == true)
            {
                readyToUpdateRankingListStr = false;
                UpdateAbyssRankinglistTexts();
            }

            CheckSystemOrderList();
        }


    }

    /// <summary>
    /// Shows the flashing alert beside the bar holding GameSlot.currentAbyssRankingId, but only
    /// when that record falls on the shown page of GameSlot.targetPanelId. In every other case,
    /// including an id of 0, the alert is hidden.
    /// </summary>
    private void UpdateShinningRecord()
    {
        if (GameSlot.currentAbyssRankingId > 0)
        {
            // Converts the 1-based ranking id into a slot and a page. With a show count of 8 and
            // id 10, index = 9 % 8 + 1 = 2 and page = ceil(10 / 8) = 2.
            int currentIndex = (GameSlot.currentAbyssRankingId - 1) % GameSlot.maxAbyssRankingRecordShowCount + 1;
            int currentPage = Mathf.CeilToInt(GameSlot.currentAbyssRankingId * 1f / GameSlot.maxAbyssRankingRecordShowCount);

            if (pageId == currentPage && panelId == GameSlot.targetPanelId)
            {
                abyss_rankinglist_newRecord_alert.transform.localScale = Vector3.one;
                abyss_rankinglist_newRecord_alert.transform.localPosition = new Vector3(-240, abyss_rankinglist_record_bar_list[currentIndex - 1].transform.localPosition.y, 0);

                // The three channels use the same cosine frequency with phase offsets of 0, 8 and
                // 16, so the text colour cycles continuously.
                abyss_rankinglist_newRecord_alert_text.color =
                    new Color(
                        Mathf.Cos(Time.time * 8),
                        Mathf.Cos(Time.time * 8 + 8),
                        Mathf.Cos(Time.time * 8 + 16)
                        );
            }
            else
            {
                abyss_rankinglist_newRecord_alert.transform.localScale = Vector3.zero;
            }


        }
        else
        {
            abyss_rankinglist_newRecord_alert.transform.localScale = Vector3.zero;
        }
    }

    /// <summary>
    /// Handles only the head of the shared order queue, and only when it is a delete order. Any
    /// other type returns before the removal, leaving the order in place.
    /// </summary>
    private void CheckSystemOrderList()
    {

        if (GameSlot.systemOrderFunctionList.Count > 0)
        {
            if (GameSlot.systemOrderFunctionList[0].funType == SystemFunctionType.abyss_rankinglist_delete)
            {
                ConfirmDeleteSlot();
            }
            else
            {
                return;
            }
            // Clearing the flag and removing the head entry makes the delete run once.
            GameSlot.isSystemOrderFunctionOn = false;
            GameSlot.systemOrderFunctionList.RemoveAt(0);
        }
    }


    /// <summary>
    /// Rewrites the version, title, background, every bar and the page label for the current
    /// panelId and pageId. Bars past the end of the record list get empty strings.
    /// </summary>
    private void UpdateAbyssRankinglistTexts()
    {
        versionStrText.text = LoadManager.VersionText;
        abyss_rankinglist_title_text.text = SentenceBank.GetStr("abyss_ranking_list_title_" + panelId);
        // A new sprite is created from the panel's texture on every redraw.
        backPicImage.sprite = Sprite.Create(backTexList[panelId - 1], new Rect(0, 0, backPicWidth, backPicHeight), new Vector2(0.5f, 0.5f));
        // Offset of the page's first record. With 8 bars on page 3, index is 16 and the bars show
        // records 17 to 24.
        int index = (pageId - 1) * abyss_rankinglist_record_bar_list.Count;
        for (int a = 1; a <= abyss_rankinglist_record_bar_list.Count; a++)
        {
            int trueIndex = index + a;
            if (trueIndex <= GameSlot.abyssRecordList[panelId - 1].Count)
            {
                AbyssResult newRecord = GameSlot.abyssRecordList[panelId - 1][trueIndex - 1];
                string heroLvStr = SentenceBank.GetStr("lv_n", "$n", newRecord.heroLv);
                string nameStr = MapDataLib.abyss.abyssHeroList[newRecord.heroId - 1].name + "\n";
                string timeUsedStr = MyStrFunc.GetRecordTimeByFloat(newRecord.recordTime);
                string stageStr = "";
                int reachedStage = newRecord.reachedStage;
                // Stage values above 9999 are displayed as ∞ both here and in the detail panel.
                if (reachedStage > 9999)
                {
                    stageStr = "∞";
                }
                else
                {
                    stageStr = reachedStage.ToString();
                }

                // The final WriteTexts flag is true only for panels 2 to 4, startVersion_x1000
                // above 1519 and a non-empty backupStr. This is the same test that sets allowShare
                // in UpdateRankingListDetail.
                if (panelId > 1 && newRecord.startVersion_x1000 > 1519 && newRecord.backupStr != "")
                {
                    recordUnitBarList[a - 1].WriteTexts(trueIndex.ToString(), heroLvStr + nameStr, stageStr, timeUsedStr, true);
                }
                else
                {
                    recordUnitBarList[a - 1].WriteTexts(trueIndex.ToString(), heroLvStr + nameStr, stageStr, timeUsedStr, false);
                }
            }
            else
            {
                recordUnitBarList[a - 1].WriteTexts("", "", "", "", false);
            }
        }
        // Shown as current over total, e.g. "2/5".
        pageStrText.text = pageId + "/" + GameSlot.MaxAbyssRecordListPage(panelId);
    }

    /// <summary>
    /// Wraps at both ends: moving past the last page goes to page 1, and moving below 1 goes to the
    /// last page.
    /// </summary>
    public void AddPage(int delta)
    {
        pageId += delta;
        if (pageId > GameSlot.MaxAbyssRecordListPage(panelId))
        {
            pageId = 1;
        }
        if (pageId < 1)
        {
            pageId = GameSlot.MaxAbyssRecordListPage(panelId);
        }
        UpdateAbyssRankinglistTexts();
    }

    public void AddPanelId(int delta)
    {
        panelId += delta;
        // Wraps back into 1..4. For example 6 becomes (5 % 4) + 1 = 2, and -1 becomes 3 after
        // adding 4.
        if (panelId > 4)
        {
            panelId = (panelId - 1) % 4 + 1;
        }
        else if (panelId < 1)
        {
            panelId += 4;
            panelId = (panelId - 1) % 4 + 1;
        }

        // Panel 1 enlarges the first choice; panels 2 to 4 all enlarge the second.
        if (panelId == 1)
        {
            panelChoice[0].transform.localScale = Vector3.one;
            panelChoice[1].transform.localScale = new Vector3(0.7f, 0.7f, 1f);
        }
        else
        {
            panelChoice[0].transform.localScale = new Vector3(0.7f, 0.7f, 1f);
            panelChoice[1].transform.localScale = Vector3.one;
        }



        // The page resets to 1 because each panel has its own page count.
        pageId = 1;
        UpdateAbyssRankinglistTexts();
    }


    #region [RankingList Help]

    /// <summary>
    /// Opens only from the list state and switches to the help state first. Both coroutines are
    /// stopped by name, as they were started, so a half-finished close animation cannot fight the
    /// new open.
    /// </summary>
    public void OpenRankingListHelp()
    {
        if (GameStatus.CurrentSceneState == SceneState.abyss_ranking_list)
        {
            UpdateRankingListHelpDisplay();
            GameStatus.CurrentSceneState = SceneState.abyss_ranking_list_help;
            StopCoroutine("OpenRankingListHelpCR");
            StopCoroutine("CloseRankingListHelpCR");
            StartCoroutine("OpenRankingListHelpCR");
        }
    }

    IEnumerator OpenRankingListHelpCR()
    {
        rankingListHelpPanel.transform.localPosition = new Vector3(-540f, 0f, 0f);
        rankingListHelpPanel.transform.localScale = Vector3.one;
        // Runs for about half a second. Each frame covers 15 × deltaTime of the remaining
        // distance, capped at 1 (0.25 per frame at 60 fps), and the line after the loop snaps the
        // panel exactly to its target.
        for (float t = 0f; t <= 0.5f; t += Time.deltaTime)
        {
            rankingListHelpPanel.transform.localPosition = Vector3.Lerp(rankingListHelpPanel.transform.localPosition, Vector3.zero, Mathf.Min(1f, 15f * Time.deltaTime));
            yield return 0;
        }
        rankingListHelpPanel.transform.localPosition = Vector3.zero;
    }

    public void CloseRankingListHelp()
    {
        if (GameStatus.CurrentSceneState == SceneState.abyss_ranking_list_help)
        {
            GameStatus.CurrentSceneState = SceneState.abyss_ranking_list;
            StopCoroutine("OpenRankingListHelpCR");
            StopCoroutine("CloseRankingListHelpCR");
            StartCoroutine("CloseRankingListHelpCR");
        }
    }
    IEnumerator CloseRankingListHelpCR()
    {
        rankingListHelpPanel.transform.localPosition = Vector3.zero;
        for (float t = 0f; t <= 0.5f; t += Time.deltaTime)
        {
            rankingListHelpPanel.transform.localPosition = Vector3.Lerp(rankingListHelpPanel.transform.localPosition, new Vector3(540f, 0f, 0f), Mathf.Min(1f, 15f * Time.deltaTime));
            yield return 0;
        }
        rankingListHelpPanel.transform.localPosition = new Vector3(540f, 0f, 0f);
        // After sliding off to the right the panel is hidden by zero scale. The open coroutine
        // always restarts it from the left.
        rankingListHelpPanel.transform.localScale = Vector3.zero;
    }
    private void UpdateRankingListHelpDisplay()
    {
        rankingListHelp_helpTitleStrText.text = SentenceBank.GetStr("abyss_ranking_list_help_title");
        rankingListHelp_helpDescStrText.text = SentenceBank.GetStr("abyss_ranking_list_help_desc");


        // If AbyssBest1_50_seconds is positive or the endless best stage has reached
        // EndlessModeGrailTarget, the display text is shown along with the button. Otherwise the
        // hint text is shown and the button is hidden.
        if (GameSlot.AbyssBest1_50_seconds > 0f || GameSlot.AbyssEndlessBestStage >= GameSlot.EndlessModeGrailTarget)
        {
            rankingListHelp_secretHintStrText.text = SentenceBank.GetStr("abyss_ranking_list_help_secret_display", "$n", GameSlot.EndlessModeGrailTarget.ToString());
            rankingListHelp_secretBtn.transform.localScale = Vector3.one;
        }
        else
        {
            rankingListHelp_secretHintStrText.text = SentenceBank.GetStr("abyss_ranking_list_help_secret_hint", "$n", GameSlot.EndlessModeGrailTarget.ToString());
            rankingListHelp_secretBtn.transform.localScale = Vector3.zero;
        }

    }

    public void JumpToSecreteQQGroup()
    {
        JumpToSecreteQQGroup_Static();
    }

    /// <summary>
    /// Static so it can be called without an instance. It records MyMathf.StdDay() under a
    /// PlayerPrefs key before calling MyLinks.
    /// </summary>
    public static void JumpToSecreteQQGroup_Static()
    {
        PlayerPrefs.SetInt("abyss_added_secret_group", MyMathf.StdDay());
        MyLinks.OpenSecretQQGroup();
    }
    #endregion



    #region [RankingList Detail]
    /// <summary>
    /// Same pattern as the help panel: it fills the texts, switches to the detail state and then
    /// starts the slide-in.
    /// </summary>
    public void OpenRankingListDetail()
    {
        if (GameStatus.CurrentSceneState == SceneState.abyss_ranking_list)
        {
            UpdateRankingListDetail();
            GameStatus.CurrentSceneState = SceneState.abyss_ranking_list_detail;
            StopCoroutine("OpenRankingListDetailCR");
            StopCoroutine("CloseRankingListDetailCR");
            StartCoroutine("OpenRankingListDetailCR");
        }
    }

    IEnumerator OpenRankingListDetailCR()
    {
        detailPanel.transform.localPosition = new Vector3(-540f, 0f, 0f);
        detailPanel.transform.localScale = Vector3.one;
        for (float t = 0f; t <= 0.5f; t += Time.deltaTime)
        {
            detailPanel.transform.localPosition = Vector3.Lerp(detailPanel.transform.localPosition, Vector3.zero, Mathf.Min(1f, 15f * Time.deltaTime));
            yield return 0;
        }
        detailPanel.transform.localPosition = Vector3.zero;
    }

    public void CloseRankingListDetail()
    {
        if (GameStatus.CurrentSceneState == SceneState.abyss_ranking_list_detail)
        {
            GameStatus.CurrentSceneState = SceneState.abyss_ranking_list;
            StopCoroutine("OpenRankingListDetailCR");
            StopCoroutine("CloseRankingListDetailCR");
            StartCoroutine("CloseRankingListDetailCR");
        }
    }
    IEnumerator CloseRankingListDetailCR()
    {
        detailPanel.transform.localPosition = Vector3.zero;
        for (float t = 0f; t <= 0.5f; t += Time.deltaTime)
        {
            detailPanel.transform.localPosition = Vector3.Lerp(detailPanel.transform.localPosition, new Vector3(540f, 0f, 0f), Mathf.Min(1f, 15f * Time.deltaTime));
            yield return 0;
        }
        detailPanel.transform.localPosition = new Vector3(540f, 0f, 0f);
        detailPanel.transform.localScale = Vector3.zero;
    }
    /// <summary>
    /// Reads the record at currentChoosedRecordId on the current panel, so that id must be valid
    /// for abyssRecordList[panelId - 1].
    /// </summary>
    private void UpdateRankingListDetail()
    {
        int nowId = currentChoosedRecordId;

        AbyssResult newRecord = GameSlot.abyssRecordList[panelId - 1][nowId - 1];

        string heroLvStr = SentenceBank.GetStr("lv_n", "$n", newRecord.heroLv);
        string nameStr = MapDataLib.abyss.abyssHeroList[newRecord.heroId - 1].name + "\n";
        string stageStr = "";
        int reachedStage = newRecord.reachedStage;
        if (reachedStage > 9999)
        {
            stageStr = "∞";
        }
        else
        {
            stageStr = reachedStage.ToString();
        }
        string timeUsedStr = MyStrFunc.GetRecordTimeByFloat(newRecord.recordTime);
        // Versions are stored times 1000 and printed with three decimals, e.g. 1520 becomes
        // "1.520", using the current culture's decimal separator.
        string startVersion = string.Format("{0:f3}", newRecord.startVersion_x1000 * 0.001f);
        string endVersion = string.Format("{0:f3}", newRecord.endVersion_x1000 * 0.001f);

        detailStrText[0].text = heroLvStr + nameStr;
        detailStrText[1].text = stageStr;
        detailStrText[2].text = timeUsedStr;
        // Comparing the formatted strings means a record that started and ended on the same
        // version shows one number instead of a range.
        if (startVersion == endVersion)
        {
            detailStrText[3].text = startVersion;
        }
        else
        {
            detailStrText[3].text = startVersion + " - " + endVersion;
        }


        bool allowShare = false;
        if (panelId > 1 && newRecord.startVersion_x1000 > 1519 && newRecord.backupStr != "")
        {
            allowShare = true;
        }

        // The first button is always visible. The second appears only when sharing is allowed;
        // otherwise the first button moves to the centre.
        detailBtnList[0].transform.localScale = Vector3.one;

        if (allowShare == true)
        {
            detailBtnList[1].transform.localScale = Vector3.one;
            detailBtnList[0].transform.localPosition = detailBtnPosition_left;
            detailBtnList[1].transform.localPosition = detailBtnPosition_right;
        }
        else
        {
            detailBtnList[1].transform.localScale = Vector3.zero;
            detailBtnList[0].transform.localPosition = detailBtnPosition_middle;
        }

    }

    /// <summary>
    /// Only queues the confirmation message box. The removal happens later, when the
    /// abyss_rankinglist_delete order reaches CheckSystemOrderList.
    /// </summary>
    public void TryDeleteSlot()
    {
        COMsgbox.newMsgBoxList.Add(new MsgBox(SentenceBank.GetStr("abyss_ranking_list_confirm_delete_title"), SentenceBank.GetStr("abyss_ranking_list_confirm_delete_desc"), SystemFunctionType.abyss_rankinglist_delete, false));
    }



    /// <summary>
    /// Removes the chosen record, then clamps pageId so it does not point past the new last page.
    /// It saves, redraws and closes the detail panel, and resetting currentAbyssRankingId to 0
    /// makes UpdateShinningRecord hide the alert.
    /// </summary>
    private void ConfirmDeleteSlot()
    {
        GameSlot.abyssRecordList[panelId - 1].RemoveAt(currentChoosedRecordId - 1);
        pageId = Mathf.Min(pageId, GameSlot.MaxAbyssRecordListPage(panelId));

        GameSlot.SaveAbyssGlobalData();
        UpdateAbyssRankinglistTexts();
        // This closes only if the scene is still in the detail state.
        CloseRankingListDetail();
        GameSlot.currentAbyssRankingId = 0;
    }


    #region [Share Code]

    /// <summary>
    /// Copies the chosen record's backupStr into currentShareCode and sets the list state directly
    /// instead of going through CloseRankingListDetail's state check. It then slides the detail
    /// panel out and queues abyss_code_continue for another handler.
    /// </summary>
    public void ContinueShareCode()
    {
        Debug.Log("开始深渊无尽续关");
        currentShareCode = GameSlot.abyssRecordList[panelId - 1][currentChoosedRecordId - 1].backupStr;
        GameStatus.CurrentSceneState = SceneState.abyss_ranking_list;
        StopCoroutine("OpenRankingListDetailCR");
        StopCoroutine("CloseRankingListDetailCR");
        StartCoroutine("CloseRankingListDetailCR");
        GameSlot.AddSystemOrderFunction(SystemFunctionType.abyss_code_continue);
    }
    #endregion
    #endregion

    #endregion

}
