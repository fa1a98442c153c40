/// <summary>
/// PlayerPrefs key names, each string equal to its constant's name.
/// </summary>
public static class Paths
{
    public static class PLAYER_PREFS_Key
    {
        public const string positive_coin = "positive_coin";
        public const string abyss_hero_lv_max_upgrade = "abyss_hero_lv_max_upgrade";
    }
}
