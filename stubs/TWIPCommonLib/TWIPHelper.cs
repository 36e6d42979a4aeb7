// Stand-in for TWIPCommonLib.TWIPHelper (not served): SafeUsing makes a Twain32 for the given target folder
// (created when missing), hands it to the action and disposes it afterwards, also when the action throws.
using System;
using System.IO;
using Saraff.Twain;

namespace TWIPCommonLib
{
    public static class TWIPHelper
    {
        public static void SafeUsing(string folder, Action<Twain32> action)
        {
            if (!string.IsNullOrEmpty(folder))
                Directory.CreateDirectory(folder);
            using (var twain = new Twain32())
            {
                action(twain);
            }
        }
    }
}
