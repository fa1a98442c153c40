// Stand-in for the TapDB analytics SDK (TapTap): records and prints each call; it has no network.
using System;
using System.Collections.Generic;

public static class TapDB
{
    /// <summary>For the tests, which check what the game sent (the game never reads it).</summary>
    public static readonly List<string> calls = new List<string>();

    static void Record(string call)
    {
        calls.Add(call);
        Console.WriteLine("[TapDB] " + call);
    }

    static string Props(Dictionary<string, object> props)
    {
        List<string> parts = new List<string>();
        foreach (KeyValuePair<string, object> p in props) parts.Add(p.Key + "=" + p.Value);
        return "{" + string.Join(", ", parts) + "}";
    }

    public static void onStart(string appId, string channel, string version) => Record("onStart " + appId + " " + channel + " " + version);
    public static void setUser(string userId) => Record("setUser " + userId);
    public static void setLevel(int level) => Record("setLevel " + level);
    public static void onEvent(string eventName, Dictionary<string, object> properties) => Record("onEvent " + eventName + " " + Props(properties));
    public static void userUpdate(Dictionary<string, object> properties) => Record("userUpdate " + Props(properties));
}
