/*
 * Reads per-level records from an XML string into three lists that share one index: the experience
 * each level needs, the maximum energy at that level, and the running total of experience needed
 * before that level. LoadFromStr clears the lists and refills them in that order. If a value is
 * missing or not a number, it sets errorId to 1 and shows an error bullet, and the lists keep
 * whatever was added before the failure. Output logs one comma-joined line per level.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Xml;

public class MapDataBag// xml 读取
{
        //bag
    public int maxLevel;

    public List<int> expNeed = new List<int>();
    public List<int> maxEnergy = new List<int>();
    public List<int> expNeedSum = new List<int>();
    public int errorId;

    public MapDataBag()
    {
        expNeed.Clear();
        maxEnergy.Clear();
        expNeedSum.Clear();
    }

    public MapDataBag(string dataStr)
    {
        LoadFromStr(dataStr);
    }

    public void LoadFromStr(string dataStr)
    {
        XmlDocument doc = new XmlDocument();
        // LoadXml runs outside the try, so malformed XML throws to the caller instead of setting
        // errorId.
        doc.LoadXml(dataStr);

        expNeed.Clear();
        maxEnergy.Clear();
        expNeedSum.Clear();

        try
        {
            // Each level's maxEnergy is read at the same position as its expNeed, so the data
            // needs at least as many maxEnergy elements as expNeed elements, or the catch block
            // runs.
            maxLevel = doc.GetElementsByTagName("expNeed").Count;
            for (int i = 1; i <= maxLevel; i++)
            {
                expNeed.Add(int.Parse(doc.GetElementsByTagName("expNeed")[i - 1].InnerText));
                maxEnergy.Add(int.Parse(doc.GetElementsByTagName("maxEnergy")[i - 1].InnerText));
            }
    
            // expNeedSum[k] is the sum of expNeed[0..k-1]. For example, expNeed 5, 8, 12 gives 0,
            // 5, 13. The last level's need is never added, so the list has maxLevel entries, or
            // one entry when maxLevel is 0.
            expNeedSum.Add(0);
            for (int i = 1; i <= maxLevel-1; i++)
            {
                int tempSum = 0;
                for (int j = 1; j <= i; j++)
                {
                    tempSum += expNeed[j - 1];
                }
                expNeedSum.Add(tempSum);
            }
        }
        catch
        {
            errorId = 1;
            TextBullet.printErrorInfoBullet("bag data wrong in load MapDataBag.", 80f);
        }
    }

    public void Output()
    {
        string str = "";
        for (int i = 1; i <= maxLevel; i++)
        {
            str += expNeed[i-1]+","+ maxEnergy[i - 1] + "," + expNeedSum[i - 1]+"\n";
        }
        Debug.Log(str);
    }



}
