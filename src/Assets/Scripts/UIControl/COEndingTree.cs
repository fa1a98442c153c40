/*
 * Builds the ending tree from the scene hierarchy. Start treats each child of each folder as a
 * knot and names it timeline#knot with 1-based numbers. It records each knot's local position in
 * the shared MapDataCord.knotsCord in folder-then-child order and initialises its
 * COEndingKnotUnit. The static KnotChanged flag, raised at the end of Start and by other code,
 * makes the next Update in an ending list state show knots with a positive reach value and hide
 * the rest by scale.
 */
using System.Collections.Generic;
using UnityEngine;

public class COEndingTree : MonoBehaviour
{
    [SerializeField]
    private List<GameObject> folder = new List<GameObject>();
    [SerializeField]
    private List<List<GameObject>> knots = new List<List<GameObject>>();
    public static bool KnotChanged;
    void Start()
    {
        // Cleared first so that a repeated Start does not append a second set of positions.
        MapDataCord.knotsCord.Clear();
        for (int i = 1; i <= folder.Count; i++)
        {
            knots.Add(new List<GameObject>());
            int knotCount = folder[i - 1].transform.childCount;
            for (int j = 1; j <= knotCount; j++)
            {
                knots[i - 1].Add(folder[i - 1].transform.GetChild(j - 1).gameObject);
                MapDataCord.knotsCord.Add(knots[i - 1][j - 1].transform.localPosition);
                knots[i - 1][j - 1].name = i + "#" + j;
                knots[i - 1][j - 1].GetComponent<COEndingKnotUnit>().InitData();
            }
        }
        KnotChanged = true;
        Debug.Log("MapDataCord.knotsCord.Count = " + MapDataCord.knotsCord.Count);
    }
    void Update()
    {
        if (GameStatus.CurrentSceneState == SceneState.endinglist || GameStatus.CurrentSceneState == SceneState.endinglist_moreinfo)
        {
            UpdateKnotShow();
        }
    }


    private void UpdateKnotShow()
    {
        if (KnotChanged)
        {
            KnotChanged = false;
            for (int i = 1; i <= MapDataLib.storyKnots.knotList.Count; i++)
            {
                int tId = MapDataLib.storyKnots.knotList[i - 1].timeLineId;
                int kId = MapDataLib.storyKnots.knotList[i - 1].knotId;
                if (GameSlot.storyCompleteState.GetReachValue(tId, kId) > 0)
                {
                    // Relies on folder order and child order matching timeLineId and knotId.
                    knots[tId - 1][kId - 1].transform.localScale = Vector3.one;
                }
                else
                {
                    knots[tId - 1][kId - 1].transform.localScale = Vector3.zero;
                }
            }
        }
        
    }
}
