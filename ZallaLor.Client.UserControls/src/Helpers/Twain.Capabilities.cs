using Saraff.Twain;

namespace ZallaLor.Client.UserControls.Helpers
{
    public partial class Twain
    {
        /// <summary>
        /// Sets one capability on the open source; the driver throws for a value it does not support.
        /// </summary>
        private static void SetScanCapability(Twain32 twain, TwCap capability, object value)
        {
            twain.SetCap(capability, value);
        }

        /// <summary>
        /// A Kyocera profile reaches the driver through its last-scan file, which the driver reads when
        /// the scan starts without its dialog.
        /// </summary>
        private static void SetScanProfile(KyoceraTwainProfile profile)
        {
            TwainProfileManager.ApplyKyoceraProfile(profile);
        }
    }
}
