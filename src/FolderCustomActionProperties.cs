/*
 * Holds one folder custom action as text plus IsRetargetable. An unset Sequence or
 * BeforeActionName reads as an empty string, not null.
 */
using System;

namespace ObroVik.Installer {
    internal class FolderCustomActionProperties : IDisposable {
        public string Id { get; set; } = string.Empty;
        public string Execute { get; set; } = string.Empty;
        public string Condition { get; set; } = string.Empty;
        public string BinaryKey { get; set; } = string.Empty;
        public string DllEntry { get; set; } = string.Empty;
        public string Property { get; set; } = string.Empty;
        public string Value { get; set; } = string.Empty;
        public string BeforeActionName { get; set; } = string.Empty;
        /// <summary>
        /// Text, not a number, so ordering by it needs a parse first.
        /// </summary>
        public string Sequence { get; set; } = string.Empty;
        public bool IsRetargetable { get; set; }
        public string DisplayName { get; set; } = string.Empty;

        public void Dispose() {
        }
    }
}
