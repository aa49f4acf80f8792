/*
 * Tests the conversion of the Actions sample. Each test calls Conversion.Run on its own copy and
 * checks the generated .wxs or .wixproj through XPath, with XmlAssert for attribute values.
 * LaunchConditionsAndSearches and CustomActions pass the converted output through candle.
 * ConfigurationsAndPrerequisites writes HKLM keys before converting and removes them afterwards,
 * so it needs write access there and a machine on which the SDK key path does not yet exist.
 */
using System;
using System.IO;
using System.Xml;
using Microsoft.Win32;
using Xunit;

namespace ObroVik.Installer.Tests
{
    /// <summary>
    /// Launch conditions and searches, custom actions, configurations and prerequisites, on tests/data/convert/Actions.
    /// Ids are the .vdproj keys as NormalizeId rewrites them: _A1000000...0001 gives _000000A1_0000_0000_0000_000000000001.
    /// </summary>
    public class ConvertActionTests
    {
        /// <summary>
        /// Ids starting 000000A1 are file or binary keys; those starting 000000B1 are custom action
        /// ids. LibCa carries the ".Uninstall" suffix of its action id.
        /// </summary>
        private const string Tool = "_000000A1_0000_0000_0000_000000000001", Native = "_000000A1_0000_0000_0000_000000000002",
            Undo = "_000000A1_0000_0000_0000_000000000003", Lib = "_000000A1_0000_0000_0000_000000000004",
            ToolCa = "_000000B1_0000_0000_0000_000000000001", NativeCa = "_000000B1_0000_0000_0000_000000000002",
            UndoCa = "_000000B1_0000_0000_0000_000000000003", LibCa = "_000000B1_0000_0000_0000_000000000004.Uninstall",
            HooksCa = "_000000B1_0000_0000_0000_000000000005";

        [Fact]
        public void LaunchConditionsAndSearches()
        {
            Conversion c = Conversion.Run("Actions", "Actions.vdproj");

            XmlAssert(c.Node("/w:Wix/w:Product/w:Property[@Id='TOOLPATH']/w:RegistrySearch"), "Root=HKLM", @"Key=Software\Vendor\Tool", "Name=Path", "Type=raw");
            XmlAssert(c.Node("/w:Wix/w:Product/w:Property[@Id='NOTEPADFILE']/w:DirectorySearch"), "Path=[WindowsFolder]", "Depth=1");
            XmlElement file = c.Node("/w:Wix/w:Product/w:Property[@Id='NOTEPADFILE']/w:DirectorySearch/w:FileSearch");
            XmlAssert(file, "Name=notepad.exe", "MinVersion=5.0", "MinSize=100");
            // An unset upper bound in the source must not produce a MaxVersion attribute.
            Assert.False(file.HasAttribute("MaxVersion"));
            XmlAssert(c.Node("/w:Wix/w:Product/w:Property[@Id='COMPFOUND']/w:ComponentSearch"), "Guid={E1F2A3B4-C5D6-4E7F-8091-A2B3C4D5E6F7}");

            // ".NETFramework,Version=v4.0,Profile=Client" and a bare "3.5" (FrameworkProfile unset) replace the source condition.
            c.Node("/w:Wix/w:Product/w:PropertyRef[@Id='NETFRAMEWORK40CLIENT']");
            c.Node("/w:Wix/w:Product/w:PropertyRef[@Id='NETFRAMEWORK35']");
            // The v4.0 message is only checked for a fragment, while the 3.5 message must match
            // the source text exactly.
            Assert.Contains("version v4.0.", c.Node("/w:Wix/w:Product/w:Condition[.='Installed OR NETFRAMEWORK40CLIENT']").GetAttribute("Message"));
            Assert.Equal("Needs 3.5", c.Node("/w:Wix/w:Product/w:Condition[.='Installed OR NETFRAMEWORK35']").GetAttribute("Message"));
            Assert.Equal("Tool is missing", c.Node("/w:Wix/w:Product/w:Condition[.='TOOLPATH']").GetAttribute("Message"));

            // The NETFRAMEWORK property refs are defined by WixNetFxExtension, so candle fails
            // without it.
            c.Candle("WixNetFxExtension");
        }

        [Fact]
        public void CustomActions()
        {
            // A single project pair: the key is a GUID and the value is name;csproj;primary
            // output;empty references;desktop, with $dir$ filled in by Run.
            Conversion c = Conversion.Run("Actions", "Actions.vdproj", "{8C0E8F2A-6B1D-4E3F-9A5C-7D2B8E1F3A63}", "Hooks;$dir$/Hooks/Hooks.csproj;$dir$/Hooks/obj/Debug/Hooks.dll;;desktop");
            // Both strings are format templates; {0} takes a custom action id.
            string ca = "/w:Wix/w:Product/w:CustomAction[@Id='{0}']", seq = "/w:Wix/w:Product/w:InstallExecuteSequence/w:Custom[@Action='{0}']";

            // Install: an exe run from its installed file.
            XmlAssert(c.Node(string.Format(ca, ToolCa)), "FileKey=" + Tool, "ExeCommand=/quiet", "Execute=deferred", "Impersonate=no");
            // In MSI condition syntax, $component gives the component's action state, so the
            // source condition is joined with a check on the Tool component.
            Assert.Equal("(VersionNT) AND $com" + Tool + ">2", c.Node(string.Format(seq, ToolCa)).InnerText);
            // Commit: an excluded dll becomes a Binary.
            XmlAssert(c.Node("/w:Wix/w:Product/w:Binary[@Id='" + Native + "']"), "SourceFile=Native.dll");
            XmlAssert(c.Node(string.Format(ca, NativeCa)), "BinaryKey=" + Native, "DllEntry=CommitIt", "Execute=commit");
            Assert.Equal("NOT REMOVE~=\"ALL\"", c.Node(string.Format(seq, NativeCa)).InnerText);
            // An excluded primary output becomes a Binary under the key that its action names.
            XmlElement hooks = c.Node(string.Format(ca, HooksCa));
            XmlAssert(hooks, "DllEntry=InstallHooks");
            // The binary's SourceFile is relative to the copied folder and uses backslashes.
            XmlAssert(c.Node("/w:Wix/w:Product/w:Binary[@Id='" + hooks.GetAttribute("BinaryKey") + "']"), @"SourceFile=Hooks\obj\Debug\Hooks.dll");
            // Rollback: a script with its CustomActionData set by a property action.
            XmlAssert(c.Node(string.Format(ca, UndoCa)), "FileKey=" + Undo, "VBScriptCall=", "Execute=rollback");
            // Deferred and rollback actions read CustomActionData from a property named after the
            // action, so the SetProperty action fills a property with UndoCa's own id.
            XmlAssert(c.Node(string.Format(ca, UndoCa + ".SetProperty")), "Property=" + UndoCa, "Value=/mode=undo");
            Assert.Equal(UndoCa + ".SetProperty", c.Node(string.Format(seq, UndoCa)).GetAttribute("After"));
            // Uninstall: an installer class run through InstallUtil with its config.
            XmlAssert(c.Node(string.Format(ca, LibCa)), "BinaryKey=InstallUtil", "DllEntry=ManagedInstall", "Execute=deferred");
            // [#key] is replaced at install time with the installed path of the Lib file, and
            // [VSDFxConfigFile] with that property's value.
            XmlAssert(c.Node(string.Format(ca, LibCa + ".SetProperty")), "Property=" + LibCa,
                "Value=/installtype=notransaction /action=uninstall /LogFile= /keep=1 \"[#" + Lib + "]\" \"[VSDFxConfigFile]\"");
            XmlAssert(c.Node(string.Format(seq, LibCa + ".SetProperty")), "After=MsiUnpublishAssemblies");
            Assert.Equal("$com" + Lib + "=2", c.Node(string.Format(seq, LibCa)).InnerText);
            c.Node("/w:Wix/w:Product/w:Binary[@Id='InstallUtilConfig']");
            XmlAssert(c.Node(string.Format(seq, "CA_CreateConfig")), "Sequence=1");
            // The generated InstallUtil config is written under Resources/Binary in the copied
            // folder and must name the v4.0 runtime.
            Assert.Contains("<supportedRuntime version=\"v4.0\" />", File.ReadAllText(Path.Combine(c.Dir, "Resources", "Binary", "InstallUtilConfig")));
        }

        [Fact]
        public void ConfigurationsAndPrerequisites()
        {
            // The Windows SDK bootstrapper folders are registered where the code looks for them; the test removes
            // the topmost key it creates and refuses to touch keys that were there before.
            const string Sdks = @"SOFTWARE\Microsoft\Microsoft SDKs\Windows";
            // Walks up from the full key path, dropping one segment at a time, until a key exists.
            // For example, if SOFTWARE\Microsoft exists but Microsoft SDKs does not, top ends as
            // SOFTWARE\Microsoft\Microsoft SDKs. The loop stops before the bare root segment.
            string data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "convert", "Actions"), top = null;
            for (string key = Sdks; key.Contains("\\"); key = key.Substring(0, key.LastIndexOf('\\')))
                using (RegistryKey k = Registry.LocalMachine.OpenSubKey(key))
                    if (k == null) top = key; else break;
            // If the full path already exists, top stays null and the test fails before writing
            // anything.
            Assert.True(top != null, "HKLM\\" + Sdks + " exists");
            try
            {
                // The two SDK versions point at SDK80 and SDK71 under the test data, so the
                // expected bootstrapper paths are known.
                using (RegistryKey k = Registry.LocalMachine.CreateSubKey(Sdks + @"\v8.0A"))
                    k.SetValue("InstallationFolder", Path.Combine(data, "SDK80"));
                using (RegistryKey k = Registry.LocalMachine.CreateSubKey(Sdks + @"\v7.1"))
                    k.SetValue("InstallationFolder", Path.Combine(data, "SDK71"));
                Conversion c = Conversion.Run("Actions", "Actions.vdproj");

                Assert.Equal(new[] { "Debug|x86", "Release|x86" }, Conditions(c, "/m:Project/m:PropertyGroup[@Condition]"));
                Assert.Equal("Debug", c.ProjNodes("/m:Project/m:PropertyGroup/m:Configuration")[0].InnerText);
                Assert.Equal("ActionsSetup", c.ProjNodes("/m:Project/m:PropertyGroup/m:OutputName")[0].InnerText);
                XmlElement item = (XmlElement)c.ProjNodes("/m:Project/m:ItemGroup[contains(@Condition,'Debug|x86')]/m:BootstrapperFile").Item(0);
                XmlAssert(item, "Include=Microsoft.Net.Framework.3.5.SP1");
                Assert.Equal(".NET Framework 3.5 SP1", item.InnerText);
                // Release has no prerequisite, so its item group is empty.
                Assert.Empty(c.ProjNodes("/m:Project/m:ItemGroup[contains(@Condition,'Release|x86')]/*"));

                // Debug takes the SDK folder that holds its prerequisite; Release, with none, the first SDK found.
                Assert.Equal(new[] { "Debug|x86", "Release|x86" }, Conditions(c, "/m:Project/m:Target[@Name='AfterBuild']/m:GenerateBootstrapper"));
                XmlNodeList tasks = c.ProjNodes("/m:Project/m:Target/m:GenerateBootstrapper");
                XmlAssert((XmlElement)tasks[0], "ApplicationName=Actions", "ComponentsLocation=Relative", "CopyComponents=True",
                    "Path=" + Path.Combine(data, "SDK71", "BootStrapper"), "ApplicationRequiresElevation=True", "Culture=en-US");
                Assert.False(((XmlElement)tasks[0]).HasAttribute("ApplicationUrl"));
                XmlAssert((XmlElement)tasks[1], "ComponentsLocation=Absolute", "CopyComponents=False", "ComponentsUrl=http://example.com/components/",
                    "ApplicationUrl=http://example.com/app/", "Path=" + Path.Combine(data, "SDK80", "BootStrapper"));
            }
            finally
            {
                // This runs even when an assertion fails. Passing false means a key that was never
                // created does not throw.
                Registry.LocalMachine.DeleteSubKeyTree(top, false);
            }
        }

        private static string[] Conditions(Conversion c, string xpath)
        {
            XmlNodeList nodes = c.ProjNodes(xpath);
            string[] result = new string[nodes.Count];
            for (int i = 0; i < nodes.Count; i++)
                result[i] = nodes[i].Attributes["Condition"].Value.Split('\'')[3];
            return result;
        }

        /// <summary>Each "name=value" must be an attribute of e.</summary>
        private static void XmlAssert(XmlElement e, params string[] attributes)
        {
            Assert.NotNull(e);
            foreach (string a in attributes)
            {
                // The split is at the first '=', so values may hold '=' (as in
                // "Value=/mode=undo"). An entry without '=' gives -1, and Substring then throws.
                int eq = a.IndexOf('=');
                Assert.True(e.HasAttribute(a.Substring(0, eq)), e.Name + " has no " + a.Substring(0, eq));
                Assert.Equal(a.Substring(eq + 1), e.GetAttribute(a.Substring(0, eq)));
            }
        }
    }
}
