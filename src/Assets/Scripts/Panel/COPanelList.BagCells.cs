/*
 * Turns mouse input over a 4×4 bag grid (screen pixels x 30–510, y 150–630, cells 120 pixels
 * square) into item actions: clicking, moving, combining, copying with item 8, and throwing items
 * out of the grid. Three helpers map a pointer position to a cell number from 1 to 16, to a half
 * of a cell, or to an offset from the cell's centre. CheckBagCellClick reads Unity's per-frame
 * mouse button state, so it must run once per frame. It carries one gesture from press through
 * hold to release in the shared fields hasClickDown, hasDrag, startPosition, endPosition,
 * startPositionId and endPositionId. While the button is held, it drives two hint panels:
 * dragHintBack[0] holds combine, copy and choose texts, and dragHintBack[1] holds feed and move
 * texts.
 */
using UnityEngine;

public partial class COPanelList : MonoBehaviour
{
    /// <summary>
    /// Returns 0 outside the grid, otherwise 1 or 2 depending on the vertical position inside the
    /// cell under the pointer; the value is used as the drop side for combining.
    /// </summary>
    private int GetUpOrDown(Vector3 cp)
    {
        var result = 0;
        // These are the same strict bounds as the other helpers, so a pointer exactly on the
        // grid's outer edge counts as outside.
        if (cp.x > 30f && cp.x < 510f && cp.y > 150f && cp.y < 630f)
        {
            // Gives the rounded y distance above the lower edge of the cell row, from 0 to 119;
            // for example y = 290 gives (290 - 150) % 120 = 20.
            var yInCell = ((Mathf.RoundToInt(cp.y) - 150) % 120);

            // Distances of exactly 0 or 119 match neither range, so a pointer on a horizontal cell
            // border returns 0, which later hides both combine hints.
            if (yInCell >= 1 && yInCell <= 60)
                result = 2; //up
            else if (yInCell >= 61 && yInCell <= 118) result = 1; //down
            return result;
        }

        return 0;
    }

    /// <summary>
    /// Maps a screen position to a cell number from 1 to 16, counted left to right and then top to
    /// bottom, or 0 when the position is outside the grid; callers treat any value above 0 as
    /// "inside the grid".
    /// </summary>
    private int GetCellClickPosition(Vector3 cp)
    {
        //第i行第j列 应等于 4*(i-1)+j;
        //i=Ceil(y/120)
        //j=Ceil(x/120)
        if (cp.x > 30f && cp.x < 510f && cp.y > 150f && cp.y < 630f)
        {
            // Despite its name, i is the column (1 to 4) taken from x; a position exactly on a
            // border such as x = 150 gives ceil(1) = 1 and so belongs to the left cell.
            var i = Mathf.CeilToInt((cp.x - 30f) / 120f);
            var j = Mathf.CeilToInt((cp.y - 150f) / 120f);
            // The raw row from y counts upward from the bottom, because Unity mouse coordinates
            // start at the lower left; 5 - j turns it into a row counted from the top.
            j = 5 - j;
            // For example x = 100, y = 600 gives column ceil(70/120) = 1 and raw row ceil(450/120)
            // = 4, flipped to 1, so the result is cell 1; x = 500, y = 160 gives column 4, row 4,
            // cell 16.
            return (j - 1) * 4 + i;
        }

        return 0;
    }

    /// <summary>
    /// Returns the pointer's offset from the centre of the cell under it, with each axis from -60
    /// to 59, or the zero vector outside the grid.
    /// </summary>
    private Vector3 GetCellClickPositionMod(Vector3 cp)
    {
        //第i行第j列 应等于 4*(i-1)+j;
        //i=Ceil(y/120)
        //j=Ceil(x/120)
        if (cp.x > 30f && cp.x < 510f && cp.y > 150f && cp.y < 630f)
        {
            // For example x = 100 gives (100 - 30) % 120 - 60 = 10, which is 10 pixels right of
            // the centre of column 1.
            var x = (Mathf.CeilToInt(cp.x) - 30) % 120 - 60;
            var y = (Mathf.CeilToInt(cp.y) - 150) % 120 - 60;
            return new Vector3(x, y, 0);
        }

        return new Vector3(0, 0, 0);
    }

    /// <summary>
    /// Handles one frame of the bag gesture. A press records the start cell, holding the button
    /// updates the drag hint, and releasing performs the action the hint showed. Releasing inside
    /// the grid acts on a cell, and releasing outside the grid throws the item.
    /// </summary>
    private void CheckBagCellClick()
    {
        // No input is handled while the scene isn't playing, a message box is open, speed skip is
        // on, or the current sentence hides the panel.
        if (GameStatus.CurrentSceneState == SceneState.playing && !COMsgbox.IsMsgBoxOn && !GameSlot.IsInSpeedSkip &&
            !GameSlot.IsCurrentSentenceHidePanel)
        {
            // A press only starts a gesture inside the grid; a press elsewhere leaves hasClickDown
            // false, so the hold and release branches below do nothing for it.
            if (Input.GetMouseButtonDown(0))
            {
                // hasDrag is reset here and only set again by the hold branch, so the release can
                // tell a plain click from a drag that came back near its start.
                if (GetCellClickPosition(Input.mousePosition) > 0) //in a valid area
                {
                    hasClickDown = true;
                    hasDrag = false;
                    startPosition = Input.mousePosition;
                    endPosition = Input.mousePosition;
                    // startPositionId stays fixed for the whole drag and is what the hold and
                    // release branches read the dragged item from.
                    startPositionId = GetCellClickPosition(Input.mousePosition);
                    if (startPositionId > 0)
                    {
                        // An order id above 0 means the cell holds an item, and item[orderId - 1]
                        // is that item's entry in the bag list; 0 means the cell is empty.
                        var orderId = GameSlot.dataBag.GetItemOrderId(startPositionId);
                        if (orderId > 0)
                        {
                            // Combine previews are built once at press time; the hold branch later
                            // reads previewCombineResult.level from the target item instead of
                            // computing it every frame.
                            GameSlot.dataBag.GeneratePreviewCombineInfo(orderId);
                            bagCellBoardCanvas.PreDragItemId = GameSlot.dataBag.GetItemId(startPositionId);
                            // The dragged item's drawn centre is stored so the hint can follow the
                            // pointer as that centre plus the pointer's offset from the press
                            // point.
                            bagCellBoardCanvas.startDragCenterPosition =
                                COItemBoard.GetStartDragCenterPosition(startPositionId);
                        }
                    }
                }
            }
            else if (Input.GetMouseButton(0) && hasClickDown)
            {
                // endPosition is updated further down only while the pointer is inside the grid,
                // so here it still holds the last in-grid position; once the pointer leaves the
                // grid the hint stops moving.
                var nowDragCenterPosition =
                    bagCellBoardCanvas.startDragCenterPosition + endPosition - startPosition;
                bagCellBoardCanvas.dragHint.transform.localPosition = nowDragCenterPosition;
                // Outside the grid the else branch below turns the hint back to the start cell's
                // own item and clears endPositionId, so moving out and releasing throws instead of
                // combining.
                if (GetCellClickPosition(Input.mousePosition) > 0) //is dragging, not cancle drag from left button
                {
                    endPosition = Input.mousePosition;
                    endPositionId = GetCellClickPosition(Input.mousePosition);
                    // dropSide is 0, 1 or 2 from GetUpOrDown and only affects the hint in the
                    // stable combine mode with advanced combining open.
                    var dropSide = GetUpOrDown(Input.mousePosition);
                    var dragFromId = GameSlot.dataBag.GetItemId(startPositionId);
                    var placeDragToId = GameSlot.dataBag.GetItemId(endPositionId);
                    // orderIdNow is the target cell's bag index plus one; it is only used to index
                    // item[] when the target holds an item.
                    var orderIdNow = GameSlot.dataBag.GetItemOrderId(endPositionId);
                    // If the start cell is empty (dragFromId 0), both hints are hidden for the
                    // whole hold.
                    if (dragFromId > 0)
                    {
                        // A move counts as a drag only after more than 30 pixels and on a
                        // different cell; a short wobble or a return to the start cell shows the
                        // "choosing" hint instead.
                        if (Vector3.Distance(startPosition, endPosition) > 30f && startPositionId != endPositionId)
                        {
                            // hasDrag stays true until the next press, even if the pointer later
                            // comes back to the start cell, which stops a release there from
                            // opening the info panel.
                            hasDrag = true;
                            // An occupied target leads to copy or combine hints; an empty target
                            // leads to the move hint further down.
                            if (placeDragToId > 0)
                            {
                                // levelTo is the level the preview, built at press time, gives for
                                // the target item; it fills the "$n" placeholder in both hint
                                // texts.
                                var levelTo = GameSlot.dataBag.item[orderIdNow - 1].previewCombineResult.level;
                                var energyStr = SentenceBank.GetStr("feed_exp", "");
                                var levelStr = SentenceBank.GetStr("to_lv", "$n", levelTo);
                                // combResult.c is the item id the pair would combine into, and
                                // combResult.hintType picks the label for the combine hint.
                                CombineRule combResult = MapDataLib.mdItemLib.GetNewItemId(dragFromId, placeDragToId);
                                var newItemId = combResult.c;
                                var needFurtherCheck = false;
                                // needFurtherCheck marks dragging an item with id above 9 onto one
                                // with id 9 or below; in that case only the feed hint is shown
                                // when advanced combining is open.
                                if (placeDragToId <= 9 && dragFromId > 9)
                                    needFurtherCheck = true;
                                // dragHintId.y tells the canvas which item to show: the target's
                                // own id for the copy tool or the special case, otherwise the id
                                // the combination would produce.
                                if (dragFromId == 8 && placeDragToId != 8)
                                    bagCellBoardCanvas.dragHintId = new Vector2Int(startPositionId, placeDragToId);
                                else if (needFurtherCheck)
                                    bagCellBoardCanvas.dragHintId = new Vector2Int(startPositionId, placeDragToId);
                                else
                                    bagCellBoardCanvas.dragHintId = new Vector2Int(startPositionId, newItemId);
                                // Item 8, which the release code calls the combine tool, dropped
                                // on a different item gives a copy hint instead of a combine hint,
                                // whether or not combining is open.
                                if (dragFromId == 8 && placeDragToId != 8)
                                {
                                    // Only targets whose library entry has isLive == 0 can be
                                    // copied; for live targets neither hint is set here, so the
                                    // hints keep their state from the previous frame.
                                    if (MapDataLib.mdItemLib.item[placeDragToId - 1].isLive == 0
                                    )
                                    {
                                        dragHintBack[0].transform.localPosition =
                                            nowDragCenterPosition + new Vector3(0, 100f, 0);
                                        dragHintText[0].text = SentenceBank.GetStr("copy") +
                                                               MapDataLib.mdItemLib.item[placeDragToId - 1].name;
                                        // Scaling a hint to zero is how it is hidden; the two
                                        // panels are shown or hidden together through their scales
                                        // on every branch.
                                        dragHintBack[0].transform.localScale = Vector3.one;
                                        dragHintBack[1].transform.localScale = Vector3.zero;
                                    }
                                }
                                else if (GameSlot.IsOpenCombine)
                                {
                                    // combineHint joins a label chosen by the hint type, the
                                    // target level and the result item's name; feedHint puts the
                                    // energy text and the level text on two lines.
                                    var targetItemName = SentenceBank.GetStr(combResult.hintType.ToString()) +
                                                         SentenceBank.GetStr("lv_n", "$n", levelTo);
                                    var targetName = MapDataLib.mdItemLib.item[newItemId - 1].name;
                                    var combineHint = targetItemName + targetName;
                                    var feedHint = energyStr + "\n" + levelStr;
                                    // If combining would produce a different item, a combine hint
                                    // is possible; if the result equals the target, the drop can
                                    // only feed it, so only the feed hint is shown.
                                    if (newItemId != placeDragToId)
                                    {
                                        if (GameSlot.IsOpenAdvanceCombine)
                                        {
                                            // When needFurtherCheck is set, the feed hint wins
                                            // here regardless of combine mode, and dragHintId
                                            // keeps the target id set above.
                                            if (needFurtherCheck)
                                            {
                                                dragHintBack[0].transform.localScale = Vector3.zero;
                                                dragHintBack[1].transform.localScale = Vector3.one;
                                                dragHintBack[1].transform.localPosition =
                                                    nowDragCenterPosition + new Vector3(0, 100f, 0);
                                                dragHintText[1].text = feedHint;
                                            }
                                            else if (GameStatus.currentCombineMode == CombineBtnMode.stable)
                                            {
                                                // In stable mode both hints are shown, and the
                                                // pointer's half of the cell decides which one is
                                                // enlarged and follows the pointer; this matches the
                                                // dropSide the release passes to CombineTwoItem.
                                                if (dropSide == 1 || dropSide == 2)
                                                {
                                                    dragHintText[0].text = combineHint;
                                                    dragHintText[1].text = feedHint;
                                                    // With dropSide 1 the combine hint is shown at 1.2
                                                    // scale above the pointer, the feed hint at 0.8
                                                    // scale is parked over the target cell, and the
                                                    // shown item becomes the combine result.
                                                    if (dropSide == 1)
                                                    {
                                                        dragHintBack[0].transform.localPosition =
                                                            nowDragCenterPosition + new Vector3(0, 100f, 0);
                                                        // Cell-anchored position: x = -180 + column * 120
                                                        // and y = 270 - row * 120, with column = (id - 1) %
                                                        // 4 and row = ceil(id / 4); for example cell 6 gives
                                                        // column 1, row 2, and (-60, 30).
                                                        dragHintBack[1].transform.localPosition =
                                                            new Vector3(-180f + (endPositionId - 1) % 4 * 120f,
                                                                270f - Mathf.CeilToInt(endPositionId / 4f) * 120f, 0);
                                                        dragHintBack[0].transform.localScale = Vector3.one * 1.2f;
                                                        dragHintBack[1].transform.localScale = Vector3.one * 0.8f;
                                                        bagCellBoardCanvas.dragHintId =
                                                            new Vector2Int(startPositionId, newItemId);
                                                    }
                                                    else if (dropSide == 2)
                                                    {
                                                        // Same column formula, but the base is 330 instead
                                                        // of 270, so the parked combine hint sits 60 units
                                                        // higher than the parked feed hint would; for cell 6
                                                        // that is (-60, 90).
                                                        dragHintBack[0].transform.localPosition
                                                            = new Vector3(-180f + (endPositionId - 1) % 4 * 120f,
                                                                330f - Mathf.CeilToInt(endPositionId / 4f) * 120f, 0);
                                                        dragHintBack[1].transform.localPosition =
                                                            nowDragCenterPosition + new Vector3(0, 100f, 0);
                                                        dragHintBack[0].transform.localScale = Vector3.one * 0.8f;
                                                        dragHintBack[1].transform.localScale = Vector3.one * 1.2f;
                                                        bagCellBoardCanvas.dragHintId =
                                                            new Vector2Int(startPositionId, placeDragToId);
                                                    }
                                                }
                                                else
                                                {
                                                    // dropSide 0 means the pointer is on a horizontal
                                                    // cell border, so in stable mode neither hint is
                                                    // shown until it moves into a half.
                                                    dragHintBack[0].transform.localScale = Vector3.zero;
                                                    dragHintBack[1].transform.localScale = Vector3.zero;
                                                }
                                            }
                                            else if (GameStatus.currentCombineMode == CombineBtnMode.combine_first)
                                            {
                                                // In combine_first mode only the combine hint is
                                                // shown, and dragHintId keeps the combine result id
                                                // set above.
                                                dragHintBack[0].transform.localPosition =
                                                    nowDragCenterPosition + new Vector3(0, 100f, 0);
                                                dragHintText[0].text = combineHint;
                                                dragHintBack[0].transform.localScale = Vector3.one;
                                                dragHintBack[1].transform.localScale = Vector3.zero;
                                            }
                                            else if (GameStatus.currentCombineMode == CombineBtnMode.feed_first)
                                            {
                                                // In feed_first mode only the feed hint is shown,
                                                // and the shown item is switched back to the
                                                // target's own id.
                                                dragHintBack[0].transform.localScale = Vector3.zero;
                                                dragHintBack[1].transform.localScale = Vector3.one;
                                                dragHintBack[1].transform.localPosition =
                                                    nowDragCenterPosition + new Vector3(0, 100f, 0);
                                                dragHintText[1].text = feedHint;
                                                bagCellBoardCanvas.dragHintId =
                                                    new Vector2Int(startPositionId, placeDragToId);
                                            }
                                        }
                                        else
                                        {
                                            // Without advanced combining, the rule's own hint type
                                            // decides: a combine rule shows the combine hint, and
                                            // any other type shows the feed hint.
                                            if (combResult.hintType == CombineHintType.combine)
                                            {
                                                dragHintBack[0].transform.localPosition =
                                                    nowDragCenterPosition + new Vector3(0, 100f, 0);
                                                dragHintText[0].text = combineHint;
                                                dragHintBack[0].transform.localScale = Vector3.one;
                                                dragHintBack[1].transform.localScale = Vector3.zero;
                                            }
                                            else
                                            {
                                                dragHintBack[0].transform.localScale = Vector3.zero;
                                                dragHintBack[1].transform.localScale = Vector3.one;
                                                dragHintBack[1].transform.localPosition =
                                                    nowDragCenterPosition + new Vector3(0, 100f, 0);
                                                dragHintText[1].text = feedHint;
                                                Debug.Log("会遇到这个分支吗？");
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // The result equals the target, so only the feed hint is
                                        // shown; dragHintId already holds newItemId, which here is
                                        // the same as the target id.
                                        dragHintBack[0].transform.localScale = Vector3.zero;
                                        dragHintBack[1].transform.localScale = Vector3.one;
                                        dragHintBack[1].transform.localPosition =
                                            nowDragCenterPosition + new Vector3(0, 100f, 0);
                                        dragHintText[1].text = feedHint;
                                    }
                                }
                                else
                                {
                                    // With combining not open, dropping on an occupied cell only
                                    // shows the combine_not_open text in the combine hint
                                    // position.
                                    dragHintBack[0].transform.localScale = Vector3.one;
                                    dragHintBack[1].transform.localScale = Vector3.zero;
                                    dragHintBack[0].transform.localPosition =
                                        nowDragCenterPosition + new Vector3(0, 100f, 0);
                                    dragHintText[0].text = SentenceBank.GetStr("combine_not_open");
                                }
                            }
                            else
                            {
                                // For an empty target the canvas keeps showing the dragged item
                                // and the feed panel shows the move text.
                                bagCellBoardCanvas.dragHintId = new Vector2Int(startPositionId, dragFromId);
                                dragHintBack[0].transform.localScale = Vector3.zero;
                                dragHintBack[1].transform.localScale = Vector3.one;
                                dragHintBack[1].transform.localPosition =
                                    nowDragCenterPosition + new Vector3(0, 100f, 0);
                                dragHintText[1].text = SentenceBank.GetStr("move");
                            }
                        }
                        else
                        {
                            // Below the drag threshold, or back over the start cell, the combine
                            // panel shows "choosing" plus the item name, parked over the start
                            // cell rather than following the pointer.
                            bagCellBoardCanvas.dragHintId = new Vector2Int(startPositionId, dragFromId);
                            dragHintBack[0].transform.localScale = Vector3.one;
                            dragHintBack[1].transform.localScale = Vector3.zero;
                            // For example start cell 16 gives column 3 and row 4, so the hint sits
                            // at (-180 + 360, 330 - 480) = (180, -150).
                            dragHintBack[0].transform.localPosition =
                                new Vector3(-180f + (startPositionId - 1) % 4 * 120f, 330f -
                                                                                      Mathf.CeilToInt(
                                                                                          startPositionId / 4f) * 120f,
                                    0);
                            dragHintText[0].text = SentenceBank.GetStr("choosing") +
                                                   MapDataLib.mdItemLib.item[dragFromId - 1].name;
                        }
                    }
                    else
                    {
                        // An empty start cell has nothing to drag, so both hints are hidden.
                        dragHintBack[0].transform.localScale = Vector3.zero;
                        dragHintBack[1].transform.localScale = Vector3.zero;
                    }
                }
                else //currently only click down, not proceed
                {
                    // Outside the grid the canvas shows the start item as it is, endPositionId is
                    // cleared, and both hints are hidden.
                    bagCellBoardCanvas.dragHintId =
                        new Vector2Int(startPositionId, GameSlot.dataBag.GetItemId(startPositionId));
                    endPositionId = 0;
                    dragHintBack[0].transform.localScale = Vector3.zero;
                    dragHintBack[1].transform.localScale = Vector3.zero;
                }

                // A right click during the hold cancels the gesture: hasClickDown is cleared, so
                // the release later falls into the else branch and skips both the cell actions and
                // throwing, because throwing also needs hasClickDown.
                if (Input.GetMouseButton(1))
                {
                    bagCellBoardCanvas.cancelDrag = true;
                    hasClickDown = false;
                    // The loop is 1-based over Count and indexes i - 1, so it hides every hint
                    // panel, not only the first two.
                    for (var i = 1; i <= dragHintBack.Count; i++)
                        dragHintBack[i - 1].transform.localScale = Vector3.zero;
                }
            }
            else if (Input.GetMouseButtonUp(0))
            {
                // On each release the canvas is told to end the drag and all hints are hidden,
                // before the code decides what action, if any, to take.
                bagCellBoardCanvas.cancelDrag = true;
                for (var i = 1; i <= dragHintBack.Count; i++) dragHintBack[i - 1].transform.localScale = Vector3.zero;

                // Both conditions are needed: the release must land inside the grid and follow an
                // in-grid press that wasn't cancelled; otherwise the throw or "not open" branch
                // below runs.
                if (GetCellClickPosition(Input.mousePosition) > 0 && hasClickDown
                ) //is click down then up, not cancle drag from left button
                {
                    // hasClickDown is cleared early because several branches below return before
                    // the reset at the end of the method.
                    hasClickDown = false;
                    var dropSide = GetUpOrDown(Input.mousePosition);
                    endPosition = Input.mousePosition;
                    // Releasing within 30 pixels of the press counts as a click, whatever happened
                    // during the hold; hasDrag then separates a plain click from a drag that came
                    // back.
                    if (Vector3.Distance(startPosition, endPosition) <= 30f) //not so far
                    {
                        // The cell is taken again from the release point, so a click that crosses
                        // a cell border within 30 pixels acts on the cell where the button was
                        // released.
                        startPositionId = GetCellClickPosition(Input.mousePosition);
                        var orderId = GameSlot.dataBag.GetItemOrderId(startPositionId);
                        // Clicking an empty cell creates a crystal there if that feature is open
                        // and the bag has enough energy; otherwise it only gives feedback.
                        if (orderId == 0)
                        {
                            // While crystal creation isn't open, an empty-cell click plays a
                            // dissolve effect at a random offset and a sound, then calls
                            // RushReadStory.
                            if (!GameSlot.IsOpenCreateCrystal)
                            {
                                GameStatus.itemPanelEffectList.Add(new ItemPanelEffect(ParticleEffectsType.dissolve, 0.2f,
                                    new Vector3(Random.Range(-210, 210), Random.Range(-300, 120), 0)));
                                GameSound.PlaySystemSoundByMode(3);
                                RushReadStory();
                            }
                            else if (GameSlot.dataBag.BagEnergy >= MapDataLib.mdItemLib.GetExpNeedByLv(1))
                            {
                                // The chosen cell is stored before CreateCrystal(1), since the
                                // crystal goes to the position recorded in
                                // currentChoosedPositionId.
                                GameSlot.dataBag.currentChoosedPositionId = startPositionId;
                                CreateCrystal(1);
                            }
                            else
                            {
                                // The energy needed is the experience cost of level 1 from the
                                // item library; below it, only an error bullet is shown at
                                // forgeErrorPosition.
                                SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(
                                    SentenceBank.GetStr("error_notenouphenergy"), 39, new Color(0.7f, 0.2f, 0.2f),
                                    forgeErrorPosition));
                            }
                        }
                        else
                        {
                            // An occupied cell opens the info panel only if no drag was detected
                            // during the hold; a clicked cell that was dragged and brought back
                            // does nothing.
                            if (!hasDrag)
                            {
                                // Until the panel feature is open, clicking an item gives the same
                                // dissolve, sound and RushReadStory feedback as clicking an empty
                                // cell.
                                if (GameSlot.IsOpenPanel) //panel
                                {
                                    GameSlot.dataBag.currentChoosedPositionId = startPositionId;
                                    OpenInfoPanel();
                                }
                                else
                                {
                                    GameStatus.itemPanelEffectList.Add(new ItemPanelEffect(ParticleEffectsType.dissolve,
                                        0.2f,
                                        new Vector3(Random.Range(-210, 210), Random.Range(-300, 120), 0)));
                                    GameSound.PlaySystemSoundByMode(3);
                                    RushReadStory();
                                }
                            }
                        }
                    }
                    else //dragAway
                    {
                        // The release is more than 30 pixels from the press and inside the grid;
                        // releasing on the start cell again does nothing.
                        endPositionId = GetCellClickPosition(Input.mousePosition);
                        if (startPositionId != endPositionId) //drag to another cell
                        {
                            var orderIdFrom = GameSlot.dataBag.GetItemOrderId(startPositionId);
                            // Negative order ids end the gesture here; the try below ends it if
                            // reading item[orderIdFrom - 1] throws.
                            if (orderIdFrom < 0) return;
                            var draggedItemId = 0;
                            try
                            {
                                // draggedItemId is saved before the item is removed, so the moved
                                // copy can be rebuilt with the same id.
                                draggedItemId = GameSlot.dataBag.item[orderIdFrom - 1].id;
                            }
                            catch
                            {
                                return;
                            }

                            // Items whose IsLive is above 0 can't be moved, combined or copied by
                            // dragging; only a bullet message is shown.
                            if (GameSlot.dataBag.item[orderIdFrom - 1].IsLive > 0
                            ) //alive
                            {
                                SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(
                                    SentenceBank.GetStr("move_banned_for_alive"), 39, new Color(0.588f, 0.478f, 0.4f),
                                    new Vector3(0, -90, 0)));
                                return;
                            }

                            // An empty target means a plain move: the item is removed and re-added
                            // at the new cell.
                            if (GameSlot.dataBag.GetItemOrderId(endPositionId) == 0) //move to empty cell
                            {
                                var tempLv = GameSlot.dataBag.item[orderIdFrom - 1].lv;
                                var tempExp = GameSlot.dataBag.item[orderIdFrom - 1].exp;
                                var tempGenerateCD = GameSlot.dataBag.item[orderIdFrom - 1].generateCD;
                                // Level, experience and generation cooldown are copied out first,
                                // because RemoveItem drops the entry; the insert order is looked
                                // up only after removal, so it is based on the list without the
                                // moved item.
                                RemoveItem(startPositionId);
                                var insertOrder = GameSlot.dataBag.GetInsertOrderId(endPositionId);
                                GameSlot.dataBag.AddItemByOrder(insertOrder,
                                    new DataItem(draggedItemId, tempLv, tempExp, endPositionId, tempGenerateCD));
                                // The start cell's new-item cooldown is cleared because that cell
                                // is now empty; the moved item keeps its own generateCD through
                                // the DataItem it was rebuilt with.
                                bagCellBoardCanvas.newGenerateCD[startPositionId - 1] = 0;
                            }
                            else //combine other items together
                            {
                                var dragFromId = GameSlot.dataBag.GetItemId(startPositionId);
                                var placeDragToId = GameSlot.dataBag.GetItemId(endPositionId);
                                // Copying works by rewriting the tool's own id to the target's id
                                // in place; the target is left untouched, and nothing happens for
                                // live targets or when the target is also item 8.
                                if (dragFromId == 8 && placeDragToId != 8) //if is combineTool
                                {
                                    if (MapDataLib.mdItemLib.item[placeDragToId - 1].isLive == 0
                                    )
                                    {
                                        // boardHasChanged marks the start cell so it is redrawn
                                        // with its new id.
                                        var orderId2 = GameSlot.dataBag.GetItemOrderId(startPositionId);
                                        GameSlot.dataBag.item[orderId2 - 1].id = placeDragToId;
                                        GameSlot.dataBag.boardHasChanged[startPositionId - 1] = true;
                                    }
                                }
                                else if (GameSlot.IsOpenCombine)
                                {
                                    // A target that still has a new-item cooldown above 0 refuses
                                    // the combine: a bullet is shown if the cell's protect type is
                                    // 1, otherwise a message box, and nothing changes.
                                    if (bagCellBoardCanvas.newGenerateCD[endPositionId - 1] > 0)
                                    {
                                        if (bagCellBoardCanvas.cellProtectType[endPositionId - 1] == 1)
                                        {
                                            SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(
                                                SentenceBank.GetStr("warning_new_item_in_target_cell"), 39,
                                                new Color(0.588f, 0.478f, 0.4f), new Vector3(0, -90, 0)));
                                        }
                                        else
                                        {
                                            COMsgbox.newMsgBoxList.Add(new MsgBox("……",
                                                SentenceBank.GetStr("warning_new_item_in_target_cell"),
                                                SystemFunctionType.none));
                                        }

                                        return;
                                    }

                                    // The final drop side follows the combine mode: without
                                    // advanced combining it is always 1, combine_first forces 1,
                                    // feed_first forces 2, and stable keeps the pointer's half,
                                    // which can be 0 on a border.
                                    if (!GameSlot.IsOpenAdvanceCombine)
                                        dropSide = 1;
                                    else if (GameStatus.currentCombineMode != CombineBtnMode.stable)
                                    {
                                        if (GameStatus.currentCombineMode == CombineBtnMode.combine_first)
                                            dropSide = 1;
                                        else if (GameStatus.currentCombineMode == CombineBtnMode.feed_first)
                                            dropSide = 2;
                                    }

                                    // The rule is looked up again at release time, rather than
                                    // reusing any state from the hold, to decide which drop side
                                    // CombineTwoItem gets.
                                    var combineHintType =
                                        MapDataLib.mdItemLib.GetNewItemId(dragFromId, placeDragToId).hintType;
                                    // Rules of type combine or none use the drop side worked out
                                    // above; without advanced combining that is 1.
                                    if (combineHintType == CombineHintType.combine ||
                                        combineHintType == CombineHintType.none
                                    )
                                    {
                                        CombineTwoItem(startPositionId, endPositionId, dropSide);
                                    }
                                    else
                                    {
                                        // For any other rule type the drop side is kept with
                                        // advanced combining, and forced to 2 without it, as the
                                        // existing comment notes.
                                        if (GameSlot.IsOpenAdvanceCombine)
                                            CombineTwoItem(startPositionId, endPositionId, dropSide);
                                        else
                                            //only, when OpenAdavnceCombine is false,we force combine caombineTest fails.
                                            CombineTwoItem(startPositionId, endPositionId, 2);
                                    }
                                }
                                else
                                {
                                    // With combining not open, dropping on an occupied cell only
                                    // plays the dissolve effect and sound and shows the
                                    // combine_not_open bullet.
                                    GameStatus.itemPanelEffectList.Add(new ItemPanelEffect(ParticleEffectsType.dissolve,
                                        0.2f,
                                        new Vector3(Random.Range(-210, 210), Random.Range(-300, 120), 0)));
                                    GameSound.PlaySystemSoundByMode(3);
                                    SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(
                                        SentenceBank.GetStr("combine_not_open"), 39, new Color(0.588f, 0.478f, 0.4f),
                                        new Vector3(0, -90, 0)));
                                }
                            }
                        }
                    }
                }
                else
                {
                    // This runs for a release outside the grid, or for any release without an
                    // active press, for example after a right-click cancel.
                    endPositionId = 0;
                    // Throwing needs an uncancelled in-grid press and the throw feature open; the
                    // start cell's item is the one thrown.
                    if (hasClickDown && GameSlot.IsOpenThrow)
                    {
                        hasClickDown = false;
                        endPosition = Input.mousePosition;
                        // An empty start cell has nothing to throw, so the gesture ends here.
                        var orderId = GameSlot.dataBag.GetItemOrderId(startPositionId);
                        if (orderId <= 0) return;
                        var itemId = GameSlot.dataBag.item[orderId - 1].id;
                        if (GameSlot.dataBag.item[orderId - 1].IsLive > 0) //alive
                        {
                            SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(
                                SentenceBank.GetStr("move_banned_for_alive"), 39, new Color(0.588f, 0.478f, 0.4f),
                                new Vector3(0, -90, 0)));
                            return;
                        }

                        // In world play mode every throw goes through a confirmation box;
                        // ToConfirmThrowItemOrderId is what the confirmThrowItem action reads
                        // later.
                        if (GameStatus.CurrentPlayMode == PlayMode.world)
                        {
                            // The order id is stored on GameSlot rather than passed along, so the
                            // message box's confirm handler can find the item after this frame.
                            GameSlot.ToConfirmThrowItemOrderId =
                                GameSlot.dataBag.GetItemOrderId(startPositionId);
                            if (GameSlot.ToConfirmThrowItemOrderId <= 0)
                            {
                                Debug.Log("ToConfirmThrowItemOrderId<0");
                                return; //return to Frame Update
                            }

                            var itemName = GameSlot.dataBag.item[GameSlot.ToConfirmThrowItemOrderId - 1].Name;
                            Debug.Log(GameSlot.ThrowLevel + "," +
                                      GameSlot.dataBag.item[GameSlot.ToConfirmThrowItemOrderId - 1].ThrowLevel);
                            // An item whose ThrowLevel is above the player's current ThrowLevel
                            // can't be thrown, and only a bullet message is shown.
                            if (GameSlot.ThrowLevel < GameSlot.dataBag.item[GameSlot.ToConfirmThrowItemOrderId - 1]
                                .ThrowLevel)
                            {
                                SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(
                                    SentenceBank.GetStr("throw_not_open_lv2"), 39, new Color(0.588f, 0.478f, 0.4f),
                                    new Vector3(0, -90, 0)));
                                return; //return to Frame Update
                            }

                            // The confirmation text fills "$i" with the item's name; nothing is
                            // removed until the confirm handler runs.
                            COMsgbox.newMsgBoxList.Add(new MsgBox(SentenceBank.GetStr("confirm_throw_title"),
                                SentenceBank.GetStr("confirm_throw_sentence2", "$i", itemName),
                                SystemFunctionType.confirmThrowItem));
                        }
                        else
                        {
                            // In other play modes, the release point outside the grid chooses the
                            // action: below y = 480 it asks to confirm a throw, higher up and at x
                            // <= 270 it applies the item to the player's hero, and higher up and
                            // at x > 270 to the current monster.
                            var thrownItemLv = GameSlot.dataBag.item[orderId - 1].lv;
                            var thrownItemName = GameSlot.dataBag.item[orderId - 1].Name;
                            // Since the grid covers y 150–630, a release below 480 means it left
                            // the grid sideways or below; these all go to the throw confirmation.
                            if (endPosition.y < 480f)
                            {
                                GameSlot.ToConfirmThrowItemOrderId =
                                    GameSlot.dataBag.GetItemOrderId(startPositionId);
                                var itemName = GameSlot.dataBag.item[GameSlot.ToConfirmThrowItemOrderId - 1].Name;
                                COMsgbox.newMsgBoxList.Add(new MsgBox(SentenceBank.GetStr("confirm_throw_title"),
                                    SentenceBank.GetStr("confirm_throw_sentence2", "$i", thrownItemName),
                                    SystemFunctionType.confirmThrowItem));
                            }
                            else if (endPosition.x <= 270f) //left bottom
                            {
                                // masterMonsterId is a 1-based index into abyssHeroList, and its
                                // name fills "$n" in the food messages.
                                var masterMonsterId = GameSlot.dataBag.hero.id;
                                var masterMonsterName =
                                    MapDataLib.abyss.abyssHeroList[masterMonsterId - 1].name;
                                // Library items 80 and 90 need an equipment to act on: if
                                // GetMinLevelEquipId is 0 or less, a bullet says all equipment is
                                // maxed if MaxEquipLv is above 0, or that there is none, and the
                                // item is kept.
                                if (MapDataLib.mdItemLib.item[itemId - 1].id == 80 ||
                                    MapDataLib.mdItemLib.item[itemId - 1].id == 90
                                )
                                {
                                    if (GameSlot.dataBag.hero.GetMinLevelEquipId <= 0)
                                    {
                                        if (GameSlot.dataBag.hero.MaxEquipLv > 0)
                                            SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(
                                                SentenceBank.GetStr("abyss_fix_equip_maxout"), 39,
                                                new Color(0.7f, 0.2f, 0.2f),
                                                new Vector3(-50f, 0)));
                                        else
                                            SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(
                                                SentenceBank.GetStr("abyss_fix_equip_none"), 39,
                                                new Color(0.7f, 0.2f, 0.2f),
                                                new Vector3(-50f, 0)));
                                        return;
                                    }
                                }

                                // Stone items are copied, then removed, then they hit the hero;
                                // the copy is needed because GetPoison runs after the bag entry is
                                // gone.
                                if (MapDataLib.mdItemLib.item[itemId - 1].IsStoneItem)
                                {
                                    var tempItem = new DataItem(GameSlot.dataBag.item[orderId - 1]);
                                    GameSlot.dataBag.RemoveItemByOrder(orderId);
                                    // Damage is twice the throw attack for the item's id and
                                    // level; Random.Range with ints excludes the maximum, so the
                                    // second argument is 2 to 5.
                                    GameSlot.dataBag.hero.RemoveHP(
                                        MapDataLib.mdItemLib.GetThrowAtkValueByIdAndLv(itemId, thrownItemLv) * 2,
                                        Random.Range(2, 6), 0, true, 1f, 21);
                                    SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(
                                        SentenceBank.GetStr("abyss_throw_attack"), 39, new Color(0.7f, 0.2f, 0.2f),
                                        new Vector3(-50, 0)));
                                    GameSlot.dataBag.hero.GetPoison(tempItem);
                                    UpdateAbyssBasicValue();
                                }
                                else if (MapDataLib.mdItemLib.item[itemId - 1].IsEquipment)
                                {
                                    // Equipment is swapped with the hero's gear of the same equip
                                    // type; -1 selects the hero side, and the monster branch
                                    // passes 1.
                                    GameSlot.dataBag.ExchangeEquipment(-1,
                                        MapDataLib.mdItemLib.item[itemId - 1].EquipTypeInt, orderId);
                                    UpdateAbyssBasicValue();
                                }
                                else if (MapDataLib.mdItemLib.item[itemId - 1].IsInstantItem &&
                                         !MapDataLib.mdItemLib.item[itemId - 1].IsArrowBag)
                                {
                                    // recoverValue is read from the copy before removal; a
                                    // negative value marks harmful food.
                                    var tempItem = new DataItem(GameSlot.dataBag.item[orderId - 1]);
                                    var recoverValue = tempItem.GetValueByAttribute(AttributeType.potion_food_recover)[0];
                                    GameSlot.dataBag.RemoveItemByOrder(orderId);
                                    if (MapDataLib.mdItemLib.item[itemId - 1].IsFoodOrPotion)
                                    {
                                        // Harmful food is always used up: with BadFoodAI == 1 the
                                        // hero ignores it and only a message is shown, otherwise a
                                        // warning is shown and the food still takes effect.
                                        if (recoverValue < 0)
                                        {
                                            if (GameSlot.dataBag.hero.BadFoodAI == 1)
                                                COMsgbox.newMsgBoxList.Add(new MsgBox(
                                                    SentenceBank.GetStr("abyss_eat_wrong_ignore_title"),
                                                    SentenceBank.GetStr("abyss_eat_wrong_ignore_desc", "$n",
                                                        masterMonsterName).Replace("$f", thrownItemName),
                                                    SystemFunctionType.none));
                                            else
                                            {
                                                COMsgbox.newMsgBoxList.Add(new MsgBox(
                                                    SentenceBank.GetStr("abyss_eat_wrong_title"),
                                                    SentenceBank.GetStr("abyss_eat_wrong_desc", "$n", masterMonsterName)
                                                        .Replace("$f", thrownItemName),
                                                    SystemFunctionType.none));
                                                GameSlot.dataBag.hero.RecoverFromFood(tempItem, ThrowItemFromType.bag);
                                                UpdateAbyssBasicValue();
                                            }
                                        }
                                        else
                                        {
                                            // Food or potions with a recover value of 0 or more,
                                            // and other instant items, take effect with no
                                            // message.
                                            GameSlot.dataBag.hero.RecoverFromFood(tempItem, ThrowItemFromType.bag);
                                            UpdateAbyssBasicValue();
                                        }
                                    }
                                    else
                                    {
                                        GameSlot.dataBag.hero.RecoverFromFood(tempItem, ThrowItemFromType.bag);
                                        UpdateAbyssBasicValue();
                                    }
                                }
                                else if (MapDataLib.mdItemLib.item[itemId - 1].IsArrowBag)
                                {
                                    // The copy keeps the arrow bag as it was before UseArrow, so
                                    // its arrow_atk value and RecoverFromFood use the values
                                    // before the shot.
                                    var tempItem = new DataItem(GameSlot.dataBag.item[orderId - 1]);
                                    GameSlot.dataBag.item[orderId - 1].UseArrow();
                                    GameSlot.dataBag.boardHasChanged[startPositionId - 1] = true;
                                    // UseArrow is followed by a check for lv == 0, which removes
                                    // the bag once its level reaches zero.
                                    if (GameSlot.dataBag.item[orderId - 1].lv == 0)
                                        GameSlot.dataBag.RemoveItemByOrder(orderId);
                                    // Arrow damage is a flat 10 plus the bag's first arrow_atk
                                    // value, with the same 2 to 5 random second argument as stone
                                    // throws.
                                    GameSlot.dataBag.hero.RemoveHP(
                                        10 + tempItem.GetValueByAttribute(AttributeType.arrow_atk)[0],
                                        Random.Range(2, 6), 0, true, 1f, 21);
                                    // This refreshes the start cell after the bag entry was
                                    // changed or removed.
                                    UpdateCurrentItemValue(startPositionId); //including invalid the tempItem
                                    GameSlot.dataBag.hero.RecoverFromFood(tempItem, ThrowItemFromType.bag);
                                    UpdateAbyssBasicValue();
                                }
                            }
                            else if (endPosition.x > 270 && GameSlot.dataBag.IsMonsterAlive) //right bottom
                            {
                                // The monster's name is looked up in two steps: currentMonsterId
                                // is a 1-based index into the stage's monsterList, whose entry is
                                // a 1-based index into abyssHeroList.
                                var targetedMonsterId = GameSlot.dataBag.currentMonsterId;
                                var targetedMonsterOrderId =
                                    GameSlot.dataBag.CurrentAbyssStage.monsterList[targetedMonsterId - 1];
                                var targetedMonsterName =
                                    MapDataLib.abyss.abyssHeroList[targetedMonsterOrderId - 1].name;
                                // Against the monster, traps as well as stones deal double throw
                                // damage and apply poison from the removed item's copy.
                                if (MapDataLib.mdItemLib.item[itemId - 1].IsStoneItem ||
                                    MapDataLib.mdItemLib.item[itemId - 1].IsTrap)
                                {
                                    var tempItem = new DataItem(GameSlot.dataBag.item[orderId - 1]);
                                    GameSlot.dataBag.RemoveItemByOrder(orderId);
                                    // The damage formula matches the hero side; only the target
                                    // and the bullet's offset (50 instead of -50) differ.
                                    GameSlot.dataBag.monster.RemoveHP(
                                        MapDataLib.mdItemLib.GetThrowAtkValueByIdAndLv(itemId, thrownItemLv) * 2,
                                        Random.Range(2, 6), 0, true, 1f, 21);
                                    SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(
                                        SentenceBank.GetStr("abyss_throw_attack"), 39, new Color(0.7f, 0.2f, 0.2f),
                                        new Vector3(50, 0)));
                                    GameSlot.dataBag.monster.GetPoison(tempItem);
                                    UpdateAbyssBasicValue();
                                }
                                else if (MapDataLib.mdItemLib.item[itemId - 1].IsEquipment)
                                {
                                    // Passing 1 makes ExchangeEquipment act on the monster side
                                    // for the item's equip type.
                                    GameSlot.dataBag.ExchangeEquipment(1,
                                        MapDataLib.mdItemLib.item[itemId - 1].EquipTypeInt, orderId);
                                    UpdateAbyssBasicValue();
                                }
                                else if (MapDataLib.mdItemLib.item[itemId - 1].IsInstantItem &&
                                         !MapDataLib.mdItemLib.item[itemId - 1].IsArrowBag)
                                {
                                    var tempItem = new DataItem(GameSlot.dataBag.item[orderId - 1]);
                                    var recoverValue = tempItem.GetValueByAttribute(AttributeType.potion_food_recover)[0];
                                    GameSlot.dataBag.RemoveItemByOrder(orderId);
                                    if (MapDataLib.mdItemLib.item[itemId - 1].IsFoodOrPotion)
                                    {
                                        // The monster ignores harmful food only when its BadFoodAI
                                        // is 1; in every other case it shows the pick-up message
                                        // and the food takes effect, including harmful food.
                                        if (recoverValue < 0 && GameSlot.dataBag.monster.BadFoodAI == 1)
                                        {
                                            COMsgbox.newMsgBoxList.Add(new MsgBox(
                                                SentenceBank.GetStr("abyss_monster_pick_up_fail_title"),
                                                SentenceBank.GetStr("abyss_monster_pick_up_food_ignore", "$n",
                                                    targetedMonsterName).Replace("$f", thrownItemName),
                                                SystemFunctionType.none));
                                        }
                                        else
                                        {
                                            COMsgbox.newMsgBoxList.Add(new MsgBox(
                                                SentenceBank.GetStr("abyss_monster_pick_up_title"),
                                                SentenceBank.GetStr("abyss_monster_pick_up_food", "$n",
                                                    targetedMonsterName).Replace("$f", thrownItemName),
                                                SystemFunctionType.none));
                                            GameSlot.dataBag.monster.RecoverFromFood(tempItem, ThrowItemFromType.bag);
                                            UpdateAbyssBasicValue();
                                        }
                                    }
                                    else
                                    {
                                        GameSlot.dataBag.monster.RecoverFromFood(tempItem, ThrowItemFromType.bag);
                                        UpdateAbyssBasicValue();
                                    }
                                }
                                else if (MapDataLib.mdItemLib.item[itemId - 1].IsArrowBag)
                                {
                                    Debug.Log("throw enemy arrowbag");
                                    var tempItem = new DataItem(GameSlot.dataBag.item[orderId - 1]);
                                    // Same arrow handling as the hero side, but RecoverFromFood
                                    // runs before UpdateCurrentItemValue here, so the order of
                                    // those two calls differs between the branches.
                                    GameSlot.dataBag.item[orderId - 1].UseArrow();
                                    GameSlot.dataBag.boardHasChanged[startPositionId - 1] = true;
                                    if (GameSlot.dataBag.item[orderId - 1].lv == 0)
                                        GameSlot.dataBag.RemoveItemByOrder(orderId);
                                    GameSlot.dataBag.monster.RemoveHP(
                                        10 + tempItem.GetValueByAttribute(AttributeType.arrow_atk)[0],
                                        Random.Range(2, 6), 0, true, 1f, 21);
                                    GameSlot.dataBag.monster.RecoverFromFood(tempItem, ThrowItemFromType.bag);
                                    UpdateCurrentItemValue(startPositionId); //including invalid the tempItem
                                    UpdateAbyssBasicValue();
                                }
                            }
                        }
                    }
                    else if (hasClickDown && GameSlot.dataBag.GetItemOrderId(startPositionId) > 0)
                        SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(
                            SentenceBank.GetStr("throw_not_open"), 39, new Color(0.588f, 0.478f, 0.4f),
                            new Vector3(0, -90, 0)));
                }

                // Every release ends the gesture here, including releases that started outside the
                // grid, so the next press has to start a new one.
                hasClickDown = false;
            }
        }
        else
        {
            // While the input gate is closed, nothing is reset, so hasClickDown from a press
            // before the gate closed stays set until a release is handled with the gate open.
            if (Input.GetMouseButtonUp(0))
            {
            }
        }
    }
}
