/*
 * Runs a 4x4 grid of 16 item cells bound to a DataBag, either as the player's bag or as a shop
 * board. Start creates the cell icons and their positions, and InitDataBoard then binds each icon
 * unit to the bag and to this board and chooses the scene states that show or hide it.
 * InitDataBoard writes into the units Start created, so it must run after Start. Update must also
 * wait for InitDataBoard, because it reads dataBoard. In the playing, shop and countdown states,
 * Update shows or hides the board, refreshes changed cells, counts down cell cooldowns and drives
 * the protect, lock and drag hints.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public enum COItemBoardType { bag = 101, shop = 102 };


public class COItemBoard : MonoBehaviour
{
    [SerializeField] private GameObject bagCellBoardIconLayer;
    [SerializeField] private GameObject itemPrefab;
    /// <summary>
    /// Cell objects created in Start, indexed by positionId - 1.
    /// </summary>
    private GameObject[] itemList = new GameObject[16];
    /// <summary>
    /// Static, so it is shared by every board; each board shows its own putInProtect overlay while
    /// it is true.
    /// </summary>
    public static bool IsInPutInProtect;
    public bool isLockHintOn;

    public DataBag dataBoard;
    public ItemIconUnit[] itemIconUnitList = new ItemIconUnit[16];
    [SerializeField] private GameObject lockHint;
    [SerializeField] private GameObject putInProtect;

    [SerializeField] private GameObject boardback;
    private COItemBoardType boardType;
    public Vector3[] cellCenterPosition = new Vector3[16];
    [SerializeField] private GameObject cursor;
    private Image cursorImage;
    /// <summary>
    /// Per-cell seconds, counted down each frame until they drop to zero or below.
    /// </summary>
    public float[] newGenerateCD = new float[16];
    public int[] cellProtectType = new int[16];
    [SerializeField] private List<GameObject> autoForgeTitle = new List<GameObject>();
    [SerializeField] private List<GameObject> combineHint = new List<GameObject>();
    /// <summary>
    /// Filled only by InitDataBoard; in a state found in neither list, the board keeps its current
    /// scale.
    /// </summary>
    private List<SceneState> showSceneStateList = new List<SceneState>();
    private List<SceneState> hideSceneStateList = new List<SceneState>();

    public GameObject dragHint;
    private Image dragHintImage;
    public bool cancelDrag = false;
    private int preDragItemId = 0;
    /// <summary>
    /// x is the 1-based position of the dragged cell and y is the 1-based id of the dragged item; x
    /// = 0 means no drag is active.
    /// </summary>
    public Vector2Int dragHintId = Vector2Int.zero;
    public int combineCostPositionId = 0;

    /// <summary>
    /// Rebuilds the drag hint sprite from the item picture at index value - 1, destroying the old
    /// sprite first. The fixed 112x112 rect needs a picture at least that large.
    /// </summary>
    public int PreDragItemId
    {
        set
        {
            preDragItemId = value;
            Destroy(dragHintImage.sprite);
            dragHintImage.sprite = Sprite.Create(MapDataLib.mdItemLib.item[preDragItemId - 1].pic, new Rect(0, 0, 112, 112), new Vector2(0.5f, 0.5f));

        }
    }


    public Vector3 startDragCenterPosition;
    /// <summary>
    /// Maps a 1-based position, counted row by row from the top left, to a local point on a
    /// 120-unit grid. For example, id 6 gives column 2 and row 2, flipped to row 3, so the point is
    /// (-60, 60, 0). This matches the icon positions set in Start.
    /// </summary>
    public static Vector3 GetStartDragCenterPosition(int positionId)
    {
        int column = (positionId - 1) % 4 + 1;
        int row = Mathf.CeilToInt(positionId / 4f);
        int flippedRow = 5 - row;
        return new Vector3(-180 + (column - 1) * 120, -180 + (flippedRow - 1) * 120, 0);
    }

    public void InitDataBoard(DataBag db, COItemBoardType type = COItemBoardType.bag)
    {
        dataBoard = db;

        for (int k = 1; k <= 16; ++k)
        {
            // Links each icon unit back to the bag and to this board.
            itemIconUnitList[k - 1].parentBag = db;
            itemIconUnitList[k - 1].parentBoard = this;
        }
        boardType = type;
        // A shop board hides the lock hint, forge titles, combine hints and background by scaling
        // them to zero. It is visible only in abyss_shop_buy and hidden in abyss_shop_sell. The
        // lists are appended to and never cleared.
        if (type == COItemBoardType.shop)
        {

            lockHint.transform.localScale = Vector3.zero;
            for (int k = 1; k <= autoForgeTitle.Count; ++k)
            {
                autoForgeTitle[k - 1].transform.localScale = Vector3.zero;
            }
            for (int k = 1; k <= combineHint.Count; ++k)
            {
                combineHint[k - 1].transform.localScale = Vector3.zero;
            }
            boardback.transform.localScale = Vector3.zero;

            showSceneStateList.Add(SceneState.abyss_shop_buy);
            hideSceneStateList.Add(SceneState.abyss_shop_sell);
        }
        else if (type == COItemBoardType.bag)
        {
            showSceneStateList.Add(SceneState.abyss_shop_sell);
            showSceneStateList.Add(SceneState.playing);
            hideSceneStateList.Add(SceneState.abyss_shop_buy);
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        for (int i = 1; i <= 4; ++i)
        {
            for (int j = 1; j <= 4; ++j)
            {
                // Row i, column j; for example, i = 1, j = 1 gives (-180, 90). These centres sit
                // 30 units higher than the icon positions below.
                cellCenterPosition[(i - 1) * 4 + (j - 1)] = new Vector2(-180 + (j - 1) * 120, -150 + (3 - i) * 120);
            }
        }
        for (int k = 1; k <= 16; ++k)
        {
            itemList[k - 1] = GameObject.Instantiate(itemPrefab, bagCellBoardIconLayer.transform);
            int column = (k - 1) % 4 + 1;
            int row = Mathf.CeilToInt(k / 4f);
            itemList[k - 1].name = "item" + row + "-" + column;
            // For example, k = 1 gives (-180, 180) and k = 16 gives (180, -180).
            itemList[k - 1].transform.localPosition = new Vector3(-300 + column * 120, 300 - row * 120, 0);
            itemIconUnitList[k - 1] = itemList[k - 1].GetComponent<ItemIconUnit>();
            itemIconUnitList[k - 1].InitPositionId(k);
        }

        for (int k = 1; k <= 16; ++k)
        {
            newGenerateCD[k - 1] = 0;
            cellProtectType[k - 1] = 1;
        }
        // The cursor and drag hint start hidden. Their Image components are cached here because
        // the PreDragItemId setter and the cursor colour need them.
        cursor.transform.localScale = Vector3.zero;
        dragHint.transform.localScale = Vector3.zero;
        cursorImage = cursor.GetComponent<Image>();
        dragHintImage = dragHint.GetComponent<Image>();
    }

    // Update is called once per frame
    void Update()
    {
        // In any other state nothing runs, so visibility and hints freeze at their last values.
        // UpdateAbyssLockHint must come before LockHintDisplay so the flag it sets is applied in
        // the same frame.
        if (GameStatus.CurrentSceneState == SceneState.playing || GameStatus.CurrentSceneState == SceneState.playing_infopanel || GameStatus.CurrentSceneState == SceneState.abyss_shop_buy || GameStatus.CurrentSceneState == SceneState.abyss_shop_sell || GameStatus.CurrentSceneState == SceneState.abyss_start_count_down)
        {
            UpdateBoardCanvasShow();
            CheckBoardChanged();
            UpdateCellNewGenerateCD();
            UpdatePutInProtect();
            UpdateAbyssLockHint();
            LockHintDisplay();
            UpdateDragHint();
        }
    }

    void UpdateDragHint()
    {
        // cancelDrag is a one-shot request that is cleared here. It restores the source cell's
        // icon and resets dragHintId, so the block below is skipped in the same frame.
        if(cancelDrag==true)
        {
            if(dragHintId.x>0)
            {
                dragHint.transform.localScale = Vector3.zero;
                itemIconUnitList[dragHintId.x-1].ShowIconAndOthers();
                dragHintId = new Vector2Int(0, 0);
            }
            cancelDrag = false;
        }

        if(dragHintId.x>0 && dragHintId.y>0)
        {
            itemIconUnitList[dragHintId.x - 1].HideIconAndOthers();
            dragHint.transform.localScale = Vector3.one;
            // The sprite is rebuilt only when the dragged item changes, not on every frame of the
            // drag.
            if(dragHintId.y!=preDragItemId)
            {
                PreDragItemId = dragHintId.y;
            }
        }
    }

    private void UpdateBoardCanvasShow()
    {
        if (showSceneStateList.Contains(GameStatus.CurrentSceneState))
        {
            // The threshold checks write the scale only when it actually needs to change.
            if (transform.localScale.x < 0.99f)
            {
                transform.localScale = Vector3.one;
            }
        }
        else if (hideSceneStateList.Contains(GameStatus.CurrentSceneState))
        {
            if (transform.localScale.x > 0.01f)
            {
                transform.localScale = Vector3.zero;
            }
        }
    }

    private void UpdateCursorShow()
    {
        if (COMsgbox.IsMsgBoxOn)
        {
            cursor.transform.localScale = Vector3.zero;
            return;
        }

        if (showSceneStateList.Contains(GameStatus.CurrentSceneState))
        {

            // The chosen position is read from the shop for both board types, and only ids 1 to 16
            // place the cursor.
            if (GameSlot.shop.currentChoosedPositionId >= 1 && GameSlot.shop.currentChoosedPositionId <= 16)
            {
                if (cursor.transform.localScale.x < 0.99f)
                {
                    cursor.transform.localScale = Vector3.one;
                    // The cursor is placed 90 units above the cell centre, and only when it
                    // becomes visible. While it stays shown, a new selection does not move it.
                    cursor.transform.localPosition = cellCenterPosition[GameSlot.shop.currentChoosedPositionId - 1] + new Vector3(0, 90, 0);
                }
            }
            else
            {
                cursor.transform.localScale = Vector3.zero;
            }
        }
        else if (hideSceneStateList.Contains(GameStatus.CurrentSceneState))
        {
            if (cursor.transform.localScale.x > 0.01f)
            {
                cursor.transform.localScale = Vector3.zero;
            }
        }

        UpdateCursorColor();
    }

    private void UpdateCursorColor()
    {
        if (cursor.transform.localScale.x > 0.99f)
        {
            // Each colour channel follows cos(Time.time * 8) with phase offsets of 8 and 16
            // radians, at a fixed alpha of 0.25.
            cursorImage.color = new Color(Mathf.Cos(Time.time * 8), Mathf.Cos(Time.time * 8 + 8f), Mathf.Cos(Time.time * 8 + 16f), 0.25f);
        }
    }

    private void UpdateAbyssLockHint()
    {
        if (boardType == COItemBoardType.bag)
        {
            if (GameStatus.CurrentSceneState == SceneState.abyss_start_count_down)
            {
                isLockHintOn = true;
                return;
            }
            else if (GameStatus.CurrentPlayMode == PlayMode.abyss)
            {
                isLockHintOn = false;
                return;
            }
            else if (GameStatus.CurrentPlayMode == PlayMode.none)
            {
                // Outside abyss play, the lock hint is on only when every function is locked.
                if (GameSlot.current_mss.functionOpenState == MapStory.lockAllFunctionNum)
                {
                    isLockHintOn = true;
                }
                else
                {
                    isLockHintOn = false;
                }
            }
        }
        else if (boardType == COItemBoardType.shop)
        {
            isLockHintOn = false;
        }
    }

    private void LockHintDisplay()
    {
        if (isLockHintOn == true)
        {
            lockHint.transform.localScale = Vector3.one;
        }
        else
        {
            lockHint.transform.localScale = Vector3.zero;
        }
    }

    private void UpdatePutInProtect()
    {
        if (IsInPutInProtect == true)
        {
            putInProtect.transform.localScale = Vector3.one;
        }
        else
        {
            putInProtect.transform.localScale = Vector3.zero;
        }
    }

    private void UpdateCellNewGenerateCD()
    {
        for (int k = 1; k <= 16; ++k)
        {
            // Decrements stop once a value reaches zero or below, so the final value can be
            // slightly negative.
            if (newGenerateCD[k - 1] > 0)
            {
                newGenerateCD[k - 1] -= Time.deltaTime;
            }
        }
    }

    public void CheckBoardChanged()
    {
        CheckBoardItemChanged();
    }

    private void CheckBoardItemChanged()
    {
        for (int i = 1; i <= 16; ++i)
        {
            // boardHasChanged is the bag's per-cell dirty flag. Clearing it after the refresh
            // means each change redraws its cell once.
            if (dataBoard.boardHasChanged[i - 1])
            {
                itemIconUnitList[i - 1].UpdateItemId(0.5f);
                dataBoard.boardHasChanged[i - 1] = false;
            }
        }
    }

    /// <summary>
    /// Refreshes all 16 cells whatever the dirty flags say, and leaves the flags untouched.
    /// </summary>
    public void UpdateItemCell()
    {
        for (int i = 1; i <= 16; ++i)
        {
            itemIconUnitList[i - 1].ForceUpdateItemId(1f);
        }
    }
}
