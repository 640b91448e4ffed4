// Stand-in for NGUI: Localization, NGUI's own dictionary. No language data ships, so a key is its own text.
public static class Localization
{
    public static string Get(string key)
    {
        return key;
    }
}
