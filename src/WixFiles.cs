using System;
using System.Diagnostics;
using System.IO;
using System.Xml;
using Microsoft.Win32;

namespace ObroVik.Installer {
    /// <summary>
    /// Holds the generated WiX source and tells whether a usable WiX 3 toolset is installed.
    /// </summary>
    internal class WixFiles : IDisposable {
        public const string WixNamespaceUri_V3 = "http://schemas.microsoft.com/wix/2006/wi";
        public const string WixNamespaceUri = WixNamespaceUri_V3;

        private XmlDocument _wxsDocument = new XmlDocument();
        private XmlNamespaceManager _wxsNsmgr;

        public WixFiles(string wxsText) {
            _wxsDocument.LoadXml(wxsText);
            // The manager shares the document's NameTable, so it stays valid after LoadXml.
            _wxsNsmgr = new XmlNamespaceManager(_wxsDocument.NameTable);
            _wxsNsmgr.AddNamespace("wix", WixNamespaceUri);
            _wxsNsmgr.AddNamespace("iis", "http://schemas.microsoft.com/wix/IIsExtension");
        }

        public XmlDocument WxsDocument {
            get { return _wxsDocument; }
        }

        public XmlNamespaceManager WxsNsmgr {
            get { return _wxsNsmgr; }
        }

        /// <summary>
        /// Writes the document indented, in the UTF-8 of its declaration.
        /// </summary>
        public void SaveAs(string fileName) {
            _wxsDocument.Save(fileName);
        }

        public void Dispose() {
        }

        #region Toolset checks

        /// <summary>
        /// Finds the folder that holds candle.exe: %WIX%bin, %WIX% itself (the layout of the NuGet
        /// package's tools folder), else the newest InstallRoot under the WiX registry key. The
        /// version is the file version of candle.exe, or the registry key name if that is unreadable.
        /// </summary>
        private static string FindWix(out Version version) {
            version = null;
            string binFolder = null;
            string wix = Environment.GetEnvironmentVariable("WIX");
            if (!string.IsNullOrEmpty(wix)) {
                if (File.Exists(Path.Combine(wix, "bin", "candle.exe")))
                    binFolder = Path.Combine(wix, "bin");
                else if (File.Exists(Path.Combine(wix, "candle.exe")))
                    binFolder = wix;
            }
            if (binFolder == null) {
                using (RegistryKey wixKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows Installer XML")) {
                    if (wixKey != null) {
                        foreach (string name in wixKey.GetSubKeyNames()) {
                            using (RegistryKey key = wixKey.OpenSubKey(name)) {
                                string installRoot = key.GetValue("InstallRoot") as string;
                                Version keyVersion;
                                if (Version.TryParse(name, out keyVersion) && (version == null || keyVersion > version)
                                    && !string.IsNullOrEmpty(installRoot) && File.Exists(Path.Combine(installRoot, "candle.exe"))) {
                                    version = keyVersion;
                                    binFolder = installRoot;
                                }
                            }
                        }
                    }
                }
            }
            if (binFolder != null) {
                FileVersionInfo info = FileVersionInfo.GetVersionInfo(Path.Combine(binFolder, "candle.exe"));
                if (info.FileMajorPart > 0)
                    version = new Version(info.FileMajorPart, info.FileMinorPart);
            }
            return binFolder;
        }

        public static bool IsWixInstalled {
            get {
                Version version;
                return FindWix(out version) != null;
            }
        }

        /// <summary>
        /// True when WiX's project type is registered for Visual Studio major version
        /// dteMajorVersion. An unknown version (0) only asks for the toolset.
        /// </summary>
        public static bool IsWixVSPackageInstalled(int dteMajorVersion) {
            if (dteMajorVersion <= 0)
                return IsWixInstalled;
            string projectType = @"\Projects\{930C7802-8A8C-48F9-8165-68863BCCD9DD}";
            using (RegistryKey machineKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\VisualStudio\" + dteMajorVersion + ".0" + projectType))
            using (RegistryKey userKey = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\VisualStudio\" + dteMajorVersion + ".0_Config" + projectType)) {
                return machineKey != null || userKey != null;
            }
        }

        /// <summary>
        /// WiX 3.6 or a later 3.x.
        /// </summary>
        public static bool IsWixSupportedVersion {
            get {
                Version version;
                FindWix(out version);
                return version != null && version.Major == 3 && version.Minor >= 6;
            }
        }

        /// <summary>
        /// "Major.Minor" of the installed toolset, "3.6" if it is not found.
        /// </summary>
        public static string WixShortVersion {
            get {
                Version version;
                FindWix(out version);
                return version == null ? "3.6" : version.Major + "." + version.Minor;
            }
        }

        /// <summary>
        /// wix.xsd lies in the doc folder under the tools folder or beside it.
        /// </summary>
        public static bool CheckForXsd() {
            Version version;
            string binFolder = FindWix(out version);
            if (binFolder == null)
                return false;
            string parent = Path.GetDirectoryName(binFolder.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar));
            return File.Exists(Path.Combine(binFolder, "doc", "wix.xsd"))
                || (parent != null && File.Exists(Path.Combine(parent, "doc", "wix.xsd")));
        }

        #endregion
    }
}
