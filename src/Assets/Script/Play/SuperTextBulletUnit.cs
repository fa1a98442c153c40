/*
 * Animates a floating text label once StartAnimation is called. Each frame it moves the label by
 * its bullet type: flying left, rising, or bouncing. Rising and bouncing labels fade out and are
 * destroyed after 1.5 seconds.
 */
using UnityEngine;
using UnityEngine.UI;

public class SuperTextBulletUnit : MonoBehaviour
{
    public Color basicColor;
    public SuperTextBulletType bType;
    public Vector3 startPosition;
    public int width;
    public int iconId;
    public Image iconImage;
    public GameObject icon;

    private Text text;
    private bool hasStartAnimation = false;
    private float t = 0;
    private const float lifeTime = 1.5f;

    // Update is called once per frame
    void Update()
    {
        if (hasStartAnimation)
        {
            t += Time.deltaTime;
            // fly_by returns before the fade, so it never fades and is removed only once it is off
            // the left edge.
            if (bType == SuperTextBulletType.fly_by)
            {
                //从右向左飞过屏幕
                transform.localPosition = startPosition + new Vector3(-500 * t, 0, 0);
                // Centre plus half a width below -270 minus a width; e.g. width 100 is destroyed
                // once x < -420.
                if (transform.localPosition.x + width * 0.5f < -270 - width)
                {
                    Destroy(gameObject);
                }
                return;
            }
            // Any type other than rise takes the bounce, which peaks 22.5 up at t 0.3 and is back
            // at the start height at t 0.6.
            if (bType == SuperTextBulletType.rise)
            {
                transform.localPosition = startPosition + new Vector3(0, 80 * t, 0);
            }
            else
            {
                //先弹起再落下
                transform.localPosition = startPosition + new Vector3(0, 150 * t - 250 * t * t, 0);
            }
            // The factor stays at 1 until t 0.75, then falls linearly to 0 at 1.5.
            text.color = new Color(basicColor.r, basicColor.g, basicColor.b, basicColor.a * Mathf.Min(1, 2 * (1 - t / lifeTime)));
            if (t >= lifeTime)
            {
                Destroy(gameObject);
            }
        }
    }

    public void StartAnimation()
    {
        text = GetComponent<Text>();
        t = 0;
        hasStartAnimation = true;
    }
}
