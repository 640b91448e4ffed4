// Stand-in for the AppsFlyer SDK (install attribution and analytics): there is no tracker here, so events go
// nowhere.
using System.Collections.Generic;

public static class AppsFlyer
{
    public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
    {
    }
}
