/*
 * Draws scrolling, colour-cycling text labels in Unity's immediate-mode GUI from the shared
 * TextBullet.textBulletList. Each label moves left and is dropped from the list once it has left
 * the screen. Start sets up five GUI styles; only the bullet style is used when drawing.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class MainGame : MonoBehaviour
{
	private GUIStyle fontBullet = new GUIStyle();

	private GUIStyle fontstyleSystem = new GUIStyle();

	private GUIStyle fontstyleExp = new GUIStyle();

	private GUIStyle fontstyleLightCheck = new GUIStyle();

	private GUIStyle fontstyleBalance = new GUIStyle();

	private void Start()
	{
		this.fontstyleSystem.normal.background = null;
		this.fontstyleSystem.normal.textColor = new Color(0.3f, 0.1f, 0.1f, 0.8f);
		this.fontstyleSystem.fontSize = 23;
		this.fontBullet.normal.background = null;
		this.fontBullet.normal.textColor = new Color(0.25f, 0.25f, 0.25f);
		this.fontBullet.fontSize = 24;
		this.fontstyleExp.normal.background = null;
		this.fontstyleExp.normal.textColor = new Color(0.25f, 0.25f, 0.25f);
		this.fontstyleExp.fontSize = 24;
		this.fontstyleLightCheck.normal.background = null;
		this.fontstyleLightCheck.normal.textColor = new Color(0.9f, 0.7f, 0.7f);
		this.fontstyleLightCheck.fontSize = 24;
		this.fontstyleBalance.normal.background = null;
		this.fontstyleBalance.normal.textColor = new Color(0.9f, 0.7f, 0.7f);
		this.fontstyleBalance.fontSize = 24;
	}

	private void Update()
	{
	}

	private void OnGUI()
	{
		this.ShowBullet();
	}

	private void ShowBullet()
	{
	    if (TextBullet.textBulletList.Count <= 0) return;
	    // Each channel is a cosine at 32 radians per second with its own phase, so the colour
	    // cycles about five times a second.
	    this.fontBullet.normal.textColor = new Color(0.2f + Mathf.Cos(Time.time * 32f + 1.56f) * 0.8f, 0.2f + Mathf.Cos(Time.time * 32f + 2.34f) * 0.8f, 0.2f + Mathf.Cos(Time.time * 32f) * 0.8f, 0.8f);
	    // Walks backwards so that RemoveAt does not shift entries that have not been visited yet.
	    for (int i = TextBullet.textBulletList.Count; i >= 1; i--)
	    {
	        GUI.Label(TextBullet.textBulletList[i - 1].position, TextBullet.textBulletList[i - 1].text, this.fontBullet);
	        // OnGUI runs for several events per frame; moving only on Repaint advances each label
	        // once per frame.
	        if (Event.current.type == EventType.Repaint) TextBullet.textBulletList[i - 1].position.x -= TextBullet.textBulletList[i - 1].speed * Time.deltaTime;
	        // Text length times 24, the font size, estimates the label width; a label is removed
	        // once its estimated right end reaches x 0.
	        if (TextBullet.textBulletList[i - 1].position.x + TextBullet.textBulletList[i - 1].text.Length * 24f <= 0f)
	        {
	            TextBullet.textBulletList.RemoveAt(i - 1);
	        }
	    }
	}
}
