/*
 * Animates an underwater backdrop while the game is in one of four playing scene states, in normal
 * play mode, and this object is not scaled down to near zero. In each such frame the background
 * tint pulses, then rising bubbles and spinning fish are moved, destroyed past the top edge, and
 * replaced so that two of each stay in flight. Light bubbles are drawn as procedural radial
 * textures and tracked in three parallel lists that share one index per bubble.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class COBGUnderwater : MonoBehaviour
{
    [SerializeField] GameObject seaBack;
    [SerializeField] GameObject bubblePrefab;
    [SerializeField] GameObject fishPrefab;

    private Image backWaterImage;
    private Color defaultColor;
    
    List<GameObject> bubbleList = new List<GameObject>();
    List<GameObject> fishList = new List<GameObject>();
    /// <summary>
    /// lightBubbleList, lightBubbleSizeList and lightBubbleSpeedList must stay the same length,
    /// with index i in each describing the same bubble.
    /// </summary>
    List<GameObject> lightBubbleList = new List<GameObject>();
    List<int> lightBubbleSizeList = new List<int>();
    List<Vector3> lightBubbleSpeedList = new List<Vector3>();
    int fishSide = 1;

    /// <summary>
    /// Units per second; at 250 a bubble spawned at y -530 needs about 4.2 seconds to pass y 530.
    /// </summary>
    float bubbleSpeed = 250.0f;
    float fishSpeed = 350.0f;

    GameObject surface;
    Image surfaceImage;

    void Start()
    {
        backWaterImage = seaBack.GetComponent<Image>();
        defaultColor = backWaterImage.color;
    }

    void Update()
    {
        if(GameStatus.CurrentSceneState==SceneState.playing || GameStatus.CurrentSceneState==SceneState.playing_story || GameStatus.CurrentSceneState==SceneState.playing_chapter || GameStatus.CurrentSceneState==SceneState.playing_infopanel) 
        {
            // A near-zero x scale pauses all motion and spawning.
            if(GameStatus.CurrentPlayMode==PlayMode.normal && transform.localScale.x>0.1f)
            {
                UpdateWaterLight();
                CheckBubbleRemove();
                CheckFishRemove();
                CreateBubble();
                CreateFish();
            }
        }
        
    }

    void UpdateWaterLight()
    {
        // Cosine of half the elapsed time cycles every 4π, about 12.6 seconds, so a channel of 0.5
        // swings between 0.35 and 0.45; the three-argument Color constructor leaves alpha at 1.
        float lightValue = Mathf.Cos(Time.time*0.5f);
        backWaterImage.color = new Color(
                defaultColor.r*0.8f+0.05f*lightValue,
                defaultColor.g*0.8f+0.05f*lightValue,
                defaultColor.b*0.8f+0.05f*lightValue
                );
    }

    void CreateLightBubble(bool isInitType = false)
    {
        // The integer overload excludes the upper bound, so sizes run from 160 to 319.
        int lightBubbleSize = Random.Range(160,320);
        Texture2D tempTex = new Texture2D(lightBubbleSize,lightBubbleSize);

        Color lightColor = new Color(
            Random.Range(0.3f,0.4f),
            Random.Range(0.3f,0.4f),
            Random.Range(0.3f,0.4f),
            0.5f
            );
        for(int i=0;i<lightBubbleSize;i++)
        {
            for(int j=0;j<lightBubbleSize;j++)
            {
                float distanceToCenter = Vector2.Distance(new Vector2(i,j),new Vector2(lightBubbleSize*0.5f,lightBubbleSize*0.5f));

                // The inner disc up to a quarter of the size is solid; between a quarter and a
                // half the alpha falls linearly to zero, for example size 200 at distance 75 gives
                // (100 - 75) / 50 = 0.5; corners outside the circle are transparent.
                if(distanceToCenter<lightBubbleSize*0.25f)
                {
                    tempTex.SetPixel(i,j,lightColor);
                }
                else if(distanceToCenter<lightBubbleSize*0.5f)
                {
                    tempTex.SetPixel(i,j,new Color(lightColor.r,lightColor.g,lightColor.b,(lightBubbleSize*0.5f-distanceToCenter)/(lightBubbleSize*0.25f)));
                }
                else
                {
                    tempTex.SetPixel(i,j,new Color(0,0,0,0));
                }

            }
        }
        // Apply uploads the SetPixel changes so the sprite shows them.
        tempTex.Apply();

        lightBubbleList.Add(new GameObject("lightbubble"));
        int bubbleCount = lightBubbleList.Count;
        lightBubbleList[bubbleCount-1].transform.parent = seaBack.transform;
        lightBubbleList[bubbleCount-1].transform.localScale = Vector3.one;
        if(isInitType)
        {
            // Initial bubbles fill a grid four wide: the fifth bubble gets column 0, row 1, so x
            // is about -270 plus half its size and y about -240 plus half its size, each jittered
            // by up to 10.
            int initColumn = (bubbleCount-1)%4;
            int initRow = Mathf.CeilToInt(bubbleCount/4.0f)-1;
            lightBubbleList[bubbleCount-1].transform.localPosition = new Vector3(-270+initColumn*135+Random.Range(-10,10)+lightBubbleSize*0.5f,-480+initRow*240+Random.Range(-10,10)+lightBubbleSize*0.5f,0.0f);
        }
        else
        {
            // Later bubbles start just below the bottom edge, fully out of view.
            lightBubbleList[bubbleCount-1].transform.localPosition = new Vector3(Random.Range(-270,270),-480-lightBubbleSize*0.5f,0.0f);
        }
        
        lightBubbleList[bubbleCount-1].AddComponent<RectTransform>();
        lightBubbleList[bubbleCount-1].AddComponent<Image>();
        lightBubbleList[bubbleCount-1].GetComponent<RectTransform>().sizeDelta=new Vector2(lightBubbleSize,lightBubbleSize);
        lightBubbleList[bubbleCount-1].GetComponent<Image>().sprite= Sprite.Create(tempTex,new Rect(0.0f,0.0f,lightBubbleSize,lightBubbleSize),new Vector2(0.5f, 0.5f));

        lightBubbleSizeList.Add(lightBubbleSize);
        // Speed scales with size, so a 200 bubble rises 240 units per second.
        lightBubbleSpeedList.Add(new Vector3(0, lightBubbleSize*1.2f, 0));
    }
    
    void UpdateLightBubble()
    {
        // Walking backward keeps indices of unvisited bubbles valid after a removal, and a
        // replacement appended at the end is not moved until the next frame.
        for(int i=lightBubbleList.Count;i>=1;i--)
        {
            lightBubbleList[i-1].transform.localPosition += lightBubbleSpeedList[i-1]*Time.deltaTime;
            
            // The exit line is 480 plus 0.6 times the size, since speed.y is 1.2 times the size.
            if(lightBubbleList[i-1].transform.localPosition.y > 480+lightBubbleSpeedList[i-1].y*0.5f)
            {
                RemoveLightBubble(i);
                CreateLightBubble();
            }
        }
    }

    /// <summary>
    /// id is 1-based, matching the loop counter in UpdateLightBubble; all three lists are trimmed
    /// together to keep them aligned.
    /// </summary>
    void RemoveLightBubble(int id)
    {
        Destroy(lightBubbleList[id-1]);
        lightBubbleList[id-1] = null;
        lightBubbleList.RemoveAt(id-1);
        lightBubbleSizeList.RemoveAt(id-1);
        lightBubbleSpeedList.RemoveAt(id-1);
    }

    void CheckBubbleRemove()
    {
        for(int i=bubbleList.Count;i>=1;i--)
        {
            bubbleList[i-1].transform.localPosition+=new Vector3(0.0f,Time.deltaTime*bubbleSpeed,0.0f);
            if(bubbleList[i-1].transform.localPosition.y>530)
            {
                Destroy(bubbleList[i-1]);
                bubbleList[i-1]=null;
                bubbleList.RemoveAt(i-1);
            }
        }
    }

    void CreateBubble()
    {
        // At most one bubble is added per call, so the count climbs back to two over successive
        // frames.
        if(bubbleList.Count<2)
        {
            bubbleList.Add(Instantiate(bubblePrefab,transform));
            // Spawning at y -530 mirrors the removal line at 530.
            bubbleList[bubbleList.Count-1].transform.localPosition=new Vector3(Random.Range(-230,230),-530.0f,0.0f);
            float scaleValue = Random.Range(0.3f,1.3f);
            bubbleList[bubbleList.Count-1].transform.localScale = new Vector3(scaleValue,scaleValue,1);
        }
    }

    void CheckFishRemove()
    {
        for(int i=fishList.Count;i>=1;i--)
        {
            // Fish rise at 350 units per second while spinning 180 degrees per second.
            fishList[i-1].transform.localPosition+=new Vector3(0.0f,Time.deltaTime*fishSpeed,0.0f);
            fishList[i-1].transform.localRotation = Quaternion.Euler(0,0,fishList[i-1].transform.localRotation.eulerAngles.z+Time.deltaTime*180);
            if(fishList[i-1].transform.localPosition.y>530)
            {
                Destroy(fishList[i-1]);
                fishList[i-1]=null;
                fishList.RemoveAt(i-1);
            }
        }
    }

    void CreateFish()
    {
        if(fishList.Count<2)
        {
            fishList.Add(Instantiate(fishPrefab,transform));
            // The integer overload gives y from -630 to -531, so fish start below the bubble spawn
            // line and are staggered in height.
            fishList[fishList.Count-1].transform.localPosition=new Vector3(Random.Range(-230,230),Random.Range(-630,-530),0.0f);
            fishList[fishList.Count-1].transform.localRotation = Quaternion.Euler(0,0,Random.Range(-180,180));
            float scaleValue = Random.Range(0.3f,0.7f);
            fishList[fishList.Count-1].transform.localScale = new Vector3(scaleValue,scaleValue,1);
            // Each channel lands between 0.9 and 1.0, giving each fish a slight random tint.
            fishList[fishList.Count-1].GetComponent<Image>().color = new Color(0.9f+Random.Range(0.0f,0.1f),0.9f+Random.Range(0.0f,0.1f),0.9f+Random.Range(0.0f,0.1f));
        }
    }

    void UpdateFishMove()
    {

    }
}
