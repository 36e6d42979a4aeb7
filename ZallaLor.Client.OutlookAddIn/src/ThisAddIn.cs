using System;
using System.Collections.Generic;
using Microsoft.Office.Tools;
using Microsoft.Office.Tools.Outlook;

namespace ZallaLor.Client.OutlookAddIn
{
    /// <summary>
    /// The add-in VSTO builds when Outlook loads it. It hands Outlook the SvRibbon; it has no form regions.
    /// </summary>
    public sealed partial class ThisAddIn : AddInBase
    {
        public ThisAddIn(Factory factory)
        {
            Globals.Factory = factory;
            Globals.ThisAddIn = this;
        }

        protected override Microsoft.Office.Core.IRibbonExtensibility CreateRibbonExtensibilityObject()
        {
            return new SvRibbon();
        }

        internal IList<IFormRegion> GetFormRegions()
        {
            return new List<IFormRegion>();
        }

        internal object GetFormRegions(object window, Type collectionType)
        {
            return Activator.CreateInstance(collectionType, GetFormRegions());
        }
    }

    internal sealed partial class Globals
    {
        private static ThisAddIn _ThisAddIn;
    }
}
