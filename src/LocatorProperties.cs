/*
 * Every kind of search shares this one class, so any field a search never sets keeps its
 * empty-string default. Only Type is fixed when the object is created; everything else is filled
 * in afterwards.
 */
using System;

namespace ObroVik.Installer {
    /// <summary>
    /// One search of the setup project. Type is the braced GUID that names the kind of search.
    /// </summary>
    internal class LocatorProperties : IDisposable {
        /// <summary>
        /// This is the only constructor, so every locator gets its Type at creation; the value is
        /// stored unchecked, null included.
        /// </summary>
        public LocatorProperties(string locatorType) {
            Type = locatorType;
        }

        /// <summary>
        /// The setter is private, so Type cannot change after construction, unlike every other
        /// member.
        /// </summary>
        public string Type { get; private set; }
        public string Id { get; set; } = string.Empty;
        public string Name { get; set; } = string.Empty;
        public string Property { get; set; } = string.Empty;
        public string ComponentId { get; set; } = string.Empty;
        public string Root { get; set; } = string.Empty;
        public string RegKey { get; set; } = string.Empty;
        public string Value { get; set; } = string.Empty;
        public string Folder { get; set; } = string.Empty;
        public string Depth { get; set; } = string.Empty;
        public string FileName { get; set; } = string.Empty;
        public string MinVesion { get; set; } = string.Empty;
        public string MaxVersion { get; set; } = string.Empty;
        /// <summary>
        /// Size, date and version bounds are plain strings, so no range check ties each Min to its
        /// Max.
        /// </summary>
        public string MinSize { get; set; } = string.Empty;
        public string MaxSize { get; set; } = string.Empty;
        public string MinDate { get; set; } = string.Empty;
        public string MaxDate { get; set; } = string.Empty;
        public string Languages { get; set; } = string.Empty;

        public void Dispose() {
        }
    }
}
