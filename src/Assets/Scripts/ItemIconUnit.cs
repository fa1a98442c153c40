/*
 * Controls the display of one bag slot: its icon, level number, experience bar and generation bar,
 * with scale animations run as coroutines. The slot is bound to a 1-based positionId.
 * parentBag.GetItemOrderId maps that position to 0 for an empty slot, or to a 1-based index into
 * parentBag.item. UpdateItemId compares the bag's item id with the cached itemId and starts
 * addItem, changeItem or removeItem. These coroutines are started and stopped by name, so a new
 * call can cancel one already running. Level and experience go through ChangeValue; ChangeProgress
 * only raises a flag, which Update turns into a restart of the eased bar coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ItemIconUnit : MonoBehaviour
{
    public DataBag parentBag;
    public COItemBoard parentBoard;
    [SerializeField]
    GameObject itemIcon;
    Image itemIconImage;
    [SerializeField]
    GameObject progressBar;
    Image progressBarImage;
    [SerializeField]
    GameObject lvStr;
    [SerializeField]
    GameObject generateProgressBar;
    Text lvStrText;
    /// <summary>
    /// positionId is 1-based and also indexes GameSlot.itemIconIsMoving. itemId is 0 for an empty
    /// slot, otherwise a 1-based index into mdItemLib.item.
    /// </summary>
    int positionId;
    int itemId;
    int progress;
    int lv;
    Vector3 bagExitPosition;

    /// <summary>
    /// Slots sit four to a row. The row is ceil(positionId / 4), and the exit point lies 120 units
    /// per row above the icon's origin: positionId 4 gives y 120, positionId 5 gives y 240.
    /// </summary>
    public void InitPositionId(int newPositionId)
    {
        positionId = newPositionId;
        int rowId = Mathf.CeilToInt(positionId / 4.0f);
        bagExitPosition = new Vector3(0, 120 * rowId, 0);
    }

    // Start is called before the first frame update
    void Start()
    {
        itemIconImage = itemIcon.GetComponent<Image>();
        progressBarImage = progressBar.GetComponent<Image>();
        lvStrText = lvStr.GetComponent<Text>();
        // The icon starts hidden and appears only when an update call or animation scales it up.
        itemIcon.transform.localScale = Vector3.zero;
    }

    // Update is called once per frame
    void Update()
    {
        CheckProgressChange();
        UpdateGenerateBar();
    }

    /// <summary>
    /// Runs only in the playing scenes; elsewhere the bar keeps its last scale. Item ids 7 and 8
    /// show their GeneratePct as the bar's width. Every other case hides the bar.
    /// </summary>
    void UpdateGenerateBar()
    {
        if (GameStatus.CurrentSceneState == SceneState.playing || GameStatus.CurrentSceneState == SceneState.playing_infopanel)
        {
            if (itemId > 0)
            {
                int thisItemOrderId = parentBag.GetItemOrderId(positionId);
                if (thisItemOrderId > 0)
                {
                    if (itemId == 7 || itemId == 8)
                    {
                        generateProgressBar.transform.localScale = new Vector3(parentBag.item[thisItemOrderId - 1].GeneratePct, 1, 1);
                    }
                    else
                    {
                        generateProgressBar.transform.localScale = Vector3.zero;
                    }

                }
                else
                {
                    generateProgressBar.transform.localScale = Vector3.zero;
                }
            }
            else
            {
                generateProgressBar.transform.localScale = Vector3.zero;
            }
        }
    }


    bool isIconAnimationStart = false;//暂时没有使用


    bool isProgressAnimationStart = false;
    /// <summary>
    /// Because the flag is polled once per frame, several ChangeProgress calls in one frame start a
    /// single animation. Restarting by name means the latest target always wins.
    /// </summary>
    void CheckProgressChange()
    {
        if (isProgressAnimationStart)
        {

            isProgressAnimationStart = false;
            StopCoroutine("ChangeProgressBarCR");
            StartCoroutine("ChangeProgressBarCR");
        }
    }

    /// <summary>
    /// The target x is progress divided by the experience needed for lv, or 0 when lv is 0. Each
    /// frame moves min(1, 10·dt) of the remaining distance, about 17% at 60 fps, and the loop ends
    /// within 0.01 of the target.
    /// </summary>
    IEnumerator ChangeProgressBarCR()
    {
        int maxExp = 0;
        float scaleX = 0;
        if (lv > 0)
        {
            maxExp = MapDataLib.mdItemLib.GetExpNeedByLv(lv);
            scaleX = progress * 1.0f / maxExp;
        }
        while (Mathf.Abs(scaleX - progressBar.transform.localScale.x) > 0.01f)
        {
            progressBar.transform.localScale = Vector3.Lerp(progressBar.transform.localScale, new Vector3(scaleX, 1, 1), Mathf.Min(1.0f, 10 * Time.deltaTime));
            yield return 0;
        }
    }

    /// <summary>
    /// Unlike UpdateItemId, this replays the add animation for any non-empty slot even if the item
    /// is unchanged. An empty slot is cleared at once. The default timeScale of 1 makes the grow
    /// last 0.5 s.
    /// </summary>
    public void ForceUpdateItemId(float timeScale = 1)
    {
        int thisItemOrderId = parentBag.GetItemOrderId(positionId);
        int newItemId = 0;
        if (thisItemOrderId == 0)
        {
            newItemId = 0;
        }
        else
        {
            newItemId = parentBag.item[thisItemOrderId - 1].id;
        }

        if (newItemId == 0)
        {
            itemId = 0;
            itemIcon.transform.localScale = Vector3.zero;
            ChangeValue(0, 0);
        }
        else
        {
            itemId = newItemId;
            StopCoroutine("removeItem");//停止正在消除道具的动画，同时播放道具加入动画
            StopCoroutine("addItem");
            StartCoroutine("addItem", timeScale);
        }
    }
    /// <summary>
    /// Applies the current item with no animation. For a filled slot, ChangeValue(0, 0) still
    /// clears the level text and sets the bar's target to 0.
    /// </summary>
    public void UnmoveUpdateItemId()
    {
        int thisItemOrderId = parentBag.GetItemOrderId(positionId);
        int newItemId = 0;

        if (thisItemOrderId == 0)
        {
            newItemId = 0;
        }
        else
        {
            newItemId = parentBag.item[thisItemOrderId - 1].id;
        }

        if (newItemId == 0)
        {
            itemId = 0;
            itemIcon.transform.localScale = Vector3.zero;
        }
        else
        {
            itemId = newItemId;
            itemIcon.transform.localScale = Vector3.one;
            // The previous sprite is destroyed before a new one replaces it, so repeated refreshes
            // do not keep old sprites.
            Destroy(itemIconImage.sprite);
            itemIconImage.sprite = null;
            // Takes the 112×112 area starting at the texture's lower-left corner, with the pivot
            // at the centre.
            itemIconImage.sprite = Sprite.Create(MapDataLib.mdItemLib.item[itemId - 1].pic, new Rect(0, 0, 112, 112), new Vector2(0.5f, 0.5f));
            ChangeValue(0, 0);


        }
    }



    /// <summary>
    /// Decides the animation by comparing old and new ids. A newly empty slot is removed, a newly
    /// filled slot is added, a different item is swapped, and the same item only has its numbers
    /// refreshed. The default timeScale of 0.5 makes each phase 0.25 s.
    /// </summary>
    public void UpdateItemId(float timeScale = 0.5f)
    {

        int thisItemOrderId = parentBag.GetItemOrderId(positionId);
        int newItemId = 0;
        if (thisItemOrderId == 0)
        {
            newItemId = 0;
        }
        else
        {
            newItemId = parentBag.item[thisItemOrderId - 1].id;
        }

        if (newItemId == 0)
        {
            itemId = 0;
            // When combineCostPositionId is set, the icon is cleared at once instead of fading.
            // The id is reset to 0 here, so only one emptied icon takes this quick path for each
            // value set.
            if (parentBoard.combineCostPositionId > 0)
            {
                Debug.Log("quick delete icon" + parentBoard.combineCostPositionId);
                parentBoard.combineCostPositionId = 0;
                StopCoroutine("addItem");//停止正在加入道具的动画，也停止调整中道具的动画，直接到删除道具的阶段
                StopCoroutine("changeItem");
                itemIcon.transform.localScale = Vector3.zero;//直接删除道具
                ChangeValue(0, 0);
            }
            else
            {
                StopCoroutine("removeItem");
                StartCoroutine("removeItem", timeScale);
            }

        }
        else
        {
            if (itemId == 0)
            {
                itemId = newItemId;
                StopCoroutine("removeItem");
                StopCoroutine("addItem");
                StartCoroutine("addItem", timeScale);

            }
            else if (itemId != newItemId)
            {
                itemId = newItemId;
                StopCoroutine("changeItem");
                StartCoroutine("changeItem", timeScale);
            }
            else
            {
                ChangeValue();
            }
        }
    }

    /// <summary>
    /// Shrinks the icon from 1 to 0 over 0.5·timeScale seconds (scale = 2t / timeScale), swaps the
    /// sprite, then grows it back. With timeScale 0.5, t runs from 0.25 down to 0 and the scale
    /// goes 1 → 0.
    /// </summary>
    IEnumerator changeItem(float timeScale = 1)
    {
        float t;
        for (t = 0.5f * timeScale; t >= 0; t -= Time.deltaTime)
        {
            itemIcon.transform.localScale = new Vector3(t * 2 / timeScale, t * 2 / timeScale, 1);
            yield return 0;
        }
        itemIcon.transform.localScale = Vector3.zero;
        Destroy(itemIconImage.sprite);
        itemIconImage.sprite = null;
        // A failed lookup only logs the error, so the grow phase and ChangeValue still run.
        try
        {
            itemIconImage.sprite = Sprite.Create(MapDataLib.mdItemLib.item[itemId - 1].pic, new Rect(0, 0, 112, 112), new Vector2(0.5f, 0.5f));
        }
        catch (System.Exception e)
        {
            Debug.Log("itemIconImage.sprite = Sprite.Create(MapDataLib.mdItemLib.item[itemId - 1].pic, new Rect(0, 0, 112, 112), new Vector2(0.5f, 0.5f));\n" + e);
        }
        ShowOthers();
        for (t = 0; t <= 0.5f * timeScale; t += Time.deltaTime)
        {
            itemIcon.transform.localScale = new Vector3(t * 2 / timeScale, t * 2 / timeScale, 1);
            yield return 0;
        }
        itemIcon.transform.localScale = new Vector3(1, 1, 1);
        ChangeValue();
    }

    /// <summary>
    /// Starts from zero scale with the new sprite already set, then grows to full size and applies
    /// the bag's level and experience.
    /// </summary>
    IEnumerator addItem(float timeScale = 1)
    {

        itemIcon.transform.localScale = Vector3.zero;
        Destroy(itemIconImage.sprite);
        itemIconImage.sprite = null;
        itemIconImage.sprite = Sprite.Create(MapDataLib.mdItemLib.item[itemId - 1].pic, new Rect(0, 0, 112, 112), new Vector2(0.5f, 0.5f));
        ShowOthers();
        for (float t = 0; t <= 0.5f * timeScale; t += Time.deltaTime)
        {
            itemIcon.transform.localScale = new Vector3(t * 2 / timeScale, t * 2 / timeScale, 1);
            yield return 0;
        }
        itemIcon.transform.localScale = new Vector3(1, 1, 1);
        ChangeValue();
    }

    /// <summary>
    /// Shrinks to zero, then clears the level text and sets the bar's target to 0.
    /// </summary>
    IEnumerator removeItem(float timeScale = 1)
    {
        for (float t = 0.5f * timeScale; t >= 0; t -= Time.deltaTime)
        {
            itemIcon.transform.localScale = new Vector3(t * 2 / timeScale, t * 2 / timeScale, 1);
            yield return 0;
        }
        itemIcon.transform.localScale = Vector3.zero;
        ChangeValue(0, 0);
    }

    /// <summary>
    /// Reads the level and experience at this icon's own position. An empty slot returns early and
    /// leaves the old values shown.
    /// </summary>
    public void ChangeValue()//用于变更当前道具id所带有的数值，无需传入参数
    {
        int thisItemOrderId = parentBag.GetItemOrderId(positionId);
        if (thisItemOrderId == 0)
        {
            return;
        }
        int newLv = parentBag.item[thisItemOrderId - 1].lv;
        int newProgress = parentBag.item[thisItemOrderId - 1].exp;
        ChangeValue(newLv, newProgress);
    }

    /// <summary>
    /// Reads the values from position pId, but ChangeLevel and ChangeProgress still take their
    /// colors from this icon's own position.
    /// </summary>
    public void ChangeValue(int pId)
    {
        int thisItemOrderId = parentBag.GetItemOrderId(pId);
        if (thisItemOrderId == 0)
        {
            return;
        }
        int newLv = parentBag.item[thisItemOrderId - 1].lv;
        int newProgress = parentBag.item[thisItemOrderId - 1].exp;
        ChangeValue(newLv, newProgress);
    }

    public void ChangeValue(int newLv, int newProgress)
    {
        ChangeLevel(newLv);
        ChangeProgress(newProgress);
    }
    /// <summary>
    /// A level of 0 blanks the text. Otherwise the text shows the number, and takes the item's
    /// numColor only when this position currently holds an item.
    /// </summary>
    public void ChangeLevel(int newLv)
    {
        lv = newLv;
        if (lv == 0)
        {
            lvStrText.text = "";
        }
        else
        {
            int curItemId = 0;

            int thisItemOrderId = parentBag.GetItemOrderId(positionId);
            if (thisItemOrderId > 0)
            {
                curItemId = parentBag.item[thisItemOrderId - 1].id;
                lvStrText.color = MapDataLib.mdItemLib.item[curItemId - 1].numColor;
            }

            lvStrText.text = lv.ToString();
        }
    }

    /// <summary>
    /// Sets the target and, when the slot has an item, the bar color. The actual movement starts
    /// next frame through CheckProgressChange.
    /// </summary>
    public void ChangeProgress(int newProgress)
    {
        progress = newProgress;
        int curItemId = 0;
        int thisItemOrderId = parentBag.GetItemOrderId(positionId);
        if (thisItemOrderId > 0)
        {
            curItemId = parentBag.item[thisItemOrderId - 1].id;
            progressBarImage.color = MapDataLib.mdItemLib.item[curItemId - 1].barColor;
        }
        isProgressAnimationStart = true;
    }

    public void StartSystemItemOutAnimation()//注意这个调用是从道具栏上发来的调用，而不是道具图标自身的调用
    {
        StartCoroutine("StartSystemItemOutAnimationCR");
    }

    /// <summary>
    /// Eases toward bagExitPosition for about one second, then snaps back to the origin and clears
    /// this slot's moving flag. The flag is only cleared once the loop finishes.
    /// </summary>
    IEnumerator StartSystemItemOutAnimationCR()
    {
        for (float t = 0; t <= 1.0f; t += Time.deltaTime)
        {
            itemIcon.transform.localPosition = Vector3.Lerp(itemIcon.transform.localPosition, bagExitPosition, Mathf.Min(1.0f, 10 * Time.deltaTime));
            yield return 0;
        }
        itemIcon.transform.localPosition = Vector3.zero;
        GameSlot.itemIconIsMoving[positionId - 1] = false;
    }

    public void StartSystemItemInAnimation()//注意这个调用是从道具栏上发来的调用，而不是道具图标自身的调用
    {
        StartCoroutine("StartSystemItemInAnimationCR");
    }

    /// <summary>
    /// Jumps to the exit point first, so the icon always slides in from there. It then eases home
    /// for about one second and clears the same moving flag.
    /// </summary>
    IEnumerator StartSystemItemInAnimationCR()
    {

        itemIcon.transform.localPosition = bagExitPosition;
        for (float t = 0; t <= 1.0f; t += Time.deltaTime)
        {
            itemIcon.transform.localPosition = Vector3.Lerp(itemIcon.transform.localPosition, Vector3.zero, Mathf.Min(1.0f, 10 * Time.deltaTime));
            yield return 0;
        }
        itemIcon.transform.localPosition = Vector3.zero;
        GameSlot.itemIconIsMoving[positionId - 1] = false;
    }

    public void HideIconAndOthers()
    {
        itemIcon.transform.localScale = Vector3.zero;
        HideOthers();
    }

    /// <summary>
    /// Shows only when an item is cached; an empty slot stays hidden together with its bars.
    /// </summary>
    public void ShowIconAndOthers()
    {
        if (itemId > 0)
        {
            itemIcon.transform.localScale = Vector3.one;
            ShowOthers();
        }
        else
        {
            HideIconAndOthers();
        }
    }

    void HideOthers()
    {
        progressBar.transform.localScale = Vector3.zero;
        lvStr.transform.localScale = Vector3.zero;
        generateProgressBar.transform.localScale = Vector3.zero;
    }
    /// <summary>
    /// The generation bar is set to full scale here, but UpdateGenerateBar resets it each frame in
    /// the playing scenes.
    /// </summary>
    void ShowOthers()
    {
        progressBar.transform.localScale = Vector3.one;
        lvStr.transform.localScale = Vector3.one;
        generateProgressBar.transform.localScale = Vector3.one;
    }
}
