/*
 * Parses a story knot from XML. For each officialSlot element it builds a MapDataOfficialSlot and
 * takes the knotTitle and endingType at the same index; errorId stays 0 on success.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

public class MapDataStoryKnot
{
	public List<MapDataOfficialSlot> officialSlot = new List<MapDataOfficialSlot>();
	public List<string> knotTitle = new List<string>();
	public List<int> endingType = new List<int>();
	public int errorId;

	private void Init()
	{
		this.officialSlot.Clear();
		this.knotTitle.Clear();
		this.endingType.Clear();
		this.errorId = 0;
	}

	public MapDataStoryKnot()
	{
		this.Init();
	}

	public MapDataStoryKnot(string dataStr)
	{
		this.Init();
		XmlDocument xmlDocument = new XmlDocument();
		try
		{
			xmlDocument.LoadXml(dataStr);
			int count = xmlDocument.GetElementsByTagName("officialSlot").Count;
			for (int i = 1; i <= count; i++)
			{
				this.officialSlot.Add(new MapDataOfficialSlot(xmlDocument.GetElementsByTagName("officialSlot")[i - 1].InnerText, false));
				this.knotTitle.Add(xmlDocument.GetElementsByTagName("knotTitle")[i - 1].InnerText);
				this.endingType.Add(int.Parse(xmlDocument.GetElementsByTagName("endingType")[i - 1].InnerText));
				// A bad slot sets errorId to 11 and stops parsing, leaving entries up to and
				// including that slot in the lists.
				if (this.officialSlot[i - 1].errorId > 0)
				{
					this.errorId = 11;
					Debug.Log("wrong official slot at #" + i);
					break;
				}
			}
		}
		catch
		{
			// Malformed XML, fewer knotTitle or endingType elements than slots, or a non-integer
			// endingType ends up here with errorId 1.
			Debug.Log("error at official slot xml;");
			this.errorId = 1;
		}
	}
}
