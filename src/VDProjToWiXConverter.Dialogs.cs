/*
 * Provides helpers for converting a Visual Studio setup project into WiX source, together with the
 * dialog model that turns setup-project dialogs into WiX dialog text. The helpers find the .NET
 * Framework folder, list installed framework versions from the registry, and read prerequisite
 * product.xml and package.xml files to choose the bootstrapper folder that holds every
 * prerequisite of a configuration. Other helpers build relative paths, write template text to
 * disk, and search the loaded project XML for folder elements. VSDialogs keeps each dialog's owner
 * back-reference in sync and returns Start, Progress and End groups sorted by Sequence. Each
 * VSDialog reads its XML attributes, loads its template text, then runs property handlers that
 * rewrite placeholders in that text, using the owner to reach the converter's file list and the
 * shared MsiBinaries.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Xml;
using Microsoft.Win32;

namespace ObroVik.Installer
{
    internal partial class VDProjToWiXConverter : IDisposable
    {

        /// <summary>
        /// Builds the framework root from the system directory: for example C:\Windows\System32
        /// becomes C:\Windows\System32\..\Microsoft.NET\, which GetFullPath collapses to
        /// C:\Windows\Microsoft.NET\, keeping the trailing backslash.
        /// </summary>
        private string GetRootFrameworkFolder()
        {
            string sysDir = Environment.GetFolderPath(Environment.SpecialFolder.System);
            // The "..\\" step goes up one level from the system folder to the Windows folder, and
            // GetFullPath then resolves it.
            string windowsDir = Path.Combine(sysDir, "..\\");
            return Path.GetFullPath(Path.Combine(windowsDir, "Microsoft.NET\\"));
        }
        /// <summary>
        /// Returns the trimmed ProductCode attribute of a product.xml root element. It returns an
        /// empty string when the file does not exist, the root has no attributes, or the attribute
        /// is absent. Malformed XML makes XmlDocument.Load throw, and the exception reaches the
        /// caller.
        /// </summary>
        private string GetPrerequisiteCode(string fileName)
        {
            if (File.Exists(fileName))
            {
                XmlDocument xml = new XmlDocument();
                XmlTextReader xmlDataReader = null;
                try
                {
                    xmlDataReader = new XmlTextReader(fileName);
                    xml.Load(xmlDataReader);
                }
                finally
                {
                    if (xmlDataReader != null)
                        xmlDataReader.Close();
                }
                XmlElement root = xml.DocumentElement;
                if (root.HasAttributes)
                {
                    XmlAttribute rootAttribute = root.Attributes["ProductCode"];
                    if (rootAttribute != null)
                        return rootAttribute.Value.Trim();
                }
            }
            return string.Empty;
        }
        /// <summary>
        /// Resolves the display name of a package.xml file in two steps. The root Name attribute is
        /// used as a key, and the child elements of the root's Strings element are searched for one
        /// whose Name attribute matches that key case-insensitively; that element's trimmed
        /// first-child text is returned. Any missing step gives an empty string.
        /// </summary>
        private string GetPrerequisiteName(string fileName)
        {
            if (File.Exists(fileName))
            {
                XmlDocument xml = new XmlDocument();
                XmlTextReader xmlDataReader = null;
                try
                {
                    xmlDataReader = new XmlTextReader(fileName);
                    xml.Load(xmlDataReader);
                }
                finally
                {
                    if (xmlDataReader != null)
                        xmlDataReader.Close();
                }
                XmlElement root = xml.DocumentElement;
                if (root.HasAttributes)
                {
                    XmlAttribute rootAttribute = root.Attributes["Name"];
                    if (rootAttribute != null)
                    {
                        string prerequisiteName = rootAttribute.Value.Trim();
                        if (!string.IsNullOrEmpty(prerequisiteName))
                        {
                            // root["Strings"] returns the first child element named Strings, or
                            // null when there is none.
                            XmlElement node = root["Strings"];
                            if (node != null)
                                if (node.HasChildNodes)
                                {
                                    foreach (XmlNode stringNode in node.ChildNodes)
                                        if (stringNode.HasChildNodes)
                                        {
                                            rootAttribute = stringNode.Attributes["Name"];
                                            if (rootAttribute != null)
                                                if (rootAttribute.Value.Trim().Equals(prerequisiteName, StringComparison.InvariantCultureIgnoreCase))
                                                    return stringNode.FirstChild.Value.Trim();
                                        }
                                }
                        }
                    }
                }
            }
            return string.Empty;
        }
        /// <summary>
        /// Chooses the bootstrapper folder for a configuration. Its Prerequisites list maps names
        /// to product codes. For each location, it counts how many of those pairs are found among
        /// the products under that location's BootStrapper folder, and returns that folder as soon
        /// as all are found. Otherwise it returns the first location's BootStrapper folder, or an
        /// empty string when there are no locations or no configurations.
        /// </summary>
        private string FindBootstrapperDirectory(string configName)
        {
            string strBootstrapperDir = string.Empty;
            List<string> folders = GetBootstrapperLocations();
            if ((folders.Count > 0) && (configList.Count > 0))
            {
                SortedList keyList = null;
                // strBootstrapperDir is always empty here, so the fallback result is always the
                // BootStrapper folder under the first location.
                if (string.IsNullOrEmpty(strBootstrapperDir))
                    strBootstrapperDir = Path.Combine(folders[0], "BootStrapper");
                // The first configuration whose name matches, ignoring case, decides the list. A
                // null or empty Prerequisites list leaves keyList null, which skips the scan and
                // returns the fallback.
                foreach (ConfigProperties cfgProps in configList.Values)
                    if (cfgProps.Name.Equals(configName, StringComparison.InvariantCultureIgnoreCase))
                    {
                        if (cfgProps.Prerequisites != null && cfgProps.Prerequisites.Count > 0)
                            keyList = cfgProps.Prerequisites;
                        break;
                    }
                if (keyList != null)
                    for (int i = 0; i < folders.Count; i++)
                    {
                        // The counter is reset for each location, so every prerequisite has to be
                        // found under the same BootStrapper folder. Partial matches spread across
                        // locations never add up.
                        int keysCount = -1;
                        string strPath = Path.Combine(folders[i], "BootStrapper");
                        if (Directory.Exists(strPath))
                        {
                            // Both this search and the package.xml search below recurse into
                            // subfolders. Each product's name comes only from the first
                            // package.xml found under its directory.
                            string[] productFiles = Directory.GetFiles(strPath, "product.xml", SearchOption.AllDirectories);
                            if (productFiles.Length > 0)
                            {
                                keysCount = keyList.Count;
                                for (int j = 0; j < productFiles.Length; j++)
                                {
                                    string[] packageFiles = Directory.GetFiles(Path.GetDirectoryName(productFiles[j]), "package.xml",
                                        SearchOption.AllDirectories);
                                    if (packageFiles.Length > 0)
                                    {
                                        string prereqId = GetPrerequisiteCode(productFiles[j]);
                                        string prereqName = GetPrerequisiteName(packageFiles[0]);
                                        for (int k = 0; k < keyList.Keys.Count; k++)
                                        {
                                            string strKey = (string)keyList.GetKey(k);
                                            // A product counts only when its package name equals
                                            // the key and its ProductCode equals the key's value,
                                            // both ignoring case. For example, with two keys, two
                                            // matching products take keysCount from 2 to 1 to 0,
                                            // and the folder is returned.
                                            if (prereqName.Equals(strKey, StringComparison.InvariantCultureIgnoreCase) && prereqId.Equals((string)keyList[strKey], StringComparison.InvariantCultureIgnoreCase))
                                            {
                                                keysCount--;
                                                if (keysCount == 0)
                                                    return strPath;
                                                // After a match, the key loop stops, so one product
                                                // removes at most one key.
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
            }
            return strBootstrapperDir;
        }
        /// <summary>
        /// Builds the path that leads from absDirPath to relDirTo. Both paths get a trailing
        /// backslash and are split on it. The index of the last leading segment they share is found
        /// with a case-sensitive comparison, then one "..\" is added for each remaining non-empty
        /// segment of absDirPath, followed by the remaining segments of relDirTo.
        /// </summary>
        private string GetRelativeDirectory(string absDirPath, string relDirTo)
        {
            if (!absDirPath.EndsWith("\\"))
                absDirPath = absDirPath + "\\";
            if (!relDirTo.EndsWith("\\"))
                relDirTo = relDirTo + "\\";
            string[] dir1 = absDirPath.Split('\\');
            string[] dir2 = relDirTo.Split('\\');
            // Only the shorter path's segment count can be compared; matching stops at the first
            // difference.
            int min = (dir1.Length < dir2.Length) ? dir1.Length : dir2.Length;
            int last = -1;
            for (int i = 0; i < min; i++)
            {
                if (dir1[i] == dir2[i])
                    last = i;
                else
                    break;
            }
            // When even the first segment differs, for example on two different drives, no
            // relative form exists and relDirTo is returned with its added trailing backslash.
            if (last == -1)
                return relDirTo;
            // Trace for C:\a\b to C:\a\c\d. The segments are [C:,a,b,""] and [C:,a,c,d,""], so
            // last is 1. Segment b adds "..\", the empty segment is skipped, then c\ and d\ are
            // appended, giving "..\c\d\". Identical paths give an empty string.
            StringBuilder sb = new StringBuilder();
            for (int i = last + 1; i < dir1.Length; i++)
            {
                if (dir1[i].Length > 0)
                    sb.Append("..\\");
            }
            for (int i = last + 1; i < dir2.Length - 1; i++)
            {
                sb.Append(dir2[i] + "\\");
            }
            // Because relDirTo always ends with a backslash, its last segment is always empty, so
            // this appends nothing and non-empty results end with a backslash.
            sb.Append(dir2[dir2.Length - 1]);
            return sb.ToString();
        }
        /// <summary>
        /// FileMode.Create overwrites any existing file. Because the StreamWriter uses
        /// Encoding.UTF8, the output begins with a UTF-8 byte-order mark.
        /// </summary>
        private void CreateFileFromTemplate(string filePath, string templateString)
        {
            using (FileStream fileStream = new FileStream(filePath, FileMode.Create))
            {
                using (StreamWriter fileWriter = new StreamWriter(fileStream, Encoding.UTF8))
                    fileWriter.Write(templateString);
            }
        }
        /// <summary>
        /// Lists the names of framework folders under the registry InstallRoot that match "v?.*"
        /// and contain CONFIG\machine.config. Any exception, such as registry access being denied
        /// or the value not being a string, is swallowed, and the folders collected so far are
        /// returned, possibly none.
        /// </summary>
        private static ArrayList GetFrameworkVersions()
        {
            ArrayList versions = new ArrayList();
            try
            {
                using (RegistryKey reg = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\.NETFramework", false))
                {
                    if (reg != null)
                    {
                        string netDirRoot = (string)reg.GetValue("InstallRoot", string.Empty);
                        // A missing InstallRoot value falls back to the empty default and yields
                        // an empty list.
                        if (netDirRoot != string.Empty)
                        {
                            string[] dirs = Directory.GetDirectories(netDirRoot, "v?.*");
                            for (int i = 0; i < dirs.Length; i++)
                                if (File.Exists(Path.Combine(dirs[i], "CONFIG\\machine.config")))
                                    versions.Add(Path.GetFileName(dirs[i]));
                        }
                    }
                }
            }
            catch
            {
            }
            return versions;
        }
        /// <summary>
        /// Searches depth-first, checking each node's children before its next sibling. A node
        /// matches when NormalizeId of its element name equals folderId, ignoring case, so folder
        /// ids are matched against tag names. The first match is returned through "as", which gives
        /// null for a match that is not an XmlElement.
        /// </summary>
        private XmlElement IterateFolders(XmlNodeList list, string folderId)
        {
            XmlElement folderElem = null;
            foreach (XmlNode node in list)
            {
                if (NormalizeId(node.Name).Equals(folderId, StringComparison.InvariantCultureIgnoreCase))
                    return node as XmlElement;
                if (node.HasChildNodes)
                {
                    folderElem = IterateFolders(node.ChildNodes, folderId);
                    if (folderElem != null)
                        break;
                }
            }
            return folderElem;
        }
        /// <summary>
        /// Runs IterateFolders over the children of every element named Folder in the loaded
        /// project document, in document order, and stops at the first hit. The Folder elements
        /// themselves are never compared. xmlContent must already be loaded.
        /// </summary>
        private XmlElement FindFolderById(string folderId)
        {
            XmlElement folderElem = null;
            XmlNodeList list = this.xmlContent.DocumentElement.GetElementsByTagName("Folder");
            foreach (XmlNode node in list)
                if (node.HasChildNodes)
                {
                    folderElem = IterateFolders(node.ChildNodes, folderId);
                    if (folderElem != null)
                        break;
                }
            return folderElem;
        }
        private XmlElement FindSubFolderByName(XmlElement parentFolderElem, string name)
        {
            XmlElement folderElem = null;
            foreach (XmlNode elem in parentFolderElem.ChildNodes)
            {
            }
            return folderElem;
        }
        /// <summary>
        /// Holds the dialogs of one conversion. The item overrides keep each dialog's _owner
        /// pointing at the collection that holds it. The MsiBinaries and MsiCustomActions instances
        /// are shared by all dialogs in the collection.
        /// </summary>
        internal class VSDialogs : Collection<VSDialog>
        {
            VDProjToWiXConverter _converter;
            MsiBinaries _binaries = new MsiBinaries();
            MsiCustomActions _customActions = new MsiCustomActions();
            List<string> _uiSequences = new List<string>();
            internal VSDialogs(VDProjToWiXConverter converter)
            {
                _converter = converter;
            }
            internal VDProjToWiXConverter Converter
            {
                get { return _converter; }
            }
            internal MsiBinaries MsiBinaries
            {
                get { return _binaries; }
            }
            internal MsiCustomActions MsiCustomActions
            {
                get { return _customActions; }
            }
            /// <summary>
            /// Builds a new list on each access, so changing the returned list does not change the
            /// collection. The group name comparison is case-sensitive. List.Sort is not stable, so
            /// dialogs with equal Sequence values may come back in any order.
            /// </summary>
            internal List<VSDialog> Start
            {
                get
                {
                    List<VSDialog> list = new List<VSDialog>();
                    foreach (VSDialog dialog in this)
                    {
                        if (dialog.GroupName == "Start")
                            list.Add(dialog);
                    }
                    if (list.Count > 1)
                        list.Sort(CompareDialogsBySequence);
                    return list;
                }
            }
            internal List<VSDialog> Progress
            {
                get
                {
                    List<VSDialog> list = new List<VSDialog>();
                    foreach (VSDialog dialog in this)
                    {
                        if (dialog.GroupName == "Progress")
                            list.Add(dialog);
                    }
                    if (list.Count > 1)
                        list.Sort(CompareDialogsBySequence);
                    return list;
                }
            }
            internal List<VSDialog> End
            {
                get
                {
                    List<VSDialog> list = new List<VSDialog>();
                    foreach (VSDialog dialog in this)
                    {
                        if (dialog.GroupName == "End")
                            list.Add(dialog);
                    }
                    if (list.Count > 1)
                        list.Sort(CompareDialogsBySequence);
                    return list;
                }
            }
            /// <summary>
            /// Compares with explicit branches rather than subtracting, which avoids the overflow
            /// x.Sequence - y.Sequence could cause at extreme values.
            /// </summary>
            private int CompareDialogsBySequence(VSDialog x, VSDialog y)
            {
                if (x.Sequence < y.Sequence) return -1;
                else if (x.Sequence > y.Sequence) return 1;
                else return 0;
            }
            /// <summary>
            /// Owners are detached before base.ClearItems runs, because the items can no longer be
            /// enumerated once the list is empty.
            /// </summary>
            protected override void ClearItems()
            {
                foreach (VSDialog dialog in this)
                {
                    if (dialog != null)
                        dialog._owner = null;
                }
                base.ClearItems();
            }
            /// <summary>
            /// The owner is set only after the base insert succeeds, so a bad index leaves the
            /// item's owner unchanged.
            /// </summary>
            protected override void InsertItem(int index, VSDialog item)
            {
                base.InsertItem(index, item);
                if (item != null)
                    item._owner = this;
            }
            protected override void RemoveItem(int index)
            {
                if (this[index] != null)
                    this[index]._owner = null;
                base.RemoveItem(index);
            }
            /// <summary>
            /// The old item is detached before the new one is attached. Because of that order,
            /// setting the same dialog again at its own index still leaves it owned.
            /// </summary>
            protected override void SetItem(int index, VSDialog item)
            {
                if (this[index] != null)
                    this[index]._owner = null;
                base.SetItem(index, item);
                if (item != null)
                    item._owner = this;
            }
        }
        internal partial class VSDialog
        {
            /// <summary>
            /// Holds the dialog's template text. The handlers pass it by ref to ReplaceSubstring
            /// and RemoveSubstring, so each handler edits the text left by the handlers before it.
            /// </summary>
            private string _vsdContent = string.Empty;
            /// <summary>
            /// Handlers read the converter's fileList and the shared MsiBinaries through this
            /// reference. The constructor sets it directly, so it is available before the dialog is
            /// added to a collection.
            /// </summary>
            internal VSDialogs _owner;
            List<VSDialogProperty> _properties = new List<VSDialogProperty>();
            string _groupName = string.Empty;
            internal string Type { get; set; }
            internal int Sequence { get; set; }
            internal string DisplayName { get; set; }
            internal bool UseDynamicProperties { get; set; }
            internal bool IsDependency { get; set; }
            internal string SourcePath { get; set; }
            internal string VsdContent
            {
                get { return _vsdContent; }
            }
            internal string GroupName
            {
                get { return _groupName; }
            }
            internal string DialogName { get; set; }
            /// <summary>
            /// Reads the node's attributes with case-insensitive names and sends unknown ones to
            /// Trace. It then loads the template and the child properties, and finally applies
            /// every property handler to the template. Convert.ToInt32 and Convert.ToBoolean throw
            /// FormatException on text they cannot parse, for example a non-numeric Sequence.
            /// </summary>
            internal VSDialog(XmlNode node, string language, string groupName, VSDialogs owner)
            {
                _owner = owner;
                _groupName = groupName;
                for (int i = 0; i < node.Attributes.Count; i++)
                {
                    XmlAttribute nodeAttr = node.Attributes[i];
                    if (nodeAttr.Name.ToLower() == "type")
                        this.Type = nodeAttr.Value;
                    else if (nodeAttr.Name.ToLower() == "sequence")
                        this.Sequence = System.Convert.ToInt32(nodeAttr.Value);
                    else if (nodeAttr.Name.ToLower() == "displayname")
                        this.DisplayName = nodeAttr.Value;
                    else if (nodeAttr.Name.ToLower() == "usedynamicproperties")
                        this.UseDynamicProperties = System.Convert.ToBoolean(nodeAttr.Value);
                    else if (nodeAttr.Name.ToLower() == "isdependency")
                        this.IsDependency = System.Convert.ToBoolean(nodeAttr.Value);
                    else if (nodeAttr.Name.ToLower() == "sourcepath")
                    {
                        this.SourcePath = nodeAttr.Value;
                        // Keeps only the part after the last backslash, so a\b\c becomes c.
                        if (this.SourcePath.Contains("\\"))
                            this.SourcePath = this.SourcePath.Substring(this.SourcePath.LastIndexOf("\\") + 1);
                    }
                    else
                        Trace.WriteLine("*** Dialog attribute: " + nodeAttr.Name);
                }
                // The template must be loaded before the handler loop below, because every handler
                // rewrites _vsdContent.
                this._vsdContent = LoadVsdContent(language);
                if (node.HasChildNodes)
                {
                    for (int i = 0; i < node.ChildNodes.Count; i++)
                        LoadVSDialogProps(node.ChildNodes[i], language);
                }
                // Registration and checkbox/edit settings come as pairs of separate properties
                // that may appear in any order. Each half is held here until its partner is seen.
                VSDialogProperty regbinValue = null;
                VSDialogProperty regArgsValue = null;
                VSDialogProperty checkbox1PropValue = null;
                VSDialogProperty checkbox1Value = null;
                VSDialogProperty checkbox2PropValue = null;
                VSDialogProperty checkbox2Value = null;
                VSDialogProperty checkbox3PropValue = null;
                VSDialogProperty checkbox3Value = null;
                VSDialogProperty checkbox4PropValue = null;
                VSDialogProperty checkbox4Value = null;
                VSDialogProperty edit1PropValue = null;
                VSDialogProperty edit1Value = null;
                VSDialogProperty edit2PropValue = null;
                VSDialogProperty edit2Value = null;
                VSDialogProperty edit3PropValue = null;
                VSDialogProperty edit3Value = null;
                VSDialogProperty edit4PropValue = null;
                VSDialogProperty edit4Value = null;
                // Every property is tested against every name with separate ifs. Matching uses the
                // lowercased name, so case in the source does not matter.
                for (int i = 0; i < this._properties.Count; i++)
                {
                    if (this._properties[i].Name.ToLower() == "bannerbitmap")
                        HandleBannerBitmapProperty(this._properties[i]);
                    if (this._properties[i].Name.ToLower() == "copyrightwarning")
                        HandleCopyrightWarningTextProperty(_properties[i]);
                    if (this._properties[i].Name.ToLower() == "welcome")
                        HandleWelcomeTextProperty(_properties[i]);
                    if (this._properties[i].Name.ToLower() == "showprogress")
                        HandleShowProgressBarProperty(this._properties[i]);
                    if (this._properties[i].Name.ToLower() == "updatetext")
                        HandleUpdateTextProperty(this._properties[i]);
                    if (this._properties[i].Name.ToLower() == "installallusersvisible")
                        HandleInstallAllUsersVisibleProperty(this._properties[i]);
                    if (this._properties[i].Name.ToLower() == "installallusersvisible")
                        HandleInstallAllUsersVisibleProperty(this._properties[i]);
                    if (this._properties[i].Name.ToLower() == "eulatext" ||
                        this._properties[i].Name.ToLower() == "readmetext")
                        HandleLicenseReadmeProperty(this._properties[i]);
                    if (this._properties[i].Name.ToLower() == "sunken")
                        HandleSunkenControlProperty(this._properties[i]);
                    // Splash bitmaps use the banner handler, so they fill the same
                    // {BannerBitmapPlaceholder} with the same settings.
                    if (this._properties[i].Name.ToLower() == "splashbitmap")
                        HandleBannerBitmapProperty(this._properties[i]);
                    if (this._properties[i].Name.ToLower() == "registerexeargs")
                        regArgsValue = this._properties[i];
                    if (this._properties[i].Name.ToLower() == "registerexebin")
                        regbinValue = this._properties[i];
                    // This runs after every property, so a pair is handled when its second half
                    // arrives. Resetting both halves lets a later pair for the same control be
                    // handled again.
                    if ((regArgsValue != null) && (regbinValue != null))
                    {
                        HandleRegisterBinandArgsProperties(regbinValue, regArgsValue);
                        regbinValue = null;
                        regArgsValue = null;
                    }
                    if (this._properties[i].Name.ToLower() == "serial")
                        HandleSerialTemplateProperty(this._properties[i]);
                    if (this._properties[i].Name.ToLower() == "showorg")
                        HandleShowOrganizationProperty(this._properties[i]);
                    if (this._properties[i].Name.ToLower() == "showserial")
                        HandleShowSerialProperty(this._properties[i]);
                    if (this._properties[i].Name.ToLower() == "bannertext")
                        HandleBannerTextProperty(this._properties[i]);
                    if (this._properties[i].Name.ToLower() == "bodytext")
                        HandleBodyTextProperty(this._properties[i]);
                    if (this._properties[i].Name.ToLower() == "button1label")
                        HandleButtonLabelProperty(this._properties[i], "1");
                    if (this._properties[i].Name.ToLower() == "button2label")
                        HandleButtonLabelProperty(this._properties[i], "2");
                    if (this._properties[i].Name.ToLower() == "button3label")
                        HandleButtonLabelProperty(this._properties[i], "3");
                    if (this._properties[i].Name.ToLower() == "button4label")
                        HandleButtonLabelProperty(this._properties[i], "4");
                    if (this._properties[i].Name.ToLower() == "button1value")
                        HandleButtonValueProperty(this._properties[i], "1");
                    if (this._properties[i].Name.ToLower() == "button2value")
                        HandleButtonValueProperty(this._properties[i], "2");
                    if (this._properties[i].Name.ToLower() == "button3value")
                        HandleButtonValueProperty(this._properties[i], "3");
                    if (this._properties[i].Name.ToLower() == "button4value")
                        HandleButtonValueProperty(this._properties[i], "4");
                    if (this._properties[i].Name.ToLower() == "buttonproperty")
                        HandleButtonIDProperty(this._properties[i]);
                    if (this._properties[i].Name.ToLower() == "defaultvalue")
                        HandleDefaultValueProperty(this._properties[i]);
                    if (this._properties[i].Name.ToLower() == "checkbox1label")
                        HandleCheckboxLabelProperty(this._properties[i], "1");
                    if (this._properties[i].Name.ToLower() == "checkbox2label")
                        HandleCheckboxLabelProperty(this._properties[i], "2");
                    if (this._properties[i].Name.ToLower() == "checkbox3label")
                        HandleCheckboxLabelProperty(this._properties[i], "3");
                    if (this._properties[i].Name.ToLower() == "checkbox4label")
                        HandleCheckboxLabelProperty(this._properties[i], "4");
                    if (this._properties[i].Name.ToLower() == "checkbox1property")
                        checkbox1PropValue = this._properties[i];
                    if (this._properties[i].Name.ToLower() == "checkbox2property")
                        checkbox2PropValue = this._properties[i];
                    if (this._properties[i].Name.ToLower() == "checkbox3property")
                        checkbox3PropValue = this._properties[i];
                    if (this._properties[i].Name.ToLower() == "checkbox4property")
                        checkbox4PropValue = this._properties[i];
                    if (this._properties[i].Name.ToLower() == "checkbox1value")
                        checkbox1Value = this._properties[i];
                    if (this._properties[i].Name.ToLower() == "checkbox2value")
                        checkbox2Value = this._properties[i];
                    if (this._properties[i].Name.ToLower() == "checkbox3value")
                        checkbox3Value = this._properties[i];
                    if (this._properties[i].Name.ToLower() == "checkbox4value")
                        checkbox4Value = this._properties[i];
                    // Each checkbox pair is checked independently. Pairs for checkboxes 1 to 4 can
                    // be completed in any interleaving of properties.
                    if ((checkbox1PropValue != null) && (checkbox1Value != null))
                    {
                        HandleCheckboxPropertyAndValueProperties(checkbox1PropValue, checkbox1Value, "1");
                        checkbox1PropValue = null;
                        checkbox1Value = null;
                    }
                    if ((checkbox2PropValue != null) && (checkbox2Value != null))
                    {
                        HandleCheckboxPropertyAndValueProperties(checkbox2PropValue, checkbox2Value, "2");
                        checkbox2PropValue = null;
                        checkbox2Value = null;
                    }
                    if ((checkbox3PropValue != null) && (checkbox3Value != null))
                    {
                        HandleCheckboxPropertyAndValueProperties(checkbox3PropValue, checkbox3Value, "3");
                        checkbox3PropValue = null;
                        checkbox3Value = null;
                    }
                    if ((checkbox4PropValue != null) && (checkbox4Value != null))
                    {
                        HandleCheckboxPropertyAndValueProperties(checkbox4PropValue, checkbox4Value, "4");
                        checkbox4PropValue = null;
                        checkbox4Value = null;
                    }
                    if (this._properties[i].Name.ToLower() == "checkbox1visible")
                        HandleCheckboxVisibleProperty(this._properties[i], "1");
                    if (this._properties[i].Name.ToLower() == "checkbox2visible")
                        HandleCheckboxVisibleProperty(this._properties[i], "2");
                    if (this._properties[i].Name.ToLower() == "checkbox3visible")
                        HandleCheckboxVisibleProperty(this._properties[i], "3");
                    if (this._properties[i].Name.ToLower() == "checkbox4visible")
                        HandleCheckboxVisibleProperty(this._properties[i], "4");
                    if (this._properties[i].Name.ToLower() == "edit1label")
                        HandleEditLabelProperty(this._properties[i], "1");
                    if (this._properties[i].Name.ToLower() == "edit2label")
                        HandleEditLabelProperty(this._properties[i], "2");
                    if (this._properties[i].Name.ToLower() == "edit3label")
                        HandleEditLabelProperty(this._properties[i], "3");
                    if (this._properties[i].Name.ToLower() == "edit4label")
                        HandleEditLabelProperty(this._properties[i], "4");
                    if (this._properties[i].Name.ToLower() == "edit1property")
                        edit1PropValue = this._properties[i];
                    if (this._properties[i].Name.ToLower() == "edit2property")
                        edit2PropValue = this._properties[i];
                    if (this._properties[i].Name.ToLower() == "edit3property")
                        edit3PropValue = this._properties[i];
                    if (this._properties[i].Name.ToLower() == "edit4property")
                        edit4PropValue = this._properties[i];
                    if (this._properties[i].Name.ToLower() == "edit1value")
                        edit1Value = this._properties[i];
                    if (this._properties[i].Name.ToLower() == "edit2value")
                        edit2Value = this._properties[i];
                    if (this._properties[i].Name.ToLower() == "edit3value")
                        edit3Value = this._properties[i];
                    if (this._properties[i].Name.ToLower() == "edit4value")
                        edit4Value = this._properties[i];
                    // The edit pairs follow the same hold-until-both-seen rule as the checkbox
                    // pairs above.
                    if ((edit1PropValue != null) && (edit1Value != null))
                    {
                        HandleEditPropertyAndValueProperties(edit1PropValue, edit1Value, "1");
                        edit1PropValue = null;
                        edit1Value = null;
                    }
                    if ((edit2PropValue != null) && (edit2Value != null))
                    {
                        HandleEditPropertyAndValueProperties(edit2PropValue, edit2Value, "2");
                        edit2PropValue = null;
                        edit2Value = null;
                    }
                    if ((edit3PropValue != null) && (edit3Value != null))
                    {
                        HandleEditPropertyAndValueProperties(edit3PropValue, edit3Value, "3");
                        edit3PropValue = null;
                        edit3Value = null;
                    }
                    if ((edit4PropValue != null) && (edit4Value != null))
                    {
                        HandleEditPropertyAndValueProperties(edit4PropValue, edit4Value, "4");
                        edit4PropValue = null;
                        edit4Value = null;
                    }
                    if (this._properties[i].Name.ToLower() == "edit1visible")
                        HandleEditVisibleProperty(this._properties[i], "1");
                    if (this._properties[i].Name.ToLower() == "edit2visible")
                        HandleEditVisibleProperty(this._properties[i], "2");
                    if (this._properties[i].Name.ToLower() == "edit3visible")
                        HandleEditVisibleProperty(this._properties[i], "3");
                    if (this._properties[i].Name.ToLower() == "edit4visible")
                        HandleEditVisibleProperty(this._properties[i], "4");
                }
            }
            /// <summary>
            /// Maps the Setting value to banner markup. With 0, the control type is switched to
            /// Text and the placeholder is removed. With 1, the placeholder names DefBannerBitmap.
            /// With 2, the Value key is looked up in the converter's file list and the placeholder
            /// names a binary for that file. Any other setting, or an empty one, leaves the text
            /// unchanged.
            /// </summary>
            private void HandleBannerBitmapProperty(VSDialogProperty vsDialogProperty)
            {
                string setting = vsDialogProperty.FindPropValue("Setting");
                if (!string.IsNullOrEmpty(setting))
                {
                    if (setting == "0")
                    {
                        ReplaceSubstring(ref _vsdContent, "Type=\"Bitmap\"", "Type=\"Text\" ");
                        RemoveSubstring(ref _vsdContent, "{BannerBitmapPlaceholder}");
                    }
                    else if (setting == "1")
                    {
                        ReplaceSubstring(ref _vsdContent, "{BannerBitmapPlaceholder}", "Text = \"DefBannerBitmap\" ");
                    }
                    else if (setting == "2")
                    {
                        string key = vsDialogProperty.FindPropValue("Value");
                        FileProperties fp;
                        // When the key is not in the file list, the placeholder stays in the text.
                        if (this._owner.Converter.fileList.TryGetValue(key, out fp))
                        {
                            // Binaries are shared by source path across the owner's dialogs, so
                            // the same file gets one entry and one Id.
                            MsiBinary msiBin = _owner.MsiBinaries.FindBySourcePath(fp.SourcePath);
                            if (msiBin == null)
                            {
                                // The "N" format gives 32 hex digits without hyphens, and the
                                // leading underscore makes sure the id never starts with a digit.
                                string binId = "_" + Guid.NewGuid().ToString("N");
                                msiBin = new MsiBinary(binId, fp.SourcePath);
                                _owner.MsiBinaries.Add(msiBin);
                            }
                            // Records that this dialog references the binary.
                            msiBin.usedIn.Add(this);
                            ReplaceSubstring(ref _vsdContent, "{BannerBitmapPlaceholder}", "Text=\"" + msiBin.Id + "\" ");
                        }
                    }
                }
            }
            /// <summary>
            /// When Value equals DefaultValue, including when both are null, only the two marker
            /// strings are removed and the text between them is not touched here. Otherwise both
            /// markers and the new value go to the four-argument ReplaceSubstring.
            /// </summary>
            private void HandleCopyrightWarningTextProperty(VSDialogProperty vsDialogProperty)
            {
                string value = vsDialogProperty.FindPropValue("Value");
                string def = vsDialogProperty.FindPropValue("DefaultValue");
                if (value == def)
                {
                    RemoveSubstring(ref _vsdContent, "{CWT_START}");
                    RemoveSubstring(ref _vsdContent, "{CWT_END}");
                }
                else
                {
                    ReplaceSubstring(ref _vsdContent, "{CWT_START}", "{CWT_END}", value);
                }
            }
            private void HandleWelcomeTextProperty(VSDialogProperty vsDialogProperty)
            {
                string value = vsDialogProperty.FindPropValue("Value");
                string def = vsDialogProperty.FindPropValue("DefaultValue");
                if (value == def)
                {
                    RemoveSubstring(ref _vsdContent, "{WT_START}");
                    RemoveSubstring(ref _vsdContent, "{WT_END}");
                }
                else
                {
                    ReplaceSubstring(ref _vsdContent, "{WT_START}", "{WT_END}", value);
                }
            }
            /// <summary>
            /// "1" removes the placeholder and leaves the progress bar visible. Any other non-empty
            /// value inserts Hidden="yes". An empty or missing value leaves the placeholder in
            /// place.
            /// </summary>
            private void HandleShowProgressBarProperty(VSDialogProperty vsDialogProperty)
            {
                string value = vsDialogProperty.FindPropValue("Value");
                if (!string.IsNullOrEmpty(value))
                {
                    if (value == "1")
                        RemoveSubstring(ref _vsdContent, "{ShowProgress}");
                    else
                        ReplaceSubstring(ref _vsdContent, "{ShowProgress}", "Hidden=\"yes\" ");
                }
            }
            private void HandleUpdateTextProperty(VSDialogProperty vsDialogProperty)
            {
                string value = vsDialogProperty.FindPropValue("Value");
                string def = vsDialogProperty.FindPropValue("DefaultValue");
                if (value == def)
                {
                    RemoveSubstring(ref _vsdContent, "{UT_START}");
                    RemoveSubstring(ref _vsdContent, "{UT_END}");
                }
                else
                {
                    ReplaceSubstring(ref _vsdContent, "{UT_START}", "{UT_END}", value);
                }
            }
            /// <summary>
            /// Only "0" writes 0; any other non-empty value, such as "True", writes 1. An empty
            /// value leaves the placeholder.
            /// </summary>
            private void HandleInstallAllUsersVisibleProperty(VSDialogProperty vsDialogProperty)
            {
                string value = vsDialogProperty.FindPropValue("Value");
                if (!string.IsNullOrEmpty(value))
                {
                    if (value == "0")
                        ReplaceSubstring(ref _vsdContent, "{FolderFormAllUsersVisiblePlaceholder}", "0");
                    else
                        ReplaceSubstring(ref _vsdContent, "{FolderFormAllUsersVisiblePlaceholder}", "1");
                }
            }
            /// <summary>
            /// Used for both EULA and readme text, which share one placeholder. Setting 0 removes
            /// the placeholder. Setting 2 replaces it with a SourceFile attribute naming the source
            /// path of the referenced file, but only when the key is in the file list. Other
            /// settings leave the placeholder.
            /// </summary>
            private void HandleLicenseReadmeProperty(VSDialogProperty vsDialogProperty)
            {
                string setting = vsDialogProperty.FindPropValue("Setting");
                if (!string.IsNullOrEmpty(setting))
                {
                    if (setting == "0")
                        RemoveSubstring(ref _vsdContent, "{SourceLicenseReadmeFilePlaceholder}");
                    else if (setting == "2")
                    {
                        string key = vsDialogProperty.FindPropValue("Value");
                        FileProperties fp;
                        if (this._owner.Converter.fileList.TryGetValue(key, out fp))
                        {
                            ReplaceSubstring(ref _vsdContent, "{SourceLicenseReadmeFilePlaceholder}", "SourceFile=\"" + fp.SourcePath + "\" ");
                        }
                    }
                }
            }
            /// <summary>
            /// "0" writes Sunken="no", and any other non-empty value writes Sunken="yes". An empty
            /// value leaves the placeholder untouched.
            /// </summary>
            private void HandleSunkenControlProperty(VSDialogProperty vsDialogProperty)
            {
                string value = vsDialogProperty.FindPropValue("Value");
                if (!string.IsNullOrEmpty(value))
                {
                    if (value == "0")
                        ReplaceSubstring(ref _vsdContent, "{SunkenControlPlaceholder}", "Sunken=\"no\" ");
                    else
                        ReplaceSubstring(ref _vsdContent, "{SunkenControlPlaceholder}", "Sunken=\"yes\" ");
                }
            }
        }
    }
}
