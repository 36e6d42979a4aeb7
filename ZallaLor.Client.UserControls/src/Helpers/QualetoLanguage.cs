/*
 * Keeps the UI language in a static cache backed by a settings file: SetLanguage caches the value
 * and writes it, and GetLanguage returns the cache or loads it from the file on first use. An
 * exception on either path leaves the cache at en-US.
 */
using NLog;
using System;
using System.IO;

namespace ZallaLor.Client.UserControls.Helpers
{
    public class QualetoLanguage
    {
        #region [Private Members]
        private static string Language { get; set; }
        #endregion [Private Members]

        public static void SetLanguage(string language)
        {
            //No change; do nothing
            if (language == Language)
                return;

            try
            {
                Language = language;

                using (var writer = new StreamWriter(ZallaLor.Client.Common.Constants.QualetoLanguageSettingFileName))
                    writer.WriteLine(language);
            }
            catch (Exception)
            {
                // The value was cached before the write was tried, so a failed write replaces it
                // with en-US.
                Language = "en-US";
            }
        }

        public static string GetLanguage()
        {
            if (!string.IsNullOrEmpty(Language))
                return Language;

            try
            {
                // The file text is taken as the language, without the line end SetLanguage writes.
                Language = File.ReadAllText(ZallaLor.Client.Common.Constants.QualetoLanguageSettingFileName).Trim();
            }
            catch (Exception)
            {
                Language = "en-US";
            }

            return Language;
        }
    }
}
