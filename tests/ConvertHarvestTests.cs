using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Xsl;
using Xunit;

namespace ObroVik.Installer.Tests
{
    /// <summary>
    /// The harvest that the converted .wixproj asks of heat, on tests/data/convert/Harvest: heat's output for the
    /// project references and the COM file is in heat/ (heat does not run under Mono), the transforms are the
    /// converter's, applied as heat applies them.
    /// </summary>
    public class ConvertHarvestTests
    {
        private static string Transform(Conversion c, string harvest, string transform)
        {
            var xslt = new XslCompiledTransform();
            xslt.Load(Path.Combine(c.Dir, transform.Replace('\\', '/')), XsltSettings.TrustedXslt, new XmlUrlResolver());
            string output = Path.Combine("obj", "_" + harvest);
            Directory.CreateDirectory(Path.Combine(c.Dir, "obj"));
            xslt.Transform(Path.Combine(c.Dir, "heat", harvest), Path.Combine(c.Dir, output));
            return output;
        }

        [Fact]
        public void HarvestedOutputsAndComFilesLink()
        {
            Conversion c = Conversion.Run("Harvest", "Harvest.vdproj",
                "{6A0E8F2A-6B1D-4E3F-9A5C-7D2B8E1F3A61}", "Sample.App;$dir$/App/App.csproj;$dir$/App/obj/Debug/App.exe;;desktop",
                "{7B0E8F2A-6B1D-4E3F-9A5C-7D2B8E1F3A62}", "Lib;$dir$/Lib/Lib.csproj;$dir$/Lib/bin/Debug/Lib.dll;;desktop");
            Assert.Equal("true", c.ProjNodes("//m:HarvestProjectsSuppressUniqueIds")[0].InnerText);
            var harvests = new List<string>();
            foreach (XmlElement reference in c.ProjNodes("//m:ProjectReference"))
                harvests.Add(Transform(c, reference["Name"].InnerText + ".wxs", c.ProjNodes("//m:HarvestProjectsTransforms")[0].InnerText));
            // Before the build, each Source that the XmlPeek finds becomes a HarvestFile item.
            var peek = (XmlElement)c.ProjNodes("//m:Target[@Name='BeforeBuild']/m:XmlPeek")[0];
            var com = new XmlDocument();
            com.Load(Path.Combine(c.Dir, peek.GetAttribute("XmlInputPath").Replace('\\', '/')));
            foreach (XmlNode source in com.SelectNodes(peek.GetAttribute("Query")))
                harvests.Add(Transform(c, Path.GetFileName(source.Value.Replace('\\', '/')) + ".wxs", c.ProjNodes("//m:HarvestFileTransforms")[0].InnerText));
            Assert.Equal(3, harvests.Count);

            c.Wix("candle.exe", "-nologo -out obj/ -dSample.App.TargetDir=App -dLib.TargetDir=Lib -dLib.ProjectDir=Lib Product.wxs " + string.Join(" ", harvests));
            // Linking without binding (which needs msi.dll) fails on any unresolved or duplicate symbol.
            c.Wix("light.exe", "-nologo -xo -out obj/Harvest.wixout obj/Product.wixobj obj/" + string.Join(" obj/", harvests.ConvertAll(h => Path.GetFileNameWithoutExtension(h) + ".wixobj")));

            var harvested = new XmlDocument();
            harvested.AppendChild(harvested.CreateElement("Harvests"));
            foreach (string h in harvests)
            {
                var doc = new XmlDocument();
                doc.Load(Path.Combine(c.Dir, h));
                harvested.DocumentElement.AppendChild(harvested.ImportNode(doc.DocumentElement, true));
            }
            Func<string, XmlElement> node = xpath => (XmlElement)harvested.SelectSingleNode(xpath, c.Ns);

            // The primary output's file and component carry the Ids that the installer-class action uses, and the file type.
            XmlElement primary = node("//w:DirectoryRef[@Id='Sample.App.Binaries']/w:Component[w:File/@Source='$(var.Sample.App.TargetDir)\\App.exe']");
            string fileId = primary["File"].GetAttribute("Id"), componentId = primary.GetAttribute("Id");
            Assert.Equal("com" + fileId, componentId);
            Assert.Contains("\"[#" + fileId + "]\"", c.Node("//w:CustomAction[@Id='_000000B1_0000_0000_0000_000000000001.Install.SetProperty']").GetAttribute("Value"));
            Assert.Equal("$" + componentId + ">2", c.Node("//w:Custom[@Action='_000000B1_0000_0000_0000_000000000001.Install']").InnerText);
            Assert.Equal("hdoc", primary.SelectSingleNode("w:ProgId[@Id='Harvest.Document']/w:Extension/@Id", c.Ns).Value);
            Assert.Equal("1 yes yes no", string.Join(" ", primary["File"].GetAttribute("DiskId"), primary["File"].GetAttribute("Vital"), primary["File"].GetAttribute("KeyPath"), primary.GetAttribute("Permanent")));
            Assert.Equal("yes", node("//w:File[@Id='Sample.App.Binaries.App.exe.config']").GetAttribute("Vital"));
            // A group that the setup does not name is moved but keeps heat's settings.
            Assert.False(node("//w:DirectoryRef[@Id='Sample.App.Symbols']//w:File").HasAttribute("Vital"));

            // Content in a user profile folder, subfolders included: not vital, an HKCU key path.
            foreach (XmlElement file in harvested.SelectNodes("//w:DirectoryRef[@Id='Lib.Content']//w:File", c.Ns))
            {
                Assert.Equal("no no", file.GetAttribute("Vital") + " " + file.GetAttribute("KeyPath"));
                var key = (XmlElement)file.SelectSingleNode("../w:RegistryValue[@Root='HKCU']", c.Ns);
                Assert.Equal(@"Software\[Manufacturer]\[ProductName]\Installer yes", key.GetAttribute("Key") + " " + key.GetAttribute("KeyPath"));
            }
            Assert.Equal(2, harvested.SelectNodes("//w:DirectoryRef[@Id='Lib.Content']//w:File", c.Ns).Count);

            // The COM file: the entry's directory, component, file Id, source and settings, and its registration pointed at them.
            var entry = (XmlElement)com.SelectSingleNode("//COMEntry");
            XmlElement comFile = node("//w:DirectoryRef[@Id='dir_Lib.dll']/w:Component[@Id='com_Lib.dll']/w:File");
            Assert.Equal(entry.GetAttribute("SharedFileId") + " " + entry.GetAttribute("Source") + " yes", comFile.GetAttribute("Id") + " " + comFile.GetAttribute("Source") + " " + comFile.GetAttribute("ReadOnly"));
            Assert.Equal("dir_Lib.dll", comFile["TypeLib"].GetAttribute("HelpDirectory"));
            Assert.Equal("file:///[#" + comFile.GetAttribute("Id") + "]", node("//w:RegistryValue[@Name='CodeBase']").GetAttribute("Value"));
        }
    }
}
