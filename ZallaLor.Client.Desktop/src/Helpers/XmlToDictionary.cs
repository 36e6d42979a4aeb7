using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace ZallaLor.Client.Desktop
{
    /// <summary>
    /// The elements under the root of an XML file by name (the first of each name), with their XML;
    /// ToString gives the root's name.
    /// </summary>
    public class XmlToDictionary : Dictionary<string, string>
    {
        private readonly string _rootName;

        public XmlToDictionary(string fileName)
        {
            var root = XDocument.Load(fileName).Root;

            _rootName = root?.Name.LocalName ?? string.Empty;

            foreach (var element in root?.Elements() ?? Enumerable.Empty<XElement>())
            {
                if (!ContainsKey(element.Name.LocalName))
                {
                    Add(element.Name.LocalName, element.ToString());
                }
            }
        }

        public override string ToString() => _rootName;
    }
}
