/*
 * Checks the Desktop sample. DesktopFixture converts it once, and xUnit passes that single
 * Conversion to every test in ConvertDesktopTests, so the tests must only read it. Each test
 * covers one area with Has, which compares attribute values by name and treats null as "absent",
 * plus counts and condition texts read through c.Node and c.Nodes. ProductAndPackage also compiles
 * the result with candle.
 */
using System;
using System.Xml;
using Xunit;

namespace ObroVik.Installer.Tests
{
    /// <summary>Converts tests/data/convert/Desktop/Desktop.vdproj once for the whole class.</summary>
    public class DesktopFixture
    {
        /// <summary>
        /// The initializer runs when xUnit builds the fixture, so a failed conversion or schema
        /// check fails every test in the class.
        /// </summary>
        internal readonly Conversion C = Conversion.Run("Desktop", "Desktop.vdproj");
    }

    /// <summary>
    /// Product and package, file system, shortcuts and registry of a desktop setup project.
    /// </summary>
    public class ConvertDesktopTests : IClassFixture<DesktopFixture>
    {
        /// <summary>
        /// The normalized id of the Start menu subfolder; FileSystem and Shortcuts both locate that
        /// folder by this id.
        /// </summary>
        private const string StartMenuDir = "_000000F1_0000_0000_0000_000000000007";
        private readonly Conversion c;

        public ConvertDesktopTests(DesktopFixture f)
        {
            c = f.C;
        }

        /// <summary>Asserts the element at xpath has each name/value pair of attrs; a null value means absent.</summary>
        private XmlElement Has(string xpath, params string[] attrs)
        {
            XmlElement e = c.Node(xpath);
            // attrs holds name/value pairs. With ("Id", null) the check passes only when Id is
            // absent; the message shows the actual value, which is empty when the attribute is
            // missing.
            for (int i = 0; i < attrs.Length; i += 2)
                Assert.True(attrs[i + 1] == (e.HasAttribute(attrs[i]) ? e.GetAttribute(attrs[i]) : null), xpath + "/@" + attrs[i] + " is '" + e.GetAttribute(attrs[i]) + "'");
            return e;
        }

        [Fact]
        public void ProductAndPackage()
        {
            Has("/w:Wix/w:Product", "Id", "{1C2D3E4F-5A6B-4C7D-8E9F-0A1B2C3D4E5F}", "Name", "Notes & Tips", "Language", "1031",
                "Codepage", "1252", "Version", "2.3.4", "Manufacturer", "Acme", "UpgradeCode", "{3E4F5A6B-7C8D-4E9F-0A1B-2C3D4E5F6A7B}");
            // Package must have no Id, so WiX generates the package code at build time.
            Has("/w:Wix/w:Product/w:Package", "Id", null, "Description", "Notes Installer", "Comments", "Keeps your notes",
                "Keywords", "notes;tips", "InstallScope", "perMachine", "InstallPrivileges", "elevated", "Platform", "x64",
                "Languages", "1031", "Manufacturer", "Acme", "Compressed", "yes");
            Has("/w:Wix/w:Product/w:Property[@Id='DiskPrompt']", "Value", "Notes & Tips Installation [1]");
            // RemovePreviousVersions=TRUE is read but the upgrade entry only detects.
            XmlElement upgrade = c.Node("/w:Wix/w:Product/w:Upgrade");
            // The upgrade code is compared case-insensitively, so only the GUID's value matters.
            Assert.Equal("{3E4F5A6B-7C8D-4E9F-0A1B-2C3D4E5F6A7B}", upgrade.GetAttribute("Id"), StringComparer.OrdinalIgnoreCase);
            // The single child is the UpgradeVersion checked next; no removal entry is written.
            Assert.Equal(1, upgrade.ChildNodes.Count);
            Has("/w:Wix/w:Product/w:Upgrade/w:UpgradeVersion", "Minimum", "1.0.0", "IncludeMinimum", "yes", "OnlyDetect", "yes", "Property", "NEWERPRODUCTFOUND");
            Assert.Empty(c.Nodes("//w:RemoveExistingProducts"));
            // Parsed, never written: package code, contact, help, about URL, subject.
            foreach (string unwritten in new[] { "2D3E4F5A", "Acme Support", "555-0100", "acme.example", "Note taking" })
                Assert.DoesNotContain(unwritten, c.Wxs.OuterXml, StringComparison.OrdinalIgnoreCase);

            Assert.Equal("Desktop", c.ProjNodes("/m:Project/m:PropertyGroup/m:Name")[0].InnerText);
            Assert.Equal("x64", c.ProjNodes("/m:Project/m:PropertyGroup/m:Platform")[0].InnerText);
            Assert.Equal("Package", c.ProjNodes("/m:Project/m:PropertyGroup/m:OutputType")[0].InnerText);
            c.Candle("WixNetFxExtension");
        }

        [Fact]
        public void FileSystem()
        {
            const string Target = "/w:Wix/w:Product/w:Directory[@Id='TARGETDIR']";
            // TARGETDIR and the custom folder with a DefaultLocation are set by directory custom actions.
            Has("/w:Wix/w:Product/w:CustomAction[@Id='DIRCA_TARGETDIR']", "BinaryKey", "ADXDPCADLL", "DllEntry", "SetTARGETDIR");
            Has("/w:Wix/w:Product/w:CustomAction[@Id='DIRCA_SHAREDFOLDER']", "Property", "SHAREDFOLDER", "Value", "[CommonFilesFolder]Acme");
            // The condition runs the action only while TARGETDIR is still empty.
            Assert.Equal("TARGETDIR = \"\"", c.Node("//w:InstallExecuteSequence/w:Custom[@Action='DIRCA_TARGETDIR']").InnerText);
            Has(Target + "/w:Directory[@Id='SHAREDFOLDER']", "Name", "Acme Shared");
            // AlwaysCreate and Condition give the folder its own component.
            Has(Target + "/w:Directory[@Id='DATAFOLDER']", "Name", "Data");
            Has(Target + "/w:Directory[@Id='DATAFOLDER']/w:Component[@Id='com_dirDATAFOLDER']/w:CreateFolder", "Directory", "DATAFOLDER");
            Assert.Equal("INSTALLDATA=1", c.Node("//w:Component[@Id='com_dirDATAFOLDER']/w:Condition").InnerText);

            Has(Target + "/w:Component/w:File[@Name='readme.txt']", "Hidden", "yes", "ReadOnly", "yes", "System", "no", "Vital", "yes",
                "Compressed", "yes", "Source", "readme.txt", "KeyPath", "yes");
            // Permanent and SharedDllRefCount belong to the parent Component, not the File.
            Has("//w:File[@Name='readme.txt']/..", "Permanent", "no", "SharedDllRefCount", "no");
            Assert.Equal("NOT Installed", c.Node("//w:File[@Name='readme.txt']/../w:Condition").InnerText);
            Has(Target + "/w:Directory[@Id='DATAFOLDER']/w:Component/w:File[@Name='notes.ini']", "System", "yes", "Vital", "no",
                "Hidden", "no", "ReadOnly", "no", "Compressed", "no");
            Has("//w:File[@Name='notes.ini']/..", "Permanent", "yes", "SharedDllRefCount", "yes", "Transitive", "yes");
            Has(Target + "/w:Directory[@Id='SHAREDFOLDER']/w:Component/w:File[@Name='plugin.dll']", "SelfRegCost", "0");
            // old.txt is in the source but must not be converted.
            Assert.Empty(c.Nodes("//w:File[@Name='old.txt']"));

            // A file and a folder under the Start menu are kept through HKCU key paths.
            string startMenu = Target + "/w:Directory[@Id='ProgramMenuFolder']/w:Directory[@Id='" + StartMenuDir + "']";
            Has(startMenu, "Name", "Acme Notes");
            // In the Start menu folder, a HKCU registry value holds the component's KeyPath in
            // place of a file.
            Has(startMenu + "/w:Component[@Id='com_dir" + StartMenuDir + "']/w:RegistryValue", "Root", "HKCU", "KeyPath", "yes");
            Has(startMenu + "/w:Component/w:File[@Name='tips.txt']", "KeyPath", "no");
            Has("//w:File[@Name='tips.txt']/../w:RegistryValue", "Root", "HKCU", "Value", "tips.txt file", "KeyPath", "yes");

            XmlNodeList components = c.Nodes(Target + "//w:Component");
            // Eight components sit under TARGETDIR, and each must be referenced from
            // FileSystemGroup; adding a file or conditional folder to the sample changes this
            // count.
            Assert.Equal(8, components.Count);
            foreach (XmlElement component in components)
                c.Node("//w:ComponentGroup[@Id='FileSystemGroup']/w:ComponentRef[@Id='" + component.GetAttribute("Id") + "']");
            c.Node("//w:Feature/w:ComponentGroupRef[@Id='FileSystemGroup']");
        }

        [Fact]
        public void Shortcuts()
        {
            string startMenu = "//w:Directory[@Id='ProgramMenuFolder']/w:Directory[@Id='" + StartMenuDir + "']/w:Component[@Id='com_dir" + StartMenuDir + "']";
            Has(startMenu + "/w:Shortcut", "Name", "Read Me", "Show", "maximized", "Description", "Opens the notes", "Arguments", "/view",
                "Target", "[TARGETDIR]readme.txt", "WorkingDirectory", "TARGETDIR");
            Has(startMenu + "/w:Shortcut/w:Icon", "SourceFile", "app.ico");
            // A shortcut to a folder, on the desktop.
            string desktop = "//w:Directory[@Id='DesktopFolder']/w:Component[@Id='com_dirDesktopFolder']";
            Has(desktop + "/w:Shortcut", "Name", "Notes Data", "Show", "minimized", "Description", null, "Arguments", null,
                "Target", "[DATAFOLDER]", "WorkingDirectory", "DATAFOLDER");
            Has(desktop + "/w:RegistryValue", "Root", "HKCU", "KeyPath", "yes");
            // The desktop shortcut has no icon in the source, so no Icon child is written.
            Assert.Empty(c.Nodes(desktop + "/w:Shortcut/w:Icon"));
            // Exactly two shortcuts exist in the whole document.
            Assert.Equal(2, c.Nodes("//w:Shortcut").Count);
        }

        [Fact]
        public void Registry()
        {
            const string Group = "/w:Wix/w:Product/w:ComponentGroup[@Id='RegistryGroup']";
            Has(Group + "/w:Component/w:RegistryKey[@Root='HKLM' and @Key='Software']", "ForceCreateOnInstall", "no", "ForceDeleteOnUninstall", "no");
            string company = Group + "/w:Component/w:RegistryKey[@Root='HKLM' and @Key='Software\\[Manufacturer]']";
            Has(company, "ForceCreateOnInstall", "yes", "ForceDeleteOnUninstall", "yes");
            Has(company + "/w:RegistryValue[@Name='InstallDir']", "Type", "string", "Value", "[TARGETDIR]");
            Has(company + "/w:RegistryValue[@Name='Build']", "Type", "integer", "Value", "42");
            // A conditional value and a transitive one get components of their own.
            Has(Group + "/w:Component/w:RegistryValue[@Name='Beta']", "Root", "HKLM", "Key", "Software\\[Manufacturer]", "Type", "string", "Value", "yes");
            Assert.Equal("BETA=1", c.Node(Group + "/w:Component[w:RegistryValue/@Name='Beta']/w:Condition").InnerText);
            Has(Group + "/w:Component[w:RegistryKey/@Key='Console']", "Transitive", "yes");
            Assert.Equal("NOT Installed", c.Node(Group + "/w:Component[w:RegistryKey/@Key='Console']/w:Condition").InnerText);
            // Name must be absent, so the value is the key's default value.
            Has(Group + "/w:Component/w:RegistryValue[@Key='Console']", "Root", "HKCU", "Name", null, "Type", "expandable", "Value", "%APPDATA%\\Acme");
            Has(Group + "/w:Component[w:RegistryValue/@Key='Console']", "Transitive", "yes");
            // HKPU (the user or the machine, by install scope) becomes HKMU.
            Has(Group + "/w:Component/w:RegistryKey[@Root='HKMU' and @Key='Environment']/w:RegistryValue", "Name", "NOTES_HOME", "Value", "[TARGETDIR]");

            // The six registry components all take TARGETDIR as their directory.
            Assert.Equal(6, c.Nodes(Group + "/w:Component[@Directory='TARGETDIR']").Count);
            c.Node("//w:Feature/w:ComponentGroupRef[@Id='RegistryGroup']");
        }
    }
}
