/*
 * Holds a window's position and size, reading them from the application settings on construction
 * and writing them back on Save. The constructor first shrinks the loaded size to the virtual
 * screen and then moves the window into view. That order matters because MoveIntoView places the
 * window using the already capped height and width. WindowState is never loaded and starts at
 * Normal, the enum's default value.
 */
using System.Windows;

namespace Qualeto.Connector.RenmeNex
{
    public class UserPreferences
    {
        private double _windowTop;
        private double _windowLeft;
        private double _windowHeight;
        private double _windowWidth;
        private WindowState _windowState;

        public double WindowTop
        {
            get => _windowTop;
            set => _windowTop = value;
        }

        public double WindowLeft
        {
            get => _windowLeft;
            set => _windowLeft = value;
        }

        public double WindowHeight
        {
            get => _windowHeight;
            set => _windowHeight = value;
        }

        public double WindowWidth
        {
            get => _windowWidth;
            set => _windowWidth = value;
        }

        public WindowState WindowState
        {
            get => _windowState;
            set => _windowState = value;
        }

        public UserPreferences()
        {
            Load();
            SizeToFit();
            MoveIntoView();
        }

        /// <summary>
        /// Caps height and width separately at the virtual screen's height and width, the area
        /// spanning all monitors. It only shrinks a size and never enlarges one.
        /// </summary>
        public void SizeToFit()
        {
            if (_windowHeight > SystemParameters.VirtualScreenHeight)
            {
                _windowHeight = SystemParameters.VirtualScreenHeight;
            }

            if (_windowWidth > SystemParameters.VirtualScreenWidth)
            {
                _windowWidth = SystemParameters.VirtualScreenWidth;
            }
        }
        /// <summary>
        /// Pulls the window back when more than half of it lies past the right or bottom edge, then
        /// clamps offsets to the virtual screen origin.
        /// </summary>
        public void MoveIntoView()
        {
            // Example: with the virtual screen at top 0 and 1080 high, a window at top 900 and 400
            // high has its middle at 1100, so its top moves to 680.
            if (_windowTop + _windowHeight / 2 > SystemParameters.VirtualScreenTop + SystemParameters.VirtualScreenHeight)
            {
                _windowTop = SystemParameters.VirtualScreenTop + SystemParameters.VirtualScreenHeight - _windowHeight;
            }

            if (_windowLeft + _windowWidth / 2 > SystemParameters.VirtualScreenLeft + SystemParameters.VirtualScreenWidth)
            {
                _windowLeft = SystemParameters.VirtualScreenLeft + SystemParameters.VirtualScreenWidth - _windowWidth;
            }

            // These checks run last, so if a pull-back above moved an edge past the virtual screen
            // origin, the origin wins.
            if (_windowTop < SystemParameters.VirtualScreenTop)
            {
                _windowTop = SystemParameters.VirtualScreenTop;
            }

            if (_windowLeft < SystemParameters.VirtualScreenLeft)
            {
                _windowLeft = SystemParameters.VirtualScreenLeft;
            }
        }

        private void Load()
        {
            _windowTop = Properties.Settings.Default.WindowTop;
            _windowLeft = Properties.Settings.Default.WindowLeft;
            _windowHeight = Properties.Settings.Default.WindowHeight;
            _windowWidth = Properties.Settings.Default.WindowWidth;
        }

        public void Save()
        {
            // When minimized, nothing is written, and the previously stored geometry stays in
            // place.
            if (_windowState == WindowState.Minimized)
            {
                return;
            }

            Properties.Settings.Default.WindowTop = _windowTop;
            Properties.Settings.Default.WindowLeft = _windowLeft;
            Properties.Settings.Default.WindowHeight = _windowHeight;
            Properties.Settings.Default.WindowWidth = _windowWidth;
            // Until this call, the four assignments above only change the in-memory settings
            // object.
            Properties.Settings.Default.Save();
        }
    }
}
