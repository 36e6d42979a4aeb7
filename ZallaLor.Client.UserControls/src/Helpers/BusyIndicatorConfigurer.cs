using System;
using Telerik.Windows.Controls;

namespace ZallaLor.Client.UserControls
{
    public static class BusyIndicatorConfigurer
    {
        /// <summary>
        /// Sets up a view's busy indicator: it shows only once a call has kept it busy for the given seconds, so
        /// quick calls don't make it flash.
        /// </summary>
        public static void Configure(RadBusyIndicator busyIndicator, int displayAfterSeconds)
        {
            busyIndicator.DisplayAfter = TimeSpan.FromSeconds(displayAfterSeconds);
        }
    }
}
