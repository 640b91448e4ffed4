namespace GameCore.UI.Common
{
    /// <summary>
    /// Names of the rate-us star counts; each value is the number of stars picked.
    /// </summary>
    public static class EnumerableRateUs
    {
        public enum RateUsStars
        {
            None,
            One,
            Two,
            Three,
            Four,
            Five
        }
    }
}
