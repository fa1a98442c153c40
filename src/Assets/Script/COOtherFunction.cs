/*
 * Runs a panel of daily reward buttons that grant "positive" coins kept in PlayerPrefs. Button
 * handlers queue a message box or a system order; CheckSystemOrderList turns the order at the head
 * of GameSlot.systemOrderFunctionList into a readyToAddCoinType code, and Update then adds the
 * coins, records today's claim, refreshes the buttons and uploads. Each reward type N keeps a
 * '|'-separated list of PositiveRecord strings under "positive_record_N", and a type counts as
 * claimed when any record's day equals MyMathf.StdDay(). Types 4 and 5 first need 60 accumulated
 * StdSecond units, measured from opening the link to the matching exit order. The coin total is
 * mirrored into 16 GameSlot.positiveCoin entries.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;

/// <summary>
/// One claim entry, serialised as "day#comment"; for example, totalDay 5 with comment "x" gives
/// "5#x".
/// </summary>
public class PositiveRecord
{
    public int totalDay;
    public string comment;
    public PositiveRecord()
    {
        this.totalDay = 1;
        this.comment = "no comment";
    }
    public PositiveRecord(int day1, string comment1)
    {
        this.totalDay = day1;
        this.comment = comment1;
    }
    /// <summary>
    /// Parses the "day#comment" form. If the day part is not an integer, the error bullet is shown
    /// and totalDay keeps the int default of 0, because this constructor does not chain to the
    /// parameterless one. With no '#' at all, splitResult[1] throws, and callers rely on their own
    /// catch blocks for that. Only the text between the first and second '#' becomes the comment.
    /// </summary>
    public PositiveRecord(string dataStr)
    {
        string[] splitResult = dataStr.Split('#');
        try
        {
            this.totalDay = int.Parse(splitResult[0]);
        }
        catch
        {
            TextBullet.printErrorInfoBullet("total day int parse error", 80f);
        }
        this.comment = splitResult[1];
    }
    public string DataStr
    {
        get
        {
            return totalDay + "#" + comment;
        }
    }
}

public class COOtherFunction : MonoBehaviour
{
    [SerializeField]
    GameObject cultivatePanel;

    [SerializeField]
    GameObject positiveCoinStr;
    /// <summary>
    /// Cached in Start, so the text updates must not run before Start has filled it.
    /// </summary>
    Text positiveCoinStrText;

    [SerializeField]
    List<GameObject> positiveBtnStr = new List<GameObject>();
    /// <summary>
    /// Parallel to positiveBtnStr: entry i-1 is the label of reward type i, which is the same index
    /// HasGotPositiveCoinToday receives.
    /// </summary>
    List<Text> positiveBtnStrText = new List<Text>();

    /// <summary>
    /// The panel slides in from x=540 to the centre and leaves toward x=-540, so it always enters
    /// from one side and exits on the other.
    /// </summary>
    Vector3 cultivatePanelStartPosition = new Vector3(540, -60, 0);
    Vector3 cultivatePanelCenterPosition = new Vector3(0, -60, 0);
    Vector3 cultivatePanelEndPosition = new Vector3(-540, -60, 0);

    /// <summary>
    /// 0 means nothing pending, 1 to 5 are the daily reward types and 100 adds readyToAddCoinValue.
    /// Update resets it to 0 after handling it.
    /// </summary>
    public static int readyToAddCoinType = 0;
    public static int readyToAddCoinValue = 0;

    /// <summary>
    /// Accumulated StdSecond differences for the two timed rewards, compared against 60 in
    /// UpdatePositiveBtnDisplay and the Open handlers.
    /// </summary>
    public static int TodayForumTime = 0;
    public static int TodayQQGroupTime = 0;
    /// <summary>
    /// Set when a timed link is opened and read when the matching exit order arrives.
    /// </summary>
    public static int pauseStartTime = 0;

    void Start()
    {
        positiveCoinStrText = positiveCoinStr.GetComponent<Text>();
        for (int ii = 1; ii <= positiveBtnStr.Count; ii++)
        {
            positiveBtnStrText.Add(positiveBtnStr[ii - 1].GetComponent<Text>());
        }
    }

    /// <summary>
    /// CheckSystemOrderList runs first, so an order consumed this frame sets readyToAddCoinType and
    /// gets its coins in the same frame. Types 1 to 5 add a fixed 10 coins and log today's claim.
    /// Type 100 adds the order's coefficient and writes no claim record.
    /// </summary>
    void Update()
    {
        CheckSystemOrderList();
        if (readyToAddCoinType > 0)
        {
            if (readyToAddCoinType == 1)
            {
                TryAddCoin(10);
                SetTodayPositiveComplete(1);
            }
            else if (readyToAddCoinType == 2)
            {
                TryAddCoin(10);
                SetTodayPositiveComplete(2);
            }
            else if(readyToAddCoinType== 3)
            {
                TryAddCoin(10);
                SetTodayPositiveComplete(3);
            }
            else if (readyToAddCoinType == 4)
            {
                TryAddCoin(10);
                SetTodayPositiveComplete(4);
            }
            else if (readyToAddCoinType == 5)
            {
                TryAddCoin(10);
                SetTodayPositiveComplete(5);
            }
            else if (readyToAddCoinType == 100)
            {
                TryAddCoin(readyToAddCoinValue);
            }

            UpdatePositiveBtnDisplay();
            // Cleared before uploading so the same grant is not repeated on the next frame.
            readyToAddCoinType = 0;//clear

            GameSlot.UploadPositiveCoin();
        }
    }

    private void PauseTimeCounting()
    {
        if(GameStatus.CurrentSceneState!= SceneState.positive_forum_pause)
        {
            return;
        }
    }

    /// <summary>
    /// Only the head of the shared order list is inspected. A recognised type clears
    /// GameSlot.isSystemOrderFunctionOn and removes the entry. Any other type returns early and is
    /// left at the head untouched.
    /// </summary>
    private void CheckSystemOrderList()
    {
        if (GameSlot.systemOrderFunctionList.Count > 0)
        {
            if (GameSlot.systemOrderFunctionList[0].funType == SystemFunctionType.positive_open_panel)
            {
                OpenDailyCultivate();
            }
            else if (GameSlot.systemOrderFunctionList[0].funType == SystemFunctionType.positive_add_coin_daily_kind)
            {
                readyToAddCoinType = 1;
            }
            else if (GameSlot.systemOrderFunctionList[0].funType == SystemFunctionType.positive_add_coin_daily_up)
            {
                readyToAddCoinType = 2;
            }
            else if (GameSlot.systemOrderFunctionList[0].funType == SystemFunctionType.positive_add_coin_daily_health)
            {
                readyToAddCoinType = 3;
            }
            else if (GameSlot.systemOrderFunctionList[0].funType == SystemFunctionType.positive_add_coin_forum)
            {
                readyToAddCoinType = 4;
            }
            else if (GameSlot.systemOrderFunctionList[0].funType == SystemFunctionType.positive_add_coin_QQGroup)
            {
                readyToAddCoinType = 5;
            }
            else if (GameSlot.systemOrderFunctionList[0].funType == SystemFunctionType.positive_cost_to_upgrade_hero_max_lv)
            {
                readyToAddCoinType = 100;
                // The order's first coefficient becomes the coin delta that Update passes to
                // TryAddCoin. The upgrade counter is incremented from PlayerPrefs' default of 0
                // when the key is absent.
                readyToAddCoinValue = GameSlot.systemOrderFunctionList[0].coef[0];
                PlayerPrefs.SetInt(Paths.PLAYER_PREFS_Key.abyss_hero_lv_max_upgrade,
                    PlayerPrefs.GetInt(Paths.PLAYER_PREFS_Key.abyss_hero_lv_max_upgrade)+1);
                COAbyss.readyToChangeHeroInfo = true;

            }
            else if(GameSlot.systemOrderFunctionList[0].funType== SystemFunctionType.positive_exit_forum)
            {
                // Time spent outside the game is added to the running total. For example, a pause
                // at 1000 and an exit at 1045 adds 45, so the label reads "45/60". A second visit
                // of 20 brings the total to 65, and the label switches to the claim text.
                int deltaTime= MyMathf.StdSecond() - pauseStartTime;
                Debug.Log("deltaTime= "+deltaTime);
                TodayForumTime = TodayForumTime + deltaTime;
                GameStatus.CurrentSceneState = SceneState.positive_main;
                UpdatePositiveBtnDisplay();
                
            }
            else if (GameSlot.systemOrderFunctionList[0].funType == SystemFunctionType.positive_exit_QQGroup)
            {
                int deltaTime = MyMathf.StdSecond() - pauseStartTime;
                Debug.Log("deltaTime= " + deltaTime);
                TodayQQGroupTime = TodayQQGroupTime + deltaTime;
                GameStatus.CurrentSceneState = SceneState.positive_main;
                UpdatePositiveBtnDisplay();

            }
            else
            {
                return;
            }
            GameSlot.isSystemOrderFunctionOn = false;
            GameSlot.systemOrderFunctionList.RemoveAt(0);
        }

    }

    public void OpenHealthClock()
    {
        COMsgbox.newMsgBoxList.Add(new MsgBox("404",
            SentenceBank.GetStr("unopened_function"),
            SystemFunctionType.none,
            false));
    }

    public void OpenSlotBackup()
    {
        COMsgbox.newMsgBoxList.Add(new MsgBox("404",
            SentenceBank.GetStr("unopened_function"),
            SystemFunctionType.none,
            false));
    }

    /// <summary>
    /// The previous scene state is saved here so that CloseDailyCultivateCR can restore it. The
    /// state stays "transing" until the slide-in finishes.
    /// </summary>
    public void OpenDailyCultivate()
    {
        GameStatus.PreviousSceneState = GameStatus.CurrentSceneState;
        GameStatus.CurrentSceneState = SceneState.transing;
        UpdateCoinDisplay();
        UpdatePositiveBtnDisplay();
        // Coroutines are started by name, so stopping by the same name cancels a slide already in
        // progress before restarting it.
        StopCoroutine("OpenDailyCultivateCR");
        StartCoroutine("OpenDailyCultivateCR");
    }

    IEnumerator OpenDailyCultivateCR()
    {
        cultivatePanel.transform.localPosition = cultivatePanelStartPosition;

        // Each frame moves the panel a fraction min(1, 15·dt) of the remaining distance. At 60 fps
        // that fraction is about 0.25, so after roughly 30 frames in 0.5 s about 0.75^30 of the
        // 540 units remains, under a unit. The panel is then snapped exactly into place.
        for (float t = 0f; t <= 0.5f; t = t + Time.deltaTime)
        {
            cultivatePanel.transform.localPosition = Vector3.Lerp(
                cultivatePanel.transform.localPosition,
                cultivatePanelCenterPosition,
                Mathf.Min(1.0f, 15f * Time.deltaTime));
            yield return null;
        }
        cultivatePanel.transform.localPosition = cultivatePanelCenterPosition;
        GameStatus.CurrentSceneState = SceneState.positive_main;
    }
    /// <summary>
    /// Raises COAbyss.abyssHeroChanged on every close, regardless of what happened in the panel.
    /// </summary>
    public void CloseDailyCultivate()
    {
        COAbyss.abyssHeroChanged = true;
        GameStatus.CurrentSceneState = SceneState.transing;
        StopCoroutine("CloseDailyCultivateCR");
        StartCoroutine("CloseDailyCultivateCR");
    }

    IEnumerator CloseDailyCultivateCR()
    {
        cultivatePanel.transform.localPosition = cultivatePanelCenterPosition;
        for (float t = 0f; t <= 0.5f; t = t + Time.deltaTime)
        {
            cultivatePanel.transform.localPosition = Vector3.Lerp(
                cultivatePanel.transform.localPosition,
                cultivatePanelEndPosition,
                Mathf.Min(1.0f,15f * Time.deltaTime));
            yield return null;
        }
        cultivatePanel.transform.localPosition = cultivatePanelEndPosition;
        GameStatus.CurrentSceneState = GameStatus.PreviousSceneState;
    }

    /// <summary>
    /// Claimed types show the "has got" text. Types 1 to 3 otherwise offer the prize. Types 4 and 5
    /// show progress such as "45/60" until their timer reaches 60. Labels beyond index 5 are only
    /// set when that type is already claimed.
    /// </summary>
    private void UpdatePositiveBtnDisplay()
    {
        for (int ii = 1; ii <= positiveBtnStrText.Count; ii++)
        {
            if (HasGotPositiveCoinToday(ii))
            {
                positiveBtnStrText[ii - 1].text = SentenceBank.GetStr("cultivate_has_got");
            }
            else
            {
                if (ii <= 3)
                {
                    positiveBtnStrText[ii - 1].text = SentenceBank.GetStr("cultivate_get_prize");
                }
                else if (ii == 4)
                {
                    if (TodayForumTime < 60)
                    {
                        positiveBtnStrText[ii - 1].text = "" + Mathf.FloorToInt(TodayForumTime) +"/60";
                    }
                    else
                    {
                        positiveBtnStrText[ii - 1].text = SentenceBank.GetStr("cultivate_get_prize");
                    }
                    
                }
                else if (ii == 5)
                {
                    if (TodayQQGroupTime < 60)
                    {
                        positiveBtnStrText[ii - 1].text = "" + Mathf.FloorToInt(TodayQQGroupTime) + "/60";
                    }
                    else
                    {
                        positiveBtnStrText[ii - 1].text = SentenceBank.GetStr("cultivate_get_prize");
                    }

                }
            }
        }
    }

    /// <summary>
    /// Reads the stored total and copies it into all 16 GameSlot.positiveCoin slots. A missing key
    /// or a failed read resets the total to 0 first. The label is then read back from PlayerPrefs.
    /// </summary>
    private void UpdateCoinDisplay()
    {
        int[] tempInt = new int[16];
        int coin = 0;
        if (PlayerPrefs.HasKey(Paths.PLAYER_PREFS_Key.positive_coin))
        {
            try
            {
                coin = PlayerPrefs.GetInt(Paths.PLAYER_PREFS_Key.positive_coin);
                for (int ii = 1; ii <= 16; ii++)
                {
                    tempInt[ii - 1] = coin;
                    GameSlot.positiveCoin[ii - 1] = tempInt[ii - 1];
                }
            }
            catch
            {
                InitCoin();
            }
        }
        else
        {
            //no player prefs key
            InitCoin();
        }
        positiveCoinStrText.text = "" + PlayerPrefs.GetInt(Paths.PLAYER_PREFS_Key.positive_coin);
    }

    /// <summary>
    /// Asks for confirmation only when type 1 is unclaimed today and no message box is showing.
    /// Confirming passes the positive_add_coin_daily_kind order on; the coefficient of 10 is not
    /// what Update adds, since Update uses its own fixed 10.
    /// </summary>
    public void OpenDailyKind()
    {
        if (HasGotPositiveCoinToday(1) == false)
        {
            if (!COMsgbox.IsMsgBoxOn)
            {

                COMsgbox.newMsgBoxList.Add(new MsgBox(SentenceBank.GetStr("cultivate_take_title"), SentenceBank.GetStr("cultivate_take_desc"),
                    new SystemOrderFunctionUnit(SystemFunctionType.positive_add_coin_daily_kind, new int[] { 10 }), false));

            }
        }
    }

    public void OpenDailyUp()
    {
        if (HasGotPositiveCoinToday(2) == false)
        {
            if (!COMsgbox.IsMsgBoxOn)
            {

                COMsgbox.newMsgBoxList.Add(new MsgBox(SentenceBank.GetStr("cultivate_take_title"), SentenceBank.GetStr("cultivate_take_desc"),
                    new SystemOrderFunctionUnit(SystemFunctionType.positive_add_coin_daily_up, new int[] { 10 }), false));

            }
        }
    }

    public void OpenDailyHealth()
    {
        if (HasGotPositiveCoinToday(3) == false)
        {
            if (!COMsgbox.IsMsgBoxOn)
            {

                COMsgbox.newMsgBoxList.Add(new MsgBox(SentenceBank.GetStr("cultivate_take_title"), SentenceBank.GetStr("cultivate_take_desc"),
                    new SystemOrderFunctionUnit(SystemFunctionType.positive_add_coin_daily_health, new int[] { 10 }), false));

            }
        }
    }

    /// <summary>
    /// After 60 seconds have accumulated, this queues the coin order directly. Otherwise it starts
    /// a timing window: it stores the start time, shows a pause box whose order is
    /// positive_exit_forum, calls MyLinks.OpenForum(1) and enters the pause scene state. Closing
    /// the box supplies the elapsed time.
    /// </summary>
    public void OpenDailyForum()
    {
        if (HasGotPositiveCoinToday(4) == false)
        {
            if (!COMsgbox.IsMsgBoxOn)
            {
                //read 60s
                if (TodayForumTime >= 60)
                {
                    GameSlot.AddSystemOrderFunction(SystemFunctionType.positive_add_coin_forum);
                }
                else
                {
                    pauseStartTime = MyMathf.StdSecond();
                    Debug.Log("pauseStartTime= " + pauseStartTime);
                    COMsgbox.newMsgBoxList.Add(new MsgBox(SentenceBank.GetStr("pause"), SentenceBank.GetStr("cultivate_exit_pause"),
                        SystemFunctionType.positive_exit_forum, true));

                    MyLinks.OpenForum(1);
                    GameStatus.CurrentSceneState = SceneState.positive_forum_pause;
                }
            }
        }
    }

    /// <summary>
    /// Same flow as OpenDailyForum, but it uses TodayQQGroupTime, MyLinks.OpenQQGroup and the
    /// positive_exit_QQGroup order.
    /// </summary>
    public void OpenDailyQQGroup()
    {
        if (HasGotPositiveCoinToday(5) == false)
        {
            if (!COMsgbox.IsMsgBoxOn)
            {
                //read 60s
                if (TodayQQGroupTime >= 60)
                {
                    GameSlot.AddSystemOrderFunction(SystemFunctionType.positive_add_coin_QQGroup);
                }
                else
                {
                    pauseStartTime = MyMathf.StdSecond();
                    Debug.Log("pauseStartTime= " + pauseStartTime);
                    COMsgbox.newMsgBoxList.Add(new MsgBox(SentenceBank.GetStr("pause"), SentenceBank.GetStr("cultivate_exit_pause"),
                        SystemFunctionType.positive_exit_QQGroup, true));

                    MyLinks.OpenQQGroup(1);
                    GameStatus.CurrentSceneState = SceneState.positive_QQGroup_pause;
                }

            }
        }
    }

    /// <summary>
    /// Makes sure the key exists before adding; if it is missing or the first add throws, the total
    /// is reset to 0 and the delta is applied to that. The display is always refreshed afterwards,
    /// which also re-syncs the 16 mirror slots.
    /// </summary>
    public void TryAddCoin(int delta)
    {
        if (PlayerPrefs.HasKey(Paths.PLAYER_PREFS_Key.positive_coin))
        {
            try
            {
                AddCoin(delta);
            }
            catch
            {
                InitCoin();
                AddCoin(delta);
            }
        }
        else
        {
            InitCoin();
            AddCoin(delta);
        }
        UpdateCoinDisplay();
    }

    public void InitCoin()
    {
        int[] tempInt = new int[16];
        int coin = 0;

        PlayerPrefs.SetInt(Paths.PLAYER_PREFS_Key.positive_coin, 0);

        for (int ii = 1; ii <= 16; ii++)
        {
            tempInt[ii - 1] = coin;
            GameSlot.positiveCoin[ii - 1] = tempInt[ii - 1];
        }
    }

    /// <summary>
    /// Read, add, write, then read back. For example, a stored 30 with delta 10 becomes 40, and all
    /// 16 GameSlot.positiveCoin entries become 40. An absent key reads as 0.
    /// </summary>
    public void AddCoin(int delta)
    {
        int[] tempInt = new int[16];
        int coin = 0;

        PlayerPrefs.SetInt(Paths.PLAYER_PREFS_Key.positive_coin, PlayerPrefs.GetInt(Paths.PLAYER_PREFS_Key.positive_coin) + delta);
        coin = PlayerPrefs.GetInt(Paths.PLAYER_PREFS_Key.positive_coin);

        for (int ii = 1; ii <= 16; ii++)
        {
            tempInt[ii - 1] = coin;
            GameSlot.positiveCoin[ii - 1] = tempInt[ii - 1];
        }
    }

    /// <summary>
    /// Appends "|day#longdate" to the type's existing record, so "5#a" becomes "5#a|6#b" on day 6,
    /// and the string grows by one entry per claim. A missing key or a failed append starts a fresh
    /// single-entry record instead.
    /// </summary>
    public void SetTodayPositiveComplete(int type)
    {
        if (PlayerPrefs.HasKey("positive_record_" + type))
        {
            string oldRecord = "";
            PositiveRecord newPositiveRecord;
            try
            {
                oldRecord = PlayerPrefs.GetString("positive_record_" + type);
                Debug.Log( "positive_record_" + type + " =" + oldRecord);
                newPositiveRecord = new PositiveRecord(MyMathf.StdDay(), DateTime.Now.Date.ToLongDateString());
                oldRecord = oldRecord + "|" + newPositiveRecord.DataStr;
                PlayerPrefs.SetString("positive_record_" + type, oldRecord);
            }
            catch
            {
                newPositiveRecord = new PositiveRecord(MyMathf.StdDay(), DateTime.Now.Date.ToLongDateString());
                PlayerPrefs.SetString("positive_record_" + type, newPositiveRecord.DataStr);
            }
        }
        else
        {
            PositiveRecord newPositiveRecord = new PositiveRecord(MyMathf.StdDay(), DateTime.Now.Date.ToLongDateString());
            PlayerPrefs.SetString("positive_record_" + type, newPositiveRecord.DataStr);
        }
    }

    /// <summary>
    /// Splits the stored record on '|' and parses every entry; the result is true when any entry's
    /// day matches MyMathf.StdDay(). A missing key returns false, and so does any entry that fails
    /// to split because it has no '#'; a claim already made today then reads as unclaimed.
    /// </summary>
    public bool HasGotPositiveCoinToday(int type)
    {
        if (PlayerPrefs.HasKey("positive_record_" + type))
        {
            string str = "";
            try
            {
                str = PlayerPrefs.GetString("positive_record_" + type);
                Debug.Log("positive_record_" + type + " =" + str);
                string[] splitResult = str.Split('|');
                List<PositiveRecord> recordList = new List<PositiveRecord>();
                for (int ii = 1; ii <= splitResult.Length; ii++)
                {
                    recordList.Add(new PositiveRecord(splitResult[ii - 1]));
                }

                for (int ii = 1; ii <= recordList.Count; ii++)
                {
                    if (recordList[ii - 1].totalDay == MyMathf.StdDay())
                    {
                        return true;
                    }
                }
                return false;
            }
            catch
            {
                return false;
            }
        }
        else
        {
            //no player prefs key
            return false;
        }
    }

    /// <summary>
    /// Static read of the stored total, usable without an instance; 0 when the key is absent or the
    /// read throws.
    /// </summary>
    public static int GetPositiveCoin
    {
        get
        {
            if (PlayerPrefs.HasKey(Paths.PLAYER_PREFS_Key.positive_coin))
            {
                try
                {
                    return PlayerPrefs.GetInt(Paths.PLAYER_PREFS_Key.positive_coin);
                }
                catch
                {
                    return 0;
                }
            }
            else
            {
                //no player prefs key
                return 0;
            }
        }
    }

    /// <summary>
    /// Shows the same "unopened function" box as OpenHealthClock and OpenSlotBackup.
    /// </summary>
    public void _404Forever()
    {
        COMsgbox.newMsgBoxList.Add(new MsgBox("404",
            SentenceBank.GetStr("unopened_function"),
            SystemFunctionType.none,
            false));
    }

    /// <summary>
    /// Counts how many of the five types have an entry for today, from 0 to 5. The break counts
    /// each type at most once even if it has several entries for the same day, and a type whose
    /// record fails to parse adds nothing.
    /// </summary>
    public static int TodayGotCoinTimes()
    {
        int count = 0;
        for (int ii = 1; ii <= 5; ii++)
        {
            if (PlayerPrefs.HasKey("positive_record_" + ii))
            {
                try
                {
                    string[] splitResult = PlayerPrefs.GetString("positive_record_" + ii).Split('|');
                    List<PositiveRecord> recordList = new List<PositiveRecord>();
                    for (int jj = 1; jj <= splitResult.Length; jj++)
                    {
                        recordList.Add(new PositiveRecord(splitResult[jj - 1]));
                    }

                    for (int jj = 1; jj <= recordList.Count; jj++)
                    {
                        if (recordList[jj - 1].totalDay == MyMathf.StdDay())
                        {
                            count = count + 1;
                            break;
                        }
                    }
                }
                catch
                {
                }
            }
        }

        Debug.Log("TodayGotCoinTimes=" + count);
        return count;
    }
}
