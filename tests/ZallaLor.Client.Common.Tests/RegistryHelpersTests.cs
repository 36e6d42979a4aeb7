/*
 * Tests the client's registry helpers against a private machine registry. TemporaryMachineRegistry
 * redirects HKLM into a temporary folder, checks that the redirect took effect, writes the root
 * and install values, and offers Set and Get on the client key. xUnit shares one fixture across
 * the RegistryHelpersTests class. The tests cover the phone-home date round trip, its rejection
 * when missing or readable, the capture pack type, and the install flags.
 */
using System;
using System.IO;
using Microsoft.Win32;
using ZallaLor.Client.Common;
using Xunit;

namespace ZallaLor.Client.Common.Tests
{
    /// <summary>
    /// Mono keeps HKLM in files under MONO_REGISTRY_PATH; pointing it at a temporary folder before anything in the
    /// test process opens the registry keeps the machine's registry untouched. The install is marked "all users",
    /// so RegistryHelpers keeps its values under HKLM too. The salt ("Name") is written before RegistryHelpers'
    /// static constructor reads it.
    /// </summary>
    public sealed class TemporaryMachineRegistry : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

        public TemporaryMachineRegistry()
        {
            // Must run before the first registry access in the process, or HKLM stays where it
            // was.
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", _folder);
            // A random name makes sure the probe key cannot clash with an existing key.
            string probe = "ZallaLorTests" + Guid.NewGuid().ToString("N");
            using (var machine = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
            {
                machine.CreateSubKey(probe).Dispose();
                // The folder exists only if HKLM was written there. The probe key is deleted
                // before the assert, so it is removed even when the redirect failed.
                bool moved = Directory.Exists(_folder);
                machine.DeleteSubKeyTree(probe);
                Assert.True(moved, "HKLM could not be moved to a temporary folder");
            }

            using (var root = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64).CreateSubKey(Constants.ClientRegistryRootPath))
                root.SetValue("Name", "TestMachine");
            Set("IsAllUser", "True");
        }

        private static RegistryKey ClientKey()
        {
            // CreateSubKey creates the key if it is absent, so Get and Set work on an empty
            // registry. The caller disposes the key it gets back.
            return RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64).CreateSubKey(Constants.ClientRegistryKeyPath);
        }

        // Each call opens and closes the key: Mono drops a key's open handles when another opener closes it.
        public static void Set(string name, object value, RegistryValueKind kind = RegistryValueKind.String)
        {
            using (var client = ClientKey())
            {
                // A null value deletes the entry; passing false means a missing value is not an
                // error.
                if (value == null)
                    client.DeleteValue(name, false);
                else
                    client.SetValue(name, value, kind);
            }
        }

        public static object Get(string name)
        {
            // GetValue returns null for a missing value.
            using (var client = ClientKey())
                return client.GetValue(name);
        }

        public void Dispose()
        {
            // The folder may not exist if the redirect never wrote to it.
            if (Directory.Exists(_folder))
                Directory.Delete(_folder, true);
        }
    }

    public class RegistryHelpersTests : IClassFixture<TemporaryMachineRegistry>
    {
        /// <summary>
        /// Asking for the fixture makes xUnit build it, and with it the redirect, before any test
        /// in this class runs.
        /// </summary>
        public RegistryHelpersTests(TemporaryMachineRegistry registry)
        {
        }

        [Fact]
        public void PhoneHomeDateReadsBackWhatWasSet()
        {
            Assert.True(RegistryHelpers.IsAllUserInstall());

            Assert.True(RegistryHelpers.SetPhoneHomeDate(30));

            // The stored text must not contain the current year, so the date is not kept in
            // readable form.
            Assert.DoesNotContain(DateTime.UtcNow.Year.ToString(), (string)TemporaryMachineRegistry.Get("Phone Home"));
            var due = RegistryHelpers.GetPhoneHomeDate();
            // The date read back must lie within five minutes of now plus 30 days.
            Assert.InRange(due, DateTime.UtcNow.AddDays(30).AddMinutes(-5), DateTime.UtcNow.AddDays(30).AddMinutes(5));
        }

        [Fact]
        public void PhoneHomeCheckRefusesMissingOrForgedDate()
        {
            // A missing value reads back as DateTime.MinValue.
            TemporaryMachineRegistry.Set("Phone Home", null);
            Assert.Equal(DateTime.MinValue, RegistryHelpers.GetPhoneHomeDate());

            // A date written as plain text is rejected and also reads back as DateTime.MinValue.
            TemporaryMachineRegistry.Set("Phone Home", DateTime.UtcNow.AddYears(5).ToString());
            Assert.Equal(DateTime.MinValue, RegistryHelpers.GetPhoneHomeDate());
        }

        [Fact]
        public void CapturePackAndFeaturesComeFromTheInstallKey()
        {
            TemporaryMachineRegistry.Set("Capture Pack", null);
            Assert.Equal(CapturePackType.Undefined, RegistryHelpers.CapturePackType());

            // Only a DWord is accepted: DWord 2 maps to MobileClient, while the string "2" gives
            // Undefined.
            TemporaryMachineRegistry.Set("Capture Pack", 2, RegistryValueKind.DWord);
            Assert.Equal(CapturePackType.MobileClient, RegistryHelpers.CapturePackType());

            TemporaryMachineRegistry.Set("Capture Pack", "2");
            Assert.Equal(CapturePackType.Undefined, RegistryHelpers.CapturePackType());

            // A "True" string marks the shell extension as installed; a missing Outlook value
            // reads as not installed.
            TemporaryMachineRegistry.Set(Constants.ShellExtensionInstalledToken, "True");
            TemporaryMachineRegistry.Set(Constants.OutlookPluginInstalledToken, null);
            Assert.True(RegistryHelpers.ShellInstalled());
            Assert.False(RegistryHelpers.OutlookPluginInstalled());
        }
    }
}
