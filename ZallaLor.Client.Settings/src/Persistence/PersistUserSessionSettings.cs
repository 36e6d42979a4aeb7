/*
 * Stores user session settings as a UserSessionSettings instance in their own file. A separate
 * named mutex guards it, so this file's access never waits on the profiles mutex.
 */
using System;
using System.Threading;
using ZallaLor.Client.Settings.Interfaces;
using ZallaLor.Common;

namespace ZallaLor.Client.Settings.Persistence;

public class PersistUserSessionSettings : PersistSettingsBase<IUserSessionSettings>
{
    private static readonly Mutex Mutex = new(false, "Ub/=&g+2/6rb%VXZM?Y&oF&Xb3[P^sF7");

    protected override string GetSettingsFileName() => SettingsFileHelper.GetUserSessionSettingsFileName();

    protected override Mutex GetMutex() => Mutex;

    protected override Type GetSettingsType() => typeof(UserSessionSettings);
}
