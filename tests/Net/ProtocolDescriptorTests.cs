/*
 * Checks that the generated protobuf reflection classes carry exactly the descriptor bytes written
 * as base64 in two reflection source files under out-of-build. AssertSameDescriptor reads a file's
 * text, takes the string literals of its string.Concat call, joins them, decodes them and compares
 * them with the serialized FileDescriptor. RepoRoot finds those files by walking up from the test
 * binary's directory to the one that holds Game.csproj.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Google.Protobuf.Reflection;
using Xunit;

namespace Game.Tests.Net
{
    public class ProtocolDescriptorTests
    {
        // The descriptors embedded in the first commit are the protocol: the classes protoc builds from
        // proto/*.proto must carry the same FileDescriptorProto, byte for byte.
        [Fact]
        public void GeneratedSchemas_CarryTheDescriptorsEmbeddedInTheFirstCommit()
        {
            AssertSameDescriptor("out-of-build/GameCore/Net/Rest/ClientProtocolReflection.cs",
                GameCore.Net.Rest.ClientProtocolReflection.Descriptor);
            AssertSameDescriptor("out-of-build/GameCore/Net/Rest/Server/ServerProtocolReflection.cs",
                GameCore.Net.Rest.Server.ServerProtocolReflection.Descriptor);
        }

        private static void AssertSameDescriptor(string reflectionFile, FileDescriptor generated)
        {
            string text = File.ReadAllText(Path.Combine(RepoRoot(), reflectionFile));
            // The lazy match with Singleline spans lines and takes the arguments of the first
            // string.Concat( ... )); in the file.
            string concat = Regex.Match(text, @"string\.Concat\((.*?)\)\);", RegexOptions.Singleline).Groups[1].Value;
            // The literals are joined without their quotes to rebuild one base64 string.
            string base64 = string.Concat(Regex.Matches(concat, "\"([^\"]*)\"").Select(m => m.Groups[1].Value));
            // An empty string means the pattern found nothing, which fails here rather than as an
            // equal comparison of empty arrays.
            Assert.NotEmpty(base64);
            Assert.Equal(Convert.FromBase64String(base64), generated.SerializedData.ToByteArray());
        }

        private static string RepoRoot()
        {
            DirectoryInfo dir = new DirectoryInfo(AppContext.BaseDirectory);
            // At the filesystem root dir becomes null and the NotNull assertion fails.
            while (dir != null && !File.Exists(Path.Combine(dir.FullName, "Game.csproj")))
            {
                dir = dir.Parent;
            }
            Assert.NotNull(dir);
            return dir.FullName;
        }
    }
}
