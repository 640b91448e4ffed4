// Stand-in for Unity Ads' ShowOptions: who watches, and where the result goes.
using System;

namespace UnityEngine.Advertisements
{
    public class ShowOptions
    {
        public string gamerSid;
        public Action<ShowResult> resultCallback;
    }
}
