/*
 * Moves a UI element through two waypoints once StartAnimation is called, then destroys it.
 */
using UnityEngine;
using UnityEngine.UI;

public class EconomyFlowUnit : MonoBehaviour
{
    public Vector3 targetPosition1;
    public Vector3 targetPosition2;

    [SerializeField]
    private float transSpeed1 = 8;
    [SerializeField]
    private float transSpeed2 = 3;

    private bool hasStartAnimation = false;
    private float t = 0;

    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        if (hasStartAnimation)
        {
            t += Time.deltaTime;
            // From 0 to 0.5 s it heads for the first target, up to 1.5 s it heads for the second,
            // then the object is destroyed.
            if (t < 0.5f)
            {
                // Each frame closes a fixed share of the remaining gap, so the motion eases in and
                // never quite lands on a waypoint.
                transform.localPosition = Vector3.Lerp(transform.localPosition, targetPosition1, transSpeed1 * Time.deltaTime);
            }
            else if (t < 1.5f)
            {
                transform.localPosition = Vector3.Lerp(transform.localPosition, targetPosition2, transSpeed2 * Time.deltaTime);
            }
            else
            {
                Destroy(gameObject);
            }
        }
    }

    public void StartAnimation()
    {
        t = 0;
        hasStartAnimation = true;
    }
}
