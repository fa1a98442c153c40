/*
 * Title-screen variant: the base weather runs only while in the title scene list, with expanding
 * raindrop ripples added inside a given area. Ripples are topped up to a cap while it rains, grow
 * by rainWaveExpandSpeed per second, and are removed once their x scale passes 1.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class COWeather_title : COWeather
{
	void Start()
	{
		Vector2 rainWaveSize = rainWavePrefab.GetComponent<RectTransform>().sizeDelta;
		Vector2 areaSize = rainWaveArea.GetComponent<RectTransform>().sizeDelta;
		// Half the area size less a tenth of the ripple size. An area of 540 by 960 with a 100 by
		// 100 ripple gives (260, 470).
		rainWaveAreaRange = new Vector2(areaSize.x * 0.5f - rainWaveSize.x * 0.1f, areaSize.y * 0.5f - rainWaveSize.y * 0.1f);
	}
	// Update is called once per frame
	void Update()
	{
		if (GameStatus.IsInTitleSceneList)
		{
			UpdateWeatherEffects();
			UpdateRainWave();
		}
		else
			suckWaterHint.transform.localScale = Vector3.zero;
	}
	private void UpdateRainWave()
	{
		if (GameSlot.IsInWeather(SceneWeatherType.water))
			CreateRainWave();

		MoveRainWave();
		CheckRainWaveRemove();
	}
	private void CreateRainWave()
	{
		// 创建个数 
		int maxCount = rainWaveMaxCount;
		while (rainWaves.Count < maxCount)
		{
			rainWaves.Add(Instantiate(rainWavePrefab, rainWaveArea.transform));
			// 设置位置
			rainWaves[rainWaves.Count - 1].transform.localPosition = new Vector3(UnityEngine.Random.Range(-rainWaveAreaRange.x,
				rainWaveAreaRange.x), UnityEngine.Random.Range(-rainWaveAreaRange.y, rainWaveAreaRange.y), 0);
			// 随机大小
			float change = UnityEngine.Random.Range(0.05f, 0.5f);
			rainWaves[rainWaves.Count - 1].transform.localScale = new Vector3(change, change, 1);
		}
	}
	private void MoveRainWave()
	{
		for (int i = rainWaves.Count; i >= 1; i--)
		{
			// 扩大图片大小
			rainWaves[i - 1].transform.localScale += rainWaveExpandSpeed * Time.deltaTime;
		}
	}
	private void CheckRainWaveRemove()
	{
		for (int i = rainWaves.Count; i >= 1; i--)
		{
			// 大小超过边界
			if (rainWaves[i - 1].transform.localScale.x > 1)
			{
				RemoveOneRainWave(i);
			}
		}
	}
	private void RemoveOneRainWave(int id)
	{
		Destroy(rainWaves[id - 1]);
		rainWaves[id - 1] = null;
		rainWaves.RemoveAt(id - 1);
	}

	private List<GameObject> rainWaves = new List<GameObject>();

	[SerializeField] private GameObject rainWaveArea;
	[SerializeField] private GameObject rainWavePrefab;
	private Vector2 rainWaveAreaRange;	// 雨水波纹生成范围
	//
	public int rainWaveMaxCount;
	public Vector3 rainWaveExpandSpeed;
}
