/*
 * Turns queued economy flow requests into animated objects. Each frame, if
 * GameStatus.economyFlowEffectList has entries, it instantiates one prefab under this object,
 * gives it the front entry's start position, colour and two targets, calls StartAnimation, and
 * removes that entry.
 */
using UnityEngine;
using UnityEngine.UI;

public class COEconomyFlowEffect : MonoBehaviour
{
    [SerializeField]
    private GameObject eFlowPrefab;

    void Start()
    {
        
    }

    
    void Update()
    {
        CheckNewFlow();
    }
    private void CheckNewFlow()
    {
        if (GameStatus.economyFlowEffectList.Count > 0)
        {
            GameObject newUnit = Instantiate(eFlowPrefab,transform);
	        newUnit.transform.localPosition = GameStatus.economyFlowEffectList[0].startPosition;
	        newUnit.GetComponent<Image>().color = GameStatus.economyFlowEffectList[0].color;
	        EconomyFlowUnit flowUnit = newUnit.GetComponent<EconomyFlowUnit>();
	        flowUnit.targetPosition1 =  GameStatus.economyFlowEffectList[0].targetPosition1;
            flowUnit.targetPosition2 = GameStatus.economyFlowEffectList[0].targetPosition2;
            flowUnit.StartAnimation();
	        // Only the front entry is consumed per frame, so a queue of five requests spawns over
	        // five frames.
	        GameStatus.economyFlowEffectList.RemoveAt(0);
        }
    }
}
