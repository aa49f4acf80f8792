/*
 * Turns an already built WiX source document and the converter's collected configuration, file and
 * reference data into a complete WiX project on disk, and exposes lazily created dialog sets for
 * the install and admin user interfaces. CreateWixProject saves the source document, writes the
 * XSLT helper files and the custom action binaries, and then builds an MSBuild project file by
 * filling placeholders in an embedded template. It walks the configuration list to assemble
 * per-configuration, prerequisite and bootstrapper fragments. It walks the file list to extract
 * icons, group project outputs into references and add COM entries. The source document is
 * consumed by the call: it is disposed and cleared afterwards, so the method produces output only
 * once per loaded document.
 */
namespace ObroVik.Installer {
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.IO;
    using System.Drawing;
    using System.Web;
    using System.Xml.Serialization;
    using System.Xml.XPath;
    using System.Xml.Xsl;
    using System.Reflection;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.Windows.Forms;
    using System.Runtime.InteropServices;

    internal partial class VDProjToWiXConverter : IDisposable {
        /// <summary>
        /// Dialog set for the normal install sequence, created on first access through
        /// InstallDialogs.
        /// </summary>
        private VSDialogs _installDialogs;
        /// <summary>
        /// Dialog set for the administrative install sequence, created on first access through
        /// AdminDialogs.
        /// </summary>
        private VSDialogs _adminDialogs;
        /// <summary>
        /// Major version of the hosting environment; values below 10 select the older runtime
        /// configuration and the v2.0.50727 InstallUtilLib path in CreateWixProject.
        /// </summary>
        private int _dteMajorVersion = 0;
        /// <summary>
        /// When set, CreateWixProject also writes the InstallUtil configuration and copies
        /// InstallUtilLib.dll next to the custom action binary.
        /// </summary>
        private bool supportManagedCustomActions = false;
        /// <summary>
        /// Web projects also enter the managed custom action branch, but only for writing the
        /// custom action binary, not the InstallUtil files.
        /// </summary>
        private bool isWebType = false;

        /// <summary>
        /// Creates the dialog set on first read and returns the same instance afterwards, passing
        /// this converter to its constructor.
        /// </summary>
        internal VSDialogs InstallDialogs {
            get {
                if (this._installDialogs == null)
                    this._installDialogs = new VSDialogs(this);
                return this._installDialogs;
            }
        }

        /// <summary>
        /// Same lazy pattern as InstallDialogs but with its own separate instance, so install and
        /// admin dialogs never share state.
        /// </summary>
        internal VSDialogs AdminDialogs {
            get {
                if (this._adminDialogs == null)
                    this._adminDialogs = new VSDialogs(this);
                return this._adminDialogs;
            }
        }

        /// <summary>
        /// Writes the WiX project into WiXProjectDirectory and returns the full path of the
        /// generated .wixproj file, or an empty string when no source document is loaded, including
        /// on any call after a previous one has consumed it.
        /// </summary>
        private string CreateWixProject() {
            // The whole generation depends on wxsContent; the finally block below clears it, which
            // is what makes the method single use.
            if (this.wxsContent != null) {
                // set variables
                string wixProjectDirectory = this.WiXProjectDirectory;
                // The project file takes its name from the configured output name, falling back to
                // the .vdproj file name, for example "Setup.vdproj" gives "Setup.wixproj".
                string projectOutputName = _projectOutputName;
                if (string.IsNullOrEmpty(projectOutputName))
                    projectOutputName = Path.GetFileNameWithoutExtension(this._vdProjFilePath);
                // The source is saved as Product.wxs unless the project type GUID selects a merge
                // module, which uses Module.wxs; the same test at the end sets the output type to
                // match.
                string wxsFullFilename = Path.Combine(wixProjectDirectory, "Product.wxs");
                if (this.projectType == "{06A35CCD-C46D-44D5-987B-CF40FF872267}")
                    wxsFullFilename = Path.Combine(wixProjectDirectory, "Module.wxs");
                string wixProjectFullFilename = Path.Combine(wixProjectDirectory, projectOutputName + ".wixproj");
                // All helper files go under an XSLT subfolder; the template placeholders filled
                // near the end refer to these same folder and file names.
                string xslDirectory = Path.Combine(wixProjectDirectory, "XSLT");
                string xslFullFilenameProjectOutput = Path.Combine(xslDirectory, "XslProjectOutput.xslt");
                string xslFullFilenameFile = Path.Combine(xslDirectory, "XslFile.xslt");
                string xslFullFilenameRegisterForCOM = Path.Combine(xslDirectory, "XslRegisterForCOM.xslt");
                string xmlFullFilenameRegisterForCOM = Path.Combine(xslDirectory, "RegisterForCOM.xml");
                string readMeFullFilename = Path.Combine(xslDirectory, "readme.txt");

                // Declared outside the try block so the finally block can dispose every reference
                // collected, even when a later step throws.
                SortedList<string, ReferenceProperties> referenceList = new SortedList<string, ReferenceProperties>();
                try {
                    // Save WXS file
                    this.wxsContent.SaveAs(wxsFullFilename);

                    // The folder must exist before CreateFileFromTemplate writes the five helper
                    // files into it.
                    if(!Directory.Exists(xslDirectory)) {
                        Directory.CreateDirectory(xslDirectory);
                    }
                    // Save XSL
                    this.CreateFileFromTemplate(xslFullFilenameProjectOutput, ObroVik.Installer.Resources.Trial.ResData.XslProjectOutput);
                    this.CreateFileFromTemplate(xslFullFilenameFile, ObroVik.Installer.Resources.Trial.ResData.XslFile);
                    this.CreateFileFromTemplate(xslFullFilenameRegisterForCOM, ObroVik.Installer.Resources.Trial.ResData.XslRegisterForCOM);
                    this.CreateFileFromTemplate(xmlFullFilenameRegisterForCOM, ObroVik.Installer.Resources.Trial.ResData.RegisterForCOM);
                    this.CreateFileFromTemplate(readMeFullFilename, ObroVik.Installer.Resources.Trial.ResData.readme);

                    // Both branches write the same platform-specific custom action binary; only
                    // managed custom actions add the InstallUtil files below.
                    if (this.supportManagedCustomActions || this.isWebType) {
                        // Create adxdpca files
                        string adxdpcaPath = Path.Combine(wixProjectDirectory, Path.Combine("Resources", "Binary"));
                        if(!Directory.Exists(adxdpcaPath)) {
                            Directory.CreateDirectory(adxdpcaPath);
                        }

                        byte[] adxdpcaContent = null;

                        string adxdpcaFullFilename = string.Empty;
                        // Only the exact value "x86" selects the 32-bit binary; every other
                        // platform string, including an empty one, gets adxdpca64.dll.
                        if (this.targetPlatform == "x86") {
                            adxdpcaContent = ObroVik.Installer.Resources.Trial.ResData.adxdpca;
                            adxdpcaFullFilename = Path.Combine(adxdpcaPath, "adxdpca.dll");
                        }
                        else {
                            adxdpcaContent = ObroVik.Installer.Resources.Trial.ResData.adxdpca64;
                            adxdpcaFullFilename = Path.Combine(adxdpcaPath, "adxdpca64.dll");
                        }
                        // FileMode.Create overwrites an existing binary, so regenerating into the
                        // same folder replaces it.
                        using (FileStream fs = new FileStream(adxdpcaFullFilename, FileMode.Create)) {
                            if (fs != null) {
                                fs.Write(adxdpcaContent, 0, adxdpcaContent.Length);
                                fs.Flush();
                            }
                        }

                        if (this.supportManagedCustomActions) {
                            string installUtilFile = string.Empty;
                            // Both targets have no extension and sit beside the custom action
                            // binary in Resources\Binary.
                            string installUtilFullCfg = Path.Combine(adxdpcaPath, "InstallUtilConfig");
                            string installUtilFull = Path.Combine(adxdpcaPath, "InstallUtil");

                            string rootFramework = this.GetRootFrameworkFolder();
                            // x64 and ia64 read from the Framework64 tree of the root framework
                            // folder; every other platform reads from Framework.
                            if (this.targetPlatform == "x64" || this.targetPlatform == "ia64")
                                rootFramework = Path.Combine(rootFramework, "Framework64");
                            else
                                rootFramework = Path.Combine(rootFramework, "Framework");

                            // Older environments get the v2 configuration and a fixed v2.0.50727
                            // path; newer ones get the v4 configuration with the runtime version
                            // substituted.
                            if (this._dteMajorVersion < 10) {
                                this.CreateFileFromTemplate(installUtilFullCfg, ObroVik.Installer.Resources.Trial.ResData.VSDNETCFG_v2);
                                installUtilFile = Path.Combine(Path.Combine(rootFramework, "v2.0.50727"), "InstallUtilLib.dll");
                            }
                            else {
                                // The default is written back into the field, so later code that
                                // reads managedRuntimeVersion also sees "v4.0".
                                if (string.IsNullOrEmpty(this.managedRuntimeVersion))
                                    this.managedRuntimeVersion = "v4.0";

                                this.CreateFileFromTemplate(installUtilFullCfg, ObroVik.Installer.Resources.Trial.ResData.VSDNETCFG_v4.Replace("$supportedRuntimeVersion$", this.managedRuntimeVersion));
                                // The last entry returned is treated as the newest framework
                                // version; when the list is empty installUtilFile stays empty and
                                // nothing is copied.
                                ArrayList versions = GetFrameworkVersions();
                                if (versions.Count > 0) {
                                    string newestVersion = (string)versions[versions.Count - 1];
                                    installUtilFile = Path.Combine(Path.Combine(rootFramework, newestVersion), "InstallUtilLib.dll");
                                    // If the newest folder has no InstallUtilLib.dll, the path
                                    // falls back to v4.0.30319; that fallback is not checked here
                                    // but by the File.Exists test below.
                                    if (!File.Exists(installUtilFile) && newestVersion != "v4.0.30319") {
                                        installUtilFile = Path.Combine(Path.Combine(rootFramework, "v4.0.30319"), "InstallUtilLib.dll");
                                    }
                                }
                            }
                            // The copy overwrites an existing file and is skipped silently when
                            // the source library cannot be found.
                            if (!string.IsNullOrEmpty(installUtilFile) && File.Exists(installUtilFile))
                                File.Copy(installUtilFile, installUtilFull, true);
                        }
                    }
                    else {
                        // Same binary selection and overwrite rules as the managed branch above,
                        // without any InstallUtil files.
                        string adxdpcaPath = Path.Combine(wixProjectDirectory, Path.Combine("Resources", "Binary"));
                        if(!Directory.Exists(adxdpcaPath)) {
                            Directory.CreateDirectory(adxdpcaPath);
                        }

                        byte[] adxdpcaContent = null;

                        string adxdpcaFullFilename = string.Empty;
                        if (this.targetPlatform == "x86") {
                            adxdpcaContent = ObroVik.Installer.Resources.Trial.ResData.adxdpca;
                            adxdpcaFullFilename = Path.Combine(adxdpcaPath, "adxdpca.dll");
                        }
                        else {
                            adxdpcaContent = ObroVik.Installer.Resources.Trial.ResData.adxdpca64;
                            adxdpcaFullFilename = Path.Combine(adxdpcaPath, "adxdpca64.dll");
                        }
                        using (FileStream fs = new FileStream(adxdpcaFullFilename, FileMode.Create)) {
                            if (fs != null) {
                                fs.Write(adxdpcaContent, 0, adxdpcaContent.Length);
                                fs.Flush();
                            }
                        }
                    }
                    // Create WixProject file
                    string content = ObroVik.Installer.Resources.Trial.ResData.Setup;
                    string configText = String.Empty;
                    string bootstrapperOutputName = String.Empty;
                    string bootstrapperPath = String.Empty;
                    string prerequisiteText = String.Empty;
                    string generateBootstrapperText = String.Empty;
                    string configurations = String.Empty;
                    string activeConfigName = String.Empty;
                    // The active platform is always the converter's target platform; only the
                    // active configuration name depends on the configuration list.
                    string activePlatform = this.targetPlatform;
                    string bootstrapperItemGroupFiles = String.Empty;
                    string bootstrapperCopyComponentsValue = String.Empty;
                    string bootstrapperComponentsUrlValue = String.Empty;
                    string bootstrapperUrlValue = String.Empty;
                    string xsltContentText = String.Empty;
                    string projectRefText = String.Empty;

                    // Each configuration adds a configuration block and, when it has prerequisites
                    // or an enabled bootstrapper, an item group and possibly a bootstrapper task.
                    if (this.configList.Count > 0) {
                        foreach (ConfigProperties bpc in this.configList.Values) {
                            // The first configuration with an output file name supplies the
                            // bootstrapper output name; later ones are ignored, for example
                            // "Release\Setup.exe" gives "Setup".
                            if (!string.IsNullOrEmpty(bpc.OutputFilename) && string.IsNullOrEmpty(bootstrapperOutputName)) {
                                bootstrapperOutputName = Path.GetFileNameWithoutExtension(bpc.OutputFilename);
                            }
                            // The first configuration in the list's order becomes the active
                            // configuration written into the template.
                            if (string.IsNullOrEmpty(activeConfigName)) {
                                activeConfigName = bpc.Name;
                            }
                            // The URL values are reset for each configuration so one
                            // configuration's URLs never leak into the next task.
                            bootstrapperComponentsUrlValue = string.Empty;
                            bootstrapperUrlValue = string.Empty;
                            string bootstrapperLocation = bpc.BootstrapperPrerequisitesLocation;
                            // "Relative" turns on component copying; "Absolute" adds a
                            // ComponentsUrl attribute; any other location gets neither.
                            if (bootstrapperLocation.Equals("Relative")) {
                                bootstrapperCopyComponentsValue = "True";
                            }
                            else {
                                bootstrapperCopyComponentsValue = "False";
                            }
                            if (bootstrapperLocation.Equals("Absolute")) {
                                bootstrapperComponentsUrlValue = "ComponentsUrl=\"" + bpc.BootstrapperComponentsUrl + "\"";
                            }
                            if (!string.IsNullOrEmpty(bpc.BootstrapperUrl)) {
                                bootstrapperUrlValue = "ApplicationUrl=\"" + bpc.BootstrapperUrl + "\"";
                            }

                            // Configuration fragments are joined with CRLF, with no separator
                            // before the first one.
                            configText = this.emptyConfigWxs.Replace("$name$", bpc.Name);
                            configText = configText.Replace("$platform$", this.targetPlatform);

                            if (!string.IsNullOrEmpty(configurations))
                                configText = "\r\n" + configText;
                            configurations = configurations + configText;
                            // Configurations with no prerequisites and the bootstrapper disabled
                            // add nothing beyond their configuration block.
                            if (((bpc.Prerequisites != null && bpc.Prerequisites.Count > 0) || bpc.BootstrapperEnabled)) {
                                configText = this.emptyPrerequisiteWxs.Replace("$name$", bpc.Name);
                                configText = configText.Replace("$platform$", this.targetPlatform);

                                prerequisiteText = string.Empty;
                                if (bpc.Prerequisites != null && bpc.Prerequisites.Count > 0) {
                                    // Each prerequisite key is a product name and its value the
                                    // include path, for example key "Runtime" with value "Pkg"
                                    // gives a BootstrapperFile with Include="Pkg" and ProductName
                                    // Runtime.
                                    foreach (String productName in bpc.Prerequisites.Keys) {
                                        if (!String.IsNullOrEmpty(prerequisiteText))
                                            prerequisiteText += "\r\n      ";
                                        prerequisiteText = prerequisiteText + "<BootstrapperFile Include=\"" + bpc.Prerequisites[productName] + "\" >" + "<ProductName>" + productName + "</ProductName></BootstrapperFile>";
                                    }
                                }

                                configText = configText.Replace("$prerequisites$", prerequisiteText);
                                if (!string.IsNullOrEmpty(bootstrapperItemGroupFiles))
                                    configText = "\r\n    " + configText;
                                bootstrapperItemGroupFiles = bootstrapperItemGroupFiles + configText;
                                // Cleared so that, when the bootstrapper is disabled, the check
                                // below finds it empty and adds no task for this configuration.
                                configText = String.Empty;
                                if (bpc.BootstrapperEnabled) {
                                    // Looked up per configuration by name, so each configuration's
                                    // task can point to a different bootstrapper directory.
                                    bootstrapperPath = this.FindBootstrapperDirectory(bpc.Name);
                                    configText = this.generateBootstrapperTaskText.Replace("$name$", bpc.Name);
                                    configText = configText.Replace("$platform$", this.targetPlatform);
                                    configText = configText.Replace("$applicationname$", this.productName);
                                    configText = configText.Replace("$componentslocation$", bootstrapperLocation);
                                    configText = configText.Replace("$copycomponents$", bootstrapperCopyComponentsValue);
                                    configText = configText.Replace("$componentsurl$", bootstrapperComponentsUrlValue);
                                    configText = configText.Replace("$applicationurl$", bootstrapperUrlValue);
                                    configText = configText.Replace("$bootstrapperpath$", bootstrapperPath);
                                    if (string.IsNullOrEmpty(this.bootstrapperLanguageId))
                                        configText = configText.Replace("$bootstrapperculture$", String.Empty);
                                    else {
                                        // The language id is parsed as a decimal LCID and turned
                                        // into a culture name, for example "1033" gives
                                        // Culture="en-US"; a non-numeric value makes int.Parse
                                        // throw.
                                        configText = configText.Replace("$bootstrapperculture$", "Culture=\"" + CultureInfo.GetCultureInfo(int.Parse(bootstrapperLanguageId)).Name + "\"");
                                    }
                                    // Per-user installs produce a bootstrapper that does not
                                    // request elevation; every other scope value requests it.
                                    if (this.installScope == "perUser")
                                        configText = configText.Replace("$requireselevation$", "False");
                                    else
                                        configText = configText.Replace("$requireselevation$", "True");
                                }
                                if (!string.IsNullOrEmpty(configText)) {
                                    if (!string.IsNullOrEmpty(generateBootstrapperText))
                                        configText = "\r\n    " + configText;
                                    generateBootstrapperText = generateBootstrapperText + configText;
                                }
                            }
                        }
                    }

                    // parse project references
                    if (this.fileList.Count > 0) {
                        // One pass over the files does two things: it extracts icons, and it sorts
                        // non-excluded files into project references or COM entries.
                        foreach (FileProperties fp in this.fileList.Values) {
                            //
                            // extract icons
                            //
                            if (fp.IconResIds != null && fp.IconResIds.Count > 0 && fp.IconResources != null) {
                                string iconsDirectory = Path.Combine(wixProjectDirectory, "Resources");
                                if(!Directory.Exists(iconsDirectory)) {
                                    Directory.CreateDirectory(iconsDirectory);
                                }
                                foreach (int iconResId in fp.IconResIds) {
                                    // Icon files are named from the source file name and the
                                    // resource id, for example App.exe with id 101 gives
                                    // Resources\App.101.ico.
                                    string iconFilename = Path.Combine(iconsDirectory, Path.GetFileNameWithoutExtension(fp.SourcePath) + "." + iconResId.ToString() + ".ico");
                                    // An existing icon file is kept, so when two sources share a
                                    // base name and id, the first one written wins.
                                    if (!File.Exists(iconFilename)) {
                                        Icon target = fp.IconResources.GetIconByResourceId(iconResId);
                                        if (target != null) {
                                            // The icon is disposed in finally, so it is released
                                            // even when saving it to the file fails.
                                            try {
                                                using (FileStream fs = new FileStream(iconFilename, FileMode.Create)) {
                                                    target.Save(fs);
                                                }
                                            }
                                            finally {
                                                target.Dispose();
                                            }
                                        }
                                    }
                                }
                            }
                            //
                            // finish extract icons
                            //
                            //
                            // calc external project references
                            //
                            if (!fp.Exclude) {
                                // Files that are project outputs are merged into one reference per
                                // output name; COM registration is only considered for files that
                                // are not project outputs.
                                if (!string.IsNullOrEmpty(fp.ProjectOutputGroupCanonicalName) && !string.IsNullOrEmpty(fp.ProjectOutputName)) {
                                    if (referenceList.ContainsKey(fp.ProjectOutputName)) {
                                        ReferenceProperties refPr = referenceList[fp.ProjectOutputName];
                                        // Repeated output groups of the same project are appended
                                        // once each, separated by semicolons, for example
                                        // "Binaries" then "Symbols" gives "Binaries;Symbols".
                                        if (!refPr.OutputGroups.Contains(fp.ProjectOutputGroupValue.ToString()))
                                            refPr.OutputGroups = refPr.OutputGroups + ";" + fp.ProjectOutputGroupValue.ToString();
                                    }
                                    else {
                                        ReferenceProperties refPr = new ReferenceProperties(fp);
                                        // ProjectName is set to the same value used as the list
                                        // key, which lets the cleanup loop in finally remove each
                                        // entry by ProjectName.
                                        refPr.ProjectName = fp.ProjectOutputName;
                                        refPr.Include = fp.ProjectOutputPath;
                                        refPr.ProjectGuid = fp.ProjectOutputGuid;
                                        refPr.OutputGroups = fp.ProjectOutputGroupValue.ToString();
                                        refPr.fileRef = fp;
                                        referenceList[fp.ProjectOutputName] = refPr;
                                    }
                                }
                                else if(fp.Register.Equals("COM") || fp.Register.Equals("COMRelativePath")) {
                                    // Adds this file's COM registration data under the XSLT folder
                                    // for the RegisterForCOM transform.
                                    this.AddCOMentry(fp, xslDirectory);
                                }
                            }
                            //
                            // finish calc external project references
                            //
                        }
                        //
						// create xml for project references
						//
                        if (referenceList.Count > 0) {
                            // Both texts are wrapped in a single ItemGroup that is opened here and
                            // closed after the loop.
                            xsltContentText = "  <ItemGroup>";
                            projectRefText = "  <ItemGroup>";
                            foreach (ReferenceProperties refPr in referenceList.Values) {
                                // Reference paths are written relative to the folder of the new
                                // .wixproj file, so the project stays valid when the tree is moved
                                // as a whole.
                                string relativeFolder = this.GetRelativeDirectory(Path.GetDirectoryName(wixProjectFullFilename), Path.GetDirectoryName(refPr.Include));
                                string res = this.emptyProjectRefWxs.Replace("$projectpath$", Path.Combine(relativeFolder, Path.GetFileName(refPr.Include)));
                                res = res.Replace("$projectname$", refPr.ProjectName);
                                res = res.Replace("$projectguid$", refPr.ProjectGuid);
                                res = res.Replace("$outputgroup$", refPr.OutputGroups);
                                if (!string.IsNullOrEmpty(projectRefText))
                                    res = "\r\n" + res;
                                projectRefText = projectRefText + res;

                                if (!String.IsNullOrEmpty(xsltContentText))
                                    res = "\r\n" + xsltContentText;
                                // The XML for each reference is built by CreateProjectOutputXml
                                // and appended as is, with no separator added here.
                                xsltContentText = xsltContentText + this.CreateProjectOutputXml(refPr, xslDirectory);
                            }
                            xsltContentText = xsltContentText + "\r\n  </ItemGroup>";
                            projectRefText = projectRefText + "\r\n  </ItemGroup>";
                        }
                        //
						// end - create xml for project references
						//
                    }
                    // The fill order below does not matter as long as no inserted value contains
                    // another placeholder that is replaced later.
                    content = content.Replace("$wixversion$", WixFiles.WixShortVersion);
                    // Each run gets a new project GUID in uppercase braced form, so regenerating
                    // the project changes its identity.
                    content = content.Replace("$projectguid$", Guid.NewGuid().ToString("B").ToUpperInvariant());
                    content = content.Replace("$projectname$", this.projectName);
                    content = content.Replace("$bootstrapperfiles$", bootstrapperItemGroupFiles);
                    content = content.Replace("$generatebootstrapper$", generateBootstrapperText);
                    // When a bootstrapper output name was found it replaces the project output
                    // name as the build output name.
                    if (string.IsNullOrEmpty(bootstrapperOutputName))
                        content = content.Replace("$outputname$", projectOutputName);
                    else
                        content = content.Replace("$outputname$", bootstrapperOutputName);
                    if (this.projectType == "{06A35CCD-C46D-44D5-987B-CF40FF872267}") {
                        content = content.Replace("$outputtype$", "Module");
                        content = content.Replace("$wxsfilename$", "Module");
                    }
                    else {
                        content = content.Replace("$outputtype$", "Package");
                        content = content.Replace("$wxsfilename$", "Product");
                    }
                    // Harvesting is switched on only when at least one project reference was
                    // collected.
                    if (referenceList.Count > 0)
                        content = content.Replace("$enableharvesting$", "True");
                    else
                        content = content.Replace("$enableharvesting$", "False");
                    content = content.Replace("$configs$", configurations);
                    content = content.Replace("$iissupport$", this.GetIISExtensionSupportText());
                    content = content.Replace("$projectrefs$", projectRefText);
                    content = content.Replace("$xsltcontent$", xsltContentText);
                    content = content.Replace("$activeconfigname$", activeConfigName);
                    content = content.Replace("$activeplatform$", activePlatform);
                    // These names must match the files written into the XSLT folder at the start
                    // of the method.
                    content = content.Replace("$XSLTDir$", "XSLT");
                    content = content.Replace("$XslProjectOutput$", "XslProjectOutput.xslt");
                    content = content.Replace("$XslFile$", "XslFile.xslt");
                    content = content.Replace("$XslRegisterForCOM$", "XslRegisterForCOM.xslt");
                    content = content.Replace("$XmlRegisterForCOM$", "RegisterForCOM.xml");
                    content = content.Replace("$TxtReadMe$", "readme.txt");
                    this.CreateFileFromTemplate(wixProjectFullFilename, content);
                }
                finally {
                    // Removing the first value each time empties the list while disposing every
                    // reference.
                    while (referenceList.Count > 0) {
                        ReferenceProperties refPr = referenceList.Values[0];
                        referenceList.Remove(refPr.ProjectName);
                        refPr.Dispose();
                    }
                    // wxsContent is disposed and set to null even when saving fails. A second call
                    // therefore skips all work and returns an empty string instead of writing the
                    // project again.
                    this.wxsContent.Dispose();
                    this.wxsContent = null;
                }
                return wixProjectFullFilename;
            }
            return string.Empty;
        }
    }
}
