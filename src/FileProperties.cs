/*
 * Holds what is known about one file or project output as settable state, with no logic of its
 * own. Strings start empty and flags false, while Owner, Dependencies, FileTypes, IconResources
 * and BinaryElement have no initializer and stay null until assigned, so code walking them must
 * check for null first. Owner and Dependencies hold references to other FileProperties, so
 * instances form a graph rather than a flat list. ProjectOutputGroupValue starts at the zero value
 * of WiXProjectOutputGroups.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace ObroVik.Installer {
    /// <summary>
    /// One file or project output of the setup project, keyed in fileList by Id. SourcePath is a
    /// field because it is passed by ref. The member System hides the namespace inside this class.
    /// </summary>
    internal class FileProperties : IDisposable {
        public string SourcePath = string.Empty;

        public string Id { get; set; } = string.Empty;
        public string TargetName { get; set; } = string.Empty;
        public string FileType { get; set; } = string.Empty;
        public string Tag { get; set; } = string.Empty;
        public string Folder { get; set; } = string.Empty;
        public string FolderProperty { get; set; } = string.Empty;
        public string Condition { get; set; } = string.Empty;
        public bool Transitive { get; set; }
        public bool Vital { get; set; }
        public bool ReadOnly { get; set; }
        public bool Hidden { get; set; }
        public bool System { get; set; }
        public bool Permanent { get; set; }
        public bool SharedLegacy { get; set; }
        public string PackageAs { get; set; } = string.Empty;
        public string Register { get; set; } = string.Empty;
        public string AssemblyRegister { get; set; } = string.Empty;
        public string ProjectOutputGroupRegister { get; set; } = string.Empty;
        public bool AssemblyIsInGAC { get; set; }
        public string AssemblyDisplayName { get; set; } = string.Empty;
        public bool Exclude { get; set; }
        public bool IsDependency { get; set; }
        public string IsolateTo { get; set; } = string.Empty;
        public string ProjectOutputConfiguration { get; set; } = string.Empty;
        public string ProjectOutputGroupCanonicalName { get; set; } = string.Empty;
        public WiXProjectOutputGroups ProjectOutputGroupValue { get; set; }
        public string ProjectOutputGuid { get; set; } = string.Empty;
        public string ProjectOutputPath { get; set; } = string.Empty;
        public bool ShowKeyOutput { get; set; }
        public string ExcludeFilters { get; set; } = string.Empty;
        /// <summary>
        /// Independent of ProjectOutputName: setting either one leaves the other unchanged.
        /// </summary>
        public string ProjectOutputNameOriginal { get; set; } = string.Empty;
        public string ProjectOutputName { get; set; } = string.Empty;
        public string ProjectOutputTargetDir { get; set; } = string.Empty;
        public string SharedFileId { get; set; } = string.Empty;
        public bool IsInUserProfile { get; set; }
        public FileProperties Owner { get; set; }
        public List<FileProperties> Dependencies { get; set; }
        public List<FileTypeProperties> FileTypes { get; set; }
        /// <summary>
        /// Stays null until the first icon id is added; that is what creates IconResources.
        /// </summary>
        public List<int> IconResIds { get; set; }
        public IconExtractor IconResources { get; set; }
        public XmlElement BinaryElement { get; set; }

        /// <summary>
        /// The body is empty, so disposing leaves every member, IconResources and BinaryElement
        /// included, exactly as it was.
        /// </summary>
        public void Dispose() {
        }
    }
}
