/*
 * Carries the build settings of one setup configuration as plain settable state, with no logic of
 * its own, so each string starts empty and each flag false until a reader fills it in. Sizes,
 * compression, file paths and URLs stay as the text they were read as, and any numeric or address
 * meaning is left to the code that consumes them. Prerequisites is a non-generic SortedList, so
 * its entries come back ordered by key and adding the same key twice throws ArgumentException.
 */
using System;
using System.Collections;

namespace ObroVik.Installer {
    internal class ConfigProperties : IDisposable {
        public string Name { get; set; } = string.Empty;
        public string DisplayName { get; set; } = string.Empty;
        public bool IsDebugOnly { get; set; }
        public bool IsReleaseOnly { get; set; }
        public string OutputFilename { get; set; } = string.Empty;
        public string PackageFilesAs { get; set; } = string.Empty;
        public string PackageFileSize { get; set; } = string.Empty;
        public string CabType { get; set; } = string.Empty;
        public string Compression { get; set; } = string.Empty;
        public bool SignOutput { get; set; }
        public string CertificateFile { get; set; } = string.Empty;
        public string PrivateKeyFile { get; set; } = string.Empty;
        public string TimeStampServer { get; set; } = string.Empty;
        public string InstallerBootstrapper { get; set; } = string.Empty;
        public bool BootstrapperEnabled { get; set; }
        public bool BootstrapperPromptEnabled { get; set; }
        public string BootstrapperPrerequisitesLocation { get; set; } = string.Empty;
        public string BootstrapperUrl { get; set; } = string.Empty;
        public string BootstrapperComponentsUrl { get; set; } = string.Empty;
        /// <summary>
        /// Prerequisite name to product code; null until the configuration lists an item.
        /// </summary>
        public SortedList Prerequisites { get; set; }

        /// <summary>
        /// The body is empty: the object holds only strings, flags and a SortedList, so disposing
        /// it frees nothing and leaves every property readable.
        /// </summary>
        public void Dispose() {
        }
    }
}
