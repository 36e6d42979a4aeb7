/*
 * Tests the XML container helpers and Converters. Typed values and a bool attribute are set on an
 * element, saved to a file and loaded into a new container, then read back as their types, with
 * the double read the same under a comma-decimal culture. A duplicate child node is rejected by
 * name. Each converter either parses good text or names the type it expected.
 */
using System;
using System.IO;
using System.Xml.Linq;
using Qualeto.CSCommon.Types;
using Xunit;

namespace Qualeto.CSCommon.Types.Tests
{
    public class XmlContainerTests
    {
        [Fact]
        public void TypedValuesAndAttributesSurviveSaveAndLoad()
        {
            var container = new XmlContainerBase(new XElement("connector"));
            container.Set("name", "Archive");
            container.Set("port", 8443);
            container.Set<bool?>("enabled", true);
            container.Set("timeout", TimeSpan.FromSeconds(90));
            container.Set("ratio", 1.5);
            XElementBase.SetAttribute(container.Root, "status", true);

            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
            var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            try
            {
                container.Root.Save(path);
                var loaded = new XmlContainerBase(XElement.Load(path));

                Assert.Equal("Archive", loaded.GetString("name"));
                Assert.Equal(8443, loaded.GetInt("port"));
                Assert.True(loaded.GetBool("enabled"));
                Assert.Equal(TimeSpan.FromSeconds(90), loaded.GetTimeSpan("timeout"));
                // The double is stored as 1.5 with a point, checked here before the culture
                // changes.
                Assert.Equal("1.5", loaded.Root.Element("ratio").Value);
                // German formats 1.5 as 1,5, so getting 1.5 shows GetDouble does not follow the
                // thread culture; the finally block restores the old culture for other tests.
                System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
                Assert.Equal(1.5, loaded.GetDouble("ratio"));
                Assert.True(XElementBase.GetBoolAttribute(loaded.Root, "status"));
                // A missing element reads as null.
                Assert.Null(loaded.GetInt("missing"));
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
                File.Delete(path);
            }
        }

        [Fact]
        public void DuplicateNodeIsReportedByName()
        {
            var root = new XElement("root", new XElement("a"), new XElement("a"));

            // GetElement on a name with two matches throws rather than picking one.
            Exception error = Assert.Throws<Exceptions.ValidationDuplicateException>(() => XElementBase.GetElement(root, "a"));
            Assert.Contains("Duplicate node exists", error.Message);
        }
    }

    public class ConvertersTests
    {
        [Fact]
        public void GoodInputConverts()
        {
            Assert.Equal(42, Converters.ToInt("42"));
            Assert.Equal(2.5, Converters.ToDouble("2.5"));
            Assert.Equal(-1.5, Converters.ToDouble("-1.5"));
            // Exponent notation parses: 1e3 gives 1000.
            Assert.Equal(1000d, Converters.ToDouble("1e3"));
            // ToBool accepts YES in capitals and treats 0 as false.
            Assert.True(Converters.ToBool("YES"));
            Assert.False(Converters.ToBool("0"));
            // The text is days.hours:minutes:seconds, here 1 day, 2 h, 3 min and 4 s.
            Assert.Equal(new TimeSpan(1, 2, 3, 4), Converters.ToTimeSpan("1.02:03:04"));
            Assert.Equal(1.2, Converters.ConvertVersion("1.2"));
            Assert.Equal((int?)7, Converters.To<int?>("7"));
        }

        [Fact]
        public void BadInputNamesTheExpectedType()
        {
            Assert.Equal("int", Assert.Throws<InvalidDataTypeException>(() => Converters.ToInt("4x")).ExpectedDatatype);
            Assert.Equal("double", Assert.Throws<InvalidDataTypeException>(() => Converters.ToDouble("2.5x")).ExpectedDatatype);
            Assert.Equal("bool", Assert.Throws<InvalidDataTypeException>(() => Converters.ToBool("maybe")).ExpectedDatatype);
            // A leading space makes the version invalid, while 1.2 alone converts to 1.2.
            Assert.Throws<InvalidVersionNumberException>(() => Converters.ConvertVersion(" 1.2"));
        }
    }
}
