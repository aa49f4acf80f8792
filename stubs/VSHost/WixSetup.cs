// Stands in for the WiX 3 installer: records the toolset restored from the `wix` NuGet package
// where an installed WiX is looked for. The package's tools folder holds candle.exe and
// doc/wix.xsd, as an installed WiX's bin and doc folders do.
using System;
using System.IO;
using System.Reflection;
using Microsoft.Win32;

namespace ObroVik.Installer
{
    public static class WixSetup
    {
        public static void Run()
        {
            string package = Array.Find((AssemblyMetadataAttribute[])typeof(WixSetup).Assembly.GetCustomAttributes(typeof(AssemblyMetadataAttribute), false),
                a => a.Key == "WixPackage").Value;
            Environment.SetEnvironmentVariable("WIX", Path.Combine(package, "tools") + Path.DirectorySeparatorChar);
            // WiX's project type, registered for Visual Studio 2013 (12.0).
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\Microsoft\VisualStudio\12.0_Config\Projects\{930C7802-8A8C-48F9-8165-68863BCCD9DD}"))
            {
                key.SetValue(string.Empty, "WixProject");
                key.SetValue("DefaultProjectExtension", "wixproj");
            }
        }
    }
}
