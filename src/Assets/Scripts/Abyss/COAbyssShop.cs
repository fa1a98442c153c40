/*
 * Shows a comparison while the shop is in its buy or sell state: the selected equipment is
 * compared with whatever the hero already wears in the same slot type, and the pause button is
 * hidden meanwhile. Each frame, Update calls CheckCompareText. That method reads the selection
 * from GameSlot.shop when buying or GameSlot.dataBag when selling, checks the position and order
 * ids, and then either writes the equipped item's name and description or hides the panel.
 * CheckCompareHint animates a hint image according to which level is higher. Start also parses the
 * two hex strings into the public static colours.
 */
using UnityEngine;
using UnityEngine.UI;

public class COAbyssShop : MonoBehaviour
{
    [SerializeField]
    private GameObject comparePanel;



    [SerializeField]
    private GameObject compareOld;
    private Text compareOldText;

    [SerializeField]
    private GameObject CompareHint;
    private Image CompareHintImage;

    public static string shop_color_str_1 = "#EFE3CF";
    public static string shop_color_str_2 = "#9A9979";
    /// <summary>
    /// These stay at their default value until an instance's Start parses the hex strings.
    /// </summary>
    public static Color shop_color_1;
    public static Color shop_color_2;


    [SerializeField]
    private GameObject pauseBtn;


    // Start is called before the first frame update
    void Start()
    {
        ColorUtility.TryParseHtmlString(shop_color_str_1, out shop_color_1);
        ColorUtility.TryParseHtmlString(shop_color_str_2, out shop_color_2);

        compareOldText = compareOld.GetComponent<Text>();
        CompareHintImage = CompareHint.GetComponent<Image>();

    }

    // Update is called once per frame
    void Update()
    {

        if (GameStatus.CurrentSceneState == SceneState.abyss_shop_buy || GameStatus.CurrentSceneState == SceneState.abyss_shop_sell)
        {
            CheckCompareText();
            pauseBtn.transform.localScale = Vector3.zero;
        }
        else
        {
            pauseBtn.transform.localScale = Vector3.one;
        }
    }


    private void CheckCompareText()
    {
        if (GameStatus.CurrentSceneState == SceneState.abyss_shop_buy || GameStatus.CurrentSceneState == SceneState.abyss_shop_sell)
        {
            comparePanel.transform.localScale = Vector3.one;
            int choosedId = 0;
            DataBag dataBag;
            if (GameStatus.CurrentSceneState == SceneState.abyss_shop_buy)
            {
                dataBag = GameSlot.shop;
            }
            else
            {
                dataBag = GameSlot.dataBag;
            }

            choosedId = dataBag.currentChoosedPositionId;


            // Position ids outside 1..16 hide the panel and the hint.
            if (choosedId < 1 || choosedId > 16)
            {
                HideCompareAll();
            }
            else
            {
                int orderId = dataBag.CurrentChoosedOrderId; //背包靠前的位置的顺序
                // An order id of 0 or less means no item is selected, so everything is hidden.
                if (orderId <= 0)
                {
                    HideCompareAll();
                }
                else
                {
                    if (dataBag.item[orderId - 1].IsEquipment == true)
                    {
                        int typeId = dataBag.item[orderId - 1].EquipTypeInt;
                        // The hero's equip array is indexed by typeId - 1, the same slot type as
                        // the bag item.
                        if (GameSlot.dataBag.hero.ExistEquip(typeId) == true)
                        {
                            compareOldText.text = GameSlot.dataBag.hero.equip[typeId - 1].NameWithLv + ":" + GameSlot.dataBag.hero.equip[typeId - 1].Desc;
                            CheckCompareHint(dataBag.item[orderId - 1].lv, GameSlot.dataBag.hero.equip[typeId - 1].lv);
                        }
                        else
                        {
                            // With nothing equipped in that slot, the panel stays visible with the
                            // "none" text and only the hint is hidden.
                            compareOldText.text = SentenceBank.GetStr("none");
                            HideCompareHint();
                        }
                    }
                    else
                    {
                        HideCompareAll();
                    }
                }
            }
        }
        else
        {
            HideCompareAll();
        }
    }

    /// <summary>
    /// A higher bag level makes the hint pulse between 0.8 and 1.2 scale in a bright tint. A lower
    /// level flips it vertically with a negative y scale between 0.6 and 1.0 and a dim tint. Equal
    /// levels hide it.
    /// </summary>
    private void CheckCompareHint(int bagLv, int equipLv)
    {
        if (bagLv > equipLv)
        {
            float curveN = Mathf.Cos(Time.time * 8);
            CompareHint.transform.localScale = new Vector3(1f + curveN * 0.2f, 1f + curveN * 0.2f, 1f);
            CompareHintImage.color = new Color(0.95f + curveN * 0.05f, 0.95f + curveN * 0.05f, 0.9f);
        }
        else if (bagLv < equipLv)
        {
            float curveN = Mathf.Cos(Time.time * 8);
            CompareHint.transform.localScale = new Vector3(0.8f + curveN * 0.2f, -0.8f - curveN * 0.2f, 1f);
            CompareHintImage.color = new Color(0.4f, 0.4f, 0.45f + curveN * 0.05f);
        }
        else
        {
            CompareHint.transform.localScale = Vector3.zero;
        }
    }

    private void HideCompareHint()
    {
        CompareHint.transform.localScale = Vector3.zero;
    }

    private void HideCompareAll()
    {
        HideCompareHint();
        comparePanel.transform.localScale = Vector3.zero;
    }



}
