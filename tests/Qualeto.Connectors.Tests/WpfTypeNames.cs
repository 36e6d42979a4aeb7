using System;
using System.Reflection;
using System.Reflection.Emit;

namespace Qualeto.Connectors.Tests
{
    /// <summary>
    /// Mono has no WPF, yet MEF reflects over every method of the container it composes, and two of them return
    /// WPF's BitmapSource (the connector icons). Nothing here calls them, so an empty type under that name lets Mono
    /// read their signatures.
    /// </summary>
    internal static class WpfTypeNames
    {
        private static Assembly _presentationCore;

        public static void Register()
        {
            if (Type.GetType("Mono.Runtime") != null)
                AppDomain.CurrentDomain.AssemblyResolve += Resolve;
        }

        private static Assembly Resolve(object sender, ResolveEventArgs args)
        {
            if (new AssemblyName(args.Name).Name != "PresentationCore")
                return null;
            lock (typeof(WpfTypeNames))
            {
                if (_presentationCore == null)
                {
                    var builder = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName("PresentationCore"), AssemblyBuilderAccess.Run);
                    builder.DefineDynamicModule("PresentationCore")
                        .DefineType("System.Windows.Media.Imaging.BitmapSource", TypeAttributes.Public | TypeAttributes.Abstract).CreateType();
                    _presentationCore = builder;
                }
                return _presentationCore;
            }
        }
    }
}
