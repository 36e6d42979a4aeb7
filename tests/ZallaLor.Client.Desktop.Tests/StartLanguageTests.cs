using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using Xunit;
using ZallaLor.Client.UserControls.Helpers;

namespace ZallaLor.Client.Desktop.Tests
{
    // The start (AppBootstrapper.SetApplicationLanguage, whose class Mono can't load) takes the culture that
    // Framework.GetCurrentUICulture reads: the interface language the Profiles page saved (AppLang.Culture, Language.config).
    public class StartLanguageTests
    {
        [Fact]
        public void TheLanguageSavedOnTheProfilesPageIsTheCultureOfTheNextStart()
        {
            var file = Path.Combine(Path.GetTempPath(), "Language-" + Guid.NewGuid().ToString("N") + ".config");
            var languageFile = typeof(ZallaLor.Client.Common.Constants).GetField("_qualetoLanguageSettingFileName", BindingFlags.NonPublic | BindingFlags.Static);
            var cached = typeof(QualetoLanguage).GetProperty("Language", BindingFlags.NonPublic | BindingFlags.Static);
            languageFile.SetValue(null, file);
            try
            {
                AppLang.Culture = "fr";
                // A new start of the client: nothing cached yet.
                cached.SetValue(null, null);

                Assert.Equal("fr", new CultureInfo(Framework.GetCurrentUICulture()).Name);
            }
            finally
            {
                cached.SetValue(null, null);
                languageFile.SetValue(null, null);
                File.Delete(file);
            }
        }
    }
}
