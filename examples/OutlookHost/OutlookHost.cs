using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Xml.Linq;
using Microsoft.Office.Core;
using Microsoft.Office.Tools.Outlook;
using ZallaLor.Client.OutlookAddIn;

namespace OutlookHost
{
    /// <summary>
    /// Plays Outlook's part for the add-in: builds it as VSTO does, asks it for its ribbon, reads the ribbon XML and calls
    /// the callbacks by the names the XML gives (onLoad, getImage, onAction), as Office does. The add-in's Alert window
    /// is WPF, which Mono lacks: the host shows the add-in's messages on the console and keeps them in Alerts.
    /// VSTO builds an add-in once per process, so one host is made per process.
    /// </summary>
    public class OutlookHost : IRibbonUI
    {
        private static readonly XNamespace CustomUi = "http://schemas.microsoft.com/office/2009/07/customui";
        private IRibbonExtensibility _ribbon;
        private XDocument _ribbonXml;

        public OutlookHost()
        {
            Alerts = new List<string>();
            SvRibbon.ShowAlert = (caption, message) =>
            {
                Console.WriteLine("[" + caption + "] " + message);
                Alerts.Add(message);
            };
        }

        public List<string> Alerts { get; private set; }

        public void LoadAddIn()
        {
            var addIn = new ThisAddIn(new Factory());
            _ribbon = (IRibbonExtensibility)addIn.RequestService(typeof(IRibbonExtensibility).GUID);
            _ribbonXml = XDocument.Parse(_ribbon.GetCustomUI("Microsoft.Outlook.Explorer"));
            Call((string)_ribbonXml.Root.Attribute("onLoad"), this);
        }

        public IEnumerable<string> ButtonIds
        {
            get { return _ribbonXml.Descendants(CustomUi + "button").Select(b => (string)b.Attribute("id")); }
        }

        public Bitmap GetImage(string buttonId)
        {
            return (Bitmap)Call((string)Button(buttonId).Attribute("getImage"), new RibbonControl(buttonId));
        }

        public void Click(string buttonId)
        {
            Call((string)Button(buttonId).Attribute("onAction"), new RibbonControl(buttonId));
        }

        private XElement Button(string id)
        {
            return _ribbonXml.Descendants(CustomUi + "button").Single(b => (string)b.Attribute("id") == id);
        }

        private object Call(string callback, object argument)
        {
            var method = _ribbon.GetType().GetMethod(callback);
            if (method == null) throw new MissingMethodException(_ribbon.GetType().Name, callback);
            return method.Invoke(_ribbon, new[] { argument });
        }

        private class RibbonControl : IRibbonControl
        {
            public RibbonControl(string id)
            {
                Id = id;
            }

            public string Id { get; private set; }
        }
    }
}
