using System;
using System.Collections.Generic;
using System.Reflection;
using ZallaLor.Client.UserControls.Properties;
using Xunit;

namespace ZallaLor.Client.UserControls.Tests
{
    public class ResourcesTests
    {
        /// <summary>
        /// Every string the designers, Language and LanguageWindowsCommon offer is found in the embedded resources
        /// (a key missing from the resx, or a resx embedded under another name, reads as null).
        /// </summary>
        [Fact]
        public void EveryNamedStringIsFoundInTheEmbeddedResources()
        {
            var sources = new (Type, object)[]
            {
                (typeof(Resources), null), (typeof(Strings), null),
                (typeof(Language), Language.Instance), (typeof(LanguageWindowsCommon), LanguageWindowsCommon.Instance),
                (typeof(SharedLocalization), null), (typeof(Helpers.AppLang), null)
            };
            var missing = new List<string>();
            foreach (var (type, instance) in sources)
            {
                foreach (var property in type.GetProperties(BindingFlags.Public | BindingFlags.Static | BindingFlags.Instance))
                {
                    if (property.PropertyType == typeof(string) && string.IsNullOrEmpty((string)property.GetValue(instance)))
                    {
                        missing.Add(type.Name + "." + property.Name);
                    }
                }
            }

            Assert.Empty(missing);
        }
    }
}
