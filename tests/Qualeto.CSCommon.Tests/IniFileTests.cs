/*
 * Tests the two INI readers. IniFile writes typed and Base64 values, saves them, and reads them
 * back through a fresh instance. MemoryIniFile parses text from a stream, skipping comment lines
 * and any line before the first section.
 */
using System;
using System.IO;
using System.Text;
using Qualeto.CSCommon;
using Xunit;

namespace Qualeto.CSCommon.Tests
{
    public class IniFileTests
    {
        [Fact]
        public void ValuesWrittenAndSavedAreReadBackFromTheFile()
        {
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".cfg");
            try
            {
                IIniFile ini = new IniFile(path);
                ini.WriteString("WebServer", "Host", "scan.local");
                ini.WriteInt("WebServer", "Port", 8080);
                ini.WriteBool("Scan", "Duplex", true);
                ini.WriteStringBase64("Scan", "Profile", "Größe");
                ini.Save();

                IIniFile read = new IniFile(path);
                // The section and key were written in mixed case and are read in lower case, so
                // lookups ignore case.
                Assert.Equal("scan.local", read.ReadString("webserver", "host"));
                Assert.Equal(8080, read.ReadInt("WebServer", "Port"));
                Assert.True(read.ReadBool("Scan", "Duplex"));
                Assert.Equal("Größe", read.ReadStringBase64("Scan", "Profile"));
                // A missing key reads as null, and sections come back in the order they were first
                // written.
                Assert.Null(read.ReadInt("WebServer", "Missing"));
                Assert.Equal(new[] { "WebServer", "Scan" }, read.GetSections());
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void IniTextIsParsedInMemory()
        {
            var text = "; settings\nloose=ignored\n[SMTP]\nServer = mail.local\n\n# comment\nPort=25\nUrl=http://a/?x=1\n[Empty]\n";
            var ini = new MemoryIniFile(new MemoryStream(Encoding.UTF8.GetBytes(text)));

            Assert.Equal(new[] { "SMTP", "Empty" }, ini.GetSections());
            Assert.Equal("mail.local", ini.ReadString("SMTP", "Server"));
            Assert.Equal(25, ini.ReadInt("SMTP", "Port"));
            // Only the first = splits key from value, so the URL keeps its own =, and spaces
            // around the = are trimmed.
            Assert.Equal("http://a/?x=1", ini.ReadString("SMTP", "Url"));
            Assert.Empty(ini.GetKeys("Empty"));
            // A value that is not a number throws even with a default of 0 given.
            Assert.Throws<IniFileException>(() => ini.ReadInt("SMTP", "Server", 0));
        }
    }
}
