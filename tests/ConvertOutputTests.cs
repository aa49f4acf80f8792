/*
 * Tests the conversion of a setup project whose inputs are built at run time. OutputsFixture
 * compiles Viewer.exe, with an icon, and Core's Helper.dll using mcs, then converts Outputs.vdproj
 * once with the Core project entry passed in. Through IClassFixture, every test gets that one
 * Conversion, so the tests only read its WiX output, its project file and the XML files written to
 * the XSLT folder. The tests check that Core's two output groups become separate project
 * references, that file types get ProgIds, verbs and an icon taken from Viewer.exe, and that COM
 * files are described in RegisterForCOM.xml instead of as File elements.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Xml;
using Xunit;

namespace ObroVik.Installer.Tests
{
    /// <summary>
    /// Builds Viewer.exe (with an icon) and Core's Helper.dll reference into the data, then converts
    /// tests/data/convert/Outputs/Outputs.vdproj once, with the Core project entry as Exec makes it.
    /// </summary>
    public class OutputsFixture
    {
        /// <summary>
        /// This is the GUID that each generated ProjectReference must carry in its Project element.
        /// </summary>
        internal const string CoreGuid = "{4C0E8F2A-6B1D-4E3F-9A5C-7D2B8E1F3A60}";
        internal readonly Conversion C;

        public OutputsFixture()
        {
            string data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "convert", "Outputs");
            // A GUID in "N" format (32 hex digits, no hyphens) gives each run its own source file,
            // so parallel runs do not overwrite each other's file.
            string source = Path.Combine(Path.GetTempPath(), "viewer-" + Guid.NewGuid().ToString("N") + ".cs");
            File.WriteAllText(source, "class Program { static void Main() { } }");
            // mcs does not create the output folder, so Core/lib must exist before Helper.dll is
            // written into it.
            Directory.CreateDirectory(Path.Combine(data, "Core", "lib"));
            foreach (string args in new[] { "-target:exe -win32icon:Viewer/Viewer.ico -out:Viewer/Viewer.exe", "-target:library -out:Core/lib/Helper.dll" })
            {
                // The relative -out and -win32icon paths resolve against the data folder, given as
                // the working directory.
                using (Process p = Process.Start(new ProcessStartInfo("mcs", args + " " + source) { WorkingDirectory = data, UseShellExecute = false }))
                {
                    p.WaitForExit();
                    // A nonzero exit code fails the fixture here, before any test reads a missing
                    // Viewer.exe or Helper.dll.
                    Assert.Equal(0, p.ExitCode);
                }
            }
            File.Delete(source);
            // The semicolon-separated entry lists Helper.dll, which ProjectOutputsAndDependencies
            // later expects as the source of a File, so it has to be built first.
            C = Conversion.Run("Outputs", "Outputs.vdproj", CoreGuid, "Core;$dir$/Core/Core.csproj;$dir$/Core/bin/Debug/Core.dll;$dir$/Core/lib/Helper.dll;desktop");
        }
    }

    /// <summary>
    /// Project outputs with their dependencies, file types with icons, and COM registration.
    /// </summary>
    public class ConvertOutputTests : IClassFixture<OutputsFixture>
    {
        private readonly Conversion c;

        public ConvertOutputTests(OutputsFixture f)
        {
            // All tests share the fixture's conversion, so none of them may change its output.
            c = f.C;
        }

        /// <summary>
        /// Loads one of the per-reference XML files the conversion writes into the XSLT subfolder
        /// of its output directory.
        /// </summary>
        private XmlDocument Xslt(string name)
        {
            var doc = new XmlDocument();
            doc.Load(Path.Combine(c.Dir, "XSLT", name));
            return doc;
        }

        /// <summary>A path as written in the output, resolved against the output folder (MONO_IOMAP maps its backslashes).</summary>
        private string Full(string path)
        {
            // GetFullPath normalises the relative paths in the output, so "Core\Core.csproj"
            // compares equal to c.Dir/Core/Core.csproj.
            return Path.GetFullPath(Path.Combine(c.Dir, path));
        }

        [Fact]
        public void ProjectOutputsAndDependencies()
        {
            // Each output group of Core becomes its own reference; the later name gets a suffix.
            XmlNodeList refs = c.ProjNodes("/m:Project/m:ItemGroup/m:ProjectReference");
            Assert.Equal(2, refs.Count);
            foreach (XmlElement r in refs)
            {
                Assert.Equal(Path.Combine(c.Dir, "Core", "Core.csproj"), Full(r.GetAttribute("Include")));
                Assert.Equal(OutputsFixture.CoreGuid, r["Project"].InnerText);
                Assert.Equal("INSTALLDIR", r["RefTargetDir"].InnerText);
            }
            // Both references are compared in one string, in document order: Content under the
            // name Core, then Binaries under Core_1.
            Assert.Equal("Core Content|Core_1 Binaries", refs[0]["Name"].InnerText + " " + refs[0]["RefProjectOutputGroups"].InnerText
                + "|" + refs[1]["Name"].InnerText + " " + refs[1]["RefProjectOutputGroups"].InnerText);
            Assert.Equal("True", c.ProjNodes("//m:EnableProjectHarvesting")[0].InnerText);
            Assert.Equal("XSLT\\XslProjectOutput.xslt", c.ProjNodes("//m:HarvestProjectsTransforms")[0].InnerText);
            Assert.Equal(2, c.ProjNodes("//m:Content[@Include='XSLT\\Core.xml' or @Include='XSLT\\Core_1.xml']").Count);
            // One property group each for Debug|x86 and Release|x86.
            Assert.Equal(2, c.ProjNodes("//m:PropertyGroup[contains(@Condition, \"'Debug|x86'\") or contains(@Condition, \"'Release|x86'\")]").Count);

            XmlElement binaries = Xslt("Core_1.xml").DocumentElement;
            Assert.Equal("Binaries", binaries.GetAttribute("OutputGroups"));
            Assert.Equal(Path.Combine(c.Dir, "Core"), Full(binaries.GetAttribute("ProjectDir")));
            // The Binaries group points at obj/Debug, while Content points at bin/Debug below;
            // only Binaries is compressed.
            Assert.Equal(Path.Combine(c.Dir, "Core", "obj", "Debug"), Full(binaries.GetAttribute("TargetDir")));
            Assert.Equal("yes", binaries["Compressed"].InnerText);
            XmlElement content = Xslt("Core.xml").DocumentElement;
            Assert.Equal("Content", content.GetAttribute("OutputGroups"));
            Assert.Equal(Path.Combine(c.Dir, "Core", "bin", "Debug"), Full(content.GetAttribute("TargetDir")));
            Assert.Equal("no", content["Compressed"].InnerText);

            foreach (string group in new[] { "Core_1.Binaries", "Core.Content" })
            {
                // Each group's directory and component group are named by the reference name, a
                // dot and the output group, for example Core_1.Binaries.
                c.Node("//w:Directory[@Id='TARGETDIR']/w:Directory[@Id='" + group + "']");
                c.Node("//w:ComponentGroup[@Id='FileSystemGroup']/w:ComponentGroupRef[@Id='" + group + "']");
            }
            // Core's dependencies: one from the project's references, one only in the GAC.
            Assert.Equal(Path.Combine(c.Dir, "Core", "lib", "Helper.dll"), Full(c.Node("//w:File[@Name='Helper.dll']").GetAttribute("Source")));
            string cecil = c.Node("//w:File[@Name='Mono.Cecil.dll']").GetAttribute("Source");
            Assert.Contains("/gac/Mono.Cecil/", cecil);
            // Besides matching the GAC path, the resolved Mono.Cecil.dll must exist on disk; the
            // path is the failure message.
            Assert.True(File.Exists(cecil), cecil);
        }

        [Fact]
        public void FileTypesWithIcons()
        {
            XmlElement progId = c.Node("//w:Component[w:File/@Name='Viewer.exe']/w:ProgId[@Id='Outputs.Document']");
            Assert.Equal("Outputs document", progId.GetAttribute("Description"));
            Assert.Equal("yes", progId.GetAttribute("Advertise"));
            XmlNodeList extensions = progId.SelectNodes("w:Extension", c.Ns);
            Assert.Equal(2, extensions.Count);
            foreach (XmlElement extension in extensions)
            {
                Assert.Equal("application/x-odoc", extension.GetAttribute("ContentType"));
                XmlNodeList verbs = extension.SelectNodes("w:Verb", c.Ns);
                Assert.Equal(2, verbs.Count);
                // Each entry joins Id, Command, Argument and Sequence with "|", and the verbs must
                // appear in sequence order 1 and 2.
                string[] expected = { "open|&Open|\"%1\"|1", "print|&Print|/p \"%1\"|2" };
                for (int i = 0; i < 2; i++)
                {
                    var verb = (XmlElement)verbs[i];
                    Assert.Equal(expected[i], string.Join("|", verb.GetAttribute("Id"), verb.GetAttribute("Command"), verb.GetAttribute("Argument"), verb.GetAttribute("Sequence")));
                }
            }
            Assert.Equal("odoc odx", ((XmlElement)extensions[0]).GetAttribute("Id") + " " + ((XmlElement)extensions[1]).GetAttribute("Id"));

            // The icon group 32512 of Viewer.exe is saved to Resources and named by the ProgId.
            XmlElement icon = c.Node("/w:Wix/w:Product/w:Icon[@Id='" + progId.GetAttribute("Icon") + "']");
            Assert.EndsWith(".32512.exe", icon.GetAttribute("Id"));
            Assert.Equal(Path.Combine(c.Dir, "Resources", "Viewer.32512.ico"), Full(icon.GetAttribute("SourceFile")));
            using (var saved = new Icon(Full(icon.GetAttribute("SourceFile"))))
                Assert.Equal(16, saved.Width);
            c.Candle("WixNetFxExtension");
        }

        [Fact]
        public void ComRegistration()
        {
            // A COM file gets only a directory and a component reference; RegisterForCOM.xml describes it.
            c.Node("//w:Directory[@Id='TARGETDIR']/w:Directory[@Id='dir_Legacy.ocx']");
            c.Node("//w:ComponentGroup[@Id='FileSystemGroup']/w:ComponentRef[@Id='com_Legacy.ocx']");
            // The COM file must not appear as a File element anywhere.
            Assert.Empty(c.Nodes("//w:File[@Name='Legacy.ocx']"));
            Assert.Equal(1, c.ProjNodes("//m:Content[@Include='XSLT\\RegisterForCOM.xml']").Count);

            XmlNodeList entries = Xslt("RegisterForCOM.xml").DocumentElement.SelectNodes("COMEntry");
            Assert.Equal(2, entries.Count);
            XmlElement file = (XmlElement)entries[0];
            Assert.Equal("File|_Legacy|dir_Legacy.ocx|com_Legacy.ocx|Legacy.ocx|yes", string.Join("|", file.GetAttribute("Type"), file.GetAttribute("Id"),
                file.GetAttribute("DirectoryId"), file.GetAttribute("ComponentId"), file.GetAttribute("Source"), file["Vital"].InnerText));
            // Only the underscore prefix of the shared file Id is fixed.
            Assert.StartsWith("_", file.GetAttribute("SharedFileId"));
            // Core's primary output is registered through its output group.
            XmlElement output = (XmlElement)entries[1];
            // Core's entry belongs to Core_1, the Binaries reference, so its directory is that
            // group's directory.
            Assert.Equal("ProjectOutput|Core_1|_Core|Core_1.Binaries|com_Core.dll", string.Join("|", output.GetAttribute("Type"), output.GetAttribute("Name"),
                output.GetAttribute("Id"), output.GetAttribute("DirectoryId"), output.GetAttribute("ComponentId")));
            Assert.Equal(Path.Combine(c.Dir, "Core", "obj", "Debug", "Core.dll"), Full(output.GetAttribute("Source")));
            Assert.Equal(Xslt("Core_1.xml").DocumentElement.GetAttribute("SharedFileId"), output.GetAttribute("SharedFileId"));
            // The non-empty check keeps the equality above from passing when both Ids are empty.
            Assert.NotEqual("", output.GetAttribute("SharedFileId"));
        }
    }
}
