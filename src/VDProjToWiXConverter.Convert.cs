/*
 * Turns a brace-structured deployment project text file into WiX output in fixed stages. Convert
 * first clears earlier state, then loads the file's lines into vdProjContent. CreateXmlContent
 * rewrites those lines as an XmlDocument tree, ParseXmlContent walks that tree, and
 * CreateWixProject produces the returned text. Collected items live in lists that
 * ClearInternalData empties and disposes, both before each conversion and on Dispose. The other
 * helpers normalize values and GUID-style identifiers, pick dialog resource text by language
 * string, map folder identifiers to display names, insert nodes into the WiX document at chosen
 * places, and tell whether a folder lies under a user-profile location.
 */
namespace ObroVik.Installer {
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Reflection;
    using System.Resources;
    using System.Text;
    using System.Xml;

    // ReSharper disable InconsistentNaming

    /// <summary>
    /// Provides the ability to convert old deployment project (.vdproj) to WiX project files (.wixproj).
    /// </summary>
    internal partial class VDProjToWiXConverter : IDisposable {
        #region Private fields

        /// <summary>
        /// Set by the first Dispose call, so a later Dispose or the finalizer skips the cleanup.
        /// </summary>
        private bool _isDisposed;

        private string managedRuntimeVersion = string.Empty;
        /// <summary>
        /// Convert(string) assigns this and ClearInternalData empties it. After a conversion it
        /// keeps the last converted path until the next clearing.
        /// </summary>
        private string _vdProjFilePath = string.Empty;
        private string _projectOutputName = string.Empty;

        /// <summary>
        /// Raw lines of the project file in file order. CreateXmlContent reads them by index and
        /// always looks one line ahead of its current position.
        /// </summary>
        private List<string> vdProjContent = new List<string>();

        /// <summary>
        /// Stack of ancestor elements used while one section of the XML tree is built. The top of
        /// the stack is index 0; see PushElement and PopElement.
        /// </summary>
        private List<XmlElement> parentStack = new List<XmlElement>();

        private string projectName = string.Empty;
        private string languageId = string.Empty;
        private string codePage = string.Empty;
        private string uiLanguageId = string.Empty;
        private string bootstrapperLanguageId = string.Empty;
        private string projectType = string.Empty;
        private string productName = string.Empty;
        private string productCode = string.Empty;
        private string packageCode = string.Empty;
        private string upgradeCode = string.Empty;
        private string restartWWWService = string.Empty;
        private string removePreviousVersions = string.Empty;
        private string detectNewerInstalledVersion = string.Empty;
        private string installScope = string.Empty;
        private string productVersion = string.Empty;
        private string manufacturer = string.Empty;
        private string arpHelpTelephone = string.Empty;
        private string arpHelpLink = string.Empty;
        private string title = string.Empty;
        private string runPostBuildEvent = string.Empty;
        private string subject = string.Empty;
        private string arpContact = string.Empty;
        private string keywords = string.Empty;
        private string arpComments = string.Empty;
        private string arpUrlInfoAbout = string.Empty;
        private string arpProductIcon = string.Empty;
        private string searchPath = string.Empty;
        private string arpIconIndex = string.Empty;
        private string useSystemSearchPath = string.Empty;
        private string targetPlatform = string.Empty;
        private string preBuildEvent = string.Empty;
        private string postBuildEvent = string.Empty;
        private string moduleSignature = string.Empty;
        private string aspNetVersion = string.Empty;
        private string targetDirDefaultLocation = string.Empty;

        /// <summary>
        /// These sorted lists are keyed by the config Name, the file Id, the shortcut Id and the
        /// custom action Id. ClearInternalData removes each entry through that same property, so an
        /// entry whose key differs from it would never be removed and the clearing loop would not
        /// end.
        /// </summary>
        private SortedList<string, ConfigProperties> configList = new SortedList<string, ConfigProperties>();
        private SortedList<string, FileProperties> fileList = new SortedList<string, FileProperties>();
        private SortedList<string, ShortcutProperties> shortcutList = new SortedList<string, ShortcutProperties>();
        private List<RegistryKeyProperties> registryKeyList = new List<RegistryKeyProperties>();
        private List<LocatorProperties> locatorList = new List<LocatorProperties>();
        private List<LaunchConditionProperties> launchConditionList = new List<LaunchConditionProperties>();
        private SortedList<string, CustomActionProperties> customActionList = new SortedList<string, CustomActionProperties>();
        private List<FolderCustomActionProperties> folderCustomActionList = new List<FolderCustomActionProperties>();

        /// <summary>
        /// Product template with three numbered placeholders: {0} for the Product Id, {1} for the
        /// UpgradeCode and {2} for the text before "Installation [1]" in the DiskPrompt property.
        /// The other attributes start with fixed default values.
        /// </summary>
        private readonly string emptyWxs = "<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n<Wix xmlns=\"http://schemas.microsoft.com/wix/2006/wi\" >\r\n  <Product Id=\"{0}\" Name=\"Product Name\" Language=\"1033\" Version=\"1.0.0.0\" Manufacturer=\"Default Company\" UpgradeCode=\"{1}\" Codepage=\"1252\">\r\n    <Package/>\r\n    <Media Id=\"1\" Cabinet=\"product.cab\" EmbedCab=\"yes\" DiskPrompt=\"CD-ROM #1\"/>\r\n    <Property Id='DiskPrompt' Value=\"{2} Installation [1]\" />\r\n  </Product>\r\n</Wix>";
        /// <summary>
        /// Merge module counterpart of the product template, with only {0} for the Module Id.
        /// </summary>
        private readonly string emptyModuleWxs = "<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n<Wix xmlns=\"http://schemas.microsoft.com/wix/2006/wi\" >\r\n  <Module Id=\"{0}\" Language=\"1033\" Version=\"1.0.0.0\" Codepage=\"1252\">\r\n    <Package/>\r\n  </Module>\r\n</Wix>";

        /// <summary>
        /// This template and the ones below use $token$ markers such as $name$ and $platform$
        /// instead of numbered placeholders. Each Condition ties the block to one configuration and
        /// platform pair.
        /// </summary>
        private readonly string emptyConfigWxs = "    <PropertyGroup Condition=\" '$(Configuration)|$(Platform)' == '$name$|$platform$' \">\r\n    <OutputPath>bin\\$(Configuration)\\</OutputPath>\r\n    <DefineConstants/>\r\n    <SuppressSpecificWarnings>1076</SuppressSpecificWarnings>\r\n    </PropertyGroup>";
        private readonly string emptyPrerequisiteWxs = "<ItemGroup Condition=\" '$(Configuration)|$(Platform)' == '$name$|$platform$' \">\r\n      <!-- Add bootstrapper items here -->\r\n      $prerequisites$\r\n    </ItemGroup>";
        private readonly string emptyProjectRefWxs = "    <ProjectReference Include=\"$projectpath$\">\r\n      <Name>$projectname$</Name>\r\n      <Project>$projectguid$</Project>\r\n      <Private>True</Private>\r\n      <DoNotHarvest/>\r\n      <RefProjectOutputGroups>$outputgroup$</RefProjectOutputGroups>\r\n      <RefTargetDir>INSTALLDIR</RefTargetDir>\r\n    </ProjectReference>";
        /// <summary>
        /// $applicationurl$, $componentsurl$ and $bootstrapperculture$ sit outside any quotes, in
        /// the places where a whole attribute goes, while the other tokens sit inside quoted
        /// attribute values.
        /// </summary>
        private readonly string generateBootstrapperTaskText = "<GenerateBootstrapper ApplicationFile=\"$(TargetFileName)\" ApplicationName=\"$applicationname$\" $applicationurl$ BootstrapperItems=\"@(BootstrapperFile)\" ComponentsLocation=\"$componentslocation$\" CopyComponents=\"$copycomponents$\" $componentsurl$ OutputPath=\"$(OutputPath)\" Path=\"$bootstrapperpath$\" ApplicationRequiresElevation=\"$requireselevation$\" $bootstrapperculture$ Condition=\" '$(Configuration)|$(Platform)' == '$name$|$platform$' \" />";
        #endregion

        #region Constructors & the Destructor

        /// <summary>
        /// Initializes a new instance of the <see cref="VDProjToWiXConverter"/> class.
        /// </summary>
		public VDProjToWiXConverter()
			: base() {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="VDProjToWiXConverter"/> class using name of the file.
        /// </summary>
        /// <param name="fileName">The name of the file.</param>
		public VDProjToWiXConverter(string fileName)
			: this() {
            // The output name is the file name without its extension, so "Setup1.vdproj" gives
            // "Setup1".
            _vdProjFilePath = fileName;
            _projectOutputName = Path.GetFileNameWithoutExtension(fileName);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="VDProjToWiXConverter"/> class using name of the file and project output name.
        /// </summary>
        /// <param name="fileName">The name of the file.</param>
        /// <param name="projectOutputName">The output name of the project.</param>
		public VDProjToWiXConverter(string fileName, string projectOutputName)
			: this() {
            _vdProjFilePath = fileName;
            _projectOutputName = projectOutputName;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="VDProjToWiXConverter"/> class using name of the file, project output name, solution projects list and DTE major version.
        /// </summary>
        /// <param name="fileName">The name of the file.</param>
        /// <param name="projectOutputName">The output name of the project.</param>
        /// <param name="solutionProjects">The solution projects list.</param>
        /// <param name="dteMajorVersion">The major version of the DTE (Development Tools Environment).</param>
        public VDProjToWiXConverter(string fileName, string projectOutputName, SortedList solutionProjects, int dteMajorVersion)
            : this() {
            _vdProjFilePath = fileName;
            _projectOutputName = projectOutputName;
            _solutionProjects = solutionProjects;
            this._dteMajorVersion = dteMajorVersion;
        }
        #endregion

        #region IDisposable

        /// <summary>
        /// Released unmanaged resources and performs other cleanup operations before the <see cref="VDProjToWiXConverter"/> is reclaimed by garbage collection.
        /// </summary>
        ~VDProjToWiXConverter() {
            // The finalizer goes through the same Dispose, and the _isDisposed flag keeps the
            // cleanup from running twice.
            Dispose();
        }

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose() {
            // Repeat calls skip the cleanup, but GC.SuppressFinalize still runs on each call.
            if (!this._isDisposed) {
                this._isDisposed = true;
                this._vdProjFilePath = string.Empty;

                // Every collected list is emptied here and its items are disposed, nested items
                // first.
                ClearInternalData();
            }
            GC.SuppressFinalize(this);
        }

        #endregion

        /// <summary>
        /// Returns the directory of the processed project file.
        /// </summary>
        /// <value>Returns the directory of the processed project file.</value>
        public string WiXProjectDirectory {
            get { 
                // Directory part of the stored path, so "C:\Work\Setup1.vdproj" gives "C:\Work".
                return Path.GetDirectoryName(this._vdProjFilePath); 
            }
        }

        /// <summary>
        /// Converts the processed file to OpenWix source files.
        /// </summary>
        /// <returns></returns>
        public string Convert() {
            // Passes the stored path. Convert(string) clears the field first, but the argument
            // already holds the value, so the path survives.
            return Convert(_vdProjFilePath);
        }

        /// <summary>
        /// Converts the specified file to OpenWix source files.
        /// </summary>
        /// <param name="fileName">The name of the file.</param>
        /// <returns></returns>
        public string Convert(string fileName) {
            // Clearing has to come first because it also empties _vdProjFilePath. The path is
            // assigned only after it.
            this.ClearInternalData();
            this._vdProjFilePath = fileName;
            this.supportManagedCustomActions = false;

            // For a missing file the method returns an empty string, and the state stays cleared.
            if (File.Exists(this._vdProjFilePath)) {
                string[] lines = File.ReadAllLines(this._vdProjFilePath);
                this.vdProjContent.AddRange(lines);
                // The order is required: the tree must exist before ParseXmlContent walks it, and
                // CreateWixProject reads what parsing collected.
                this.CreateXmlContent();
                this.ParseXmlContent();
                return this.CreateWixProject();
            }
            return string.Empty;
        }

        private void ClearInternalData() {
            vdProjContent.Clear();
            this._vdProjFilePath = string.Empty;
            #region Clear ConfigList
            // Each loop takes the first entry, removes it and disposes it, repeating until the
            // collection is empty. The sorted lists are removed by key, which must match the
            // item's Name or Id.
            while (configList.Count > 0) {
                ConfigProperties cfg = configList.Values[0];
                configList.Remove(cfg.Name);
                if (cfg.Prerequisites != null) {
                    cfg.Prerequisites.Clear();
                }
                cfg.Dispose();
            }
            #endregion
            #region Clear FileList
            // A file owns nested data. Its dependency and icon id lists are cleared, each file
            // type's verbs are disposed before the type itself, and the icon resources are
            // disposed before the file.
            while (fileList.Count > 0) {
                FileProperties file = fileList.Values[0];
                fileList.Remove(file.Id);
                if (file.Dependencies != null) {
                    file.Dependencies.Clear();
                }
                if (file.FileTypes != null) {
                    while (file.FileTypes.Count > 0) {
                        FileTypeProperties fileType = file.FileTypes[0];
                        file.FileTypes.Remove(fileType);
                        while (fileType.VerbList.Count > 0) {
                            VerbProperties verb = fileType.VerbList[0];
                            fileType.VerbList.Remove(verb);
                            verb.Dispose();
                        }
                        fileType.Dispose();
                    }
                }
                if (file.IconResIds != null) {
                    file.IconResIds.Clear();
                }
                if (file.IconResources != null) {
                    file.IconResources.Dispose();
                }
                file.Dispose();
            }
            #endregion
            #region Clear ShortcutList
            while (shortcutList.Count > 0) {
                ShortcutProperties shortcut = shortcutList.Values[0];
                shortcutList.Remove(shortcut.Id);
                shortcut.Dispose();
            }
            #endregion
            #region Clear RegistryKeyList
            while (registryKeyList.Count > 0) {
                RegistryKeyProperties regKey = registryKeyList[0];
                registryKeyList.Remove(regKey);
                // Registry values are disposed before the key that holds them.
                while (regKey.ValueList.Count > 0) {
                    RegistryValueProperties v = regKey.ValueList[0];
                    regKey.ValueList.Remove(v);
                    v.Dispose();
                }
                regKey.Dispose();
            }
            #endregion
            #region Clear LocatorList
            while (locatorList.Count > 0) {
                LocatorProperties locator = locatorList[0];
                locatorList.Remove(locator);
                locator.Dispose();
            }
            #endregion
            #region Clear LaunchConditionList
            while (launchConditionList.Count > 0) {
                LaunchConditionProperties lc = launchConditionList[0];
                launchConditionList.Remove(lc);
                lc.Dispose();
            }
            #endregion
            #region Clear CustomActionList
            while (customActionList.Count > 0) {
                CustomActionProperties ca = customActionList.Values[0];
                customActionList.Remove(ca.Id);
                ca.Dispose();
            }
            #endregion
            #region Clear FolderCustomActionList
            while (folderCustomActionList.Count > 0) {
                FolderCustomActionProperties fca = folderCustomActionList[0];
                folderCustomActionList.Remove(fca);
                fca.Dispose();
            }
            #endregion
        }

        private void ParseXmlContent() {
            // File system parsing runs before UI parsing, in this fixed order.
            ParseFileSystem();
            ParseUI();
        }

        private bool IsOpenElement(string str) {
            // Exact match only. Lines reach this check already trimmed, so a brace with spaces
            // around it still counts, but "{ x" does not.
            return !string.IsNullOrEmpty(str) && str.Equals("{");
        }

        private bool IsCloseElement(string str) {
            return !string.IsNullOrEmpty(str) && str.Equals("}");
        }

        /// <summary>
        /// Accepts "True" or "false" in any letter case. Text such as "1" or "yes" throws, so
        /// defaultValue is returned instead. A null value gives false rather than defaultValue,
        /// because Convert.ToBoolean treats null as false.
        /// </summary>
        private bool TryConvertToBoolean(string value, bool defaultValue) {
            try {
                return System.Convert.ToBoolean(value);
            }
            catch {
                return defaultValue;
            }
        }

        /// <summary>
        /// "42" gives 42. "abc" gives defaultValue, and so does "3000000000" because it overflows
        /// Int32. A null value gives 0 rather than defaultValue.
        /// </summary>
        private int TryConvertToInt(string value, int defaultValue) {
            try {
                return System.Convert.ToInt32(value);
            }
            catch {
                return defaultValue;
            }
        }

        /// <summary>
        /// Picks the user interface resource text for a language string. The fourteen listed values
        /// each get their own text; any other string, empty included, falls to the 0 variant. The
        /// three GetVsd methods list the same fourteen values, which keeps a language's resources
        /// matched across them.
        /// </summary>
        private string GetVsdUserInterface(string language) {
            switch(language)	{
                case "1028"	: return ObroVik.Installer.Resources.Trial.ResData.UserInterface1028;
                case "1029"	: return ObroVik.Installer.Resources.Trial.ResData.UserInterface1029;
                case "1031"	: return ObroVik.Installer.Resources.Trial.ResData.UserInterface1031;
                case "1033"	: return ObroVik.Installer.Resources.Trial.ResData.UserInterface1033;
                case "1036"	: return ObroVik.Installer.Resources.Trial.ResData.UserInterface1036;
                case "1040"	: return ObroVik.Installer.Resources.Trial.ResData.UserInterface1040;
                case "1041"	: return ObroVik.Installer.Resources.Trial.ResData.UserInterface1041;
                case "1042"	: return ObroVik.Installer.Resources.Trial.ResData.UserInterface1042;
                case "1045"	: return ObroVik.Installer.Resources.Trial.ResData.UserInterface1045;
                case "1046"	: return ObroVik.Installer.Resources.Trial.ResData.UserInterface1046;
                case "1049"	: return ObroVik.Installer.Resources.Trial.ResData.UserInterface1049;
                case "1055"	: return ObroVik.Installer.Resources.Trial.ResData.UserInterface1055;
                case "2052"	: return ObroVik.Installer.Resources.Trial.ResData.UserInterface2052;
                case "3082"	: return ObroVik.Installer.Resources.Trial.ResData.UserInterface3082;
                default		: return ObroVik.Installer.Resources.Trial.ResData.UserInterface0;
            }
        }

        /// <summary>
        /// Same language selection as GetVsdUserInterface, returning the base dialog resource text.
        /// </summary>
        private string GetVsdBaseDialog(string language) {
            switch(language)	{
                case "1028"	: return ObroVik.Installer.Resources.Trial.ResData.Base1028;
                case "1029"	: return ObroVik.Installer.Resources.Trial.ResData.Base1029;
                case "1031"	: return ObroVik.Installer.Resources.Trial.ResData.Base1031;
                case "1033"	: return ObroVik.Installer.Resources.Trial.ResData.Base1033;
                case "1036"	: return ObroVik.Installer.Resources.Trial.ResData.Base1036;
                case "1040"	: return ObroVik.Installer.Resources.Trial.ResData.Base1040;
                case "1041"	: return ObroVik.Installer.Resources.Trial.ResData.Base1041;
                case "1042"	: return ObroVik.Installer.Resources.Trial.ResData.Base1042;
                case "1045"	: return ObroVik.Installer.Resources.Trial.ResData.Base1045;
                case "1046"	: return ObroVik.Installer.Resources.Trial.ResData.Base1046;
                case "1049"	: return ObroVik.Installer.Resources.Trial.ResData.Base1049;
                case "1055"	: return ObroVik.Installer.Resources.Trial.ResData.Base1055;
                case "2052"	: return ObroVik.Installer.Resources.Trial.ResData.Base2052;
                case "3082"	: return ObroVik.Installer.Resources.Trial.ResData.Base3082;
                default		: return ObroVik.Installer.Resources.Trial.ResData.Base0;
            }
        }

        /// <summary>
        /// Same language selection again, returning the basic dialogs resource text.
        /// </summary>
        private string GetVsdBasicDialog(string language) {
            switch(language)	{
                case "1028"	: return ObroVik.Installer.Resources.Trial.ResData.BasicDialogs1028;
                case "1029"	: return ObroVik.Installer.Resources.Trial.ResData.BasicDialogs1029;
                case "1031"	: return ObroVik.Installer.Resources.Trial.ResData.BasicDialogs1031;
                case "1033"	: return ObroVik.Installer.Resources.Trial.ResData.BasicDialogs1033;
                case "1036"	: return ObroVik.Installer.Resources.Trial.ResData.BasicDialogs1036;
                case "1040"	: return ObroVik.Installer.Resources.Trial.ResData.BasicDialogs1040;
                case "1041"	: return ObroVik.Installer.Resources.Trial.ResData.BasicDialogs1041;
                case "1042"	: return ObroVik.Installer.Resources.Trial.ResData.BasicDialogs1042;
                case "1045"	: return ObroVik.Installer.Resources.Trial.ResData.BasicDialogs1045;
                case "1046"	: return ObroVik.Installer.Resources.Trial.ResData.BasicDialogs1046;
                case "1049"	: return ObroVik.Installer.Resources.Trial.ResData.BasicDialogs1049;
                case "1055"	: return ObroVik.Installer.Resources.Trial.ResData.BasicDialogs1055;
                case "2052"	: return ObroVik.Installer.Resources.Trial.ResData.BasicDialogs2052;
                case "3082"	: return ObroVik.Installer.Resources.Trial.ResData.BasicDialogs3082;
                default		: return ObroVik.Installer.Resources.Trial.ResData.BasicDialogs0;
            }
        }

        private bool TryParse(string input, out Guid result) {
            // Accepts exactly 32 hex digits with no hyphens or braces. Any other length returns
            // false with Guid.Empty, and a null input throws.
            if (input.Length == 32) {
                try {
                    string pair;
                    int k= 0;
                    byte[] bytes = new byte[16];
                    // Each pair of digits becomes one byte, in input order, so 32 digits fill the
                    // 16 bytes exactly.
                    for (int i = 0; i < input.Length; i += 2) {
                        pair = input.Substring(i, 2);
                        bytes[k++] = byte.Parse(pair, NumberStyles.AllowHexSpecifier);
                    }
                    // The Guid(byte[]) constructor reads the first three groups little-endian, so
                    // the text form differs from the input: "00112233445566778899AABBCCDDEEFF"
                    // becomes 33221100-5544-7766-8899-AABBCCDDEEFF.
                    result = new Guid(bytes);
                    return true;
                }
                catch (Exception) {
                }
            }
            // A pair that is not hex makes byte.Parse throw; the empty catch then leads here,
            // giving Guid.Empty and false.
            result = Guid.Empty;
            return false;
        }

        /// <summary>
        /// Keeps what follows the first colon, trimmed, so "ProductName = 8:MyApp" gives "MyApp"
        /// and "3:1" gives "1". If that text is "_" plus 32 hex digits, it is rewritten as "_"
        /// followed by the GUID in upper case with underscores, such as
        /// "_33221100_5544_7766_8899_AABBCCDDEEFF". A value with no colon is only trimmed.
        /// </summary>
        private string NormalizeValue(string value) {
            int pos = value.IndexOf(':');
            if (pos != -1) {
                string val = value.Substring(pos + 1).Trim();
                if (val.StartsWith("_")) {
                    Guid guid;
                    if (TryParse(val.Substring(1), out guid)) {
                        val = "_" + guid.ToString("D").ToUpperInvariant().Replace("-", "_");
                    }
                }
                return val;
            }
            return value.Trim();
        }

        /// <summary>
        /// Applies the same "_"+GUID rewrite as NormalizeValue, but with no colon split and no
        /// trimming. Any other value comes back unchanged.
        /// </summary>
        private string NormalizeId(string value) {
            if (value.StartsWith("_")) {
                Guid guid;
                if (TryParse(value.Substring(1), out guid)) {
                    value = "_" + guid.ToString("D").ToUpperInvariant().Replace("-", "_");
                }
            }
            return value;
        }

        private void PushElement(XmlElement elem) {
            // Inserting at index 0 makes index 0 the top of the stack.
            parentStack.Insert(0, elem);
        }

        private XmlElement PopElement() {
            XmlElement result = null;
            // An empty stack yields null. CreateXmlContent relies on this when a section's closing
            // brace pops past the section element.
            if (parentStack.Count > 0) {
                result = parentStack[0];
                parentStack.RemoveAt(0);
            }
            return result;
        }

        private string RemoveQuotes(string value) {
            // Drops every double quote and trims, so "\"DeployProject\"" becomes DeployProject,
            // which lets section names match the switch cases.
            return value.Replace("\"", string.Empty).Trim();
        }

        private string RemoveUndesirableSymbols(string value) {
            // The order matters. Escaped quotes first become apostrophes, so removing the bare
            // quotes spares them; the apostrophes then turn into double quotes. Apostrophes
            // already in the line end as double quotes too. Example: "Name" = "8:say \"hi\""
            // becomes Name = 8:say "hi".
            value = value.Replace("\\\"", "'");
            value = value.Replace("\\\\", "\\");
            value = value.Replace("\"", string.Empty);
            value = value.Replace("'", "\"");
            return value.Trim();
        }

        /// <summary>
        /// Builds xmlContent from vdProjContent one line at a time, acting only on DeployProject
        /// and the three section names. Each inner loop reads the next line at i + 1 and moves i
        /// past every line it consumes, so the outer loop resumes after the block.
        /// </summary>
        private void CreateXmlContent() {
            string[] arr;
            string line, line2, temp, temp2;
            XmlElement element = null, element2 = null;
            XmlAttribute attr = null;

            this.xmlContent = new XmlDocument();
            xmlContent.CreateXmlDeclaration("1.0", "UTF-8", "yes");

            for (int i = 0; i < vdProjContent.Count; i++) {
                line = RemoveQuotes(vdProjContent[i]);
                switch (line) {
                    case "DeployProject":
                        // This is table definition
                        // The first element is the table name, all next elements are either records or attributes
                        element = xmlContent.CreateElement(line);
                        // DeployProject becomes the document root, and its plain attribute lines
                        // become attributes on that root.
                        xmlContent.AppendChild(element);
                        do {
                            line2 = RemoveUndesirableSymbols(vdProjContent[i + 1]);

                            // Braces and blank lines in the header are consumed without effect.
                            if (IsOpenElement(line2) || string.IsNullOrEmpty(line2)) {
                                i += 1;
                                continue;
                            }
                            else if (line2.Contains("=")) {
                                // Attribute
                                i += 1;
                                // The name is the text before the first '='. NormalizeValue gets
                                // the whole line, so a value that contains '=' keeps it.
                                arr = line2.Split('=');
                                attr = xmlContent.CreateAttribute(arr[0].Trim());
                                attr.Value = NormalizeValue(line2);
                                element.Attributes.Append(attr);
                                continue;
                            }
                            // The first line that is neither brace, blank nor attribute ends the
                            // header. i still points at the line before it, so the outer loop's
                            // i++ lands on it and the switch handles it.
                            break;
                        } while (i < vdProjContent.Count);
                        break;
                    case "Hierarchy":
                    case "Deployable":
                    case "Configurations":
                        // A section is built only when a DeployProject element has already been
                        // seen; otherwise its name line is ignored.
                        if (element != null) {
                            // The counter tracks brace depth inside the section, and the stack is
                            // cleared so no ancestors from an earlier section remain.
                            int open_close_cntr = 0; // Open and close elements cntr
                            parentStack.Clear();

                            element2 = xmlContent.CreateElement(line);
                            element.AppendChild(element2);

                            // Trace: Hierarchy, {, Entry, {, MsmKey = 8:x, }, } gives depth 1,
                            // then Entry under Hierarchy with Hierarchy pushed, depth 2,
                            // MsmKey="x" on Entry, a pop back to Hierarchy at depth 1, then a pop
                            // to null at depth 0, which ends the section.
                            do {
                                line2 = RemoveUndesirableSymbols(vdProjContent[i + 1]);

                                if (string.IsNullOrEmpty(line2)) {
                                    i += 1;
                                    continue;
                                }
                                else if (IsOpenElement(line2)) {
                                    i += 1;
                                    open_close_cntr += 1;
                                    continue;
                                }
                                // Close element
                                else if (IsCloseElement(line2)) {
                                    i += 1;
                                    // A closing brace returns to the parent saved when the element
                                    // was opened.
                                    element2 = PopElement();
                                    open_close_cntr -= 1;
                                    // Depth 0 means the section's own closing brace has been read.
                                    if (open_close_cntr != 0) {
                                        continue;
                                    }
                                    // When open_close_cntr is 0 that means the end of a table element
                                    break;
                                }
                                else if (line2.Contains("=") && !line2.StartsWith("{") && element2 != null) {
                                    // Attribute
                                    i += 1;
                                    // Attribute line on the current element, named by the text
                                    // before the first '='.
                                    arr = line2.Split('=');
                                    temp = arr[0].Trim();
                                    // A repeated name is joined with ';': lines "Prerequisite =
                                    // 8:A" and "Prerequisite = 8:B" give "A;B". An empty existing
                                    // value gets no leading separator.
                                    if (element2.HasAttribute(temp)) {
                                        attr = element2.Attributes[temp];
                                        if (!string.IsNullOrEmpty(attr.Value)) {
                                            attr.Value += ";";
                                        }
                                        attr.Value += NormalizeValue(line2);
                                    }
                                    else {
                                        attr = xmlContent.CreateAttribute(temp);
                                        attr.Value = NormalizeValue(line2);
                                        element2.Attributes.Append(attr);
                                    }
                                    continue;
                                }
                                else if (element2 != null) {
                                    // Any other line names a child element, which then becomes the
                                    // current element.
                                    XmlElement newElement = null;
                                    if (line2.Contains(":")) {
                                        // Element with type, like: 8:rfc509f009fc79f56a4555614cf3d7d27
                                        // or 3:1026 or something else
                                        temp = line2.Substring(0, line2.IndexOf(":"));
                                        temp2 = line2.Substring(line2.IndexOf(":") + 1);
                                        // If the part after the colon does not start with '{' or
                                        // '_', the two parts swap. The part before the colon then
                                        // becomes the element name and the part after becomes
                                        // Type. Otherwise the part after is the name, so
                                        // "{ABC}:_123" gives element _123 with Type ABC.
                                        if (!temp2.StartsWith("{") && !temp2.StartsWith("_")) {
                                            // 3:1026
                                            line2 = temp;
                                            temp = temp2;
                                            temp2 = line2;
                                        }
                                        temp = temp.Replace("{", string.Empty).Replace("}", string.Empty);
                                        temp2 = temp2.Replace("{", string.Empty).Replace("}", string.Empty);
                                        newElement = xmlContent.CreateElement(temp2);
                                        attr = xmlContent.CreateAttribute("Type");
                                        attr.Value = NormalizeValue(temp);
                                        newElement.Attributes.Append(attr);
                                    }
                                    else {
                                        line2 = line2.Replace("{", string.Empty).Replace("}", string.Empty);
                                        newElement = xmlContent.CreateElement(line2);
                                    }
                                    element2.AppendChild(newElement);
                                    // The current parent is pushed so that the matching closing
                                    // brace returns to it.
                                    PushElement(element2);
                                    element2 = newElement;
                                    i += 1;
                                    continue;
                                }
                            } while (i < vdProjContent.Count);
                        }
                        break;
                }
            }
        }

        private string GetFolderNameBySetupID(string folderID) {
            // An identifier without '#' comes back unchanged. Listed '#' identifiers map to fixed
            // names, two of them to the same name, and any other '#' identifier gives an empty
            // string.
            if (!folderID.StartsWith("#")) {
                return folderID;
            }
            switch (folderID) {
                case "#1937":
                    return "64-bit Common Files";
                case "#1919":
                    return "Program Menu";
                case "#1914":
                    return "System";
                case "#1920":
                    return "SendTo";
                case "#1924":
                    return "Windows";
                case "#1921":
                    return "Start menu";
                case "#1917":
                    return "Favorites";
                case "#1915":
                    return "Roaming";
                case "#1925":
                case "#1926":
                    return "SourceDir";
                case "#1935":
                    return "64-bit Program Files";
                case "#1936":
                    return "System64";
                case "#1916":
                    return "Desktop";
                case "#1922":
                    return "Template";
                case "#1918":
                    return "Documents ";
                case "#1927":
                    return "Global Assembly Cache";
                case "#1912":
                    return "32-bit Program Files";
                case "#1928":
                    return "Startup";
                case "#1910":
                    return "Common Files";
                case "#1911":
                    return "Fonts";
                default:
                    return string.Empty;
            }
        }

        private string GetFolderNameBySystemID(string systemID) {
            // Maps folder property names to display names; unknown names give an empty string.
            // "GAC" is one of them, even though IsPreDefinedFolderId accepts it.
            switch (systemID) {
                case "AdminToolsFolder":
                    return "Administrative Tools";
                case "AppDataFolder":
                    return "Roaming";
                case "CommonAppDataFolder":
                    return "All Users Common Files";
                case "CommonFiles64Folder":
                    return "64-bit Common Files";
                case "CommonFilesFolder":
                    return "Common Files";
                case "DesktopFolder":
                    return "Desktop";
                case "FavoritesFolder":
                    return "Favorites";
                case "FontsFolder":
                    return "Fonts";
                case "LocalAppDataFolder":
                    return "Local";
                case "MyPicturesFolder":
                    return "Pictures";
                case "PersonalFolder":
                    return "Documents";
                case "ProgramFiles64Folder":
                    return "64-bit Program Files";
                case "ProgramFilesFolder":
                    return "32-bit Program Files";
                case "ProgramMenuFolder":
                    return "Program Menu";
                case "SendToFolder":
                    return "SendTo";
                case "StartMenuFolder":
                    return "Start menu";
                case "StartupFolder":
                    return "Startup";
                case "System16Folder":
                    return "System16";
                case "System64Folder":
                    return "System64";
                case "SystemFolder":
                    return "System";
                case "TempFolder":
                    return "Temp";
                case "TemplateFolder":
                    return "Template";
                case "WindowsFolder":
                    return "Windows Path";
                case "WindowsVolume":
                    return "Windows Volume";
                default:
                    return string.Empty;
            }
        }

        private void InsertNewXmlNode(XmlNode parentElement, XmlNode beforeElement, XmlNode newElement, WixFiles wixOutput) {
            // Inserts before beforeElement only when it is a direct child of parentElement. When
            // it is null or sits elsewhere, the new node is appended at the end.
            if (beforeElement != null && beforeElement.ParentNode == parentElement) {
                parentElement.InsertBefore(newElement, beforeElement);
            }
            else {
                parentElement.AppendChild(newElement);
            }
        }

        /// <summary>
        /// Puts the new node after the last child with the same name, so same-named elements stay
        /// together. With children Component, Component, Directory, a new Component lands between
        /// the second Component and Directory. With no match it is appended.
        /// </summary>
        private void InsertNewXmlNode(XmlNode parentElement, XmlNode newElement, WixFiles wixOutput) {
            string elementName = newElement.Name;
            // Unprefixed names get "wix:" because an unprefixed XPath name matches only elements
            // in no namespace. This relies on WxsNsmgr resolving the wix prefix.
            if (elementName.IndexOf(":") < 0) {
                elementName = "wix:" + newElement.Name;
            }
            XmlNodeList list = parentElement.SelectNodes(elementName, wixOutput.WxsNsmgr);
            if (list.Count > 0) {
                parentElement.InsertAfter(newElement, list[list.Count - 1]);
            }
            else {
                parentElement.AppendChild(newElement);
            }
        }

        private void InsertNewXmlNode(XmlNode parentElement, XmlNode newElement, int position, WixFiles wixOutput) {
            if (parentElement.HasChildNodes) {
                // Position is clamped to the last index, so a large value inserts before the last
                // child rather than appending. With three children, position 10 becomes 2, which
                // puts the node before the third child.
                position = Math.Min(position, parentElement.ChildNodes.Count - 1);
                parentElement.InsertBefore(newElement, parentElement.ChildNodes[position]);
            }
            else {
                parentElement.AppendChild(newElement);
            }
        }

        private void InsertBeforeNewXmlNode(XmlNode parentElement, XmlNode beforeElement, XmlNode newElement, WixFiles wixOutput) {
            // Same rule as the first InsertNewXmlNode: insert before beforeElement only when it is
            // a direct child, otherwise append.
            if (beforeElement != null && beforeElement.ParentNode == parentElement) {
                parentElement.InsertBefore(newElement, beforeElement);
            }
            else {
                parentElement.AppendChild(newElement);
            }
        }

        private void InsertAfterNewXmlNode(XmlNode parentElement, XmlNode afterElement, XmlNode newElement, WixFiles wixOutput) {
            // Inserts after afterElement only when it is a direct child; a null or foreign
            // afterElement leads to appending.
            if (afterElement != null && afterElement.ParentNode == parentElement) {
                parentElement.InsertAfter(newElement, afterElement);
            }
            else {
                parentElement.AppendChild(newElement);
            }
        }

        private XmlNode InsertCommentXmlNode(string text, XmlNode beforeElement, WixFiles wixOutput) {
            // beforeElement must already have a parent. The comment is placed directly in front of
            // it and returned.
            XmlNode parent = beforeElement.ParentNode;
            XmlComment newNode = wixOutput.WxsDocument.CreateComment(text);
            parent.InsertBefore(newNode, beforeElement);
            return newNode;
        }


        private void AddXmlAttribute(XmlElement parentElement, string name, string value, WixFiles wixOutput) {
            // The attribute is created with no namespace. Appending replaces any attribute of the
            // same name on parentElement, so the value last set wins.
            XmlAttribute attr = wixOutput.WxsDocument.CreateAttribute(name);
            attr.Value = value;
            parentElement.Attributes.Append(attr);
        }

        private XmlNode AddFragmentXmlNode(string id, XmlNode parentElement, WixFiles wixOutput) {
            // Creates a Fragment in the WiX namespace with the given Id, appends it as the last
            // child and returns the appended node.
            XmlElement fragmentNode = wixOutput.WxsDocument.CreateElement("Fragment", WixFiles.WixNamespaceUri);
            XmlAttribute idAttr = wixOutput.WxsDocument.CreateAttribute("Id");
            idAttr.Value = id;
            fragmentNode.Attributes.Append(idAttr);
            return parentElement.AppendChild(fragmentNode);
        }

        /// <summary>
        /// Indicates whether the specified folder identifier corresponds to a WiX 
        /// predefined folder name.
        /// </summary>
        /// <param name="folderID">A String containing the tested identifier.</param>
        /// <returns>
        ///    true if the specified identifier is a predefined WiX folder name; 
        ///    otherwise, false.
        /// </returns>
        private bool IsPreDefinedFolderId(string folderID) {
            // Exact, case-sensitive match, so "desktopfolder" returns false.
            switch (folderID) {
                case "AdminToolsFolder":
                case "AppDataFolder":
                case "CommonAppDataFolder":
                case "CommonFiles64Folder":
                case "CommonFilesFolder":
                case "DesktopFolder":
                case "FavoritesFolder":
                case "FontsFolder":
                case "LocalAppDataFolder":
                case "MyPicturesFolder":
                case "PersonalFolder":
                case "ProgramFiles64Folder":
                case "ProgramFilesFolder":
                case "ProgramMenuFolder":
                case "SendToFolder":
                case "StartMenuFolder":
                case "StartupFolder":
                case "System16Folder":
                case "System64Folder":
                case "SystemFolder":
                case "TempFolder":
                case "TemplateFolder":
                case "WindowsFolder":
                case "WindowsVolume":
                case "GAC":
                    return true;
                default:
                    return false;
            }
        }

        private string CreateNewGuid() {
            // Returns a new GUID in the hyphenated 36-character form, upper case, with no braces.
            return Guid.NewGuid().ToString("D").ToUpperInvariant();
        }

        private bool IsUserProfileFolder(string directoryLocation) {
            // Only the first entry of the parsed location decides the result.
            ArrayList directoryPath = ParseDefaultLocation(directoryLocation);
            if (directoryPath.Count > 0) {
                string predefinedDirectory = (string)directoryPath[0];

                // That entry must start with "[", and the rest must equal one of the nine listed
                // folder ids exactly, because IsPreDefinedFolderId is case-sensitive even though
                // the later comparisons are not.
                if (predefinedDirectory.StartsWith("[")) {
                    predefinedDirectory = predefinedDirectory.Substring(1);
                    if (IsPreDefinedFolderId(predefinedDirectory)) {
                        if (predefinedDirectory.Equals("ProgramMenuFolder", StringComparison.InvariantCultureIgnoreCase) ||
                                predefinedDirectory.Equals("PersonalFolder", StringComparison.InvariantCultureIgnoreCase) ||
                                predefinedDirectory.Equals("StartMenuFolder", StringComparison.InvariantCultureIgnoreCase) ||
                                predefinedDirectory.Equals("TemplateFolder", StringComparison.InvariantCultureIgnoreCase) ||
                                predefinedDirectory.Equals("SendToFolder", StringComparison.InvariantCultureIgnoreCase) ||
                                predefinedDirectory.Equals("DesktopFolder", StringComparison.InvariantCultureIgnoreCase) ||
                                predefinedDirectory.Equals("AppDataFolder", StringComparison.InvariantCultureIgnoreCase) ||
                                predefinedDirectory.Equals("FavoritesFolder", StringComparison.InvariantCultureIgnoreCase) ||
                                predefinedDirectory.Equals("StartupFolder", StringComparison.InvariantCultureIgnoreCase)) {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        private bool IsUserProfileFolder(XmlElement dirElem) {
        	XmlAttribute dirIDAttr;
        	XmlElement currentDirElem = dirElem;
			// Walks up from dirElem toward the nearest ancestor whose Id is a predefined folder.
			do {
                // A non-Directory element, dirElem itself included, ends the walk with null, so
                // the result is false.
                if (!currentDirElem.Name.Equals("Directory", StringComparison.InvariantCultureIgnoreCase)) {
                    currentDirElem = null;
                    break;
                }
                dirIDAttr = currentDirElem.Attributes["Id"];
                if (dirIDAttr != null) {
                    // The walk stops at the nearest predefined ancestor; outer ones are never
                    // checked. A Directory with Id DesktopFolder above MyApp above dirElem stops
                    // at DesktopFolder and gives true, while ProgramFilesFolder gives false.
                    if (IsPreDefinedFolderId(dirIDAttr.Value)) {
                        break;
                    }
                }
                // Moving past the root gives null, because the document node is not an XmlElement.
                currentDirElem = currentDirElem.ParentNode as XmlElement;
            } while (currentDirElem != null);
			if (currentDirElem != null) {
                dirIDAttr = currentDirElem.Attributes["Id"];
                // The same nine folder ids as the string overload mark a user-profile location.
                if (dirIDAttr.Value.Equals("ProgramMenuFolder", StringComparison.InvariantCultureIgnoreCase) ||
                        dirIDAttr.Value.Equals("PersonalFolder", StringComparison.InvariantCultureIgnoreCase) ||
                        dirIDAttr.Value.Equals("StartMenuFolder", StringComparison.InvariantCultureIgnoreCase) ||
                        dirIDAttr.Value.Equals("TemplateFolder", StringComparison.InvariantCultureIgnoreCase) ||
                        dirIDAttr.Value.Equals("SendToFolder", StringComparison.InvariantCultureIgnoreCase) ||
                        dirIDAttr.Value.Equals("DesktopFolder", StringComparison.InvariantCultureIgnoreCase) ||
                        dirIDAttr.Value.Equals("AppDataFolder", StringComparison.InvariantCultureIgnoreCase) ||
                        dirIDAttr.Value.Equals("FavoritesFolder", StringComparison.InvariantCultureIgnoreCase) ||
                        dirIDAttr.Value.Equals("StartupFolder", StringComparison.InvariantCultureIgnoreCase)) {
                    return true;
                }
            }
            return false;
        }
    }
}
