/*
 * Drives a 24-hour day-night cycle for a UI scene. Each frame during play it eases a weather tint,
 * moves the sun and moon along arcs, tints the sky, foreground and cloud images, and scrolls two
 * clouds. The clock t changes only through requests posted in GameSlot.newDayNightTime. A request
 * is applied at once when GameSlot.instantTimeChange is set, or else stepped toward by the ChangeT
 * coroutine. The value 99999 means no request is pending and is put back as soon as a request is
 * taken. Start must run before Update, because ChangeBright uses the Image components that Start
 * caches.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class CODayNight : MonoBehaviour
{
	[SerializeField]
	private GameObject sky;

	[SerializeField]
	private GameObject star;

	[SerializeField]
	private GameObject front;

	[SerializeField]
	private GameObject[] cloud = new GameObject[2];

	[SerializeField]
	private float cloudSpeed = 50f;

	[SerializeField]
	private GameObject sun;

	[SerializeField]
	private GameObject moon;

	private Image skyImage;

	private Image starImage;

	private Image frontImage;

	private Image[] cloudImage = new Image[2];

	/// <summary>
	/// Clock in hours; it can go below zero while ChangeT crosses midnight, so read it through T.
	/// </summary>
	private float t = 18f;

	/// <summary>
	/// Per-channel multipliers that scale every tint, eased each frame toward a target chosen by
	/// the current weather.
	/// </summary>
	private Vector3 weatherDarkCoef = Vector3.one;

	private void Start()
	{
		this.skyImage = this.sky.GetComponent<Image>();
		this.starImage = this.star.GetComponent<Image>();
		this.frontImage = this.front.GetComponent<Image>();
		for (int i = 1; i <= 2; i++)
		{
			this.cloudImage[i - 1] = this.cloud[i - 1].GetComponent<Image>();
		}
	}

	private void Update()
	{
		if (GameStatus.CurrentSceneState == SceneState.playing || GameStatus.CurrentSceneState == SceneState.playing_story || GameStatus.CurrentSceneState == SceneState.playing_chapter || GameStatus.CurrentSceneState == SceneState.playing_infopanel)
		{
			if (GameStatus.CurrentPlayMode == PlayMode.normal)
			{
				this.ChangeBright();
				this.MoveCloud();
				this.CheckNewDayNightTime();
			}
		}
	}

	private void CheckNewDayNightTime()
	{
		if (GameSlot.instantTimeChange)
		{
			GameSlot.instantTimeChange = false;
			// The request is in thousandths of an hour, so 6500 gives 6.5; ChangeBright runs again
			// so the jump shows this frame.
			this.t = GameSlot.newDayNightTime * 0.001f;
			GameSlot.newDayNightTime = 99999;
			this.ChangeBright();
		}
		else if (GameSlot.newDayNightTime != 99999)
		{
			// Stopping by name first lets a new request replace a transition that is still
			// running, instead of two coroutines both advancing t.
			StopCoroutine("ChangeT");
			StartCoroutine("ChangeT");
		}
	}

	private IEnumerator ChangeT()
	{
		int newTime = GameSlot.newDayNightTime;
		// Cleared before the first yield, which runs inside StartCoroutine, so the next Update
		// does not restart the coroutine.
		GameSlot.newDayNightTime = 99999;
		if (newTime * 0.001f < this.t)
		{
			// An earlier target is reached by going forward through midnight: from t 22 to target
			// 6, t becomes -2 and then climbs 8 hours.
			this.t -= 24f;
		}
		while (this.t < newTime * 0.001f)
		{
			// Each frame adds the frame's seconds plus RealReadRushPower as hours, then clamps to
			// the target so the loop ends exactly on it.
			this.t += Time.deltaTime + GameSlot.RealReadRushPower;
			if (this.t > newTime * 0.001f)
			{
				this.t = newTime * 0.001f;
			}
			yield return 0;
		}
	}

	public float T
	{
		get
		{
			// Maps the negative values that ChangeT creates back into the 0 to 24 range, so -2
			// reads as 22.
			if (this.t < 0f)
			{
				return this.t + 24f;
			}
			return this.t;
		}
	}

	private void ChangeBright()
	{
		if (GameStatus.CurrentPlayMode == PlayMode.normal)
		{
			if (GameSlot.IsInWaterWeather || GameSlot.IsInSnowWeather)
			{
				// Moves a share of 5 times the frame time toward the target each frame, so weather
				// tints fade in instead of snapping.
				this.weatherDarkCoef = Vector3.Lerp(this.weatherDarkCoef, new Vector3(0.5f, 0.5f, 0.6f), 5f * Time.deltaTime);
			}
			else if (GameSlot.IsInHotWeather)
			{
				this.weatherDarkCoef = Vector3.Lerp(this.weatherDarkCoef, new Vector3(1f, 0.5f, 0.5f), 5f * Time.deltaTime);
			}
			else
			{
				this.weatherDarkCoef = Vector3.Lerp(this.weatherDarkCoef, new Vector3(1f, 1f, 1f), 5f * Time.deltaTime);
			}
		}
		if (this.T < 4f)
		{
			this.sun.transform.localPosition = new Vector3(300f, -400f, 0f);
		}
		else if (this.T < 20f)
		{
			// From 4 to 20 the angle runs from 0 to pi, so the sun rises at x 400, peaks at (0,
			// 400) at T 12 and sets at x -400; otherwise it waits at (300, -400).
			float height = Mathf.Sin((this.T - 4f) / 16f * Mathf.PI) * 800f;
			float x = Mathf.Cos((this.T - 4f) / 16f * Mathf.PI) * 400f;
			this.sun.transform.localPosition = new Vector3(x, -400f + height, 0f);
		}
		else
		{
			this.sun.transform.localPosition = new Vector3(300f, -400f, 0f);
		}
		if (this.T < 8f)
		{
			// The moon's arc spans 16 to 8 across midnight, and both branches give an angle of
			// pi/2 at midnight, so it stays at the top, (0, 400), with no jump.
			float height = Mathf.Sin((this.T + 8f) / 16f * Mathf.PI) * 800f;
			float x = Mathf.Cos((this.T + 8f) / 16f * Mathf.PI) * 400f;
			this.moon.transform.localPosition = new Vector3(x, -400f + height, 0f);
		}
		else if (this.T < 16f)
		{
			this.moon.transform.localPosition = new Vector3(300f, -400f, 0f);
		}
		else
		{
			float height = Mathf.Sin((this.T - 16f) / 16f * Mathf.PI) * 800f;
			float x = Mathf.Cos((this.T - 16f) / 16f * Mathf.PI) * 400f;
			this.moon.transform.localPosition = new Vector3(x, -400f + height, 0f);
		}
		Color tint = Color.white;
		if (this.T < 4f)
		{
			tint = new Color(0.2f * this.weatherDarkCoef.x, 0.2f * this.weatherDarkCoef.y, 0.2f * this.weatherDarkCoef.z);
			this.skyImage.color = tint;
			this.starImage.color = new Color(1f, 1f, 1f, 1f);
			this.frontImage.color = tint;
			this.cloudImage[0].color = tint;
			this.cloudImage[1].color = tint;
		}
		else if (this.T < 8f)
		{
			// Dawn ramps brightness from 0.2 to 1 while the stars fade out; at T 6 the tint is 0.6
			// times the weather factor and star alpha is 0.5. The dusk branch mirrors this.
			tint = new Color((0.2f + (this.T - 4f) / 4f * 0.8f) * this.weatherDarkCoef.x, (0.2f + (this.T - 4f) / 4f * 0.8f) * this.weatherDarkCoef.y, (0.2f + (this.T - 4f) / 4f * 0.8f) * this.weatherDarkCoef.z);
			this.skyImage.color = tint;
			this.starImage.color = new Color(1f, 1f, 1f, 1f - (this.T - 4f) / 4f);
			this.frontImage.color = tint;
			this.cloudImage[0].color = tint;
			this.cloudImage[1].color = tint;
		}
		else if (this.T < 16f)
		{
			tint = new Color(1f * this.weatherDarkCoef.x, 1f * this.weatherDarkCoef.y, 1f * this.weatherDarkCoef.z);
			this.skyImage.color = tint;
			this.starImage.color = new Color(1f, 1f, 1f, 0f);
			this.frontImage.color = tint;
			this.cloudImage[0].color = tint;
			this.cloudImage[1].color = tint;
		}
		else if (this.T < 20f)
		{
			tint = new Color((1f - (this.T - 16f) / 4f * 0.8f) * this.weatherDarkCoef.x, (1f - (this.T - 16f) / 4f * 0.8f) * this.weatherDarkCoef.y, (1f - (this.T - 16f) / 4f * 0.8f) * this.weatherDarkCoef.z);
			this.skyImage.color = tint;
			this.starImage.color = new Color(1f, 1f, 1f, (this.T - 16f) / 4f);
			this.frontImage.color = tint;
			this.cloudImage[0].color = tint;
			this.cloudImage[1].color = tint;
		}
		else
		{
			tint = new Color(0.2f * this.weatherDarkCoef.x, 0.2f * this.weatherDarkCoef.y, 0.2f * this.weatherDarkCoef.z);
			this.skyImage.color = tint;
			this.starImage.color = new Color(1f, 1f, 1f, 1f);
			this.frontImage.color = tint;
			this.cloudImage[0].color = tint;
			this.cloudImage[1].color = tint;
		}
	}

	private void MoveCloud()
	{
		for (int i = 1; i <= 2; i++)
		{
			this.cloud[i - 1].transform.localPosition -= new Vector3(this.cloudSpeed * Time.deltaTime, 0f, 0f);
			// Shifting by 810 once x passes -405 makes each cloud loop across a strip from -405 to
			// 405.
			if (this.cloud[i - 1].transform.localPosition.x < -405f)
			{
				this.cloud[i - 1].transform.localPosition += new Vector3(810f, 0f, 0f);
			}
		}
	}
}
