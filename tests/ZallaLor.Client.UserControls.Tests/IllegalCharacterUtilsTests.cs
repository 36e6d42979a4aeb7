/*
 * Checks how file names, paths and sub paths have their illegal characters replaced with '~', and
 * how illegal characters are listed.
 */
using System.Linq;
using ZallaLor.Client.UserControls.Helpers;
using Xunit;

namespace ZallaLor.Client.UserControls.Tests
{
    public class IllegalCharacterUtilsTests
    {
        [Fact]
        public void FileNameCharactersBecomeTildes()
        {
            Assert.Equal("a~b~c~.pdf", IllegalCharacterUtils.ReplaceFilename("a/b:c?.pdf"));
        }

        /// <summary>
        /// Only the colon after a drive letter survives; in "1:a" the colon follows a digit and is
        /// replaced.
        /// </summary>
        [Theory]
        [InlineData(@"C:\in:box\a*b", @"C:~in~box~a~b")]
        [InlineData("1:a", "1~a")]
        [InlineData("a\u00acb", "a~b")]
        public void PathKeepsOnlyTheDriveColon(string path, string expected)
        {
            Assert.Equal(expected, IllegalCharacterUtils.ReplacePath(path));
        }

        [Fact]
        public void SubPathReplacesTheExtraCharacterThatFileNamesKeep()
        {
            Assert.Equal("a~b", IllegalCharacterUtils.ReplaceSubPath("a\u00acb"));
            Assert.Equal("a\u00acb", IllegalCharacterUtils.ReplaceFilename("a\u00acb"));
        }

        [Fact]
        public void FindingSkipsTheDrivePrefixAndReportsEachCharacterOnce()
        {
            // Surrounding spaces and the "D:" prefix are skipped. '?' appears twice but is listed
            // once, in order of first appearance.
            Assert.Equal(new[] { '*', '?' }, IllegalCharacterUtils.FindIllegalPathCharacters(" D:?a*b? ").ToArray());
            // In a file name the drive colon is not skipped.
            Assert.Equal(new[] { ':' }, IllegalCharacterUtils.FindIllegalFileCharacters("D:a").ToArray());
            // Null input gives an empty result instead of throwing.
            Assert.Empty(IllegalCharacterUtils.FindIllegalPathCharacters(null));
        }
    }
}
