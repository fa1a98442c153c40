/*
 * Animates UI weather particles as children of this object: heat bubbles, snowflakes, wind trails,
 * leaves and stones, raindrops, drops on glass, and a water pool that rises and falls. Each
 * weather active through GameSlot.IsInWeather spawns effects up to a cap. Every list is then moved
 * and culled each frame whatever the weather, so effects of an ended weather drift out on their
 * own. Each effect type keeps parallel lists that share an index, and each remove helper deletes
 * that index from all of them. Loops count down from Count with 1-based ids, so RemoveAt never
 * skips an element.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class COWeather : MonoBehaviour
{
	// Update is called once per frame
	void Update()
	{
		// In pause or title scenes no effect moves or spawns and the suck-water hint is hidden,
		// but a stone-clear request below is still carried out.
		if (GameStatus.IsInPauseSceneList || GameStatus.IsInTitleSceneList)
			suckWaterHint.transform.localScale = Vector3.zero;
		else
			UpdateWeatherEffects();

		if(IsToRemoveAllStone)
		{
			// The static flag is a one-shot request, so it is reset before the clear and runs
			// once.
			IsToRemoveAllStone = false;
			ClearAllStone();
		}
	}
	void Start()
	{
		// Cached once, because CheckRainPoolLevel writes this text every frame.
		suckWaterCDText = suckWaterCD.GetComponent<Text>();
	}

	/// <summary>
	/// Speed multiplier for effect movement: 0.1 in slow motion gives one tenth speed. Bubble
	/// growth and fade, snow acceleration and stones outside play ignore it.
	/// </summary>
	public static float WeatherTimeScale
	{
		get
		{
			if (isInSlowMotion)
				return 0.1f;
			else
				return 1.0f;
		}
	}

	/// <summary>
	/// Example: a rainPoolLevel of 700 is not below 664 but is below 804, so the state is 2.
	/// </summary>
	public static int LandWaterState
	{
		get
		{
			if (rainPoolLevel < waterShallowLevel)
				return 1;
			else if (rainPoolLevel < waterDeepLevel)
				return 2;
			else
				return 3;
		}
	}

	/// <summary>
	/// Clicks on stones are checked before stones past the left line are removed and deal damage.
	/// </summary>
	protected void UpdateWeatherEffects()
	{
		if (GameSlot.IsInWeather(SceneWeatherType.hot))
			CreateHotBubble();
		if (GameSlot.IsInWeather(SceneWeatherType.cold))
			CreateSnowFlake();
		if (GameSlot.IsInWeather(SceneWeatherType.stone))
			CreateWindItem();
		if (GameSlot.IsInWeather(SceneWeatherType.water))
		{
			CreateRainDrop();
			CreateRainOnGlass();
		}
		//-------update weather effects
		MoveHotBubble();
		CheckHotBubbleRemove();
		MoveSnowFlake();
		CheckSnowFlakeRemove();
		MoveWindItem();
		CheckClickStone();
		CheckWindItemRemove();
		MoveRain();
		CheckRainRemove();

		CheckRainPoolLevel();
	}

	protected void MoveHotBubble()
	{
		// A bubble rises 400 units per second, and above y -560 it grows 0.5 and loses 0.5 alpha
		// per second, so an opaque bubble fades out about two seconds after crossing.
		for (int i = hotEffects.Count; i >= 1; i--)
		{
			//-------move bubble
			hotEffects[i - 1].transform.localPosition += new Vector3(0, 400 * WeatherTimeScale * Time.deltaTime, 0);
			//-------chande scale and alpha
			if (hotEffects[i - 1].transform.localPosition.y > -560)
			{
				hotEffects[i - 1].transform.localScale += new Vector3(0.5f * Time.deltaTime, 0.5f * Time.deltaTime, 0);
				hotEffectsImage[i - 1].color -= new Color(0, 0, 0, 0.5f * Time.deltaTime);
			}
		}
	}
	protected void CheckHotBubbleRemove()
	{
		// Bubbles are removed only by alpha and never by position.
		for (int i = hotEffects.Count; i >= 1; i--)
		{
			//-------alpha为0时删除
			if (hotEffectsImage[i - 1].color.a <= 0)
			{
				RemoveOneHotEffect(i);
			}
		}
	}
	/// <summary>
	/// The id is 1-based like the loop counters, and both lists drop the same index so images stay
	/// matched to objects.
	/// </summary>
	protected void RemoveOneHotEffect(int id)
	{
		Destroy(hotEffects[id - 1]);
		hotEffects[id - 1] = null;
		hotEffects.RemoveAt(id - 1);
		hotEffectsImage.RemoveAt(id - 1);
	}
	protected void CreateHotBubble()
	{
		// An if, not a while, adds at most one bubble per frame. The abyss boss stage triples the
		// cap and spawns up to 300 units lower, so bubbles take longer to reach the fade line.
		int maxCount = hotMaxCount;
		int extraDepth = 0;
		if (GameStatus.CurrentPlayMode == PlayMode.abyss && GameSlot.dataBag.CurrentIsAbyssBossStage)//深渊boss战时加重
		{
			maxCount *= 3;
			extraDepth = 300;
		}
		if (hotEffects.Count < maxCount)
		{
			// The integer Range(0, 2) excludes its maximum, so it picks prefab 0 or 1.
			hotEffects.Add(Instantiate(hotPrefab[UnityEngine.Random.Range(0, 2)], transform));
			hotEffects[hotEffects.Count - 1].transform.localPosition = new Vector3(UnityEngine.Random.Range(-300, 300), UnityEngine.Random.Range(-600 - extraDepth, -560), 0);
			hotEffectsImage.Add(hotEffects[hotEffects.Count - 1].GetComponent<Image>());
		}
	}
	protected void MoveSnowFlake()
	{
		for (int i = snowEffects.Count; i >= 1; i--)
		{
			//-------move snowflake
			snowEffects[i - 1].transform.localPosition += snowSpeedVector3[i - 1] * Time.deltaTime * WeatherTimeScale;
			// Velocity picks up the per-flake acceleration without the slow-motion factor.
			snowSpeedVector3[i - 1] += snowAccVector3[i - 1] * Time.deltaTime;
		}
	}
	protected void CheckSnowFlakeRemove()
	{
		// Flakes are dropped once they pass the left or bottom edge.
		for (int i = snowEffects.Count; i >= 1; i--)
		{
			//-------x < -290 or y < -500时删除
			if (snowEffects[i - 1].transform.localPosition.x < -290 || snowEffects[i - 1].transform.localPosition.y < -500)
			{
				RemoveOneSnowEffect(i);
			}
		}
	}
	protected void RemoveOneSnowEffect(int id)
	{
		Destroy(snowEffects[id - 1]);
		snowEffects[id - 1] = null;
		snowEffects.RemoveAt(id - 1);
		snowSpeedVector3.RemoveAt(id - 1);
		snowAccVector3.RemoveAt(id - 1);
	}
	protected void CreateSnowFlake()
	{
		//270-810
		int maxCount = snowMaxCount;
		// The boss-stage factor widens both the spawn x band and the leftward speed by 1.5.
		float bianzhang = 1.0f;
		if (GameStatus.CurrentPlayMode == PlayMode.abyss && GameSlot.dataBag.CurrentIsAbyssBossStage)//深渊boss战时加重
		{
			maxCount *= 3;
			bianzhang = 1.5f;
		}
		// Spawns above and to the right of view (x 270 to 809, y 480 to 1439 before scaling).
		// Speed x is -540 to -271 and y is -800, and acceleration x of -100 to -1 bends flakes
		// further left.
		while (snowEffects.Count < maxCount)
		{
			snowEffects.Add(Instantiate(snowPrefab, transform));
			//右上角放
			snowEffects[snowEffects.Count - 1].transform.localPosition = new Vector3(UnityEngine.Random.Range(270, 810) * bianzhang, UnityEngine.Random.Range(480, 1440), 0);
			//随机大小
			float change = UnityEngine.Random.Range(0.1f, 1);
			snowEffects[snowEffects.Count - 1].transform.localScale = new Vector3(change, change, 1);
			//随机横向速度
			snowSpeedVector3.Add(new Vector3(UnityEngine.Random.Range(-540, -270) * bianzhang, -800, 0));
			snowAccVector3.Add(new Vector3(UnityEngine.Random.Range(-100, 0), 0, 0));
		}
	}

	/// <summary>
	/// Removes every stone without the hit damage applied in CheckWindItemRemove.
	/// </summary>
	protected void ClearAllStone()
	{
		for (int i = windStoneEffects.Count; i >= 1; i--)
		{
			RemoveOneWindStone(i);
		}
	}
	protected void MoveWindItem()
	{
		// Trails and leaves move at fixed inspector speeds, and leaves also spin rotateSpeed
		// degrees per second about z.
		for (int i = windTrailEffects.Count; i >= 1; i--)
		{
			//-------move windTrail
			windTrailEffects[i - 1].transform.localPosition += windTrailSpeed * Time.deltaTime * WeatherTimeScale;
		}
		for (int i = windLeafEffects.Count; i >= 1; i--)
		{
			//-------move windLeaf
			windLeafEffects[i - 1].transform.localPosition += windLeafSpeed * Time.deltaTime * WeatherTimeScale;
			//-------rotate windLeaf
			Vector3 eulerAngles = windLeafEffects[i - 1].transform.localRotation.eulerAngles;
			windLeafEffects[i - 1].transform.localRotation = Quaternion.Euler(0, 0, eulerAngles.z + rotateSpeed * Time.deltaTime);
		}
		// Stones use the trail speed at full rate only in playing or playing_infopanel. In other
		// states they crawl at a tenth of it, with no slow-motion factor.
		for (int i = windStoneEffects.Count; i >= 1; i--)
		{
			//-------move windStone
			if (GameStatus.CurrentSceneState == SceneState.playing || GameStatus.CurrentSceneState == SceneState.playing_infopanel)
				windStoneEffects[i - 1].transform.localPosition += windTrailSpeed * Time.deltaTime * WeatherTimeScale;
			else
				windStoneEffects[i - 1].transform.localPosition += windTrailSpeed * 0.1f * Time.deltaTime;
		}
	}
	protected void CheckWindItemRemove()
	{
		// Trails and leaves are removed past x -370.
		for (int i = windTrailEffects.Count; i >= 1; i--)
		{
			//-------删除
			if (windTrailEffects[i - 1].transform.localPosition.x < -370)
			{
				RemoveOneWindTrail(i);
			}
		}
		for (int i = windLeafEffects.Count; i >= 1; i--)
		{
			//-------删除
			if (windLeafEffects[i - 1].transform.localPosition.x < -370)
			{
				RemoveOneWindLeaf(i);
			}
		}
		for (int i = windStoneEffects.Count; i >= 1; i--)
		{
			//扣血
			if (windStoneEffects[i - 1].transform.localPosition.x < -103)
			{
				if(GameStatus.CurrentPlayMode == PlayMode.abyss)
				{
					int lv = windStoneLv[i - 1];
					int atk = MapDataLib.mdItemLib.GetThrowAtkValueByIdAndLv(17, lv);
					GameSlot.dataBag.hero.RemoveHP(atk, UnityEngine.Random.Range(2, 6), 0, true, 1f, 17);
					SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(SentenceBank.GetStr("hit_by_weather_stone"), 29, new Color(0.7f, 0.2f, 0.2f), 
						new Vector3(-135, 280, 0), "", 0.5f));
				}
				RemoveOneWindStone(i);
			}
		}
	}
	protected void RemoveOneWindTrail(int id)
	{
		Destroy(windTrailEffects[id - 1]);
		windTrailEffects[id - 1] = null;
		windTrailEffects.RemoveAt(id - 1);
	}
	protected void RemoveOneWindLeaf(int id)
	{
		Destroy(windLeafEffects[id - 1]);
		windLeafEffects[id - 1] = null;
		windLeafEffects.RemoveAt(id - 1);
	}
	/// <summary>
	/// Also drops the level entry so windStoneLv stays aligned with windStoneEffects.
	/// </summary>
	protected void RemoveOneWindStone(int id)
	{
		Destroy(windStoneEffects[id - 1]);
		windStoneEffects[id - 1] = null;
		windStoneEffects.RemoveAt(id - 1);
		windStoneLv.RemoveAt(id - 1);
	}

	protected void CreateWindItem()
	{
		int trailMaxCount = windTrailCount;
		int leafMaxCount = windLeafCount;
		// Only the stone cap is tripled on the boss stage.
		int stoneMaxCount = windStoneCount;
		if (GameStatus.CurrentPlayMode == PlayMode.abyss && GameSlot.dataBag.CurrentIsAbyssBossStage)//深渊boss战时加重
		{
			stoneMaxCount *= 3;
		}
		// Trails and leaves are topped up to their caps every frame, just off the right edge (x
		// 370 to 809, y -480 to 479).
		while (windTrailEffects.Count < trailMaxCount)
		{
			windTrailEffects.Add(Instantiate(stoneWindPrefab[0], transform));
			//右侧竖边放
			windTrailEffects[windTrailEffects.Count - 1].transform.localPosition = new Vector3(UnityEngine.Random.Range(370, 810), UnityEngine.Random.Range(-480, 480), 0);
		}
		while (windLeafEffects.Count < leafMaxCount)
		{
			// Integer range 1 to 2 picks one of the two leaf prefabs.
			int type = UnityEngine.Random.Range(1, 3);
			windLeafEffects.Add(Instantiate(stoneWindPrefab[type], transform));
			//右侧竖边放
			windLeafEffects[windLeafEffects.Count - 1].transform.localPosition = new Vector3(UnityEngine.Random.Range(370, 810), UnityEngine.Random.Range(-480, 480), 0);
			//随机角度
			windLeafEffects[windLeafEffects.Count - 1].transform.localRotation = Quaternion.Euler(0, 0, UnityEngine.Random.Range(1, 360));
		}

		// Stones are added only on request: the cap is filled at once and the flag cleared, so
		// stones lost later aren't replaced until the next request.
		if (IsToAddWindStone)
		{
			while (windStoneEffects.Count < stoneMaxCount)
			{
				windStoneEffects.Add(Instantiate(stoneWindPrefab[3], transform));
				//顶端放
				windStoneEffects[windStoneEffects.Count - 1].transform.localPosition = new Vector3(UnityEngine.Random.Range(320, 810), UnityEngine.Random.Range(150, 410), 0);
				// The level is the current abyss stage's stone attribute, at least 1.
				windStoneLv.Add(Mathf.Max(1, GameSlot.dataBag.CurrentAbyssStage.GetSceneAttriValue(SceneWeatherType.stone)));//当前风化石等级

			}
			IsToAddWindStone = false;
		}
	}
	protected void CheckClickStone()
	{
		if (Input.GetMouseButtonDown(0))//用OnMouseDown是3D碰撞体
		{
			// The mouse position is shifted by (270, 480) and compared in local units, so it
			// matches stone positions only while local origin sits at that screen point with unit
			// scale.
			Vector3 clickPosition = new Vector3(Input.mousePosition.x - 270, Input.mousePosition.y - 480, 0);
			for (int i = windStoneEffects.Count; i >= 1; i--)
			{
				// A click within 50 units of a stone's centre takes it.
				if (Vector3.Distance(windStoneEffects[i - 1].transform.localPosition, clickPosition) < 50)//用unity Ui的2D Raycaster没成功
				{
					// With fewer than 16 bag items the stone becomes item 17 at its level. The
					// level is read before RemoveOneWindStone drops it. A full bag shows a fail
					// text and the stone stays.
					if (GameSlot.dataBag.item.Count < 16)
					{
						int lv = windStoneLv[i - 1];
						RemoveOneWindStone(i);
						GameSlot.dataBag.AddNewItem(17, lv, 0);
						string str = SentenceBank.GetStr("abyss_bag_absorb_stone");
						SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(str, 39, new Color(0.7f, 0.2f, 0.2f), 
							new Vector3(0, -100 - GameStatus.weatherAbsorbTextBulletCount * 40, 0), "", 0.5f));
					}
					else
					{
						string str = SentenceBank.GetStr("abyss_bag_absorb_stone_fail");
						SuperTextBullet.superTextBulletList.Add(new SuperTextBullet(str, 39, new Color(0.7f, 0.2f, 0.2f), new Vector3(0, 100, 0), "", 0.5f));
					}
					// Returning after the first matched stone means one click takes at most one
					// stone.
					return;//一次只能一个
				}
			}
		}
	}
	protected void MoveRain()
	{
		for (int i = rainEffects.Count; i >= 1; i--)
		{
			//-------move rain
			rainEffects[i - 1].transform.localPosition += rainSpeedVector3[i - 1] * Time.deltaTime * WeatherTimeScale;
		}
		// Each glass drop counts its lifetime down, and in the last second alpha equals time left,
		// so it fades from 1 to 0.
		for (int i = rainOnGlassEffects.Count; i >= 1; i--)
		{
			rainOnGlassCD[i - 1] -= Time.deltaTime;
			if (rainOnGlassCD[i - 1] < 1)
			{
				rainOnGlassImage[i - 1].color = new Color(1, 1, 1, rainOnGlassCD[i - 1]);
			}
			else
			{
				rainOnGlassImage[i - 1].color = Color.white;
			}
		}
	}
	protected void CheckRainRemove()
	{
		for (int i = rainEffects.Count; i >= 1; i--)
		{
			//x < -290 or y < -500时删除
			if (rainEffects[i - 1].transform.localPosition.x < -290 || rainEffects[i - 1].transform.localPosition.y < -500)
			{
				RemoveOneRainEffect(i);
			}
		}

		for (int i = rainOnGlassEffects.Count; i >= 1; i--)
		{
			// A glass drop goes when its lifetime passes zero or its bottom (y minus 40 times
			// scale) sinks under the pool surface at rainPoolLevel - 480. With level 664 the
			// surface is at 184, so a drop at y 200 and scale 0.5 has bottom 180 and is removed.
			if (rainOnGlassCD[i - 1] < 0 || rainOnGlassEffects[i - 1].transform.localPosition.y - 40 * rainOnGlassEffects[i - 1].transform.localScale.x
				< rainPoolLevel - 480)
			{
				RemoveOneRainOnGlassEffect(i);
			}
		}
	}
	protected void CheckRainPoolLevel()
	{
		// The pool level moves toward the target at rainPoolLevelChangeSpeed per second, three
		// times faster on a water abyss boss stage. The 0.1 dead band and the clamps stop it
		// overshooting or jittering.
		int speed = 1;
		if (GameStatus.CurrentPlayMode == PlayMode.abyss && GameSlot.dataBag.CurrentIsAbyssBossStage && GameSlot.dataBag.CurrentAbyssStage.HasSceneAttriType(SceneWeatherType.water))//深渊boss战时加重
		{
			speed = 3;
		}
		if (rainPoolLevel < rainPoolTargetLevel -0.1f)
		{
			rainPoolLevel += rainPoolLevelChangeSpeed * Time.deltaTime * speed;
			if (rainPoolLevel >= rainPoolTargetLevel)
				rainPoolLevel = rainPoolTargetLevel;
		}
		if (rainPoolLevel > rainPoolTargetLevel + 0.1f)
		{
			rainPoolLevel -= rainPoolLevelChangeSpeed * Time.deltaTime * speed;
			if (rainPoolLevel <= rainPoolTargetLevel)
				rainPoolLevel = rainPoolTargetLevel;
		}
		
		// The pool is shown only above level 0. poolCordX scrolls left and wraps by 540 once it
		// reaches -270, so the wave image repeats every 540 units. For level 664 the y is -296.
		if(rainPoolLevel > 0)
		{
			rainPool.transform.localScale = Vector3.one;
			poolCordX -= rainPoolWaveMoveSpeed * Time.deltaTime * speed;
			if (poolCordX <= -270)
				poolCordX += 540;
			rainPool.transform.localPosition = new Vector3(poolCordX, -480-480+ rainPoolLevel, 0);
		}
		else
		{
			rainPool.transform.localScale = Vector3.zero;
		}

		// The hint follows the target level, not the current one, and shows only in playing
		// scenes. The text shows the cooldown while shakeCD is above 0.01; shakeCD is not changed
		// here.
		if (rainPoolTargetLevel >= waterDeepLevel && GameStatus.CurrentSceneState == SceneState.playing)
		{
			suckWaterHint.transform.localScale = Vector3.one;
			if (shakeCD > 0.01f)
			{
				suckWaterCDText.text = "冷却中……" + MyStrFunc.GetRecordTimeByFloat(shakeCD);
			}
			else
			{
				suckWaterCDText.text = "";
			}
		}
		else
		{
			suckWaterHint.transform.localScale = Vector3.zero;
		}
	}
	protected void RemoveOneRainEffect(int id)
	{
		Destroy(rainEffects[id - 1]);
		rainEffects[id - 1] = null;
		rainEffects.RemoveAt(id - 1);
		rainSpeedVector3.RemoveAt(id - 1);
	}
	protected void RemoveOneRainOnGlassEffect(int id)
	{
		Destroy(rainOnGlassEffects[id - 1]);
		rainOnGlassEffects[id - 1] = null;
		rainOnGlassEffects.RemoveAt(id - 1);
		rainOnGlassCD.RemoveAt(id - 1);
		rainOnGlassImage.RemoveAt(id - 1);
	}
	protected void CreateRainDrop()
	{
		int maxCount = rainMaxCount;
		if (GameStatus.CurrentPlayMode == PlayMode.abyss && GameSlot.dataBag.CurrentIsAbyssBossStage)//深渊boss战时加重
		{
			maxCount *= 3;
		}
		// Raindrops are filled to the cap at once, above and right of view, each tilted 59 to 62
		// degrees.
		while (rainEffects.Count < maxCount)
		{
			rainEffects.Add(Instantiate(rainPrefab[0], transform));
			rainEffects[rainEffects.Count - 1].transform.localPosition = new Vector3(UnityEngine.Random.Range(270, 810), UnityEngine.Random.Range(480, 1440), 0);
			//随机大小
			float change = UnityEngine.Random.Range(0.8f, 1);
			rainEffects[rainEffects.Count - 1].transform.localScale = new Vector3(change, change, 1);
			//倾斜角度
			Vector3 tilt = new Vector3(0, 0, UnityEngine.Random.Range(59f, 62f));
			rainEffects[rainEffects.Count - 1].transform.localRotation = Quaternion.Euler(tilt);
			// The speed magnitude stays fixed and is split along the tilt. At 60 degrees x is
			// about -550.7 and y about -953.9, so drops fall down and left.
			float rainSpeed = 1101.45f;//z:50=1342.73 z:59=1101.45f z:60=1091.9 z:62=1048.8 1038.1
			float x = -rainSpeed * Mathf.Cos(tilt.z / 180 * 3.1415926f);
			float y = -rainSpeed * Mathf.Sin(tilt.z / 180 * 3.1415926f);
			rainSpeedVector3.Add(new Vector3(x, y, 0));
		}
	}
	protected void CreateRainOnGlass()
	{
		int maxCount = rainOnGlassMaxCount;
		if (GameStatus.CurrentPlayMode == PlayMode.abyss && GameSlot.dataBag.CurrentIsAbyssBossStage)//深渊boss战时加重
		{
			maxCount *=3;
		}
		while (rainOnGlassEffects.Count < maxCount)
		{
			rainOnGlassEffects.Add(Instantiate(rainPrefab[1], transform));
			// Glass drops span the width, from the pool surface (capped at 479 so the range stays
			// valid) up to 480, and live 4 to 7 seconds.
			rainOnGlassEffects[rainOnGlassEffects.Count - 1].transform.localPosition = new Vector3(UnityEngine.Random.Range(-270, 270),
				UnityEngine.Random.Range(Mathf.Min(479,-480+rainPoolLevel), 480), 0);
			//随机大小
			float change = UnityEngine.Random.Range(0.5f, 1);
			rainOnGlassEffects[rainOnGlassEffects.Count - 1].transform.localScale = new Vector3(change, change, 1);
			
			rainOnGlassImage.Add(rainOnGlassEffects[rainOnGlassEffects.Count - 1].GetComponent<Image>());
			rainOnGlassCD.Add(UnityEngine.Random.Range(4f, 7f));

			
		}
	}

	public GameObject snowPrefab;
	public GameObject[] hotPrefab = new GameObject[2];
	/// <summary>
	/// Index 0 is the trail, 1 and 2 are leaves, and 3 is the stone.
	/// </summary>
	public GameObject[] stoneWindPrefab = new GameObject[4];
	/// <summary>
	/// Index 0 is the falling drop and 1 is the drop on glass.
	/// </summary>
	public GameObject[] rainPrefab = new GameObject[2];

	public GameObject rainPool;//雨天显示的水池图片
	public GameObject suckWaterHint;//吸水提示
	public GameObject suckWaterCD;
	private Text suckWaterCDText;
	//天气预设张数
	private List<GameObject> hotEffects = new List<GameObject>();
	private List<Image> hotEffectsImage = new List<Image>();//解决multi get comp 报错
	private List<GameObject> snowEffects = new List<GameObject>();
	private List<Vector3> snowSpeedVector3 = new List<Vector3>();
	private List<Vector3> snowAccVector3 = new List<Vector3>();
	//
	private List<GameObject> windTrailEffects = new List<GameObject>();
	private List<GameObject> windLeafEffects = new List<GameObject>();
	private List<GameObject> windStoneEffects = new List<GameObject>();
	private List<int> windStoneLv = new List<int>();
	//
	private List<GameObject> rainEffects = new List<GameObject>();
	private List<Vector3> rainSpeedVector3 = new List<Vector3>();
	//
	private List<GameObject> rainOnGlassEffects = new List<GameObject>();
	private List<Image> rainOnGlassImage = new List<Image>();
	private List<float> rainOnGlassCD = new List<float>();
	//

	public int hotMaxCount;
	public int snowMaxCount;
	//
	public int windTrailCount;
	public int windLeafCount;
	public int windStoneCount;
	public Vector3 windTrailSpeed;
	public Vector3 windLeafSpeed;
	//
	public float rotateSpeed;
	public int rainMaxCount;
	public int rainOnGlassMaxCount;
	public int rainPoolWaveMoveSpeed = 100;
	public int rainPoolLevelChangeSpeed = 25;

	public static bool isInSlowMotion;

	public static bool IsToAddWindStone;
	public static bool IsToRemoveAllStone;

	/// <summary>
	/// The current pool height. Other code sets rainPoolTargetLevel and this level eases toward it.
	/// </summary>
	public static float rainPoolLevel;
	public static float rainPoolTargetLevel;
	public static float shakeCD;

	/// <summary>
	/// Pool thresholds used by LandWaterState and the suck-water hint.
	/// </summary>
	public const int waterShallowLevel = 664;
	public const int waterDeepLevel = 804;

	/// <summary>
	/// Starts at 270 and cycles within (-270, 270].
	/// </summary>
	private float poolCordX = 270;//水波纹渲染pool用的循环坐标
}
