/*
 * On Start, clears MapDataAbyss.abyssHeroPanel and fills it with the Inspector-assigned panel
 * textures in order, then sets hasComplete.
 */
using System.Collections.Generic;
using UnityEngine;


public class LoaderHeroPanels : MonoBehaviour
{
    //行会长头像
    [SerializeField]
    private List<Texture2D> abyssHeroPanel = new List<Texture2D>();

    public bool hasComplete;



    void Start()
    {
        //行会头像
        int picCount = abyssHeroPanel.Count;
        MapDataAbyss.abyssHeroPanel.Clear();
        for (int i = 1; i <= picCount; i++)
        {
            MapDataAbyss.abyssHeroPanel.Add(abyssHeroPanel[i - 1]);
        }
        hasComplete = true;
    }
    // Update is called once per frame
    void Update()
    {

    }
}
