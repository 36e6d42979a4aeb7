using System;
using System.Collections;
using System.Reflection;
using System.Reflection.Emit;

namespace Qualeto.Connectors.Tests
{
    /// <summary>
    /// Mono has no WPF, yet MEF reflects over every method of the container it composes, and two of them return
    /// WPF's BitmapSource (the connector icons). Nothing here calls them, so an empty type under that name lets Mono
    /// read their signatures. The RenmeNex connector's view-model fields are typed as an owner Window (never set
    /// on an upload) and its constructor makes collections that enable WPF's cross-thread binding
    /// (BindingOperations.EnableCollectionSynchronization, which has nothing to do without WPF); an empty Window
    /// and a method that returns let the connector be made and run its upload.
    /// </summary>
    internal static class WpfTypeNames
    {
        private static Assembly _presentationCore;
        private static Assembly _presentationFramework;

        public static void Register()
        {
            if (Type.GetType("Mono.Runtime") != null)
                AppDomain.CurrentDomain.AssemblyResolve += Resolve;
        }

        private static Assembly Resolve(object sender, ResolveEventArgs args)
        {
            var name = new AssemblyName(args.Name).Name;
            if (name != "PresentationCore" && name != "PresentationFramework")
                return null;
            lock (typeof(WpfTypeNames))
            {
                if (name == "PresentationFramework")
                    return _presentationFramework ?? (_presentationFramework = Define(name, module =>
                    {
                        module.DefineType("System.Windows.Window", TypeAttributes.Public).CreateType();
                        var binding = module.DefineType("System.Windows.Data.BindingOperations", TypeAttributes.Public | TypeAttributes.Abstract | TypeAttributes.Sealed);
                        binding.DefineMethod("EnableCollectionSynchronization", MethodAttributes.Public | MethodAttributes.Static, null,
                            new[] { typeof(IEnumerable), typeof(object) }).GetILGenerator().Emit(OpCodes.Ret);
                        binding.CreateType();
                    }));
                return _presentationCore ?? (_presentationCore = Define(name, module =>
                    module.DefineType("System.Windows.Media.Imaging.BitmapSource", TypeAttributes.Public | TypeAttributes.Abstract).CreateType()));
            }
        }

        private static Assembly Define(string name, Action<ModuleBuilder> types)
        {
            var builder = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName(name), AssemblyBuilderAccess.Run);
            types(builder.DefineDynamicModule(name));
            return builder;
        }
    }
}
