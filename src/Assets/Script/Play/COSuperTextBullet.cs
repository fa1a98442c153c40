/*
 * Spawns on-screen text bullets from a shared static queue, taking at most one entry per frame
 * from its front. Entries with a party name are checked against a shared cooldown list: if that
 * party already has a record, the entry is not shown but moved to the back of the queue, or
 * dropped when marked isCollisionRemove; otherwise a record is added and the bullet is shown. Each
 * shown bullet is built from STBPrefab, sized to its text, given an optional item icon on its
 * left, and handed to its SuperTextBulletUnit to animate.
 */
using UnityEngine;
using UnityEngine.UI;

public class COSuperTextBullet : MonoBehaviour
{
    /// <summary>
    /// The prefab needs a Text and a SuperTextBulletUnit component, and that unit's icon object
    /// needs an Image, since each is fetched without a null check.
    /// </summary>
    [SerializeField] GameObject STBPrefab;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        CheckNewBullets();
    }

    void CheckNewBullets()
    {
        if(SuperTextBullet.superTextBulletList.Count>0)
        {
            if(SuperTextBullet.superTextBulletList[0].party!="")
            {
                for(int i=1;i<=SuperTextBullet.superBulletPartyCD.Count;i++)
                {
                    // A matching party record blocks this entry for now, so no bullet is shown
                    // this frame.
                    if(SuperTextBullet.superTextBulletList[0].party==SuperTextBullet.superBulletPartyCD[i-1].party)
                    {
                        // The entry is re-queued at the back so later entries get their turn,
                        // unless it is flagged to be dropped.
                        if(!SuperTextBullet.superTextBulletList[0].isCollisionRemove)
                        {
                            SuperTextBullet.superTextBulletList.Add(SuperTextBullet.superTextBulletList[0]);
                        }
                        SuperTextBullet.superTextBulletList.RemoveAt(0);
                        return;
                    }
                }
                // There is no record for this party yet, so one is created from the entry's
                // collision settings and the bullet goes on to spawn below.
                SuperTextBullet.superBulletPartyCD.Add(new SuperTextBulletPartyCD(SuperTextBullet.superTextBulletList[0].party,SuperTextBullet.superTextBulletList[0].collision,SuperTextBullet.superTextBulletList[0].isCollisionRemove));
            }

            GameObject newSuperBullet = Instantiate(STBPrefab,transform);
            newSuperBullet.transform.localPosition=SuperTextBullet.superTextBulletList[0].position;

            Text bulletText = newSuperBullet.GetComponent<Text>();
            bulletText.color=SuperTextBullet.superTextBulletList[0].color;
            bulletText.text=SuperTextBullet.superTextBulletList[0].text;
            bulletText.fontSize=SuperTextBullet.superTextBulletList[0].size;

            SuperTextBulletUnit superTextBulletUnit = newSuperBullet.GetComponent<SuperTextBulletUnit>();
            superTextBulletUnit.basicColor=SuperTextBullet.superTextBulletList[0].color;
            superTextBulletUnit.bType=SuperTextBullet.superTextBulletList[0].bType;
            superTextBulletUnit.startPosition=SuperTextBullet.superTextBulletList[0].position;
            // preferredWidth is read only after the text and font size are set, so it matches this
            // bullet's content; it is rounded up to a whole unit.
            superTextBulletUnit.width=Mathf.CeilToInt(bulletText.preferredWidth);
            newSuperBullet.GetComponent<RectTransform>().sizeDelta=new Vector2(superTextBulletUnit.width,bulletText.preferredHeight);

            int iconId = SuperTextBullet.superTextBulletList[0].iconId;

            if(iconId>0)
            {
                superTextBulletUnit.iconId=iconId;

                superTextBulletUnit.iconImage =superTextBulletUnit.icon.GetComponent<Image>();
                // Item ids are 1-based here, so id 1 maps to item[0]; a fixed 112 by 112 region of
                // the item picture is used.
                superTextBulletUnit.iconImage.sprite = Sprite.Create(
                    MapDataLib.mdItemLib.item[superTextBulletUnit.iconId-1].pic,
                    new Rect(0.0f,0.0f,112.0f,112.0f),
                    new Vector2(0.5f, 0.5f)
                );
            }
                
            // With fontSize 20 and width 100, the icon is 30 square and centred at x = -50 - 15 =
            // -65, just touching the text's left edge.
            int superIconSize = Mathf.RoundToInt(bulletText.fontSize*1.5f);
            if(iconId>0)
            {
                superTextBulletUnit.icon.transform.localScale = Vector3.one;
                superTextBulletUnit.icon.GetComponent<RectTransform>().sizeDelta = new Vector2(superIconSize,superIconSize);
            }
            else
            {
                // Scaling to zero hides the icon without removing it.
                superTextBulletUnit.icon.transform.localScale = Vector3.zero;
            }
            superTextBulletUnit.icon.transform.localPosition = new Vector3(-superTextBulletUnit.width*0.5f-superIconSize*0.5f,0.0f,0.0f);

            superTextBulletUnit.StartAnimation();
            // The entry is removed only now because every step above reads index 0.
            SuperTextBullet.superTextBulletList.RemoveAt(0);
        }
    }
}
