/*
 * Plain data holders for TWAIN source and profile details, plus constant folder and file names
 * used for Kyocera and Canon scanner drivers.
 */
using System.Collections.Generic;

namespace ZallaLor.Client.UserControls.Helpers
{
    public class TwainSources
    {
        public string Name;
        public string ScanList;
        public string LastScan;
    }

    public class TwainProfile
    {
        public string ProfileName;
    }

    public class Twain32Profile
    {
        public string ProfileName;
        /// <summary>
        /// Starts empty rather than null, so callers can add to it directly.
        /// </summary>
        public List<Saraff.Twain.TwCap> Capabilities = new List<Saraff.Twain.TwCap>();
    }

    public class KyoceraTwainProfile
    {
        public string ProfileName;
        public string LastScan;
        /// <summary>
        /// Maps capability names to their values, both kept as strings.
        /// </summary>
        public Dictionary<string, string> Capabilities = new Dictionary<string, string>();
        public string ConfigId;
        public string Model;
    }

    public class TwainProfileConstants
    {
        /// <summary>
        /// The explicit values fix each brand to 0 and 1, so the numbers stay the same if members
        /// are reordered.
        /// </summary>
        public enum Brand
        {
            Kyocera = 0,
            Canon = 1,
        }

        /// <summary>
        /// This is a relative folder path containing a backslash, given as a verbatim string.
        /// </summary>
        public const string KyoceraTwainFolder = @"Kyocera\KM_TWAIN";
        public const string KyoceraProfileFolder = "KMSCNTOOL";
        public const string KyoceraProfileFolderNew = "KDSTWAIN";
        public const string RegListFile = "RegList.ini";

        public const string CanonTwainFolder = @"Canon Electronics\Scanner drivers";
        public const string CanonTwainProfileFileName = "preference.dat";
    }
}
