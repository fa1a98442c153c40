/*
 * The ending tree counts as zoomed out at x scale 0.9 or less.
 */
using UnityEngine;

public static class COZoomingEndingTree
{
    public static GameObject tree;
    public static bool IsEndingListZoomOut { get { return tree.transform.localScale.x > 0.9f ? false : true; } }
}
