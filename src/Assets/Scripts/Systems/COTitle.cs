/*
 * Animates the title screen each frame while the scene state is title. It scrolls a bottle, clouds
 * and waves, orbits fireflies and blinks an alert. A simulated clock moves the sun and moon and
 * blends colors between night and day. The clock is held in static fields, so it carries across
 * instances, and crossing hour 6 or 18 switches the music page. A date-limit panel slides in and
 * out through coroutines, and during each slide the state is title_transing, so Update runs
 * neither the animations nor the click check. Start must run first because it caches the Image
 * components that the per-frame methods use.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class COTitle : MonoBehaviour
{
    /// <summary>
    /// Used as the subtitle when the product name lacks the checked prefix; an empty value leaves
    /// the label's text unchanged.
    /// </summary>
    public static string forcedSubTitle = "";
    public static SceneWeatherType currentWeatherId = SceneWeatherType.none;
    /// <summary>
    /// Simulated hour of the title clock; ChangeBright advances it and pulls it back by 24 once it
    /// passes 24.
    /// </summary>
    public static float titleDayNightTime = 8;
    /// <summary>
    /// Value of the clock on the previous frame, compared with the current one so that hours 6 and
    /// 18 trigger music once per crossing.
    /// </summary>
    public static float titleDayNightPreT = 7;
    /// <summary>
    /// Cycles 1 to 4; days 2 and 4 use a dimmer day color and set different wave brightness.
    /// </summary>
    public static int day = 2;
    
    /// <summary>
    /// Maps a negative clock value into 0..24 by adding 24 (for example -2 gives 22); values of
    /// zero or more pass through unchanged.
    /// </summary>
    public static float titleT { get { return titleDayNightTime < 0 ? titleDayNightTime + 24 : titleDayNightTime; } }

    [SerializeField] private GameObject[] firefly = new GameObject[3];
    [SerializeField] private List<GameObject> front = new List<GameObject>();
    [SerializeField] private GameObject[] cloud = new GameObject[2];
    [SerializeField] private float cloudSpeed = 50;
    [SerializeField] private GameObject[] wave = new GameObject[2];
    [SerializeField] private float[] waveSpeed = new float[2];
    /// <summary>
    /// Peak alpha for each wave; it is recomputed only when that wave wraps around.
    /// </summary>
    private Image[] waveImage = new Image[2]; private float[] waveMaxBright = new float[] { 1, 1 };
    [SerializeField] private float bottleSpeed = 30;

    private List<Image> frontImage = new List<Image>();
    private Image[] cloudImage = new Image[2];
    private Image[] fireflyImage = new Image[3];
    /// <summary>
    /// The three arrays below hold each firefly's orbit: its centre (its placed position), radius,
    /// speed in radians per second and current angle.
    /// </summary>
    private Vector3[] fireflyCenter = new Vector3[3];
    private float[] fireflyRadius = new float[3];
    private float[] fireflyRotateSpeed = new float[3];
    private float[] fireflyRadian = new float[3];

    [SerializeField] private GameObject sky;
    [SerializeField] private GameObject star;
    [SerializeField] private GameObject sun;
    [SerializeField] private GameObject moon;
    [SerializeField] private GameObject catAlert;
    [SerializeField] private GameObject bottle;
    private Image skyImage;
    private Image starImage;

    [SerializeField] private GameObject fushuName;
    private Text fushuNameText;
    private string[] fuStr = new string[] { "服", "扶", "符", "伏", "福", "氟" };
    private string[] shuStr = new string[] { "数", "树", "术", "竖", "述", "漱" };
    private float fushutime = 0;
    [SerializeField] private GameObject testVersionStr;
    private Text testVersionStrText;

    [SerializeField] private GameObject dateLimitFreeBack;
    [SerializeField] private GameObject dateLimitFreeStr;
    private Text dateLimitFreeStrText;

    [SerializeField] private GameObject dateLimitPanel;
    [SerializeField] private GameObject dateLimitDescTitle;
    private Text dateLimitDescTitleText;
    [SerializeField] private GameObject dateLimitDesc;
    private Text dateLimitDescText;
    /// <summary>
    /// The panel waits off-screen at x -540, slides to the centre, and leaves toward x 540.
    /// </summary>
    private Vector3 dateLimitPanelStartPosition = new Vector3(-540, 0, 0);
    private Vector3 dateLimitPanelShowPosition = new Vector3(0, 0, 0);
    private Vector3 dateLimitPanelEndPosition = new Vector3(540, 0, 0);

    void Start()
    {
        skyImage = sky.GetComponent<Image>();
        starImage = star.GetComponent<Image>();
        for (int i = 1; i <= front.Count; ++i) frontImage.Add(front[i - 1].GetComponent<Image>());
        for (int i = 1; i <= 2; ++i) { cloudImage[i - 1] = cloud[i - 1].GetComponent<Image>(); waveImage[i - 1] = wave[i - 1].GetComponent<Image>(); }
        for (int i = 1; i <= 3; ++i)
        {
            fireflyImage[i - 1] = firefly[i - 1].GetComponent<Image>();
            fireflyCenter[i - 1] = firefly[i - 1].transform.localPosition;
            // For fireflies i = 1..3 this gives radii 45, 40 and 35, speeds 1.1, 1.2 and 1.3 and
            // starting angles 1.5, 1.0 and 0.5 radians, so the three never move in step.
            fireflyRadius[i - 1] = 50 - 5 * i;
            fireflyRotateSpeed[i - 1] = 1 + i * 0.1f;
            fireflyRadian[i - 1] = 2 - i * 0.5f;
        }

        testVersionStrText = testVersionStr.GetComponent<Text>();
        string productName = Application.productName;
        // The product name needs at least three characters, because Substring(0, 3) throws on
        // anything shorter. With the prefix, the rest of the name becomes the subtitle and
        // forcedSubTitle is ignored.
        if (productName.Substring(0, 3) == "我是包")
        {
            int len = productName.Length;
            string substring2 = productName.Substring(3, len - 3);
            Debug.Log("substring2 = " + substring2);
            testVersionStrText.text = substring2;
        }
        else if (forcedSubTitle != "")
        {
            testVersionStrText.text = forcedSubTitle;
        }
        fushuNameText = fushuName.GetComponent<Text>();

        dateLimitFreeStrText = dateLimitFreeStr.GetComponent<Text>();
        dateLimitDescTitleText = dateLimitDescTitle.GetComponent<Text>();
        dateLimitDescText = dateLimitDesc.GetComponent<Text>();
        dateLimitPanel.transform.localPosition = dateLimitPanelStartPosition;
    }
    void Update()
    {
        // The animations run only in the title state; in title_transing neither branch runs, so
        // the scene holds still and clicks are ignored during a slide.
        if (GameStatus.CurrentSceneState == SceneState.title)
        {
            CheckDateLimitFree();
            MoveBottle();
            MoveCloud();
            MoveWave();
            ChangeBright();
            MoveFireFly();
            UpdateCatAlert();
        }
        else if (GameStatus.CurrentSceneState == SceneState.title_date_limit_desc)
        {
            // Releasing the button anywhere closes the open description.
            if (Input.GetMouseButtonUp(0))
            {
                CloseDateLimitDesc();
            }
        }
    }

    private void CheckDateLimitFree()
    {
        // Runs every frame and shows or hides the banner by scaling it to one or zero.
        if (MapDataLib.mdTestSetting.TodayIsUnderDateLimitFree())
        {
            dateLimitFreeBack.transform.localScale = Vector3.one;
            var date = MapDataLib.mdTestSetting.dateLimitFreeDate;
            dateLimitFreeStrText.text = SentenceBank.GetStr("date_limit_free_title");
        }
        else
        {
            dateLimitFreeBack.transform.localScale = Vector3.zero;
        }
    }

    private void UpdateCatAlert()
    {
        // cos(4t) has a period of about 1.57 s and stays above 0.5 for a third of it, so the alert
        // is visible for about 0.52 s of each cycle.
        if (Mathf.Cos(Time.time * 4) > 0.5f) catAlert.transform.localScale = Vector3.one;
        else catAlert.transform.localScale = Vector3.zero;
    }

    private void ChangeFuShuName()
    {
        fushutime += Time.deltaTime;
        // Subtracting 0.25 rather than resetting keeps the leftover time, so the text changes four
        // times per second on average even with uneven frames.
        if (fushutime > 0.25f)
        {
            fushutime -= 0.25f;
            // The integer Random.Range excludes its upper bound, so 0..5 can pick any of the six
            // entries in each array.
            fushuNameText.text = fuStr[Random.Range(0, 6)] + shuStr[Random.Range(0, 6)] + "小可爱";
        }
    }

    /// <summary>
    /// Works as a toggle: from title it opens the panel, and from the open description it closes
    /// it. Any other state, such as a running slide, is ignored.
    /// </summary>
    public void OpenDateLimitDesc()
    {
        if (GameStatus.CurrentSceneState == SceneState.title)
        {
            GameStatus.CurrentSceneState = SceneState.title_transing;
            UpdateDateLimitDescText();

            // Both coroutines are stopped first so that an unfinished slide cannot keep moving the
            // panel against the new one. Stopping by name works because they are started by name.
            StopCoroutine("OpenDateLimitDescCR");
            StopCoroutine("CloseDateLimitDescCR");
            StartCoroutine("OpenDateLimitDescCR");
        }
        else if (GameStatus.CurrentSceneState == SceneState.title_date_limit_desc)
        {
            CloseDateLimitDesc();
        }
    }
    private void UpdateDateLimitDescText()
    {
        Vector3Int date = MapDataLib.mdTestSetting.dateLimitFreeDate;
        // Appends the date's x/y/z parts to the localized title.
        dateLimitDescTitleText.text = SentenceBank.GetStr("date_limit_free_desc_title") + date.x + "/" + date.y + "/" + date.z;
        dateLimitDescText.text = MapDataLib.mdTestSetting.DateLimitDescStr;
    }
    IEnumerator OpenDateLimitDescCR()
    {
        dateLimitPanel.transform.localPosition = dateLimitPanelStartPosition;
        // For 0.6 s each frame moves the fraction 15·dt of the remaining distance, which is 0.25
        // per frame at 60 fps, giving an easing-out slide. Min(1, …) stops a long frame (dt > 1/15
        // s) from overshooting.
        for (float t = 0; t <= 0.6f; t += Time.deltaTime)
        {
            dateLimitPanel.transform.localPosition = Vector3.Lerp(dateLimitPanel.transform.localPosition, dateLimitPanelShowPosition, Mathf.Min(1, 15 * Time.deltaTime));
            yield return 0;
        }
        // The easing only approaches its target, so the panel is snapped to the exact spot.
        dateLimitPanel.transform.localPosition = dateLimitPanelShowPosition;

        // The state changes only after the slide ends, so clicks during the slide do nothing.
        GameStatus.CurrentSceneState = SceneState.title_date_limit_desc;
    }
    public void CloseDateLimitDesc()
    {
        // Setting title_transing right away pauses the title animations and blocks further clicks
        // until the slide-out completes.
        GameStatus.CurrentSceneState = SceneState.title_transing;

        StopCoroutine("OpenDateLimitDescCR");
        StopCoroutine("CloseDateLimitDescCR");
        StartCoroutine("CloseDateLimitDescCR");
    }
    IEnumerator CloseDateLimitDescCR()
    {
        // Starts from the centre even if an opening slide was cut short.
        dateLimitPanel.transform.localPosition = dateLimitPanelShowPosition;
        for (float t = 0; t <= 0.6f; t += Time.deltaTime)
        {
            dateLimitPanel.transform.localPosition = Vector3.Lerp(dateLimitPanel.transform.localPosition, dateLimitPanelEndPosition, Mathf.Min(1, 15 * Time.deltaTime));
            yield return 0;
        }
        dateLimitPanel.transform.localPosition = dateLimitPanelEndPosition;

        // The panel stays at the right-hand end position until OpenDateLimitDescCR resets it to
        // the left.
        GameStatus.CurrentSceneState = SceneState.title;
    }

    void MoveBottle()
    {
        // Moves left at bottleSpeed units per second while bobbing ±5 around y = -400 with
        // cos(2t).
        bottle.transform.localPosition = new Vector3(bottle.transform.localPosition.x - bottleSpeed * Time.deltaTime, -400 + Mathf.Cos(Time.time * 2) * 5);
        // Wraps by 720 once past -360, so x = -361 becomes 359.
        if (bottle.transform.localPosition.x < -360) bottle.transform.localPosition += new Vector3(720, 0);
    }

    void MoveCloud()
    {
        for (int i = 1; i <= 2; ++i)
        {
            cloud[i - 1].transform.localPosition -= new Vector3(cloudSpeed * Time.deltaTime, 0);
            // Clouds wrap by 810 once past -405, keeping each one inside an 810-wide loop.
            if (cloud[i - 1].transform.localPosition.x < -405) cloud[i - 1].transform.localPosition += new Vector3(810, 0);
        }
    }
    void MoveWave()
    {
        for (int i = 1; i <= 2; ++i)
        {
            wave[i - 1].transform.localPosition -= new Vector3(waveSpeed[i - 1] * Time.deltaTime, 0);
            // Alpha = max(0, cos((x + 50i) / 80)) × peak, so each wave pulses as it moves. The
            // 50-per-wave offset puts the two out of phase, and negative cosines give fully
            // transparent.
            waveImage[i - 1].color = new Color(1, 1, 1, Mathf.Max(0, Mathf.Cos((wave[i - 1].transform.localPosition.x + 50 * i) / 80) * waveMaxBright[i - 1]));
            // The peak brightness is chosen only here, so a change of hour or day reaches a wave
            // only after it next wraps.
            if (wave[i - 1].transform.localPosition.x < -330)
            {
                wave[i - 1].transform.localPosition += new Vector3(660, 0);
                // In daytime hours 6..18 the peak is 0 on day 2, 0.5 on day 4 and 1 otherwise; at
                // night it is 0.25.
                if (titleT >= 6 && titleT <= 18)
                {
                    if (day == 2) waveMaxBright[i - 1] = 0;
                    else if (day == 4) waveMaxBright[i - 1] = 0.5f;
                    else waveMaxBright[i - 1] = 1;
                }
                else waveMaxBright[i - 1] = 0.25f;
            }
        }
    }
    void MoveFireFly()
    {
        for (int i = 1; i <= 3; ++i)
        {
            fireflyRadian[i - 1] += fireflyRotateSpeed[i - 1] * Time.deltaTime;
            // Keeps the angle within [0, 2π) so it cannot grow without limit.
            if (fireflyRadian[i - 1] >= Mathf.PI * 2) fireflyRadian[i - 1] -= Mathf.PI * 2;
            firefly[i - 1].transform.localPosition = fireflyCenter[i - 1] + new Vector3(Mathf.Cos(fireflyRadian[i - 1]) * fireflyRadius[i - 1], Mathf.Sin(fireflyRadian[i - 1]) * fireflyRadius[i - 1]);
        }
    }

    void ChangeBright()
    {
        // The clock advances 0.2 hours per second, so one hour takes 5 s. Within 5–7 and 17–19 it
        // gains another 2 hours per second, 2.2 in all, so a whole cycle takes about 20/0.2 +
        // 4/2.2 ≈ 102 s.
        titleDayNightTime += Time.deltaTime * 0.2f;
        if ((titleDayNightTime > 5 && titleDayNightTime < 7) || (titleDayNightTime > 17 && titleDayNightTime < 19))
        {
            titleDayNightTime += Time.deltaTime * 2;
        }
        // Wrapping past 24 also moves the day on, cycling 1→2→3→4→1.
        if (titleDayNightTime > 24)
        {
            titleDayNightTime -= 24;
            ++day;
            if (day > 4) day = 1;
        }

        // The previous value makes this fire only on the frame the clock crosses 6 going up. After
        // a wrap the previous value is near 24, so the check does not fire falsely.
        if (titleDayNightTime >= 6 && titleDayNightPreT < 6)
        {
            if (day == 1) GameSound.NewMusicPage(2);
            else if (day == 2) GameSound.NewMusicPage(14);
            else if (day == 3) GameSound.NewMusicPage(31);
            else if (day == 4) GameSound.NewMusicPage(31);
        }
        if (titleDayNightTime >= 18 && titleDayNightPreT < 18)
        {
            GameSound.NewMusicPage(1);
        }
        // This must follow both crossing checks, or the comparison would see the current value
        // twice.
        titleDayNightPreT = titleDayNightTime;

        // Between hours 4 and 20 the sun follows a half-ellipse at angle (T−4)/16·π. x runs from
        // 400 to -400, and at T = 12 it peaks at (0, 400); outside those hours it is parked at
        // (300, -400).
        if (titleT < 4)
        {
            sun.transform.localPosition = new Vector3(300, -400);
        }
        else if (titleT < 20)
        {
            float y = Mathf.Sin((titleT - 4) / 16 * Mathf.PI) * 800;
            float x = Mathf.Cos((titleT - 4) / 16 * Mathf.PI) * 400;
            sun.transform.localPosition = new Vector3(x, -400 + y);
        }
        else
        {
            sun.transform.localPosition = new Vector3(300, -400);
        }

        // The moon uses the same arc from 16 to 8 the next morning. It reaches the top at 24/0,
        // where (24−16)/16 and (0+8)/16 both give 0.5π, so the path is continuous across midnight.
        if (titleT < 8)
        {
            float y = Mathf.Sin((titleT + 8) / 16 * Mathf.PI) * 800;
            float x = Mathf.Cos((titleT + 8) / 16 * Mathf.PI) * 400;
            moon.transform.localPosition = new Vector3(x, -400 + y);
        }
        else if (titleT < 16)
        {
            moon.transform.localPosition = new Vector3(300, -400);
        }
        else
        {
            float y = Mathf.Sin((titleT - 16) / 16 * Mathf.PI) * 800;
            float x = Mathf.Cos((titleT - 16) / 16 * Mathf.PI) * 400;
            moon.transform.localPosition = new Vector3(x, -400 + y);
        }

        // The day color is white, or (0.5, 0.5, 0.6) on days 2 and 4; night is 0.2 gray.
        Color dayColor = new Color(1, 1, 1);
        Color opaqueWhite = new Color(1, 1, 1, 1);
        Color dayNightDifference = new Color(0, 0, 0);
        Color nightColor = new Color(0.2f, 0.2f, 0.2f);
        if (day == 2 || day == 4)
        {
            dayColor = new Color(0.5f, 0.5f, 0.6f);
        }
        // Color(r, g, b) sets alpha to 1, so the difference has alpha 0 and the blended colors
        // below keep full alpha.
        dayNightDifference = dayColor - nightColor;

        // Night covers T < 4 and T ≥ 20, dawn blends up over 4–8, day holds over 8–16 and dusk
        // blends down over 16–20. For example, T = 6 on day 1 gives a factor of 0.5, so the sky is
        // 0.2 + 0.5 × 0.8 = 0.6 gray and stars and fireflies are at half alpha.
        if (titleT < 4)
        {
            skyImage.color = nightColor;
            starImage.color = opaqueWhite;
            for (int i = 1; i <= 3; ++i) fireflyImage[i - 1].color = opaqueWhite;
            for (int i = 1; i <= front.Count; ++i) frontImage[i - 1].color = nightColor;
            cloudImage[0].color = nightColor;
            cloudImage[1].color = nightColor;
        }
        else if (titleT < 8)
        {
            skyImage.color = nightColor + (titleT - 4) / 4 * dayNightDifference;
            starImage.color = new Color(1, 1, 1, 1 - (titleT - 4) / 4);
            for (int i = 1; i <= 3; ++i) fireflyImage[i - 1].color = new Color(1, 1, 1, 1 - (titleT - 4) / 4);
            for (int i = 1; i <= front.Count; ++i) frontImage[i - 1].color = nightColor + (titleT - 4) / 4 * dayNightDifference;
            cloudImage[0].color = nightColor + (titleT - 4) / 4 * dayNightDifference;
            cloudImage[1].color = nightColor + (titleT - 4) / 4 * dayNightDifference;
        }
        else if (titleT < 16)
        {
            skyImage.color = dayColor;
            starImage.color = new Color(1, 1, 1, 0);
            for (int i = 1; i <= 3; ++i) fireflyImage[i - 1].color = new Color(1, 1, 1, 0);
            for (int i = 1; i <= front.Count; ++i) frontImage[i - 1].color = dayColor;
            cloudImage[0].color = dayColor;
            cloudImage[1].color = dayColor;
        }
        else if (titleT < 20)
        {
            skyImage.color = dayColor - (titleT - 16) / 4 * dayNightDifference;
            starImage.color = new Color(1, 1, 1, (titleT - 16) / 4);
            for (int i = 1; i <= 3; ++i) fireflyImage[i - 1].color = new Color(1, 1, 1, (titleT - 16) / 4);
            for (int i = 1; i <= front.Count; ++i) frontImage[i - 1].color = dayColor - (titleT - 16) / 4 * dayNightDifference;
            cloudImage[0].color = dayColor - (titleT - 16) / 4 * dayNightDifference;
            cloudImage[1].color = dayColor - (titleT - 16) / 4 * dayNightDifference;
        }
        else
        {
            skyImage.color = nightColor;
            starImage.color = opaqueWhite;
            for (int i = 1; i <= 3; ++i) fireflyImage[i - 1].color = opaqueWhite;
            for (int i = 1; i <= front.Count; ++i) frontImage[i - 1].color = nightColor;
            cloudImage[0].color = nightColor;
            cloudImage[1].color = nightColor;
        }
    }
}
