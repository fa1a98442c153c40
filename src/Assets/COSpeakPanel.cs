/*
 * Turns queued speech entries and mission flags in GameSlot into on-screen bubbles, mission text
 * and check or fail marks. Each frame, while the scene is playing with the story paragraph back
 * nearly shrunk away, or in story mode with the panel on, it spawns at most one bubble from the
 * queue and handles mission display. Spawned bubbles are tracked in newBubbleList until they set
 * hasDead, then destroyed. Mission text is revealed by a named coroutine, which the mark
 * animations restart so the reveal never runs twice at once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class COSpeakPanel : MonoBehaviour
{
    [SerializeField]
    private GameObject[] bubblePrefab = new GameObject[2];
    [SerializeField]
    private Vector3[] startBubblePosition = new Vector3[2];
    [SerializeField]
    private GameObject chapterBackPrefab;
    [SerializeField]
    private GameObject currentMission;
    [SerializeField]
    private GameObject missionCheck;
    [SerializeField]
    private GameObject missionFail;
    [SerializeField]
    private GameObject storyParagraphBackBack;
    /// <summary>
    /// Cached in Start, so the mission text methods rely on Start having run first.
    /// </summary>
    private Text currentMissionText;
    private List<GameObject> newBubbleList = new List<GameObject>();

    // Start is called before the first frame update
    void Start()
    {
        currentMissionText = currentMission.GetComponent<Text>();
    }

    // Update is called once per frame
    void Update()
    {
        // && binds tighter than ||, so this reads as two alternative conditions joined by ||.
        if (GameStatus.CurrentSceneState == SceneState.playing && storyParagraphBackBack.transform.localScale.x < 0.02f
            || GameStatus.CurrentSceneState == SceneState.playing_story && GameSlot.isStoryModePanelOn )
        {
            CheckNewSpeakBubble();
            CheckMissionDisplay();
        }
        // Cleanup runs in every state, so bubbles that finish still get destroyed while spawning
        // is paused.
        CheckBubbleRemove();
        if (GameSlot.isManualRead)
            CheckManualClick();
        // Debug aid: releasing A logs the bubble count and each bubble's hasDead flag.
        if (Input.GetKeyUp(KeyCode.A))
        {
            Debug.Log("newBubbleList.count=" + newBubbleList.Count);
            for (int i = 1; i <= newBubbleList.Count; i++)
            {
                Debug.Log(newBubbleList[i - 1].GetComponent<SpeakBubbleUnit>().hasDead);
            }

        }
    }
    private void CheckBubbleRemove()
    {
        // Walks backwards so RemoveAt does not shift entries that are still to be visited.
        for (int i = newBubbleList.Count; i >= 1; i--)//unit index
        {
            if (newBubbleList[i - 1].GetComponent<SpeakBubbleUnit>().hasDead)
            {
                Destroy(newBubbleList[i - 1]);
                newBubbleList[i - 1] = null;
                newBubbleList.RemoveAt(i - 1);
            }
        }
    }
    private void CheckManualClick()
    {
        // The request flag is consumed at once, so one request marks every current bubble exactly
        // once.
        if (GameSlot.toCompleteBubbleInManual)
        {
            GameSlot.toCompleteBubbleInManual = false;
            try
            {
                for (int i = newBubbleList.Count; i >= 1; i--)//unit index
                {
                    newBubbleList[i - 1].GetComponent<SpeakBubbleUnit>().hasClickManualComplete = true;
                }
            }
            catch
            {
                // Any exception while marking the bubbles drops the whole list instead of leaving
                // it partly marked.
                ClearAllBubble();
            }
        }
    }
    private void ClearAllBubble()
    {
        for (int i = newBubbleList.Count; i >= 1; i--)//unit index
        {
            Destroy(newBubbleList[i - 1]);
            newBubbleList[i - 1] = null;
            newBubbleList.RemoveAt(i - 1);
        }
    }
    private void CheckNewSpeakBubble()
    {
        // Only the head of the queue is handled, so a backlog drains at one entry per frame.
        if (GameSlot.toShowSpeakList.Count > 0)
        {
            // A sentenceType of 5 spawns the chapter prefab, placed at x = -1000 instead of the
            // bubble start position.
            if (GameSlot.toShowSpeakList[0].sentenceType == 5)
            {
                newBubbleList.Add(Instantiate(chapterBackPrefab, gameObject.transform));
                newBubbleList[newBubbleList.Count-1].transform.localPosition = new Vector3(-1000, 0, 0);
            }
            else
            {
                newBubbleList.Add(Instantiate(bubblePrefab[GameSlot.toShowSpeakList[0].diaBoxType - 1], gameObject.transform));
                // side scales the x offset: with a start x of 300, side 1 gives 300 and side -1
                // gives -300.
                newBubbleList[newBubbleList.Count - 1].transform.localPosition = new Vector3(startBubblePosition[1].x * GameSlot.toShowSpeakList[0].side, startBubblePosition[1].y, startBubblePosition[1].z);
            }
            // The spawned prefab must carry SpeakBubbleUnit. The entry is dequeued only after its
            // animation has started.
            newBubbleList[newBubbleList.Count - 1].GetComponent<SpeakBubbleUnit>().StartAnimation(GameSlot.toShowSpeakList[0]);
            GameSlot.toShowSpeakList.RemoveAt(0);
        }
    }
    void CheckMissionDisplay()
    {
        // A check mark wins over a fail mark, and either one wins over a plain text refresh in the
        // same frame.
        if (GameSlot.missionCheckedToShow)
        {
            StartShowCheckMark();
            return;
        }
        if (GameSlot.missionFailedToShow)
        {
            Debug.Log("failed mission");
            StartShowFailMark();
            return;
        }
        if (GameSlot.missionListChanged)
            StartMissionTextShowing(GameSlot.GetMissionListStr());
    }
    void StartMissionTextShowing(string str)
    {
        // The flag is cleared first, so the refresh starts only once per change.
        GameSlot.missionListChanged = false;
        try
        {
            Color col;
            // If parsing fails, col is left at its default value, which is then applied.
            ColorUtility.TryParseHtmlString("#C1A387", out col);
            currentMissionText.color = col;
        }
        catch
        {
        }
        // Stopping by name first keeps two reveals from writing the same Text.
        StopCoroutine("MissionTextShowing");
        StartCoroutine("MissionTextShowing", str);
    }
    IEnumerator MissionTextShowing(string str)
    {
        GameSlot.hasCompleteMissionShowing = false;
        // One character appears per 0.15 s. With 10 characters the loop runs about 1.5 s, and at i
        // = 0.2 it shows CeilToInt(1.33) = 2 characters.
        for (float i = 0; i <= str.Length * 0.15f; i += Time.deltaTime)
        {
            currentMissionText.text = str.Substring(0, Mathf.CeilToInt(i / 0.15f));
            yield return 0;
        }
        GameSlot.hasCompleteMissionShowing = true;
    }
    void StartShowCheckMark()
    {
        GameSlot.missionCheckedToShow = false;
        GameSlot.missionListChanged = false;
        StopCoroutine("ShowingCheckMark");
        StartCoroutine("ShowingCheckMark");
    }
    IEnumerator ShowingCheckMark()
    {
        // Three phases of 0.5 s each: scale grows from 0 to 1, holds at 1, then shrinks back.
        // Throughout, a cosine wobble rocks the mark by up to 20 degrees.
        for (float i = 0; i <= 0.5f; i += Time.deltaTime)
        {
            missionCheck.transform.localScale = new Vector3(i * 2, i * 2, 1);
            missionCheck.transform.localRotation = Quaternion.Euler(0, 0, 20 * Mathf.Cos(Time.time * 10));

            yield return 0;
        }
        for (float i = 0.5f; i <= 1f; i += Time.deltaTime)
        {
            missionCheck.transform.localScale = new Vector3(1, 1, 1);
            missionCheck.transform.localRotation = Quaternion.Euler(0, 0, 20 * Mathf.Cos(Time.time * 10));
            yield return 0;
        }
        // The mission text reveal restarts at the start of the shrink phase, using the current
        // mission list.
        StopCoroutine("MissionTextShowing");
        StartCoroutine("MissionTextShowing", GameSlot.GetMissionListStr());
        for (float i = 1f; i <= 1.5f; i += Time.deltaTime)
        {
            missionCheck.transform.localScale = new Vector3((1.5f - i) * 2, (1.5f - i) * 2, 1);
            missionCheck.transform.localRotation = Quaternion.Euler(0, 0, 20 * Mathf.Cos(Time.time * 10));
            yield return 0;
        }
        // Frame steps rarely land exactly on 1.5, so the scale is forced to zero at the end.
        missionCheck.transform.localScale = new Vector3(0, 0, 1);
    }
    void StartShowFailMark()
    {
        GameSlot.missionFailedToShow = false;
        // The change flag is cleared because this coroutine refreshes the text itself.
        GameSlot.missionListChanged = false;
        StopCoroutine("ShowingFailMark");
        StartCoroutine("ShowingFailMark");
    }
    /// <summary>
    /// Same timing and wobble as ShowingCheckMark, applied to the fail mark.
    /// </summary>
    IEnumerator ShowingFailMark()
    {
        for (float i = 0; i <= 0.5f; i += Time.deltaTime)
        {
            missionFail.transform.localScale = new Vector3(i * 2, i * 2, 1);
            missionFail.transform.localRotation = Quaternion.Euler(0, 0, 20 * Mathf.Cos(Time.time * 10));
            yield return 0;
        }
        for (float i = 0.5f; i <= 1f; i += Time.deltaTime)
        {
            missionFail.transform.localScale = new Vector3(1, 1, 1);
            missionFail.transform.localRotation = Quaternion.Euler(0, 0, 20 * Mathf.Cos(Time.time * 10));
            yield return 0;
        }
        StopCoroutine("MissionTextShowing");
        StartCoroutine("MissionTextShowing", GameSlot.GetMissionListStr());
        for (float i = 1f; i <= 1.5f; i += Time.deltaTime)
        {
            missionFail.transform.localScale = new Vector3((1.5f - i) * 2, (1.5f - i) * 2, 1);
            missionFail.transform.localRotation = Quaternion.Euler(0, 0, 20 * Mathf.Cos(Time.time * 10));
            yield return 0;
        }
        missionFail.transform.localScale = new Vector3(0, 0, 1);
    }
}
