using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;
using Caliburn.Micro;
using Xunit;
using ZallaLor.Client.Settings;
using ZallaLor.Client.UserControls.Events;
using ZallaLor.Client.UserControls.Helpers;
using ZallaLor.Client.UserControls.ViewModels;

namespace ZallaLor.Client.UserControls.Tests
{
    /// <summary>
    /// Kyocera profiles written where the driver keeps them (local application data, pointed at a
    /// temporary folder), then a profile scan on the scanner stand-in.
    /// </summary>
    public class ScanTests : IHandle<ScanStateChangedEvent>
    {
        private static readonly string Home = Path.Combine(Path.GetTempPath(), "uc-scan-" + Guid.NewGuid().ToString("N"));
        private readonly StringBuilder _states = new StringBuilder();

        static ScanTests()
        {
            // The engine checks for its OCR data file when its configuration is made.
            var ocr = AppContext.BaseDirectory + @"BraravikOcr\English.ocrdata";
            if (!File.Exists(ocr))
                File.WriteAllText(ocr, "");
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Home);
            var kyocera = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), @"Kyocera\KM_TWAIN");
            Directory.CreateDirectory(Path.Combine(kyocera, "KDSTWAIN"));
            Directory.CreateDirectory(Path.Combine(kyocera, "KMSCNTOOL"));
            File.WriteAllText(Path.Combine(kyocera, "RegList.ini"),
                "[KYOCERA A]\r\nAccessName=Stand-in Scanner\r\nListFile=a.xml\r\nLastFile=a-last.xml\r\n" +
                "[KYOCERA B]\r\nAccessName=Old Scanner\r\nListFile=b.xml\r\nLastFile=b-last.xml\r\n" +
                "[Other]\r\nAccessName=Other Scanner\r\nListFile=a.xml\r\nLastFile=c-last.xml\r\n");
            File.WriteAllText(Path.Combine(kyocera, "KDSTWAIN", "a.xml"),
                "<Profiles><Profile><Name>Office</Name><ConfigId>7</ConfigId><Capabilities><Resolution> 300 </Resolution></Capabilities></Profile>" +
                "<Profile><Name>Broken</Name><Capabilities /></Profile></Profiles>");
            File.WriteAllText(Path.Combine(kyocera, "KMSCNTOOL", "b.xml"),
                "<Profiles><Profile><Name>Archive</Name><ConfigId>3</ConfigId><Model>FS</Model><Capabilities /></Profile></Profiles>");
            UseTempFolder();
        }

        // Apart, so the engine configuration is made (on first use of its holder) after the OCR file exists.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void UseTempFolder() => DesktopClientMainViewModel._configure.TempFolder = Path.Combine(Home, "temp");

        public void Handle(ScanStateChangedEvent message) => _states.Append(message.State).Append(' ');

        [Fact]
        public void Profiles_are_read_from_the_registration_list_and_the_new_or_old_profile_folder()
        {
            TwainProfileManager.PopulateTwainProfiles();

            var profiles = TwainProfileManager.KyoceraTwainProfiles;
            Assert.Equal(new[] { "Old Scanner", "Stand-in Scanner" }, profiles.Keys.OrderBy(k => k));
            var office = Assert.Single(profiles["Stand-in Scanner"]);
            Assert.Equal(("Office", "7", null, "300"), (office.ProfileName, office.ConfigId, office.Model, office.Capabilities["Resolution"]));
            Assert.Contains("KDSTWAIN", office.LastScan);
            var archive = Assert.Single(profiles["Old Scanner"]);
            Assert.Equal(("3", "FS"), (archive.ConfigId, archive.Model));
            Assert.Contains("KMSCNTOOL", archive.LastScan);
        }

        [Fact]
        public async Task A_profile_scan_applies_the_profile_and_delivers_the_scanned_page()
        {
            TwainProfileManager.PopulateTwainProfiles();
            var events = new EventAggregator();
            events.Subscribe(this);
            var settings = new InputSettings { DefaultOrScanProfiles = true, SuppressDriverUi = true, TwainSource = "Stand-in Scanner" };
            var twain = new Twain(events, settings);

            await twain.ScanDocument("Office");

            Assert.Equal(1, twain.DocumentProcessor.PageCount);
            Assert.False(twain.Cancel);
            Assert.Equal("Scanning Stopped ", _states.ToString());
            var lastScan = File.ReadAllText(TwainProfileManager.KyoceraTwainProfiles["Stand-in Scanner"][0].LastScan, Encoding.Unicode);
            Assert.Contains("<ConfigId>7</ConfigId>", lastScan);
            Assert.Contains("<Resolution>300</Resolution>", lastScan);
        }
    }
}
