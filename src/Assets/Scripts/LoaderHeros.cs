/*
 * On Start, clears MapDataAbyss.abyssHeroPic and fills it with the Inspector textures in order,
 * then sets hasComplete. A separate coroutine path loads test.png from the heros folder through
 * UnityWebRequestTexture. On success it replaces the first hero picture, and on error it reports
 * the message in a bullet.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class LoaderHeros : MonoBehaviour
{
    //深渊英雄图
    [SerializeField]
    private List<Texture2D> abyssHeroPic = new List<Texture2D>();

    public bool hasComplete;
    public float pct;

    void Start()
    {
        //英雄图
        int picCount = abyssHeroPic.Count;
        MapDataAbyss.abyssHeroPic.Clear();
        for (int i = 1; i <= picCount; i++)
        {
            MapDataAbyss.abyssHeroPic.Add(abyssHeroPic[i - 1]);
        }
        hasComplete = true;
    }
    // Update is called once per frame
    void Update()
    {

    }
    private void LoadTestFile()
    {
        // Stopping by name first keeps only one load running; this works because the coroutine is
        // also started by its string name.
        StopCoroutine("LoadTestFileCR");
        StartCoroutine("LoadTestFileCR");
    }
    IEnumerator LoadTestFileCR()
    {
        string loadPath = "";

        if (SystemInfo.operatingSystemFamily == OperatingSystemFamily.Windows)
        {
            loadPath = "file://" + Application.dataPath + "/StreamingAssets/heros/";
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            loadPath = Application.streamingAssetsPath + "/heros/";
        }
        UnityWebRequest request = UnityWebRequestTexture.GetTexture(loadPath + "test.png");
        yield return request.SendWebRequest();
        if (request.isHttpError || request.isNetworkError)
        {
            Debug.Log(request.error);
            TextBullet.printErrorInfoBullet(request.error, 80);
        }
        else
        {
            MapDataAbyss.abyssHeroPic[0] = DownloadHandlerTexture.GetContent(request);
            TextBullet.printErrorInfoBullet("加载完成", 80);
        }
        request.Dispose();
    }
}
