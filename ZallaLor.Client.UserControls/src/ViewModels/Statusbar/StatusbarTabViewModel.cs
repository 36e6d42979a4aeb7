/*
 * Holds one caption and value pair shown as a status bar tab. When a non-zero lifetime is given, a
 * dispatcher timer is started. Its first tick stops the timer and publishes a
 * StatusbarTabLifetimeLapsed carrying this tab through the event aggregator, so a listener can
 * take the tab away. Caption and Value notify only when the text really changes, while Index is a
 * plain field with no notification. The lapse path publishes through the aggregator passed to the
 * constructor.
 */
using System;
using System.Windows.Threading;
using Caliburn.Micro;
using ZallaLor.Client.Common;
using ZallaLor.Client.UserControls.Events;
using ZallaLor.Client.UserControls.Properties;

namespace ZallaLor.Client.UserControls.ViewModels.Statusbar
{
    public class StatusbarTabViewModel : Screen
    {
        #region Private members

        private readonly IEventAggregator _eventAggregator;

        private int _index;
        private string _caption;
        private string _value;

        private DispatcherTimer _lifetimeLapsedTimer;

        #endregion

        #region Constructors

        /// <summary>
        /// Fills the tab with sample texts from resources; no aggregator is assigned on this path.
        /// </summary>
        public StatusbarTabViewModel()
        {
            Caption = Resources.StatusbarTab_SampleTabCaption;
            Value = Resources.StatusbarTab_SampleTabValue;
        }

        public StatusbarTabViewModel(string caption, string value, int index, IEventAggregator eventAggregator)
        {
            _eventAggregator = eventAggregator;
            Caption = caption;
            Value = value;
            Index = index;
        }

        /// <summary>
        /// Chains to the four-argument constructor first, so the aggregator is assigned before the
        /// timer can start.
        /// </summary>
        public StatusbarTabViewModel(string caption, string value, int index, TimeSpan lifetime, IEventAggregator eventAggregator) : this(caption, value, index, eventAggregator)
        {
            SetLifetime(lifetime);
        }

        #endregion

        /// <summary>
        /// A zero lifetime returns at once and leaves any running timer alone. Otherwise the old
        /// timer is stopped and replaced, so a second call restarts the countdown: a 5 s lifetime
        /// set again after 3 s lapses 5 s after the second call.
        /// </summary>
        public void SetLifetime(TimeSpan lifetime)
        {
            if (lifetime == TimeSpan.Zero)
                return;

            StopTextChangedTimer(_lifetimeLapsedTimer);

            // Bound to the calling thread's dispatcher at ApplicationIdle priority, so the tick
            // runs on that thread once it is idle after the interval.
            _lifetimeLapsedTimer = new DispatcherTimer(lifetime, DispatcherPriority.ApplicationIdle, OnTextChangedElapsed, Dispatcher.CurrentDispatcher);
            _lifetimeLapsedTimer.Start();
        }

        private static void StopTextChangedTimer(DispatcherTimer timer)
        {
            timer?.Stop();
        }

        private void OnTextChangedElapsed(object sender, EventArgs e)
        {
            // Stopping first makes a DispatcherTimer, which would otherwise keep ticking, fire
            // only once.
            StopTextChangedTimer(_lifetimeLapsedTimer);
            _eventAggregator.PublishOnUIThread(new StatusbarTabLifetimeLapsed(this)); // Inform the shell to remove this item from the tabs collection
        }

        public int Index
        {
            get => _index;
            set => _index = value;
        }

        public string Caption
        {
            get => _caption;
            set
            {
                // Ordinal string comparison: assigning the same text raises no notification.
                if (_caption == value)
                    return;

                _caption = value;
                NotifyOfPropertyChange(() => Caption);
            }
        }
        public string Value
        {
            get => _value;
            set
            {
                if (_value == value)
                    return;

                _value = value;
                NotifyOfPropertyChange(() => Value);
            }
        }
    }
}
