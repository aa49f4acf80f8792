using System;

namespace ObroVik.Installer {
    /// <summary>
    /// A project referenced by the WiX project, through one of its project-output files.
    /// </summary>
    internal class ReferenceProperties : IDisposable {
        public FileProperties fileRef;

        public ReferenceProperties(FileProperties fp) {
            fileRef = fp;
        }

        public string ProjectName { get; set; } = string.Empty;
        public string Include { get; set; } = string.Empty;
        public string ProjectGuid { get; set; } = string.Empty;
        /// <summary>
        /// WiXProjectOutputGroups names joined with ';', e.g. "Binaries;Content".
        /// </summary>
        public string OutputGroups { get; set; } = string.Empty;

        public void Dispose() {
        }
    }
}
