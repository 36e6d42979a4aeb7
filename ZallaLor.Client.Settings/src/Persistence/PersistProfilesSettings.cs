/*
 * Stores profile settings as a ProfilesSettings instance in the profiles settings file. File
 * access goes through a named mutex, which every process opening the same name shares.
 */
using System;
using System.Threading;
using ZallaLor.Client.Settings.Interfaces;
using ZallaLor.Common;
using ZallaLor.SystemTypes;

namespace ZallaLor.Client.Settings.Persistence;

public class PersistProfilesSettings : PersistSettingsBase<IProfilesSettings>
{
    private static readonly Mutex Mutex = new(false, "&Rd74PB.yu*`VVB$g*v2F^sW?BdRPVC(?!W.+CZ4|_u~8qbtBtA/%:5,-i&<C$X:");

    protected override string GetSettingsFileName() => SettingsFileHelper.GetProfilesSettingsFileName();

    protected override Mutex GetMutex() => Mutex;

    protected override Type GetSettingsType() => typeof(ProfilesSettings);
}
