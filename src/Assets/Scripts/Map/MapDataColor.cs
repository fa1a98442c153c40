/*
 * Fills a static grid of colors from the first "sceneColor" element, whose text is split by ','
 * and '|' into rows of color strings. Each cell is parsed as an HTML color string. Every load
 * clears the previous grid.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Xml;

public class MapDataColor// xml color
{
    public static List<List<Color>> abyssSceneTextColor = new List<List<Color>>();
    public static void LoadData(string dataStr)
    {
        XmlDocument doc = new XmlDocument();
        doc.LoadXml(dataStr);
        List<List<string>> splitStr =MyStrFunc.Get2DSplitStringByChar(doc.GetElementsByTagName("sceneColor")[0].InnerText,',','|');
        abyssSceneTextColor.Clear();
        for (int i = 1; i <= splitStr.Count; i++)
        {
            abyssSceneTextColor.Add(new List<Color>());
            for (int j = 1; j <= splitStr[i - 1].Count; j++)
            {
                // The white placeholder is added first so the cell still exists, and later cells
                // keep their positions, when parsing fails.
                abyssSceneTextColor[i - 1].Add(Color.white);
                Color tempColor;
                if (ColorUtility.TryParseHtmlString(splitStr[i - 1][j - 1], out tempColor))
                {
                    abyssSceneTextColor[i - 1][j - 1] = tempColor;
                }
            }  
        }
    }
}
