/*
 * Runs the ending list screen: rising bubbles and drifting fish, statistic texts refreshed when
 * another part of the game raises statisticsChanged, and a keyword search over story sentences of
 * completed knots. Update drives the animation and statistics only in the endinglist and
 * endinglist_moreinfo states, so they pause while the search panel is open. OpenSearchPanel and
 * CloseSearchPanel switch between endinglist and endinglist_search and animate the panel scale.
 * StartSearch stores the keyword in the static keyWord and starts a coroutine that holds the
 * endinglist_searching state until results are laid out and reported.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class COEndingList : MonoBehaviour
{    [SerializeField]
    private GameObject bubblePrefab;
    [SerializeField]
    private GameObject[] fishPrefab = new GameObject[3];
    [SerializeField]
    private GameObject backWater;
    public GameObject contentFrontLayer;
    public GameObject contentBackLayer;
    private Image backWaterImage;
    [SerializeField]
    private GameObject CompletePct;
    [SerializeField]
    private GameObject EndingCount;
    private Text CompletePctText;
    private Text EndingCountText;
    [SerializeField]
    private GameObject moreCompletePct;
    [SerializeField]
    private GameObject moreNormalEndingCount;
    [SerializeField]
    private GameObject moreEggEndingCount;
    [SerializeField]
    private GameObject moreBigEndingCount;
    [SerializeField]
    private GameObject morePlayingTime;
    [SerializeField]
    private GameObject moreRoundPlayingTime;
    [SerializeField]
    private GameObject moreAbyssTime;
    [SerializeField]
    private GameObject moreHeroCollectCount;
    private Text moreCompletePctText;
    private Text moreNormalEndingCountText;
    private Text moreEggEndingCountText;
    private Text moreBigEndingCountText;
    private Text morePlayingTimeText;
    private Text moreRoundPlayingTimeText;
    private Text moreAbyssTimeText;
    private Text moreHeroCollectCountText;

    [SerializeField]
    private GameObject searchPanel;
    [SerializeField]
    private GameObject searchArea;
    private InputField searchAreaIF;
    [SerializeField]
    private GameObject searchAreaStr;
    private Text searchAreaStrText;
    [SerializeField]
    private GameObject searchResultPrefab;
    [SerializeField]
    private GameObject InSearchingHint;
    [SerializeField]
    private GameObject searchScrollArea;
    [SerializeField]
    private GameObject searchScroll_vertical;
    private Scrollbar searchScroll_vertical_scroll;
    [SerializeField]
    private GameObject searchScrollContent;
    [SerializeField]
    private GameObject searchScrollContent_back;
    [SerializeField]
    private GameObject searchCount;
    private Text searchCountText;

    private int fishSide = 1;
    /// <summary>
    /// Upward speed in units per second for a bubble of scale 1; each bubble moves at this value
    /// times its x scale.
    /// </summary>
    private float bubbleSpeed = 250f;
    private List<GameObject> bubbleList = new List<GameObject>();
    /// <summary>
    /// fish, fishSpeed and fishLength are parallel lists, and every add or remove touches all three
    /// at the same index.
    /// </summary>
    private List<GameObject> fish = new List<GameObject>();//魚
    private List<Vector3> fishSpeed = new List<Vector3>();//魚速度
    private List<int> fishLength = new List<int>();//魚長度(用於判斷離開螢幕)
    /// <summary>
    /// [0].y is the upper exit line for bubbles and fish, and [1].x is the horizontal exit distance
    /// mirrored to both sides. [2].x and [3].x are the left and right spawn edges, and [2].y is the
    /// bottom used for spawning.
    /// </summary>
    [SerializeField]
    private Vector3[] CornerPositions = new Vector3[4];//四個角

    /// <summary>
    /// Raised by other code and cleared on the next frame in which an ending list state is active.
    /// </summary>
    public static bool statisticsChanged = false;

    private List<GameObject> searchResultList = new List<GameObject>();
    private List<SearchResultUnit> searchResultUnitList = new List<SearchResultUnit>();
    /// <summary>
    /// Static, read by the search coroutine and by the no-result message; StartSearch overwrites it
    /// from the input field.
    /// </summary>
    public static string keyWord = "";
    /// <summary>
    /// Statistic texts keep their scene values until statisticsChanged is first seen; the search
    /// panel and searching hint start collapsed to scale zero.
    /// </summary>
    void Start()
    {
        backWaterImage = backWater.GetComponent<Image>();
        CompletePctText = CompletePct.GetComponent<Text>();
        EndingCountText = EndingCount.GetComponent<Text>();

        moreCompletePctText = moreCompletePct.GetComponent<Text>();
        moreNormalEndingCountText = moreNormalEndingCount.GetComponent<Text>();
        moreEggEndingCountText = moreEggEndingCount.GetComponent<Text>();
        moreBigEndingCountText = moreBigEndingCount.GetComponent<Text>();
        morePlayingTimeText = morePlayingTime.GetComponent<Text>();
        moreRoundPlayingTimeText = moreRoundPlayingTime.GetComponent<Text>();
        moreAbyssTimeText = moreAbyssTime.GetComponent<Text>();
        moreHeroCollectCountText = moreHeroCollectCount.GetComponent<Text>();

        searchPanel.transform.localScale = Vector3.zero;
        InSearchingHint.transform.localScale = Vector3.zero;
        searchAreaIF = searchArea.GetComponent<InputField>();
        searchAreaStrText = searchAreaStr.GetComponent<Text>();
        searchCountText = searchCount.GetComponent<Text>();
        searchScroll_vertical_scroll = searchScroll_vertical.GetComponent<Scrollbar>();
    }

    void Update()
    {
        if (GameStatus.CurrentSceneState == SceneState.endinglist || GameStatus.CurrentSceneState == SceneState.endinglist_moreinfo)
        {
            // Bubbles are moved and culled before new ones are added, so a bubble created this
            // frame first moves on the next frame.
            UpdateBubbleRemove();
            UpdateBubbleCreate();
            UpdateFishCreateAndMove();
            CheckStatisticsUpdate();
        }
    }
    private void CheckStatisticsUpdate()
    {
        if (statisticsChanged)
        {
            // Cleared before the texts are written, so one raise of the flag gives exactly one
            // refresh.
            statisticsChanged = false;
            CompletePctText.text = GameSlot.CompletePctStr;
            EndingCountText.text =  GameSlot.EndingGotCountStr;
            moreCompletePctText.text = GameSlot.CompletePctStr;
            moreNormalEndingCountText.text = GameSlot.NormalEndingGotCount + "/" + 110;
            moreEggEndingCountText.text = GameSlot.EggEndingGotCount + "/" + 78;
            moreBigEndingCountText.text = GameSlot.BigEndingGotCount + "/" + 12;
            morePlayingTimeText.text = MyStrFunc.GetPlayTimeByFloat(GameSlot.totalPlayingTime);
            moreRoundPlayingTimeText.text = MyStrFunc.GetPlayTimeByFloat(GameSlot.currentRoundPlayingTime);
            moreAbyssTimeText.text = MyStrFunc.GetPlayTimeByFloat(GameSlot.totalAbyssPlayingTime);
            moreHeroCollectCountText.text = GameSlot.HeroCollectCount.ToString() + "/50";
        }
        
    }

    private void UpdateWaterLight()
    {
        // The cosine of twice the time swings between -1 and 1 with a period of π seconds, so all
        // three channels move together between 0.8 and 1.0.
        float lightLevel = Mathf.Cos(Time.time*2f);
        backWaterImage.color = new Color(0.9f+ lightLevel * 0.1f, 0.9f + lightLevel * 0.1f, 0.9f + lightLevel * 0.1f);
    }
    private void UpdateBubbleRemove()
    {
        // Walks backwards so that RemoveAt does not shift an unvisited bubble into the current
        // index. Larger bubbles rise faster: scale 0.5 gives 125 units per second and 1.3 gives
        // 325.
        for(int i = bubbleList.Count; i >= 1; i--)
        {
            bubbleList[i-1].transform.localPosition += new Vector3(0, Time.deltaTime*bubbleSpeed* bubbleList[i - 1].transform.localScale.x, 0);
            if(bubbleList[i-1].transform.localPosition.y > CornerPositions[0].y)
            {
                Destroy(bubbleList[i - 1]);
                bubbleList[i - 1] = null;
                bubbleList.RemoveAt(i - 1);
            }
        }
    }
    private void UpdateBubbleCreate()
    {
        // At most one bubble is added per frame, so an empty list refills to 12 over 12 frames.
        // After CreateALotOfBubble pushes the count to 13 or more, none are added until enough
        // have left through the top.
        if(bubbleList.Count < 12)
        {
            AddOneBubble();
        }
    }

    private void UpdateFishCreateAndMove()
    {
        if (fish.Count < 12)
        {
            // The integer Random.Range excludes its upper bound, so the type is 0, 1 or 2.
            int fishType = Random.Range(0, 3);
            fish.Add(Instantiate(fishPrefab[fishType], contentBackLayer.transform));
            // The direction lies in [0, π) radians, so its sine is never negative and fish never
            // move downward; the rotation converts it to degrees, e.g. π/2 gives 90.
            float direction = Random.Range(0, Mathf.PI);
            float size = Random.Range(0.2f, 1f);
            fish[fish.Count-1].transform.localScale = new Vector3(size, size, 1);
            fish[fish.Count - 1].transform.localRotation = Quaternion.Euler(0, 0, (direction / Mathf.PI) * 180);
            fish[fish.Count - 1].GetComponent<Image>().color = new Color(0.8f + Random.Range(0f, 0.2f), 0.8f + Random.Range(0f, 0.2f), 0.8f + Random.Range(0f, 0.2f));
            // Base speed is 125, 100 or 75 for types 0 to 2, divided by size so smaller fish are
            // faster. Type 0 at size 0.5 moves 250 units per second; type 2 at size 1 moves 75.
            float speedValue = (125-25*fishType)/size;
            fishSpeed.Add(new Vector3(speedValue * Mathf.Cos(direction), speedValue * Mathf.Sin(direction), 0));
            // Scaled width, rounded; it pushes spawn points and exit lines a full fish length past
            // the edges.
            fishLength.Add(Mathf.RoundToInt(fish[fish.Count - 1].GetComponent<RectTransform>().sizeDelta.x*size));
            if (direction < Mathf.PI * 0.33f)//在螢幕左方進入
            {
                fish[fish.Count - 1].transform.localPosition = new Vector3(CornerPositions[2].x - fishLength[fish.Count - 1], Random.Range(CornerPositions[2].y, 0), 0);
            }
            else if (direction > Mathf.PI * 0.66f)//在螢幕右方進入
            {
                fish[fish.Count - 1].transform.localPosition = new Vector3(CornerPositions[3].x + fishLength[fish.Count - 1], Random.Range(CornerPositions[2].y, 0), 0);
            }
            else//在螢幕下方進入
            {
                // Fish entering from the bottom start at x = -270·cos(direction): 0.5π gives 0,
                // 0.4π about -83 and 0.6π about +83, so fish heading right start left of centre
                // and the reverse.
                fish[fish.Count - 1].transform.localPosition = new Vector3(-270 * Mathf.Cos(direction), CornerPositions[2].y - fishLength[fish.Count - 1], 0);
            }
        }
        // A fish is removed only once it is past the side it moves toward, so a fish spawned
        // beyond the left edge heading right is not culled at once.
        for (int i = fish.Count; i >= 1; i--)
        {
            fish[i - 1].transform.localPosition += fishSpeed[i - 1]*Time.deltaTime;
            if ((fish[i - 1].transform.localPosition.x < -(CornerPositions[1].x + fishLength[i - 1]) && fishSpeed[i-1].x < 0) ||
                (fish[i - 1].transform.localPosition.x > (CornerPositions[1].x + fishLength[i - 1]) && fishSpeed[i - 1].x > 0) ||
                (fish[i - 1].transform.localPosition.y > CornerPositions[0].y)
                )
            {
                Destroy(fish[i - 1]);
                fish[i - 1] = null;
                fish.RemoveAt(i - 1);
                fishSpeed.RemoveAt(i-1);
                fishLength.RemoveAt(i - 1);
            }
        }
    }

    /// <summary>
    /// Places 13 bubbles at random heights rather than at the spawn line: x from -230 to 229, y
    /// from 1100 to 1399.
    /// </summary>
    public void CreateALotOfBubble()
    {
        for (int i = 1;i<=13;i++)
        {
            AddOneBubble(true);
        }
    }

    private void AddOneBubble(bool isInit = false)
    {
        bubbleList.Add(Instantiate(bubblePrefab, contentFrontLayer.transform));
        if (isInit)
        {
            bubbleList[bubbleList.Count - 1].transform.localPosition = new Vector3(Random.Range(-230, 230), Random.Range(-800, -500) + 1900, 0);
        }
        else
        {
            bubbleList[bubbleList.Count - 1].transform.localPosition = new Vector3(Random.Range(CornerPositions[2].x, CornerPositions[3].x), CornerPositions[2].y + 1900, 0);
        }
        // The float Random.Range gives any scale from 0.3 to 1.3, which also sets the bubble's
        // rise speed.
        float bubbleScale = Random.Range(0.3f, 1.3f);
        bubbleList[bubbleList.Count - 1].transform.localScale = new Vector3(bubbleScale,bubbleScale,1);
    }
    public void OpenSearchPanel()
    {
        // Ignored in any state other than endinglist, including during a search and in the
        // more-info view.
        if (GameStatus.CurrentSceneState == SceneState.endinglist)
        {
            // Both coroutines are stopped by name before one starts, so an unfinished close cannot
            // keep shrinking the panel while it opens. This works because they are also started by
            // name.
            StopCoroutine("OpenSearchPanelCR");
            StopCoroutine("CloseSearchPanelCR");
            StartCoroutine("OpenSearchPanelCR");
            GameStatus.CurrentSceneState = SceneState.endinglist_search;

            searchCountText.text = "";
        }
    }
    IEnumerator OpenSearchPanelCR()
    {
        searchPanel.transform.localScale = Vector3.zero;
        // Eases toward full size by min(1, 15·deltaTime) of the remaining gap per frame (0.25 at
        // 60 frames per second) for about half a second, then snaps to exactly one.
        for (float t = 0; t <= 0.5f; t += Time.deltaTime)
        {
            searchPanel.transform.localScale = Vector3.Lerp(searchPanel.transform.localScale, Vector3.one, Mathf.Min(1, 15.0f * Time.deltaTime));
            yield return 0;
        }
        searchPanel.transform.localScale = Vector3.one;
    }
    public void CloseSearchPanel()
    {
        // A running search holds endinglist_searching, so closing is refused until it finishes;
        // results stay in the content after closing.
        if (GameStatus.CurrentSceneState == SceneState.endinglist_search)
        {
            StopCoroutine("OpenSearchPanelCR");
            StopCoroutine("CloseSearchPanelCR");
            StartCoroutine("CloseSearchPanelCR");
            GameStatus.CurrentSceneState = SceneState.endinglist;
        }
    }
    IEnumerator CloseSearchPanelCR()
    {
        searchPanel.transform.localScale = Vector3.one;
        for (float t = 0; t <= 0.5f; t += Time.deltaTime)
        {
            searchPanel.transform.localScale = Vector3.Lerp(searchPanel.transform.localScale, Vector3.zero, Mathf.Min(1, 15.0f * Time.deltaTime));
            yield return 0;
        }
        searchPanel.transform.localScale = Vector3.zero;
    }

    public void StartSearch()
    {
        // No state check: old results are destroyed and any running search is stopped before the
        // new one starts.
        keyWord = searchAreaIF.text;
        ClearAllSearchResult();
        StopCoroutine("StartSearchingCR");
        StartCoroutine("StartSearchingCR");
    }

    IEnumerator StartSearchingCR()
    {
        string resultStrSay = "";
        GameStatus.CurrentSceneState = SceneState.endinglist_searching;
        InSearchingHint.transform.localScale = Vector3.one;
        // Holds the knot count of each timeline. Timeline and knot numbers are 1-based in
        // GetCompleteValue, GetSentenceByKeyWord and the title table.
        List<int> completeListCount = GameSlot.storyCompleteState.completeListCount;
        for (int i = 1; i <= completeListCount.Count; i++)
        {
            int knotCount = completeListCount[i - 1];
            for (int j = 1; j <= knotCount; j++)
            {
                if (GameSlot.storyCompleteState.GetCompleteValue(i,j) > 0)
                {
                    List<SentenceSearchResult> sentenceResult = MapStory.GetSentenceByKeyWord(i, j, keyWord);
                    if (sentenceResult.Count > 0)
                    {
                        for (int k = 1;k<= sentenceResult.Count; k++)
                        {
                            searchResultList.Add(Instantiate(searchResultPrefab, searchScrollContent_back.transform));
                            int m = searchResultList.Count;
                            // Provisional position while results arrive; every row is repositioned
                            // once the total is known.
                            searchResultList[m - 1].transform.localPosition = new Vector3(-9,300-m*SearchResultUnit.height,0);
                            searchResultUnitList.Add(searchResultList[m-1].GetComponent<SearchResultUnit>());
                            searchResultUnitList[m - 1].indexText = searchResultUnitList[m - 1].index.GetComponent<Text>();
                            searchResultUnitList[m - 1].sentenceText = searchResultUnitList[m - 1].sentence.GetComponent<Text>();
                            searchResultUnitList[m - 1].indexText.text = MapDataLib.storyKnots.title[i - 1][j - 1];
                            searchResultUnitList[m - 1].sentenceText.text = sentenceResult[k-1].sentence;
                        }
                        // Yields a frame after each knot that had matches and after each timeline,
                        // spreading the work over frames while the searching hint shows.
                        yield return 0;
                    }
                }
            }
            yield return 0;
        }
        int count = searchResultUnitList.Count;
        if (count == 0)
        {
            resultStrSay = SentenceBank.GetStr("search_result_none_desc", "$s", keyWord);
        }
        else
        {
            resultStrSay = SentenceBank.GetStr("search_count_desc", "$n", count);
            // Rows are stacked from the top of a container exactly count rows tall. With 3 results
            // and a row height of 100, the container is 300 tall and rows sit at y 100, 0 and
            // -100.
            int containerHeight = count * SearchResultUnit.height;
            searchScrollContent.GetComponent<RectTransform>().sizeDelta = new Vector2(SearchResultUnit.width, containerHeight);
            Vector3 startPosition = new Vector3(0, containerHeight * 0.5f - 50, 0);
            for(int i =1; i <= count; i++)
            {
                searchResultList[i-1].transform.localPosition = startPosition - new Vector3(0,SearchResultUnit.height,0)*(i-1);
            }
            // Content centre goes to half the container height minus half the scroll area height
            // (300 and 500 give -100), and the scrollbar value is set to 1.
            searchScrollContent.transform.localPosition = new Vector3(0, containerHeight * 0.5f - searchScrollArea.GetComponent<RectTransform>().sizeDelta.y * 0.5f, 0);
            searchScroll_vertical_scroll.value = 1;
        }

        // The result is reported in a queued message box and in the count text. Returning to
        // endinglist_search lets the panel be closed or searched again.
        COMsgbox.newMsgBoxList.Add(new MsgBox(SentenceBank.GetStr("complete", "", ""), resultStrSay, SystemFunctionType.none, false));
        searchCountText.text = resultStrSay;
        GameStatus.CurrentSceneState = SceneState.endinglist_search;
        InSearchingHint.transform.localScale = Vector3.zero;

    }
    
    private void ClearAllSearchResult()
    {
        // Unit references are dropped first, then objects are destroyed from the end so that
        // RemoveAt never shifts an unvisited entry.
        searchResultUnitList.Clear();
        for(int i = searchResultList.Count; i >= 1; i--)
        {
            Destroy(searchResultList[i- 1]);
            searchResultList[i- 1] = null;
            searchResultList.RemoveAt(i - 1);
        }
    }
}
