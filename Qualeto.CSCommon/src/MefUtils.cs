using System;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using System.ComponentModel.Composition;
using System.Linq;
using System.Reflection;
using System.IO;

namespace Qualeto.CSCommon
{
    public class MefUtils
    {
        public static CompositionContainer CreateContainer(string path, bool recurse = true)
        {
            var catalog = new AggregateCatalog();

            // manually add all our catalogs because we cannot load our assemblies from the GAC,
            // and there is no guarantee that the DirectoryCatalog will load plugins even if copy local
            catalog.Catalogs.Add(new SafeDirectoryCatalog());
            SafeDirectoryCatalog.AddDllFiles(catalog, path, recurse);

            return new CompositionContainer(catalog);
        }

        public class SafeDirectoryCatalog : ComposablePartCatalog
        {
            public SafeDirectoryCatalog () { }

            private static readonly AggregateCatalog _aggregateCatalog = new AggregateCatalog();

            public static void GetDllFiles(bool recurse = true)
            {
                var currentDirectory = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "."));
                currentDirectory = currentDirectory.TrimEnd(Path.DirectorySeparatorChar);
                AddDllFiles(_aggregateCatalog, currentDirectory, recurse);
            }

            // Adds to the catalog each DLL under the directory that holds parts.
            internal static void AddDllFiles(AggregateCatalog catalog, string directory, bool recurse)
            {
                if (!Directory.Exists(directory)) return;

                // Get all DLL files..
                foreach (var dllFilePath in Directory.EnumerateFiles(directory, "*.dll", recurse ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly))
                {
                    try
                    {
                        // Try to get its types that match with our interface...
                        var fileAssemblyCatalog = new AssemblyCatalog(dllFilePath);
                        if (fileAssemblyCatalog.Parts.ToList().Count > 0)
                        {
                            // We found type(s) matching! Add this assembly to the catalog..
                            catalog.Catalogs.Add(fileAssemblyCatalog);
                        }
                    }
                    catch (System.Reflection.ReflectionTypeLoadException)
                    {
                    }
                    catch (BadImageFormatException)
                    {
                        // Bad file; ignore.
                    }
                    catch (FileNotFoundException)
                    {
                    }
                }
            }

            public override IQueryable<ComposablePartDefinition> Parts
            {
                get
                {
                    return _aggregateCatalog.Parts;
                }
            }
        }
    }
}
