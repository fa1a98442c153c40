/*
 * On Start, gives every item in MapDataLib.mdItemLib a picture from the Inspector texture list,
 * using the 1-based ids in picIdList. An item with one id reuses that texture directly. An item
 * with two or more ids gets a new 112x112 texture: a copy of the first image with a half-size
 * second image overlaid. hasComplete is set once all items are done.
 */
using System.Collections.Generic;
using UnityEngine;

public class LoaderItems : MonoBehaviour
{
    public bool hasComplete;
    //图片组
    [SerializeField]
    private List<Texture2D> itemTextures = new List<Texture2D>();

    // Start is called before the first frame update
    void Start()
    {

        int itemCount = MapDataLib.mdItemLib.item.Count;
        for (int i = 1; i <= itemCount; i++)
        {
            int pic1 = MapDataLib.mdItemLib.item[i - 1].picIdList[0];
            int pic2 = 0;
            if (MapDataLib.mdItemLib.item[i - 1].picIdList.Count >= 2)
            {
                pic2 = MapDataLib.mdItemLib.item[i - 1].picIdList[1];
            }
            if (MapDataLib.mdItemLib.item[i - 1].picIdList.Count == 1)
            {
                MapDataLib.mdItemLib.item[i - 1].pic = itemTextures[pic1 - 1];
            }
            else
            {
                // The base copy takes all 112x112 pixels of the first texture. GetPixel needs
                // readable source textures at least 112 pixels square.
                Texture2D tempT2D = new Texture2D(112, 112);
                for (int j = 1; j <= 112; j++)
                {
                    for (int k = 1; k <= 112; k++)
                    {
                        tempT2D.SetPixel(j - 1, k - 1, itemTextures[pic1 - 1].GetPixel(j - 1, k - 1));
                    }
                }
                // Overlays the second image on the upper-right quarter, sampling every other
                // pixel. Example: target (56, 56) reads (0, 0) and target (111, 111) reads (110,
                // 110). Only pixels with alpha above 0.01 replace the base.
                for (int j = 57; j <= 112; j++)
                {
                    for (int k = 57; k <= 112; k++)
                    {
                        if (itemTextures[pic2 - 1].GetPixel((j - 57) * 2, (k - 57) * 2).a > 0.01f)
                        {
                            tempT2D.SetPixel(j - 1, k - 1, itemTextures[pic2 - 1].GetPixel((j - 57) * 2, (k - 57) * 2));
                        }
                    }
                }
                tempT2D.Apply();
                MapDataLib.mdItemLib.item[i - 1].pic = tempT2D;
            }
        }
        hasComplete = true;
    }

    // Update is called once per frame
    void Update()
    {

    }
}
