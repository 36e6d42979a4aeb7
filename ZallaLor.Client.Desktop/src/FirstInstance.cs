/*
 * Tracks whether this process created a machine-wide named mutex: Set opens or creates it and
 * records in IsFirst whether it was newly created, and Release closes this process's handle.
 */
using System.Threading;
using System.Windows;

namespace ZallaLor.Client.Desktop
{
    public static class FirstInstance
    {
        private static Mutex _mutex;
        private static bool _first;
        public static bool IsFirst
        {
            get
            {
                return _first;
            }
            private set
            {
                _first = value;
            }
        }

        public static void Set()
        {
            _mutex = new Mutex(false, "{BBE94FA0-A991-4FA0-8DC6-E1761F6668D2}", out bool created);

            IsFirst = created;
        }

        public static void Release()
        {
            _mutex?.Close();
        }
    }
}
