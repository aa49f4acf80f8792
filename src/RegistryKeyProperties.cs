/*
 * Holds one registry key with its condition and flags; a value belongs to the key by being added
 * to ValueList.
 */
using System;
using System.Collections.Generic;

namespace ObroVik.Installer {
    internal class RegistryKeyProperties : IDisposable {
        /// <summary>
        /// Created with the key and read-only through ValueList, so the list is never null and can
        /// only be filled, never swapped.
        /// </summary>
        private List<RegistryValueProperties> _valueList = new List<RegistryValueProperties>();

        public string Name { get; set; } = string.Empty;
        public string RootKeyName { get; set; } = string.Empty;
        public string Condition { get; set; } = string.Empty;
        public bool AlwaysCreate { get; set; }
        public bool DeleteAtUninstall { get; set; }
        public bool Transitive { get; set; }
        public List<RegistryValueProperties> ValueList {
            get { return _valueList; }
        }

        public void Dispose() {
        }
    }
}
