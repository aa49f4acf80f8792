/*
 * Turns the setup data held by this partial class (file, shortcut and custom-action collections,
 * plus the manufacturer and product names) into WiX XML under given Directory or sequence
 * elements. CreateComponents and CreateProjectOutputs are called once per Directory element. Each
 * returns the Ids of the components it made or reserved, so the caller can reference them. Both
 * fall back on CreateDirectoryComponent for per-user folders and record on each matched
 * FileProperties whether it sits in a user profile. PopulateInstallSequenceWithCustomActions is
 * separate: it writes Custom entries into an install sequence, chaining each action after the one
 * before it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Microsoft.Win32;
using EnvDTE;

namespace ObroVik.Installer
{
    internal partial class VDProjToWiXConverter : IDisposable
    {
        /// <summary>
        /// Target document for the sequence and file-type elements; the component builders instead
        /// write to the wixOutput document passed to them.
        /// </summary>
        private WixFiles wxsContent;

        /// <summary>
        /// Populate the given install sequence with the installer and custom actions.
        /// </summary>
        private void PopulateInstallSequenceWithCustomActions(XmlElement sequenceElem)
        {
            #region handle folder custom actions
            // Folder custom actions are placed by an explicit Sequence number, or Before a named
            // action when one is set; they are not part of the After-chain built for file custom
            // actions below.
            if (folderCustomActionList.Count > 0)
            {
                XmlElement customActionElem;

                foreach (FolderCustomActionProperties folderCustomAction in folderCustomActionList)
                {
                    customActionElem = wxsContent.WxsDocument.CreateElement("Custom", WixFiles.WixNamespaceUri);
                    AddXmlAttribute(customActionElem, "Action", folderCustomAction.Id, wxsContent);
                    if (string.IsNullOrEmpty(folderCustomAction.BeforeActionName))
                        AddXmlAttribute(customActionElem, "Sequence", folderCustomAction.Sequence, wxsContent);
                    else
                        AddXmlAttribute(customActionElem, "Before", folderCustomAction.BeforeActionName, wxsContent);

                    // The condition goes in as a CDATA section, so characters such as < and & in
                    // Installer conditions need no escaping.
                    customActionElem.AppendChild(wxsContent.WxsDocument.CreateCDataSection(folderCustomAction.Condition));

                    InsertNewXmlNode(sequenceElem, customActionElem, wxsContent);
                }
            }
            #endregion
            #region handle file custom actions (installer classes)
            {
                // Two independent chains are built here: non-uninstall actions start after
                // StartServices and uninstall actions after MsiUnpublishAssemblies. Each emitted
                // action becomes the anchor for the next one in its chain, so actions run in the
                // order customActionList.Values yields them.
                XmlElement customActionElem, customActionDataElem;
                string lastInstallAction = "StartServices",
                       lastUninstallAction = "MsiUnpublishAssemblies",
                       customActionName;
                foreach (CustomActionProperties customAction in customActionList.Values)
                {
                    customActionElem = wxsContent.WxsDocument.CreateElement("Custom", WixFiles.WixNamespaceUri);
                    // Installer-class actions get a companion property-setting action placed just
                    // before them. For Identifier ca1 and InstallAction Install, the first in the
                    // chain is ca1.Install.SetProperty After StartServices, then ca1.Install After
                    // ca1.Install.SetProperty.
                    if (customAction.InstallerClass)
                    {
                        customActionDataElem = wxsContent.WxsDocument.CreateElement("Custom", WixFiles.WixNamespaceUri);
                        customActionName = customAction.Identifier + "." + customAction.InstallAction + ".SetProperty";
                        AddXmlAttribute(customActionDataElem, "Action", customActionName, wxsContent);
                        // Only the exact value Uninstall joins the uninstall chain; any other
                        // InstallAction, such as Commit or Rollback, is chained with the install
                        // actions.
                        if (customAction.InstallAction == "Uninstall")
                        {
                            AddXmlAttribute(customActionDataElem, "After", lastUninstallAction, wxsContent);
                            lastUninstallAction = customActionName;
                        }
                        else
                        {
                            AddXmlAttribute(customActionDataElem, "After", lastInstallAction, wxsContent);
                            lastInstallAction = customActionName;
                        }
                        customActionDataElem.AppendChild(wxsContent.WxsDocument.CreateCDataSection(customAction.Condition));

                        InsertNewXmlNode(sequenceElem, customActionDataElem, wxsContent);

                        // Overwrites the SetProperty name so the main Custom element built after
                        // the branch uses Identifier.InstallAction.
                        customActionName = customAction.Identifier + "." + customAction.InstallAction;
                    }
                    else
                    {
                        // Script actions get a SetProperty step only when they carry
                        // CustomActionData; it is named Identifier.SetProperty and shares the main
                        // action's condition.
                        if (customAction.FileType == "JS" || customAction.FileType == "VBS")
                        {
                            if (!string.IsNullOrEmpty(customAction.CustomActionData))
                            {
                                customActionDataElem = wxsContent.WxsDocument.CreateElement("Custom", WixFiles.WixNamespaceUri);
                                customActionName = customAction.Identifier + ".SetProperty";
                                AddXmlAttribute(customActionDataElem, "Action", customActionName, wxsContent);
                                if (customAction.InstallAction == "Uninstall")
                                {
                                    AddXmlAttribute(customActionDataElem, "After", lastUninstallAction, wxsContent);
                                    lastUninstallAction = customActionName;
                                }
                                else
                                {
                                    AddXmlAttribute(customActionDataElem, "After", lastInstallAction, wxsContent);
                                    lastInstallAction = customActionName;
                                }
                                customActionDataElem.AppendChild(wxsContent.WxsDocument.CreateCDataSection(customAction.Condition));

                                InsertNewXmlNode(sequenceElem, customActionDataElem, wxsContent);
                            }
                        }
                        // Executable and script actions use the bare Identifier; for scripts this
                        // replaces the SetProperty name chosen above.
                        customActionName = customAction.Identifier;
                    }
                    // Shared tail for all kinds: the main action is appended to its chain after
                    // any SetProperty step emitted in this same iteration.
                    AddXmlAttribute(customActionElem, "Action", customActionName, wxsContent);
                    if (customAction.InstallAction == "Uninstall")
                    {
                        AddXmlAttribute(customActionElem, "After", lastUninstallAction, wxsContent);
                        lastUninstallAction = customActionName;
                    }
                    else
                    {
                        AddXmlAttribute(customActionElem, "After", lastInstallAction, wxsContent);
                        lastInstallAction = customActionName;
                    }
                    customActionElem.AppendChild(wxsContent.WxsDocument.CreateCDataSection(customAction.Condition));

                    InsertNewXmlNode(sequenceElem, customActionElem, wxsContent);
                }
            }
            #endregion
        }

        /// <summary>
        /// Splits a folder's default-location string on backslashes and expands the bracketed
        /// Manufacturer and ProductName properties into the stored names. For
        /// [ProgramFilesFolder][Manufacturer]\[ProductName], the result is "[ProgramFilesFolder",
        /// manufacturer, productName. Any other bracketed piece is kept without its closing
        /// bracket.
        /// </summary>
        private ArrayList ParseDefaultLocation(string defaultLocation)
        {
            ArrayList result = new ArrayList();
            // A null defaultLocation throws here; an empty or doubled backslash produces an empty
            // segment, which falls to the else branch and is added as an empty string.
            string[] segments = defaultLocation.Split(new char[] { '\\', '\\' });
            if (segments.Length > 0)
            {
                foreach (string segment in segments)
                {
                    // Only segments that contain ']' are broken apart; pieces left empty by the
                    // split (such as the text after a final ']') are skipped.
                    string[] pieces = segment.Split(new char[] { ']' });
                    if (pieces.Length > 1)
                    {
                        foreach (string piece in pieces)
                        {
                            if (!string.IsNullOrEmpty(piece))
                                if (piece.StartsWith("[Manufacturer", StringComparison.InvariantCultureIgnoreCase))
                                    result.Add(manufacturer);
                                else if (piece.StartsWith("[ProductName", StringComparison.InvariantCultureIgnoreCase))
                                    result.Add(productName);
                                else
                                    result.Add(piece);
                        }
                    }
                    else
                    {
                        // A segment without any ']' is kept whole, e.g. a plain folder name.
                        result.Add(segment);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Adds an advertised ProgId to the component for each file type of the file, with one
        /// Extension child per listed extension and every verb repeated under each extension. It
        /// builds through the wxsContent field rather than a passed document; CreateComponents
        /// calls it only when FileTypes is not null.
        /// </summary>
        private void CreateFileTypes(XmlElement parentCompElem, FileProperties file)
        {
            XmlElement progIdElem, fileTypeElem, verbElem;
            string[] values;
            foreach (FileTypeProperties fileType in file.FileTypes)
            {
                progIdElem = wxsContent.WxsDocument.CreateElement("ProgId", WixFiles.WixNamespaceUri);
                AddXmlAttribute(progIdElem, "Id", fileType.Name, wxsContent);
                if (!string.IsNullOrEmpty(fileType.Description))
                    AddXmlAttribute(progIdElem, "Description", fileType.Description, wxsContent);
                if (!string.IsNullOrEmpty(fileType.IconId))
                    AddXmlAttribute(progIdElem, "Icon", fileType.IconId, wxsContent);
                // Every ProgId is written as advertised, whatever the file type says.
                AddXmlAttribute(progIdElem, "Advertise", "yes", wxsContent);

                InsertNewXmlNode(parentCompElem, progIdElem, wxsContent);

                if (!string.IsNullOrEmpty(fileType.Extension))
                {
                    // Extensions are semicolon-separated. For "txt; log;" the trimmed values are
                    // txt and log, and the trailing empty entry is skipped.
                    values = fileType.Extension.Split(new char[] { ';' });

                    foreach (string value in values)
                    {
                        string val = value.Trim();
                        if (!string.IsNullOrEmpty(val))
                        {
                            fileTypeElem = wxsContent.WxsDocument.CreateElement("Extension", WixFiles.WixNamespaceUri);
                            AddXmlAttribute(fileTypeElem, "Id", val, wxsContent);
                            AddXmlAttribute(fileTypeElem, "ContentType", fileType.MIME, wxsContent);

                            InsertNewXmlNode(progIdElem, fileTypeElem, wxsContent);

                            // All verbs of the file type are copied under each extension, so two
                            // extensions with three verbs give six Verb elements.
                            foreach (VerbProperties verb in fileType.VerbList)
                            {
                                verbElem = wxsContent.WxsDocument.CreateElement("Verb", WixFiles.WixNamespaceUri);
                                AddXmlAttribute(verbElem, "Id", verb.Verb, wxsContent);
                                AddXmlAttribute(verbElem, "Command", verb.Command, wxsContent);
                                AddXmlAttribute(verbElem, "Argument", verb.Argument, wxsContent);
                                AddXmlAttribute(verbElem, "Sequence", verb.Order, wxsContent);

                                InsertNewXmlNode(fileTypeElem, verbElem, wxsContent);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds a component that only removes the directory on uninstall, plus an HKCU key-path
        /// value for per-user folders. It returns the new component Id in a one-item list, or an
        /// empty list when a child with that Id already exists.
        /// </summary>
        private List<string> CreateDirectoryComponent(XmlElement directoryElem, string registryValue, bool userProfile, WixFiles wixOutput)
        {
            List<string> result = new List<string>();

            bool componentExists = false;
            XmlAttribute childIdAttr;
            string dirCompId;
            string folder;

            // The directory element must have an Id attribute; otherwise this line throws.
            folder = directoryElem.Attributes["Id"].Value;

            // Without a caller-supplied value, the registry value text falls back to the quoted
            // directory name, e.g. 'Bin' directory; it stays empty if there is no Name attribute.
            // It is only written when userProfile is true.
            if (string.IsNullOrEmpty(registryValue))
                if (directoryElem.HasAttribute("Name"))
                    registryValue = "'" + directoryElem.Attributes["Name"].Value + "' directory";

            // Folder Ids already starting with dir get only com_ prefixed: dir_Bin gives
            // com_dir_Bin, while MyFolder gives com_dirMyFolder.
            dirCompId = (folder.StartsWith("dir")) ? "com_" + folder : "com_dir" + folder;
            foreach (XmlNode compNode in directoryElem.ChildNodes)
            {
                // Non-element children such as comments have no attribute collection, hence the
                // null-conditional access; the Id comparison ignores case.
                childIdAttr = compNode.Attributes?["Id"];
                if (childIdAttr != null && (childIdAttr.Value.Equals(dirCompId, StringComparison.InvariantCultureIgnoreCase)))
                {
                    componentExists = true;
                    break;
                }
            }

            if (!componentExists)
            {
                XmlElement dirComp, removeFolderElem, registryValueElem;

                #region directory component
                dirComp = wixOutput.WxsDocument.CreateElement("Component", WixFiles.WixNamespaceUri);
                AddXmlAttribute(dirComp, "Id", dirCompId, wixOutput);
                AddXmlAttribute(dirComp, "Guid", CreateNewGuid(), wixOutput);
                AddXmlAttribute(dirComp, "Transitive", "no", wixOutput);

                InsertNewXmlNode(directoryElem, dirComp, wixOutput);
                result.Add(dirCompId);

                #region remove folder
                removeFolderElem = wixOutput.WxsDocument.CreateElement("RemoveFolder", WixFiles.WixNamespaceUri);
                // The Id is a fresh GUID with hyphens turned into underscores and an underscore
                // prefix, so it is unique per call and has no hyphens or leading digit.
                AddXmlAttribute(removeFolderElem, "Id", "_" + CreateNewGuid().Replace("-", "_"), wixOutput);
                AddXmlAttribute(removeFolderElem, "On", "uninstall", wixOutput);
                InsertNewXmlNode(dirComp, removeFolderElem, wixOutput);
                #endregion

                #region registry value (if user profile)
                // A per-user component gets an HKCU registry value as its key path, keyed by the
                // component Id under the product's Installer key.
                if (userProfile)
                {
                    registryValueElem = wixOutput.WxsDocument.CreateElement("RegistryValue", WixFiles.WixNamespaceUri);
                    AddXmlAttribute(registryValueElem, "Root", "HKCU", wixOutput);
                    AddXmlAttribute(registryValueElem, "Key", @"Software\[Manufacturer]\[ProductName]\Installer", wixOutput);
                    AddXmlAttribute(registryValueElem, "Name", dirCompId, wixOutput);
                    AddXmlAttribute(registryValueElem, "Type", "string", wixOutput);
                    AddXmlAttribute(registryValueElem, "Value", registryValue, wixOutput);
                    AddXmlAttribute(registryValueElem, "KeyPath", "yes", wixOutput);

                    InsertNewXmlNode(dirComp, registryValueElem, wixOutput);
                }
                #endregion
                #endregion
            }
            return result;
        }

        #region CreateComponents
        /// <summary>
        /// Builds the components for one Directory element. It first creates a directory component
        /// when the folder needs one, carrying folder creation, removal, condition, per-user key
        /// path and shortcuts. It then creates one component per file that belongs to the folder.
        /// The directory component is handed back through dirCompElem; it is left as the caller
        /// passed it when none is created. The returned list holds every component Id made or
        /// reserved here.
        /// </summary>
        private List<string> CreateComponents(XmlElement directoryElem, bool alwaysCreate, string dirCondition, bool transitive, bool userProfile, bool isWebDir, WixFiles wixOutput, ref XmlElement dirCompElem)
        {
            List<string> result = new List<string>();

            // Both Id and Name must be present on the directory element, or these lookups throw.
            string folder = directoryElem.Attributes["Id"].Value;
            string dirName = directoryElem.Attributes["Name"].Value;
            List<FileProperties> files = new List<FileProperties>();

            string[] shortcutIds = FindShortcuts(folder);
            // The conditional binds last, so this is true when any of the first four tests holds,
            // or else when isWebDir is true.
            bool createDir = alwaysCreate || !string.IsNullOrEmpty(dirCondition) || transitive || shortcutIds.Length > 0 ? true : isWebDir;

            #region create empty directory component if required
            // Per-user folders need a component for their HKCU key path even without other
            // reasons, unless the folder is a predefined one.
            if (createDir || (userProfile && !IsPreDefinedFolderId(folder)))
            {
                XmlAttribute childIdAttr;
                string compId;
                XmlElement createFolderElem, removeFolderElem, conditionElem, registryValueElem;
                XmlElement shortcutElem, iconElem;
                FileProperties file;

                #region remove the placeholder for this directory from the current .wxs file
                // Remove the placeholder for this directory from the current .wxs file
                compId = "com_dir" + folder;
                // Only the first child whose Id matches com_dir plus the folder, ignoring case, is
                // removed. The loop stops right after, so the live ChildNodes list is not walked
                // further once it has changed.
                foreach (XmlNode dirChild in directoryElem.ChildNodes)
                {
                    childIdAttr = dirChild.Attributes?["Id"];
                    if (childIdAttr != null && (childIdAttr.Value.Equals(compId, StringComparison.InvariantCultureIgnoreCase)))
                    {
                        directoryElem.RemoveChild(dirChild);
                        break;
                    }
                }
                #endregion

                #region directory component
                dirCompElem = wixOutput.WxsDocument.CreateElement("Component", WixFiles.WixNamespaceUri);
                AddXmlAttribute(dirCompElem, "Id", compId, wixOutput);
                AddXmlAttribute(dirCompElem, "Guid", CreateNewGuid(), wixOutput);
                AddXmlAttribute(dirCompElem, "Transitive", transitive ? "yes" : "no", wixOutput);

                // Unlike the other insertions, this call passes 0 as an extra argument.
                InsertNewXmlNode(directoryElem, dirCompElem, 0, wixOutput);
                result.Add(compId);

                // A CreateFolder entry is written only when the caller forces creation; a
                // condition, transitivity or shortcuts alone do not add it.
                if (alwaysCreate)
                {
                    #region create folder element
                    createFolderElem = wixOutput.WxsDocument.CreateElement("CreateFolder", WixFiles.WixNamespaceUri);
                    AddXmlAttribute(createFolderElem, "Directory", folder, wixOutput);
                    InsertNewXmlNode(dirCompElem, createFolderElem, wixOutput);
                    #endregion
                }

                #region remove folder
                removeFolderElem = wixOutput.WxsDocument.CreateElement("RemoveFolder", WixFiles.WixNamespaceUri);
                AddXmlAttribute(removeFolderElem, "Id", "_" + CreateNewGuid().Replace("-", "_"), wixOutput);
                AddXmlAttribute(removeFolderElem, "On", "uninstall", wixOutput);
                InsertNewXmlNode(dirCompElem, removeFolderElem, wixOutput);
                #endregion

                #region condition
                if (!string.IsNullOrEmpty(dirCondition))
                {
                    conditionElem = wixOutput.WxsDocument.CreateElement("Condition", WixFiles.WixNamespaceUri);
                    // The directory condition is added as a text node, while file conditions below
                    // use CDATA.
                    conditionElem.AppendChild(wixOutput.WxsDocument.CreateTextNode(dirCondition));

                    InsertNewXmlNode(dirCompElem, conditionElem, wixOutput);
                }
                #endregion

                #region registry value (if user profile)
                if (userProfile)
                {
                    registryValueElem = wixOutput.WxsDocument.CreateElement("RegistryValue", WixFiles.WixNamespaceUri);
                    AddXmlAttribute(registryValueElem, "Root", "HKCU", wixOutput);
                    AddXmlAttribute(registryValueElem, "Key", @"Software\[Manufacturer]\[ProductName]\Installer", wixOutput);
                    AddXmlAttribute(registryValueElem, "Name", compId, wixOutput);
                    AddXmlAttribute(registryValueElem, "Type", "string", wixOutput);
                    // The registry value text is the directory Name plus " directory", e.g. "Bin
                    // directory".
                    AddXmlAttribute(registryValueElem, "Value", dirName + " directory", wixOutput);
                    AddXmlAttribute(registryValueElem, "KeyPath", "yes", wixOutput);

                    InsertNewXmlNode(dirCompElem, registryValueElem, wixOutput);
                }
                #endregion

                #region shortcuts

                if (shortcutIds.Length > 0)
                {
                    foreach (string shortcutId in shortcutIds)
                    {
                        // Shortcut Ids come from FindShortcuts for this folder and are looked up
                        // in shortcutList, so each shortcut is placed in the component of the
                        // folder it lives in.
                        ShortcutProperties shortcut = shortcutList[shortcutId];
                        shortcutElem = wixOutput.WxsDocument.CreateElement("Shortcut", WixFiles.WixNamespaceUri);
                        AddXmlAttribute(shortcutElem, "Id", shortcut.Id, wixOutput);
                        AddXmlAttribute(shortcutElem, "Name", shortcut.Name, wixOutput);
                        AddXmlAttribute(shortcutElem, "Show", shortcut.ShowCmd, wixOutput);
                        if (!string.IsNullOrEmpty(shortcut.Description))
                            AddXmlAttribute(shortcutElem, "Description", shortcut.Description, wixOutput);
                        if (!string.IsNullOrEmpty(shortcut.Arguments))
                            AddXmlAttribute(shortcutElem, "Arguments", shortcut.Arguments, wixOutput);
                        AddXmlAttribute(shortcutElem, "WorkingDirectory", shortcut.WorkingFolderProperty, wixOutput);

                        // A file target takes precedence over a folder target. A file with
                        // FolderProperty TARGETDIR and TargetName app.exe gives
                        // [TARGETDIR]app.exe. If the file Id is not in fileList, no Target
                        // attribute is written.
                        if (!string.IsNullOrEmpty(shortcut.TargetFileId))
                        {
                            if (fileList.ContainsKey(shortcut.TargetFileId))
                            {
                                file = fileList[shortcut.TargetFileId];
                                AddXmlAttribute(shortcutElem, "Target", "[" + file.FolderProperty + "]" + file.TargetName, wixOutput);
                            }
                        }
                        else if (!string.IsNullOrEmpty(shortcut.TargetFolderId))
                        {
                            AddXmlAttribute(shortcutElem, "Target", "[" + shortcut.TargetFolderId + "]", wixOutput);
                        }
                        // The shortcut's icon is nested under it with its own generated
                        // underscore-prefixed Id.
                        if (shortcut.Icon != null)
                        {
                            iconElem = wixOutput.WxsDocument.CreateElement("Icon", WixFiles.WixNamespaceUri);
                            AddXmlAttribute(iconElem, "Id", "_" + CreateNewGuid().Replace("-", "_"), wixOutput);
                            AddXmlAttribute(iconElem, "SourceFile", shortcut.Icon.SourcePath, wixOutput);

                            InsertNewXmlNode(shortcutElem, iconElem, wixOutput);
                        }

                        InsertNewXmlNode(dirCompElem, shortcutElem, wixOutput);
                    }
                }
                #endregion
                #endregion
            }
            #endregion
            #region create components for files in the folder
            {
                // Only loose files qualify: not excluded, not project outputs (which
                // CreateProjectOutputs handles), and assigned to this folder, ignoring case.
                foreach (FileProperties file in fileList.Values)
                {
                    if (!file.Exclude && string.IsNullOrEmpty(file.ProjectOutputGuid) && file.FolderProperty.Equals(folder, StringComparison.InvariantCultureIgnoreCase))
                    {
                        bool isDuplicate = false;
                        // Files are deduplicated by target name, ignoring case, and the first one
                        // in fileList.Values order wins. App.exe followed by app.EXE keeps only
                        // App.exe. Files with an empty target name skip the check and are always
                        // added.
                        if (!string.IsNullOrEmpty(file.TargetName))
                        {
                            foreach (FileProperties item in files)
                            {
                                if (item.TargetName.Equals(file.TargetName, StringComparison.InvariantCultureIgnoreCase))
                                {
                                    isDuplicate = true;
                                    break;
                                }
                            }
                        }
                        if (!isDuplicate)
                            files.Add(file);
                    }
                }

                string conditionText, compId;
                XmlElement fileCompElem, fileElem, conditionElem;
                XmlElement registryValueElem, comDirectoryElem;
                if (files.Count > 0)
                {
                    foreach (FileProperties file in files)
                    {
                        // Sets IsInUserProfile on each kept file as a side effect, for use outside
                        // this method.
                        file.IsInUserProfile = userProfile;
                        // COM-registered files get no component here: only a child Directory named
                        // dir_ plus the target name with spaces as underscores. The Id com_ plus
                        // that name is still returned. For My Lib.dll, that is directory
                        // dir_My_Lib.dll and Id com_My_Lib.dll.
                        if (file.Register == "COM" || file.Register == "COMRelativePath")
                        {

                            comDirectoryElem = wixOutput.WxsDocument.CreateElement("Directory", WixFiles.WixNamespaceUri);
                            AddXmlAttribute(comDirectoryElem, "Id", "dir_" + file.TargetName.Replace(" ", "_"), wixOutput);
                            InsertNewXmlNode(directoryElem, comDirectoryElem, wixOutput);
                            result.Add("com_" + file.TargetName.Replace(" ", "_"));

                            // In a user profile, the new directory also gets a remove-folder
                            // component. Its Id starts with dir, so it becomes com_dir_My_Lib.dll
                            // for the example above.
                            if (userProfile)
                                result.AddRange(CreateDirectoryComponent(comDirectoryElem, file.TargetName + " file directory", true, wixOutput));
                        }
                        else
                        {
                            fileCompElem = wixOutput.WxsDocument.CreateElement("Component", WixFiles.WixNamespaceUri);
                            // Ordinary files get one component each, with Id com plus the file Id;
                            // the flags come straight from the file's properties.
                            compId = "com" + file.Id;
                            result.Add(compId);
                            AddXmlAttribute(fileCompElem, "Id", compId, wixOutput);
                            AddXmlAttribute(fileCompElem, "Guid", CreateNewGuid(), wixOutput);
                            AddXmlAttribute(fileCompElem, "Permanent", file.Permanent ? "yes" : "no", wixOutput);
                            AddXmlAttribute(fileCompElem, "SharedDllRefCount", file.SharedLegacy ? "yes" : "no", wixOutput);
                            AddXmlAttribute(fileCompElem, "Transitive", file.Transitive ? "yes" : "no", wixOutput);

                            InsertNewXmlNode(directoryElem, fileCompElem, wixOutput);

                            #region condition
                            // A null Condition would throw here; an all-whitespace one writes no
                            // Condition element.
                            conditionText = file.Condition.Trim();
                            if (!string.IsNullOrEmpty(conditionText))
                            {
                                conditionElem = wixOutput.WxsDocument.CreateElement("Condition", WixFiles.WixNamespaceUri);
                                conditionElem.AppendChild(wixOutput.WxsDocument.CreateCDataSection(conditionText));

                                InsertNewXmlNode(fileCompElem, conditionElem, wixOutput);
                            }
                            #endregion

                            #region file
                            fileElem = wixOutput.WxsDocument.CreateElement("File", WixFiles.WixNamespaceUri);
                            AddXmlAttribute(fileElem, "Id", file.Id, wixOutput);
                            AddXmlAttribute(fileElem, "Name", file.TargetName, wixOutput);
                            // Every file is assigned to disk 1.
                            AddXmlAttribute(fileElem, "DiskId", "1", wixOutput);
                            AddXmlAttribute(fileElem, "Hidden", file.Hidden ? "yes" : "no", wixOutput);
                            AddXmlAttribute(fileElem, "ReadOnly", file.ReadOnly ? "yes" : "no", wixOutput);
                            // COMSelfReg and Font are mutually exclusive here; other Register
                            // values add neither attribute.
                            if (file.Register == "COMSelfReg")
                                AddXmlAttribute(fileElem, "SelfRegCost", "0", wixOutput);
                            else if (file.Register == "Font")
                                AddXmlAttribute(fileElem, "TrueType", "yes", wixOutput);
                            AddXmlAttribute(fileElem, "System", file.System ? "yes" : "no", wixOutput);
                            AddXmlAttribute(fileElem, "Vital", file.Vital ? "yes" : "no", wixOutput);
                            // Only PackageAs Loose leaves the file uncompressed; every other value
                            // compresses it.
                            AddXmlAttribute(fileElem, "Compressed", file.PackageAs == "Loose" ? "no" : "yes", wixOutput);
                            AddXmlAttribute(fileElem, "Name", file.TargetName, wixOutput);
                            AddXmlAttribute(fileElem, "Source", file.SourcePath, wixOutput);
                            // Files bound for the GAC are marked as .NET assemblies and always
                            // keep the file as key path. Elsewhere a per-user file gives up the
                            // key path to the HKCU value added below.
                            if (file.FolderProperty.Equals("GAC", StringComparison.InvariantCultureIgnoreCase))
                            {
                                AddXmlAttribute(fileElem, "Assembly", ".net", wixOutput);
                                AddXmlAttribute(fileElem, "KeyPath", "yes", wixOutput);
                            }
                            else
                                AddXmlAttribute(fileElem, "KeyPath", userProfile ? "no" : "yes", wixOutput);

                            InsertNewXmlNode(fileCompElem, fileElem, wixOutput);

                            if (file.FileTypes != null)
                                CreateFileTypes(fileCompElem, file);
                            #endregion

                            // Per-user file components record "<target name> file" under the
                            // component Id as their HKCU key path.
                            if (userProfile)
                            {
                                #region registry value (if user profile)
                                registryValueElem = wixOutput.WxsDocument.CreateElement("RegistryValue", WixFiles.WixNamespaceUri);
                                AddXmlAttribute(registryValueElem, "Root", "HKCU", wixOutput);
                                AddXmlAttribute(registryValueElem, "Key", @"Software\[Manufacturer]\[ProductName]\Installer", wixOutput);
                                AddXmlAttribute(registryValueElem, "Name", compId, wixOutput);
                                AddXmlAttribute(registryValueElem, "Type", "string", wixOutput);
                                AddXmlAttribute(registryValueElem, "Value", file.TargetName + " file", wixOutput);
                                AddXmlAttribute(registryValueElem, "KeyPath", "yes", wixOutput);
                                InsertNewXmlNode(fileCompElem, registryValueElem, wixOutput);
                                #endregion
                            }
                        }
                    }
                }
            }
            #endregion
            return result;
        }
        #endregion

        /// <summary>
        /// Creates one child Directory per project output assigned to this folder, with a comment
        /// naming the output, and returns directory-component Ids only when the folder is per-user.
        /// Dependencies, excluded files and loose files are skipped.
        /// </summary>
        private List<string> CreateProjectOutputs(XmlElement directoryElem, WixFiles wixOutput)
        {
            XmlElement prOutDirElem = null;
            List<string> result = new List<string>();
            string folder = directoryElem.Attributes["Id"].Value;
            // The per-user test is made once for the folder and applied to every matching file.
            bool isInUserProfile = IsUserProfileFolder(directoryElem);

            foreach (FileProperties file in fileList.Values)
            {
                if (!file.Exclude && !file.IsDependency && !string.IsNullOrEmpty(file.ProjectOutputGuid)
                    && file.FolderProperty.Equals(folder, StringComparison.InvariantCultureIgnoreCase))
                {
                    file.IsInUserProfile = isInUserProfile;

                    prOutDirElem = wixOutput.WxsDocument.CreateElement("Directory", WixFiles.WixNamespaceUri);
                    // The directory Id joins the output name and its group value, so a name MyApp
                    // whose group value prints as 1 gives MyApp.1.
                    AddXmlAttribute(prOutDirElem, "Id", file.ProjectOutputName + "." + file.ProjectOutputGroupValue.ToString(), wixOutput);
                    InsertNewXmlNode(directoryElem, prOutDirElem, wixOutput);
                    // The comment is inserted through the wxsContent field, while the directory
                    // element above uses the wixOutput parameter.
                    InsertCommentXmlNode(" The '" + file.ProjectOutputName + "' project output. ", prOutDirElem, wxsContent);

                    // For MyApp.1 the Id does not start with dir, so the remove-folder component
                    // is com_dirMyApp.1.
                    if (isInUserProfile)
                        result.AddRange(this.CreateDirectoryComponent(prOutDirElem, file.ProjectOutputName + " project output directory", true, wixOutput));
                }
            }
            // Outside a user profile nothing is added to the list, so the result is empty.
            return result;
        }
    }
}
