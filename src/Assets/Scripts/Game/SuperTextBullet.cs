/*
 * Keeps two kinds of floating text in shared static lists: TextBullet messages placed past the
 * right screen edge in rows, and SuperTextBullet records with a per-party cooldown list. Other
 * code adds entries, and nothing here draws or moves the text. Since SuperTextBullet is not a
 * MonoBehaviour, its static Update must be called each frame by other code for cooldowns to
 * expire.
 */
using System.Collections.Generic;
using UnityEngine;

public class TextBullet
{
    public string text = "";
    public Rect position;
    public float speed;
    public static int MaxUid = 1;
    public int uid;
    public Color color;
    public static List<TextBullet> textBulletList = new List<TextBullet>();

    public static int currentTextBulletUid = 1;

    public const int maxBulletCount = 2000;

    public TextBullet(string text1, Rect position1, Color color1, float speed1 = 80)
    {
        text = text1;
        position = position1;
        color = color1;
        speed = speed1;

        // Uids run from 1 to 2000 and wrap: after 2000 is handed out, MaxUid becomes 2001 and
        // drops back to 1.
        uid = MaxUid;

        MaxUid++;
        if (MaxUid > maxBulletCount) MaxUid -= maxBulletCount;
        Debug.Log("uid = " + uid);
    }

    public static int textBulletSize = 24;
    /// <summary>
    /// Places a new bullet past the right screen edge, 40 units further per existing bullet plus
    /// 800 more per full 20; with 25 bullets, x is Screen.width + 1000 + 800.
    /// </summary>
    public static Rect getBulletTextRect(int strlength)
    {
        if (textBulletList.Count == 0)
        {
            // An empty list starts again at row 0 and resets currentTextBulletUid.
            currentTextBulletUid = 1;
            return new Rect(Screen.width + 40 * textBulletList.Count + Mathf.FloorToInt(textBulletList.Count / 20) * 800, 0, strlength * textBulletSize, textBulletSize);
        }
        else
        {
            // The row is the last bullet's uid modulo 20 at 36 units per row, so bullets cycle
            // through 20 lanes; width is 24 units per character.
            return new Rect(Screen.width + 40 * textBulletList.Count + Mathf.FloorToInt(textBulletList.Count / 20) * 800, 36 * (textBulletList[textBulletList.Count - 1].uid % 20), strlength * textBulletSize, textBulletSize);
        }
    }

    public static void printErrorInfoBullet(string str1, float speed1 = 80)
    {
        Debug.Log("error log:" + str1);
        textBulletList.Add(new TextBullet(str1, getBulletTextRect(str1.Length), Color.black, speed1));
    }
}

public class SuperTextBullet
{
    public SuperTextBulletType bType;
    public string text = "";
    public int size = 22;
    public Color color;
    public Vector3 position;
    public string party = "";
    public float collision;
    public bool isCollisionRemove;
    public int iconId;

    public static List<SuperTextBullet> superTextBulletList = new List<SuperTextBullet>();
    public static List<SuperTextBulletPartyCD> superBulletPartyCD = new List<SuperTextBulletPartyCD>();

    /// <summary>
    /// Leaves party empty, collision 0 and isCollisionRemove false, unlike the other constructors,
    /// whose collision default is 0.5.
    /// </summary>
    public SuperTextBullet()
    {
        bType = SuperTextBulletType.rise;
        text = "";
        size = 22;
        color = new Color(0.2f, 0.2f, 0.2f);
        position = Vector3.zero;
        iconId = 0;
    }

    public SuperTextBullet(string text1, int size1, Color color1, Vector3 position1, string party1 = "", float collision1 = 0.5f, bool isCollisionRemove1 = false, int iconId1 = 0)
    {
        bType = SuperTextBulletType.rise;
        text = text1;
        size = size1;
        color = color1;
        position = position1;
        party = party1;
        collision = collision1;
        isCollisionRemove = isCollisionRemove1;
        iconId = iconId1;
    }

    public SuperTextBullet(SuperTextBulletType bType1, string text1, int size1, Color color1, Vector3 position1, string party1 = "", float collision1 = 0.5f, bool isCollisionRemove1 = false, int iconId1 = 0)
    {
        bType = bType1;
        text = text1;
        size = size1;
        color = color1;
        position = position1;
        party = party1;
        collision = collision1;
        isCollisionRemove = isCollisionRemove1;
        iconId = iconId1;
    }

    public SuperTextBullet(SuperTextBullet stb)
    {
        bType = stb.bType;
        text = stb.text;
        size = stb.size;
        color = stb.color;
        position = stb.position;
        party = stb.party;
        collision = stb.collision;
        isCollisionRemove = stb.isCollisionRemove;
        iconId = stb.iconId;
    }

    /// <summary>
    /// Returns the remaining cooldown of the first entry for this party, or 0 when there is none.
    /// </summary>
    public static float GetSuperTextBulletCDByParty(string key)
    {
        for (int i = 1; i <= superBulletPartyCD.Count; i++)
        {
            if (key == superBulletPartyCD[i - 1].party)
            {
                return superBulletPartyCD[i - 1].CDTime;
            }
        }
        return 0;
    }

    public static void Update()
    {
        // Walks backwards so RemoveAt does not shift an unvisited entry; an entry is dropped once
        // its time reaches zero or below.
        for (int i = superBulletPartyCD.Count; i >= 1; i--)
        {
            superBulletPartyCD[i - 1].CDTime -= Time.deltaTime;
            if (superBulletPartyCD[i - 1].CDTime <= 0)
            {
                superBulletPartyCD.RemoveAt(i - 1);
            }
        }
    }
}

public class SuperTextBulletPartyCD
{
    public string party = "";
    public float CDTime;
    public bool isCollisionRemove;

    public SuperTextBulletPartyCD(string key1)
    {
        party = key1;
        // A party given no time starts with a 0.5 s cooldown.
        CDTime = 0.5f;
    }

    public SuperTextBulletPartyCD(string key1, float startCD, bool isCollisionRemove1 = false)
    {
        party = key1;
        CDTime = startCD;
        isCollisionRemove = isCollisionRemove1;
    }
}
