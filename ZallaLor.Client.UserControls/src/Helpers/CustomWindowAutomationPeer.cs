using System.Collections.Generic;
using System.Windows;
using System.Windows.Automation.Peers;

namespace ZallaLor.Client.UserControls.Helpers
{
    /// The WPF Window automation peer sets the control type to Window and overrides the
    /// GetName method to get the AutomationProperties.Name of the Grid element in the <see cref="System.Windows.Controls.Primitives.ChromeWindow"/> telerik
    /// has modified the automation property name so we override it here to get the correct name
    public class CustomWindowAutomationPeer : FrameworkElementAutomationPeer
    {
        /// <summary>
        /// Replaces the default peer so that UI Automation sees a fixed name and type regardless of
        /// what Telerik sets on the window.
        /// </summary>
        public CustomWindowAutomationPeer(FrameworkElement owner)
            : base(owner)
        {
        }

        protected override string GetNameCore()
        {
            // Fixed name so automation tools can find the main window by the same name in every
            // language and every window title.
            return "SVClient";
        }

        protected override AutomationControlType GetAutomationControlTypeCore()
        {
            return AutomationControlType.Window;
        }

        /// <summary>
        /// Returns the default children so automation clients see the controls below the window
        /// through this peer.
        /// </summary>
        protected override List<AutomationPeer> GetChildrenCore()
        {
            return base.GetChildrenCore();
        }
    }
}
