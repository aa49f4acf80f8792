/*
 * Holds one launch condition with its message, install URL and framework requirement.
 * FrameworkVersion and ShortFrameworkVersion are separate strings, and nothing here keeps them
 * consistent.
 */
using System;

namespace ObroVik.Installer {
    internal class LaunchConditionProperties : IDisposable {
        public string Id { get; set; } = string.Empty;
        public string Name { get; set; } = string.Empty;
        public string Condition { get; set; } = string.Empty;
        public string FrameworkVersion { get; set; } = string.Empty;
        public string ShortFrameworkVersion { get; set; } = string.Empty;
        public string FrameworkProfile { get; set; } = string.Empty;
        public string Message { get; set; } = string.Empty;
        public string InstallUrl { get; set; } = string.Empty;
        public bool AllowLaterVersions { get; set; }

        public void Dispose() {
        }
    }
}
