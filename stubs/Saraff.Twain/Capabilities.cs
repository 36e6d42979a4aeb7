// Stand-in for Saraff.Twain's Twain32.Capabilities (the open source's capability table): each capability
// offers the stand-in scanner's values and reports the one set through SetCap as current.
using System;
using System.Linq;

namespace Saraff.Twain
{
    public partial class Twain32
    {
        public TwainCapabilities Capabilities => new TwainCapabilities(this);

        /// <summary>
        /// Each capability here offers a fixed list of values: XResolution offers only 100, 200,
        /// 300 and 600, and each enumeration-backed capability offers every member of its enum.
        /// Saraff.Twain instead asks the open data source which values it supports.
        /// </summary>
        public class TwainCapabilities
        {
            private readonly Twain32 _twain;

            internal TwainCapabilities(Twain32 twain) => _twain = twain;

            public Capability DuplexEnabled => new Capability(_twain, TwCap.DuplexEnabled, false, true);
            public Capability FeederEnabled => new Capability(_twain, TwCap.FeederEnabled, false, true);
            public Capability SupportedSizes => new Capability(_twain, TwCap.SupportedSizes, Enum.GetValues(typeof(TwSS)).Cast<object>().ToArray());
            public Capability Orientation => new Capability(_twain, TwCap.Orientation, Enum.GetValues(typeof(TwOR)).Cast<object>().ToArray());
            public Capability PixelType => new Capability(_twain, TwCap.IPixelType, Enum.GetValues(typeof(TwPixelType)).Cast<object>().ToArray());
            public Capability XResolution => new Capability(_twain, TwCap.XResolution, 100.0, 200.0, 300.0, 600.0);
            public Capability ImageFileFormat => new Capability(_twain, TwCap.ImageFileFormat, Enum.GetValues(typeof(TwFF)).Cast<object>().ToArray());
        }

        public class Capability
        {
            private readonly Twain32 _twain;
            private readonly TwCap _cap;
            private readonly object[] _values;

            internal Capability(Twain32 twain, TwCap cap, params object[] values)
            {
                _twain = twain;
                _cap = cap;
                _values = values;
            }

            public Enumeration Get()
            {
                if (!_twain._sourceOpen)
                    throw new InvalidOperationException("No data source is open.");
                var current = Array.IndexOf(_values, _twain.GetCap(_cap));
                return new Enumeration(_values, Math.Max(current, 0), 0);
            }
        }
    }
}
