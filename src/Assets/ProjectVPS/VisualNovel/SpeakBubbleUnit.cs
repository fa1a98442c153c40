/*
 * Animates one speech bubble for a story sentence. StartAnimation copies colours, text and timing
 * from a MapStorySentence and starts a shared timer t. Each frame, Update then advances the bubble
 * through CheckAnimation, but only while the scene state is playing or playing_story and the
 * sentence type is 5. As t rises, the bubble slides in and its name and sentence are revealed
 * letter by letter. It then holds the full text, slides out over one second, and destroys itself.
 */
using UnityEngine;
using UnityEngine.UI;

public class SpeakBubbleUnit : MonoBehaviour
{
    public Vector3 startPosition = new Vector3(0, 0, 0);

    public GameObject speaker; // 顯示名稱的字串部分
    public GameObject sentence; // 該位置顯示劇情文字的字串部分
    private Text speakerText;
    public Text sentenceText;
    public GameObject hint; // 快進時的提示

    [SerializeField] private GameObject fix1;//放大時
    [SerializeField] private GameObject fix2;//縮小時
    private Image backgroundImage;

    private string fullSpeakerStr;
    public string fullStr;

    /// <summary>
    /// Milliseconds per character of the sentence text; it also fixes how long the text takes to
    /// flow.
    /// </summary>
    public int speed; // in ms
    private int speakerSpeed; //要算出逐字顯示說話者名字的每一字元間隔
    private int waitMS; // in ms
    public int sentenceType;
    public float textFlowTime;
    public float totalTime;

    /// <summary>
    /// Seconds since the bubble settled into place. It starts negative so the slide-in happens
    /// before t reaches 0.
    /// </summary>
    public float t = 0;
    private bool isAnimationStart = false;
   
    private bool isManualSentence = false;//是否正在播放快進
    public bool hasClickManualComplete;
    public bool hasDead = false;

    public int currentLine = 0;
    public int displaySide = 0; // 對話框朝左或朝右，只有兩種可能，對應左右出現的文字框
    

    void Awake()
    {
        speakerText = speaker.GetComponent<Text>();
        sentenceText = sentence.GetComponent<Text>();
        backgroundImage = this.GetComponent<Image>();
    }


    private void Update()
    {
        if (isAnimationStart)
        {
            if (  (GameStatus.CurrentSceneState == SceneState.playing) || (GameStatus.CurrentSceneState == SceneState.playing_story)  )
            {
                if (sentenceType == 5)
                {
                    CheckAnimation();
                }
            }
        }
    }

    public void StartAnimation(MapStorySentence mss)
    {
        // 讀取參數
        backgroundImage.color = Color.white;
        
        speakerText.color = mss.speakerFontColor;
        sentenceText.color = mss.sentenceFontColor;

        speakerText.text = mss.speaker;
        fullSpeakerStr = mss.speaker;
        fullStr = mss.Sentence;
        sentenceText.text = "";

        speed = mss.msPerWord;  //多少秒做出一個字（ms）
        waitMS = mss.msAfterSentence; //該句結束後停多久
        sentenceType = mss.sentenceType;

        // For example, 20 characters at 50 ms each give a textFlowTime of 1.0 s. With a 500 ms
        // wait after the sentence, totalTime is 1.5 s.
        textFlowTime = speed * 0.001f * fullStr.Length; // 文字流動時間(s）
        totalTime = waitMS * 0.001f + textFlowTime; //  整個生存週期時間(s）
        t = 0 - GameSlot.bubbleShiftInTime; //總計時逼近 totalTime 的意思
        if (sentenceType == 5)
        {
            speakerText.text = "";
            // For type 5 this replaces the GameSlot shift-in offset, giving 1.5 s of slide-in
            // before the text starts.
            t = -1.5f;//1.5是框框從右往左跑需要時間
            // Paces the name so it finishes with the sentence. Over a 1.0 s flow, a 4-character
            // name gets 250 ms per character.
            speakerSpeed = Mathf.RoundToInt( textFlowTime * 1000/ fullSpeakerStr.Length);
        }
        // Records whether rushed reading was active when the sentence started.
        isManualSentence = GameSlot.IsRealManualRead; //如果玩家當前已選擇快進

        startPosition = this.transform.localPosition; // 記下當前的位置

        currentLine = 1; // 一般會是數行的情況

        // Maps dialogue box types up to 2 to side 1 and all higher types to side -1.
        if (mss.diaBoxType <= 2) // <= 2 => displaySide = 1
        {
            displaySide = 1;//對話框朝右
        }
        else
        {
            displaySide = -1; //對話框朝左
        }

        isAnimationStart = true; //開始做動畫流動了
    }

    public void CheckAnimation()
    {
        if(sentenceType == 5 )
        {
            t = t + Time.deltaTime;
            // The rush amount is added once per frame, not scaled by frame time, so while it is
            // non-zero the bubble's lifetime shrinks faster.
            t = t + GameSlot.RealReadRushPower; //如果使用快進，t 就會越快前進
            if (t < 0) //還在右方尚未進入
            {
                fix1.transform.localScale = Vector3.zero;
                fix2.transform.localScale = Vector3.zero;
                fix1.transform.localRotation = Quaternion.Euler(0, 0, 0);
                fix2.transform.localRotation = Quaternion.Euler(0, 0, 90);

            }else if (t >=0 && t <= 1) //已經進來可是文字顯示還沒出完，先放大
            {
                // Both decorations grow with t / textFlowTime, capped at full size once the text
                // has finished flowing.
                fix1.transform.localScale = new Vector3(Mathf.Min(1, t / textFlowTime), Mathf.Min(1, t / textFlowTime), 1);
                fix2.transform.localScale = new Vector3(Mathf.Min(1, t / textFlowTime), Mathf.Min(1, t / textFlowTime), 1);
                // fix2 turns from 90 degrees back to 0 as t goes from 0 to 1.
                fix2.transform.localRotation = Quaternion.Euler(0, 0, 90-t*90);

            }else if(t>1) //放大以後開始轉 要開始移開
            {
                // After the first second, fix1 keeps spinning at 90 degrees per second of t.
                fix1.transform.localRotation = Quaternion.Euler(0, 0, t* 90);

            }


            if (t < 0) //從右方進場之前（但是開始出現）
            {
                // x equals t * 1000, so at t = -1.5 the bubble sits at -1500 and reaches 0 exactly
                // as t reaches 0.
                transform.localPosition = new Vector3(t * 1000, 0, 0);//出來了x軸位在正位(不明白)
                return;
            }
            else if (t >= 0 && t < textFlowTime) //進場之後（隨時間流動）
            {
                transform.localPosition = new Vector3(0, 0, 0);
                //這邊調整t 即可以做「快進」的調整！（每一幀都檢查是否已經允許快進了？）
                speakerText.text = fullSpeakerStr.Substring(0, Mathf.Min( fullSpeakerStr.Length, Mathf.CeilToInt( t / (speakerSpeed * 0.001f))));
                sentenceText.text = fullStr.Substring(0, Mathf.Min(fullStr.Length, Mathf.CeilToInt(t / (speed * 0.001f))));

                return;
            }
            else if (t >= textFlowTime && t < totalTime)//文字出現完成，等待自動已完成（當前已經送到feedbackUnit去淡出文字了）
            {
                // Sets the full strings in case a large frame step or rush skipped the last reveal
                // frames.
                speakerText.text = fullSpeakerStr;
                sentenceText.text = fullStr;
                return;
            }
            else if (t >= totalTime && t < totalTime + 1)//自動已完成 or 已經按鍵開始進場要消失
            {
                // The offset equals t - totalTime, so the bubble slides from x 0 to 1000 during
                // the final second.
                transform.localPosition = new Vector3((t - (textFlowTime + waitMS * 0.001f) ) * 1000, 0, 0);
                return;
            }

            // Reached only once t passes totalTime + 1.
            transform.localScale = new Vector3(0, 0, 0);

            hasDead = true; //反正已經在淡出了，現在要講當前的死掉以保證底下的一起顯示

            Destroy(this.gameObject);

        }
    }

}
