/*
 * Carries one verb's four string settings, each starting empty rather than null; Dispose does
 * nothing.
 */
using System;

namespace ObroVik.Installer {
    internal class VerbProperties : IDisposable {
        public string Command { get; set; } = string.Empty;
        public string Verb { get; set; } = string.Empty;
        public string Argument { get; set; } = string.Empty;
        public string Order { get; set; } = string.Empty;

        public void Dispose() {
        }
    }
}
