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
	        EconomyFlowUnit tempUnit = newUnit.GetComponent<EconomyFlowUnit>();
	        tempUnit.targetPosition1 =  GameStatus.economyFlowEffectList[0].targetPosition1;
            tempUnit.targetPosition2 = GameStatus.economyFlowEffectList[0].targetPosition2;
            tempUnit.StartAnimation();
	        GameStatus.economyFlowEffectList.RemoveAt(0);
        }
    }
}
