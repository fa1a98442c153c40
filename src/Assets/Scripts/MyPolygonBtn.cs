/*
 * While the info panel scene is active, a left-button release over this object's PolygonCollider2D
 * queues the system function whose enum value equals systemOrderId. A release elsewhere only logs.
 */
using UnityEngine;

public class MyPolygonBtn : MonoBehaviour
{
    public int systemOrderId;//区别是哪个按钮
    PolygonCollider2D PC2D;

    // Start is called before the first frame update
    void Start()
    {
        PC2D = GetComponent<PolygonCollider2D>();
    }

    // Update is called once per frame
    void Update()
    {
        if (GameStatus.CurrentSceneState == SceneState.playing_infopanel)
            if (Input.GetMouseButtonUp(0))
            {
                if (GetComponent<PolygonCollider2D>().OverlapPoint(Input.mousePosition) == true)
                {
                    Debug.Log("click on");
                    // The cast does not check its value, so systemOrderId must match a defined
                    // SystemFunctionType.
                    GameSlot.AddSystemOrderFunction((SystemFunctionType)systemOrderId);

                }
                else
                {
                    Debug.Log("click off");
                }
            }
    }
}
