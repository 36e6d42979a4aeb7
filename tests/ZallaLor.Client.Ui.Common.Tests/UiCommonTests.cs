/*
 * Covers RelayCommand's guard and parameter passing, and UserPreferences writing window values to
 * an XML file and reading them back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ZallaLor.Client.Ui.Common.Settings;
using ZallaLor.Client.Ui.Common.ViewModels;
using Xunit;

namespace ZallaLor.Client.Ui.Common.Tests
{
    // ViewModelBase holds a WPF Window field, so Mono cannot load it; these cover the parts that run
    // without WPF.
    public class UiCommonTests
    {
        [Fact]
        public void Relay_command_asks_its_guard_each_time_and_passes_the_parameter_on()
        {
            // The guard lambda captures busy, so changing the variable changes CanExecute on the
            // next call without a new command.
            var busy = true;
            var saved = new List<object>();
            var command = new RelayCommand(o => saved.Add(o), o => !busy);

            Assert.False(command.CanExecute(null));
            busy = false;
            Assert.True(command.CanExecute(null));
            command.Execute("doc");

            Assert.Equal(new object[] { "doc" }, saved);
            // A command built without a guard can always execute, and a null action is refused at
            // construction.
            Assert.True(new RelayCommand(o => { }).CanExecute(null));
            Assert.Throws<ArgumentNullException>(() => new RelayCommand(null));
        }

        [Fact]
        public void Window_placement_is_saved_and_read_back_and_a_missing_value_throws()
        {
            // A random subfolder that does not exist yet. The later Directory.Delete needs it to
            // exist, so Save is expected to create it.
            var path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName(), "UserPreferences.xml");
            var preferences = new UserPreferences(path);
            // Before any value is set, reading one throws rather than returning a default.
            Assert.Throws<KeyNotFoundException>(() => preferences.GetApplicationLicensePortalSetting(XmlConstants.WidthAttributeName));

            preferences.SetApplicationLicensePortalSetting(XmlConstants.WidthAttributeName, 812.5);
            preferences.SetApplicationLicensePortalSetting(XmlConstants.TopAttributeName, -4d);
            preferences.Save();

            // A second instance on the same path sees only what Save wrote to the file.
            var reread = new UserPreferences(path);
            Assert.Equal(812.5, reread.GetApplicationLicensePortalSetting(XmlConstants.WidthAttributeName));
            Assert.Equal(-4d, reread.GetApplicationLicensePortalSetting(XmlConstants.TopAttributeName));
            Directory.Delete(Path.GetDirectoryName(path), true);
        }
    }
}
