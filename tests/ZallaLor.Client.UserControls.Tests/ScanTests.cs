/*
 * Checks how Kyocera Twain profiles are collected from the driver's folder under local application
 * data. A static constructor builds a fake driver tree in a temporary folder: a registration list
 * naming scanners and their list files, plus one profile file in each of the two profile folders.
 * The single test then populates the profile manager and checks which scanners, profiles,
 * capability values and last-scan paths come back.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;
using ZallaLor.Client.UserControls.Helpers;

namespace ZallaLor.Client.UserControls.Tests
{
    /// <summary>
    /// Kyocera profiles written where the driver keeps them (local application data, pointed at a
    /// temporary folder). The scan itself (Twain) takes the engine configuration from
    /// DesktopClientMainViewModel, a class Mono can't load (it holds WPF types): reviewed, not run.
    /// </summary>
    public class ScanTests
    {
        /// <summary>
        /// A new GUID per run keeps the fake driver tree apart from other runs and from any real
        /// driver data.
        /// </summary>
        private static readonly string Home = Path.Combine(Path.GetTempPath(), "uc-scan-" + Guid.NewGuid().ToString("N"));

        static ScanTests()
        {
            // On Mono, LocalApplicationData resolves from XDG_DATA_HOME, so this must be set
            // before the folder is looked up on the next line.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Home);
            var kyocera = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), @"Kyocera\KM_TWAIN");
            Directory.CreateDirectory(Path.Combine(kyocera, "KDSTWAIN"));
            Directory.CreateDirectory(Path.Combine(kyocera, "KMSCNTOOL"));
            // Three registered sections; the test below expects only the first two scanners to
            // come back, and it finds each one's list file in a different profile folder.
            File.WriteAllText(Path.Combine(kyocera, "RegList.ini"),
                "[KYOCERA A]\r\nAccessName=Stand-in Scanner\r\nListFile=a.xml\r\nLastFile=a-last.xml\r\n" +
                "[KYOCERA B]\r\nAccessName=Old Scanner\r\nListFile=b.xml\r\nLastFile=b-last.xml\r\n" +
                "[Other]\r\nAccessName=Other Scanner\r\nListFile=a.xml\r\nLastFile=c-last.xml\r\n");
            // The first scanner's list sits in KDSTWAIN and holds two profiles; the test expects
            // only the one with a ConfigId, and its Resolution read as "300" with the padding
            // spaces removed.
            File.WriteAllText(Path.Combine(kyocera, "KDSTWAIN", "a.xml"),
                "<Profiles><Profile><Name>Office</Name><ConfigId>7</ConfigId><Capabilities><Resolution> 300 </Resolution></Capabilities></Profile>" +
                "<Profile><Name>Broken</Name><Capabilities /></Profile></Profiles>");
            // The second scanner's list exists only in KMSCNTOOL, so finding it proves the lookup
            // also searches that folder.
            File.WriteAllText(Path.Combine(kyocera, "KMSCNTOOL", "b.xml"),
                "<Profiles><Profile><Name>Archive</Name><ConfigId>3</ConfigId><Model>FS</Model><Capabilities /></Profile></Profiles>");
        }

        [Fact]
        public void Profiles_are_read_from_the_registration_list_and_the_new_or_old_profile_folder()
        {
            TwainProfileManager.PopulateTwainProfiles();

            var profiles = TwainProfileManager.KyoceraTwainProfiles;
            Assert.Equal(new[] { "Old Scanner", "Stand-in Scanner" }, profiles.Keys.OrderBy(k => k));
            var office = Assert.Single(profiles["Stand-in Scanner"]);
            // The profile has no Model element, so Model is expected to be null.
            Assert.Equal(("Office", "7", null, "300"), (office.ProfileName, office.ConfigId, office.Model, office.Capabilities["Resolution"]));
            // LastScan is expected to point into the folder where that scanner's list file was
            // found.
            Assert.Contains("KDSTWAIN", office.LastScan);
            var archive = Assert.Single(profiles["Old Scanner"]);
            Assert.Equal(("3", "FS"), (archive.ConfigId, archive.Model));
            Assert.Contains("KMSCNTOOL", archive.LastScan);
        }
    }
}
