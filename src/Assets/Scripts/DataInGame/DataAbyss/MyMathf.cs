using System;
using System.Collections.Generic;
using UnityEngine;

public static class MyMathf
{
    private static readonly DateTime stdStart = new DateTime(2000, 1, 1);

    // days since 2000-01-01 (local date)
    public static int StdDay()
    {
        return (DateTime.Now.Date - stdStart).Days;
    }

    // seconds since 2000-01-01 (local time)
    public static int StdSecond()
    {
        return (int)(DateTime.Now - stdStart).TotalSeconds;
    }

    // c0#c1#...#cn[#min#max]: round(c0 + c1*lv + c2*lv^2 + ...); with 4 or more values the last two clamp the result
    public static int GetFuncValueByCoefAndLv(List<float> coef, int lv)
    {
        // with exactly 4 values only c0 and c1 are used
        int n = coef.Count >= 4 ? coef.Count - 2 : coef.Count;
        float value = 0;
        // Horner's rule, e.g. 1#2#3 at lv 2 gives 1 + 4 + 12 = 17; 1#2#0#10 at lv 6 gives 13,
        // clamped to 10
        for (int i = n; i >= 1; i--)
        {
            value = value * lv + coef[i - 1];
        }
        if (coef.Count >= 4)
        {
            value = Mathf.Max(coef[n], Mathf.Min(coef[n + 1], value));
        }
        return Mathf.RoundToInt(value);
    }

    // mean gap between successive times
    public static float AverageDelta(List<float> times)
    {
        // needs at least two entries; one entry gives 0/0
        return (times[times.Count - 1] - times[0]) / (times.Count - 1);
    }

    public static bool IntToBool(int value)
    {
        return value > 0;
    }

    // how far b is ahead of a on a cycle of length round (0..round-1)
    public static int RoundDelta(int a, int b, int round)
    {
        // C# % keeps the sign of b - a, so round is added once more, e.g. a 3, b 1, round 5 gives
        // 3
        return ((b - a) % round + round) % round;
    }

    // value * multiple; the fractional part becomes +1 with that chance
    public static int GetMultipledValue(int value, float multiple)
    {
        // e.g. 3 * 1.5 = 4.5 gives 4 or 5 with even chance, so the mean stays 4.5
        float f = value * multiple;
        int result = Mathf.FloorToInt(f);
        if (UnityEngine.Random.Range(0f, 1f) < f - result)
        {
            result++;
        }
        return result;
    }
}
