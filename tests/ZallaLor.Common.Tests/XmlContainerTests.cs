/*
 * Checks the XML settings containers. Typed values set on an element survive saving to a file and
 * loading it back. Absent values give null or a supplied default, and text that can't be read as
 * the requested type throws. A node name found twice under a root is reported as a duplicate.
 */
using System;
using System.IO;
using System.Threading;
using System.Xml.Linq;
using VersionXmlContainerBase = ZallaLor.Common.VersionXmlContainerBase;
using StatusXmlContainerBase = ZallaLor.Common.StatusXmlContainerBase;
using XmlContainerBase = ZallaLor.Common.XmlContainerBase;
using XElementBase = ZallaLor.Common.XElementBase;
using InvalidDataTypeException = ZallaLor.Common.InvalidDataTypeException;
using ZallaLor.Common.Exceptions;
using Xunit;

namespace ZallaLorCommon.Tests
{
    public class XmlContainerTests
    {
        [Fact]
        public void ValuesSurviveSaveAndReload()
        {
            // A new file name per run; the finally block deletes it even when an assertion fails.
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".config");
            var mutex = new Mutex(false);
            var saved = new DateTime(2024, 1, 2, 3, 4, 5, DateTimeKind.Utc);
            try
            {
                var root = new XElement("outputsettings");
                var container = new VersionXmlContainerBase(root) { Version = "1.0" };
                container.Set("svserveraddress", "server");
                container.Set("svserverport", 55000);
                container.Set("svusessl", true);
                container.Set("saved", saved);
                // The list is read back in the same order through XElementBase.GetStrings with the
                // same two names.
                container.Set("formats", "format", new[] { "pdf", "tif" });
                // Status is set through a second wrapper over the same root, so both wrappers'
                // values land in one file.
                new StatusXmlContainerBase(root).Status = false;
                XmlContainerBase.SaveToFile(file, mutex, root);

                var loadedRoot = XmlContainerBase.LoadFromFile(file, mutex);
                // A new container over the loaded root, so every value comes from the file.
                var loaded = new VersionXmlContainerBase(loadedRoot);

                Assert.Equal("1.0", loaded.Version);
                Assert.Equal("server", loaded.GetString("svserveraddress"));
                Assert.Equal(55000, loaded.GetInt("svserverport"));
                Assert.True(loaded.GetBool("svusessl"));
                Assert.Equal(saved, loaded.GetDateTime("saved"));
                Assert.Equal(new[] { "pdf", "tif" }, XElementBase.GetStrings(loadedRoot, "formats", "format"));
                Assert.False(new StatusXmlContainerBase(loadedRoot).Status);
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void MissingValuesGiveDefaultsAndBadValuesThrow()
        {
            // port holds text that isn't a number, for the failing GetInt below.
            var container = new XElementBase(new XElement("root", new XElement("port", "abc")));

            Assert.Null(container.GetString("missing"));
            // timeout is absent, so the supplied default of 10 comes back.
            Assert.Equal(10, container.GetInt("timeout", 10));
            // Status is nullable: an element without one reads as null, not false.
            Assert.Null(new StatusXmlContainerBase(new XElement("connector")).Status);
            Assert.Throws<InvalidDataTypeException>(() => container.GetInt("port"));
        }

        [Fact]
        public void DuplicateNodeIsReported()
        {
            // Since a duplicate is expected, the lookup counts the a nested inside b along with
            // the direct child.
            var root = new XElement("root", new XElement("a"), new XElement("b", new XElement("a")));

            Exception error = Assert.Throws<ValidationDuplicateException>(() => XElementBase.GetElement(root, "a"));
            Assert.Contains("Duplicate node \"a\"", error.Message);
        }
    }
}
