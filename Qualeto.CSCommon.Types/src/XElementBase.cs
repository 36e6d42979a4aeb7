using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;
using Qualeto.CSCommon.Types.Exceptions;
using Qualeto.CSCommon.Types.Properties;

namespace Qualeto.CSCommon.Types
{
    /// <summary>
    /// Base class for all XML wrapper
    /// </summary>
    public class XElementBase
    {
        /// <summary>
        /// DateTime format
        /// </summary>
        public const string DateTimeFormatString = "o";

        /// <summary>
        /// TimeSpan format
        /// </summary>
        public const string TimeSpanFormatString = "c";

        /// <summary>
        /// Data stored in this instance in xml format
        /// </summary>
        public XElement Root { set; get; }

        // helper functions

        /// <summary>
        /// Check if parameters are null
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="param"></param>
        private static void CheckParams(object parent, string param)
        {
            if (parent == null)
            {
                throw new ArgumentNullException(Resources.VALIDATION_REQUIRED_ELEMENT);
            }
            if (String.IsNullOrEmpty(param))
            {
                throw new ArgumentNullException(Resources.VALIDATION_REQUIRED_VALUE);
            }
        }

        /// <summary>
        /// Get typed value from xml as nullable type
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="parent"></param>
        /// <param name="node"></param>
        /// <returns></returns>
        private static T? GetValue<T>(XElement parent, string node) where T : struct
        {
            CheckParams(parent, node);

            try
            {
                return GetValue<T>(GetElement(parent, node));
            }
            catch (ValidationNodeDoesNotExistException)
            {
                return null;
            }
        }

        /// <summary>
        /// Get typed values from xml as nullable type
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="parent"></param>
        /// <param name="listNode"></param>
        /// <param name="itemNode"></param>
        /// <returns></returns>
        private static IEnumerable<T> GetValues<T>(XElement parent, string listNode, string itemNode) where T : struct
        {
            CheckParams(parent, listNode);
            CheckParams(parent, itemNode);

            try
            {
                var elements = GetElements(parent, listNode, itemNode);
                if (elements == null)
                {
                    return null;
                }
                return elements
                    .Select(GetValue<T>)
                    .Where(val => val != null)
                    .Select(val => val.GetValueOrDefault())
                    .ToList();
            }
            catch (ValidationNodeDoesNotExistException)
            {
                return null;
            }
        }

        /// <summary>
        /// Get typed value from xml as nullable type
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="element"></param>
        /// <returns></returns>
        private static T? GetValue<T>(XElement element) where T : struct
        {
            if (element == null)
            {
                return null;
            }
            var val = element.Value;

            if (typeof(T) == typeof(bool))
            {
                return (T?)((object)bool.Parse(val));
            }
            else if (typeof(T) == typeof(int))
            {
                return (T?)((object)int.Parse(val));
            }
            else if (typeof(T) == typeof(uint))
            {
                return (T?)((object)uint.Parse(val));
            }
            else if (typeof(T) == typeof(double))
            {
                return (T?)((object)double.Parse(val, Interfaces.Constants.DefaultCultureInfo));
            }
            else if (typeof(T) == typeof(TimeSpan))
            {
                return (T?)((object)TimeSpan.Parse(val));
            }
            else if (typeof(T) == typeof(DateTime))
            {
                return (T?)((object)DateTime.Parse(val));
            }
            else if (typeof(T) == typeof(StringStruct))
            {
                return (T?)((object)new StringStruct(val));
            }
            return null;
        }

        /// <summary>
        /// Set xml node according to typed value
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="parent"></param>
        /// <param name="node"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        private static XElement SetNode<T>(XElement parent, string node, T value)
        {
            CheckParams(parent, node);

            // remove existing node (with attribute)
            var remove = parent.Element(node);
            IEnumerable<XAttribute> attributes = null;
            if (remove != null)
            {
                attributes = remove.Attributes();
                remove.Remove();
            }

            // check for null
            if (value == null)
            {
                return null;
            }

            // save value
            var val = GetConvertedValue(value);

            remove = new XElement(node, val);

            // add attribute to element
            if (attributes != null)
            {
                foreach (var att in attributes)
                {
                    remove.Add(att);
                }
            }
            parent.Add(remove);
            return remove;
        }

        /// <summary>
        /// Set nodes according to typed value
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="parent"></param>
        /// <param name="node"></param>
        /// <param name="values"></param>
        /// <returns></returns>
        private static XElement SetNodes<T>(XElement parent, string node,
            IEnumerable<T> values)
        {
            CheckParams(parent, node);

            // remove existing all
            var remove = parent.Element(node);
            while (remove != null)
            {
                remove.Remove();
                remove = parent.Element(node);
            }
            // check for null
            if (values == null)
            {
                return null;
            }

            // save value
            foreach (var val in values.Select(GetConvertedValue))
            {
                remove = new XElement(node, val);
                parent.Add(remove);
            }
            return parent;
        }

        /// <summary>
        /// Set nodes in sublist according to typed value
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="parent"></param>
        /// <param name="listNode"></param>
        /// <param name="itemNode"></param>
        /// <param name="values"></param>
        /// <returns></returns>
        private static XElement SetNodes<T>(XElement parent, string listNode, string itemNode,
        IEnumerable<T> values)
        {
            var list = SetNode(parent, listNode, String.Empty);
            if (list == null)
            {
                return null;
            }

            if (SetNodes(list, itemNode, values) == null)
            {
                return null;
            }

            return list;
        }

        /// <summary>
        /// Set node in CDATA according to string value
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="node"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        private static XElement SetCDataNode(XContainer parent, string node, string value)
        {
            CheckParams(parent, node);

            // remove existing node (with attribute)
            var remove = parent.Element(node);
            if (remove != null)
            {
                remove.Remove();
            }

            // check for null
            if (value == null)
            {
                return null;
            }

            // save value to CDATA
            remove = new XElement(node, new XCData(value));

            // add element to parent
            parent.Add(remove);

            return remove;
        }
        #region public methods

        /// <summary>
        /// Convert value to string to save in xml node
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string GetConvertedValue<T>(T value)
        {
            if (typeof(T) == typeof(bool))
            {
                return (bool)(object)value ? "true" : "false";
            }
            if (typeof(T) == typeof(TimeSpan) || typeof(T) == typeof(TimeSpan?))
            {
                var tmpValue = (TimeSpan)(object)value;
                return tmpValue.ToString(TimeSpanFormatString);
            }
            if (typeof(T) == typeof(DateTime) || typeof(T) == typeof(DateTime?))
            {
                var tmpValue = (DateTime)(object)value;
                tmpValue = tmpValue.ToUniversalTime();
                return (tmpValue.ToString(DateTimeFormatString));
            }
            return Convert.ToString(value, Interfaces.Constants.DefaultCultureInfo);
        }

        #endregion


        /// <summary>
        /// Empty constructor
        /// </summary>
        public XElementBase()
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="xml">Content in xml format</param>
        public XElementBase(string xml)
        {
            Parse(xml);
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="root">Content in xml format</param>
        public XElementBase(XElement root)
        {
            Root = root ?? throw new ArgumentNullException(Resources.REQUIRED_VALUE);
        }


        #region Xml Helper methods

        /// <summary>
        /// Parse string to xml and store it in this instance
        /// </summary>
        /// <param name="xml"></param>
        public void Parse(string xml)
        {
            if (String.IsNullOrEmpty(xml))
            {
                throw new ArgumentNullException(Resources.REQUIRED_VALUE);
            }

            Root = XElement.Parse(xml);
        }

        /// <summary>
        /// Get node from xml. If it not exist, create it
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        public XElement AddNode(string node)
        {
            return AddNode(Root, node);
        }

        /// <summary>
        /// Add node to parent. If node already exist, return it instead
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="node"></param>
        /// <returns></returns>
        public static XElement AddNode(XElement parent, string node)
        {
            CheckParams(parent, node);

            var result = parent.Element(node);
            if (result != null)
            {
                return result;
            }

            result = new XElement(node);
            parent.Add(result);
            return result;
        }

        /// <summary>
        /// Add new node to parent
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="node"></param>
        /// <returns></returns>
        public static XElement AddChild(XElement parent, string node)
        {
            CheckParams(parent, node);

            var result = new XElement(node);
            parent.Add(result);
            return result;
        }

        /// <summary>
        /// Get value from node in xml as string
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="node"></param>
        /// <returns></returns>
        public static string GetString(XElement parent, string node)
        {
            var val = GetValue<StringStruct>(parent, node);
            if (val == null)
            {
                return null;
            }
            return val.Value.Value;
        }

        /// <summary>
        /// Get list of values from node in xml as string
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="listNode"></param>
        /// <param name="itemNode"></param>
        /// <returns></returns>
        public static IEnumerable<string> GetStrings(XElement parent, string listNode, string itemNode)
        {
            var val = GetValues<StringStruct>(parent, listNode, itemNode);
            if (val == null)
            {
                return null;
            }
            return val.Select(value => value.Value).ToList();
        }

        /// <summary>
        /// Get value from node in xml as string
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        public string GetString(string node)
        {
            return GetString(Root, node);
        }

        /// <summary>
        /// Get value from node in xml as nullable bool
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="node"></param>
        /// <returns></returns>
        public static bool? GetBool(XElement parent, string node)
        {
            return GetValue<bool>(parent, node);
        }

        /// <summary>
        /// Get value from node in xml as nullable bool
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        public bool? GetBool(string node)
        {
            return GetValue<bool>(Root, node);
        }

        /// <summary>
        /// Get value from node in xml as bool
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="node"></param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        public static bool GetBool(XElement parent, string node, bool defaultValue)
        {
            var tmp = GetBool(parent, node);
            if (tmp == null)
            {
                return defaultValue;
            }
            return tmp.Value;
        }

        /// <summary>
        /// Get value from node in xml as bool 
        /// </summary>
        /// <param name="node"></param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        public bool GetBool(string node, bool defaultValue)
        {
            var tmp = GetBool(node);
            if (tmp == null)
            {
                return defaultValue;
            }
            return tmp.Value;
        }

        /// <summary>
        /// Get value from node in xml as nullable int
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="node"></param>
        /// <returns></returns>
        public static int? GetInt(XElement parent, string node)
        {
            return GetValue<int>(parent, node);
        }

        /// <summary>
        /// Get value from node in xml as nullable int
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        public int? GetInt(string node)
        {
            return GetValue<int>(Root, node);
        }
        
        /// <summary>
        /// Get value from node in xml as int 
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="node"></param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        public static int GetInt(XElement parent, string node, int defaultValue)
        {
            var tmp = GetInt(parent, node);
            if (tmp == null)
            {
                return defaultValue;
            }
            return tmp.Value;
        }

        /// <summary>
        /// Get value from node in xml as int 
        /// </summary>
        /// <param name="node"></param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        public int GetInt(string node, int defaultValue)
        {
            var tmp = GetInt(node);
            if (tmp == null)
            {
                return defaultValue;
            }
            return tmp.Value;
        }

        /// <summary>
        /// Get value from node in xml as nullable uint
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="node"></param>
        /// <returns></returns>
        public static uint? GetUint(XElement parent, string node)
        {
            return GetValue<uint>(parent, node);
        }

        /// <summary>
        /// Get value from node in xml as nullable uint
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        public uint? GetUint(string node)
        {
            return GetValue<uint>(Root, node);
        }

        /// <summary>
        /// Get value from node in xml as uint 
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="node"></param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        public static uint GetUint(XElement parent, string node, uint defaultValue)
        {
            var tmp = GetUint(parent, node);
            if (tmp == null)
            {
                return defaultValue;
            }
            return tmp.Value;
        }

        /// <summary>
        /// Get value from node in xml as uint 
        /// </summary>
        /// <param name="node"></param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        public uint GetUint(string node, uint defaultValue)
        {
            var tmp = GetUint(node);
            if (tmp == null)
            {
                return defaultValue;
            }
            return tmp.Value;
        }

        /// <summary>
        /// Get value from node in xml as nullable double
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="node"></param>
        /// <returns></returns>
        public static double? GetDouble(XElement parent, string node)
        {
            return GetValue<double>(parent, node);
        }

        /// <summary>
        /// Get value from node in xml as nullable double
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        public double? GetDouble(string node)
        {
            return GetValue<double>(Root, node);
        }

        /// <summary>
        /// Get value from node in xml as double 
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="node"></param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        public static double GetDouble(XElement parent, string node, double defaultValue)
        {
            var tmp = GetDouble(parent, node);
            if (tmp == null)
            {
                return defaultValue;
            }
            return tmp.Value;
        }

        /// <summary>
        /// Get value from node in xml as double 
        /// </summary>
        /// <param name="node"></param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        public double GetDouble(string node, double defaultValue)
        {
            var tmp = GetDouble(node);
            if (tmp == null)
            {
                return defaultValue;
            }
            return tmp.Value;
        }

        /// <summary>
        /// Get value from node in xml as nullable TimeSpan
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="node"></param>
        /// <returns></returns>
        public static TimeSpan? GetTimeSpan(XElement parent, string node)
        {
            return GetValue<TimeSpan>(parent, node);
        }

        /// <summary>
        /// Get value from node in xml as nullable TimeSpan
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        public TimeSpan? GetTimeSpan(string node)
        {
            return GetValue<TimeSpan>(Root, node);
        }

        /// <summary>
        /// Get value from node in xml as  TimeSpan 
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="node"></param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        public static TimeSpan GetTimeSpan(XElement parent, string node, TimeSpan defaultValue)
        {
            var tmp = GetTimeSpan(parent, node);
            if (tmp == null)
            {
                return defaultValue;
            }
            return tmp.Value;
        }

        /// <summary>
        /// Get value from node in xml as TimeSpan 
        /// </summary>
        /// <param name="node"></param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        public TimeSpan GetTimeSpan(string node, TimeSpan defaultValue)
        {
            var tmp = GetTimeSpan(node);
            if (tmp == null)
            {
                return defaultValue;
            }
            return tmp.Value;
        }

        /// <summary>
        /// Get value from node in xml as nullable DateTime
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="node"></param>
        /// <returns></returns>
        public static DateTime? GetDateTime(XElement parent, string node)
        {
            return GetValue<DateTime>(parent, node);
        }

        /// <summary>
        /// Get value from node in xml as nullable DateTime
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        public DateTime? GetDateTime(string node)
        {
            return GetValue<DateTime>(Root, node);
        }

        /// <summary>
        /// Get value from node in xml as  DateTime 
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="node"></param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        public static DateTime GetDateTime(XElement parent, string node, DateTime defaultValue)
        {
            var tmp = GetDateTime(parent, node);
            if (tmp == null)
            {
                return defaultValue;
            }
            return tmp.Value;
        }

        /// <summary>
        /// Get value from node in xml as DateTime 
        /// </summary>
        /// <param name="node"></param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        public DateTime GetDateTime(string node, DateTime defaultValue)
        {
            var tmp = GetDateTime(node);
            if (tmp == null)
            {
                return defaultValue;
            }
            return tmp.Value;
        }


        /// <summary>
        /// Set value to xml node
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="node"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static XElement Set<T>(XElement parent, string node, T value)
        {
            return SetNode(parent, node, value);
        }

        /// <summary>
        /// Set node in current instance
        /// </summary>
        /// <param name="node"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public XElement Set<T>(string node, T value)
        {
            return Set(Root, node, value);
        }

        /// <summary>
        /// Set nodes
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="parent"></param>
        /// <param name="listNode"></param>
        /// <param name="itemNode"></param>
        /// <param name="values"></param>
        /// <returns></returns>
        public static XElement Set<T>(XElement parent, string listNode, string itemNode, IEnumerable<T> values)
        {
            return SetNodes(parent, listNode, itemNode, values);
        }

        /// <summary>
        /// Set nodes in current instance
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="listNode"></param>
        /// <param name="itemNode"></param>
        /// <param name="values"></param>
        /// <returns></returns>
        public XElement Set<T>(string listNode, string itemNode, IEnumerable<T> values)
        {
            return Set(Root, listNode, itemNode, values);
        }

        /// <summary>
        /// Set node with CDATA in xml
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="node"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static XElement SetCData(XElement parent, string node, string value)
        {
            return SetCDataNode(parent, node, value);
        }

        /// <summary>
        /// Set node with CDATA in current instance
        /// </summary>
        /// <param name="node"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public XElement SetCData(string node, string value)
        {
            return SetCData(Root, node, value);
        }

        /// <summary>
        /// Get element from node in xml (node can be xpath value and item is first)
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        public XElement GetElement(string node)
        {
            return GetElement(Root, node);
        }

        /// <summary>
        /// Get element from node in xml (node can be xpath value and item is first)
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="node"></param>
        /// <returns></returns>
        public static XElement GetElement(XElement parent, string node)
        {
            CheckParams(parent, node);

            // let's try to find it via provided nodes  (xpath)
            var result = parent.XPathSelectElements(node).ToArray();
            if (!result.Any())
            {
                return null;
            }
            if (result.Count() > 1)
            {
                throw new ValidationDuplicateException(parent, node);
            }
            return result[0];
        }

        /// <summary>
        /// Get elements from node in xml
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="listNode"></param>
        /// <param name="itemNode"></param>
        /// <returns></returns>
        public static IEnumerable<XElement> GetElements(XElement parent, string listNode, string itemNode)
        {
            CheckParams(parent, listNode);
            CheckParams(parent, itemNode);

            // get node list element
            var list = GetElement(parent, listNode);
            if (list == null)
            {
                return null;
            }

            return list.XPathSelectElements(itemNode).ToArray();
        }

        /// <summary>
        /// Get value for xpath selector from node list
        /// </summary>
        /// <param name="nodes"></param>
        /// <returns></returns>
        public static string GetRootXPath(params string[] nodes)
        {
            return nodes.Any() ? nodes.Aggregate("", (current, node) => current + "/" + node) : "";
        }

        #region Attributes

        /// <summary>
        /// Set attribute for xml node
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="node"></param>
        /// <param name="attribute"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static XAttribute SetAttribute<T>(XElement node, string attribute, T value)
        {
            CheckParams(node, attribute);

            // remove existing node (with attribute)
            var remove = node.Attribute(attribute);


            // check for null

            if (remove != null && value == null)
            {
                remove.Remove();
                return null;
            }
            if (value == null)
            {
                return null;
            }
            // save value
            var val = GetConvertedValue(value);
            if (remove == null)
            {
                remove = new XAttribute(attribute, val);
                node.Add(remove);
            }
            else
            {
                remove.SetValue(val);
            }
            return remove;
        }

        /// <summary>
        /// Get attribute with typed value
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="node"></param>
        /// <param name="attributeName"></param>
        /// <returns></returns>
        private static T? GetAttribute<T>(XElement node, string attributeName) where T : struct
        {
            if (node == null)
            {
                throw new ArgumentNullException(Resources.VALIDATION_REQUIRED_ELEMENT);
            }
            if (String.IsNullOrEmpty(attributeName))
            {
                throw new ArgumentNullException(Resources.VALIDATION_REQUIRED_VALUE);
            }
            var attribute = node.Attribute(attributeName);

            // no attribute was found
            if (attribute == null)
            {
                return null;
            }

            // convert attribute from xml
            var value = attribute.Value;

            if (typeof(T) == typeof(bool))
            {
                return (T?)((object)bool.Parse(value));
            }
            if (typeof(T) == typeof(int))
            {
                return (T?)((object)int.Parse(value));
            }
            if (typeof(T) == typeof(double))
            {
                return (T?)((object)double.Parse(value, Interfaces.Constants.DefaultCultureInfo));
            }
            if (typeof(T) == typeof(StringStruct))
            {
                return (T?)((object)new StringStruct(value));
            }

            throw new NotSupportedException(attributeName);

        }

        /// <summary>
        /// Get string attribute
        /// </summary>
        /// <param name="node"></param>
        /// <param name="attribute"></param>
        /// <returns></returns>
        public static string GetStringAttribute(XElement node, string attribute)
        {
            var val = GetAttribute<StringStruct>(node, attribute);
            if (val == null)
            {
                return null;
            }
            return val.Value.Value;
        }

        /// <summary>
        /// Get boolean attribute
        /// </summary>
        /// <param name="node"></param>
        /// <param name="attribute"></param>
        /// <returns></returns>
        public static bool? GetBoolAttribute(XElement node, string attribute)
        {
            return GetAttribute<bool>(node, attribute);
        }
        
        /// <summary>
        /// Get integer attribute
        /// </summary>
        /// <param name="node"></param>
        /// <param name="attribute"></param>
        /// <returns></returns>
        public static int? GetIntAttribute(XElement node, string attribute)
        {
            return GetAttribute<int>(node, attribute);
        }

        /// <summary>
        /// Get double attribute
        /// </summary>
        /// <param name="node"></param>
        /// <param name="attribute"></param>
        /// <returns></returns>
        public static double? GetDoubleAttribute(XElement node, string attribute)
        {
            return GetAttribute<double>(node, attribute);
        }

        #endregion
        
        /// <summary>
        /// Remove node from xml
        /// </summary>
        /// <param name="root"></param>
        /// <param name="node"></param>
        public static void RemoveNode(XElement root, string node)
        {
            var remove = GetElement(root, node);
            if (remove == null)
            {
                return;
            }
            remove.Remove();
        }

        /// <summary>
        /// Remove node from node
        /// </summary>
        /// <param name="node"></param>
        public void RemoveNode(string node)
        {
            var remove = GetElement(Root, node);
            if (remove == null)
            {
                return;
            }
            remove.Remove();
        }

        #endregion 

    }
}
