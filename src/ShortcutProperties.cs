/*
 * Carries one shortcut's settings as settable values: every string starts empty rather than null
 * and Transitive starts false, so code reading the strings needs no null check. Dispose does
 * nothing, so a using block around one only bounds its scope.
 */
using System;

namespace ObroVik.Installer {
    internal class ShortcutProperties : IDisposable {
        public string Id { get; set; } = string.Empty;
        public string Folder { get; set; } = string.Empty;
        public string FolderProperty { get; set; } = string.Empty;
        public string Name { get; set; } = string.Empty;
        public string Arguments { get; set; } = string.Empty;
        public string Description { get; set; } = string.Empty;
        public string ShowCmd { get; set; } = string.Empty;
        public bool Transitive { get; set; }
        public string WorkingFolder { get; set; } = string.Empty;
        public string WorkingFolderProperty { get; set; } = string.Empty;
        public string TargetFileId { get; set; } = string.Empty;
        public string TargetFolderId { get; set; } = string.Empty;
        public FileProperties Icon { get; set; }

        public void Dispose() {
        }
    }
}
