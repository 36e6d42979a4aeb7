using System;
using System.IO;
using System.Runtime.CompilerServices;

namespace System.Runtime.CompilerServices
{
    // net48 lacks the attribute; the compiler only needs its name to emit the module initializer.
    [AttributeUsage(AttributeTargets.Method)]
    internal sealed class ModuleInitializerAttribute : Attribute
    {
    }
}

namespace ZallaLor.Client.UserControls.Tests
{
    // Mono keeps HKLM in files under MONO_REGISTRY_PATH, read once, when the process first opens the registry. Set as
    // the test assembly loads, so whichever test opens it first, nothing is written into the machine's own store.
    internal static class MachineRegistry
    {
        [ModuleInitializer]
        internal static void UseTemporaryStore() =>
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Path.GetTempPath(), "uc-registry-" + Guid.NewGuid().ToString("N")));
    }
}
