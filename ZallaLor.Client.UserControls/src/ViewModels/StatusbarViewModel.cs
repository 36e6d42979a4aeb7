/*
 * Keeps the status bar's tabs, each identified by an integer Index, and updates them from
 * aggregated events. StatusBarUpdateEvent creates, updates or removes the tab at an index.
 * StatusbarRemoveTab removes a tab by index, and StatusbarTabLifetimeLapsed removes the tab whose
 * lifetime ran out. When a web service is imported, tab 1 shows the server address and is
 * rewritten on every login and logout.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using Caliburn.Micro;
using NLog;
using ZallaLor.Client.Networking.Interfaces;
using ZallaLor.Client.Settings.Interfaces;
using ZallaLor.Client.UserControls.Events;
using ZallaLor.Client.UserControls.Helpers;
using ZallaLor.Client.UserControls.Interfaces;
using ZallaLor.Client.UserControls.ViewModels.Statusbar;
using ZallaLor.Client.UserControls.Views;
using ZallaLor.WebService.Json.Dto;
using ZallaLor.Settings;
namespace ZallaLor.Client.UserControls.ViewModels 
{
    ///<summary>
    /// Implements the Statusbar screen.
    ///</summary>
    [ExcludeFromCodeCoverage]
    [Export(typeof (IStatusbarScreen))]
    public class StatusbarViewModel : Screen, IStatusbarScreen, IHandle<StatusbarTabLifetimeLapsed>, IHandle<StatusbarRemoveTab>, IHandle<StatusBarUpdateEvent>
    {
        private readonly BindableCollection<StatusbarTabViewModel> _statusBarTabs;
        private readonly IEventAggregator _eventAggregator;


        public StatusbarViewModel() { }


        /// <summary>
        /// MEF uses this constructor. It passes no web service, so no server tab is shown and login
        /// events are not followed.
        /// </summary>
        [ImportingConstructor]
        public StatusbarViewModel(IEventAggregator eventAggregator)
            : this(eventAggregator, null)
        {
        }

        public StatusbarViewModel([Import]IEventAggregator eventAggregator, [Import][Optional]IWebService webService)
        {
            _eventAggregator = eventAggregator;
            // Subscribing registers this instance for the three message types it implements
            // IHandle for.
            _eventAggregator.Subscribe(this);
            _statusBarTabs = new BindableCollection<StatusbarTabViewModel>();

            // Connected to server events and parameters
            if (webService == null)
                return;
            webService.UserLoggedIn += WebServiceOnUserLoggedIn;
            webService.UserLoggedOut += WebServiceOnUserLoggedOut;
            // Shows the server tab right away, without a user, before any login happens.
            SetServerTab(null);
        }

        private void WebServiceOnUserLoggedIn(object sender, string username)
        {
            SetServerTab(username);
        }

        private void WebServiceOnUserLoggedOut(object sender, string username)
        {
            SetServerTab(null);
        }


        void SetServerTab(string userName)
        {
            var url = null as string;
            var outputSettings = IoC.Get<IOutputSettings>();
            if (outputSettings != null) url = string.Format(@"http://{0}:{1}", outputSettings.SvServerAddress, outputSettings.SvServerPort);
            if (!string.IsNullOrEmpty(userName)) url = $"{url}/{$@"ZallaLor/{userName}/Index.aspx"}";

            SetTab(Global.ApplicationTitle, url, 1, TimeSpan.FromSeconds(10));
        }

        private void SetTab(string caption, string value, int index, TimeSpan lifetime)
        {
            // An empty caption together with an empty value means the tab at that index is
            // removed. Nothing happens if no such tab exists.
            if (string.IsNullOrEmpty(caption) && string.IsNullOrEmpty(value))
            {
                var tab = StatusBarTabs.SingleOrDefault(t => t.Index == index);
                if (tab == null) return;
                StatusBarTabs.Remove(tab);
            }
            else
            {
                // A tab is added only when none has this index, which keeps indexes unique; the
                // SingleOrDefault lookups rely on that, since they throw on duplicates. An
                // existing tab is reused and given the new caption, value and lifetime.
                var tab = StatusBarTabs.SingleOrDefault(t => t.Index == index) ?? new StatusbarTabViewModel(null, null, index, lifetime, _eventAggregator);
                if (StatusBarTabs.SingleOrDefault(t => t.Index == index) == null)
                    StatusBarTabs.Add(tab);
                tab.Caption = caption;
                tab.Value = value;
                tab.SetLifetime(lifetime);
            }
        }

        public void Handle(StatusBarUpdateEvent message)
        {
            SetTab(message.Caption, message.Value, message.Index, message.LifetimeTimeSpan);
        }

        public void Handle(StatusbarTabLifetimeLapsed message)
        {
            // Removal matches by reference, so a tab that was already removed is ignored.
            var tabToRemove = StatusBarTabs.SingleOrDefault(t => t == message.ViewModel);
            if (tabToRemove != null)
                StatusBarTabs.Remove(tabToRemove);
        }

        public void Handle(StatusbarRemoveTab message)
        {
            var tab = StatusBarTabs.SingleOrDefault(t => t.Index == message.Index);
            if (tab != null)
                StatusBarTabs.Remove(tab);
        }

        public BindableCollection<StatusbarTabViewModel> StatusBarTabs
        {
            get { return _statusBarTabs; }
        }
    }
}
