/*
 * Drains the shared GameStatus.itemPanelEffectList queue one entry per frame. Each entry spawns
 * the prefab chosen by its type under this transform, at the entry's position, with a random light
 * tint. The entry's intensity is then passed to ItemPanelEffectUnit and its animation is started.
 */
using UnityEngine;
using UnityEngine.UI;

public class COItemPanelEffects : MonoBehaviour
{
    [SerializeField] GameObject[] effectPrefab = new GameObject[2];

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        CheckNewEffects();
    }

    void CheckNewEffects()
    {
        if (GameStatus.itemPanelEffectList.Count > 0)
        {
            // The entry's type, cast to int, must be a valid index into effectPrefab.
            GameObject effect = GameObject.Instantiate(effectPrefab[(int)GameStatus.itemPanelEffectList[0].type], transform);
            effect.transform.localPosition = GameStatus.itemPanelEffectList[0].position;
            // Each channel is drawn from 0.5 to 1, so tints stay light, and alpha is 0.8.
            effect.GetComponent<Image>().color = new Color(UnityEngine.Random.Range(0.5f, 1f), UnityEngine.Random.Range(0.5f, 1f), UnityEngine.Random.Range(0.5f, 1f), 0.8f);
            ItemPanelEffectUnit ipeu = effect.GetComponent<ItemPanelEffectUnit>();
            ipeu.intensity = GameStatus.itemPanelEffectList[0].intensity;
            ipeu.StartAnimation();
            // Only the head entry is handled per frame, so a burst of five entries takes five
            // frames to spawn.
            GameStatus.itemPanelEffectList.RemoveAt(0);
        }
    }
}
