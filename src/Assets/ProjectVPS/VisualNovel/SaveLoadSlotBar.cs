/*
 * Displays one save/load slot. Start caches the Text components of the id and description objects,
 * and LoadStr records a slot's id and description strings and writes them into those two texts.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SaveLoadSlotBar : MonoBehaviour
{
    public int positionId = 0;
    public string idText;       // 存檔欄的時間編號
    public string descText;     // 存檔的描述文字（剛存檔的時候，會是下一句對話的部分文字）
    public List<Vector3Int> ItemList = new List<Vector3Int>(); //玩家擁有的道具物件編號們

    [SerializeField] private GameObject idStr;
    private Text idStrText;

    [SerializeField] private GameObject descStr;
    private Text descStrText; 

    [SerializeField] private GameObject btnSaveLoad; // 存檔判定區
    [SerializeField] private GameObject btnDelete; // 刪除按鈕

    void Start()
    {
        idStrText = idStr.GetComponent<Text>();
        descStrText = descStr.GetComponent<Text>();
    }

    // Update is called once per frame
    void Update()
    {
    }

    /// <summary>
    /// Writes through the Text references cached in Start, so it must run after this component has
    /// started. The strings are kept in idText and descText as well as being shown.
    /// </summary>
    public void LoadStr(string id1, string desc1, string itemStr = "")
    {
        // 讀取存檔欄的兩大資訊
        this.idText = id1;
        this.descText = desc1;

        // 設定顯示的文字
        idStrText.text = idText;
        descStrText.text = descText;
    }
}
