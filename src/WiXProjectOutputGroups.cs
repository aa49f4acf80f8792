namespace ObroVik.Installer {
    /// <summary>
    /// The names are written verbatim into the .wixproj and the .wxs, so they are WiX's own
    /// project output group names. All stands for any group WiX does not know.
    /// </summary>
    internal enum WiXProjectOutputGroups {
        All,
        Binaries,
        Content,
        Documents,
        Satellites,
        Sources,
        Symbols
    }
}
