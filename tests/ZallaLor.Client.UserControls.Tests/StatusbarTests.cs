/*
 * Drives the status bar view model only through aggregator events. Tabs are keyed by index, and an
 * update to an existing index replaces that tab in place. A tab is removed by an explicit remove
 * event, by an update with no caption or value, or when its lifetime lapses.
 */
using System.Linq;
using Caliburn.Micro;
using Xunit;
using ZallaLor.Client.UserControls.Events;
using ZallaLor.Client.UserControls.ViewModels;

namespace ZallaLor.Client.UserControls.Tests
{
    public class StatusbarTests
    {
        [Fact]
        public void Tabs_are_set_per_index_by_events_and_removed_when_emptied_removed_or_lapsed()
        {
            var events = new EventAggregator();
            var statusbar = new StatusbarViewModel(events);

            events.PublishOnUIThread(new StatusBarUpdateEvent(1, "Server", "http://127.0.0.1:8080"));
            events.PublishOnUIThread(new StatusBarUpdateEvent(2, "User", "alice"));
            events.PublishOnUIThread(new StatusBarUpdateEvent(3, "Pages", "4"));
            // Index 1 already exists, so its value is replaced and the tab keeps its first
            // position instead of being added again.
            events.PublishOnUIThread(new StatusBarUpdateEvent(1, "Server", "http://127.0.0.1:8081"));
            Assert.Equal(new[] { "Server http://127.0.0.1:8081", "User alice", "Pages 4" },
                statusbar.StatusBarTabs.Select(t => t.Caption + " " + t.Value));

            events.PublishOnUIThread(new StatusbarRemoveTab(2));
            // A null caption and value remove tab 3 rather than leave an empty tab.
            events.PublishOnUIThread(new StatusBarUpdateEvent(3, null, null));
            // Only the Server tab is left at this point, and its lapse event empties the bar.
            events.PublishOnUIThread(new StatusbarTabLifetimeLapsed(statusbar.StatusBarTabs[0]));

            Assert.Empty(statusbar.StatusBarTabs);
        }
    }
}
