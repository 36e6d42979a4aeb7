/*
 * Describes one status bar entry by its index, with a caption, a value and an optional lifetime.
 * Both constructors set the same three fields, and the longer one also sets the lifetime.
 */
namespace ZallaLor.Client.UserControls.Events
{
    using System;
    
    /// <summary>
    /// Raised when to update the StatusBar.
    /// </summary>
    public class StatusBarUpdateEvent
    {
        private readonly int index;
        private readonly string caption;
        private readonly string value;
        private readonly TimeSpan lifetimeTimeSpan;
        
        public int Index => index;
        public string Caption => caption;
        public string Value => value;
        public TimeSpan LifetimeTimeSpan => lifetimeTimeSpan;

        /// <summary>
        /// Leaves LifetimeTimeSpan at TimeSpan.Zero, so a receiver cannot tell an omitted lifetime
        /// from an explicit zero.
        /// </summary>
        public StatusBarUpdateEvent(int index, string caption, string value)
        {
            this.index = index;
            this.caption = caption;
            this.value = value;
        }

        /// <summary>
        /// Runs the shorter constructor first, then sets only the lifetime.
        /// </summary>
        public StatusBarUpdateEvent(int index, string caption, string value, TimeSpan lifetimeTimeSpan) : this (index, caption, value)
        {
            this.lifetimeTimeSpan = lifetimeTimeSpan;
        }
    }
}
