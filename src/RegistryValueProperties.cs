/*
 * Holds one registry value as text (name, condition, type and data) plus the Transitive flag.
 */
using System;

namespace ObroVik.Installer {
    internal class RegistryValueProperties : IDisposable {
        public string Name { get; set; } = string.Empty;
        public string Condition { get; set; } = string.Empty;
        public bool Transitive { get; set; }
        public string ValueType { get; set; } = string.Empty;
        public string Value { get; set; } = string.Empty;

        public void Dispose() {
        }
    }
}
