// Stands in for the global assembly cache look-up (AssemblyResolver over the Windows GAC): it lists
// the running Mono runtime's GAC folder (<prefix>/lib/mono/gac/<name>/<version>_<culture>_<token>/).
using System;
using System.IO;
using System.Linq;

namespace ObroVik.Installer
{
    public static class AssemblyResolver
    {
        /// <summary>
        /// Returns the paths of the assemblies with the given simple name, lowest version first.
        /// </summary>
        public static string[] FindGlobalAssembly(string name)
        {
            // mscorlib is loaded from <prefix>/lib/mono/4.5, beside which the gac folder lies.
            string gacDirectory = Path.Combine(Path.GetDirectoryName(Path.GetDirectoryName(typeof(object).Assembly.Location)), "gac");
            string nameDirectory = Path.Combine(gacDirectory, name);
            if (!Directory.Exists(nameDirectory))
                return new string[0];
            return Directory.GetFiles(nameDirectory, "*", SearchOption.AllDirectories)
                .Where(f => Path.GetFileName(f) == name + ".dll" || Path.GetFileName(f) == name + ".exe")
                .OrderBy(f => new Version(Path.GetFileName(Path.GetDirectoryName(f)).Split('_')[0]))
                .ToArray();
        }
    }
}
