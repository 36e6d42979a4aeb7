/*
 * Discovers scanner profiles stored under LocalApplicationData, caches them in two static
 * dictionaries keyed by source name, and writes a chosen KyoceraTwainProfile back out as an XML
 * settings file. PopulateTwainProfiles must run before the dictionaries are read: it resolves the
 * folder paths once, then clears and refills both dictionaries. The Kyocera path runs ReadIni on
 * the registration list and turns sections whose names start with KYOCERA into TwainSources. It
 * then finds each source's list file in the new or else the old profile folder and parses its
 * profile elements from XML.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using Saraff.Twain;
using ZallaLor.Client.UserControls.Helpers;
using ZallaLor.Client.UserControls.Properties;

namespace ZallaLor.Client.UserControls.Helpers
{
    using Settings = ZallaLor.Client.UserControls.Properties.Settings;
    public class TwainProfileManager
    {
        /// <summary>
        /// Public static fields, emptied and refilled by each PopulateTwainProfiles call, so
        /// readers see only the latest scan.
        /// </summary>
        public static Dictionary<string, List<TwainProfile>> TwainProfiles = new Dictionary<string, List<TwainProfile>>();
        public static Dictionary<string, List<KyoceraTwainProfile>> KyoceraTwainProfiles = new Dictionary<string, List<KyoceraTwainProfile>>();
        private static string _kyoceraSettingFolder;
        private static string _kyoceraProfileFolder;
        private static string _kyoceraProfileFolderNew;
        private static string _kyoceraRegList;
        private static string _canonProfilesFolder;

        public static void ApplyKyoceraProfile(KyoceraTwainProfile profile)
        {
            var writerSettings = new XmlWriterSettings
            {
                CheckCharacters = true,
                ConformanceLevel = ConformanceLevel.Fragment,
                Encoding = System.Text.Encoding.Unicode
            };

            // Creates or overwrites the file at profile.LastScan; Fragment conformance means no
            // XML declaration is written before the TWAINKMCI root.
            using (var writer = XmlWriter.Create(profile.LastScan, writerSettings))
            {
                writer.WriteStartElement("TWAINKMCI");
                writer.WriteElementString("Version", "0100");
                writer.WriteStartElement("Instance");
                writer.WriteElementString("Application", "IntuitTest");
                writer.WriteElementString("Company", "Kyocera Mita");
                writer.WriteElementString("Service", "TWDS");
                writer.WriteElementString("TypeInfo", "1");
                writer.WriteEndElement();
                writer.WriteStartElement("DAT_NULL");
                writer.WriteStartElement("Configuration");
                writer.WriteElementString("ConfigId", profile.ConfigId);
                writer.WriteEndElement();
                writer.WriteStartElement("Capabilities");
                writer.WriteStartElement("Item");
                foreach (var item in profile.Capabilities)
                {
                    writer.WriteElementString(item.Key, item.Value);
                }
                // Closes Item; Model is then written inside Capabilities, and the three remaining
                // calls close Capabilities, DAT_NULL and the root, in that order.
                writer.WriteEndElement();
                writer.WriteElementString("Model", profile.Model);
                writer.WriteEndElement();
                writer.WriteEndElement();
                writer.WriteEndElement();
            }
        }

        public static void PopulateTwainProfiles()
        {
            // Paths come first, since both populate steps read the static folder fields it sets.
            PopulateFoldersPath();
            PopulateCanonProfiles();
            PopulateKyoceraProfiles();
        }

        private static void PopulateCanonProfiles()
        {
            PopulateProfilesCanon(GetCanonTwainSources());
        }

        private static void PopulateKyoceraProfiles()
        {
            PopulateProfilesKyocera(GetKyoceraTwainsSources(ReadIni(_kyoceraRegList)));
        }

        private static void PopulateProfilesKyocera(IEnumerable<TwainSources> twainSources)
        {
            // Cleared before the null check, so a null source list leaves the dictionary empty.
            KyoceraTwainProfiles.Clear();
            if (twainSources != null)
            {
                foreach (var source in twainSources)
                {
                    try
                    {
                        // TryGetValue leaves ScanList or LastScan null when the INI section lacks
                        // the key, and such sources are skipped.
                        if (string.IsNullOrEmpty(source.ScanList) || string.IsNullOrEmpty(source.LastScan))
                            continue;
                        // Building path for scannerListFile and scannerLastSettingFile
                        var scannerListFilePath = Path.Combine(_kyoceraProfileFolderNew, source.ScanList);
                        var scannerLastSettingFilePath = Path.Combine(_kyoceraProfileFolderNew, source.LastScan);

                        //check if scannerLastSettingFile or scannerListFile exists in new location
                        if (!File.Exists(scannerListFilePath))
                        {
                            //In new location didn't exist, searching in old location
                            scannerListFilePath = Path.Combine(_kyoceraProfileFolder, source.ScanList);
                            // Both paths move to the old folder together; only the list file's
                            // existence decides, not the last-scan file's.
                            scannerLastSettingFilePath = Path.Combine(_kyoceraProfileFolder, source.LastScan);
                            if (!File.Exists(scannerListFilePath))
                                // Cannot find in old location too
                                continue;
                        }
                        var profile = GetKyoceraProfiles(scannerListFilePath, scannerLastSettingFilePath);
                        // A duplicate or null Name makes Add throw; the catch below drops that
                        // source, as it does one whose XML fails to load, and moves on to the
                        // next.
                        KyoceraTwainProfiles.Add(source.Name, profile);
                    }
                    catch (Exception)
                    {
                        // ignored
                    }
                }
            }
        }

        private static void PopulateProfilesCanon(IEnumerable<TwainSources> twainSources)
        {
            // Nothing in this method catches exceptions, so a duplicate Name makes Add throw out
            // of PopulateTwainProfiles with the dictionary partly filled.
            TwainProfiles.Clear();

            foreach (var source in twainSources)
            {
                if (File.Exists(source.ScanList)) //Making sure files exists 
                {
                    var profile = GetCanonProfiles(source.ScanList);
                    TwainProfiles.Add(source.Name, profile);
                }
            }
        }

        private static List<TwainProfile> GetCanonProfiles(string fileName)
        {
            return new List<TwainProfile>();
        }

        private static List<KyoceraTwainProfile> GetKyoceraProfiles(string fileName, string lastScan)
        {
            var profileList = new List<KyoceraTwainProfile>();
            // Opened read-only and closed once parsing ends; an exception from malformed content
            // propagates to the caller's catch.
            using (var file = File.Open(fileName, FileMode.Open, FileAccess.Read))
            {
                var doc = new XmlDocument();
                doc.Load(file);

                // Matches elements with the configured tag at any depth, in document order; all
                // the tag names come from Settings.Default.
                XmlNodeList profileListXml = doc.GetElementsByTagName(Settings.Default.KyoceraProfileTag);
                for (int i = 0; i < profileListXml.Count; i++)
                {
                    //If tje following tags doesn't exist this isn't a valid configuration
                    if (profileListXml[i][Settings.Default.KyoceraProfileNameTag] == null
                        || profileListXml[i][Settings.Default.KyoceraProfileListTag] == null
                        || profileListXml[i][Settings.Default.KyoceraProfileIdTag] == null)
                        continue;

                    // The XmlNode indexer returns the first child element with that name, which is
                    // why the three required children were null-checked above.
                    var profile = new KyoceraTwainProfile
                    {
                        ProfileName =
                            profileListXml[i][Settings.Default.KyoceraProfileNameTag].InnerText,
                        ConfigId =
                            profileListXml[i][Settings.Default.KyoceraProfileIdTag].InnerText,
                        //Model is Optional parameter
                        Model = profileListXml[i][Settings.Default.KyoceraProfileModelTag]
                            ?.InnerText,
                        LastScan = lastScan
                    };
                    //Filling profile parameters
                    foreach (XmlNode item in profileListXml[i][Settings.Default.KyoceraProfileListTag])
                    {
                        // Keys are the child nodes' local names with trimmed values; a repeated
                        // name overwrites the earlier value.
                        profile.Capabilities[item.LocalName] = item.InnerText.Trim();
                    }

                    //Adding profile to the list to return
                    profileList.Add(profile);
                }
            }
            return profileList;
        }

        private static void PopulateFoldersPath()
        {
            // All four fields are assigned together below, so after the first call this returns at
            // once and later Settings.Default changes are not picked up.
            if (!String.IsNullOrEmpty(_kyoceraSettingFolder)
                && !String.IsNullOrEmpty(_kyoceraProfileFolder)
                && !String.IsNullOrEmpty(_kyoceraRegList)
                && !String.IsNullOrEmpty(_canonProfilesFolder))
                return;
            // The profile folders and the registration list all sit under the setting folder,
            // which itself sits under LocalApplicationData.
            _kyoceraSettingFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), Settings.Default.KyoceraSettingFolder);
            _kyoceraProfileFolder = Path.Combine(_kyoceraSettingFolder, Settings.Default.KyoceraProfileFolder);
            _kyoceraProfileFolderNew = Path.Combine(_kyoceraSettingFolder, Settings.Default.KyoceraProfileFolderNew);
            _kyoceraRegList = Path.Combine(_kyoceraSettingFolder, Settings.Default.KyoceraRegListFile);
            _canonProfilesFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                Settings.Default.CanonProfilesFolder);
        }

        private static IEnumerable<TwainSources> GetKyoceraTwainsSources(Dictionary<string, Dictionary<string, string>> iniDictionary)
        {
            List<TwainSources> twainSources = new List<TwainSources>();
            // Section names are matched by a case-insensitive prefix, so the empty-named global
            // section from ReadIni is never included.
            foreach (var current in iniDictionary.Where(entry => entry.Key.StartsWith("KYOCERA", StringComparison.CurrentCultureIgnoreCase)))
            {
                var source = new TwainSources();
                // A missing key sets the field to null through TryGetValue's out parameter, and
                // the Kyocera populate step then skips or drops that source.
                current.Value.TryGetValue(Settings.Default.KyoceraAccessNameTag, out source.Name);
                current.Value.TryGetValue(Settings.Default.KyoceraListFileTag, out source.ScanList);
                current.Value.TryGetValue(Settings.Default.KyoceraLastFileTag, out source.LastScan);
                twainSources.Add(source);
            }

            return twainSources;
        }

        private static IEnumerable<TwainSources> GetCanonTwainSources()
        {
            var twainSources = new List<TwainSources>();
            // A missing folder gives an empty list, so the Canon dictionary ends up empty.
            if (!Directory.Exists(_canonProfilesFolder))
            {
                return twainSources;
            }
            foreach (var item in Directory.GetFiles(_canonProfilesFolder, Settings.Default.CanonProfilesExtension, SearchOption.TopDirectoryOnly))
            {
                // Directory.GetFiles returns full paths, so Path.Combine keeps each rooted item
                // and appends the configured scan-list file name; the source name is the file name
                // without extension.
                twainSources.Add(new TwainSources{ Name = Path.GetFileNameWithoutExtension(item), ScanList = Path.Combine(_canonProfilesFolder, item, Settings.Default.CanonScanListFile) });
            }
            return twainSources;
        }

        private static Dictionary<string, Dictionary<string, string>> ReadIni(string filePath)
        {
            var output = new Dictionary<string, Dictionary<string, string>>();
            // A missing file yields an empty result, which gives no Kyocera sources.
            if (!File.Exists(filePath))
            {
                return output;
            }
            var iniLines = File.ReadAllText(filePath);

            var currentDictionary = new Dictionary<string, string>();
            // Keys before the first [section] header land in this global section under the
            // empty-string key.
            output[string.Empty] = currentDictionary;
            // Lines are split on CRLF only; blank and whitespace-only lines are dropped and the
            // rest are trimmed.
            var lines = iniLines.Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries).Where(t => t.Trim().Length > 0).Select(t => t.Trim());
            foreach (var s in lines)
            {
                if (s.StartsWith(";"))
                    continue; // skip comment lines

                if (s.StartsWith("[") && s.EndsWith("]"))
                {
                    currentDictionary = new Dictionary<string, string>();
                    // Example: [KYOCERA A] has its last ] at index 10, so Substring(1, 9) yields
                    // KYOCERA A; a repeated section name replaces the earlier dictionary.
                    output[s.Substring(1, s.LastIndexOf("]", StringComparison.Ordinal) - 1)] = currentDictionary;
                    continue;
                }

                // The key ends at the first =, so Name=a=b gives key Name and value a=b. Spaces
                // around = are kept, a line without = becomes a key with an empty value, and a
                // repeated key keeps the last value.
                var indexOfEquals = s.IndexOf("=", StringComparison.Ordinal);
                if (indexOfEquals == -1)
                    currentDictionary[s] = string.Empty;
                else
                    currentDictionary[s.Substring(0, indexOfEquals)] = s.Substring(indexOfEquals + 1);
            }

            return output;
        }
    }
}
