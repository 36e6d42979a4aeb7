/*
 * Holds per-user settings in one XML document that is loaded once and kept in memory. Reads and
 * writes go to the licence portal element under the root, and nothing reaches disk until Save is
 * called. A missing file starts as a bare root element, so the first Save creates the file.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml.Linq;

namespace ZallaLor.Client.Ui.Common.Settings
{
    /// <summary>
    /// Per-user window placement of the client's applications, kept as attributes of one element
    /// per application in an XML file under the user's application data folder.
    /// </summary>
    public class UserPreferences
    {
        private readonly string _path;
        private readonly XDocument _document;

        public UserPreferences(string path)
        {
            _path = path;
            // Only the file's existence is checked, so an existing file that is not well-formed
            // XML makes XDocument.Load throw here.
            _document = File.Exists(path) ? XDocument.Load(path) : new XDocument(new XElement(XmlConstants.RootElementName));
        }

        public static string DefaultPath =>
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ZallaLor", "UserPreferences.xml");

        public static UserPreferences GetApplicationPreferences()
        {
            return new UserPreferences(DefaultPath);
        }

        /// <summary>
        /// Throws KeyNotFoundException when the value was never stored.
        /// </summary>
        public double GetApplicationLicensePortalSetting(string attributeName)
        {
            // The explicit string cast of a missing attribute gives null, and the ?? turns that
            // null into the exception.
            var value = (string)LicensePortalElement().Attribute(attributeName)
                        ?? throw new KeyNotFoundException(attributeName);
            // The invariant culture matches the setter, so a stored "1.5" parses back as 1.5 under
            // any locale. Non-numeric text throws.
            return double.Parse(value, CultureInfo.InvariantCulture);
        }

        public void SetApplicationLicensePortalSetting(string attributeName, object value)
        {
            LicensePortalElement().SetAttributeValue(attributeName, Convert.ToString(value, CultureInfo.InvariantCulture));
        }

        public void Save()
        {
            // The folder is created first because XDocument.Save does not create missing
            // directories.
            Directory.CreateDirectory(Path.GetDirectoryName(_path));
            _document.Save(_path);
        }

        private XElement LicensePortalElement()
        {
            var element = _document.Root.Element(XmlConstants.LicensePortalElementName);
            if (element == null)
            {
                element = new XElement(XmlConstants.LicensePortalElementName);
                _document.Root.Add(element);
            }

            return element;
        }
    }
}
