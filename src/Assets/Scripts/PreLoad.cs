/*
 * Sets a 540x960 screen, windowed on Windows and full screen elsewhere. Once the screen reports
 * that size, it loads scene 1 asynchronously while showing a time-based percentage capped at 55,
 * then lets the scene activate.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class PreLoad : MonoBehaviour
{
    [SerializeField]
    GameObject loadPctStr;
    Text loadPctStrText;
    bool hasStart = false;
    float fakeProgress = 0;
    AsyncOperation ao;

    // Start is called before the first frame update
    void Start()
    {
        loadPctStrText = loadPctStr.GetComponent<Text>();
        if (SystemInfo.operatingSystemFamily == OperatingSystemFamily.Windows)
            Screen.SetResolution(540, 960, false);
        else
            Screen.SetResolution(540, 960, true);
        loadPctStrText.text = "0%";
    }

    // Update is called once per frame
    void Update()
    {

        // Waits until the resolution change has taken effect; hasStart keeps LoadGame from
        // starting again.
        if (hasStart == false && Screen.width == 540 && Screen.height == 960)
        {
            LoadGame();
        }

    }

    void LoadScreen()
    {
        StopCoroutine("LoadScreenCR");
        StartCoroutine("LoadScreenCR");
    }

    IEnumerator LoadScreenCR()
    {
        if (SystemInfo.operatingSystemFamily == OperatingSystemFamily.Windows)
            Screen.SetResolution(540, 960, false);
        else
            Screen.SetResolution(540, 960, true);
        while (Screen.width != 540)
        {
            yield return null;
        }
        LoadGame();
    }
    



    public void LoadGame()
    {
        hasStart = true;

        StartCoroutine(LoadGameCR());

    }

    IEnumerator LoadGameCR()
    {
        // With allowSceneActivation false, Unity holds progress at 0.9 until activation is
        // allowed, so the loop ends when the load is ready. The text rises 4% a second; after 10
        // seconds it shows 40%, and it stays at 55 at most.
        ao = SceneManager.LoadSceneAsync(1);
        ao.allowSceneActivation = false;
        while (ao.progress < 0.899f)
        {
            fakeProgress += Time.deltaTime;
            loadPctStrText.text = Mathf.Min(55,Mathf.RoundToInt(fakeProgress * 4)) + "%";
            yield return new WaitForEndOfFrame();
        }
        Debug.Log("Time.time = " + Time.time);
        ao.allowSceneActivation = true;
    }
}
