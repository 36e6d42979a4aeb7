/*
 * Checks the autocorrect pass on engine line XML. With a .aff/.dic pair written for a made-up
 * language, the misspelt word is replaced while the number and the geometry stay, and the line
 * element is renumbered from dline4 to dline1. An unknown language returns the input unchanged,
 * and an escaped ampersand survives.
 */
using System.IO;
using Xunit;

namespace Braravik.Engine.Standard.Tests
{
    public class AutocorrectTests
    {
        /// <summary>
        /// One page holding one line of three words, with width and posx each giving one value per
        /// word (9 9 4 and 1 11 21).
        /// </summary>
        private const string Line = "<text><page1><dline4><text>helo world 42</text><width>9 9 4</width><fsize>8</fsize><posx>1 11 21</posx><posy>5</posy></dline4></page1></text>";

        [Fact]
        public void CorrectsUnknownWordsFromTheLanguageDictionary()
        {
            // The engine reads <working directory>\Dictionary\<language>.dic and its .aff.
            var dictionary = Path.Combine(Directory.GetCurrentDirectory(), "Dictionary\\Testish");
            File.WriteAllText(dictionary + ".aff", "SET UTF-8\nTRY eolhwrd\n");
            File.WriteAllText(dictionary + ".dic", "2\nhello\nworld\n");

            var corrected = new Autocorrect().AutoCorrectXml(Line, "Testish");

            Assert.Equal("<text><page1><dline1><text>hello world 42</text><width>9 9 4</width><fsize>8</fsize><posx>1 11 21</posx><posy>5</posy></dline1></page1></text>", corrected);
            Assert.Equal(Line, new Autocorrect().AutoCorrectXml(Line, "None"));

            // An ampersand in the text stays escaped, so the result is still well-formed XML.
            var ampersand = Line.Replace("helo world 42", "hello &amp; world");
            Assert.Equal(ampersand.Replace("dline4", "dline1"), new Autocorrect().AutoCorrectXml(ampersand, "Testish"));
        }
    }
}
