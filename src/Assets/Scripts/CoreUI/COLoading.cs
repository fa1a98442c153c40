/*
 * Shows this object's Canvas only while the global scene state is loading or loadingFailed, and
 * hides it in every other state. On failure it replaces the caption text with a fixed failure
 * message, checked again each frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class COLoading : MonoBehaviour
{
    Canvas ca;
    [SerializeField] GameObject loadingStr;
    Text loadingStrText;

    // Start is called before the first frame update
    void Start()
    {
        ca = GetComponent<Canvas>();
        // The loadingStr object must carry a Text component; it is looked up once here so
        // CheckFailing can set its text each frame.
        loadingStrText = loadingStr.GetComponent<Text>();
    }

    // Update is called once per frame
    void Update()
    {
        if (GameStatus.CurrentSceneState == SceneState.loading || GameStatus.CurrentSceneState == SceneState.loadingFailed)
        {
            ca.enabled = true;
            CheckFailing();

        }
        else
        {
            ca.enabled = false;
        }
    }

    void CheckFailing()
    {
        if (GameStatus.CurrentSceneState == SceneState.loadingFailed)
        {
            loadingStrText.text = "加载失败";
        }
    }

}
