// Stand-in for VSTO's Microsoft.Office.Tools.AddInBase (not served). When Office asks a loaded add-in for a service,
// VSTO hands the request to the add-in; here RequestService returns the add-in's ribbon for IRibbonExtensibility.
using System;
using Microsoft.Office.Core;

namespace Microsoft.Office.Tools
{
    public abstract class AddInBase
    {
        protected virtual IRibbonExtensibility CreateRibbonExtensibilityObject()
        {
            return null;
        }

        public object RequestService(Guid serviceGuid)
        {
            return serviceGuid == typeof(IRibbonExtensibility).GUID ? CreateRibbonExtensibilityObject() : null;
        }
    }
}
