/*
 * Turns separator-delimited data strings into lists of strings, ints, floats, Vector2 and
 * Vector2Int points, a Vector3Int and a Rect. It also formats times, wrapped text and lists back
 * into strings. The multi-level parsers split on the outer separator with GetSplitStringByChar and
 * pass each piece to a one-level parser, so an empty input gives an empty list at every level.
 * Numbers go through int.Parse and float.Parse, which throw on empty or non-numeric fields. Floats
 * are always read with the invariant culture.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public static class MyStrFunc
{
    // "" gives an empty list; '"' protects separators, and quotes wrapping a whole field are removed
    public static List<string> GetSplitStrByCSVFormat(string s, char sep = ',')
    {
        List<string> list = new List<string>();
        if (s == "")
        {
            return list;
        }
        // inQuote flips on each '"', so separators between a pair of quotes stay inside the field:
        // a,"b,c",d gives a, b,c and d.
        bool inQuote = false;
        int start = 0;
        // i runs up to s.Length so the last field is closed without a trailing separator. A
        // trailing separator adds an empty last field.
        for (int i = 0; i <= s.Length; i++)
        {
            if (i == s.Length || s[i] == sep && !inQuote)
            {
                string field = s.Substring(start, i - start);
                // Only quotes at both ends of a field are stripped. Quotes inside a field, as in
                // a"b"c, stay.
                if (field.Length >= 2 && field[0] == '"' && field[field.Length - 1] == '"')
                {
                    field = field.Substring(1, field.Length - 2);
                }
                list.Add(field);
                start = i + 1;
            }
            else if (s[i] == '"')
            {
                inQuote = !inQuote;
            }
        }
        return list;
    }

    // "" gives an empty list, other empty fields are kept
    public static List<string> GetSplitStringByChar(string s, char sep)
    {
        List<string> list = new List<string>();
        if (s == "")
        {
            return list;
        }
        // Split keeps empty fields, so "1##2" gives "1", "" and "2".
        list.AddRange(s.Split(sep));
        return list;
    }

    public static List<int> GetSplitIntByChar(string s, char sep = '#')
    {
        List<int> list = new List<int>();
        List<string> strList = GetSplitStringByChar(s, sep);
        for (int i = 1; i <= strList.Count; i++)
        {
            // An empty field makes int.Parse throw, so "1##2" fails here even though
            // GetSplitStringByChar accepts it.
            list.Add(int.Parse(strList[i - 1]));
        }
        return list;
    }

    public static List<float> GetSplitFloatByChar(string s, char sep = '#')
    {
        List<float> list = new List<float>();
        List<string> strList = GetSplitStringByChar(s, sep);
        for (int i = 1; i <= strList.Count; i++)
        {
            // InvariantCulture reads '.' as the decimal point whatever the device locale, so "1.5"
            // is 1.5 everywhere.
            list.Add(float.Parse(strList[i - 1], CultureInfo.InvariantCulture));
        }
        return list;
    }

    public static List<List<int>> Get2DSplitIntListBy2Char(string s, char sep1, char sep2)
    {
        List<List<int>> list = new List<List<int>>();
        List<string> strList = GetSplitStringByChar(s, sep1);
        for (int i = 1; i <= strList.Count; i++)
        {
            list.Add(GetSplitIntByChar(strList[i - 1], sep2));
        }
        return list;
    }

    public static List<List<string>> Get2DSplitStringByChar(string s, char sep1, char sep2)
    {
        List<List<string>> list = new List<List<string>>();
        List<string> strList = GetSplitStringByChar(s, sep1);
        for (int i = 1; i <= strList.Count; i++)
        {
            list.Add(GetSplitStringByChar(strList[i - 1], sep2));
        }
        return list;
    }

    /// <summary>
    /// Splits s on sep1 into groups, each group on sep2 into points, and each point on sep3 into x
    /// and y. With ',', ';' and '#', "1#2;3#4,5#6" gives [(1,2),(3,4)] and [(5,6)].
    /// </summary>
    public static List<List<Vector2Int>> Get2DSplitVector2IntListBy3Char(string s, char sep1, char sep2, char sep3)
    {
        List<List<Vector2Int>> list = new List<List<Vector2Int>>();
        List<string> strList = GetSplitStringByChar(s, sep1);
        for (int i = 1; i <= strList.Count; i++)
        {
            list.Add(GetSplitVector2IntListBy2Char(strList[i - 1], sep2, sep3));
        }
        return list;
    }

    /// <summary>
    /// Three levels of split, with the innermost parsed as floats. An empty string at any level
    /// gives an empty list at that level.
    /// </summary>
    public static List<List<List<float>>> Get3DSplitFloatListBy3Char(string s, char sep1, char sep2, char sep3)
    {
        List<List<List<float>>> list = new List<List<List<float>>>();
        List<string> strList = GetSplitStringByChar(s, sep1);
        for (int i = 1; i <= strList.Count; i++)
        {
            List<List<float>> list2 = new List<List<float>>();
            List<string> strList2 = GetSplitStringByChar(strList[i - 1], sep2);
            for (int j = 1; j <= strList2.Count; j++)
            {
                list2.Add(GetSplitFloatByChar(strList2[j - 1], sep3));
            }
            list.Add(list2);
        }
        return list;
    }

    // "21~24#30" gives 21,22,23,24,30
    public static List<int> GetSplitIntListByRangeFormat(string s, char sep, char range)
    {
        List<int> list = new List<int>();
        List<string> strList = GetSplitStringByChar(s, sep);
        for (int i = 1; i <= strList.Count; i++)
        {
            // A field holding the range char is read as an inclusive from~to pair. If from is
            // above to, the field adds nothing.
            if (strList[i - 1].Contains(range.ToString()))
            {
                List<int> ab = GetSplitIntByChar(strList[i - 1], range);
                for (int n = ab[0]; n <= ab[1]; n++)
                {
                    list.Add(n);
                }
            }
            else
            {
                list.Add(int.Parse(strList[i - 1]));
            }
        }
        return list;
    }

    // "1#1~1#5,2#3" gives (1,1)..(1,5),(2,3); a range t1#k1~t2#k2 takes every t1..t2 with every k1..k2
    public static List<Vector2Int> GetSplitVector2IntListByRangeFormat(string s, char sep1, char sep2, char range)
    {
        List<Vector2Int> list = new List<Vector2Int>();
        List<string> strList = GetSplitStringByChar(s, sep1);
        for (int i = 1; i <= strList.Count; i++)
        {
            // Without the range char, ab has one element, so a and b are the same point and one
            // vector is added.
            List<string> ab = GetSplitStringByChar(strList[i - 1], range);
            List<int> a = GetSplitIntByChar(ab[0], sep2);
            List<int> b = GetSplitIntByChar(ab[ab.Count - 1], sep2);
            // x runs over the first components and y over the second, so "1#1~2#2" gives
            // (1,1),(1,2),(2,1),(2,2).
            for (int x = a[0]; x <= b[0]; x++)
            {
                for (int y = a[1]; y <= b[1]; y++)
                {
                    list.Add(new Vector2Int(x, y));
                }
            }
        }
        return list;
    }

    public static List<Vector2Int> GetSplitVector2IntListBy2Char(string s, char sep1, char sep2)
    {
        List<Vector2Int> list = new List<Vector2Int>();
        List<string> strList = GetSplitStringByChar(s, sep1);
        for (int i = 1; i <= strList.Count; i++)
        {
            List<int> xy = GetSplitIntByChar(strList[i - 1], sep2);
            // Each point needs at least two numbers. Any extra numbers are ignored.
            list.Add(new Vector2Int(xy[0], xy[1]));
        }
        return list;
    }

    public static List<Vector2> GetSplitVector2ListBy2Char(string s, char sep1, char sep2)
    {
        List<Vector2> list = new List<Vector2>();
        List<string> strList = GetSplitStringByChar(s, sep1);
        for (int i = 1; i <= strList.Count; i++)
        {
            List<float> xy = GetSplitFloatByChar(strList[i - 1], sep2);
            list.Add(new Vector2(xy[0], xy[1]));
        }
        return list;
    }

    public static Vector3Int GetVector3IntByChar(string s, char sep)
    {
        List<int> xyz = GetSplitIntByChar(s, sep);
        // Needs at least three numbers. Any beyond the third are ignored.
        return new Vector3Int(xyz[0], xyz[1], xyz[2]);
    }

    // "x#y#w#h", as MapDataAbyssHero.chooseUIRectStr writes it
    public static Rect GetRectByChar(string s, char sep = '#')
    {
        // Four floats in x, y, width, height order. Fewer than four throws.
        List<float> r = GetSplitFloatByChar(s, sep);
        return new Rect(r[0], r[1], r[2], r[3]);
    }

    // 65.432f gives "01:05.43"
    public static string GetRecordTimeByFloat(float sec)
    {
        // Works in whole hundredths: 65.432 gives 6543, which makes 01 minutes, 65 % 60 = 05
        // seconds and 43 hundredths. Minutes are never wrapped into hours.
        int cs = Mathf.FloorToInt(sec * 100);
        return (cs / 6000).ToString("00") + ":" + (cs / 100 % 60).ToString("00") + "." + (cs % 100).ToString("00");
    }

    // 3725f gives "1:02:05"
    public static string GetPlayTimeByFloat(float sec)
    {
        int s = Mathf.FloorToInt(sec);
        // 3725 gives 1 hour, 62 % 60 = 02 minutes and 05 seconds. Hours are not zero-padded.
        return (s / 3600) + ":" + (s / 60 % 60).ToString("00") + ":" + (s % 60).ToString("00");
    }

    // a saved date in any DateTime text gives "yyyy-MM-dd HH:mm"; text that is no date is returned as it is
    public static string ExtractStdDateFromLongString(string s)
    {
        DateTime dt;
        // TryParse uses the current culture, so which date forms are accepted depends on device
        // settings.
        if (DateTime.TryParse(s, out dt))
        {
            return dt.ToString("yyyy-MM-dd HH:mm");
        }
        return s;
    }

    // breaks the text after every lineLength characters of a line
    public static string turnToLines(string s, int lineLength)
    {
        string str = "";
        int n = 0;
        // n counts characters since the last break. With lineLength 3, "abcdefg" becomes
        // "abc\ndef\ng". A '\n' already in the text resets n to 0.
        for (int i = 0; i < s.Length; i++)
        {
            if (s[i] == '\n')
            {
                n = 0;
            }
            else if (n == lineLength)
            {
                str += "\n";
                n = 1;
            }
            else
            {
                n++;
            }
            str += s[i];
        }
        return str;
    }

    // seconds between the strokes of one 4/4 bar (auto forge / dissolve rhythm)
    public static List<float> getTempoList_4_4()
    {
        // A new list is built on each call, so callers may change it without affecting later
        // calls.
        return new List<float> { 0.2f, 0.1f, 0.1f, 0.2f, 0.2f };
    }

    // seconds between the strokes of one 3/4 bar
    public static List<float> getTempoList_3_4()
    {
        return new List<float> { 0.2f, 0.2f, 0.2f };
    }

    // every run of digits in the text, in order: "收集3个5级" gives 3,5
    public static List<int> DragNumberFromStr(string s)
    {
        List<int> list = new List<int>();
        string numStr = "";
        // Looping up to s.Length flushes a number that ends the text. A run of digits too long for
        // an int makes int.Parse throw.
        for (int i = 0; i <= s.Length; i++)
        {
            if (i < s.Length && s[i] >= '0' && s[i] <= '9')
            {
                numStr += s[i];
            }
            else if (numStr != "")
            {
                list.Add(int.Parse(numStr));
                numStr = "";
            }
        }
        return list;
    }

    // mode 0: a number field typed with the letter l for the digit 1 is mended in place
    public static void HasOneAndLConfusion(List<string> strList, int index, int mode)
    {
        // Only mode 0 acts, and it edits the caller's list in place. Any other mode leaves the
        // list unchanged.
        if (mode == 0 && strList[index].Contains("l"))
        {
            Debug.Log("1/l confusion: " + strList[index]);
            strList[index] = strList[index].Replace('l', '1');
        }
    }

    /// <summary>
    /// The three list joiners use ',' with no spaces. An empty list gives "", which the split
    /// helpers read back as an empty list.
    /// </summary>
    public static string IntListString(List<int> list)
    {
        return string.Join(",", list);
    }

    public static string StringListString(List<string> list)
    {
        return string.Join(",", list);
    }

    public static string FloatListString(List<float> list)
    {
        return string.Join(",", list);
    }

    /// <summary>
    /// '#' matches GetSplitIntByChar's default separator, so the result parses back to the same
    /// list.
    /// </summary>
    public static string ListIntCombineStr(List<int> list)
    {
        return string.Join("#", list);
    }
}
