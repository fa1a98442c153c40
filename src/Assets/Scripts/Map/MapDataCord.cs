/*
 * Shares one static list of knot positions as Vector3 values.
 */
using UnityEngine;
using System.Collections.Generic;

public class MapDataCord : MonoBehaviour
{
    public static List<Vector3> knotsCord = new List<Vector3>();
}
