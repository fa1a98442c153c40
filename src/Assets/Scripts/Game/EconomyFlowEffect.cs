/*
 * Holds the start point, two waypoints and tint for one economy flow animation, with a default, a
 * full-value and a copying constructor.
 */
using UnityEngine;

public class EconomyFlowEffect
{
    public Vector3 startPosition;
    public Vector3 targetPosition1;
    public Vector3 targetPosition2;
    public Color color;

    public EconomyFlowEffect()
    {
        startPosition = Vector3.zero;
        targetPosition1 = Vector3.zero;
        // By default the flow ends 500 units below the origin, and each colour channel is drawn
        // from 0.8 to 1, giving a pale random tint.
        targetPosition2 = new Vector3(0, -500, 0);
        color = new Color(Random.Range(0.8f, 1f), Random.Range(0.8f, 1f), Random.Range(0.8f, 1f));
    }

    public EconomyFlowEffect(Vector3 startPositionb, Vector3 targetPosition1b, Vector3 targetPosition2b, Color color1)
    {
        startPosition = startPositionb;
        targetPosition1 = targetPosition1b;
        targetPosition2 = targetPosition2b;
        color = color1;
    }

    public EconomyFlowEffect(EconomyFlowEffect efe)
    {
        startPosition = efe.startPosition;
        targetPosition1 = efe.targetPosition1;
        targetPosition2 = efe.targetPosition2;
        color = efe.color;
    }
}
