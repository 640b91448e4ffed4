/*
 * Checks that GetMD5 turns "abc" into its known lowercase hex digest, and that even empty text
 * gives 32 characters.
 */
using GameCore.Tools;
using Xunit;

namespace Game.Tests.Tools
{
    public class MD5UtilTests
    {
        [Fact]
        public void GetMD5_GivesTheLowerCaseHexDigestOfTheUtf8Text()
        {
            Assert.Equal("900150983cd24fb0d6963f7d28e17f72", MD5Util.GetMD5("abc"));
            Assert.Equal(32, MD5Util.GetMD5("").Length);
        }
    }
}
