/*
 * Parses the story-knot XML into per-timeline lists of titles, ending types and official slots,
 * plus a flat list of every knot with its timeline and knot number. Each timeLine element goes to
 * MapDataStoryKnot. The first one reporting an error stops the loop and its errorId is kept, while
 * any exception sets errorId to 1.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

//<storyKnots><timeLine>…</timeLine>…</storyKnots>，每个timeLine由MapDataStoryKnot读取；下标为[timeLine-1][knot-1]
public class MapDataStoryKnotLib
{
	public List<List<string>> title = new List<List<string>>();
	public List<List<int>> endingType = new List<List<int>>();
	public List<List<MapDataOfficialSlot>> officialSlot = new List<List<MapDataOfficialSlot>>();
	public List<List<int>> id = new List<List<int>>();      //按时间线顺序的总节点号，从1开始
	public List<MapDataStoryKnotUnit> knotList = new List<MapDataStoryKnotUnit>();
	public int errorId;

	public MapDataStoryKnotLib(string storyKnotsOuterXml)
	{
		XmlDocument xmlDocument = new XmlDocument();
		try
		{
			xmlDocument.LoadXml(storyKnotsOuterXml);
			XmlNodeList timeLines = xmlDocument.GetElementsByTagName("timeLine");
			int knotCount = 0;
			// Timelines read before a failing one stay in the lists, so a nonzero errorId can come
			// with partly filled lists.
			for (int i = 1; i <= timeLines.Count; i++)
			{
				MapDataStoryKnot storyKnot = new MapDataStoryKnot(timeLines[i - 1].OuterXml);
				if (storyKnot.errorId > 0)
				{
					this.errorId = storyKnot.errorId;
					Debug.Log("wrong story knots at timeLine #" + i);
					break;
				}
				this.title.Add(storyKnot.knotTitle);
				this.endingType.Add(storyKnot.endingType);
				this.officialSlot.Add(storyKnot.officialSlot);
				this.id.Add(new List<int>());
				// Knots per timeline follow endingType's length. E.g. timelines of 3 and 2 knots
				// give id [[1,2,3],[4,5]] and knotList entries (1,1) through (2,2).
				for (int j = 1; j <= storyKnot.endingType.Count; j++)
				{
					knotCount++;
					this.id[i - 1].Add(knotCount);
					this.knotList.Add(new MapDataStoryKnotUnit(i, j, storyKnot.endingType[j - 1]));
				}
			}
		}
		catch
		{
			Debug.Log("error at story knots xml;");
			this.errorId = 1;
		}
	}
}

public class MapDataStoryKnotUnit
{
	public int timeLineId;
	public int knotId;
	public int endingType;

	public MapDataStoryKnotUnit(int newTimeLineId, int newKnotId, int newEndingType)
	{
		this.timeLineId = newTimeLineId;
		this.knotId = newKnotId;
		this.endingType = newEndingType;
	}
}
