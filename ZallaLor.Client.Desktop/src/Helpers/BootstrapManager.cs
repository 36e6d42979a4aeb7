using System.Windows;
using System.Windows.Controls;
using Caliburn.Micro;
using Caliburn.Micro.Autofac;
using Telerik.Windows.Controls;

namespace ZallaLor.Client.Desktop
{
    /// <summary>
    /// The Caliburn conventions the desktop client adds at start-up.
    /// </summary>
    public static class BootstrapManager
    {
        private static bool _passwordBoxesBound;

        /// <summary>
        /// The bootstrapper's own assembly is searched for views, whatever SelectAssemblies returns.
        /// </summary>
        public static void AddBootstrapConvention(BootstrapperBase bootstrapper)
        {
            var assembly = bootstrapper.GetType().Assembly;

            if (!AssemblySource.Instance.Contains(assembly))
            {
                AssemblySource.Instance.Add(assembly);
            }
        }

        /// <summary>
        /// A busy indicator named after a view model property shows while that property is true.
        /// </summary>
        public static void SetupConvention()
        {
            ConventionManager.AddElementConvention<RadBusyIndicator>(RadBusyIndicator.IsBusyProperty, "IsBusy", "Loaded");
        }

        /// <summary>
        /// Every PasswordBox copies its password into PasswordBoxHelper.BoundPassword when it changes, so the
        /// property bound there by convention reaches the view model.
        /// </summary>
        public static void PasswordBoxViewModelBindings(BootstrapperBase bootstrapper)
        {
            if (_passwordBoxesBound)
            {
                return;
            }

            _passwordBoxesBound = true;
            EventManager.RegisterClassHandler(typeof(PasswordBox), PasswordBox.PasswordChangedEvent,
                new RoutedEventHandler((sender, e) => PasswordBoxHelper.SetBoundPassword((PasswordBox)sender, ((PasswordBox)sender).Password)));
        }

        /// <summary>
        /// Every object the container creates that handles events is subscribed to the event aggregator.
        /// </summary>
        public static void AutoSubscribeEventAggregatorHandlers<TRootViewModel>(AutofacBootstrapper<TRootViewModel> bootstrapper)
        {
            bootstrapper.AutoSubscribeEventAggregatorHandlers = true;
        }
    }
}
