/*
 * Parses a newline-separated story script into a flat list of MapStorySentence objects. It builds
 * a three-level index (timeline, knot, small part) that holds the uid at which each small part
 * starts, then annotates and validates the list. Load drives the pipeline: it parses and checks id
 * order, sets end-of-part flags, computes successor uids through SetOtherVariable, then runs the
 * checks, leaving the code of the latest failure in the shared static errorId. All state is
 * static, so Load must run before any lookup, and GetUid, GetSentence, GetFirstMissionPosition and
 * the search and length helpers all resolve positions through partStartId. GetFirstMissionPosition
 * also applies bag changes from the sentences it skips, and the small classes at the end hold
 * positions, search hits and XML-parsed case and item data.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Xml;

public class MapStory
{
    /// <summary>
    /// Every parsed sentence in script order; a sentence's uid is its index plus one, so uid 1 is
    /// sentences[0].
    /// </summary>
    public static List<MapStorySentence> sentences = new List<MapStorySentence>();
    /// <summary>
    /// The lists are zero-based but the ids are one-based, so partStartId[t-1][k-1][s-1] is the uid
    /// of the first sentence of small part s. Example: lines tagged
    /// (1,1,1),(1,1,1),(1,1,2),(1,2,1),(2,1,1) give [[[1,3],[4]],[[5]]].
    /// </summary>
    public static List<List<List<int>>> partStartId = new List<List<List<int>>>();
    /// <summary>
    /// Failure code set by Load and its checks: 1 empty input or an exception while parsing, 2 a
    /// sentence reported its own error, 3 ids out of order, 4 broken link, 5 bad choice jump or
    /// sentence type, 6 mission count mismatch.
    /// </summary>
    public static int errorId = 0;
    /// <summary>
    /// Value of functionOpenState that makes CheckBagShowHide hide the bag panel when no earlier
    /// rule in that method has decided.
    /// </summary>
    public const int lockAllFunctionNum = 11111;
    /*
     * initiation 初始化 -----------------------------------------------------------------
    */
    public static void Init()
    {
        // Both lists are emptied so a reload starts from nothing.
        sentences.Clear();
        partStartId.Clear();
    }

    /*
        partStartId: first layer is the time line layer which indicates the time line
        then the second indicate the knotId
        then the third indicate the smallPartId
        while in each third-layer list is the start sentence of that smallPart
     * 
    */
    public static void Load()
    {
        // Without data the story is only reset to empty lists.
        Init();
    }

    public static void Load(string dataStr)
    {
        Init();
        bool hasNullStr = false;
        string[] splitStr = dataStr.Split('\n');
        int len1 = splitStr.Length;
        // A trailing newline leaves an empty last piece, or "\r" with CRLF endings; it is dropped
        // from the count and hasNullStr records that. For example "a\nb\n" gives three pieces and
        // len1 = 2. An empty input gives one empty piece, so len1 becomes 0.
        if (splitStr[len1-1] == "" || splitStr[len1 - 1] == "\r")
        {
            hasNullStr = true;
            len1--;
        }

        Debug.Log("story len = " + len1);
        // Running ids of the part being filled. They start at timeline 1, knot 1, small part 1 to
        // match the seed entry below, and sentenceIdOld counts sentences within the current small
        // part.
        int timeLineIdOld = 1, knotIdOld = 1, smallPartIdOld = 1, sentenceIdOld = 0;
        // Seeds the index with timeline 1, knot 1, small part 1 starting at uid 1, so the script
        // is expected to begin at that part.
        partStartId.Add(new List<List<int>>());
        partStartId[0].Add(new List<int>());
        partStartId[0][0].Add(1);

        // i is the one-based uid of the line being parsed.
        for (int i = 1; i <= len1; i++)
        {
            try
            {
                int len2 = splitStr[i - 1].Length;
                string sentenceStr = "";
                // Only the final line of input without a trailing newline is taken whole; every
                // other line has trailing carriage returns trimmed.
                if (hasNullStr == false && i == len1)
                {
                    sentenceStr = splitStr[i - 1].Substring(0, len2 );
                }
                else
                {
                    sentenceStr = splitStr[i - 1].TrimEnd('\r');
                }
                sentences.Add(new MapStorySentence(sentenceStr));
                // Parsing stops at the first sentence whose own construction reported an error.
                if(sentences[i - 1].errorId > 0)
                {
                    errorId = 2;
                    break;
                }
                //语序正确性检查
                if (i >= 2)
                {
                    // Ordering rule between neighbours: the timeline id may stay the same or rise
                    // by one. Only while it stays may the knot id change, and only by one;
                    // likewise the small part id may change only within a knot. When a level
                    // changes, the previous sentence is flagged as the end of that level and of
                    // every lower level.
                    if (sentences[i - 1].timeLineId != sentences[i - 2].timeLineId)
                    {
                        if (sentences[i - 1].timeLineId != sentences[i - 2].timeLineId + 1)
                        {
                            string error_str = "时间线语序错误！=" + sentences[i - 2].timeLineId + "," + sentences[i - 1].timeLineId + "," + sentences[i - 1].sentence;
                            TextBullet.printErrorInfoBullet(error_str, 80);
                            Debug.Log(error_str);
                            errorId = 3;
                            break;
                        }
                        // Example: a sentence at (1,3,2) followed by (2,1,1) becomes the end of
                        // timeline 1, of knot 3 and of small part 2.
                        sentences[i - 2].isEndOfTimeLine = true;
                        sentences[i - 2].isEndOfKnot = true;
                        sentences[i - 2].isEndSentence = true;
                    }
                    else if (sentences[i - 1].knotId != sentences[i - 2].knotId)
                    {
                        if (sentences[i - 1].knotId != sentences[i - 2].knotId + 1)
                        {
                            string error_str = "节点语序错误！=" + sentences[i - 2].knotId + "," + sentences[i - 1].knotId + "," + sentences[i - 1].sentence;
                            TextBullet.printErrorInfoBullet(error_str, 80);
                            Debug.Log(error_str);
                            errorId = 3;
                            break;
                        }
                        // A knot change within a timeline ends the previous sentence's knot and
                        // small part, but not its timeline.
                        sentences[i - 2].isEndOfKnot = true;
                        sentences[i - 2].isEndSentence = true;
                    }
                    else if (sentences[i - 1].smallPartId != sentences[i - 2].smallPartId)
                    {
                        if (sentences[i - 1].smallPartId != sentences[i - 2].smallPartId + 1)
                        {
                            string error_str = "小段落语序错误！=" + sentences[i - 2].knotId + "," + sentences[i - 2].smallPartId + "," + sentences[i - 1].knotId + "," + sentences[i - 1].smallPartId + "," + sentences[i - 1].sentence;
                            TextBullet.printErrorInfoBullet(error_str, 80);
                            Debug.Log(error_str);
                            errorId = 3;
                            break;
                        }
                        // A small part change sets only the end-of-small-part flag.
                        sentences[i - 2].isEndSentence = true;
                    }

                }
                //正式加入到partstartid
                if (sentences[i - 1].timeLineId != timeLineIdOld)
                {
                    // A new timeline opens a new knot list whose first small part starts at this
                    // uid, and the lower running ids reset to 1.
                    partStartId.Add(new List<List<int>>());
                    partStartId[partStartId.Count - 1].Add(new List<int>());
                    partStartId[partStartId.Count - 1][0].Add(i);

                    timeLineIdOld++; knotIdOld = 1; smallPartIdOld = 1; sentenceIdOld = 1;
                }
                else if (sentences[i - 1].knotId != knotIdOld)
                {
                    // A new knot in the current timeline gets its own small-part list starting at
                    // this uid.
                    partStartId[partStartId.Count - 1].Add(new List<int>());
                    int nLargePart = partStartId[partStartId.Count - 1].Count;
                    partStartId[partStartId.Count - 1][nLargePart - 1].Add(i);

                    knotIdOld++; smallPartIdOld = 1; sentenceIdOld = 1;
                }
                else if (sentences[i - 1].smallPartId != smallPartIdOld)
                {
                    // A new small part appends its start uid to the current knot's list.
                    int nLargePart = partStartId[partStartId.Count - 1].Count;
                    partStartId[partStartId.Count - 1][nLargePart - 1].Add(i);

                    smallPartIdOld++; sentenceIdOld = 1;
                }
                else
                {
                    // Within the same small part only the order counter advances.
                    sentenceIdOld++; 
                }
                // sentenceOrderId is one-based within a small part, and uid is one-based across
                // the whole script. In the index example above, uid 2 gets order 2 and uid 3 gets
                // order 1.
                sentences[i - 1].sentenceOrderId = sentenceIdOld;
                sentences[i - 1].uid = i;
            }
            catch
            {
                // Any exception while building or placing a sentence is reported as a broken
                // language pack and aborts the parse.
                string error_str = "语言包解析错误 wrong language pack";
                Debug.Log(error_str);
                TextBullet.printErrorInfoBullet(error_str, 80);
                errorId = 1;
                break;
            }

        }

        // Empty input is an error too; with the return below, this keeps sentences[len1 - 1] from
        // being read on an empty list.
        if (len1 == 0)
        {
            errorId = 1;
        }
        if (errorId > 0)
        {
            return;
        }
        // The last sentence closes every level.
        sentences[len1 - 1].isEndOfTimeLine = true;
        sentences[len1 - 1].isEndOfKnot = true;
        sentences[len1 - 1].isEndSentence = true;

        //设置其它变量
        SetOtherVariable();
        //最终检查
        CheckingsOfSentence();
    }

    //----------------------------------------------------------
    //句子检查函数
    //-----------------------------------------------
    //故事情节是否存在语法错误检查函数
    private static void CheckingsOfSentence()
    {
        // All checks run even if an earlier one fails, so errorId ends up holding the code of the
        // last failing check. CheckBagShowHide sets panel flags rather than reporting errors.
        CheckLinks();
        CheckStdChoiceJump();
        CheckMissionNumber();
        CheckBagShowHide();
        CheckSuspiciousTimeChange();
    }

    private static void CheckLinks()
    {
        // Only the first broken link is kept, because each branch breaks out of the loop.
        string final_str = "";
        foreach(MapStorySentence ms in sentences)
        {

            // The branches are exclusive and tried in order. An auto-jumping last sentence of a
            // small part needs toPart[0]. Any other non-type-4 sentence with case items needs both
            // targets. A type-4 sentence with waitMissionId 0 needs toPart[0] alone when
            // msAfterSentence is 0, and both targets otherwise.
            if (ms.canAutoJump == true && ms.isEndSentence == true )
            {
                if(ExistPart(ms.toPart[0]) == false)
                {
                    final_str = "wrong autojump link at = " + ms.timeLineId + ","+ms.knotId+","+ms.smallPartId + "," + ms.speaker + ":" + ms.sentence;
                    break;
                }
            }
            else if (ms.sentenceType != 4 && ms.caseItemIdList.Count > 0)
            {
                if (ExistPart(ms.toPart[0]) == false || ExistPart(ms.toPart[1]) == false)
                {
                    final_str = "wrong real-time switchcase link at = " + ms.timeLineId + "," + ms.knotId + "," + ms.smallPartId + "," + ms.speaker + ":" + ms.sentence;
                    break;
                }
            }
            else if(ms.sentenceType == 4 && ms.waitMissionId == 0)
            {
                if(ms.msAfterSentence == 0)
                {
                    if (ExistPart(ms.toPart[0]) == false )
                    {
                        final_str = "wrong endless mission link at = " + ms.timeLineId + "," + ms.knotId + "," + ms.smallPartId + "," + ms.speaker + ":" + ms.sentence;
                        break;
                    }
                }
                else 
                {
                    if (ExistPart(ms.toPart[0]) == false || ExistPart(ms.toPart[1]) == false)
                    {
                        final_str = "wrong mission link at = " + ms.timeLineId + "," + ms.knotId + "," + ms.smallPartId + "," + ms.speaker + ":" + ms.sentence;
                        break;
                    }
                }
                
            }
        }
        if (final_str != "")
        {
            // Code 4 is set once, for the first broken link found.
            errorId = 4;
            TextBullet.printErrorInfoBullet(final_str, 80);
            Debug.Log(final_str);
        }
    }

    /*
     * 委托跳转数量检查
     *
     */
    private static void CheckStdChoiceJump()
    {
        // Unlike CheckLinks, this reports every offending sentence.
        for (int uid = 1; uid <= sentences.Count; uid++)
        {
            // A type-2 sentence with dialogue box type 2 fails when its own parse set
            // diaBox2ErrorId, or when any jump entry names a timeline, knot and small part missing
            // from partStartId.
            if (sentences[uid - 1].sentenceType == 2 && sentences[uid - 1].diaBoxType == 2)
            {
                bool isError = false;
                if(sentences[uid - 1].diaBox2ErrorId > 0)
                {
                    isError = true;
                }
                else
                {
                    for (int n = 1; n <= sentences[uid - 1].diaBox2JumpList.Count; n++)
                    {
                        DiaBox2JumpData dbjd = sentences[uid - 1].diaBox2JumpList[n - 1];
                        if (ExistPart(dbjd.timeLineId, dbjd.bigKnotId, dbjd.smallKnotId) == false)
                        {
                            isError = true;
                            break;
                        }
                    }
                }
                
                

                if (isError)
                {
                    string final_str = "句子" + sentences[uid - 1].timeLineId + "#" + sentences[uid - 1].knotId + "#" + sentences[uid - 1].smallPartId + "#" + sentences[uid - 1].sentenceOrderId + "=[" + sentences[uid - 1].sentence + "]的跳转数值填写错误！";
                    Debug.Log(final_str);
                    TextBullet.printErrorInfoBullet(final_str, 80);
                    errorId = 5;
                }



            }
            //是否含有特殊字符检查
            if (sentences[uid - 1].sentence.Contains("&"))
            {
                // A '&' is accepted only in type-2 sentences with dialogue box type 2; any other
                // sentence containing it is reported.
                if (sentences[uid - 1].sentenceType != 2 || sentences[uid - 1].diaBoxType != 2)
                {
                    string final_str = "句子" + sentences[uid - 1].timeLineId + "#" + sentences[uid - 1].knotId + "#" + sentences[uid - 1].smallPartId + "#" + sentences[uid - 1].sentenceOrderId + "=[" + sentences[uid - 1].sentence + "]的句子类型填写错误！";
                    Debug.Log(final_str);
                    TextBullet.printErrorInfoBullet(final_str, 80);
                    errorId = 5;
                }
            }
        }
    }

    private static void CheckMissionNumber()
    {
        for (int uid = 1; uid <= sentences.Count; uid++)
        {
            // For type-4 sentences that require case item -4, the first number found in the text
            // must equal that item's level.
            if (sentences[uid - 1].sentenceType == 4 && sentences[uid - 1].ContainCaseItemId(-4))
            {
                // The comparison uses the first entry of the list MyStrFunc.DragNumberFromStr
                // returns for the text; text that yields no entries is not checked.
                List<int> intList = MyStrFunc.DragNumberFromStr(sentences[uid - 1].sentence);
                if(intList.Count > 0)
                {
                    // Levels of 16 or more are exempt. A level-20 requirement is never flagged,
                    // while a level-5 requirement whose first extracted number is 3 is.
                    if(intList[0] != sentences[uid - 1].GetCaseItemLvByCaseItemId(-4) && sentences[uid - 1].GetCaseItemLvByCaseItemId(-4) < 16)
                    {
                        string final_str = "句子" + sentences[uid - 1].timeLineId + "#" + sentences[uid - 1].knotId + "#" + sentences[uid - 1].smallPartId + "#" + sentences[uid - 1].sentenceOrderId + "=[" + sentences[uid - 1].sentence + "]的需求格子数量填写不一致！";
                        Debug.Log(final_str);
                        TextBullet.printErrorInfoBullet(final_str, 80);
                        errorId = 6;
                    }
                }
            }
        }
    }

    private static void CheckBagShowHide()
    {
        // The first and last sentences always hide the panel, and the loop covers only the
        // sentences between them.
        sentences[0].isHideBagPanel = true;
        sentences[sentences.Count - 1].isHideBagPanel = true;
        for (int uid = 2; uid <= sentences.Count-1; uid++)
        {
            // Rules are tried in order and the first match decides. Timeline 1 knot 1 shows the
            // panel, and type 4 shows it. Next, the first id of the first case, take-out or put-in
            // group shows it if positive and hides it otherwise. After that the lock-all function
            // state hides it, and anything else shows it.
            if(sentences[uid-1].knotId == 1 && sentences[uid - 1].timeLineId == 1)
            {
                sentences[uid - 1].isHideBagPanel = false;
            }
            else if (sentences[uid - 1].sentenceType == 4)
            {
                sentences[uid - 1].isHideBagPanel = false;
            }
            else if (sentences[uid - 1].caseItemIdList.Count > 0)
            {
                if (sentences[uid - 1].caseItemIdList[0][0] > 0)
                {
                    sentences[uid - 1].isHideBagPanel = false;
                }
                else
                {
                    sentences[uid - 1].isHideBagPanel = true;
                }
            }
            else if (sentences[uid - 1].getOutItemIdList.Count > 0)
            {
                if (sentences[uid - 1].getOutItemIdList[0][0] > 0)
                {
                    sentences[uid - 1].isHideBagPanel = false;
                }
                else
                {
                    sentences[uid - 1].isHideBagPanel = true;
                }
            }
            else if (sentences[uid - 1].putInItemIdList.Count > 0)
            {
                if (sentences[uid - 1].putInItemIdList[0][0] > 0)
                {
                    sentences[uid - 1].isHideBagPanel = false;
                }
                else
                {
                    sentences[uid - 1].isHideBagPanel = true;
                }
            }
            else if (sentences[uid - 1].functionOpenState == lockAllFunctionNum)
            {
                sentences[uid - 1].isHideBagPanel = true;
            }
            else
            {
                sentences[uid - 1].isHideBagPanel = false;
            }
        }
    }

    private static void CheckSuspiciousTimeChange()
    {
        // The last sentence has no successors in nextUid, so the loop stops before it; this check
        // only logs and never sets errorId.
        for (int uid = 1; uid <= sentences.Count-1; uid++)
        {
            int dayTime1 = sentences[uid - 1].targetDayNightTime;
            for(int n = 1; n <= sentences[uid - 1].nextUid.Count; n++)
            {
                int uid2 = sentences[uid - 1].nextUid[n - 1];
                int dayTime2 = sentences[uid2 - 1].targetDayNightTime;
                // MyMathf.RoundDelta is given a period of 24000, and any result above 12000 is
                // logged as a suspicious day/night change between a sentence and one of its
                // successors.
                if (MyMathf.RoundDelta(dayTime1,dayTime2,24000) > 12000)
                {
                    Debug.Log("句子" + sentences[uid - 1].timeLineId + "#" + sentences[uid - 1].knotId + "#" + sentences[uid - 1].smallPartId + "=[" + sentences[uid - 1].sentence + "] - " + 
                     sentences[uid2 - 1].timeLineId + "#" + sentences[uid2 - 1].knotId + "#" + sentences[uid2 - 1].smallPartId + "=[" + sentences[uid2 - 1].sentence + "]的昼夜变化比较可疑！"
                     + "//(" + dayTime1 + "," + dayTime2 + ","+ MyMathf.RoundDelta(dayTime1, dayTime2, 24000) + ")");

                }
            }

        }
    }

    /*
     * 设置其它变量
     *
     */
    private static void SetOtherVariable()
    {
        // Runs before the checks because CheckSuspiciousTimeChange reads nextUid.
        Set_isBeforeEndOfKnot();
        Set_nextUid();
    }

    private static void Set_isBeforeEndOfKnot()
    {
        // Flags the sentence right before a knot's last sentence, provided both belong to the same
        // timeline and knot; a knot of one sentence gets no such flag.
        for (int i = 2; i <= sentences.Count; i++)
        {
            if (sentences[i-1].isEndOfKnot == true && sentences[i-1].timeLineId == sentences[i - 2].timeLineId && sentences[i-1].knotId == sentences[i - 2].knotId)
            {
                sentences[i - 2].isBeforeEndOfKnot = true;
            }
        }
    }

    
    private static void Set_nextUid()
    {
        // Builds each sentence's successor uids. These are the following sentence when it is in
        // the same small part, the start of toPart[0] and toPart[1] when their timeline id is
        // positive, and the start of each throw-jump target. A target missing from the index
        // resolves to uid 1 through GetUid.
        for (int uid = 1; uid <= sentences.Count-1; uid++)
        {
            if(NextSentenceIsInSamePart(uid))
            {
                sentences[uid - 1].nextUid.Add(uid + 1);
            }
            if(sentences[uid - 1].toPart[0].x > 0)
            {
                sentences[uid - 1].nextUid.Add(GetUid(sentences[uid - 1].toPart[0]));
            }
            if (sentences[uid - 1].toPart[1].x > 0)
            {
                sentences[uid - 1].nextUid.Add(GetUid(sentences[uid - 1].toPart[1]));
            }
            if (sentences[uid-1].throwJumpToList.Count > 0)
            {
                for(int n = 1; n <= sentences[uid - 1].throwJumpToList.Count; n++)
                {
                    sentences[uid - 1].nextUid.Add(GetUid(sentences[uid - 1].throwJumpToList[n-1].toPart));
                }
            }
        }
    }

    private static bool ExistPart(Vector3Int part)
    {
        return ExistPart(part.x, part.y, part.z);
    }

    private static bool ExistPart(int timeLineId, int knotId, int smallPartId)
    {
        // All three ids are one-based and must fall inside the lists built by Load; zero or
        // negative ids, as in an unset target, count as missing.
        if(timeLineId <= 0 || timeLineId > partStartId.Count)
        {
            return false;
        }
        if (knotId <= 0 || knotId > partStartId[timeLineId - 1].Count)
        {
            return false;
        }
        if (smallPartId <= 0 || smallPartId > partStartId[timeLineId - 1][knotId-1].Count)
        {
            return false;
        }
        return true;
    }

    private static bool NextSentenceIsInSamePart(int uid)
    {
        // uid is one-based, so sentences[uid] is the following sentence; the last uid returns
        // false because it has no successor.
        if(uid < 0 || uid >= sentences.Count)
        {
            return false;
        }
        if (sentences[uid - 1].timeLineId == sentences[uid].timeLineId && sentences[uid - 1].knotId == sentences[uid].knotId && sentences[uid - 1].smallPartId == sentences[uid].smallPartId)
        {
            return true;
        }
        return false;
    }
    /*
    * 获取某句子的id
    * 
    */
    public static int GetUid(int timeLineId, int knotId, int smallPartId, int orderId = 0)
    {
        // When any index is out of range, the exception is swallowed and targetId stays 1, so an
        // unknown part resolves to 1 + orderId.
        int targetId = 1;
        try
        {
            targetId = partStartId[timeLineId - 1][knotId - 1][smallPartId - 1] ;
                
        }
        catch
        {
        }
        // orderId is a zero-based offset here: with the index example, GetUid(1,1,2,1) is 3 + 1 =
        // 4.
        return targetId + orderId;
    }

    public static int GetUid(Vector3Int toPart)
    {
        return GetUid(toPart.x, toPart.y, toPart.z, 0);
    }

    
    /*
     * 根据接续信息获取对应的句子
     *
     */
    public static MapStorySentence GetSentence(int timeLineId, int knotId, int smallPartId, int orderId)
    {
        int targetId = 0;
        try
        {
            targetId = partStartId[timeLineId - 1][knotId - 1][smallPartId - 1];
            // Unlike GetUid, orderId is one-based here: GetSentence(1,1,2,1) reads sentences[3 - 1
            // + 1 - 1], which is uid 3. The result is a new MapStorySentence constructed from the
            // stored one.
            return new MapStorySentence(sentences[targetId - 1 + orderId - 1]);
        }
        catch
        {
        }
        // On any failure the slot is flagged, and the stored first sentence of timeline 2, knot 1,
        // small part 1 is returned directly.
        GameSlot.readWrongStory = true;
        targetId = partStartId[1][0][0];
        return sentences[targetId - 1];
    }
    /*
     * 根据跳转信息获取当前到达的位置
     * from到to的过程中针对bag要发生的事件
     */
    public static SentencePosition GetFirstMissionPosition(int timeLineId, int knotId, int smallPartId,int orderId = 1)
    {
        int targetId = 0;
        try
        {
            targetId = partStartId[timeLineId - 1][knotId - 1][smallPartId - 1];
            // Walks forward from the given sentence while it is a plain line: not type 2 or 4, not
            // the sentence before a knot's end, without case items, and with IsAllFunctionClose
            // true. The first sentence that fails this test is the position returned.
            while(sentences[targetId - 1 + orderId - 1].sentenceType != 2 && 
                sentences[targetId - 1 + orderId - 1].sentenceType != 4 && 
                sentences[targetId - 1 + orderId - 1].isBeforeEndOfKnot == false && 
                sentences[targetId - 1 + orderId - 1].caseItemIdList.Count == 0 &&
                sentences[targetId - 1 + orderId - 1].IsAllFunctionClose == true
               ) 
            {
                // Each skipped sentence is still recorded in the history and its bag effects are
                // applied, so calling this changes GameSlot state.
                GameSlot.AddHistorySentence(timeLineId, knotId, sentences[targetId - 1 + orderId - 1].speaker, sentences[targetId - 1 + orderId - 1].Sentence);

                //判断该句子是否存在删除道具，删除道具
                if (sentences[targetId - 1 + orderId - 1].getOutItemIdList.Count > 0)
                {
                    // Only the first group of take-out items is applied, and ids of zero or below
                    // are ignored.
                    for(int n = 1; n <= sentences[targetId - 1 + orderId - 1].getOutItemIdList[0].Count; n++)
                    {
                        int itemId_now = sentences[targetId - 1 + orderId - 1].getOutItemIdList[0][n - 1];
                        if (itemId_now > 0)
                        {
                            GameSlot.dataBag.RemoveItemBySystem(itemId_now,sentences[targetId - 1 + orderId - 1].getOutItemLvList[0][n - 1]);
                        }
                    }
                }
                if (sentences[targetId - 1 + orderId - 1].putInItemIdList.Count > 0)
                {
                    for (int n = 1; n <= sentences[targetId - 1 + orderId - 1].putInItemIdList[0].Count; n++)
                    {
                        int itemId_now = sentences[targetId - 1 + orderId - 1].putInItemIdList[0][n - 1];
                        if (itemId_now > 0)
                        {
                            int nPackId = GameSlot.dataBag.AddItemBySystem(itemId_now, sentences[targetId - 1 + orderId - 1].putInItemLvList[0][n-1]);
                            // An add result outside 1..16 ends the put-in loop and redirects to
                            // toPart[0]. orderId is set to 0 so the increment below lands on the
                            // target's first sentence.
                            if(nPackId < 1 || nPackId > 16)
                            {
                                timeLineId = sentences[targetId - 1 + orderId - 1].toPart[0].x;
                                knotId = sentences[targetId - 1 + orderId - 1].toPart[0].y;
                                smallPartId = sentences[targetId - 1 + orderId - 1].toPart[0].z;
                                targetId = partStartId[timeLineId - 1][knotId - 1][smallPartId - 1];
                                orderId = 0;
                                break;
                            }
                            
                        }
                        else if(itemId_now == -2)
                        {
                            // Id -2 adds the paired level value to experience, and id -3 adds it
                            // to energy.
                            Debug.Log("跳转时经验值增加:" + sentences[targetId - 1 + orderId - 1].putInItemLvList[0][n - 1]);
                            GameSlot.dataBag.BagExp += sentences[targetId - 1 + orderId - 1].putInItemLvList[0][n - 1];
                        }
                        else if (itemId_now == -3)
                        {
                            GameSlot.dataBag.BagEnergy += sentences[targetId - 1 + orderId - 1].putInItemLvList[0][n - 1];
                        }
                    }
                }

                if (sentences[targetId - 1 + orderId - 1].caseItemIdList.Count>0)
                {
                    if(GameSlot.dataBag.HasItemGroupByOr(sentences[targetId - 1 + orderId - 1].caseItemIdList, sentences[targetId - 1 + orderId - 1].caseItemLvList) > 0)
                    {
                        timeLineId = sentences[targetId - 1 + orderId - 1].toPart[0].x;
                        knotId = sentences[targetId - 1 + orderId - 1].toPart[0].y;
                        smallPartId = sentences[targetId - 1 + orderId - 1].toPart[0].z;
                        targetId = partStartId[timeLineId - 1][knotId - 1][smallPartId - 1];
                        orderId = 0;
                    }
                    else
                    {
                        timeLineId = sentences[targetId - 1 + orderId - 1].toPart[1].x;
                        knotId = sentences[targetId - 1 + orderId - 1].toPart[1].y;
                        smallPartId = sentences[targetId - 1 + orderId - 1].toPart[1].z;
                        targetId = partStartId[timeLineId - 1][knotId - 1][smallPartId - 1];
                        orderId = 0;
                    }
                }

                // Moves to the next sentence; after a redirect this turns 0 into 1, the first
                // sentence of the new small part.
                orderId++;
            }

            // sentenceId in the result is the one-based order of the stopping sentence within its
            // small part.
            return new SentencePosition(timeLineId, knotId, smallPartId, orderId);
        }
        catch
        {
            Debug.Log("error happenend in jump");
            TextBullet.printErrorInfoBullet("跳转时发生异常！", 80);
        }
        // After an exception the slot is flagged and the position falls back to timeline 1, knot
        // 1, small part 1, sentence 1; bag changes already applied remain.
        GameSlot.readWrongStory = true;
        return new SentencePosition(1, 1, 1, 1);
    }

    /*
     * 查找对应的句子
     * 
     */
    public static List<SentenceSearchResult> GetSentenceByKeyWord(int timeLineId, int knotId, string keyword)
    {
        List<SentenceSearchResult> ssr_list = new List<SentenceSearchResult>();
        // Starts at the knot's first sentence and scans uid by uid until the timeline or knot
        // changes or the list ends. If the knot is missing, GetUid falls back to uid 1.
        int startUid = GetUid(timeLineId,knotId,1,0);
        while(sentences[startUid-1].timeLineId == timeLineId && sentences[startUid - 1].knotId == knotId)
        {
            // string.Contains with a string argument is an ordinal, case-sensitive match.
            if (sentences[startUid - 1].sentence.Contains(keyword))
            {
                ssr_list.Add(new SentenceSearchResult(timeLineId, knotId, sentences[startUid - 1].smallPartId, sentences[startUid - 1].sentenceOrderId, sentences[startUid - 1].sentence));
            }
            startUid++;
            if(startUid > sentences.Count)
            {
                break;
            }
        }

        return ssr_list;
    }

    public static void AddHistorySentenceBeforeTargetSentence(SentenceSearchResult ssr)
    {
    }
    /*
     * 获取指定大段落的小段落数量
     * 
     */
    public static int GetLargePartLength(int timeLineId, int knotId)
    {
        // The result counts sentences in the knot rather than small parts. It defaults to 1, which
        // is also returned when the ids are out of range. Example: knot (1,1) starting at uid 1,
        // with uid 4 in knot (1,2), gives 4 - 1 = 3.
        int partLen = 1, startUid = 1;
        try
        {
            startUid = partStartId[timeLineId - 1][knotId - 1][0];
            // The last knot of the last timeline runs to the end of the script, so its length is
            // taken from the list size.
            if (timeLineId == partStartId.Count && knotId == partStartId[timeLineId - 1].Count)
            {
                partLen = sentences.Count - startUid + 1;
            }
            else
            {
                for(int uid = startUid; uid <= sentences.Count; uid++)
                {
                    if (sentences[uid - 1].knotId != knotId || sentences[uid - 1].timeLineId != timeLineId)
                    {
                        partLen = uid - startUid;
                        break;
                    }
                }
            }
        }
        catch
        {
        }

        return partLen;
    }
    /*
     * 所有免费公开的大章节的接续id
     * 
     */
    public static int GetAllFreeLargePartLength()
    {
        // Sums the sentence counts of every knot whose (timeline, knot) pair is listed in
        // MapDataLib.mdTestSetting.openStoryKnotList.
        int freeLen = 0;
        for (int nTimeLine = 1; nTimeLine <= partStartId.Count; nTimeLine++)
        {
            for (int nKnot = 1; nKnot <= partStartId[nTimeLine-1].Count; nKnot++)
            {
                if (MapDataLib.mdTestSetting.openStoryKnotList.Contains(new Vector2Int(nTimeLine, nKnot)))
                {
                    freeLen += GetLargePartLength(nTimeLine, nKnot);
                }
            }
        }
        return freeLen;
    }

}

/// <summary>
/// Position of a sentence as timeline, knot, small part and one-based order within the small part,
/// as returned by GetFirstMissionPosition.
/// </summary>
public class SentencePosition
{
    public int timeLineId, knotId, smallPartId, sentenceId;
    public SentencePosition(int timeLineId1, int knotId1, int smallPartId1, int sentenceId1)
    {
        timeLineId = timeLineId1;
        knotId = knotId1;
        smallPartId = smallPartId1;
        sentenceId = sentenceId1;
    }
}

/// <summary>
/// One keyword hit from GetSentenceByKeyWord, holding the sentence's position and its text.
/// </summary>
public class SentenceSearchResult
{
    public int timeLineId, knotId, smallPartId, sentenceId;
    public string sentence;
    public SentenceSearchResult(int timeLineId1, int knotId1, int smallPartId1, int sentenceId1, string sentence1)
    {
        timeLineId = timeLineId1;
        knotId = knotId1;
        smallPartId = smallPartId1;
        sentenceId = sentenceId1;
        sentence = sentence1;
    }
}

/// <summary>
/// Case data with an id, a level and two two-component targets that start at (0, 0).
/// </summary>
public class MapStoryCase
{
    public int id, lv;
    public Vector2Int[] toPart = new Vector2Int[2];

    public MapStoryCase()
    {
        id = 0;
        lv = 0;
        toPart[0] = new Vector2Int(0, 0);
        toPart[1] = new Vector2Int(0, 0);
    }
    public MapStoryCase(int id1, int lv1, Vector2Int toPart1, Vector2Int toPart2)
    {
        id = id1;
        lv = lv1;
        toPart[0] = toPart1;
        toPart[1] = toPart2;
    }

    public MapStoryCase(string dataStr)
    {
        XmlDocument xmlDoc = new XmlDocument();
        // A null resolver keeps LoadXml from fetching external resources such as DTDs.
        xmlDoc.XmlResolver = null;
        xmlDoc.LoadXml(dataStr);
        // The first id and lv elements anywhere in the document are read, and a missing element or
        // non-numeric text throws; toPart is left at (0, 0).
        id = int.Parse(xmlDoc.GetElementsByTagName("id")[0].InnerText);
        lv = int.Parse(xmlDoc.GetElementsByTagName("lv")[0].InnerText);
    }
}

/// <summary>
/// Item data with an id, a level and a level range.
/// </summary>
public class MapStoryItem
{
    public int id, lv, minLv, maxLv;
    public MapStoryItem()
    {
        id = 0;
        lv = 0;
        minLv = 0;
        maxLv = 0;
    }
    public MapStoryItem(int id1, int lv1 , int minLv1, int maxLv1)
    {
        id = id1;
        lv = lv1;
        minLv = minLv1;
        maxLv = maxLv1;
    }

    public MapStoryItem(string dataStr)
    {
        XmlDocument xmlDoc = new XmlDocument();
        xmlDoc.XmlResolver = null;
        xmlDoc.LoadXml(dataStr);
        // id is required; lv, minLv and maxLv are read only when present and otherwise stay 0.
        id = int.Parse(xmlDoc.GetElementsByTagName("id")[0].InnerText);
        if (xmlDoc.GetElementsByTagName("lv").Count > 0)
        {
            lv = int.Parse(xmlDoc.GetElementsByTagName("lv")[0].InnerText);
        }
        if (xmlDoc.GetElementsByTagName("minLv").Count > 0)
        {
            minLv = int.Parse(xmlDoc.GetElementsByTagName("minLv")[0].InnerText);
        }
        if (xmlDoc.GetElementsByTagName("maxLv").Count > 0)
        {
            maxLv = int.Parse(xmlDoc.GetElementsByTagName("maxLv")[0].InnerText);
        }

    }


}
