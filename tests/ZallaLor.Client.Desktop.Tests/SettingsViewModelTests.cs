/*
 * Subscribes the test class itself to the aggregator and records every navigation target and close
 * request in order. It then drives GoToMainCommand with one tab that first refuses to close and
 * later allows it.
 */
using System;
using System.Collections.Generic;
using Caliburn.Micro;
using Xunit;
using ZallaLor.Client.Desktop.Events;
using ZallaLor.Client.Desktop.ViewModels;
using ZallaLor.Client.UserControls.Events;

namespace ZallaLor.Client.Desktop.Tests
{
    // The settings window's back button: the shell goes back to the workspace only when every tab lets go.
    public class SettingsViewModelTests : IHandle<NavigateEvent>, IHandle<RequestCloseSettings>
    {
        /// <summary>
        /// Both handlers append here, so index 0 and index 1 show which message was published
        /// first.
        /// </summary>
        private readonly List<object> _published = new List<object>();

        public void Handle(NavigateEvent message) => _published.Add(message.To);

        public void Handle(RequestCloseSettings message) => _published.Add(message);

        [Fact]
        public void BackToTheWorkspaceOnlyWhenNoTabRefusesToClose()
        {
            var events = new EventAggregator();
            events.Subscribe(this);
            var refusing = new Tab(false);
            var settings = new SettingsViewModel(events) { TabOneScreen = new Tab(true), TabThreeScreen = refusing, TabFiveScreen = new Tab(true) };

            // The assertions follow Execute directly, so they count on the tabs' CanClose
            // callbacks and the publishing both finishing before Execute returns.
            settings.GoToMainCommand.Execute(null);
            Assert.Empty(_published);

            refusing.Allows = true;
            settings.GoToMainCommand.Execute(null);
            Assert.Equal(NavigateEvent.Screen.Main, _published[0]);
            Assert.IsType<RequestCloseSettings>(_published[1]);
        }

        private class Tab : Screen
        {
            public Tab(bool allows) => Allows = allows;

            public bool Allows { get; set; }

            /// <summary>
            /// Answers at once, which keeps the whole close check synchronous.
            /// </summary>
            public override void CanClose(Action<bool> callback) => callback(Allows);
        }
    }
}
