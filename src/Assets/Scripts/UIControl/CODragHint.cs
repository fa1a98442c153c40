/*
 * Shows drag hints while the left mouse button drags an item out of the panel slot in
 * COPanelList.startPositionId. On the press frame it sets the label texts. In abyss mode it also
 * rebuilds the two icon sprites from fixed entries of the item library, chosen by the dragged
 * item's category. On the held frames that follow, it scales the dragHintBack objects to show,
 * hide or enlarge each target, using the pointer position and COPanelList.endPositionId. Releasing
 * the left button or holding the right one hides every hint back, and nothing runs outside the
 * playing scene state.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CODragHint : MonoBehaviour
{
    /// <summary>
    /// Entry n is the backing object scaled to show, hide or enlarge label n. Start expects at
    /// least as many entries here as in dragHint, and CheckDragHint indexes entries 0 to 3, so four
    /// are needed.
    /// </summary>
    [SerializeField]
    private List<GameObject> dragHintBack = new List<GameObject>();
    [SerializeField]
    private List<GameObject> dragHint = new List<GameObject>();
    /// <summary>
    /// Filled in Start from dragHint in the same order. Entries 2 and 3 get their text on the press
    /// frame, and entries 0 and 1 get theirs on held frames in abyss mode.
    /// </summary>
    private List<Text> dragHintText = new List<Text>();
    [SerializeField]
    private List<GameObject> selfHintIcon = new List<GameObject>();//討伐地城自己拖東西範圍提示用
    /// <summary>
    /// Image components of selfHintIcon in the same order; the press handler writes entries 0 and
    /// 1, so at least two icons are required.
    /// </summary>
    private List<Image> selfHintIconImage = new List<Image>();
    /// <summary>
    /// Caches the Text and Image components once and collapses each hint back paired with a label
    /// to scale zero, so nothing shows before the first drag.
    /// </summary>
    private void Start()
    {
        for (int i = 1; i <= dragHint.Count; i++)
        {
            dragHintText.Add(dragHint[i - 1].GetComponent<Text>());
            dragHintBack[i - 1].transform.localScale = Vector3.zero;
        }
        for (int i = 1; i <= selfHintIcon.Count; i++)
        {
            selfHintIconImage.Add(selfHintIcon[i - 1].GetComponent<Image>());
        }
    }

    /// <summary>
    /// Outside the playing state the backs keep whatever scale they last had.
    /// </summary>
    private void Update()
    {
        if (GameStatus.CurrentSceneState == SceneState.playing)
            CheckDragHint();
    }
  
    /// <summary>
    /// The press, held and release branches form one else-if chain, so on the press frame only
    /// texts and sprites change and scales are first set on the next frame. The right-button check
    /// after the chain runs every frame and overrides whatever the chain did.
    /// </summary>
    private void CheckDragHint()
    {
        if (Input.GetMouseButtonDown(0))
        {
            if (GameStatus.CurrentPlayMode == PlayMode.abyss)
            {
                if (COPanelList.startPositionId > 0)
                {
                    // Item ids are 1-based indexes into mdItemLib.item, which is why 0 is excluded
                    // before item[itemId - 1] is read.
                    int itemId = GameSlot.dataBag.GetItemId(COPanelList.startPositionId);
                    if (itemId > 0)
                    {
                        if (MapDataLib.mdItemLib.item[itemId - 1].IsFoodOrPotion)
                        {
                            // Old sprites are destroyed before new ones are made, since each press
                            // builds fresh Sprite objects that would otherwise accumulate. The
                            // rect takes a 112 by 112 area from the texture origin with a centred
                            // pivot, so each source picture must be at least that size.
                            Destroy(selfHintIconImage[0].sprite);
                            Destroy(selfHintIconImage[1].sprite);
                            selfHintIconImage[0].sprite = Sprite.Create(MapDataLib.mdItemLib.item[9].pic, new Rect(0, 0, 112, 112), new Vector2(0.5f, 0.5f));
                            selfHintIconImage[1].sprite = Sprite.Create(MapDataLib.mdItemLib.item[9].pic, new Rect(0, 0, 112, 112), new Vector2(0.5f, 0.5f));

                        }
                        else if (MapDataLib.mdItemLib.item[itemId - 1].IsArrowBag || MapDataLib.mdItemLib.item[itemId - 1].IsStoneItem || MapDataLib.mdItemLib.item[itemId - 1].IsPoisonItem)
                        {
                            Destroy(selfHintIconImage[0].sprite);
                            Destroy(selfHintIconImage[1].sprite);
                            selfHintIconImage[0].sprite = Sprite.Create(MapDataLib.mdItemLib.item[16].pic, new Rect(0, 0, 112, 112), new Vector2(0.5f, 0.5f));
                            selfHintIconImage[1].sprite = Sprite.Create(MapDataLib.mdItemLib.item[20].pic, new Rect(0, 0, 112, 112), new Vector2(0.5f, 0.5f));
                        }
                        else if (MapDataLib.mdItemLib.item[itemId - 1].IsEquipment)
                        {
                            Destroy(selfHintIconImage[0].sprite);
                            Destroy(selfHintIconImage[1].sprite);
                            selfHintIconImage[0].sprite = Sprite.Create(MapDataLib.mdItemLib.item[24].pic, new Rect(0, 0, 112, 112), new Vector2(0.5f, 0.5f));
                            // Weapon types 1 and 2 take entry 20's picture for the second icon;
                            // any other equipment repeats entry 24's picture from the first icon.
                            if (MapDataLib.mdItemLib.item[itemId - 1].WeaponTypeInt == 1 || MapDataLib.mdItemLib.item[itemId - 1].WeaponTypeInt == 2)
                                selfHintIconImage[1].sprite = Sprite.Create(MapDataLib.mdItemLib.item[20].pic, new Rect(0, 0, 112, 112), new Vector2(0.5f, 0.5f));
                            else
                                selfHintIconImage[1].sprite = Sprite.Create(MapDataLib.mdItemLib.item[24].pic, new Rect(0, 0, 112, 112), new Vector2(0.5f, 0.5f));

                        }
                        // Runs for any item in the slot, including one that matched no category
                        // above, whose icons keep the sprites from the previous press.
                        dragHintText[2].text = SentenceBank.GetStr("abyss_drag_hint_throw_out", "", "");
                        dragHintText[3].text = SentenceBank.GetStr("abyss_drag_hint_throw_out", "", "");
                    }
                }
            }
            else if (GameStatus.CurrentPlayMode == PlayMode.normal)
            {
                if (COPanelList.startPositionId > 0)
                {
                    int itemId = GameSlot.dataBag.GetItemId(COPanelList.startPositionId);
                    if (itemId > 0)
                    {
                        // Normal mode only sets labels 2 and 3 here; GameSlot.IsOpenThrow in the
                        // held branch decides whether they show.
                        dragHintText[2].text = SentenceBank.GetStr("abyss_drag_hint_throw_out", "", "");
                        dragHintText[3].text = SentenceBank.GetStr("abyss_drag_hint_throw_out", "", "");
                    }
                }
            }
        }
        else if (Input.GetMouseButton(0) && COPanelList.hasClickDown)
        {
            if (GameStatus.CurrentPlayMode == PlayMode.abyss)
            {
                // Abyss mode never uses the fourth back, so it is hidden on every held frame.
                dragHintBack[3].transform.localScale = Vector3.zero;
                if (COPanelList.startPositionId > 0)
                {
                    int itemId = GameSlot.dataBag.GetItemId(COPanelList.startPositionId);
                    if (itemId > 0)
                    {
                        // Backs 0 to 2 start at normal size and are then hidden or enlarged.
                        // isAvailable records whether the item fell into one of the three
                        // categories that use backs 0 and 1.
                        bool isAvailable = true;
                        dragHintBack[0].transform.localScale = Vector3.one;
                        dragHintBack[1].transform.localScale = Vector3.one;
                        dragHintBack[2].transform.localScale = Vector3.one;
                        if (MapDataLib.mdItemLib.item[itemId - 1].IsFoodOrPotion)
                        {
                            dragHintText[0].text = SentenceBank.GetStr("abyss_drag_hint_use", "", "");
                            dragHintText[1].text = SentenceBank.GetStr("abyss_drag_hint_throw_enemy", "", "");
                        }
                        else if (MapDataLib.mdItemLib.item[itemId - 1].IsArrowBag || MapDataLib.mdItemLib.item[itemId - 1].IsStoneItem || MapDataLib.mdItemLib.item[itemId - 1].IsPoisonItem)
                        {
                            dragHintText[0].text = SentenceBank.GetStr("abyss_drag_hint_throw_self", "", "");
                            dragHintText[1].text = SentenceBank.GetStr("abyss_drag_hint_throw_enemy", "", "");
                        }
                        else if (MapDataLib.mdItemLib.item[itemId - 1].IsEquipment)
                        {
                            dragHintText[0].text = SentenceBank.GetStr("abyss_drag_hint_equip", "", "");
                            dragHintText[1].text = SentenceBank.GetStr("abyss_drag_hint_throw_enemy", "", "");
                        }
                        else
                        {
                            // Items in none of the categories keep only back 2 visible.
                            isAvailable = false;
                            dragHintBack[0].transform.localScale = Vector3.zero;
                            dragHintBack[1].transform.localScale = Vector3.zero;
                        }

                        // Enlargement by pointer position happens only when endPositionId is 0;
                        // otherwise visible backs stay at scale one. Example for a food item:
                        // pointer at (100, 600) fails y < 480 and meets x < 270, so back 0 grows
                        // to 1.5 while backs 1 and 2 stay at 1.
                        if (COPanelList.endPositionId == 0)
                        {
                            if (isAvailable)
                            {
                                if (Input.mousePosition.y < 480)//down area
                                {
                                    dragHintBack[0].transform.localScale = new Vector3(1, 1);
                                    dragHintBack[1].transform.localScale = new Vector3(1, 1);
                                    dragHintBack[2].transform.localScale = new Vector3(1.5f, 1.5f);
                                }
                                else if (Input.mousePosition.x < 270)
                                {
                                    dragHintBack[0].transform.localScale = new Vector3(1.5f, 1.5f);
                                    dragHintBack[1].transform.localScale = new Vector3(1, 1);
                                    dragHintBack[2].transform.localScale = new Vector3(1, 1);
                                }
                                else
                                {
                                    dragHintBack[0].transform.localScale = new Vector3(1, 1);
                                    dragHintBack[1].transform.localScale = new Vector3(1.5f, 1.5f);
                                    dragHintBack[2].transform.localScale = new Vector3(1, 1);
                                }
                            }
                            else
                            {
                                // Without the two choices only back 2 can grow, and at y 480 or
                                // above it stays at scale one.
                                if (Input.mousePosition.y < 480)//down area
                                {
                                    dragHintBack[2].transform.localScale = new Vector3(1.5f, 1.5f);
                                }
                            }
                        }
                        // Applied last, so a positive monsterWaitCD hides back 1 even when the
                        // pointer check just enlarged it.
                        if (GameSlot.dataBag.monsterWaitCD > 0f)
                        {
                            dragHintBack[1].transform.localScale = Vector3.zero;
                        }
                    }
                    else
                    {
                        // A slot holding no item hides all three abyss backs, as does a start slot
                        // id of 0 or less below.
                        dragHintBack[0].transform.localScale = Vector3.zero;
                        dragHintBack[1].transform.localScale = Vector3.zero;
                        dragHintBack[2].transform.localScale = Vector3.zero;
                    }
                }
                else
                {
                    dragHintBack[0].transform.localScale = Vector3.zero;
                    dragHintBack[1].transform.localScale = Vector3.zero;
                    dragHintBack[2].transform.localScale = Vector3.zero;
                }
            }
            else if (GameStatus.CurrentPlayMode == PlayMode.normal)
            {
                // Normal mode never uses backs 0 and 1. With IsOpenThrow set, backs 2 and 3 show
                // and the one on the pointer's side of y 480 grows to 1.5; both stay at 1 when
                // endPositionId is not 0.
                if (GameSlot.IsOpenThrow)
                {
                    dragHintBack[0].transform.localScale = Vector3.zero;
                    dragHintBack[1].transform.localScale = Vector3.zero;
                    dragHintBack[2].transform.localScale = Vector3.one;
                    dragHintBack[3].transform.localScale = Vector3.one;
                    if (COPanelList.endPositionId == 0)
                    {
                        if (Input.mousePosition.y < 480)//down area
                        {
                            dragHintBack[2].transform.localScale = new Vector3(1.5f, 1.5f);
                            dragHintBack[3].transform.localScale = new Vector3(1, 1);
                        }
                        else
                        {
                            dragHintBack[2].transform.localScale = new Vector3(1, 1);
                            dragHintBack[3].transform.localScale = new Vector3(1.5f, 1.5f);
                        }
                    }
                }
                else
                {
                    dragHintBack[0].transform.localScale = Vector3.zero;
                    dragHintBack[1].transform.localScale = Vector3.zero;
                    dragHintBack[2].transform.localScale = Vector3.zero;
                    dragHintBack[3].transform.localScale = Vector3.zero;
                }
            }
            else
            {
                // Any other play mode hides all four backs while dragging.
                dragHintBack[0].transform.localScale = Vector3.zero;
                dragHintBack[1].transform.localScale = Vector3.zero;
                dragHintBack[2].transform.localScale = Vector3.zero;
                dragHintBack[3].transform.localScale = Vector3.zero;
            }
        }
        else if (Input.GetMouseButtonUp(0))
        {
            // Release hides every entry of dragHintBack, not only the four indexed above.
            for (int i = 1; i <= dragHintBack.Count; i++)
            {
                dragHintBack[i - 1].transform.localScale = Vector3.zero;
            }
        }
        // Outside the else-if chain, so holding the right button hides every back each frame, even
        // in the middle of a drag.
        if (Input.GetMouseButton(1))
        {
            for (int i = 1; i <= dragHintBack.Count; i++)
            {
                dragHintBack[i - 1].transform.localScale = Vector3.zero;
            }
        }
    }
}
