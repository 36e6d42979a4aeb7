using System;
using System.Threading.Tasks;
using Microsoft.Win32;
using ZallaLor.Client.UserControls.Helpers;
using Xunit;

namespace ZallaLor.Client.UserControls.Tests
{
    /// <summary>
    /// Writes the Explorer policy values under HKCU (Mono keeps them in files in the home folder) and removes the keys
    /// it created again; where the policy key already exists the test leaves it alone and checks nothing.
    /// </summary>
    public class GroupPolicyDriveTests
    {
        private const string PolicyKey = @"Software\Microsoft\Windows\CurrentVersion\Policies\Explorer";

        [Fact]
        public void DrivesHiddenByPolicyAreFilteredOnceEach()
        {
            using (var existing = Registry.CurrentUser.OpenSubKey(PolicyKey))
            {
                if (existing != null)
                {
                    return;
                }
            }

            var created = PolicyKey;
            for (var parent = PolicyKey.Substring(0, PolicyKey.LastIndexOf('\\')); parent.Contains("\\"); parent = parent.Substring(0, parent.LastIndexOf('\\')))
            {
                using (var key = Registry.CurrentUser.OpenSubKey(parent))
                {
                    if (key != null)
                    {
                        break;
                    }
                }

                created = parent;
            }

            try
            {
                using (var key = Registry.CurrentUser.CreateSubKey(PolicyKey))
                {
                    key.SetValue("NoDrives", 12, RegistryValueKind.DWord);
                    key.SetValue("DisallowRun", 9, RegistryValueKind.DWord);
                }

                GroupPolicyDrive.PopulateDrivesToFilter();

                Assert.Equal(new[] { @"C:\", @"D:\", @"A:\" }, GroupPolicyDrive.DrivesToFilter);

                // The last drive letter alone is found at once.
                using (var key = Registry.CurrentUser.CreateSubKey(PolicyKey))
                {
                    key.SetValue("NoDrives", 1 << 25, RegistryValueKind.DWord);
                    key.SetValue("DisallowRun", 1 << 25, RegistryValueKind.DWord);
                }

                Assert.True(Task.Run(GroupPolicyDrive.PopulateDrivesToFilter).Wait(TimeSpan.FromSeconds(10)));
                Assert.Equal(new[] { @"Z:\" }, GroupPolicyDrive.DrivesToFilter);
            }
            finally
            {
                Registry.CurrentUser.DeleteSubKeyTree(created, false);
            }
        }
    }
}
