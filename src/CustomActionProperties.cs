/*
 * Holds one custom action of the setup project as text plus one flag. Strings start empty rather
 * than null, so readers can compare or concatenate them without checks, and nothing here validates
 * Condition, Arguments or EntryPoint.
 */
using System;

namespace ObroVik.Installer {
    internal class CustomActionProperties : IDisposable {
        public string Id { get; set; } = string.Empty;
        public string Name { get; set; } = string.Empty;
        public string Condition { get; set; } = string.Empty;
        public string Object { get; set; } = string.Empty;
        public string FileType { get; set; } = string.Empty;
        public string InstallAction { get; set; } = string.Empty;
        public string Arguments { get; set; } = string.Empty;
        public string EntryPoint { get; set; } = string.Empty;
        /// <summary>
        /// Kept as text, not a number, so any numeric ordering of actions needs a parse first.
        /// </summary>
        public string Sequence { get; set; } = string.Empty;
        public string Identifier { get; set; } = string.Empty;
        public bool InstallerClass { get; set; }
        public string CustomActionData { get; set; } = string.Empty;

        public void Dispose() {
        }
    }
}
