/*
 * Reads a list of id/description pairs and a list of integers from an XML string. Each "e" element
 * is copied into its own document so its "id" and "desc" children can be found by tag. Any
 * exception during parsing sets errorId to 1 and keeps the entries read so far. The lookups scan
 * the list in order and return "" when no id matches.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;


public class MapDataAttribute
{
    public int id;
    public string desc;

    public MapDataAttribute()
    {
        id = 0;
        desc = "";
    }
    public MapDataAttribute(int newId, string newDesc)
    {
        id = newId;
        desc = newDesc;
    }

    public string OutputStr
    {
        get
        {
            string outputStr = "";
            outputStr += id + ":" + desc;
            return outputStr;
        }
    }
}
public class MapDataAttriLib
{
    public int errorId;
    public List<MapDataAttribute> attriList = new List<MapDataAttribute>();

    public List<int> percent_divide_10_List = new List<int>();

    private void Init()
    {
        attriList.Clear();
    }
    public MapDataAttriLib()
    {
        Init();
    }
    public MapDataAttriLib(string dataStr)
    {
        Init();
        LoadFromStr( dataStr);
    }
    void LoadFromStr(string dataStr)
    {
        XmlDocument xdc1 = new XmlDocument();
        XmlDocument xdc2 = new XmlDocument();
        // With no resolver, external resources referenced by the XML are not fetched.
        xdc1.XmlResolver = null;
        xdc2.XmlResolver = null;
        try
        {
            xdc1.LoadXml(dataStr);
            int max = xdc1.GetElementsByTagName("e").Count;
            for (var i = 1; i <= max; i++)
            {
                // Parsing the element on its own makes GetElementsByTagName("id")[0] return this
                // element's id rather than the first id in the whole document.
                xdc2.LoadXml(xdc1.GetElementsByTagName("e")[i - 1].OuterXml);
                attriList.Add(new MapDataAttribute(int.Parse(xdc2.GetElementsByTagName("id")[0].InnerText), xdc2.GetElementsByTagName("desc")[0].InnerText));
            }

            // If this tag is missing, the [0] index returns null and reading InnerText throws,
            // which leads to the catch block.
            percent_divide_10_List = MyStrFunc.GetSplitIntByChar(xdc1.GetElementsByTagName("percent_divide_10")[0].InnerText);
        }
        catch
        {
            // attriList keeps the entries added before the failure; errorId remains 0 when loading
            // succeeds.
            errorId = 1;
        }
    }
    public void Output()
    {
        string outputStr = "attriLib\n";
        for (var i = 1; i <= attriList.Count; i++)
        {
            outputStr += attriList[i - 1].OutputStr + "\n";
        }
        Debug.Log(outputStr);
    }
    /// <summary>
    /// Returns the description of the first entry with a matching id, or "" if none matches; the
    /// overload below does the same for an AttributeType.
    /// </summary>
    public string GetDescByAttriId(int id)
    {
        for(int i = 1; i <= attriList.Count; i++)
        {
            if(attriList[i-1].id == id)return attriList[i - 1].desc;
        }
        return "";
    }
    public string GetDescByAttriId(AttributeType type)
    {
        for (int i = 1; i <= attriList.Count; i++)
        {
            if (attriList[i - 1].id == (int)type) 
                return attriList[i - 1].desc;
        }
        return "";
    }
}
