/*
 * Tests the conversion of Visual Studio setup projects (.vdproj) to WiX sources, covering a setup
 * that merges a module, a merge module project whose dependency is read from a generated .msm, and
 * a web setup with IIS elements. Each test converts one project from a folder under data/convert,
 * then queries the resulting WiX with the w: and iis: prefixes and the generated project file with
 * m:. Each test ends by calling Candle with the extensions its output needs. Two tests first write
 * inputs into the data folder: the .msm that MergeModuleProject reads, and a WebRoot.vdproj copy
 * with an empty virtual directory name.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Xml;
using Xunit;

namespace ObroVik.Installer.Tests
{
    public class ConvertModuleWebTests
    {
        /// <summary>
        /// Resolves data/convert/&lt;folder&gt; under the test binaries' base directory, the same
        /// folder that Conversion.Run reads when given that folder name.
        /// </summary>
        static string DataDir(string folder)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "convert", folder);
        }

        [Fact]
        public void MergeModuleInSetupProject()
        {
            var c = Conversion.Run("Modules", "Setup.vdproj");
            XmlElement merge = c.Node("/w:Wix/w:Product/w:Directory[@Id='TARGETDIR']/w:Merge");
            Assert.Equal("Shared.msm", merge.GetAttribute("Id"));
            Assert.Equal(@"Lib\Shared.msm", merge.GetAttribute("SourceFile"));
            // The module's language is carried over as the string attribute, not converted.
            Assert.Equal("1031", merge.GetAttribute("Language"));
            // The module marked Exclude is left out, and so is the excluded file that the module owns in the Hierarchy.
            Assert.Equal(1, c.Nodes("//w:Merge").Count);
            Assert.Empty(c.Nodes("//w:File"));
            // The feature refers to the merge by the same Id as the Merge element; the returned
            // element is unused, so the line is there for the lookup alone.
            c.Node("//w:Feature/w:MergeRef[@Id='Shared.msm']");
            c.Candle("WixNetFxExtension");
        }

        [Fact]
        public void MergeModuleProject()
        {
            // The module depends on Lib\Shared.msm, whose ModuleSignature row is read through libmsi.
            string msm = Path.Combine(DataDir("Modules"), "Lib", "Shared.msm");
            // Lib may not exist yet, and the old .msm is deleted so msibuild creates a new
            // database instead of adding to an existing ModuleSignature table.
            Directory.CreateDirectory(Path.GetDirectoryName(msm));
            File.Delete(msm);
            // The ModuleID, language and version inserted here are exactly the values the
            // Dependency element must carry below.
            var psi = new ProcessStartInfo("msibuild", "\"" + msm + "\"" +
                " -q \"CREATE TABLE `ModuleSignature` (`ModuleID` CHAR(72) NOT NULL, `Language` SHORT NOT NULL, `Version` CHAR(32) NOT NULL PRIMARY KEY `ModuleID`, `Language`)\"" +
                " -q \"INSERT INTO `ModuleSignature` (`ModuleID`, `Language`, `Version`) VALUES ('Shared.1C2D3E4F_5A6B_4C7D_8E9F_0A1B2C3D4E5F', 1031, '2.3.4.5')\"") { UseShellExecute = false };
            // Waiting for exit makes sure the .msm is complete before the conversion reads it.
            using (Process p = Process.Start(psi))
                p.WaitForExit();

            var c = Conversion.Run("Modules", "Module.vdproj");
            Assert.Equal("Module", c.ProjNodes("/m:Project/m:PropertyGroup/m:OutputType")[0].InnerText);
            Assert.Equal(1, c.ProjNodes("//m:Compile[@Include='Module.wxs']").Count);
            // The Module Id is "Module." plus the package GUID without braces or hyphens, so
            // {8E7D6C5B-4A39-…} becomes Module.8E7D6C5B4A39….
            Assert.Equal("2.1.0.0", c.Node("/w:Wix/w:Module[@Id='Module.8E7D6C5B4A394F2E8D1C0B9A8F7E6D5C']").GetAttribute("Version"));
            XmlElement package = c.Node("/w:Wix/w:Module/w:Package");
            Assert.Equal("{8E7D6C5B-4A39-4F2E-8D1C-0B9A8F7E6D5C}", package.GetAttribute("Id"));
            Assert.Equal("Sample Company", package.GetAttribute("Manufacturer"));
            Assert.Equal("Sample Module", package.GetAttribute("Description"));
            XmlElement dependency = c.Node("/w:Wix/w:Module/w:Dependency");
            Assert.Equal("Shared.1C2D3E4F_5A6B_4C7D_8E9F_0A1B2C3D4E5F", dependency.GetAttribute("RequiredId"));
            Assert.Equal("1031", dependency.GetAttribute("RequiredLanguage"));
            Assert.Equal("2.3.4.5", dependency.GetAttribute("RequiredVersion"));
            c.Node("//w:Directory[@Id='NEWRETARGETABLEPROPERTY1']/w:Component/w:File[@Name='readme.txt']");
            // A retargetable folder becomes both a Directory and a Configuration named "config."
            // plus its Id, whose default value is the folder's default path.
            Assert.Equal("[ProgramFilesFolder]Sample Lib", c.Node("/w:Wix/w:Module/w:Configuration[@Name='config.NEWRETARGETABLEPROPERTY1']").GetAttribute("DefaultValue"));
            c.Candle("WixNetFxExtension");
        }

        [Fact]
        public void WebSetupProject()
        {
            var c = Conversion.Run("Web", "WebSetup.vdproj");
            Assert.Equal(1, c.ProjNodes("//m:WixExtension[@Include='WixIIsExtension']").Count);
            Assert.Equal("SampleSite", c.Node("//w:Property[@Id='TARGETVDIR']").GetAttribute("Value"));
            Assert.Equal("8080", c.Node("//iis:WebSite[@Id='website_TARGETDIR']/iis:WebAddress").GetAttribute("Port"));
            XmlElement vdir = c.Node("//iis:WebSite[@Id='website_TARGETDIR']/iis:WebVirtualDir[@Alias='[TARGETVDIR]']");
            // The indexer returns the first child with that local name in the namespace bound to
            // the iis prefix.
            XmlElement properties = vdir["WebDirProperties", c.Ns.LookupNamespace("iis")];
            Assert.Equal("Default.aspx", properties.GetAttribute("DefaultDocuments"));
            // Execute follows the folder's execute permissions (scripts and executables here), not directory browsing.
            Assert.Equal("yes", properties.GetAttribute("Execute"));
            // Only the mapping whose executable is a file of the project is kept.
            XmlNodeList extensions = vdir.SelectNodes("iis:WebApplication[@WebAppPool='TargetWebAppPool']/iis:WebApplicationExtension", c.Ns);
            Assert.Equal(1, extensions.Count);
            // The executable is written as a formatted file reference, "[#" + the File Id of
            // Handler.dll + "]".
            Assert.Equal("[#" + c.Node("//w:File[@Name='Handler.dll']").GetAttribute("Id") + "]", ((XmlElement)extensions[0]).GetAttribute("Executable"));
            c.Node("//w:Directory[@Name='bin']/w:Component/iis:WebDir[@Path='bin'][@WebSite='website_TARGETDIR']");
            // A second web folder gets its own WebSite and virtual directory, with write allowed
            // and execute denied.
            c.Node("//w:Directory[@Id='NEWWEBPROPERTY1']/w:Component/iis:WebSite/iis:WebVirtualDir[@Alias='Docs']/iis:WebDirProperties[@Write='yes'][@Execute='no']");
            // The IIS condition keeps its message, which the Base UI defines.
            c.Node("/w:Wix/w:Product/w:Condition[@Message='[VSDIISMSG]']");
            Assert.NotEqual("", c.Node("/w:Wix/w:Product/w:UI[@Id='Base']/w:Property[@Id='VSDIISMSG']").GetAttribute("Value"));
            c.Candle("WixNetFxExtension", "WixIIsExtension");
        }

        [Fact]
        public void WebSetupWithoutVirtualDirectoryNameLeavesTargetVDirUnset()
        {
            string dir = DataDir("Web");
            // Replacing 8:SampleSite with 8: empties only the virtual directory name; the rest of
            // WebSetup.vdproj is copied unchanged, and the file is overwritten on every run.
            File.WriteAllText(Path.Combine(dir, "WebRoot.vdproj"), File.ReadAllText(Path.Combine(dir, "WebSetup.vdproj")).Replace("8:SampleSite", "8:"));
            var c = Conversion.Run("Web", "WebRoot.vdproj");
            // The property is still written, but without a Value attribute.
            Assert.False(c.Node("//w:Property[@Id='TARGETVDIR']").HasAttribute("Value"));
            c.Candle("WixNetFxExtension", "WixIIsExtension");
        }
    }
}
