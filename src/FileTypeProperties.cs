/*
 * Describes one file type: its name, extension, MIME type, icon reference and verbs, with the icon
 * index kept as text.
 */
using System;
using System.Collections.Generic;

namespace ObroVik.Installer {
    internal class FileTypeProperties : IDisposable {
        /// <summary>
        /// Created with the object and exposed only through a getter, so VerbList is never null and
        /// callers can add verbs but never replace the list.
        /// </summary>
        private List<VerbProperties> _verbList = new List<VerbProperties>();

        public string Name { get; set; } = string.Empty;
        public string Description { get; set; } = string.Empty;
        public string Extension { get; set; } = string.Empty;
        public string MIME { get; set; } = string.Empty;
        public string IconFileId { get; set; } = string.Empty;
        public string IconIndex { get; set; } = string.Empty;
        public string IconId { get; set; } = string.Empty;
        public List<VerbProperties> VerbList {
            get { return _verbList; }
        }

        public void Dispose() {
        }
    }
}
