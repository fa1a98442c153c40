/*
 * Draws scrolling text bullets from the shared TextBullet.textBulletList with immediate-mode GUI.
 * Each bullet moves left by its speed during repaint and is dropped once it is fully past the left
 * edge. Start configures several GUIStyles, of which ShowBullet uses fontBullet. decode logs every
 * letter shift of a fixed string through decodep.
 */
using System.Collections.Generic;
using UnityEngine;

public class COGUITextBullet : MonoBehaviour
{
    Texture2D texTotal;
    GUIStyle fontBullet = new GUIStyle();
    GUIStyle fontstyleSystem = new GUIStyle();
    GUIStyle fontstyleExp = new GUIStyle();
    GUIStyle fontstyleLightCheck = new GUIStyle();
    GUIStyle fontstyleBalance = new GUIStyle();
    void Start()
    {
        fontstyleSystem.normal.background = null;
        fontstyleSystem.normal.textColor = new Color(0.3f, 0.1f, 0.1f, 0.8f);
        fontstyleSystem.fontSize = 23;
        fontBullet.normal.background = null;
        fontBullet.normal.textColor = new Color(0.25f, 0.25f, 0.25f);
        fontBullet.fontSize = 24;
        fontstyleExp.normal.background = null;
        fontstyleExp.normal.textColor = new Color(0.25f, 0.25f, 0.25f);
        fontstyleExp.fontSize = 24;
        fontstyleLightCheck.normal.background = null;
        fontstyleLightCheck.normal.textColor = new Color(0.9f, 0.7f, 0.7f);
        fontstyleLightCheck.fontSize = 24;
        fontstyleBalance.normal.background = null;
        fontstyleBalance.normal.textColor = new Color(0.9f, 0.7f, 0.7f);
        fontstyleBalance.fontSize = 24;
    }

    void decode()
    {
        string str = "dpohsbuvmbujpo";
        for (int k = 1; k <= 26; ++k)
        {
            Debug.Log(decodep(str, k));
        }
    }

    /// <summary>
    /// Adds n to each character code and wraps codes above 122 back by 26. For example, 'y' (121)
    /// shifted by 3 gives 124, which wraps to 98, 'b'.
    /// </summary>
    string decodep(string str, int n)
    {
        List<char> resultList = new List<char>();
        string resultStr = "";
        for (int k = 1; k <= str.Length; ++k)
        {
            int newAscii = str[k - 1] + n;
            if (newAscii > 122)
            {
                newAscii -= 26;
            }
            resultList.Add((char)newAscii);
            resultStr += ((char)newAscii).ToString();
        }

        return resultStr;
    }


    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// OnGUI can run several times per frame, so movement is applied only on the Repaint event.
    /// </summary>
    private void OnGUI()
    {
        ShowBullet();
    }


    //文字弹幕
    void ShowBullet()
    {
        //显示弹幕
        if (TextBullet.textBulletList.Count > 0)
        {
            // Each channel cycles as 0.2 + 0.8 * cos(Time.time * 32) with its own phase, so the
            // colour changes rapidly.
            fontBullet.normal.textColor = new Color(0.2f + Mathf.Cos(Time.time * 32 + 1.56f) * 0.8f, 0.2f + Mathf.Cos(Time.time * 32 + 2.34f) * 0.8f, 0.2f + Mathf.Cos(Time.time * 32) * 0.8f, 0.8f);
            // Iterating backwards lets RemoveAt drop a bullet without skipping the next one.
            for (int m = TextBullet.textBulletList.Count; m >= 1; --m)
            {
                GUI.Label(TextBullet.textBulletList[m - 1].position, TextBullet.textBulletList[m - 1].text, fontBullet);
                if (Event.current.type == EventType.Repaint) TextBullet.textBulletList[m - 1].position.x -= TextBullet.textBulletList[m - 1].speed * Time.deltaTime;
                // Width is estimated as 24 units per character. For example, 5 characters at x =
                // -120 give -120 + 120 = 0, so the bullet is removed.
                if (TextBullet.textBulletList[m - 1].position.x + TextBullet.textBulletList[m - 1].text.Length * 24 <= 0)
                {
                    TextBullet.textBulletList.RemoveAt(m - 1);
                }
            }

        }
    }
}
