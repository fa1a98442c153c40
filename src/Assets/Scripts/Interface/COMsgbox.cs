/*
 * Shows queued message boxes one at a time. Callers add MsgBox entries to the static
 * newMsgBoxList. Each frame COMsgbox checks the head of that list and fills either the choice
 * panel (an OK button, OK plus Cancel, or two side choices) or a list of up to three buttons, then
 * animates it in with a coroutine. A confirm handler passes the chosen SystemOrderFunctionUnit to
 * GameSlot.AddSystemOrderFunction. A close handler only dismisses the box. Either way, the
 * matching out-coroutine removes the head entry. The static isMsgBoxShowing flag is set when an
 * entry starts showing, and isMsgBoxOn is set once the in-animation ends and cleared by a button
 * press. The next entry appears only after both flags are false again.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One queued request: a title plus parallel sentence and function lists, where sentence[i] is the
/// label for function[i]. Handlers run function[id - 1] for the chosen 1-based id.
/// </summary>
public class MsgBox
{
    /// <summary>
    /// Only the list constructors set this. The other constructors leave it at the enum's default
    /// value, and CheckNewMsgBox treats any value other than choice as a list box.
    /// </summary>
    public MsgBoxType type;
    public string title = "";
    public List<string> sentence = new List<string>();
    public List<SystemOrderFunctionUnit> function = new List<SystemOrderFunctionUnit>();
    /// <summary>
    /// Only the two single-sentence constructors can set this; the other constructors leave it
    /// false.
    /// </summary>
    public bool isForcedFunction; //강제로 기능을 실행하는 경우. true면 처음부터 끝이고 뭘하드 뒤로가기 기능 실행 못함. 게임에서 상호작용 안 일어나는 최종 게임 엔딩에서만 사용

    /// <summary>
    /// Clears the two lists, because the field initializers already created them empty and each
    /// constructor refills them in pairs.
    /// </summary>
    private void Init()
    {
        sentence.Clear();
        function.Clear();
    }
    /// <summary>
    /// Produces one empty sentence with a none function, which CheckNewMsgBox shows as an OK-only
    /// box with blank text.
    /// </summary>
    public MsgBox()
    {
        Init();
        title = "";
        sentence.Add("");
        function.Add(new SystemOrderFunctionUnit(SystemFunctionType.none));
    }
    /// <summary>
    /// When the function type is none or isForced is true, the box shows only OK. Otherwise it
    /// shows OK plus Cancel, and OK runs this function.
    /// </summary>
    public MsgBox(string newTitle, string newSentence, SystemFunctionType newFunctionType, bool isForced = false)
    {
        Init();
        title = newTitle;
        sentence.Add(newSentence);
        function.Add(new SystemOrderFunctionUnit(newFunctionType));

        isForcedFunction = isForced;
    }
    public MsgBox(string newTitle, string newSentence, SystemOrderFunctionUnit newFunction, bool isForced = false)
    {
        Init();
        title = newTitle;
        sentence.Add(newSentence);
        function.Add(newFunction);

        isForcedFunction = isForced;
    }
    /// <summary>
    /// Two sentence/function pairs become two side-choice buttons. If the first function type is
    /// none, CheckNewMsgBox shows an OK-only box with just the first sentence instead.
    /// </summary>
    public MsgBox(string newTitle, string newSentence1, SystemFunctionType newFunctionType1, string newSentence2, SystemFunctionType newFunctionType2)
    {
        Init();
        title = newTitle;
        sentence.Add(newSentence1);
        function.Add(new SystemOrderFunctionUnit(newFunctionType1));
        sentence.Add(newSentence2);
        function.Add(new SystemOrderFunctionUnit(newFunctionType2));
    }
    public MsgBox(string newTitle, string newSentence1, SystemOrderFunctionUnit newFunction1, string newSentence2, SystemOrderFunctionUnit newFunction2)
    {
        Init();
        title = newTitle;
        sentence.Add(newSentence1);
        function.Add(newFunction1);
        sentence.Add(newSentence2);
        function.Add(newFunction2);
    }
    /// <summary>
    /// The loop runs newSentence.Count times and reads newFunctionTypeList at the same index. For
    /// example, 4 sentences produce 4 pairs, but CheckNewMsgBox displays at most the first 3.
    /// </summary>
    public MsgBox(string newTitle, List<string> newSentence, List<SystemFunctionType> newFunctionTypeList)
    {
        Init();
        type = MsgBoxType.chooseList;
        title = newTitle;
        for (int i = 1; i <= newSentence.Count; i++)
        {
            sentence.Add(newSentence[i - 1]);
            function.Add(new SystemOrderFunctionUnit(newFunctionTypeList[i - 1]));
        }

    }
    /// <summary>
    /// Each list entry is rebuilt as a new SystemOrderFunctionUnit from its funType and coef, not
    /// added as the same instance.
    /// </summary>
    public MsgBox(string newTitle, List<string> newSentence, List<SystemOrderFunctionUnit> newFunctionList)
    {
        Init();
        type = MsgBoxType.chooseList;
        title = newTitle;
        for (int i = 1; i <= newSentence.Count; i++)
        {
            sentence.Add(newSentence[i - 1]);
            function.Add(new SystemOrderFunctionUnit(newFunctionList[i - 1].funType, newFunctionList[i - 1].coef));
        }
    }
}
public class COMsgbox : MonoBehaviour
{
    /// <summary>
    /// Set to true when CheckNewMsgBox starts an entry, and back to false only at the end of an
    /// out-coroutine. It stays true through the whole in, open and out cycle.
    /// </summary>
    public static bool isMsgBoxShowing = false;
    /// <summary>
    /// True only between the end of an in-animation and a button press. Every handler checks it, so
    /// clicks during animation are ignored and a box reacts at most once.
    /// </summary>
    public static bool isMsgBoxOn = false;
    /// <summary>
    /// The box being shown is always newMsgBoxList[0]. It stays in the list until the out-coroutine
    /// removes it, so handlers can still index it.
    /// </summary>
    public static List<MsgBox> newMsgBoxList = new List<MsgBox>();

    [SerializeField]
    private GameObject msgBoxIcon;
    [SerializeField]
    private GameObject msgBoxTitle;
    /// <summary>
    /// Text components are cached in Start, so they are only valid after Start has run.
    /// </summary>
    private Text msgBoxTitleText;
    [SerializeField]
    private GameObject msgBoxSentence;
    private Text msgBoxSentenceText;

    [SerializeField]
    private GameObject btnOK;
    [SerializeField]
    private GameObject btnCancel;
    private Vector3 btnOKPosition;
    private Vector3 btnCancelPosition;

    [SerializeField]
    private GameObject[] msgBoxBack = new GameObject[2]; //0:left 1:right
    private Vector3[] msgBoxBackStartPosition = new Vector3[2];
    /// <summary>
    /// The target positions are taken from the scene layout in Start. The start positions are those
    /// targets pushed 600 units outward.
    /// </summary>
    private Vector3[] msgBoxBackTargetPosition = new Vector3[2];

    [SerializeField]
    private GameObject[] btnChoice = new GameObject[2];
    [SerializeField]
    private GameObject[] strChoice = new GameObject[2];
    private Text[] strChoiceText = new Text[2];


    [SerializeField]
    private GameObject[] msgBoxFront = new GameObject[2]; //0:left 1:right
    private Vector3[] msgBoxFrontStartPosition = new Vector3[2];
    private Vector3[] msgBoxFrontTargetPosition = new Vector3[2];




    //리스트 1~3개 선택지 상자
    [SerializeField]
    private GameObject chooseListTitleBack;
    [SerializeField]
    private GameObject chooseListTitle;
    private Text chooseListTitleText;
    [SerializeField]
    private GameObject[] chooseListBtn = new GameObject[3];//1~3
    [SerializeField]
    private GameObject[] chooseListStr = new GameObject[3];
    [SerializeField]
    private GameObject[] chooseListLockBack = new GameObject[3];
    [SerializeField]
    private GameObject[] chooseListLockStr = new GameObject[3];

    private Image[] chooseListBtnImage = new Image[3];
    private Text[] chooseListStrText = new Text[3];
    private Text[] chooseListLockStrText = new Text[3];
    /// <summary>
    /// Number of list buttons in use, set by CheckNewMsgBox and read by MsgBoxIn2 and MsgBoxOut2 to
    /// decide which buttons to lay out and animate.
    /// </summary>
    private int listCount;

    [SerializeField]
    private GameObject backMask;
    /// <summary>
    /// Semi-transparent dark overlay behind the box. Its alpha fades between 0 and 0.5 with each
    /// animation.
    /// </summary>
    private Image backMaskImage;

    /// <summary>
    /// Also true while entries are only waiting in the queue, so callers can tell that a box is
    /// pending even before it appears.
    /// </summary>
    public static bool IsMsgBoxOn //화면에 출력되건 혹은 대기 상태일 경우 true
    {
        get
        {
            if (isMsgBoxOn || isMsgBoxShowing || newMsgBoxList.Count > 0)
                return true;
            return false;
        }
    }

    /// <summary>
    /// Records the panel positions placed in the scene as targets, then moves everything to its
    /// hidden state. Unity runs Start before the first Update, so the cached references exist
    /// before CheckNewMsgBox uses them.
    /// </summary>
    void Start()
    {
        msgBoxTitleText = msgBoxTitle.GetComponent<Text>();
        msgBoxSentenceText = msgBoxSentence.GetComponent<Text>();

        for (int i = 1; i <= 2; i++)
        {
            strChoiceText[i - 1] = strChoice[i - 1].GetComponent<Text>();

            msgBoxBackTargetPosition[i - 1] = msgBoxBack[i - 1].transform.localPosition;
            msgBoxFrontTargetPosition[i - 1] = msgBoxFront[i - 1].transform.localPosition;
        }
        // Example: a left back panel placed at (-200, 0, 0) gets a start position of (-800, 0, 0).
        // A right panel at (200, 0, 0) starts at (800, 0, 0).
        msgBoxBackStartPosition[0] = msgBoxBackTargetPosition[0] + new Vector3(-600, 0, 0);
        msgBoxBackStartPosition[1] = msgBoxBackTargetPosition[1] + new Vector3(+600, 0, 0);
        msgBoxFrontStartPosition[0] = msgBoxFrontTargetPosition[0] + new Vector3(-600, 0, 0);
        msgBoxFrontStartPosition[1] = msgBoxFrontTargetPosition[1] + new Vector3(+600, 0, 0);

        //시작할 때 위치가 잘못 되어 있으면 수정해주는 것
        for (int i = 1; i <= 2; i++)
        {
            msgBoxBack[i - 1].transform.localPosition = msgBoxBackStartPosition[i - 1];
            msgBoxFront[i - 1].transform.localPosition = msgBoxFrontStartPosition[i - 1];
        }
        msgBoxIcon.transform.localScale = Vector3.zero;

        // The scene positions of OK and Cancel are saved so an OK-only box can center OK at x = 0
        // and a two-button box can restore both.
        btnOKPosition = btnOK.transform.localPosition;
        btnCancelPosition = btnCancel.transform.localPosition;

        //리스트 선택지 3개
        chooseListTitleText = chooseListTitle.GetComponent<Text>();
        // All list elements start at zero scale, and MsgBoxIn2 scales up only the ones in use.
        chooseListTitleBack.transform.localScale = Vector3.zero;
        for (int i = 1; i <= 3; i++)
        {
            chooseListStrText[i - 1] = chooseListStr[i - 1].GetComponent<Text>();
            chooseListBtn[i - 1].transform.localScale = Vector3.zero;

            chooseListLockStrText[i - 1] = chooseListLockStr[i - 1].GetComponent<Text>();
            chooseListLockBack[i - 1].transform.localScale = Vector3.zero;

            chooseListBtnImage[i - 1] = chooseListBtn[i - 1].GetComponent<Image>();
        }

        backMaskImage = backMask.GetComponent<Image>();
    }

    void Update()
    {
        CheckNewMsgBox();
    }
    /// <summary>
    /// Polled from Update, so a queued box appears on the first frame when nothing is showing and
    /// no system order function is running.
    /// </summary>
    void CheckNewMsgBox()
    {
        if (newMsgBoxList.Count > 0 && !isMsgBoxShowing && !isMsgBoxOn && !GameSlot.isSystemOrderFunctionOn)
        {
            // Entries whose type is choice use the sliding panel. Every other type uses the list
            // of buttons.
            if (newMsgBoxList[0].type == MsgBoxType.choice)
            {
                //매개변수에 입력된 기능: 0 > OK 버튼만 있는 형식
                //매개변수에 입력한 기능 뒤의 매개변수 1이상 > OK와 Cancel 버튼, 혹은 좌우 선택지가 있는 형태 

                if (newMsgBoxList[0].function[0].funType == SystemFunctionType.none || newMsgBoxList[0].isForcedFunction)
                {//확인 버튼만 입력

                    // OK-only layout. Forced boxes always take this path, so they never offer
                    // Cancel or a side choice.
                    msgBoxTitleText.text = newMsgBoxList[0].title;
                    msgBoxSentenceText.text = newMsgBoxList[0].sentence[0];

                    btnOK.transform.localPosition = new Vector3(0, btnOKPosition.y, 0);
                    btnOK.transform.localScale = new Vector3(1, 1, 1);
                    // Setting x-scale to 0 hides a button horizontally while keeping its object
                    // active.
                    btnCancel.transform.localScale = new Vector3(0, 1, 1);

                    btnChoice[0].transform.localScale = new Vector3(0, 1, 1);
                    btnChoice[1].transform.localScale = new Vector3(0, 1, 1);

                    isMsgBoxShowing = true;
                    StartCoroutine(MsgBoxIn());
                }
                else
                {
                    // A single sentence with a real function gets OK plus Cancel. Two or more
                    // sentences get the side-choice layout.
                    if (newMsgBoxList[0].sentence.Count == 1)
                    {//확인+취소 버튼만 입력

                        msgBoxTitleText.text = newMsgBoxList[0].title;
                        msgBoxSentenceText.text = newMsgBoxList[0].sentence[0];

                        btnOK.transform.localPosition = btnOKPosition;
                        btnCancel.transform.localPosition = btnCancelPosition;

                        btnOK.transform.localScale = new Vector3(1, 1, 1);
                        btnCancel.transform.localScale = new Vector3(1, 1, 1);

                        btnChoice[0].transform.localScale = new Vector3(0, 1, 1);
                        btnChoice[1].transform.localScale = new Vector3(0, 1, 1);

                        isMsgBoxShowing = true;
                        StartCoroutine(MsgBoxIn());
                    }
                    else
                    {//좌우 선택지 버튼만 입력

                        // Side-choice layout: the body text is blanked and only sentence[0] and
                        // sentence[1] are used as labels.
                        msgBoxTitleText.text = newMsgBoxList[0].title;
                        msgBoxSentenceText.text = "";

                        strChoiceText[0].text = newMsgBoxList[0].sentence[0];
                        strChoiceText[1].text = newMsgBoxList[0].sentence[1];

                        btnOK.transform.localScale = new Vector3(0, 1, 1);
                        btnCancel.transform.localScale = new Vector3(0, 1, 1);

                        btnChoice[0].transform.localScale = new Vector3(1, 1, 1);
                        btnChoice[1].transform.localScale = new Vector3(1, 1, 1);

                        isMsgBoxShowing = true;
                        StartCoroutine(MsgBoxIn());
                    }
                }               
            }
            else
            {//리스트 형태일 경우
                chooseListTitleText.text = newMsgBoxList[0].title;
                // Caps the list at the three available buttons. For example, 5 sentences give 3
                // buttons and 2 give 2.
                listCount = Mathf.Min(3, newMsgBoxList[0].sentence.Count);
                for (int i = 1; i <= listCount; i++)
                {
                    chooseListStrText[i - 1].text = newMsgBoxList[0].sentence[i - 1];

                    // The same three buttons are reused for every list box, so the lock overlay
                    // and tint from a previous box are reset first.
                    chooseListLockBack[i - 1].transform.localScale = Vector3.zero;
                    chooseListBtnImage[i - 1].color = Color.white;

                    if (newMsgBoxList[0].function[i - 1].funType == SystemFunctionType.jumpToSentence)
                    {
                        // A jump choice is checked for a lock only when coef[3] is above 0. For a
                        // locked choice, coef[3] and coef[4] are passed to DiaBox2JumpData to
                        // build the lock text, and the button is dimmed to 0.2 grey.
                        if(newMsgBoxList[0].function[i - 1].coef[3] > 0)
                        if (!DiaBox2JumpData.ReachUnlockCase(newMsgBoxList[0].function[i - 1].coef[3], newMsgBoxList[0].function[i - 1].coef[4]))
                        {
                            chooseListLockBack[i - 1].transform.localScale = Vector3.one;
                            chooseListLockStrText[i - 1].text = DiaBox2JumpData.GetUnlockCaseString(newMsgBoxList[0].function[i - 1].coef[3], newMsgBoxList[0].function[i - 1].coef[4]);
                            chooseListBtnImage[i - 1].color = new Color(0.2f, 0.2f, 0.2f);
                        }
                    }
                }

                isMsgBoxShowing = true;
                StartCoroutine(MsgBoxIn2());
            }
        }
    }


    /// <summary>
    /// Runs only on Cancel, so this GameSlot flag is reset when the player declines.
    /// </summary>
    void CloseMsgBoxResetSet()
    {
        GameSlot.lastProtectDissolveWarned = false;
    }
    /// <summary>
    /// Ignored for forced boxes and while the box is still animating in.
    /// </summary>
    public void CloseMsgBox() //[MSG] NO 버튼
    {
        if (isMsgBoxOn && !newMsgBoxList[0].isForcedFunction)
        {
            isMsgBoxOn = false;
            CloseMsgBoxResetSet();
            StartCoroutine(MsgBoxOut());
        }
    }
    /// <summary>
    /// id is 1-based: 1 is OK or the left choice, and 2 is the right choice. isMsgBoxOn is cleared
    /// first so repeated clicks are ignored. A none function just closes the box.
    /// </summary>
    public void ConfirmMsgBox(int id = 1) //[MSG] YES 버튼
    {
        if (isMsgBoxOn)
        {
            isMsgBoxOn = false;
            if (newMsgBoxList[0].function[id - 1].funType != SystemFunctionType.none)
            {
                GameSlot.AddSystemOrderFunction(newMsgBoxList[0].function[id - 1]);
                //기능이 실행되기 시작하는 곳은 Game manager임.

                //시스템 오더 함수가 실행되기 시작하면 창이 사라지게 해야함. 시스템 오더 함수 하나가 실행되는 동안엔 이 창이 뜨지 않음. 
                //왜냐하면 이렇게 돌아가야 할것. 하나의 시스템 함수가 실행될 때, 다음 기능을 실행하는 게 아니라, 중첩해서 대기하는 구조(함수 대기열)이기 때문.
                //맨 앞의 함수가 완료되면 대기 함수가 실행 되게.
            }
            StartCoroutine(MsgBoxOut());
        }
    }




    public void CloseMsgBox2() //[MSG] NO 버튼
    {
        if (isMsgBoxOn && !newMsgBoxList[0].isForcedFunction)
        {
            isMsgBoxOn = false;
            CloseMsgBoxResetSet();
            StartCoroutine(MsgBoxOut2());
        }
    }
    /// <summary>
    /// Confirm handler for the list box. Unlike ConfirmMsgBox, it can refuse a choice and keep the
    /// list open.
    /// </summary>
    public void ConfirmMsgBox2(int id = 1) //[MSG] YES 버튼
    {
        if (isMsgBoxOn)
        {
            isMsgBoxOn = false;

            //리스트형 메세지창은 확인을 눌러도 실제 로, 세이브 데이터 진행하다가 멈춰선 건 아님. 다만 DIALOGUEBOX2에서 이 기능을 불러오는 거임.
            //그래서 대기 중인 시스템 오더 메세지가 있는 상황이 아니기 때문에 isMsgBoxOn 을 확인 처리해도 추후 처리해야할 중단된 시스템 오더 기능은 없다.
            if(newMsgBoxList[0].function[id - 1].funType != SystemFunctionType.none)
            {
                //그렇지만 만일 모종의 이유로 메세지 창은 떠있지만, 새로 불러올 선택지 DIALOGUEBOX2가 진행이 막혀버린 상황이라면
                //시스템 오더 메세지로 인한 진행 중단이 있는 것이기 때문에 확인 처리된 이후에 isMsgBoxOn를 참으로 둔 채로 선택지 상자를 불러와선 안되니
                //이처럼 system order function을 진행시키게 해둘 것.
                if(newMsgBoxList[0].function[id - 1].funType == SystemFunctionType.jumpToSentence)
                {
                    // This lock check does not look at coef[3] being above 0.
                    if (!DiaBox2JumpData.ReachUnlockCase(newMsgBoxList[0].function[id - 1].coef[3], newMsgBoxList[0].function[id - 1].coef[4]))
                    {
                        Debug.Log("locked");
                        // The rising message appears 50 units below the chosen button.
                        Vector3 sentenceBasePosition = chooseListBtn[id - 1].transform.localPosition + new Vector3(0, -50, 0);
                        // The text key is built from coef[3], and coef[4] is passed as the value
                        // for "$n".
                        string str = SentenceBank.GetStr("msgbox_choice_unlock_case_" + newMsgBoxList[0].function[id - 1].coef[3].ToString(),
                                                         "$n", newMsgBoxList[0].function[id - 1].coef[4].ToString());
                        SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SuperTextBulletType.rise, str, 32,
                                                                                    new Color(0.99f, 0.95f, 0.75f), sentenceBasePosition));
                        // Reopening the box lets the player pick another option. Returning here
                        // skips both the function call and MsgBoxOut2.
                        isMsgBoxOn = true;

                        return;
                    }                    
                }                
                GameSlot.AddSystemOrderFunction(newMsgBoxList[0].function[id - 1]);
                //기능이 실행되기 시작하는 곳은 Game manager임.

                //시스템 오더 함수가 실행되기 시작하면 창이 사라지게 해야함. 시스템 오더 함수 하나가 실행되는 동안엔 이 창이 뜨지 않음. 
                //왜냐하면 이렇게 돌아가야 할것. 하나의 시스템 함수가 실행될 때, 다음 기능을 실행하는 게 아니라, 중첩해서 대기하는 구조(함수 대기열)이기 때문.
                //맨 앞의 함수가 완료되면 대기 함수가 실행 되게.
            }
            StartCoroutine(MsgBoxOut2());
        }
    }



    /// <summary>
    /// Starts by snapping everything to its hidden pose, so the animation always begins from the
    /// same state whatever happened before.
    /// </summary>
    IEnumerator MsgBoxIn()
    {
        for (int i = 1; i <= 2; i++)
        {
            msgBoxBack[i - 1].transform.localPosition = msgBoxBackStartPosition[i - 1];
            msgBoxFront[i - 1].transform.localPosition = msgBoxFrontStartPosition[i - 1];
        }

        msgBoxIcon.transform.localRotation = Quaternion.Euler(0, 0, 180);
        msgBoxIcon.transform.localScale = Vector3.zero;

        backMaskImage.color = new Color(0.25f, 0.25f, 0.25f, 0);

        // Each frame moves a fixed share, min(1, 15 * deltaTime), of the remaining distance. At 60
        // fps that share is about 0.25, so after the roughly 30 frames in 0.5 s about 0.75^30, or
        // 0.0002, of the distance is left. The mask alpha follows t up to about 0.5.
        for (float t = 0; t <= 0.5f; t = t + Time.deltaTime)
        {
            for (int i = 1; i <= 2; i++)
            {
                msgBoxBack[i - 1].transform.localPosition = Vector3.Lerp(msgBoxBack[i - 1].transform.localPosition, msgBoxBackTargetPosition[i - 1], Mathf.Min(1, 15 * Time.deltaTime));
                msgBoxFront[i - 1].transform.localPosition = Vector3.Lerp(msgBoxFront[i - 1].transform.localPosition, msgBoxFrontTargetPosition[i - 1], Mathf.Min(1, 15 * Time.deltaTime));
            }
            msgBoxIcon.transform.localRotation = Quaternion.Lerp(msgBoxIcon.transform.localRotation, Quaternion.Euler(0, 0, 0), Mathf.Min(1, 15 * Time.deltaTime));
            msgBoxIcon.transform.localScale = Vector3.Lerp(msgBoxIcon.transform.localScale, Vector3.one, Mathf.Min(1, 15 * Time.deltaTime));

            backMaskImage.color = new Color(0.25f, 0.25f, 0.25f, t);

            yield return 0;
        }

        // The final poses are set exactly after the loop, because the easing never reaches the
        // targets on its own.
        for (int i = 1; i <= 2; i++)
        {
            msgBoxBack[i - 1].transform.localPosition = msgBoxBackTargetPosition[i - 1];
            msgBoxFront[i - 1].transform.localPosition = msgBoxFrontTargetPosition[i - 1];
        }

        msgBoxIcon.transform.localRotation = Quaternion.Euler(0, 0, 0);
        msgBoxIcon.transform.localScale = Vector3.one;

        backMaskImage.color = new Color(0.25f, 0.25f, 0.25f, 0.5f);

        // Set only after the animation finishes, so buttons stay inactive until the box is fully
        // in.
        isMsgBoxOn = true;
    }
    /// <summary>
    /// Mirror of MsgBoxIn: slides the panels back out, spins and shrinks the icon, and fades the
    /// mask from 0.5 to 0.
    /// </summary>
    IEnumerator MsgBoxOut()
    {
        for (int i = 1; i <= 2; i++)
        {
            msgBoxBack[i - 1].transform.localPosition = msgBoxBackTargetPosition[i - 1];
            msgBoxFront[i - 1].transform.localPosition = msgBoxFrontTargetPosition[i - 1];
        }
        msgBoxIcon.transform.localRotation = Quaternion.Euler(0, 0, 0);
        msgBoxIcon.transform.localScale = Vector3.one;

        backMaskImage.color = new Color(0.25f, 0.25f, 0.25f, 0.5f);

        for (float t = 0; t <= 0.5f; t = t + Time.deltaTime)
        {
            for (int i = 1; i <= 2; i++)
            {
                msgBoxBack[i - 1].transform.localPosition = Vector3.Lerp(msgBoxBack[i - 1].transform.localPosition, msgBoxBackStartPosition[i - 1], Mathf.Min(1, 15 * Time.deltaTime));
                msgBoxFront[i - 1].transform.localPosition = Vector3.Lerp(msgBoxFront[i - 1].transform.localPosition, msgBoxFrontStartPosition[i - 1], Mathf.Min(1, 15 * Time.deltaTime));
            }
            msgBoxIcon.transform.localRotation = Quaternion.Lerp(msgBoxIcon.transform.localRotation, Quaternion.Euler(0, 0, 180), Mathf.Min(1, 15 * Time.deltaTime));
            msgBoxIcon.transform.localScale = Vector3.Lerp(msgBoxIcon.transform.localScale, Vector3.zero, Mathf.Min(1, 15 * Time.deltaTime));
            backMaskImage.color = new Color(0.25f, 0.25f, 0.25f, 0.5f - t);

            yield return 0;
        }

        for (int i = 1; i <= 2; i++)
        {
            msgBoxBack[i - 1].transform.localPosition = msgBoxBackStartPosition[i - 1];
            msgBoxFront[i - 1].transform.localPosition = msgBoxFrontStartPosition[i - 1];
        }

        msgBoxIcon.transform.localRotation = Quaternion.Euler(0, 0, 180);
        msgBoxIcon.transform.localScale = Vector3.zero;
        backMaskImage.color = new Color(0.25f, 0.25f, 0.25f, 0);

        // Clearing the showing flag and removing the head entry together let a later Update show
        // the next queued box.
        isMsgBoxShowing = false;

        newMsgBoxList.RemoveAt(0);
    }


    /// <summary>
    /// Stacks the buttons 160 units apart around y = 0, with the title 160 units above the top
    /// button. For listCount 3 the buttons sit at 160, 0 and -160 and the title at 320. For
    /// listCount 1 the button sits at 0 and the title at 160.
    /// </summary>
    IEnumerator MsgBoxIn2()
    {
        chooseListTitleBack.transform.localPosition = new Vector3(0, (listCount - 1) * 80 + 160, 0);
        chooseListTitleBack.transform.localScale = Vector3.zero;
        backMaskImage.color = new Color(0.25f, 0.25f, 0.25f, 0);

        for (int i = 1; i <= listCount; i++)
        {
            chooseListBtn[i - 1].transform.localScale = Vector3.zero;
            chooseListBtn[i - 1].transform.localPosition = new Vector3(0, (listCount - 1) * 80 - (i - 1) * 160, 0);
        }

        for (float t = 0; t <= 0.5f; t = t + Time.deltaTime)
        {
            for (int i = 1; i <= listCount; i++)
            {
                chooseListBtn[i - 1].transform.localScale = Vector3.Lerp(chooseListBtn[i - 1].transform.localScale, Vector3.one, Mathf.Min(1, 15 * Time.deltaTime));
            }
            // An empty title leaves its backing at zero scale, so no blank title bar appears.
            if (chooseListTitleText.text != "") chooseListTitleBack.transform.localScale = Vector3.Lerp(chooseListTitleBack.transform.localScale, Vector3.one, Mathf.Min(1, 15 * Time.deltaTime));

            backMaskImage.color = new Color(0.25f, 0.25f, 0.25f, t);

            yield return 0;
        }

        for (int i = 1; i <= listCount; i++)
        {
            chooseListBtn[i - 1].transform.localScale = Vector3.one;
        }
        if (chooseListTitleText.text != "") chooseListTitleBack.transform.localScale = Vector3.one;

        backMaskImage.color = new Color(0.25f, 0.25f, 0.25f, 0.5f);

        isMsgBoxOn = true;
    }
    /// <summary>
    /// Shrinks the buttons and title back to zero and fades out the mask, then frees the queue head
    /// like MsgBoxOut.
    /// </summary>
    IEnumerator MsgBoxOut2()
    {
        for (int i = 1; i <= listCount; i++)
        {
            chooseListBtn[i - 1].transform.localScale = Vector3.one;
        }
        if (chooseListTitleText.text != "") chooseListTitleBack.transform.localScale = Vector3.one;

        backMaskImage.color = new Color(0.25f, 0.25f, 0.25f, 0.5f);

        for (float t = 0; t <= 0.5f; t = t + Time.deltaTime)
        {
            for (int i = 1; i <= listCount; i++)
            {
                chooseListBtn[i - 1].transform.localScale = Vector3.Lerp(chooseListBtn[i - 1].transform.localScale, Vector3.zero, Mathf.Min(1, 15 * Time.deltaTime));                
            }
            // Scaling the title toward zero is harmless even when it was never shown, since it is
            // already at zero.
            chooseListTitleBack.transform.localScale = Vector3.Lerp(chooseListTitleBack.transform.localScale, Vector3.zero, Mathf.Min(1, 15 * Time.deltaTime));

            backMaskImage.color = new Color(0.25f, 0.25f, 0.25f, 0.5f - t);

            yield return 0;
        }

        for (int i = 1; i <= listCount; i++)
        {
            chooseListBtn[i - 1].transform.localScale = Vector3.zero;
        }
        chooseListTitleBack.transform.localScale = Vector3.zero;

        backMaskImage.color = new Color(0.25f, 0.25f, 0.25f, 0);

        isMsgBoxShowing = false;

        // The entry is removed only after the out-animation, so ConfirmMsgBox2 can read
        // newMsgBoxList[0] at any point while the box is open.
        newMsgBoxList.RemoveAt(0);
    }
}
