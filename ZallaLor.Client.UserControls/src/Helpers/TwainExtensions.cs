using System;
using System.IO;
using Saraff.Twain;
using TWIPCommonLib;

namespace ZallaLor.Client.UserControls.Helpers
{
    /// <summary>
    /// Runs an action on an open TWAIN source manager made for the client's folder and closes it afterwards.
    /// </summary>
    public static class TwainExtensions
    {
        public static void Invoke(Action<Twain32> action)
        {
            TWIPHelper.SafeUsing(Path.GetDirectoryName(typeof(TwainExtensions).Assembly.Location), twain =>
            {
                twain.OpenDSM();
                action(twain);
            });
        }
    }
}
