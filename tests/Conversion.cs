/*
 * Checks a single conversion run. Run copies a data folder to a new temp directory and passes the
 * .vdproj and the project list to VDProjToWiXConverter. It then loads the resulting .wixproj and
 * Product.wxs (or Module.wxs) and validates the .wxs against the WiX schemas before returning.
 * Only Run fills Dir, Wxs, WixProj and Ns, so Node, Nodes, ProjNodes, Candle and Wix must be
 * called on its result. Ns serves both documents: prefix w is WiX, iis the IIS extension and m
 * MSBuild. Tools are run under mono from the folder named by the WIX environment variable.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Xml;
using System.Xml.Schema;
using Xunit;

namespace ObroVik.Installer.Tests
{
    /// <summary>
    /// Converts a .vdproj from a fresh copy of its tests/data/convert folder, as Exec does, and checks the output with WiX.
    /// </summary>
    internal class Conversion
    {
        public string Dir, WixProjPath;
        public XmlDocument Wxs, WixProj;
        public XmlNamespaceManager Ns;

        /// <summary>
        /// The static constructor runs WixSetup.Run once, before any Conversion member is first
        /// used, so every test finds that setup done.
        /// </summary>
        static Conversion()
        {
            WixSetup.Run();
        }

        public static string CopyData(string folder)
        {
            // Each call gets its own GUID-named parent under the temp path, so tests that convert
            // the same folder never share output. The copy keeps the folder's own name as its last
            // segment.
            string dir = Path.Combine(Path.GetTempPath(), "vdproj-" + Guid.NewGuid().ToString("N"), folder);
            Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "convert", folder), dir);
            return dir;
        }

        internal static void Copy(string from, string to)
        {
            // File.Copy is called without overwrite and throws if a target file exists, which the
            // new directory from CopyData rules out.
            Directory.CreateDirectory(to);
            foreach (string f in Directory.GetFiles(from))
                File.Copy(f, Path.Combine(to, Path.GetFileName(f)));
            foreach (string d in Directory.GetDirectories(from))
                Copy(d, Path.Combine(to, Path.GetFileName(d)));
        }

        /// <summary>
        /// projects: the add-in's prjPathList entries, "guid", "name;project file;primary output;references;web|desktop",
        /// with paths relative to the copied folder.
        /// </summary>
        public static Conversion Run(string folder, string vdproj, params string[] projects)
        {
            var c = new Conversion { Dir = CopyData(folder) };
            // projects are read in pairs, key then value, so an odd count makes projects[i + 1]
            // throw. "$dir$" in a value becomes the copied folder, so the paths point into the
            // copy. SortedList keeps the entries ordered by key.
            var list = new SortedList();
            for (int i = 0; i < projects.Length; i += 2)
                list[projects[i]] = projects[i + 1].Replace("$dir$", c.Dir);
            string name = Path.GetFileNameWithoutExtension(vdproj);
            using (var converter = new VDProjToWiXConverter(Path.Combine(c.Dir, vdproj), name + "_wix", list, 12))
                c.WixProjPath = converter.Convert();
            // The converter must write its project next to the .vdproj as name_wix.wixproj, and
            // Convert must return that path.
            Assert.Equal(Path.Combine(c.Dir, name + "_wix.wixproj"), c.WixProjPath);
            c.WixProj = new XmlDocument();
            c.WixProj.Load(c.WixProjPath);
            c.Wxs = new XmlDocument();
            string wxs = Path.Combine(c.Dir, "Product.wxs");
            // Product.wxs is taken when present, otherwise Module.wxs; the loaded file's BaseURI
            // is used later by Candle.
            c.Wxs.Load(File.Exists(wxs) ? wxs : Path.Combine(c.Dir, "Module.wxs"));
            c.Ns = new XmlNamespaceManager(c.Wxs.NameTable);
            c.Ns.AddNamespace("w", "http://schemas.microsoft.com/wix/2006/wi");
            c.Ns.AddNamespace("iis", "http://schemas.microsoft.com/wix/IIsExtension");
            c.Ns.AddNamespace("m", "http://schemas.microsoft.com/developer/msbuild/2003");
            c.AssertValid();
            return c;
        }

        public XmlNodeList Nodes(string xpath) { return Wxs.SelectNodes(xpath, Ns); }

        public XmlElement Node(string xpath)
        {
            // A missing node fails the test with the XPath in the message, so callers use the
            // result without null checks; some tests call Node only for this check.
            var e = (XmlElement)Wxs.SelectSingleNode(xpath, Ns);
            Assert.True(e != null, "no " + xpath);
            return e;
        }

        public XmlNodeList ProjNodes(string xpath) { return WixProj.SelectNodes(xpath, Ns); }

        /// <summary>The .wxs must validate against wix.xsd and the extension schemas of the wix package.</summary>
        public void AssertValid()
        {
            var schemas = new XmlSchemaSet();
            foreach (string xsd in new[] { "wix.xsd", "iis.xsd", "netfx.xsd", "util.xsd" })
                schemas.Add(null, Path.Combine(Environment.GetEnvironmentVariable("WIX"), "doc", xsd));
            Wxs.Schemas = schemas;
            string errors = "";
            // Errors are collected rather than thrown at the first one, so the failed assertion
            // lists all of them at once.
            Wxs.Validate((o, e) => errors += e.Message + "\n");
            Assert.Equal("", errors);
        }

        /// <summary>Compiles the .wxs with candle under Mono; returns candle's output.</summary>
        public string Candle(params string[] extensions)
        {
            string args = "-nologo -out obj/";
            foreach (string ext in extensions)
                args += " -ext " + ext;
            // Only the file name is passed, because Wix runs the tool with Dir as its working
            // directory; object files go to obj/.
            return Wix("candle.exe", args + " " + Path.GetFileName(Wxs.BaseURI));
        }

        /// <summary>Runs a WiX tool under Mono in the output folder, which must succeed; returns its output.</summary>
        public string Wix(string tool, string args)
        {
            var psi = new ProcessStartInfo("mono", Path.Combine(Environment.GetEnvironmentVariable("WIX"), tool) + " " + args) { WorkingDirectory = Dir, UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            using (Process p = Process.Start(psi))
            {
                // Standard output and error are joined, so a failed ExitCode check shows both as
                // its message.
                string output = p.StandardOutput.ReadToEnd() + p.StandardError.ReadToEnd();
                p.WaitForExit();
                Assert.True(p.ExitCode == 0, output);
                return output;
            }
        }
    }
}
