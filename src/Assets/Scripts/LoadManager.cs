/*
 * Runs the game's startup load chain and drives the loading screen's percentage. Start sets the
 * inner, fisher and contest version flags from the product name and scene state, then starts a
 * coroutine chain that runs in a fixed order: it activates the preload objects, then loads the
 * language pack, the map XML and the story text from StreamingAssets, and then creates three
 * texture loader prefabs. Update polls those loaders and calls LoadSlots once all three report
 * completion; LoadSlots hides the loading canvas. Each step sets the next one going only on
 * success, and any failure sets SceneState.loadingFailed, which stops the chain. The static
 * progress fields add up to the percentage shown, reaching 100 at the end.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Xml;
using System;
using UnityEngine.SceneManagement;

public class LoadManager : MonoBehaviour
{
    /// <summary>
    /// Makes the abyss bar list initialise only once, on the first Update after
    /// GameStatus.hasLoadMapData becomes true.
    /// </summary>
    bool hasLoadUITexts = false;
    public static int heroCount = 0;
    public static int heroPanelCount = 0;
    public static int itemCount = 0;
    [SerializeField]
    GameObject abyssChooseListPanel;
    [SerializeField]
    GameObject innerVersionStr;
    [SerializeField]
    GameObject contestVersionStr;
    [SerializeField]
    GameObject loaderHerosPrefab;
    [SerializeField]
    GameObject loaderHeroPanelsPrefab;
    [SerializeField]
    GameObject loaderItemsPrefab;
    GameObject loaderHeros;
    GameObject loaderHeroPanels;
    GameObject loaderItems;
    /// <summary>
    /// These stay null until LoadAndMakeTex fills them, so LoadOutsideTexHasComplete may only be
    /// read after that call.
    /// </summary>
    LoaderHeros loaderHerosStatus;
    LoaderHeroPanels loaderHeroPanelsStatus;
    LoaderItems loaderItemsStatus;
    /// <summary>
    /// Set by LoadAndMakeTex and cleared by Update just before it calls LoadSlots, so LoadSlots
    /// runs once per load.
    /// </summary>
    bool waitForLoader = false;

    [SerializeField]
    List<GameObject> preloadStep2List = new List<GameObject>();



    /// <summary>
    /// Picture progress starts at 55 and gains 15 from the preload objects. Data progress moves
    /// from 10 to at most 28 while the story loads. LoadSlots then sets them to 70 and 30, so the
    /// label ends at 100.
    /// </summary>
    public static float totalLoadingProgress
    {
        get
        {
            return totalDataLoadingProgress + totalPicsLoadingProgress;
        }
    }
    [SerializeField]
    GameObject loadingCanvas;
    [SerializeField]
    GameObject loadingPctStr;
    Text loadingPctStrText;
    public static float totalDataLoadingProgress = 0;
    public static float totalPicsLoadingProgress = 55;
    [SerializeField]
    GameObject fisherVersionStr;

    /// <summary>
    /// Builds the version label from Application.version. It adds a marker in test mode, another in
    /// the editor, and "windows" only for a Windows player outside the editor.
    /// </summary>
    public static string VersionText
    {
        get
        {
            string str = "";

            if (MapDataLib.mdTestSetting.isTestMode == true)
            {
                str = "版本：" + Application.version + "（测）";

            }
            else
            {
                str = "版本：" + Application.version;
            }

            if (isInEditor == true)
            {
                str += "编辑器";
            }

            if (SystemInfo.operatingSystemFamily == OperatingSystemFamily.Windows && isInEditor == false)
            {
                str += "windows";
            }


            return str;
        }
    }

    public static bool isAllHeroOpenCheatOn = false;



    /// <summary>
    /// True when the cheat flag is set or this is an inner build, so inner builds have every hero
    /// open without the cheat.
    /// </summary>
    public static bool IsAllHeroOpen
    {
        get
        {
            if(isAllHeroOpenCheatOn == true || isInnerVersion == true)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }

    public static bool isInnerVersion = false;
    public static bool isFisherVersion = false;
    public static bool isInEditor = false;

    // Start is called before the first frame update
    void Start()
    {

        // An exact product-name match marks the fisher build and shows its label.
        if (Application.productName == "我是包鱼人节特别版")
        {
            isFisherVersion = true;
            fisherVersionStr.SetActive(true);
        }




        // Full scale makes the loading canvas visible. Update refreshes the percentage only while
        // the x scale is above 0.1, and LoadSlots sets the scale to zero when loading is done.
        loadingCanvas.transform.localScale = Vector3.one;
        loadingPctStrText = loadingPctStr.GetComponent<Text>();


        // The build counts as inner if the product name contains either marker or a forced
        // subtitle is set; in that case the inner label is also switched on.
        if (Application.productName.Contains("我是包") == true || Application.productName.Contains("内测") == true || COTitle.forcedSubTitle != "")
        {
            isInnerVersion = true;
            innerVersionStr.SetActive(true);
        }
        else
        {
            // Otherwise the flag follows whether the inner label was already active in the scene,
            // so enabling that object in the scene also marks the build as inner.
            if (innerVersionStr.activeSelf == true)
            {
                isInnerVersion = true;
            }
            else
            {
                isInnerVersion = false;
            }

        }

        if (Application.productName.Contains("赛") )
        {
            contestVersionStr.SetActive(true);
        }

        // Slot data is initialised before the load chain starts.
        GameSlot.InitData();
        StartPreloadStep2();

    }

    /// <summary>
    /// Gets the analytics user id from PlayerPrefs, or creates and stores a new one, so the same
    /// device keeps the same id across launches. It then registers the id, uploads all properties,
    /// and queues an error message box if there is no network.
    /// </summary>
    void SetUserByTapDB()
    {


        if (PlayerPrefs.HasKey("userIdTapDB") == true)
        {
            GameSlot.userId = PlayerPrefs.GetString("userIdTapDB");
        }
        else
        {
            // The new id is a 14-digit local timestamp followed by three random digits, since
            // Random.Range with int bounds excludes the maximum of 10. That gives a 17-character
            // string.
            GameSlot.userId = "" + System.DateTime.Now.ToString("yyyyMMddHHmmss")
                + UnityEngine.Random.Range(0, 10) + UnityEngine.Random.Range(0, 10) + UnityEngine.Random.Range(0,10);

            PlayerPrefs.SetString("userIdTapDB", GameSlot.userId);

        }


        TapDB.setUser(GameSlot.userId);

        GameSlot.UploadAllPropertiesToTAPDB();

        if(Application.internetReachability == NetworkReachability.NotReachable)
        {
            COMsgbox.newMsgBoxList.Add(new MsgBox(SentenceBank.GetStr("error"), 
                SentenceBank.GetStr("net_not_link"), 
                SystemFunctionType.none));
        }

    }

    // Update is called once per frame
    void Update()
    {
        // waitForLoader is tested first, so LoadOutsideTexHasComplete is only read after
        // LoadAndMakeTex has filled the loader status fields.
        if (waitForLoader == true && LoadOutsideTexHasComplete == true)
        {
            waitForLoader = false;
            LoadSlots();
        }

        // hasLoadMapData is set by LoadSlots, so this runs on the Update after loading finishes.
        if(hasLoadUITexts == false && GameStatus.hasLoadMapData == true)
        {
            hasLoadUITexts = true;
            abyssChooseListPanel.GetComponent<COAbyss>().InitBarList();
        }



        // The value is rounded, so a total of 89.6 shows as "90%".
        if(loadingCanvas.transform.localScale.x > 0.1f)
        {
            loadingPctStrText.text = Mathf.RoundToInt(totalLoadingProgress) + "%";

        }

    }

    /// <summary>
    /// True only when all three loader components report hasComplete.
    /// </summary>
    public bool LoadOutsideTexHasComplete
    {
        get
        {
            if (loaderHerosStatus.hasComplete == true &&
                loaderHeroPanelsStatus.hasComplete == true &&
                loaderItemsStatus.hasComplete == true)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }

    /// <summary>
    /// StopCoroutine by name stops only coroutines started by the same name, so stopping and
    /// restarting here keeps a single copy of the step running. The other Start* methods use the
    /// same pattern.
    /// </summary>
    void StartPreloadStep2()
    {
        StopCoroutine("StartPreloadStep2CR");
        StartCoroutine("StartPreloadStep2CR");
    }

    IEnumerator StartPreloadStep2CR()
    {
        // With four objects, each frame activates one and adds 3.75 points, so picture progress
        // goes from 55 to 70.
        for (int i = 1; i <= preloadStep2List.Count; i++)
        {
            preloadStep2List[i - 1].SetActive(true);
            totalPicsLoadingProgress += 15f / preloadStep2List.Count;

            yield return null;

        }
        // Called only after every preload object is active, since yield return null moves on one
        // frame per object.
        StartLoad();

    }


    void StartLoad()
    {
        StopCoroutine("LoadLanguagePack");
        StartCoroutine("LoadLanguagePack");

    }

    void StartLoadMap()
    {
        StopCoroutine("LoadMapData");
        StartCoroutine("LoadMapData");
    }

    /// <summary>
    /// Data progress jumps to 10 here. LoadStoryProgress then keeps raising it until LoadStory sets
    /// loadStoryProgressComplete, so the timer and the flag are reset before that coroutine
    /// restarts.
    /// </summary>
    void StartLoadStory()
    {
        totalDataLoadingProgress = 10;

        StopCoroutine("LoadStory");
        StartCoroutine("LoadStory");

        // Seconds spent in LoadStoryProgress; it drives the estimated data progress.
        loadStoryProgressTime = 0;

        loadStoryProgressComplete = false;
        StopCoroutine("LoadStoryProgress");
        StartCoroutine("LoadStoryProgress");
    }
    public float loadStoryProgressTime = 0;
    public bool loadStoryProgressComplete = false;

    void StartGeneratePics()
    {
        LoadAndMakeTex();

        
    }

    /// <summary>
    /// Reads the language file for GameStatus.currentLanguageType. On success it sets
    /// hasLoadLanguage and starts the map load; on a read or parse failure the chain stops with
    /// loadingFailed.
    /// </summary>
    IEnumerator LoadLanguagePack()
    {

        string fullPath = "";

        if(SystemInfo.operatingSystemFamily == OperatingSystemFamily.Windows)
        {
            fullPath = "file://" + Application.dataPath + "/StreamingAssets/" + GameStatus.currentLanguageType + "_pack.txt";
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            fullPath = Application.streamingAssetsPath + "/" + GameStatus.currentLanguageType + "_pack.txt";
        }

        WWW www = new WWW(fullPath);
        yield return www;

        if (www != null && string.IsNullOrEmpty(www.error))
        {
            SentenceBank.LoadData(www.text);
            // SentenceBank reports a parse failure through errorId, not an exception; 0 means
            // success.
            if (SentenceBank.errorId == 0)
            {
                GameStatus.hasLoadLanguage = true;

                StartLoadMap();

            }
            else
            {
                print("analyze language pack failed");
                TextBullet.printErrorInfoBullet("analyze language pack failed", 80);
                // Sets the scene state that marks the load as failed; no later step of the chain
                // is started.
                GameStatus.CurrentSceneState = SceneState.loadingFailed;
            }


        }
        else
        {
            print("load language pack outside failed");
            TextBullet.printErrorInfoBullet("load language pack outside failed", 80);
            GameStatus.CurrentSceneState = SceneState.loadingFailed;
        }

    }

    /// <summary>
    /// Loads the map XML into MapDataLib and starts the story load on success. A nonzero
    /// MapDataLib.errorId or a failed read ends the chain. Only XmlException is caught; any other
    /// exception leaves the coroutine without setting loadingFailed.
    /// </summary>
    IEnumerator LoadMapData()
    {

        string fullPath = "";

        if (SystemInfo.operatingSystemFamily == OperatingSystemFamily.Windows)
        {
            fullPath = "file://" + Application.dataPath + "/StreamingAssets/" + GameStatus.currentLanguageType + "_mapdata.xml";
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            fullPath = Application.streamingAssetsPath + "/" + GameStatus.currentLanguageType + "_mapdata.xml";
        }

        WWW www = new WWW(fullPath);
        yield return www;

        if (www != null && string.IsNullOrEmpty(www.error))
        {
            string mapDataText = "";
            mapDataText = www.text;

            try
            {
                MapDataLib.Load(mapDataText);



                // MapDataLib reports errors inside the data through errorId, apart from
                // XmlException.
                if (MapDataLib.errorId > 0)
                {
                    TextBullet.printErrorInfoBullet("map xml error", 80);
                    GameStatus.CurrentSceneState = SceneState.loadingFailed;
                    yield break;

                }
                else
                {
                    StartLoadStory();
                        
                }
            }
            catch (XmlException e)
            {
                print(e.Message);

                // Retries once with the first character of the text removed. A second XmlException
                // shows its message and fails the load.
                try
                {
                    MapDataLib.Load(mapDataText.Remove(0,1));
                    print("map 2nd success");
                    if (MapDataLib.errorId > 0)
                    {
                        TextBullet.printErrorInfoBullet("map xml error", 80);
                        GameStatus.CurrentSceneState = SceneState.loadingFailed;
                        yield break;

                    }
                    else
                    {
                        StartLoadStory();

                    }

                }
                catch (XmlException e2)
                {
                    print(e2.Message);


                    TextBullet.printErrorInfoBullet(e2.Message, 80);
                    GameStatus.CurrentSceneState = SceneState.loadingFailed;

                }

            }

        }
        else
        {
            print("load map outside failed");
            TextBullet.printErrorInfoBullet("load map outside failed", 80);
            GameStatus.CurrentSceneState = SceneState.loadingFailed;
        }

    }

    /// <summary>
    /// Loads the story text into MapStory and, on success, stops the progress estimate and starts
    /// texture generation. Unlike the map step, it catches every exception here.
    /// </summary>
    IEnumerator LoadStory()
    {

        string fullPath = "";

        if (SystemInfo.operatingSystemFamily == OperatingSystemFamily.Windows)
        {
            fullPath = "file://" + Application.dataPath + "/StreamingAssets/" + GameStatus.currentLanguageType + "_story.txt";
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            fullPath = Application.streamingAssetsPath + "/" + GameStatus.currentLanguageType + "_story.txt";
        }

        WWW www = new WWW(fullPath);
        yield return www;

        if (www != null && string.IsNullOrEmpty(www.error))
        {
            string storyText = "";
            storyText = www.text;

            try
            {
                MapStory.Load(storyText);


                if (MapStory.errorId > 0)
                {
                    TextBullet.printErrorInfoBullet("story txt error", 80);
                    GameStatus.CurrentSceneState = SceneState.loadingFailed;
                    yield break;

                }
                else
                {
                    // Setting this flag ends the LoadStoryProgress loop on its next frame.
                    loadStoryProgressComplete = true;
                    StartGeneratePics();

                }

            }
            catch
            {
                TextBullet.printErrorInfoBullet("story load error", 80);
                GameStatus.CurrentSceneState = SceneState.loadingFailed;
            }
        }
        else
        {
            TextBullet.printErrorInfoBullet("load story outside failed", 80);
            GameStatus.CurrentSceneState = SceneState.loadingFailed;
        }

    }

    /// <summary>
    /// Raises data progress by 5 points a second from 10, capped at 28. For example, after 2.5
    /// seconds it shows 10 + 12.5 = 22.5, and from 3.6 seconds on it stays at 28.
    /// </summary>
    IEnumerator LoadStoryProgress()
    {
        while(loadStoryProgressComplete == false)
        {
            loadStoryProgressTime += Time.deltaTime;
            totalDataLoadingProgress = Mathf.Min(28, 10 + loadStoryProgressTime * 5);

            yield return 0;

        }
    }

    /// <summary>
    /// Runs once, from Update, after all texture loaders finish. It marks map data as loaded, which
    /// also lets Update build the abyss bar list, then loads the global slot, starts analytics and
    /// sets the user, and hides the loading canvas.
    /// </summary>
    void LoadSlots()
    {
        GameStatus.hasLoadMapData = true;

        // These are the final values, 70 + 30 = 100.
        totalPicsLoadingProgress = 70;
        totalDataLoadingProgress = 30;

        GameSlot.LoadGlobalSlot();

        TapDB.onStart("YOUR_TAPDB_APP_ID", "TAPTAP", Application.version);

        SetUserByTapDB();

        // A zero scale hides the canvas and stops Update from rewriting the percentage.
        loadingCanvas.transform.localScale = Vector3.zero;
    }

    /// <summary>
    /// Creates the hero, hero panel and item loaders as children of this object and keeps their
    /// components so Update can poll hasComplete.
    /// </summary>
    void LoadAndMakeTex()
    {
        loaderHeros = Instantiate(loaderHerosPrefab, transform);
        loaderHerosStatus = loaderHeros.GetComponent<LoaderHeros>();

        loaderHeroPanels = Instantiate(loaderHeroPanelsPrefab, transform);
        loaderHeroPanelsStatus = loaderHeroPanels.GetComponent<LoaderHeroPanels>();

        loaderItems = Instantiate(loaderItemsPrefab, transform);
        loaderItemsStatus = loaderItems.GetComponent<LoaderItems>();

        waitForLoader = true;
    }

    /// <summary>
    /// Zero-pads id to length digits, from 1 to 3; for example, id 7 with length 3 gives "007.png"
    /// and id 42 with length 2 gives "42.png". Ids that already have more digits are not cut.
    /// </summary>
    public static string GetPngName(int id, int length)
    {

        if(length == 1)
        {
            return "" + id + ".png";
        }
        else if (length == 2)
        {

            if (id < 10)
            {
                return "0" + id + ".png";
            }
            else
            {
                return "" + id + ".png";
            }
        }
        else if (length == 3)
        {

            if (id < 10)
            {
                return "00" + id + ".png";
            }
            else if (id < 100)
            {
                return "0" + id + ".png";
            }
            else
            {
                return "" + id + ".png";
            }
        }


        // Any length other than 1, 2 or 3 falls through to here.
        return "0.png";

    }

    /// <summary>
    /// Pads id to the digit count of max; for example, max 150 and id 7 give "007.png", and max 9
    /// and id 7 give "7.png". A max of 1000 or more returns "0.png".
    /// </summary>
    public static string GetPngNameUnderMaxCount(int id, int max)
    {
        if (max < 10)
        {
            return "" + id + ".png";
        }
        else if (max < 100)
        {

            if (id < 10)
            {
                return "0" + id + ".png";
            }
            else
            {
                return "" + id + ".png";
            }
        }
        else if (max < 1000)
        {

            if (id < 10)
            {
                return "00" + id + ".png";
            }
            else if (id < 100)
            {
                return "0" + id + ".png";
            }
            else
            {
                return "" + id + ".png";
            }
        }


        return "0.png";

    }
}
