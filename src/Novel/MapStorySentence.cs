/*
 * Turns one comma-separated row of story-script data into a MapStorySentence, splitting its
 * sub-fields by '#', '|', '&' and ';' into vectors, colors, nested integer lists, choice options
 * (DiaBox2JumpData) and throw-jump rules (ThrowJumpData). Most parse failures are caught and
 * stored as an errorId on the object instead of propagating. At play time a sentence reports what
 * it permits: saving, pausing, feature unlocks packed into the decimal digits of
 * functionOpenState, and returning to the ending list. It can also test a thrown item against
 * OR-of-AND conditions and redirect GameSlot to another story part. SentenceBank keeps a static
 * key-to-text table loaded from "key,text" lines and returns texts with placeholders replaced. Two
 * comparers order Vector2Int by x then y, and MapDataOfficialSlot by bag level, then bag
 * experience, then item level sum.
 */
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
/// <summary>
/// 剧情社的剧本结构
/// </summary>
public class MapStorySentence{
    /// <summary>
    /// Read from column 0 as "a#b#c"; the constructor copies x, y and z into timeLineId, knotId and
    /// smallPartId.
    /// </summary>
    public Vector3Int knotVector3;//1# 2#3
    public int timeLineId;//1号剧情线
    public int knotId;//剧情结12话
    public int smallPartId;
    public int sentenceOrderId;//剧情结的第几句话
    public int sentenceType;//0=黑屏，1=普通句子，2=选项，3=NPC加载，4=倒计时，-1=标题演职员表
    public int diaBoxType;//单双对话框,2为有选项，
    public int waitMissionId;//等待明日潮汐连接的道具id，-1为消除对话框，发送-2删除时间线
    public float side;
    public int soundId;
    public int BGMId;
    /// <summary>
    /// Each raw "...Str" column is kept beside its parsed list because the copy constructor
    /// rebuilds the lists from these strings, so the string and the list must stay in step.
    /// </summary>
    public string scenePrefabSwitchStr;
    public List<int> scenePrefabSwitchInt = new List<int>();
    public string systemFunctionIdStr;
    public List<int> systemFunctionIdList = new List<int>();
    public string speakerFontColorStr;
    public Color speakerFontColor;
    public string sentenceFontColorStr;
    public Color sentenceFontColor;
    public string speaker;
    public string sentence;
    /// <summary>
    /// 选项1-3的内容
    /// </summary>
    public List<DiaBox2JumpData> diaBox2JumpList = new List<DiaBox2JumpData>();

    /// <summary>
    /// 0 when options parsed, 1 when an exception escaped option splitting, 2 when an option
    /// reported errorId &gt; 0; parsing stops at that option but it stays in diaBox2JumpList.
    /// </summary>
    public int diaBox2ErrorId;

    /// <summary>
    /// 每个字的时长，单位ms
    /// </summary>
    public int msPerWord;
    /// <summary>
    /// 这句话，自然播放结束后，往后等待时间
    /// </summary>
    public int msAfterSentence;
    /// <summary>
    /// 扔道具, 为1#2#3，代表能扔1，2，3
    /// </summary>
    public string putInItemIdStr;
    /// <summary>
    /// Parsed with the same '|' and '&amp;' separators as the matching Id string; lookups such as
    /// GetCaseItemLvByCaseItemId read the Lv list at the same [group][index] position as the Id
    /// list.
    /// </summary>
    public string putInItemLvStr;
    public List<List<int>> putInItemIdList = new List<List<int>>();
    /// <summary>
    /// 可能扔入的新道具等级
    /// </summary>
    public List<List<int>> putInItemLvList = new List<List<int>>();
    /// <summary>
    /// 丢出
    /// </summary>
    public string getOutItemIdStr;
    public string getOutItemLvStr;
    public List<List<int>> getOutItemIdList = new List<List<int>>();
    /// <summary>
    /// 丢出道具概率
    /// </summary>
    public List<List<int>> getOutItemLvList = new List<List<int>>();
    /// <summary>
    /// 道具查阅
    /// </summary>
    public string caseItemIdStr;
    public string caseItemLvStr;
    public List<List<int>> caseItemIdList = new List<List<int>>();
    public List<List<int>> caseItemLvList = new List<List<int>>();
    /// <summary>
    /// Two jump targets from columns 21 and 22. A positive toPart[0].x enables the auto jump when
    /// the sentence has no item interaction, and toPart[0].x == 0 counts as having no next jump in
    /// CanReturnToEndingList.
    /// </summary>
    public Vector3Int[] toPart = new Vector3Int[2];
    /// <summary>
    /// Built from column 25 split by ';'; entries whose ThrowJumpData.errorId is above 0 are
    /// removed after parsing, so only valid rules remain.
    /// </summary>
    public List<ThrowJumpData> throwJumpToList = new List<ThrowJumpData>();
    public int targetDayNightTime;
    /// <summary>
    /// Each decimal digit is a separate stage: units for forge panel and dissolve, tens for auto
    /// forge and auto dissolve, hundreds for combine and advanced combine, thousands for crystal
    /// creation, ten-thousands for throwing. Example 21332: units 2 opens the panel but not
    /// dissolve, tens 3 opens both auto features, hundreds 3 opens combine and advanced combine,
    /// thousands 1 leaves crystals closed, and ten-thousands 2 opens throwing with ThrowLevel 1.
    /// </summary>
    public int functionOpenState;
    /// <summary>
    /// Taken from column 26 as "a#b"; fewer than two numbers gives zero, and an empty column keeps
    /// the zero set in Init.
    /// </summary>
    public Vector2Int weather;
    public bool canAutoJump;
    public Vector3Int autoJumpTo = Vector3Int.zero;
    /// <summary>
    /// 能否进存档，强制条件，必须没有扔入，丢出，查阅，强制跳出
    /// </summary>
    public bool isEndSentence;
    /// <summary>
    /// The string constructor never sets these end flags; only the copy constructor carries them
    /// over from its source.
    /// </summary>
    public bool isEndOfKnot;
    public bool isEndOfTimeLine;
    public bool isBeforeEndOfKnot;
    public bool isHideBagPanel;
    /// <summary>
    /// uid, nextUid and errorId are not copied by the copy constructor, and canAutoJump is
    /// recomputed there instead of copied.
    /// </summary>
    public int uid;
    public List<int> nextUid = new List<int>();
    public int errorId;//编译出错的句子编号
    /// <summary>
    /// Returns the stored text after GameSlot.ReplaceSentence, so the raw sentence field itself
    /// stays unchanged.
    /// </summary>
    public string Sentence {
        get {
            return GameSlot.ReplaceSentence(sentence);
        }
    }
    /// <summary>
    /// 是否已经打开锻造相关界面
    /// </summary>
    public bool IsOpenPanel {
        get {
            // True for a units digit of 2 or more; IsOpenDissolve below needs 3 or more, so
            // dissolve implies the panel.
            if (functionOpenState % 10 > 1)
                return true;
            return false;
        }
    }
    /// <summary>
    /// 能否使用解离系统
    /// </summary>
    public bool IsOpenDissolve {
        get {
            if (functionOpenState % 10 > 2)
                return true;
            return false;
        }
    }
    /// <summary>
    /// 自动锻造开启
    /// </summary>
    public bool IsOpenAutoForge {
        get {
            // Same pattern on the tens digit: 2 or more opens auto forge, 3 or more opens auto
            // dissolve.
            if ((functionOpenState / 10) % 10 > 1)
                return true;
            return false;
        }
    }

    public bool IsOpenAutoDissolve {
        get {
            if ((functionOpenState / 10) % 10 > 2)
                return true;
            return false;
        }
    }
    public bool IsOpenCombine {
        get {
            // Hundreds digit of 2 or more opens combine; IsOpenAdvanceCombine requires 3 or more.
            if ((functionOpenState / 100) % 10 >= 2)
                return true;
            return false;
        }
    }

    public bool IsOpenCreateCrystal {
        get {
            // Only a thousands digit of exactly 2 counts here, unlike the other digit tests, which
            // use > or >=.
            if ((functionOpenState / 1000) % 10 == 2)
                return true;
            return false;
        }
    }

    public bool IsOpenThrow {
        get {
            if ((functionOpenState / 10000) % 10 >= 2)
                return true;
            return false;
        }
    }

    public int ThrowLevel {
        get {
            // Ten-thousands digit minus one: digit 2 gives 1, digit 3 gives 2, and digit 0 gives
            // -1.
            return (functionOpenState / 10000) % 10-1;
        }
    }
    /// <summary>
    /// 是否开启高转（即普通转组合变成高转组合）
    /// </summary>
    public bool IsOpenAdvanceCombine {
        get {
            if ((functionOpenState / 100) % 10 >= 3)
                return true;
            return false;
        }
    }

    public bool IsAllFunctionClose {
        get {
            // Compares the whole packed number, not single digits, against
            // MapStory.lockAllFunctionNum.
            if (functionOpenState == MapStory.lockAllFunctionNum)
                return true;
            return false;
        }
    }
    public MapStorySentence() {
        Init();
    }

    /// <summary>
    /// Resets text, ids, colors and lists to empty defaults, clearing lists in place. It leaves
    /// sentenceOrderId, targetDayNightTime, functionOpenState, canAutoJump, autoJumpTo, the end
    /// flags, uid and errorId untouched.
    /// </summary>
    public void Init() {
        knotVector3 = new Vector3Int();
        timeLineId = 0;
        knotId = 0;
        smallPartId = 0;
        sentenceType = 0;
        diaBoxType = 0;
        waitMissionId = 0;
        side = -1;//-1位无人，0，左边，1为右边
        soundId = 0;
        BGMId = 0;
        scenePrefabSwitchStr = "";
        scenePrefabSwitchInt.Clear();
        systemFunctionIdStr = "";
        systemFunctionIdList.Clear();
        speakerFontColorStr = "";
        speakerFontColor = Color.black;
        sentenceFontColorStr = "";
        sentenceFontColor = Color.black;
        speaker = "";
        sentence = "";
        diaBox2ErrorId = 0;
        msPerWord = 0;
        msAfterSentence = 0;
        putInItemIdStr = "";
        putInItemLvStr = "";
        putInItemIdList.Clear();
        putInItemLvList.Clear();
        getOutItemIdStr = "";
        getOutItemLvStr = "";
        getOutItemIdList.Clear();
        getOutItemLvList.Clear();
        caseItemIdStr = "";
        caseItemLvStr = "";
        caseItemIdList.Clear();
        caseItemLvList.Clear();
        toPart[0] = Vector3Int.zero;
        toPart[1] = Vector3Int.zero;
        throwJumpToList.Clear();
        weather = new Vector2Int(0, 0);
    }
    /// <summary>
    /// Init before execute
    /// </summary>
    /// <param name="dataStr"></param>
    public MapStorySentence(string dataStr) {
        // Init runs first so that fields not yet reached keep defaults when parsing returns early
        // or throws.
        Init();
        // Columns are read by fixed index from 0 to 26; a row with fewer columns throws on
        // indexing and ends in the catch with errorId 1.
        List<string> tempStrList = MyStrFunc.GetSplitStrByCSVFormat(dataStr, ',');
        try {
            knotVector3 = MyStrFunc.GetVector3IntByChar(tempStrList[0], '#');
            timeLineId = knotVector3.x;
            knotId = knotVector3.y;
            smallPartId = knotVector3.z;
            // Any zero or negative id part rejects the row with errorId 3 and returns before any
            // other column is read.
            if (timeLineId <= 0 || knotId <= 0 || smallPartId <= 0) {
                TextBullet.printErrorInfoBullet("段落编号为0错！", 80);
                Debug.Log("段落编号为0错！");
                errorId = 3;
                return;
            }
            sentenceType = int.Parse(tempStrList[1]);
            diaBoxType = int.Parse(tempStrList[2]);
            waitMissionId = int.Parse(tempStrList[3]);
            // Invariant culture makes "0.5" parse the same whatever the device locale is.
            side = float.Parse(tempStrList[4], CultureInfo.InvariantCulture);
            soundId = int.Parse(tempStrList[5]);
            BGMId = int.Parse(tempStrList[6]);
            scenePrefabSwitchStr = tempStrList[7];
            scenePrefabSwitchInt = MyStrFunc.GetSplitIntByChar(scenePrefabSwitchStr, '#');
            systemFunctionIdStr = tempStrList[8];
            systemFunctionIdList = MyStrFunc.GetSplitIntByChar(systemFunctionIdStr, '#');
            speakerFontColorStr = tempStrList[9];
            // The success flag is ignored, so a bad color string is not treated as a row error.
            ColorUtility.TryParseHtmlString(speakerFontColorStr, out speakerFontColor);
            sentenceFontColorStr = tempStrList[10];
            ColorUtility.TryParseHtmlString(sentenceFontColorStr, out sentenceFontColor);
            speaker = tempStrList[11];
            sentence = tempStrList[12];
            // Only a choice sentence (type 2) in box type 2 splits its text by '|' into options,
            // each shaped like "text&t#k#s" with an optional "#type#value".
            if (sentenceType == 2 && diaBoxType == 2) {
                try {
                    string[] tempStrs = sentence.Split('|');
                    for (int i = 1; i <= tempStrs.Length; i++) {
                        diaBox2JumpList.Add(new DiaBox2JumpData(tempStrs[i-1]));
                        if (diaBox2JumpList[i - 1].errorId > 0) {
                            diaBox2ErrorId = 2;
                            break;
                        }
                    }
                }
                catch {
                    diaBox2ErrorId = 1;
                }
            }
            // Columns from 13 on are parsed whether or not the choice branch ran, and a failure
            // inside that branch does not stop them.
            msPerWord = int.Parse(tempStrList[13]);
            msAfterSentence = int.Parse(tempStrList[14]);
            putInItemIdStr = tempStrList[15];
            putInItemLvStr = tempStrList[16];
            putInItemIdList = MyStrFunc.Get2DSplitIntListBy2Char(putInItemIdStr,'|','&');
            putInItemLvList = MyStrFunc.Get2DSplitIntListBy2Char(putInItemLvStr, '|', '&');
            getOutItemIdStr = tempStrList[17];
            getOutItemLvStr = tempStrList[18];
            getOutItemIdList = MyStrFunc.Get2DSplitIntListBy2Char(getOutItemIdStr, '|', '&');
            getOutItemLvList = MyStrFunc.Get2DSplitIntListBy2Char(getOutItemLvStr, '|', '&');
            caseItemIdStr = tempStrList[19];
            caseItemLvStr = tempStrList[20];
            caseItemIdList = MyStrFunc.Get2DSplitIntListBy2Char(caseItemIdStr, '|', '&');
            caseItemLvList = MyStrFunc.Get2DSplitIntListBy2Char(caseItemLvStr, '|', '&');
            toPart[0] = MyStrFunc.GetVector3IntByChar(tempStrList[21], '#');
            toPart[1] = MyStrFunc.GetVector3IntByChar(tempStrList[22], '#');
            targetDayNightTime = int.Parse(tempStrList[23]);
            functionOpenState = int.Parse(tempStrList[24]);
            List<string> throwJumpStrList;
            throwJumpStrList = MyStrFunc.GetSplitStringByChar(tempStrList[25],';');
            for (int i = 1; i <=throwJumpStrList.Count; i++) {
                throwJumpToList.Add(new ThrowJumpData(throwJumpStrList[i - 1]));
            }
            // Iterates backwards so RemoveAt does not shift entries that are still waiting to be
            // checked.
            for (int i = throwJumpToList.Count; i >= 1; i--) {
                if (throwJumpToList[i - 1].errorId > 0) {
                    throwJumpToList.RemoveAt(i - 1);
                }
            }
            if (tempStrList[26] != "") {
                List<int> tempList=MyStrFunc.GetSplitIntByChar(tempStrList[26], '#');
                if (tempList.Count >= 2) {
                    weather = new Vector2Int(tempList[0], tempList[1]);
                }else {
                    weather = Vector2Int.zero;
                }
                
            }
            // Auto jump is enabled only when put-in, get-out and case lists are all empty and the
            // first target has a positive timeline; for example, no items and toPart[0] = (1,3,1)
            // gives autoJumpTo (1,3,1).
            if (caseItemIdList.Count == 0 && getOutItemIdList.Count == 0 && putInItemIdList.Count == 0&& toPart[0].x>0) {
                canAutoJump = true;
                autoJumpTo = toPart[0];
            }
        }
        catch {
            // Any exception marks the row with errorId 1; fields parsed before the failing column
            // keep their values. The inner try keeps the logging itself from throwing out of the
            // constructor.
            errorId = 1;
            try {
                string tempStr = "wrong story sentence load at timeLineId = " + timeLineId + ",largePartId = " + knotId + ",smallPartId = " + smallPartId;
                Debug.Log(tempStr);
                TextBullet.printErrorInfoBullet(tempStr, 80);
            }
            catch {
                Debug.Log("wrong story sentence load");
                TextBullet.printErrorInfoBullet("wrong story sentence load", 80);
            }
            
        }

    }
    /// <summary>
    /// 复制一个句子的属性，防止有其他代码影响到原句子数据
    /// </summary>
    /// <param name="mss"></param>
    public MapStorySentence(MapStorySentence mss) {
        // Lists are rebuilt from the source's strings and entries rather than shared, so later
        // edits to the copy's lists do not reach the source sentence.
        Init();
        
        knotVector3= mss.knotVector3;
        timeLineId = mss.timeLineId;
        knotId = mss.knotId;
        smallPartId = mss.smallPartId;
        sentenceOrderId = mss.sentenceOrderId;
        sentenceType = mss.sentenceType;
        diaBoxType = mss.diaBoxType;
        waitMissionId = mss.waitMissionId;
        side = mss.side;
        soundId = mss.soundId;
        BGMId = mss.BGMId;
        scenePrefabSwitchStr = mss.scenePrefabSwitchStr;
        scenePrefabSwitchInt = MyStrFunc.GetSplitIntByChar(scenePrefabSwitchStr, '#');
        systemFunctionIdStr = mss.systemFunctionIdStr;
        systemFunctionIdList = MyStrFunc.GetSplitIntByChar(systemFunctionIdStr, '#');
        speakerFontColorStr = mss.speakerFontColorStr;
        ColorUtility.TryParseHtmlString(speakerFontColorStr, out speakerFontColor);
        sentenceFontColorStr = mss.sentenceFontColorStr;
        ColorUtility.TryParseHtmlString(sentenceFontColorStr, out sentenceFontColor);
        speaker = mss.speaker;
        sentence = mss.sentence;
        for (int i = 1; i <= mss.diaBox2JumpList.Count; i++) {
            diaBox2JumpList.Add(new DiaBox2JumpData(mss.diaBox2JumpList[i - 1]));
        }
        diaBox2ErrorId = mss.diaBox2ErrorId;
        msPerWord = mss.msPerWord;
        msAfterSentence = mss.msAfterSentence;
        putInItemIdStr = mss.putInItemIdStr;
        putInItemLvStr = mss.putInItemLvStr;
        putInItemIdList = MyStrFunc.Get2DSplitIntListBy2Char(putInItemIdStr, '|', '&');
        putInItemLvList = MyStrFunc.Get2DSplitIntListBy2Char(putInItemLvStr, '|', '&');
        getOutItemIdStr = mss.getOutItemIdStr;
        getOutItemLvStr = mss.getOutItemLvStr;
        getOutItemIdList = MyStrFunc.Get2DSplitIntListBy2Char(getOutItemIdStr, '|', '&');
        getOutItemLvList = MyStrFunc.Get2DSplitIntListBy2Char(getOutItemLvStr, '|', '&');
        caseItemIdStr = mss.caseItemIdStr;
        caseItemLvStr = mss.caseItemLvStr;
        caseItemIdList = MyStrFunc.Get2DSplitIntListBy2Char(caseItemIdStr, '|', '&');
        caseItemLvList = MyStrFunc.Get2DSplitIntListBy2Char(caseItemLvStr, '|', '&');
        toPart[0] = new Vector3Int(mss.toPart[0].x, mss.toPart[0].y, mss.toPart[0].z);
        toPart[1] = new Vector3Int(mss.toPart[1].x, mss.toPart[1].y, mss.toPart[1].z);
        targetDayNightTime = mss.targetDayNightTime;
        functionOpenState = mss.functionOpenState;
        for (int i = 1; i <= mss.throwJumpToList.Count; i++) {
            Debug.Log(mss.throwJumpToList[i - 1].dataStrBackup);
            // Rebuilt from each entry's original text; only entries that survived parsing exist in
            // the source, so no invalid rules are reintroduced.
            throwJumpToList.Add(new ThrowJumpData(mss.throwJumpToList[i - 1].dataStrBackup));
        }
        weather = new Vector2Int(mss.weather.x,mss.weather.y);
        
        // Same auto-jump rule as the parsing constructor, applied to the rebuilt lists.
        if (caseItemIdList.Count == 0 && getOutItemIdList.Count == 0 && putInItemIdList.Count == 0 &&toPart[0].x>0) {
            canAutoJump = true;
            autoJumpTo = toPart[0];
        }
        isEndSentence = mss.isEndSentence;
        isEndOfKnot = mss.isEndOfKnot;
        isEndOfTimeLine = mss.isEndOfTimeLine;
        isBeforeEndOfKnot = mss.isBeforeEndOfKnot;
        isHideBagPanel = mss.isHideBagPanel;
    }
    /// <summary>
    /// Writes most fields into a single debug log line; lists are shown through their raw strings.
    /// </summary>
    public void Output() {
        string tempStr="";
        tempStr += "timeLineId = " + timeLineId + ",largePartId = " + knotId + ",smallPartId=" + smallPartId+ ",sentenceType=" + sentenceType+ ",diaBoxType = " + diaBoxType
            + ",waitMissionId=" + waitMissionId 
            + ",side = " + side ;
        tempStr+= ",soundId = " + soundId + ",BGMId = " + BGMId
            + ",scenePrefabSwitchStr = " + scenePrefabSwitchStr
            + ",systemFunctionIdStr =" + systemFunctionIdStr
            + ",speakerFontColorStr = " + speakerFontColorStr
            + ",sentenceFontColorStr = " + sentenceFontColorStr
            + ",speaker=" + speaker + ",sentence=" + sentence + ",speed=" + msPerWord + ",msAfterSpeed=" + msAfterSentence
            + ",throwInItemId=" + putInItemIdStr + ",throwInItemLv=" + putInItemLvStr
            + ",getOutItemId=" + getOutItemIdStr + ",getOutItemLv=" + getOutItemLvStr
            + ",caseItemId=" + caseItemIdStr + ",caseItemLv=" + caseItemLvStr
            + ",toPart[0]="+toPart[0] + ",toPart[1]=" + toPart[1]
            + ",targetDayNightTime = " + targetDayNightTime
            + ",functionOpenState = " + functionOpenState
            + ",canAutoJump = "+ canAutoJump+ ",autoJumpTo = "+ autoJumpTo;
               
        tempStr += ",isEndSentence = " + isEndSentence + ",isEndOfKnot = " + isEndOfKnot+",isHideBagPanel = "+ isHideBagPanel;
        Debug.Log(tempStr);
    }

    /// <summary>
    /// Joins each rule's original text followed by ';', giving a trailing separator, for example
    /// "a;b;", or "" when there are no rules.
    /// </summary>
    public string ThrowJumpToListStr {
        get {
            string tempStr = "";
            for (int i = 1; i <= throwJumpToList.Count; i++) {
                tempStr += throwJumpToList[i - 1].dataStrBackup + ";";
            }
            return tempStr;
        }
    }

    /// <summary>
    /// Same joining with ',', for example "3,5," for uids 3 and 5.
    /// </summary>
    public string NextUidListStr {
        get {
            string tempStr = "";
            for (int i = 1; i <= nextUid.Count; i++) {
                tempStr += nextUid[i - 1] + ",";
            }
            return tempStr;
        }
    }

    /// <summary>
    /// Searches every group of case item ids and returns on the first match.
    /// </summary>
    public bool ContainCaseItemId(int id) {
        for (int i = 1; i <= caseItemIdList.Count; i++) {
            for (int j = 1; j <= caseItemIdList[i - 1].Count; j++) {
                if (caseItemIdList[i - 1][j - 1] == id) {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Returns the level stored at the same [group][index] as the first matching id, or 0 when the
    /// id is absent; the Lv list must be at least as large as the Id list at that position.
    /// </summary>
    public int GetCaseItemLvByCaseItemId(int id) {
        for (int i = 1; i <= caseItemIdList.Count; i++) {
            for (int j = 1; j <= caseItemIdList[i - 1].Count; j++) {
                if (caseItemIdList[i - 1][j - 1] == id) {
                    return caseItemLvList[i - 1][j - 1];
                }
            }
        }
        return 0;
    }

    /// <summary>
    /// Only normal sentences (type 1) without any put-in, get-out or case items can be saved; every
    /// other type returns false.
    /// </summary>
    public bool CanSave {
        get {
            if (sentenceType == 1) {
                if (putInItemIdList.Count == 0&& getOutItemIdList.Count==0 && caseItemIdList.Count == 0) {
                    return true;
                }
                else {
                    return false;
                }
            }
            return false;
        }
    }

    public bool CanPause {
        get {
            // Types 1, 2 and 4 can pause; black screen, NPC load and title types cannot.
            if (sentenceType == 1|| sentenceType ==2|| sentenceType == 4) {
                return true;
            }
            return false;
        }
    }

    public bool CanReturnToEndingList {
        get {
            // Checked in order: ending type above 0 allows it, then an empty next jump allows it.
            // Otherwise it is decided only in test mode; outside test mode the result is false.
            // Indexing uses timeLineId - 1 and knotId - 1, so both ids must be at least 1.
            if (isEndOfKnot) {
                if (MapDataLib.storyKnots.endingType[timeLineId - 1][knotId - 1] > 0) {
                    return true;//表示是主线普通结局（非日和）
                }
                if (toPart[0].x == 0) { //能回到结局列表，的没有前往下一话的跳转——是空的，此情况会是一些章末尾的结局
                    return true;
                }
                //更精确的判定
                if (MapDataLib.mdTestSetting.isTestMode) {
                    if (MapDataLib.mdTestSetting.testToBeContinueKnotsList.Contains(new Vector2Int(timeLineId, knotId))) {
                        // For a listed to-be-continued knot during the free period, the result is
                        // false when the next knot is in the free list and true otherwise; outside
                        // the free period it is true.
                        if (MapDataLib.mdTestSetting.TodayIsUnderDateLimitFree()) {
                            int tempTimeLineId = toPart[0].x;
                            int tempKnotId = toPart[0].y;
                            if (MapDataLib.mdTestSetting.dateLimitFreeKnotsList.Contains(new Vector2Int(tempTimeLineId, tempKnotId))) {
                                return false;
                            }
                            else {
                                return true; //因为不在限免期内，所以能跳转
                            }
                        }
                        else {
                            return true;
                        }
                    }
                    return false;

                }
                return false;
            }
            return false;
        }
    }
    /// <summary>
    /// check is (item id, level rule). A positive y requires the level to be at least y, a negative
    /// y requires it to be below -y, and 0 never matches. Example (5,-3): item 5 at level 2
    /// matches, at level 3 it does not.
    /// </summary>
    private bool HasThrowItem(Vector2Int check,int throwItemId,int throwItemLv) {
        if (check.y > 0) {
            if (check.x == throwItemId && throwItemLv >= check.y ) {

                return true;
            }
            return false;
        }else if (check.y < 0) {
            Debug.Log("check.y =" + check.y);
            if (check.x == throwItemId && throwItemLv < - check.y) {
                return true;
            }
            return false;
        }
        return false;

    }

    /// <summary>
    /// AND group: every condition must hold for the one thrown item, and an empty group never
    /// matches.
    /// </summary>
    private bool HasThrowItemGroup(List<Vector2Int> andList,int throwItemId, int throwItemLv) {
        int andCount = andList.Count;
        if (andCount == 0) {
            return false;
        }
        for (int i = 1; i <= andCount; i++) {
            if (!HasThrowItem(andList[i-1],throwItemId,throwItemLv)){ 
                //只要第i个不符合要求，return false
                
                    return false;
                
            }
        }
        return true;
    }

    /// <summary>
    /// OR across groups: any matching group is enough. An empty list matches anything, though
    /// parsed rules with no groups are already removed by errorId 1.
    /// </summary>
    private bool HasThrowItemGroupByOr(List<List<Vector2Int>> orList, int throwItemId, int throwItemLv) {
        int orCount = orList.Count;
        if (orCount == 0) {
            return true;
        }
        for (int i = 1; i <= orCount; i++) {
           
            if (HasThrowItemGroup(orList[i-1], throwItemId, throwItemLv)) {
                //只要第i个符合要求，return true
                
                    return true;
                
            }
        }
        return false;
    }

    /// <summary>
    /// The first matching rule wins. It clears the shown missions, raises the failure and change
    /// flags, jumps to that rule's target, and starts the new sentence, in that order. It returns 1
    /// after a jump and 0 when no rule matches.
    /// </summary>
    public int CheckThrowJump(int throwItemId,int throwItemLv) {
        for (int i = 1; i <= throwJumpToList.Count; i++) {
            Debug.Log(throwJumpToList[i - 1].dataStrBackup);
            if (HasThrowItemGroupByOr(throwJumpToList[i - 1].itemList, throwItemId, throwItemLv)) {
                GameSlot.toShowMissionList.Clear();
                GameSlot.missionFailedToShow = true;
                GameSlot.missionListChanged = true;
                GameSlot.StoryJumpTo(throwJumpToList[i - 1].toPart.x, throwJumpToList[i - 1].toPart.y, throwJumpToList[i - 1].toPart.z, false);
                GameSlot.StartNewSentence();
                return 1;
            }
        }
        return 0;
    }

    /// <summary>
    /// Only reports whether some matching rule is a refuse rule and never jumps. It can be true
    /// even when an earlier non-refuse rule would be the one CheckThrowJump takes.
    /// </summary>
    public bool IsRefuseTypeThrowJump(int throwItemId, int throwItemLv) {
        for (int i = 1; i <= throwJumpToList.Count; i++) {
            Debug.Log(throwJumpToList[i - 1].dataStrBackup);
            if (HasThrowItemGroupByOr(throwJumpToList[i - 1].itemList, throwItemId, throwItemLv) && throwJumpToList[i - 1].isRefuse) {
                return true;
            }
        }
        return false;

    }

}

/// <summary>
/// Parsed from "conditions_t#k#s"; any extra '_' part after the target turns the rule into a refuse
/// rule.
/// </summary>
public class ThrowJumpData {
    public Vector3Int toPart = new Vector3Int();
    /// <summary>
    /// 无限组合后可以加|，代表或组合，
    /// 每个或组合，然后可以有&，代表需要多个道具
    /// </summary>
    public List<List<Vector2Int>> itemList = new List<List<Vector2Int>>();
    public bool isRefuse;
    
    public string dataStrBackup;
    public int errorId;
    private void Init() {
        itemList.Clear();
        toPart = new Vector3Int();
    }

    public ThrowJumpData() {
        Init();
    }
    /// <summary>
    /// dataStr多个道具为（1#1&2#1|1#2&2#2）表示，
    /// （1号40，1级道具）或者(1号40,2号道具&2号40,2级道具）
    /// </summary>
    /// <param name="dataStr"></param>
    public ThrowJumpData(string dataStr) {
        Init();
        dataStrBackup = dataStr;
        try {
            // Example "1#1&2#1|1#2_1#3#1" gives two parts and is not a refuse rule; adding "_x"
            // makes three parts and sets isRefuse.
            string[] tempStrs = dataStr.Split('_');
            itemList = MyStrFunc.Get2DSplitVector2IntListBy3Char(tempStrs[0], '|', '&','#');
            List<int> toPartIntList= MyStrFunc.GetSplitIntByChar(tempStrs[1],'#');
            toPart = new Vector3Int(toPartIntList[0], toPartIntList[1], toPartIntList[2]);
            if (tempStrs.Length == 2) {
                isRefuse = false;
            }else {
                isRefuse = true;
            }
            // Only the first group and its first condition are validated here; the target check
            // below runs afterwards and overwrites any earlier code with 4.
            if (itemList.Count < 1) {
                errorId = 1;
            }else if (itemList[0].Count < 1) {
                errorId = 2;
            }else if (itemList[0][0].x <= 0) {
                errorId = 3;
            }
            if (toPart[0] <= 0 || toPart[1] <= 0 || toPart[2] <= 0) {
                errorId = 4;
            }
        }
        catch {
            // Missing parts, non-numeric text or fewer than three target numbers end here with
            // errorId 10.
            errorId = 10;
        }
    }
}

/// <summary>
/// 选项跳转句子内容
/// </summary>
public class DiaBox2JumpData {
    /// <summary>
    /// Option text shown to the player; it cannot contain '&amp;', since only the part before the
    /// first '&amp;' is kept.
    /// </summary>
    public string sentence;
    /// <summary>
    /// 跳到哪里
    /// </summary>
    public int timeLineId;
    public int bigKnotId;
    public int smallKnotId;
    /// <summary>
    /// 解锁条件类型
    /// </summary>
    public int unlockType;
    /// <summary>
    /// 解锁类型判定值
    /// </summary>
    public int unlockValue;
    public int errorId;

    /// <summary>
    /// Builds an option directly from values; errorId stays 0.
    /// </summary>
    public DiaBox2JumpData (string str, int t1, int b1, int s1, int u1, int u2) {
        sentence = str;
        timeLineId = t1;
        bigKnotId = b1;
        smallKnotId = s1;
        unlockType = u1;
        unlockValue = u2;

    }

    public DiaBox2JumpData (DiaBox2JumpData d1) {
        sentence = d1.sentence;
        timeLineId = d1.timeLineId;
        bigKnotId = d1.bigKnotId;
        smallKnotId = d1.smallKnotId;
        unlockType = d1.unlockType;
        unlockValue = d1.unlockValue;
        errorId = d1.errorId;
    }


    /// <summary>
    /// 输入指0&1#1#1#0#0
    /// </summary>
    /// <param name="dataStr"></param>
    public DiaBox2JumpData(string dataStr) {
        // Example "0&1#1#1#0#0" gives text "0", target (1,1,1), and unlock type 0 with value 0.
        // Exactly four numbers throw on the missing value and set errorId 1.
        string[] tempStrs = dataStr.Split('&');
        try {
            sentence = tempStrs[0];
            string[] tempStrs2 = tempStrs[1].Split('#');
            timeLineId = int.Parse(tempStrs2[0]);
            bigKnotId = int.Parse(tempStrs2[1]);
            smallKnotId = int.Parse(tempStrs2[2]);
            if (tempStrs2.Length > 3) {
                unlockType = int.Parse(tempStrs2[3]);
                unlockValue = int.Parse(tempStrs2[4]);
            }else {
                unlockType = 0;
                unlockValue = 0;
            }

        }
        catch {
            errorId = 1;

        }

    }

    /// <summary>
    /// Always writes all five numbers, so an option parsed without unlock fields comes back with
    /// "#0#0" appended.
    /// </summary>
    public string DataStr {
        get {
            string tempStr = sentence+"&";
            tempStr += timeLineId + "#" + bigKnotId + "#" + smallKnotId + "#" + unlockType + "#" + unlockValue;

            return tempStr;
        }
    }

    /// <summary>
    /// Only unlock type 1 has a text, with "$n" replaced by the value; every other type gives "".
    /// </summary>
    public string UnlockCaseString {
        get {
            string tempStr = "";
            if (unlockType == 1) {
                tempStr = SentenceBank.GetStr("msgbox_choice_unlock_case_1", "", "").Replace( "$n", unlockValue.ToString());
            }
            return tempStr;
        }
    }

    public static string GetUnlockCaseString(int t1, int v1) {
        string tempStr = "";
        if (t1 == 1) {
            tempStr = SentenceBank.GetStr("msgbox_choice_unlock_case_1", "", "").Replace("$n", v1.ToString());
        }
        return tempStr;
    }

    /// <summary>
    /// Type 1 is met once GameSlot.BigEndingGotCount reaches v1; any other type counts as already
    /// met.
    /// </summary>
    public static bool ReachUnlockCase(int t1, int v1) {
        if (t1 == 1) {
            Debug.Log("GameSlot.BigEndingGotCount=" + GameSlot.BigEndingGotCount + ",v1=" + v1);
            if (GameSlot.BigEndingGotCount >= v1) {
                return true;
            }
            return false;
        }
        return true;
        
    }

}
/// <summary>
/// All state is static and shared by every caller; pack is filled only by LoadData.
/// </summary>
public class SentenceBank {
    public static SentencePack pack = new SentencePack();
    public static int errorId = 0;//0为未错，为1为读错
    public static void init() {
    }
    /// <summary>
    /// Each line is split at its first comma, so "key,a,b" stores key "key" with text "a,b". A line
    /// without a comma, or a key already present because Hashtable.Add rejects duplicates, stops
    /// loading at that line with errorId 1, while earlier lines stay loaded. The pack is never
    /// cleared, so loading the same data twice fails on the first key.
    /// </summary>
    public static void LoadData(string dataStr) {
        bool blankLine = false;
        string[] lines = dataStr.Split('\n');
        int lineCount = lines.Length;
        // A trailing newline leaves a final "" or "\r" element, which is dropped; empty input
        // therefore loads no lines.
        if (lines[lineCount-1] == ""|| lines[lineCount - 1] == "\r") {
            Debug.Log("last is blank line");
            blankLine = true;
            lineCount--;
        }
        Debug.Log("pack len = " + lineCount);
        for (int i = 1; i <= lineCount; i++) {
            try {
                int thisStrLen = lines[i - 1].Length;
                string lineStr = "";
                // When no blank line was dropped, the last line is used without trimming '\r',
                // while every other line loses its trailing '\r'.
                if (blankLine == false && i == lineCount) {
                    lineStr = lines[i - 1].Substring(0, thisStrLen);
                }else {
                    lineStr = lines[i - 1].TrimEnd('\r');
                }
                string[] keyAndSentence = lineStr.Split(new char[] { ',' }, 2);
                pack.sentences.Add(keyAndSentence[0], keyAndSentence[1]);
                
            }
            catch {
                Debug.Log("语言包解析错误 wrong language pack");
                TextBullet.printErrorInfoBullet("语言包解析错误 wrong language pack", 80);
                errorId = 1;
                break;
            }
        }
    }
    /// <summary>
    /// A missing key makes the Hashtable indexer return null, so ToString throws and the bracketed
    /// marker is returned. Replacement is skipped for an empty old1 because String.Replace rejects
    /// an empty search string.
    /// </summary>
    public static string GetStr(string str, string old1 = "", string new1 = "") {
        string result;
        if (old1 == "") {
            try {
                result = pack.sentences[str].ToString();
            }
            catch {
                result = "[未知句子1:" + str + "]";
            }
        }
        else {
            try {
                result = pack.sentences[str].ToString().Replace(old1, new1);
            }
            catch {
                result = "[未知句子1:" + str + "]";
            }
        }

        return result;
    }

    /// <summary>
    /// The number inside each fallback marker tells which overload failed to find the key.
    /// </summary>
    public static string GetStr(string str, string old1, int new1) {
        try {
            return pack.sentences[str].ToString().Replace(old1, new1.ToString());
        } catch {
            return "[未知句子2:" + str + "]";
        }
    }
    /// <summary>
    /// Replacements run in argument order, so text inserted by an earlier pair can be matched by a
    /// later pair.
    /// </summary>
    public static string GetStr(string str, string old1, string new1, string old2, string new2) {
        try {
            return pack.sentences[str].ToString().Replace(old1, new1).Replace(old2, new2);
        }
        catch {
            return "[未知句子3:" + str + "]";
        }
    }
    
    public static string GetStr(string str, string old1, int new1, string old2, int new2) {
        try {
            return pack.sentences[str].ToString().Replace(old1, new1.ToString()).Replace(old2, new2.ToString());
        }
        catch {
            return "[未知句子4:" + str + "]";
        }
    }

    public static string GetStr(string str, string old1, string new1, string old2, string new2,string old3,string new3) {
        try {
            return pack.sentences[str].ToString().Replace(old1, new1).Replace(old2, new2).Replace(old3, new3);
        }
        catch {
            return "[未知句子5:" + str + "]";
        }
    }

    public static string GetStr(string str, string old1, int new1, string old2, int new2,string old3,int new3) {
        try {
            return pack.sentences[str].ToString().Replace(old1, new1.ToString()).Replace(old2, new2.ToString()).Replace(old3, new3.ToString());
        }
        catch {
            return "[未知句子6:" + str + "]";
        }
    }
}

public class SentencePack {
    /// <summary>
    /// Maps each key string to its text string as stored by LoadData.
    /// </summary>
    public System.Collections.Hashtable sentences = new System.Collections.Hashtable();
   
}

public class Vector2IntComparer : IComparer<Vector2Int> {

    /// <summary>
    /// 第一项：大-》x是大，小-》y是大
    /// 第二项：多-》x是大，相同-》0儿童 ，少-》y是大
    /// </summary>
    public int Compare(Vector2Int x, Vector2Int y) {
        // Orders by x first and uses y only to break ties; for example (2,1) against (1,9) returns
        // 1.
        if (x.x > y.x) {
            return 1;
        } else if (x.x < y.x) {
            return -1;
        }

        if (x.y > y.y) {
            return 1;
        } else if (x.y < y.y) {
            return -1;
        }


        return 0;
    }
}

public class MapDataOfficialSlotComparer : IComparer<MapDataOfficialSlot>
{
    /// <summary>
    /// 1，2=X大，Y大
    /// -1，-2=X小，Y小
    /// </summary>
    public int Compare(MapDataOfficialSlot x, MapDataOfficialSlot y)
    {
        // Compares bag level, then bag experience, then item level sum. The sign gives the order,
        // and the magnitude 1, 2 or 3 shows which field decided it; for example equal levels with
        // experience 10 against 8 return 2.
        if (x.bagLv > y.bagLv)
        {
            Debug.Log("更高的包等级");
            return 1;
        }else if (x.bagLv < y.bagLv)
        {
            Debug.Log("更低的包等级");
            return -1;
        }

        if (x.bagExp > y.bagExp)
        {
            Debug.Log("更高的包经验");
            return 2;
        }
        else if (x.bagExp < y.bagExp)
        {
            Debug.Log("更低的包经验");
            return -2;
        }
        if (x.ItemLevelSum > y.ItemLevelSum)
        {
            Debug.Log("更高的道具等级");
            return 3;
        }
        else if (x.ItemLevelSum < y.ItemLevelSum)
        {
            Debug.Log("更低的道具等级");
            return -3;
        }

        return 0;
    }
}
