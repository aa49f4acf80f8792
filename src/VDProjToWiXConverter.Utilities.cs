using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using EnvDTE;
using EnvDTE80;
using Microsoft.Win32;

namespace ObroVik.Installer
{
    /// <summary>
    /// Converts VS deployment projects to VS SEUP project (based on WiX)
    /// </summary>
    partial class VDProjToWiXConverter : IDisposable
    {
        #region XmlElement processing utilities

        /// <summary>
        /// Points the WIXUI_INSTALLDIR property at the directory in elem: the first Property
        /// element whose Id matches case-insensitively has its Value attribute overwritten with
        /// elem's Id. If that property has no Value attribute, nothing is added and the method
        /// returns. elem must carry an Id attribute or the assignment throws. The tag lookup takes
        /// no namespace, so it matches on the qualified name "Property".
        /// </summary>
        void SetINSTALLDIRProperty(XmlElement elem)
        {
            if ((wxsContent != null) && (elem != null))
            {
                XmlNodeList elemList = wxsContent.WxsDocument.GetElementsByTagName("Property");
                if (elemList.Count > 0)
                {
                    foreach (XmlNode node in elemList)
                    {
                        XmlAttribute attrib = node.Attributes["Id"];
                        if ((attrib != null) && attrib.Value.Equals("WIXUI_INSTALLDIR", StringComparison.InvariantCultureIgnoreCase))
                        {
                            attrib = node.Attributes["Value"];
                            if (attrib == null) return;
                            attrib.Value = elem.Attributes["Id"].Value;
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the first Directory element in the WiX namespace whose Id equals property
        /// ignoring case, or null when none matches. Unlike the other lookups here, this one
        /// matches by local name and namespace URI.
        /// </summary>
        XmlElement FindDirectoryByProperty(string property, WixFiles wixOutput)
        {
            XmlNodeList elemList = wixOutput.WxsDocument.GetElementsByTagName("Directory", WixFiles.WixNamespaceUri);
            if (elemList.Count > 0)
            {
                foreach (XmlNode node in elemList)
                {
                    XmlAttribute attrib = node.Attributes["Id"];
                    if ((attrib != null) && attrib.Value.Equals(property, StringComparison.InvariantCultureIgnoreCase))
                        return node as XmlElement;
                }
            }
            return null;
        }

        /// <summary>
        /// Searches the folder tree depth first for a node whose normalized name equals folderId,
        /// and returns the normalized value of that node's Property attribute. Siblings are checked
        /// in order, and a non-matching node's children are searched before its next sibling. A
        /// match without a Property attribute yields an empty string. Because the caller only stops
        /// on a non-empty result, the search then goes on through the parent's remaining siblings.
        /// </summary>
        string GetFolderProperty(XmlNodeList folders, string folderId)
        {
            string retVal = string.Empty;
            XmlNode folder;
            XmlAttribute attrib;

            for (int i = 0; i < folders.Count; i++)
            {
                folder = folders[i];
                if (NormalizeId(folder.Name).Equals(folderId, StringComparison.InvariantCultureIgnoreCase))
                {
                    attrib = folder.Attributes["Property"];
                    if (attrib == null) break;
                    retVal = NormalizeId(attrib.Value);
                    break;
                }
                else if (folder.HasChildNodes)
                {
                    retVal = GetFolderProperty(folder.ChildNodes, folderId);
                    if (!String.IsNullOrEmpty(retVal)) break;
                }
            }

            return retVal;
        }

        /// <summary>
        /// Returns the first Fragment element whose Id equals id ignoring case, or null. As in
        /// GetDirectoryByName, the tag match is on the qualified name, with no namespace.
        /// </summary>
        XmlNode GetFragmentByID(WixFiles wixOutput, string id)
        {
            XmlNodeList elemList = wixOutput.WxsDocument.GetElementsByTagName("Fragment");
            if (elemList.Count > 0)
            {
                foreach (XmlNode node in elemList)
                {
                    XmlAttribute attrib = node.Attributes["Id"];
                    if ((attrib != null) && attrib.Value.Equals(id, StringComparison.InvariantCultureIgnoreCase))
                        return node;
                }
            }
            return null;
        }

        /// <summary>
        /// Matches Directory elements by their Name attribute rather than their Id, ignoring case,
        /// and returns the first in document order or null. Elements without a Name attribute are
        /// skipped.
        /// </summary>
        XmlNode GetDirectoryByName(WixFiles wixOutput, string name)
        {
            XmlNodeList elemList = wixOutput.WxsDocument.GetElementsByTagName("Directory");
            if (elemList.Count > 0)
            {
                foreach (XmlNode node in elemList)
                {
                    XmlAttribute attrib = node.Attributes["Name"];
                    if ((attrib != null) && attrib.Value.Equals(name, StringComparison.InvariantCultureIgnoreCase))
                        return node;
                }
            }
            return null;
        }

        /// <summary>
        /// Treats a missing attribute and an empty one alike, returning string.Empty for both, so
        /// callers can test the result with string.IsNullOrEmpty.
        /// </summary>
        string GetXmlAttributeValue(XmlElement element, string name)
        {
            XmlAttribute attrib = element.Attributes[name];
            if (attrib != null)
                return attrib.Value;
            else
                return string.Empty;
        }

        /// <summary>
        /// Maps the stored target platform code to a WiX platform name: "1" gives x64, "2" gives
        /// ia64, and every other value, including null or an empty string, falls through to x86.
        /// </summary>
        string TargetPlatformIndex2Platform(string index)
        {
            switch (index)
            {
                case "1":
                    return "x64";
                case "2":
                    return "ia64";
                default:
                    // default for 0
                    return "x86";
            }
        }

        /// <summary>
        /// "1" maps to low and "3" to high; any other code, including "2", gives medium.
        /// </summary>
        string ApplicationProtection2Isolation(string index)
        {
            switch (index)
            {
                case "1":
                    return "low";
                case "3":
                    return "high";
                default:
                    return "medium";
            }
        }

        /// <summary>
        /// A language code of "0" is replaced by the installed UI culture's LCID, written as a
        /// decimal string. Any other value passes through unchanged, so it is expected to be an
        /// LCID string already.
        /// </summary>
        string Language2LCID(string language)
        {
            if (language == "0")
                return CultureInfo.InstalledUICulture.LCID.ToString();
            else
                return language;
        }

        /// <summary>
        /// Only "TRUE" in any casing gives perMachine; "FALSE", other text and empty strings give
        /// perUser. value must not be null, since Equals is called on it.
        /// </summary>
        string AllUsers2InstallScope(string value)
        {
            if (value.Equals("TRUE", StringComparison.InvariantCultureIgnoreCase))
                return "perMachine";
            else
                return "perUser";
        }

        /// <summary>
        /// Pairs with AllUsers2InstallScope: a perMachine scope in any casing needs elevated
        /// privileges, and anything else is treated as limited.
        /// </summary>
        string InstallScope2Privileges(string value)
        {
            if (value.Equals("perMachine", StringComparison.InvariantCultureIgnoreCase))
                return "elevated";
            else
                return "limited";
        }

        /// <summary>
        /// "1" maps to uncompressed and "4" to cabinet. Codes 2 and 3, and any unrecognized value,
        /// give setupfile.
        /// </summary>
        string PackageFilesAs2String(string value)
        {
            switch (value)
            {
                case "1":
                    return "uncompressed";
                case "4":
                    return "cabinet";
                default:
                    // 2 & 3
                    return "setupfile";
            }
        }
        /// <summary>
        /// Only "1" means unlimited; every other value, including null, is reported as custom.
        /// </summary>
        string CabType2String(string value)
        {
            switch (value)
            {
                case "1":
                    return "unlimited";
                default:
                    return "custom";
            }
        }

        /// <summary>
        /// "1" maps to none and "3" to size. Any value outside the switch, not only 0 and 2, ends
        /// up as speed.
        /// </summary>
        string Compression2String(string value)
        {
            switch (value)
            {
                case "1":
                    return "none";
                case "3":
                    return "size";
                default:
                    // 0 or 2
                    return "speed";
            }
        }

        /// <summary>
        /// "1" gives HomeSite and "2" gives Relative. All other values, including "0" and an empty
        /// string, give Absolute.
        /// </summary>
        string PrerequisitesLocation2String(string value)
        {
            switch (value)
            {
                case "1":
                    return "HomeSite";
                case "2":
                    return "Relative";
                default:
                    return "Absolute";
            }
        }

        /// <summary>
        /// Only "1" yields Default; everything else is Loose.
        /// </summary>
        string PackageAs2String(string value)
        {
            switch (value)
            {
                case "1":
                    return "Default";
                default:
                    return "Loose";
            }
        }

        /// <summary>
        /// Codes 2 to 5 select a registration kind. "1", "0", empty and unknown codes all give
        /// DoNotRegister.
        /// </summary>
        string Register2String(string value)
        {
            switch (value)
            {
                case "2":
                    return "COM";
                case "3":
                    return "COMRelativePath";
                case "4":
                    return "COMSelfReg";
                case "5":
                    return "Font";
                default:
                    return "DoNotRegister";
            }
        }

        /// <summary>
        /// "3" gives maximized and "7" gives minimized; all other codes, including "1", give
        /// normal.
        /// </summary>
        string ShowCmd2String(string value)
        {
            switch (value)
            {
                case "3":
                    return "maximized";
                case "7":
                    return "minimized";
                default:
                    return "normal";
            }
        }

        /// <summary>
        /// "2", "3", "4" and "7" map to expandable, integer, binary and multiString. "1" and any
        /// unknown code map to string.
        /// </summary>
        string RegistryValueType2String(string value)
        {
            switch (value)
            {
                case "2":
                    return "expandable";
                case "3":
                    return "integer";
                case "4":
                    return "binary";
                case "7":
                    return "multiString";
                default:
                    // 1
                    return "string";
            }
        }

        /// <summary>
        /// "1" to "4" map to HKLM, HKCU, HKCR and HKU. "0" and any other value return an empty
        /// string, so callers get no root name for them.
        /// </summary>
        string RegistryRoot2String(string value)
        {
            switch (value)
            {
                case "1":
                    return "HKLM";
                case "2":
                    return "HKCU";
                case "3":
                    return "HKCR";
                case "4":
                    return "HKU";
                default:
                    // 0
                    return string.Empty;
            }
        }

        /// <summary>
        /// Starts from All, so unrecognized group names, including null, keep the full output set.
        /// Built and XmlSerializer both collapse to Binaries, so the mapping cannot be reversed.
        /// </summary>
        WiXProjectOutputGroups OutputGroupName2WiXValue(string groupName)
        {
            WiXProjectOutputGroups outputGroups = WiXProjectOutputGroups.All;
            switch (groupName)
            {
                case "LocalizedResourceDlls":
                    outputGroups = WiXProjectOutputGroups.Satellites;
                    break;
                case "ContentFiles":
                    outputGroups = WiXProjectOutputGroups.Content;
                    break;
                case "Built":
                case "XmlSerializer":
                    outputGroups = WiXProjectOutputGroups.Binaries;
                    break;
                case "SourceFiles":
                    outputGroups = WiXProjectOutputGroups.Sources;
                    break;
                case "Symbols":
                    outputGroups = WiXProjectOutputGroups.Symbols;
                    break;
                case "Documentation":
                    outputGroups = WiXProjectOutputGroups.Documents;
                    break;
            }
            return outputGroups;
        }

        /// <summary>
        /// Looks up the solution project entry for the file's project output GUID by scanning every
        /// key with a case-insensitive comparison instead of indexing directly. GUIDs that differ
        /// only in letter case therefore still match. Returns the stored string, or an empty string
        /// when the map is null, empty or has no match.
        /// </summary>
        string GetProjectInfo(FileProperties projectOutput)
        {
            string retval = String.Empty;
            if (_solutionProjects != null && _solutionProjects.Count > 0)
            {
                foreach (string projectKey in _solutionProjects.Keys)
                {
                    if (projectKey.Equals(projectOutput.ProjectOutputGuid, StringComparison.InvariantCultureIgnoreCase))
                    {
                        retval = (string)_solutionProjects[projectKey];
                        break;
                    }
                }
            }
            return retval;
        }


        #endregion

        #region Private - FileProperties, RegistryProperties & ShortCutProperties

        /// <summary>
        /// Returns the first entry of fileList, in its enumeration order, that is a project output
        /// (it has a non-empty canonical group name) from the given project GUID, output group and
        /// folder. The GUID and folder compare case-insensitively. Returns null when nothing fits.
        /// </summary>
        FileProperties FindProjectOutput(string projectGuid, string folderId, WiXProjectOutputGroups outputGroup)
        {
            foreach (FileProperties file in fileList.Values)
            {
                if (!string.IsNullOrEmpty(file.ProjectOutputGroupCanonicalName) &&
                    file.ProjectOutputGuid.Equals(projectGuid, StringComparison.InvariantCultureIgnoreCase) &&
                    (file.ProjectOutputGroupValue == outputGroup) &&
                    file.Folder.Equals(folderId, StringComparison.InvariantCultureIgnoreCase))
                    return file;
            }
            return null;
        }


        /// <summary>
        /// Runs the same search keyed by project output name instead of GUID, and without the
        /// folder condition. An output placed in several folders therefore returns whichever entry
        /// fileList enumerates first.
        /// </summary>
        FileProperties FindProjectOutput(string projectName, WiXProjectOutputGroups outputGroup)
        {
            foreach (FileProperties file in fileList.Values)
            {
                if (!string.IsNullOrEmpty(file.ProjectOutputGroupCanonicalName) &&
                    file.ProjectOutputName.Equals(projectName, StringComparison.InvariantCultureIgnoreCase) &&
                    (file.ProjectOutputGroupValue == outputGroup))
                    return file;
            }
            return null;
        }

        /// <summary>
        /// Collects the Ids of shortcuts whose FolderProperty equals dirId. This comparison is
        /// ordinal and case-sensitive, unlike the folder lookups above. An empty array is returned
        /// when nothing matches.
        /// </summary>
        string[] FindShortcuts(string dirId)
        {
            List<string> list = new List<string>();
            foreach (ShortcutProperties shortcut in shortcutList.Values)
            {
                if (shortcut.FolderProperty.Equals(dirId))
                    list.Add(shortcut.Id);
            }
            return list.ToArray();
        }

        /// <summary>
        /// Builds a project output name. A name containing spaces is rebuilt by capitalizing the
        /// first letter of each word and joining the words, so "my web output" becomes
        /// "MyWebOutput". If existing project output names in fileList start with the result, their
        /// count is appended: with "MyWebOutput" and "MyWebOutput_1" already present, the result is
        /// "MyWebOutput_2".
        /// </summary>
        string NormalizeProjectOutputName(string outputName, string folderId, WiXProjectOutputGroups outputGroup)
        {
            int nOutputNameCollisions = 0;
            // Splitting on single spaces leaves empty items for repeated, leading or trailing
            // spaces; they are skipped below after trimming. A name without spaces is left exactly
            // as given.
            string[] tmp = outputName.Split(new char[] { ' ' });
            if (tmp.Length > 1)
            {
                outputName = string.Empty;
                foreach (string item in tmp)
                {
                    string text = item.Trim();
                    if (!string.IsNullOrEmpty(text))
                    {
                        outputName += char.ToUpperInvariant(text[0]);
                        outputName += text.Substring(1);
                    }
                }
            }

            // The prefix test is case-sensitive. It also counts names that merely begin with the
            // result, such as "MyWebOutputTools" when the result is "MyWebOutput".
            foreach (FileProperties file in fileList.Values)
            {
                if (!string.IsNullOrEmpty(file.ProjectOutputName))
                {
                    if (file.ProjectOutputName.StartsWith(outputName))
                        nOutputNameCollisions++;
                }
            }
            if (nOutputNameCollisions > 0)
            {
                outputName = outputName + "_" + nOutputNameCollisions.ToString();
            }
            return outputName;
        }

        /// <summary>
        /// Looks up a localized property value for the converter's current languageId. Each
        /// supported language code selects an embedded XML resource string. An unsupported code
        /// leaves that string empty, and the method returns empty without parsing anything.
        /// </summary>
        string Property2LocalizedString(string propertyId)
        {
            string propString = string.Empty;
            switch (languageId)
            {
                case "0":
                    propString = ObroVik.Installer.Resources.Trial.ResData.Base0;
                    break;
                case "1028":
                    propString = ObroVik.Installer.Resources.Trial.ResData.Base1028;
                    break;
                case "1029":
                    propString = ObroVik.Installer.Resources.Trial.ResData.Base1029;
                    break;
                case "1031":
                    propString = ObroVik.Installer.Resources.Trial.ResData.Base1031;
                    break;
                case "1033":
                    propString = ObroVik.Installer.Resources.Trial.ResData.Base1033;
                    break;
                case "1036":
                    propString = ObroVik.Installer.Resources.Trial.ResData.Base1036;
                    break;
                case "1040":
                    propString = ObroVik.Installer.Resources.Trial.ResData.Base1040;
                    break;
                case "1041":
                    propString = ObroVik.Installer.Resources.Trial.ResData.Base1041;
                    break;
                case "1042":
                    propString = ObroVik.Installer.Resources.Trial.ResData.Base1042;
                    break;
                case "1045":
                    propString = ObroVik.Installer.Resources.Trial.ResData.Base1045;
                    break;
                case "1046":
                    propString = ObroVik.Installer.Resources.Trial.ResData.Base1046;
                    break;
                case "1049":
                    propString = ObroVik.Installer.Resources.Trial.ResData.Base1049;
                    break;
                case "1055":
                    propString = ObroVik.Installer.Resources.Trial.ResData.Base1055;
                    break;
                case "2052":
                    propString = ObroVik.Installer.Resources.Trial.ResData.Base2052;
                    break;
                case "3082":
                    propString = ObroVik.Installer.Resources.Trial.ResData.Base3082;
                    break;
            }

            // The resource is parsed on every call, and the first Property element whose Id
            // matches propertyId ignoring case supplies its Value attribute. A matching element
            // without a Value attribute ends the search with an empty result. Any parse error is
            // swallowed and also gives an empty string.
            if (!string.IsNullOrEmpty(propString))
            {
                try
                {
                    XmlDocument doc = new XmlDocument();
                    doc.LoadXml(propString);
                    XmlNodeList elemList = doc.GetElementsByTagName("Property");
                    if (elemList.Count > 0)
                    {
                        foreach (XmlNode node in elemList)
                        {
                            XmlAttribute attrib = node.Attributes["Id"];
                            if ((attrib != null) && attrib.Value.Equals(propertyId, StringComparison.InvariantCultureIgnoreCase))
                            {
                                attrib = node.Attributes["Value"];
                                if (attrib == null) break;
                                return attrib.Value;
                            }
                        }
                    }
                }
                catch(Exception)
                {
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Codes 1 to 4 map to the custom action file kinds. Any other value returns an empty
        /// string rather than a default kind.
        /// </summary>
        string CAFileTypeToString(string value)
        {
            switch (value)
            {
                case "1":
                    return "DLL";
                case "2":
                    return "EXE";
                case "3":
                    return "JS";
                case "4":
                    return "VBS";
            }
            return string.Empty;
        }

        /// <summary>
        /// "1" to "4" give Install, Commit, Rollback and Uninstall; any other value gives an empty
        /// string.
        /// </summary>
        string InstallAction2String(string value)
        {
            switch (value)
            {
                case "1":
                    return "Install";
                case "2":
                    return "Commit";
                case "3":
                    return "Rollback";
                case "4":
                    return "Uninstall";
            }
            return string.Empty;
        }

        /// <summary>
        /// Decides whether a source path already carries a directory part: "bin\App.dll" and
        /// "bin/App.dll" return true, while a bare "App.dll", null or an empty string return false.
        /// ResolveDependencies relies on this to pick out the files that still need resolving.
        /// </summary>
        static bool IsPath(string path)
        {
            if (string.IsNullOrEmpty(path)) return false;

            return (path.IndexOfAny(new char[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar }) >= 0);
        }

        /// <summary>
        /// Returns the text of the first direct child of parentNode whose name matches name,
        /// ignoring case. The search stops at that first match: if the match is empty, or its first
        /// child is not a text node, the result is an empty string even when a later sibling of the
        /// same name holds text. Grandchildren are never examined.
        /// </summary>
        string GetTextValueByNodeName(XmlNode parentNode, string name)
        {
            string retval = String.Empty;
            if (parentNode.HasChildNodes)
            {
                foreach (XmlNode node in parentNode.ChildNodes)
                {
                    if (node.Name.Equals(name, StringComparison.InvariantCultureIgnoreCase))
                    {
                        if (!node.HasChildNodes || node.FirstChild.NodeType != XmlNodeType.Text)
                            break;
                        retval = node.FirstChild.Value;
                        break;
                    }
                }
            }
            return retval;
        }

        /// <summary>
        /// Reads the reference entries from a project file. For Reference and ComReference
        /// elements, the text of a HintPath child is preferred, falling back to the Include
        /// attribute; the list therefore mixes file paths with assembly names such as "System.Xml,
        /// Version=...". When there are no Reference elements, AssemblyReference elements are read
        /// instead and their RelativePath attributes collected.
        /// </summary>
        ArrayList GetReferenceList(string projectPath)
        {
            ArrayList deps = new ArrayList();
            XmlDocument projectFile = null;
            try
            {
                projectFile = new XmlDocument();
                // Clearing the resolver keeps the loader from fetching any DTD or external entity
                // that the project file names.
                projectFile.XmlResolver = null;
                projectFile.Load(projectPath);
                XmlNodeList elemList = projectFile.GetElementsByTagName("Reference");
                if (elemList != null && elemList.Count > 0)
                {
                    string value;
                    XmlAttribute attrib = null;
                    for (int i = 0; i < elemList.Count; i++)
                    {
                        value = GetTextValueByNodeName(elemList[i], "HintPath");
                        if (string.IsNullOrEmpty(value))
                        {
                            attrib = elemList[i].Attributes["Include"];
                            if (attrib != null)
                                value = attrib.Value;
                        }
                        if (!string.IsNullOrEmpty(value))
                            deps.Add(value);
                    }
                    // ComReference elements are read only inside this branch, that is, only when
                    // at least one Reference element was found.
                    elemList = projectFile.GetElementsByTagName("ComReference");
                    if (elemList != null && elemList.Count > 0)
                    {
                        for (int i = 0; i < elemList.Count; i++)
                        {
                            value = GetTextValueByNodeName(elemList[i], "HintPath");
                            if (string.IsNullOrEmpty(value))
                            {
                                attrib = elemList[i].Attributes["Include"];
                                if (attrib != null)
                                    value = attrib.Value;
                            }
                            if (!string.IsNullOrEmpty(value))
                                deps.Add(value);
                        }
                    }
                }
                else
                {
                    elemList = projectFile.GetElementsByTagName("AssemblyReference");
                    if (elemList != null && elemList.Count > 0)
                    {
                        XmlAttribute attrib = null;
                        for (int i = 0; i < elemList.Count; i++)
                        {
                            attrib = elemList[i].Attributes["RelativePath"];
                            if (attrib != null)
                                deps.Add(attrib.Value);
                        }
                    }
                }
            }
            catch { }
            finally
            {
                projectFile = null;
            }
            // A load or parse failure leaves whatever was collected before it, often an empty
            // list. A missing project file is therefore not an error for callers.
            return deps;
        }

        bool IsFullyQualifiedName(string name)
        {
            return name.Split(new char[] { ',' }).Length > 1;
        }

        /// <summary>
        /// Tries to turn an assembly display name into a file path, writing it into sourcePath.
        /// First the assembly is loaded for reflection only; if it has a location, that path is
        /// used and true is returned. GAC paths are rewritten to start at the "\assembly" segment
        /// under $(env.WinDir), so "C:\Windows\assembly\GAC_MSIL\Foo\..." becomes
        /// "$(env.WinDir)\assembly\GAC_MSIL\Foo\...".
        /// </summary>
        bool ResolveFullyQualifiedName(string name, ref string sourcePath)
        {
            try
            {
                Assembly assembly = Assembly.ReflectionOnlyLoad(name);
                if (!string.IsNullOrEmpty(assembly.Location))
                {
                    sourcePath = assembly.Location;
                    if (assembly.GlobalAssemblyCache)
                    {
                        int index = sourcePath.IndexOf("\\assembly", StringComparison.InvariantCultureIgnoreCase);
                        // The test requires a non-zero index, so a path that begins with the
                        // segment is left as it is.
                        if (index > 0)
                            sourcePath = "$(env.WinDir)" + sourcePath.Substring(index);
                    }
                    return true;
                }
            }
            catch (Exception)
            {
            }
            // When loading fails, the simple name before the first comma is passed to
            // AssemblyResolver.FindGlobalAssembly. The last entry of its result becomes
            // sourcePath, with the same rewrite applied. This fallback still returns false, so the
            // caller keeps trying other sources while sourcePath may already have been changed.
            try
            {
                string asmName = name;
                string[] parts = name.Split(new char[] { ',' });
                if (parts.Length > 0)
                    asmName = parts[0].Trim();

                string[] assemblyList = AssemblyResolver.FindGlobalAssembly(asmName);
                if (assemblyList.Length > 0)
                {
                    sourcePath = assemblyList[assemblyList.Length - 1];
                    int index = sourcePath.IndexOf("\\assembly", StringComparison.InvariantCultureIgnoreCase);
                    if (index > 0)
                        sourcePath = "$(env.WinDir)" + sourcePath.Substring(index);
                }
            }
            catch (Exception)
            { 
            }
            return false;
        }

        /// <summary>
        /// Returns the simple name before the first comma, trimmed, so "Foo.Bar , Version=1.0"
        /// gives "Foo.Bar". Split always yields at least one element, so a name without commas
        /// comes back trimmed but otherwise whole.
        /// </summary>
        string GetAssemblyNameFromFQN(string assemblyName)
        {
            string[] parts = assemblyName.Split(new char[] { ',' });
            if (parts.Length > 0)
                return parts[0].Trim();
            return string.Empty;
        }

        /// <summary>
        /// Looks for the file's name among the file paths recorded for a solution project. On a
        /// match it rewrites file.SourcePath relative to WiXProjectDirectory and returns true.
        /// </summary>
        bool FindFileInVSReferencesList(FileProperties file, string projectGuid)
        {
            if (_solutionProjects == null)
                return false;
            // With no GUID given, the nearest owner up the Owner chain that has a project output
            // GUID supplies one. If no owner has one, the method returns false.
            if (string.IsNullOrEmpty(projectGuid))
            {
                FileProperties owner;
                for (owner = file.Owner; (owner != null); owner = owner.Owner)
                {
                    if (!string.IsNullOrEmpty(owner.ProjectOutputGuid))
                    {
                        projectGuid = owner.ProjectOutputGuid;
                        break;
                    }
                }
            }
            if (!string.IsNullOrEmpty(projectGuid))
            {
                string text = (string)_solutionProjects[projectGuid];
                if (!string.IsNullOrEmpty(text))
                {
                    string fileName = Path.GetFileName(file.SourcePath);

                    // The entry needs at least four semicolon-separated fields. The second is the
                    // project file path, used to root relative entries, and the fourth holds one
                    // file path per line.
                    string[] parts = text.Split(new char[] { ';' });
                    if (parts.Length >= 4)
                    {
                        using (StringReader reader = new StringReader(parts[3]))
                        {
                            string filePath;
                            while (true)
                            {
                                // The loop ends at the first empty line or at the end of the text,
                                // so entries after a blank line are never compared.
                                filePath = reader.ReadLine();
                                if (!string.IsNullOrEmpty(filePath))
                                {
                                    // Only file names are compared, ignoring case, so the first
                                    // listed "lib\Foo.dll" matches any "Foo.dll" regardless of its
                                    // folder.
                                    if (fileName.Equals(Path.GetFileName(filePath), StringComparison.InvariantCultureIgnoreCase))
                                    {
                                        file.SourcePath = filePath;
                                        if (!Path.IsPathRooted(file.SourcePath))
                                            file.SourcePath = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(parts[1]), file.SourcePath));
                                        file.SourcePath = Path.Combine(GetRelativeDirectory(WiXProjectDirectory, Path.GetDirectoryName(file.SourcePath)), Path.GetFileName(file.SourcePath));
                                        return true;
                                    }
                                }
                                else
                                {
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Walks the dependency tree depth first. A file that is not excluded and whose SourcePath
        /// has no directory part is handed to ResolveFile. Its result is ignored, so unresolved
        /// files keep their bare names. Children are visited even when their parent is excluded.
        /// </summary>
        void ResolveDependencies(List<FileProperties> list)
        {
            foreach (FileProperties file in list)
            {
                if (!file.Exclude && !IsPath(file.SourcePath))
                    ResolveFile(file);
                if (file.Dependencies != null)
                    ResolveDependencies(file.Dependencies);
            }
        }

        /// <summary>
        /// Collects the GUIDs of projects referenced by a project file and, recursively, of the
        /// projects those reference. Two reference shapes are read: ReferencedProjectIdentifier
        /// with RelativePathToProject attributes, or an Include attribute with a Project child
        /// whose first child's value is the GUID. Relative paths are resolved against the
        /// referencing project's folder. A load or parse failure is swallowed, and the GUIDs
        /// gathered before it are returned.
        /// </summary>
        List<string> EnumerateDependentProjectGuids(string projectFilePath)
        {
            List<string> list = new List<string>();
            try
            {
                XmlDocument xDoc = new XmlDocument();
                xDoc.XmlResolver = null;
                xDoc.Load(projectFilePath);

                XmlNodeList elemList = xDoc.GetElementsByTagName("ProjectReference");
                if (elemList.Count > 0)
                {
                    string relativePath;
                    XmlElement projectElement;
                    List<string> referencedProjectPaths = new List<string>();
                    foreach (XmlNode node in elemList)
                    {
                        relativePath = String.Empty;
                        XmlElement element = node as XmlElement;
                        if (element != null)
                        {
                            if (element.HasAttribute("ReferencedProjectIdentifier") && element.HasAttribute("RelativePathToProject"))
                            {
                                list.Add(element.Attributes["ReferencedProjectIdentifier"].Value);
                                relativePath = element.Attributes["RelativePathToProject"].Value;
                            }
                            else
                            {
                                if (element.HasChildNodes && element.HasAttribute("Include"))
                                {
                                    projectElement = element["Project"];
                                    if ((projectElement != null) && projectElement.FirstChild != null)
                                    {
                                        list.Add(projectElement.FirstChild.Value);
                                        relativePath = element.Attributes["Include"].Value;
                                    }
                                }
                            }
                        }
                        if (!string.IsNullOrEmpty(relativePath))
                        {
                            if (!Path.IsPathRooted(relativePath))
                                relativePath = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(projectFilePath), relativePath));
                            referencedProjectPaths.Add(relativePath);
                        }

                        // add project references recursively
                        foreach (string referencedProjectPath in referencedProjectPaths)
                            list.AddRange(EnumerateDependentProjectGuids(referencedProjectPath));
                    }
                }
            }
            catch (Exception) { }
            return list;
        }

        /// <summary>
        /// Builds the ordered list of GUIDs that ResolveFile searches. It starts with the direct
        /// owner's GUID, so file.Owner must not be null. It then adds the GUIDs of projects
        /// referenced by the nearest owner that has a GUID. That owner's project file path is the
        /// second semicolon-separated field of its _solutionProjects entry.
        /// </summary>
        List<string> GetReferencedProjectGuids(FileProperties file)
        {
            List<string> list = new List<string>();
            list.Add(file.Owner.ProjectOutputGuid);

            string ownerProjectGuid = string.Empty;
            for (FileProperties owner = file.Owner; owner != null; owner = owner.Owner)
            {
                if (!string.IsNullOrEmpty(owner.ProjectOutputGuid))
                {
                    ownerProjectGuid = owner.ProjectOutputGuid;
                    break;
                }
            }

            if (!string.IsNullOrEmpty(ownerProjectGuid))
            {
                string projectInfo = (string)_solutionProjects[ownerProjectGuid];
                if (!string.IsNullOrEmpty(projectInfo))
                {
                    string[] parts = projectInfo.Split(new char[] { ';' });
                    if (parts.Length >= 2)
                        list.AddRange(EnumerateDependentProjectGuids(parts[1]));
                }
            }
            return list;
        }

        /// <summary>
        /// Tries to replace file.SourcePath, a bare file name, with a path relative to
        /// WiXProjectDirectory, returning true on success. Whether the direct owner has a project
        /// output GUID decides the strategy. If every attempt fails, the file's assembly display
        /// name is tried last.
        /// </summary>
        bool ResolveFile(FileProperties file)
        {
            if (string.IsNullOrEmpty(file.Owner.ProjectOutputGuid))
            {
                // Without a GUID, the owner is treated as a plain file. A file of the same name
                // beside the owner on disk is tried first, with a relative owner path rooted at
                // WiXProjectDirectory. After that come the file lists of the nearest owner project
                // up the chain.
                string ownerPath = file.Owner.SourcePath;
                if (IsPath(ownerPath))
                {
                    if (!Path.IsPathRooted(ownerPath))
                        ownerPath = Path.GetFullPath(Path.Combine(WiXProjectDirectory, ownerPath));
                    // Only the file name of SourcePath is kept, so any folder part it carries is
                    // dropped when looking beside the owner.
                    string siblingPath = Path.Combine(Path.GetDirectoryName(ownerPath), Path.GetFileName(file.SourcePath));
                    if (File.Exists(siblingPath))
                    {
                        file.SourcePath = Path.Combine(GetRelativeDirectory(WiXProjectDirectory, Path.GetDirectoryName(siblingPath)), Path.GetFileName(siblingPath));
                        return true;
                    }
                }
                if (FindFileInVSReferencesList(file, string.Empty))
                    return true;
            }
            else
            {
                if (_solutionProjects != null)
                {
                    foreach (string projectGuid in GetReferencedProjectGuids(file))
                    {
                        if (FindFileInVSReferencesList(file, projectGuid))
                            return true;

                        string text = (string)_solutionProjects[projectGuid];
                        if (!string.IsNullOrEmpty(text))
                        {
                            string originalFileName = Path.GetFileNameWithoutExtension(file.SourcePath);
                            string[] parts = text.Split(new char[] { ';' });
                            // The project entry needs at least three fields here, though only the
                            // second, the project file path, is read.
                            if (parts.Length >= 3)
                            {
                                ArrayList refFiles = GetReferenceList(parts[1]);
                                foreach (string reference in refFiles)
                                {
                                    if (IsPath(reference))
                                    {
                                        string referencedFileName = Path.GetFileNameWithoutExtension(reference);
                                        if (originalFileName.Equals(referencedFileName, StringComparison.InvariantCultureIgnoreCase))
                                        {
                                            string newSourcePath = reference;
                                            if (!Path.IsPathRooted(newSourcePath))
                                                newSourcePath = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(parts[1]), newSourcePath));

                                            if (File.Exists(newSourcePath))
                                            {
                                                file.SourcePath = Path.Combine(GetRelativeDirectory(WiXProjectDirectory, Path.GetDirectoryName(newSourcePath)), Path.GetFileName(newSourcePath));
                                                return true;
                                            }
                                            // A matching path reference that does not exist on
                                            // disk ends the scan of this project's references, and
                                            // the loop moves on to the next GUID.
                                            break;
                                        }
                                    }
                                    else if (IsFullyQualifiedName(reference))
                                    {
                                        string asmName = GetAssemblyNameFromFQN(reference);
                                        if (originalFileName.Equals(asmName, StringComparison.InvariantCultureIgnoreCase))
                                        {
                                            // SourcePath is passed by ref, so it is a field.
                                            // ResolveFullyQualifiedName may overwrite it even when
                                            // it returns false, and later attempts then start from
                                            // the new value.
                                            if (ResolveFullyQualifiedName(reference, ref file.SourcePath))
                                                return true;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // The last resort for any file is its own assembly display name, resolved through
            // assembly loading when it contains a comma.
            if (!string.IsNullOrEmpty(file.AssemblyDisplayName) && IsFullyQualifiedName(file.AssemblyDisplayName))
            {
                if (ResolveFullyQualifiedName(file.AssemblyDisplayName, ref file.SourcePath))
                    return true;
            }

            return false;
        }

        #endregion

        #region Bootstrapper Prerequisites

        /// <summary>
        /// Finds a Windows SDK folder for the given version from HKLM. The version key's
        /// InstallationFolder is accepted only if it contains a BootStrapper folder with at least
        /// one subfolder. Otherwise the parent key's CurrentInstallFolder is tested the same way,
        /// so different versions can return the same folder; GetBootstrapperLocations filters out
        /// such repeats. An empty result means neither candidate qualified.
        /// </summary>
        static string GetSDKRootDirectory(string sdkVersion)
        {
            string sdkPath = string.Empty;
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\Microsoft SDKs\\Windows\\" + sdkVersion, false))
            {
                if (key != null)
                {
                    sdkPath = (string)key.GetValue("InstallationFolder", string.Empty);
                    if (!string.IsNullOrEmpty(sdkPath))
                    {
                        if (!Directory.Exists(Path.Combine(sdkPath, "BootStrapper")))
                        {
                            sdkPath = string.Empty;
                        }
                        else
                        {
                            string[] directories = Directory.GetDirectories(Path.Combine(sdkPath, "BootStrapper"));
                            if (directories.Length == 0)
                                sdkPath = string.Empty;
                        }
                    }
                }
            }
            if (string.IsNullOrEmpty(sdkPath))
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\Microsoft SDKs\\Windows", false))
                {
                    if (key != null)
                    {
                        sdkPath = (string)key.GetValue("CurrentInstallFolder", string.Empty);
                        if (!string.IsNullOrEmpty(sdkPath))
                        {
                            if (!Directory.Exists(Path.Combine(sdkPath, "BootStrapper")))
                            {
                                sdkPath = string.Empty;
                            }
                            else
                            {
                                string[] directories = Directory.GetDirectories(Path.Combine(sdkPath, "BootStrapper"));
                                if (directories.Length == 0)
                                    sdkPath = string.Empty;
                            }
                        }
                    }
                }
            }
            return sdkPath;
        }

        /// <summary>
        /// Reads the Path value of the given generic bootstrapper version key and moves up one
        /// folder, so "C:\X\Bootstrapper\" becomes "C:\X\". That parent is returned only if it
        /// holds a BootStrapper folder with at least one subfolder; otherwise the result is empty.
        /// </summary>
        static string GetGenericBootstrapperPath(string bootstrapperVersion)
        {
            string sdkPath = string.Empty;
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\GenericBootstrapper\\" + bootstrapperVersion, false))
            {
                if (key != null)
                {
                    sdkPath = (string)key.GetValue("Path", string.Empty);
                    if (!string.IsNullOrEmpty(sdkPath))
                    {
                        sdkPath = Path.GetFullPath(Path.Combine(sdkPath, "..\\"));
                        if (!Directory.Exists(Path.Combine(sdkPath, "BootStrapper")))
                        {
                            sdkPath = string.Empty;
                        }
                        else
                        {
                            string[] directories = Directory.GetDirectories(Path.Combine(sdkPath, "BootStrapper"));
                            if (directories.Length == 0)
                                sdkPath = string.Empty;
                        }
                    }
                }
            }
            return sdkPath;
        }

        /// <summary>
        /// Serves as the predicate for List.Exists, which passes only the element. The value to
        /// compare against is therefore read from the static searchText field, which must be set
        /// just before each Exists call. The comparison ignores case under invariant culture rules,
        /// but "C:\SDK" and "C:\SDK\" still differ.
        /// </summary>
        static bool IsTextExists(string s)
        {
            if (CaseInsensitiveComparer.DefaultInvariant.Compare(s, searchText) == 0)
                return true;
            return false;
        }

        /// <summary>
        /// Builds the list of bootstrapper roots in priority order: SDK versions v8.0A, v7.1, v7.0A
        /// and v6.0A, then generic bootstrapper versions 3.5, 4.0 and 11.0, then the .NET Framework
        /// sdkInstallRootv2.0 value. Empty results are skipped. Each later candidate is added only
        /// if no case-insensitively equal entry is already present.
        /// </summary>
        List<string> GetBootstrapperLocations()
        {
            List<string> locations = new List<string>();

            // The first candidate goes in without a duplicate check because the list is still
            // empty at that point.
            string bootstrapperLocation = GetSDKRootDirectory("v8.0A");
            if (!string.IsNullOrEmpty(bootstrapperLocation))
                locations.Add(bootstrapperLocation);

            bootstrapperLocation = GetSDKRootDirectory("v7.1");
            if (!string.IsNullOrEmpty(bootstrapperLocation))
            {
                searchText = bootstrapperLocation;
                if (!locations.Exists(IsTextExists))
                    locations.Add(bootstrapperLocation);
            }
            bootstrapperLocation = GetSDKRootDirectory("v7.0A");
            if (!string.IsNullOrEmpty(bootstrapperLocation))
            {
                searchText = bootstrapperLocation;
                if (!locations.Exists(IsTextExists))
                    locations.Add(bootstrapperLocation);
            }
            bootstrapperLocation = GetSDKRootDirectory("v6.0A");
            if (!string.IsNullOrEmpty(bootstrapperLocation))
            {
                searchText = bootstrapperLocation;
                if (!locations.Exists(IsTextExists))
                    locations.Add(bootstrapperLocation);
            }
            bootstrapperLocation = GetGenericBootstrapperPath("3.5");
            if (!string.IsNullOrEmpty(bootstrapperLocation))
            {
                searchText = bootstrapperLocation;
                if (!locations.Exists(IsTextExists))
                    locations.Add(bootstrapperLocation);
            }
            bootstrapperLocation = GetGenericBootstrapperPath("4.0");
            if (!string.IsNullOrEmpty(bootstrapperLocation))
            {
                searchText = bootstrapperLocation;
                if (!locations.Exists(IsTextExists))
                    locations.Add(bootstrapperLocation);
            }
            bootstrapperLocation = GetGenericBootstrapperPath("11.0");
            if (!string.IsNullOrEmpty(bootstrapperLocation))
            {
                searchText = bootstrapperLocation;
                if (!locations.Exists(IsTextExists))
                    locations.Add(bootstrapperLocation);
            }
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\.NETFramework", false))
            {
                if (key != null)
                {
                    // Unlike the other candidates, this value is added without checking for a
                    // BootStrapper folder.
                    bootstrapperLocation = (string)key.GetValue("sdkInstallRootv2.0", string.Empty);
                    if (!string.IsNullOrEmpty(bootstrapperLocation))
                    {
                        searchText = bootstrapperLocation;
                        if (!locations.Exists(IsTextExists))
                            locations.Add(bootstrapperLocation);
                    }
                }
            }

            return locations;
        }
        #endregion

    }
}
