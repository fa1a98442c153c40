using UnityEngine;
using UnityEngine.UI;

public class SearchResultUnit : MonoBehaviour
{
    public int timeLineId = 0; // 劇本集編號
    public int knotId = 0; // 章節編號
    public int smallPartId = 0; // 片段編號
    public int sentenceId = 0; // 句子的id
    public string str; //這是這一句話的內容

    public GameObject index; //顯示 "劇本集xx-章節xx-片段xx" 的字串部分
    public Text indexText; 
    public GameObject sentence; //顯示探索出來的句子的字串部分
    public Text sentenceText;

    public const int width = 488;
    public const int height = 100;

    // Start is called before the first frame update
    void Start()
    {
        // These overwrite whatever Text was assigned to indexText and sentenceText, taking it from
        // the index and sentence objects instead.
        indexText = index.GetComponent<Text>();
        sentenceText = sentence.GetComponent<Text>();
    }

    // Update is called once per frame
    void Update()
    {

    }
}
