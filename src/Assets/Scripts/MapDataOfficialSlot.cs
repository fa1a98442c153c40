/*
 * Parses a bag record of the form bagLv#bagExp|id#lv#flag,... into three parallel item lists, and
 * DataStr writes it back in the same form. Both constructors parse at once. The second one can
 * also log the text rebuilt from the parsed values.
 */
using System.Collections.Generic;
using UnityEngine;

public class MapDataOfficialSlot
{
	public int bagLv = 1;
	public int bagExp;
	public List<int> itemId = new List<int>();
	public List<int> itemLv = new List<int>();
	public List<int> isImportant = new List<int>();
	/// <summary>
	/// errorId is 0 after a successful parse and 1 after any exception while parsing.
	/// </summary>
	public int errorId;

	public MapDataOfficialSlot(string dataStr)
	{
		this.LoadData(dataStr);
	}

	public MapDataOfficialSlot(string dataStr, bool isLog)
	{
		this.LoadData(dataStr);
		if (isLog)
		{
			Debug.Log(this.DataStr);
		}
	}

	//bagLv#bagExp|itemId#itemLv#isImportant,itemId#itemLv#isImportant,…
	private void LoadData(string dataStr)
	{
		this.errorId = 0;
		try
		{
			string[] parts = dataStr.Split('|');
			string[] bagStr = parts[0].Split('#');
			this.bagLv = int.Parse(bagStr[0]);
			this.bagExp = int.Parse(bagStr[1]);
			// An empty item part, as in "3#120|", leaves all three lists empty. A string with no
			// '|' makes parts[1] throw, and control lands in the catch.
			if (parts[1] != "")
			{
				string[] itemStr = parts[1].Split(',');
				// Items are added in order, so index i in itemId, itemLv and isImportant always
				// describes the same item.
				for (int i = 1; i <= itemStr.Length; i++)
				{
					string[] oneItem = itemStr[i - 1].Split('#');
					int newItemId = int.Parse(oneItem[0]), newItemLv = int.Parse(oneItem[1]), newIsImportant = int.Parse(oneItem[2]);
					this.itemId.Add(newItemId);
					this.itemLv.Add(newItemLv);
					this.isImportant.Add(newIsImportant);
				}
			}
		}
		catch
		{
			Debug.Log("wrong official slot:" + dataStr);
			this.errorId = 1;
		}
	}

	public int ItemLevelSum
	{
		get
		{
			int sum = 0;
			// Sums the levels of every item, for example levels 2 and 4 give 6. An empty bag gives
			// 0.
			for (int i = 1; i <= this.itemLv.Count; i++)
			{
				sum += this.itemLv[i - 1];
			}
			return sum;
		}
	}

	public string DataStr
	{
		get
		{
			// bagLv 3, bagExp 120 and items (5,2,1),(7,4,0) give "3#120|5#2#1,7#4#0", which
			// LoadData reads back to the same values. With no items the result is "3#120|".
			string str = this.bagLv + "#" + this.bagExp + "|";
			for (int i = 1; i <= this.itemId.Count; i++)
			{
				str += this.itemId[i - 1] + "#" + this.itemLv[i - 1] + "#" + this.isImportant[i - 1];
				if (i < this.itemId.Count)
				{
					str += ",";
				}
			}
			return str;
		}
	}
}
