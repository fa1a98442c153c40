/*
 * Animates a leaf after startLeaf records its start pose. Over totalTime seconds it drifts
 * sideways on a sine wave or spirals outward. It also spins by four times the given angle, then
 * destroys itself.
 */
using UnityEngine;

public class TurningLeafUnit : MonoBehaviour
{
    private Vector3 startPosition;
    private Vector3 targetPosition;
    private float startAngle;
    private int turnAngle;
    private float totalTime;
    private LeafTurningType turningType;
    private bool hasStartLeaf = false;
    private float t = 0;

    // Update is called once per frame
    void Update()
    {
        if (hasStartLeaf)
        {
            t += Time.deltaTime;
            // p is clamped at 1, so a frame that overshoots totalTime still lands exactly on the
            // end pose.
            float p = Mathf.Min(1, t / totalTime);
            // The sine adds one full wave of 30 units up and down, back to zero offset at p = 1.
            if (turningType == LeafTurningType.moveToRight)
            {
                //横向飘到target.x
                transform.localPosition = Vector3.Lerp(startPosition, new Vector3(targetPosition.x, startPosition.y, 0), p) + new Vector3(0, 30 * Mathf.Sin(p * 2 * Mathf.PI), 0);
            }
            else
            {
                //从起点旋转着散开，半径到target.x
                float a = (turnAngle + 360 * p) * Mathf.PI / 180;
                // The radius grows with p to target.x while the angle turns a full circle from
                // turnAngle; with angle 0 and target.x 200, p 0.5 is 100 left of the start.
                transform.localPosition = startPosition + new Vector3(Mathf.Cos(a), Mathf.Sin(a), 0) * targetPosition.x * p;
            }
            // Ends at startAngle plus 4 × turnAngle, so an angle of 90 makes one full turn.
            transform.localRotation = Quaternion.Euler(0, 0, startAngle + turnAngle * 4 * p);
            if (t >= totalTime)
            {
                Destroy(gameObject);
            }
        }
    }

    public void startLeaf(int angle, Vector3 target, float time, LeafTurningType type)
    {
        startPosition = transform.localPosition;
        startAngle = transform.localRotation.eulerAngles.z;
        turnAngle = angle;
        targetPosition = target;
        totalTime = time;
        turningType = type;
        t = 0;
        hasStartLeaf = true;
    }
}
