using System;
using System.IO;
using System.Reflection;
using Xunit;
using ZallaLor.Client.UserControls.Helpers;

namespace ZallaLor.Client.UserControls.Tests
{
    /// <summary>
    /// The interface language the profiles settings page chooses (AppLang.Culture) is kept by QualetoLanguage in
    /// ZallaLor.Client.Common's Language.config. The page itself (a SettingsViewModelBase) doesn't run under Mono.
    /// </summary>
    public class ProfilesTests
    {
        static ProfilesTests()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Path.GetTempPath(), "uc-profiles-" + Guid.NewGuid().ToString("N")));
        }

        [Fact]
        public void The_chosen_language_is_read_back_at_the_next_start()
        {
            AppLang.Culture = "fr";
            // A new start of the client: nothing cached yet.
            typeof(QualetoLanguage).GetProperty("Language", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);

            Assert.Equal("fr", AppLang.Culture);
        }
    }
}
