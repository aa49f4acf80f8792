/*
 * Reads the Deployable section of a loaded setup project XML document into the converter's
 * in-memory collections: project outputs and plain files into fileList, shortcuts into
 * shortcutList, registry keys with their values into registryKeyList, and locators, launch
 * conditions and custom actions into their own lists. Each Parse method finds its own container
 * element under Deployable, walks that element's children and turns their attributes into property
 * objects through shared helpers such as GetXmlAttributeValue, NormalizeId, GetFolderProperty and
 * the 2String converters. ParseShortcuts and ParseFileTypes look up ids in fileList, so
 * ParseProjectOutputs and ParseFiles have to run before them. Registry data is nested, so
 * ParseRegistry hands each root to the recursive PopulateRegistryKeyList, which flattens the tree
 * into one list with every parent key ahead of its subkeys.
 */
using System;

namespace ObroVik.Installer {
    internal partial class VDProjToWiXConverter : System.IDisposable {
        /// <summary>
        /// This is the loaded setup project document. Every Parse method reads
        /// DocumentElement["Deployable"] from it, so it must be loaded before any of them run.
        /// </summary>
        private System.Xml.XmlDocument xmlContent;

        /// <summary>
        /// Builds or updates one fileList entry per ProjectOutput child. Each Parse method returns
        /// without change when Deployable or its own section is missing.
        /// </summary>
        private void ParseProjectOutputs() {
            System.Xml.XmlElement deployable = this.xmlContent.DocumentElement["Deployable"];
            if (deployable != null) {
                // ProjectOutput is only a container. Each of its children describes one output,
                // and that child's element name is what a newly created entry's id is built from.
                System.Xml.XmlElement projectOutput = deployable["ProjectOutput"];
                if (projectOutput != null) {
                    // These locals are declared once and reassigned on every pass.
                    // projectOutputGroupIsLinked is set back to true at the top of each iteration,
                    // so a "Built" match on one element cannot stop the attribute copy for the
                    // next element.
                    bool projectOutputGroupIsLinked;
                    string projectOutputGuid, folderId;
                    FileProperties fileProperties;
                    WiXProjectOutputGroups outputGroupValue;

                    // The Folder child list is fetched once and passed to GetFolderProperty for
                    // every output. There is no null check on Deployable["Folder"], so a document
                    // with a ProjectOutput section must also contain a Folder element.
                    System.Xml.XmlNodeList foldersList = deployable["Folder"].ChildNodes;

                    // The foreach casts every child to XmlElement, so each child node here must be
                    // an element. An XML comment would raise InvalidCastException.
                    foreach (System.Xml.XmlElement outputItem in projectOutput.ChildNodes) {
                        // Initialization
                        projectOutputGroupIsLinked = true;
                        // The output group is resolved before the lookup because FindProjectOutput
                        // matches on it together with the project guid and folder.
                        outputGroupValue = this.OutputGroupName2WiXValue(this.GetXmlAttributeValue(outputItem, "OutputGroupCanonicalName"));
                        // The project guid and the folder id are kept as raw attribute strings.
                        // With the converted output group, they are the three values
                        // FindProjectOutput matches on.
                        projectOutputGuid = this.GetXmlAttributeValue(outputItem, "OutputProjectGuid");
                        // folderId is reused further down as the entry's Folder, so an updated
                        // entry always keeps the folder it was matched on.
                        folderId = this.GetXmlAttributeValue(outputItem, "Folder");

                        // FindProjectOutput returns an existing entry or null. The result decides
                        // whether this element updates that entry or creates a new one.
                        fileProperties = this.FindProjectOutput(projectOutputGuid, folderId, outputGroupValue);

                        // A match only marks the entry as reusable. Whether its fields are
                        // overwritten is decided by the canonical group name the entry already
                        // holds.
                        if (fileProperties != null) {
                            // An entry already registered under the "Built" group keeps the
                            // properties it already has. Only new entries and entries from other
                            // groups take their values from this element.
                            if (fileProperties.ProjectOutputGroupCanonicalName.Equals("Built", StringComparison.InvariantCultureIgnoreCase)) {
                                projectOutputGroupIsLinked = false;
                            }
                        } else {
                            // No matching entry was found, so this output gets its own entry,
                            // keyed by its normalized element name. ParseFiles adds to the same
                            // fileList, so ids from the two sections share one key space.
                            fileProperties = new FileProperties();
                            fileProperties.Id = this.NormalizeId(outputItem.Name);
                            this.fileList.Add(fileProperties.Id, fileProperties);
                        }

                        // Every assignment in this block overwrites a field, so when an existing
                        // entry is matched outside the "Built" group, the values stored by an
                        // earlier element are replaced field by field with this element's values.
                        if (projectOutputGroupIsLinked) {
                            fileProperties.FileType = this.GetXmlAttributeValue(outputItem, "Type");
                            // AssemblyRegister is converted but is not used for the Register
                            // override in this method. Only ProjectOutputGroupRegister can replace
                            // Register here.
                            fileProperties.AssemblyRegister = this.Register2String(this.GetXmlAttributeValue(outputItem, "AssemblyRegister"));
                            // Boolean attributes count as true only for "TRUE" in any letter case.
                            // Any other value, including an empty one, gives false.
                            fileProperties.AssemblyIsInGAC = this.GetXmlAttributeValue(outputItem, "AssemblyIsInGAC").Equals("TRUE", StringComparison.InvariantCultureIgnoreCase);
                            fileProperties.AssemblyDisplayName = this.GetXmlAttributeValue(outputItem, "AssemblyAsmDisplayName");
                            // ProjectOutputGroupRegister has to be set before the Register
                            // override further down, because that check reads this field.
                            fileProperties.ProjectOutputGroupRegister = this.Register2String(this.GetXmlAttributeValue(outputItem, "ProjectOutputGroupRegister"));
                            // SourcePath is read before TargetName so that the fallback below can
                            // take the file name from it.
                            fileProperties.SourcePath = this.GetXmlAttributeValue(outputItem, "SourcePath");
                            fileProperties.TargetName = this.GetXmlAttributeValue(outputItem, "TargetName");

                            // With no TargetName, the file name of SourcePath is used. For
                            // example, "..\bin\App.dll" gives "App.dll".
                            if (string.IsNullOrEmpty(fileProperties.TargetName) && !string.IsNullOrEmpty(fileProperties.SourcePath)) {
                                // When SourcePath is empty as well, TargetName stays as
                                // GetXmlAttributeValue returned it.
                                fileProperties.TargetName = System.IO.Path.GetFileName(fileProperties.SourcePath);
                            }

                            fileProperties.Tag = this.GetXmlAttributeValue(outputItem, "Tag");
                            // The folder comes from the folderId read for the lookup, not from a
                            // second attribute read.
                            fileProperties.Folder = folderId;
                            // GetFolderProperty turns the folder id into a folder property, using
                            // the Folder children collected before the loop.
                            fileProperties.FolderProperty = this.GetFolderProperty(foldersList, fileProperties.Folder);
                            // Trim and Equals are called directly on GetXmlAttributeValue results,
                            // so it must return a non-null string for missing attributes.
                            fileProperties.Condition = this.GetXmlAttributeValue(outputItem, "Condition").Trim();
                            fileProperties.Transitive = this.GetXmlAttributeValue(outputItem, "Transitive").Equals("TRUE", StringComparison.InvariantCultureIgnoreCase);
                            fileProperties.Vital = this.GetXmlAttributeValue(outputItem, "Vital").Equals("TRUE", StringComparison.InvariantCultureIgnoreCase);
                            fileProperties.ReadOnly = this.GetXmlAttributeValue(outputItem, "ReadOnly").Equals("TRUE", StringComparison.InvariantCultureIgnoreCase);
                            fileProperties.Hidden = this.GetXmlAttributeValue(outputItem, "Hidden").Equals("TRUE", StringComparison.InvariantCultureIgnoreCase);
                            fileProperties.System = this.GetXmlAttributeValue(outputItem, "System").Equals("TRUE", StringComparison.InvariantCultureIgnoreCase);
                            fileProperties.Permanent = this.GetXmlAttributeValue(outputItem, "Permanent").Equals("TRUE", StringComparison.InvariantCultureIgnoreCase);
                            fileProperties.SharedLegacy = this.GetXmlAttributeValue(outputItem, "SharedLegacy").Equals("TRUE", StringComparison.InvariantCultureIgnoreCase);
                            // PackageAs2String converts the raw PackageAs attribute. The value is
                            // stored in converted form.
                            fileProperties.PackageAs = this.PackageAs2String(this.GetXmlAttributeValue(outputItem, "PackageAs"));
                            // This per-file Register value holds only when the group value is
                            // "DoNotRegister". The check below can replace it.
                            fileProperties.Register = this.Register2String(this.GetXmlAttributeValue(outputItem, "Register"));

                            // A group-level registration setting other than "DoNotRegister"
                            // replaces the per-file Register value. For example, Register
                            // "DoNotRegister" with a group value of "COM" ends up as "COM".
                            if (!fileProperties.ProjectOutputGroupRegister.Equals("DoNotRegister")) {
                                fileProperties.Register = fileProperties.ProjectOutputGroupRegister;
                            }
                            // Exclude and IsDependency use the same rule: only "TRUE", in any
                            // letter case, sets them.
                            fileProperties.Exclude = this.GetXmlAttributeValue(outputItem, "Exclude").Equals("TRUE", StringComparison.InvariantCultureIgnoreCase);
                            fileProperties.IsDependency = this.GetXmlAttributeValue(outputItem, "IsDependency").Equals("TRUE", StringComparison.InvariantCultureIgnoreCase);
                            fileProperties.IsolateTo = this.GetXmlAttributeValue(outputItem, "IsolateTo");
                            // The output configuration is stored as written, with no conversion.
                            fileProperties.ProjectOutputConfiguration = this.GetXmlAttributeValue(outputItem, "OutputConfiguration");
                            // The raw canonical name stored here is the value checked against
                            // "Built" when a later element matches this entry. Once an element
                            // from the "Built" group has written an entry, later matching elements
                            // leave it unchanged.
                            fileProperties.ProjectOutputGroupCanonicalName = this.GetXmlAttributeValue(outputItem, "OutputGroupCanonicalName");
                            // The converted group value is stored next to the raw canonical name,
                            // so the entry holds both forms.
                            fileProperties.ProjectOutputGroupValue = outputGroupValue;
                            // This is the same attribute that was read into projectOutputGuid for
                            // the lookup.
                            fileProperties.ProjectOutputGuid = this.GetXmlAttributeValue(outputItem, "OutputProjectGuid");
                            // ProjectOutputPath is cleared for both new and updated entries. This
                            // method never fills it.
                            fileProperties.ProjectOutputPath = string.Empty;
                            // ShowKeyOutput follows the same "TRUE" rule as the other flags.
                            fileProperties.ShowKeyOutput = this.GetXmlAttributeValue(outputItem, "ShowKeyOutput").Equals("TRUE", StringComparison.InvariantCultureIgnoreCase);

                            // Only the first attribute of the first child node becomes
                            // ExcludeFilters. Any further attributes or children are ignored.
                            if (outputItem.FirstChild != null && outputItem.FirstChild.Attributes.Count > 0) {
                                // The filter is the value of the first attribute, whatever that
                                // attribute's name is. When there is no such attribute, an updated
                                // entry keeps its previous ExcludeFilters.
                                fileProperties.ExcludeFilters = outputItem.FirstChild.Attributes[0].Value;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Creates one fileList entry per File child, with every project-output field cleared.
        /// </summary>
        private void ParseFiles() {
            System.Xml.XmlElement deployable = this.xmlContent.DocumentElement["Deployable"];
            if (deployable != null) {
                // File is the container for plain files. Each child is one file, and its element
                // name is the source of the entry's id.
                System.Xml.XmlElement file = deployable["File"];
                if (file != null) {
                    // The same Folder precondition holds here as in ParseProjectOutputs, because
                    // ChildNodes is read without a null check.
                    System.Xml.XmlNodeList foldersList = deployable["Folder"].ChildNodes;
                    FileProperties fileProperties;

                    // Unlike project outputs, there is no lookup for an existing entry. Every File
                    // child always produces a new FileProperties object.
                    foreach (System.Xml.XmlElement fileItem in file.ChildNodes) {
                        fileProperties = new FileProperties();
                        // The id comes from NormalizeId of the element name and is the fileList
                        // key. It must not collide with an id already added by ParseProjectOutputs
                        // or by an earlier file.
                        fileProperties.Id = this.NormalizeId(fileItem.Name);
                        fileProperties.FileType = this.GetXmlAttributeValue(fileItem, "Type");
                        // AssemblyRegister is read early because it can replace Register further
                        // down.
                        fileProperties.AssemblyRegister = this.Register2String(this.GetXmlAttributeValue(fileItem, "AssemblyRegister"));
                        fileProperties.AssemblyIsInGAC = this.GetXmlAttributeValue(fileItem, "AssemblyIsInGAC").Equals("TRUE", StringComparison.InvariantCultureIgnoreCase);
                        fileProperties.AssemblyDisplayName = this.GetXmlAttributeValue(fileItem, "AssemblyAsmDisplayName");
                        fileProperties.SourcePath = this.GetXmlAttributeValue(fileItem, "SourcePath");
                        fileProperties.TargetName = this.GetXmlAttributeValue(fileItem, "TargetName");

                        if (string.IsNullOrEmpty(fileProperties.TargetName) && !string.IsNullOrEmpty(fileProperties.SourcePath)) {
                            // When both TargetName and SourcePath are empty, TargetName stays
                            // empty.
                            fileProperties.TargetName = System.IO.Path.GetFileName(fileProperties.SourcePath);
                        }

                        fileProperties.Tag = this.GetXmlAttributeValue(fileItem, "Tag");
                        // Plain files take their folder from their own Folder attribute. There is
                        // no folderId variable here as there is for project outputs.
                        fileProperties.Folder = this.GetXmlAttributeValue(fileItem, "Folder");
                        fileProperties.FolderProperty = this.GetFolderProperty(foldersList, fileProperties.Folder);
                        // Condition is trimmed, so leading or trailing whitespace in the attribute
                        // is dropped before the value is stored.
                        fileProperties.Condition = this.GetXmlAttributeValue(fileItem, "Condition").Trim();
                        fileProperties.Transitive = this.GetXmlAttributeValue(fileItem, "Transitive").Equals("TRUE", StringComparison.InvariantCultureIgnoreCase);
                        fileProperties.Vital = this.GetXmlAttributeValue(fileItem, "Vital").Equals("TRUE", StringComparison.InvariantCultureIgnoreCase);
                        fileProperties.ReadOnly = this.GetXmlAttributeValue(fileItem, "ReadOnly").Equals("TRUE", StringComparison.InvariantCultureIgnoreCase);
                        fileProperties.Hidden = this.GetXmlAttributeValue(fileItem, "Hidden").Equals("TRUE", StringComparison.InvariantCultureIgnoreCase);
                        fileProperties.System = this.GetXmlAttributeValue(fileItem, "System").Equals("TRUE", StringComparison.InvariantCultureIgnoreCase);
                        fileProperties.Permanent = this.GetXmlAttributeValue(fileItem, "Permanent").Equals("TRUE", StringComparison.InvariantCultureIgnoreCase);
                        fileProperties.SharedLegacy = this.GetXmlAttributeValue(fileItem, "SharedLegacy").Equals("TRUE", StringComparison.InvariantCultureIgnoreCase);
                        // PackageAs and Register go through the same converters that
                        // ParseProjectOutputs uses.
                        fileProperties.PackageAs = this.PackageAs2String(this.GetXmlAttributeValue(fileItem, "PackageAs"));
                        fileProperties.Register = this.Register2String(this.GetXmlAttributeValue(fileItem, "Register"));

                        // For plain files, AssemblyRegister wins over Register in the same way.
                        // Register keeps its own value only when AssemblyRegister is
                        // "DoNotRegister".
                        if (!fileProperties.AssemblyRegister.Equals("DoNotRegister")) {
                            fileProperties.Register = fileProperties.AssemblyRegister;
                        }

                        // Exclude and IsDependency count as true only for "TRUE", in any letter
                        // case.
                        fileProperties.Exclude = this.GetXmlAttributeValue(fileItem, "Exclude").Equals("TRUE", StringComparison.InvariantCultureIgnoreCase);
                        fileProperties.IsDependency = this.GetXmlAttributeValue(fileItem, "IsDependency").Equals("TRUE", StringComparison.InvariantCultureIgnoreCase);
                        fileProperties.IsolateTo = this.GetXmlAttributeValue(fileItem, "IsolateTo");
                        // Project-output fields are set explicitly to empty or false.
                        // ProjectOutputGroupValue and ExcludeFilters are not set here and keep
                        // whatever a new FileProperties starts with.
                        fileProperties.ProjectOutputConfiguration = string.Empty;
                        fileProperties.ProjectOutputGroupCanonicalName = string.Empty;
                        fileProperties.ProjectOutputGuid = string.Empty;
                        fileProperties.ProjectOutputPath = string.Empty;
                        fileProperties.ShowKeyOutput = false;
                        // The entry is added only after every field has been filled. Its key is
                        // the normalized id set above.
                        this.fileList.Add(fileProperties.Id, fileProperties);
                    }
                }
            }
        }

        /// <summary>
        /// Reads shortcuts and resolves their Target and Icon against entries already in fileList.
        /// </summary>
        private void ParseShortcuts() {
            System.Xml.XmlElement deployable = this.xmlContent.DocumentElement["Deployable"];
            if (deployable != null) {
                // Shortcut is the container. Each child becomes one ShortcutProperties, keyed in
                // shortcutList by its normalized element name.
                System.Xml.XmlElement shortcuts = deployable["Shortcut"];
                if (shortcuts != null) {
                    string target, icon;

                    // Folder is read without a null check here as well, so it must be present
                    // whenever Shortcut is.
                    System.Xml.XmlNodeList foldersList = deployable["Folder"].ChildNodes;
                    ShortcutProperties shortcutProp;

                    foreach (System.Xml.XmlElement shortcutItem in shortcuts.ChildNodes) {
                        shortcutProp = new ShortcutProperties();
                        shortcutProp.Id = this.NormalizeId(shortcutItem.Name);
                        shortcutProp.Folder = this.GetXmlAttributeValue(shortcutItem, "Folder");
                        // The folder id from the attribute is converted to a folder property
                        // through the same Folder list used for files.
                        shortcutProp.FolderProperty = this.GetFolderProperty(foldersList, shortcutProp.Folder);
                        shortcutProp.Name = this.GetXmlAttributeValue(shortcutItem, "Name");
                        shortcutProp.Arguments = this.GetXmlAttributeValue(shortcutItem, "Arguments");
                        shortcutProp.Description = this.GetXmlAttributeValue(shortcutItem, "Description");
                        // ShowCmd2String converts the raw ShowCmd attribute. Transitive follows
                        // the "TRUE" rule.
                        shortcutProp.ShowCmd = this.ShowCmd2String(this.GetXmlAttributeValue(shortcutItem, "ShowCmd"));
                        shortcutProp.Transitive = this.GetXmlAttributeValue(shortcutItem, "Transitive").Equals("TRUE", StringComparison.InvariantCultureIgnoreCase);
                        shortcutProp.WorkingFolder = this.GetXmlAttributeValue(shortcutItem, "WorkingFolder");
                        // WorkingFolder is kept raw and is also resolved to a folder property. The
                        // shortcut holds both forms.
                        shortcutProp.WorkingFolderProperty = this.GetFolderProperty(foldersList, shortcutProp.WorkingFolder);
                        // Target is compared as written against fileList keys, which are
                        // NormalizeId results for entries created here, so a file match needs the
                        // raw Target to equal that key.
                        target = this.GetXmlAttributeValue(shortcutItem, "Target");

                        // An empty Target leaves both TargetFileId and TargetFolderId unset.
                        if (!string.IsNullOrEmpty(target)) {
                            // A Target that names a known file id links the shortcut to that file.
                            // Any other Target is treated as a folder reference. Files must
                            // therefore be parsed before shortcuts, or every target falls through
                            // to the folder branch.
                            if (this.fileList.ContainsKey(target)) {
                                shortcutProp.TargetFileId = target;
                            } else {
                                // The folder branch stores the GetFolderProperty result, not the
                                // raw Target string.
                                shortcutProp.TargetFolderId = this.GetFolderProperty(foldersList, target);
                            }
                        }

                        // Icon is looked up in fileList in the same way as Target. There is no
                        // folder fallback for it.
                        icon = this.GetXmlAttributeValue(shortcutItem, "Icon");

                        // An Icon that does not name an entry already in fileList leaves the
                        // shortcut without an icon.
                        if (!string.IsNullOrEmpty(icon) && this.fileList.ContainsKey(icon)) {
                            // The shortcut holds the FileProperties object itself, not its id.
                            // Later changes to that fileList entry are seen through the shortcut
                            // as well.
                            shortcutProp.Icon = this.fileList[icon];
                        }

                        // The shortcut is added to shortcutList under the normalized id set at the
                        // top of the loop.
                        this.shortcutList.Add(shortcutProp.Id, shortcutProp);
                    }
                }
            }
        }

        /// <summary>
        /// Walks registry XML recursively. rootKeyName is carried unchanged down the tree,
        /// parentKey is the nearest enclosing key (null at the root), and contentName is the
        /// wrapper the nodes sit in.
        /// </summary>
        private void PopulateRegistryKeyList(System.Xml.XmlNodeList nodes, string rootKeyName, RegistryKeyProperties parentKey,
                string contentName) {
            // For example, a root holding Keys, then Key Name="Software", then Keys, then Key
            // Name="MyApp", then Values, then Value Name="Path" is walked like this. The first
            // Keys wrapper recurses with contentName "Keys", and "Software" is added. Its children
            // recurse with an empty contentName. The inner Keys wrapper recurses with parentKey
            // set to Software, and "Software\MyApp" is added. The Values wrapper then attaches
            // "Path" to that key.
            string regName;
            System.Xml.XmlAttribute xmlAttr;
            RegistryKeyProperties keyProperties;
            RegistryValueProperties valueProperties;
            // The loop takes each child as an XmlNode, so no cast happens on this line.
            foreach (System.Xml.XmlNode childNode in nodes) {
                // "Keys" and "Values" are wrapper nodes. Their name becomes contentName for their
                // children, which decides whether those children are read as subkeys or as values.
                if (childNode.Name == "Keys" || childNode.Name == "Values") {
                    // A wrapper without children produces nothing.
                    if (childNode.HasChildNodes) {
                        // parentKey passes through the wrapper unchanged. A wrapper only switches
                        // how its children are read; it does not add a level to the key path.
                        this.PopulateRegistryKeyList(childNode.ChildNodes, rootKeyName, parentKey, childNode.Name);
                    }
                } else if (contentName == "Keys") {
                    xmlAttr = childNode.Attributes["Name"];
                    // A key without a Name is skipped together with its whole subtree.
                    if (xmlAttr != null) {
                        // Without a parent this is a top-level key, and its Name attribute is used
                        // as it stands.
                        regName = xmlAttr.Value;
                        if (parentKey != null) {
                            // Subkey names are built from the full parent path. For example,
                            // "Software" with a child "MyApp" gives "Software\MyApp".
                            regName = parentKey.Name + "\\" + regName;
                        }
                        keyProperties = new RegistryKeyProperties();
                        // The key is added before its children are walked, so registryKeyList
                        // always lists a parent ahead of its subkeys.
                        this.registryKeyList.Add(keyProperties);
                        // The fields are filled after Add. The list holds this same object, so the
                        // values still show up through registryKeyList.
                        keyProperties.Name = regName;
                        // Every key in one root's tree gets the same root name, which is the one
                        // computed in ParseRegistry.
                        keyProperties.RootKeyName = rootKeyName;
                        // A missing Condition, AlwaysCreate, DeleteAtUninstall or Transitive
                        // attribute leaves that field as the new object sets it.
                        xmlAttr = childNode.Attributes["Condition"];
                        if (xmlAttr != null) {
                            // The key condition is trimmed, as file conditions are.
                            keyProperties.Condition = xmlAttr.Value.Trim();
                        }
                        xmlAttr = childNode.Attributes["AlwaysCreate"];
                        if (xmlAttr != null) {
                            // AlwaysCreate, DeleteAtUninstall and Transitive count as true only
                            // for "TRUE", in any letter case.
                            keyProperties.AlwaysCreate = xmlAttr.Value.Equals("TRUE",
                                    StringComparison.InvariantCultureIgnoreCase);
                        }
                        xmlAttr = childNode.Attributes["DeleteAtUninstall"];
                        if (xmlAttr != null) {
                            keyProperties.DeleteAtUninstall = xmlAttr.Value.Equals("TRUE",
                                    StringComparison.InvariantCultureIgnoreCase);
                        }
                        xmlAttr = childNode.Attributes["Transitive"];
                        if (xmlAttr != null) {
                            keyProperties.Transitive = xmlAttr.Value.Equals("TRUE",
                                    StringComparison.InvariantCultureIgnoreCase);
                        }
                        if (childNode.HasChildNodes) {
                            // Passing an empty contentName means only "Keys" or "Values" wrappers
                            // directly under this key produce anything.
                            this.PopulateRegistryKeyList(childNode.ChildNodes, rootKeyName, keyProperties, string.Empty);
                        }
                    }
                } else if (contentName == "Values") {
                    // Values are attached only to a key. A value with no enclosing key, or without
                    // a Name, is dropped.
                    if (parentKey != null) {
                        // Any node under a Values wrapper is read as a value, whatever its element
                        // name is.
                        xmlAttr = childNode.Attributes["Name"];
                        if (xmlAttr != null) {
                            valueProperties = new RegistryValueProperties();
                            // The value is added to the parent key's ValueList before its fields
                            // are set. The list holds the same object, so the later assignments
                            // still apply to the listed value.
                            parentKey.ValueList.Add(valueProperties);
                            valueProperties.Name = xmlAttr.Value;
                            xmlAttr = childNode.Attributes["Condition"];
                            if (xmlAttr != null) {
                                // The value condition is trimmed, as the key condition is.
                                valueProperties.Condition = xmlAttr.Value.Trim();
                            }
                            xmlAttr = childNode.Attributes["Transitive"];
                            if (xmlAttr != null) {
                                valueProperties.Transitive = xmlAttr.Value.Equals("TRUE",
                                        StringComparison.InvariantCultureIgnoreCase);
                            }
                            xmlAttr = childNode.Attributes["ValueTypes"];
                            if (xmlAttr != null) {
                                // The raw ValueTypes attribute is converted through
                                // RegistryValueType2String. A missing attribute leaves ValueType
                                // unset.
                                valueProperties.ValueType = this.RegistryValueType2String(xmlAttr.Value);
                            }
                            xmlAttr = childNode.Attributes["Value"];
                            if (xmlAttr != null) {
                                // The registry data is stored as the raw attribute string, without
                                // conversion by type.
                                valueProperties.Value = xmlAttr.Value;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Each child of Registry is a root element whose name gives the root key name. Its subtree
        /// is walked with no parent key and an empty contentName, so only Keys wrappers directly
        /// under a root produce keys.
        /// </summary>
        private void ParseRegistry() {
            System.Xml.XmlElement deployable = this.xmlContent.DocumentElement["Deployable"];
            if (deployable != null) {
                System.Xml.XmlElement registryElement = deployable["Registry"];
                if (registryElement != null) {
                    // The foreach casts every Registry child to XmlElement, so every child of
                    // Registry must be an element.
                    foreach (System.Xml.XmlElement regItem in registryElement.ChildNodes) {
                        // A root with no children adds nothing to registryKeyList.
                        if (regItem.HasChildNodes) {
                            // The HKPU root is stored as HKMU. Every other root element name is
                            // passed through unchanged as the root key name.
                            this.PopulateRegistryKeyList(regItem.ChildNodes, regItem.Name.Equals("HKPU", StringComparison.InvariantCultureIgnoreCase) ?
                                    "HKMU" : regItem.Name, null, string.Empty);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Attaches each file type to the file its command names.
        /// </summary>
        private void ParseFileTypes() {
            System.Xml.XmlElement deployable = this.xmlContent.DocumentElement["Deployable"];
            if (deployable != null) {
                // FileType is the container. Each child describes one file type, and a type only
                // takes effect once it is attached to an entry in fileList.
                System.Xml.XmlElement fileTypes = deployable["FileType"];
                if (fileTypes != null) {
                    System.Xml.XmlAttribute xmlAttr;
                    string typeName;
                    string fileId;
                    // orderCounter is shared by all verbs and set back to 0 before each parse, so
                    // a failed parse cannot leave a value from an earlier verb.
                    int orderCounter;
                    FileTypeProperties fileType;

                    foreach (System.Xml.XmlElement fileTypeItem in fileTypes.ChildNodes) {
                        // The Name attribute is required. A file type without one is skipped
                        // entirely, command and verbs included.
                        xmlAttr = fileTypeItem.Attributes["Name"];
                        if (xmlAttr != null) {
                            typeName = xmlAttr.Value;
                            // fileId is cleared for each type, so a command found for the previous
                            // type never carries over to this one.
                            fileId = string.Empty;

                            // Read command
                            if (fileTypeItem.HasChildNodes) {
                                // This first pass over the children only looks for Command
                                // elements. Verbs are read in a second pass further down.
                                foreach (System.Xml.XmlNode commandNode in fileTypeItem.ChildNodes) {
                                    // This scans for children named "Command" and takes their
                                    // Command attribute as a file id. When several exist, the last
                                    // one wins.
                                    if (commandNode.Name.Equals("Command", StringComparison.InvariantCultureIgnoreCase)) {
                                        xmlAttr = commandNode.Attributes["Command"];

                                        if (xmlAttr != null) {
                                            fileId = xmlAttr.Value;
                                        }
                                    }
                                }
                            }

                            // A file type is kept only when its command names a file already in
                            // fileList, so files must be parsed first. Types without a resolvable
                            // command are dropped along with their verbs.
                            if (!string.IsNullOrEmpty(fileId) && this.fileList.ContainsKey(fileId)) {
                                // The FileTypeProperties object is built only after the command
                                // check has passed, so a dropped type leaves nothing behind.
                                fileType = new FileTypeProperties();
                                fileType.Name = typeName;
                                xmlAttr = fileTypeItem.Attributes["Description"];
                                if (xmlAttr != null) {
                                    fileType.Description = xmlAttr.Value;
                                }
                                xmlAttr = fileTypeItem.Attributes["Extensions"];
                                if (xmlAttr != null) {
                                    fileType.Extension = xmlAttr.Value;
                                }
                                xmlAttr = fileTypeItem.Attributes["MIME"];
                                if (xmlAttr != null) {
                                    fileType.MIME = xmlAttr.Value;
                                }
                                xmlAttr = fileTypeItem.Attributes["Icon"];
                                if (xmlAttr != null) {
                                    // The icon is stored as a raw id string. It is not looked up
                                    // in fileList, unlike the shortcut Icon.
                                    fileType.IconFileId = xmlAttr.Value;
                                }
                                xmlAttr = fileTypeItem.Attributes["IconIndex"];
                                if (xmlAttr != null) {
                                    // IconIndex is kept as a string, without numeric parsing.
                                    fileType.IconIndex = xmlAttr.Value;
                                }

                                // Read verbs
                                foreach (System.Xml.XmlNode fileTypeChild in fileTypeItem.ChildNodes) {
                                    if (fileTypeChild.Name.Equals("Verbs", StringComparison.InvariantCultureIgnoreCase) && fileTypeChild.HasChildNodes) {
                                        VerbProperties verb;

                                        foreach (System.Xml.XmlNode verbNode in fileTypeChild.ChildNodes) {
                                            // Every child of a Verbs element becomes a verb,
                                            // whatever its element name. Missing Command, Verb or
                                            // Arguments attributes leave those fields unset.
                                            verb = new VerbProperties();
                                            xmlAttr = verbNode.Attributes["Command"];
                                            if (xmlAttr != null) {
                                                // The verb command is stored as written. It is not
                                                // checked against fileList the way the type's own
                                                // command is.
                                                verb.Command = xmlAttr.Value;
                                            }
                                            xmlAttr = verbNode.Attributes["Verb"];
                                            if (xmlAttr != null) {
                                                verb.Verb = xmlAttr.Value;
                                            }
                                            xmlAttr = verbNode.Attributes["Arguments"];
                                            if (xmlAttr != null) {
                                                verb.Argument = xmlAttr.Value;
                                            }
                                            xmlAttr = verbNode.Attributes["Order"];
                                            if (xmlAttr != null) {
                                                orderCounter = 0;

                                                // Order is shifted up by one: "0" becomes "1" and
                                                // "2" becomes "3". A non-numeric Order leaves
                                                // verb.Order unset.
                                                if (int.TryParse(xmlAttr.Value, out orderCounter)) {
                                                    verb.Order = (++orderCounter).ToString();
                                                }
                                            }
                                            // Verbs are added in document order. The Order value
                                            // is only stored and does not change their position in
                                            // VerbList.
                                            fileType.VerbList.Add(verb);
                                        }
                                    }
                                }

                                // The FileTypes list is created on first use, so files without
                                // file types keep it null.
                                if (this.fileList[fileId].FileTypes == null) {
                                    this.fileList[fileId].FileTypes = new System.Collections.Generic.List<FileTypeProperties>();
                                }

                                // Several file types that name the same file all end up in that
                                // file's FileTypes list, in document order.
                                this.fileList[fileId].FileTypes.Add(fileType);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads search locators into locatorList, choosing which attributes to read by the
        /// locator's Type.
        /// </summary>
        private void ParseLocators() {
            System.Xml.XmlElement deployable = this.xmlContent.DocumentElement["Deployable"];
            if (deployable != null) {
                System.Xml.XmlElement locators = deployable["Locator"];
                // A Locator element without children is skipped entirely, as is a missing one.
                if (locators != null && locators.HasChildNodes) {
                    System.Xml.XmlAttribute xmlAttr;
                    string locatorName, locatorType;
                    LocatorProperties locatorProp;

                    // The foreach casts every Locator child to XmlElement, so only element
                    // children are expected.
                    foreach (System.Xml.XmlElement locatorItem in locators.ChildNodes) {
                        xmlAttr = locatorItem.Attributes["Name"];
                        // A locator without a Name, or with an empty Name, is skipped.
                        if (xmlAttr != null && !string.IsNullOrEmpty(xmlAttr.Value)) {
                            locatorName = xmlAttr.Value;
                            xmlAttr = locatorItem.Attributes["Type"];
                            // A locator without a Type attribute is skipped as well, because its
                            // type cannot be matched.
                            if (xmlAttr != null) {
                                // The Type attribute is wrapped in braces before it is compared,
                                // so the raw attribute is expected without them. The comparison
                                // ignores case.
                                locatorType = "{" + xmlAttr.Value + "}";

                                // This locator type reads only Property and ComponentId.
                                if (locatorType.Equals("{B8A5E33E-1082-4FE2-AC2E-1197791E9409}", StringComparison.InvariantCultureIgnoreCase)) {
                                    // The constructor receives the braced type string, so each
                                    // LocatorProperties carries the exact type that was matched.
                                    locatorProp = new LocatorProperties(locatorType);
                                    // Locator ids use the raw element name, unlike files,
                                    // shortcuts and launch conditions, which go through
                                    // NormalizeId.
                                    locatorProp.Id = locatorItem.Name;
                                    locatorProp.Name = locatorName;
                                    xmlAttr = locatorItem.Attributes["Property"];
                                    if (xmlAttr != null) {
                                        locatorProp.Property = xmlAttr.Value;
                                    }
                                    xmlAttr = locatorItem.Attributes["ComponentId"];
                                    if (xmlAttr != null) {
                                        locatorProp.ComponentId = xmlAttr.Value;
                                    }
                                    // Each matched locator is appended to locatorList in document
                                    // order, with no check for a repeated Id.
                                    this.locatorList.Add(locatorProp);
                                } else if (locatorType.Equals("{CF66B7F7-B7DA-4B08-A67A-233430638C9C}", StringComparison.InvariantCultureIgnoreCase)) {
                                    locatorProp = new LocatorProperties(locatorType);
                                    locatorProp.Id = locatorItem.Name;
                                    locatorProp.Name = locatorName;
                                    xmlAttr = locatorItem.Attributes["Root"];
                                    if (xmlAttr != null) {
                                        // Only Root is converted, through RegistryRoot2String.
                                        // RegKey, Value and Property are stored as written.
                                        locatorProp.Root = this.RegistryRoot2String(xmlAttr.Value);
                                    }
                                    xmlAttr = locatorItem.Attributes["RegKey"];
                                    if (xmlAttr != null) {
                                        locatorProp.RegKey = xmlAttr.Value;
                                    }
                                    xmlAttr = locatorItem.Attributes["Value"];
                                    if (xmlAttr != null) {
                                        locatorProp.Value = xmlAttr.Value;
                                    }
                                    xmlAttr = locatorItem.Attributes["Property"];
                                    if (xmlAttr != null) {
                                        locatorProp.Property = xmlAttr.Value;
                                    }
                                    this.locatorList.Add(locatorProp);
                                } else if (locatorType.Equals("{39E1837C-0DB9-45A2-89C8-438377A77565}", StringComparison.InvariantCultureIgnoreCase)) {
                                    locatorProp = new LocatorProperties(locatorType);
                                    locatorProp.Id = locatorItem.Name;
                                    locatorProp.Name = locatorName;
                                    xmlAttr = locatorItem.Attributes["Folder"];
                                    if (xmlAttr != null) {
                                        locatorProp.Folder = xmlAttr.Value;
                                    }
                                    xmlAttr = locatorItem.Attributes["Depth"];
                                    if (xmlAttr != null) {
                                        locatorProp.Depth = xmlAttr.Value;
                                    }
                                    xmlAttr = locatorItem.Attributes["FileName"];
                                    if (xmlAttr != null) {
                                        locatorProp.FileName = xmlAttr.Value;
                                    }
                                    xmlAttr = locatorItem.Attributes["MinVesion"];
                                    if (xmlAttr != null) {
                                        locatorProp.MinVesion = xmlAttr.Value;
                                    }
                                    xmlAttr = locatorItem.Attributes["MaxVersion"];
                                    if (xmlAttr != null) {
                                        locatorProp.MaxVersion = xmlAttr.Value;
                                    }
                                    xmlAttr = locatorItem.Attributes["MinSize"];
                                    if (xmlAttr != null) {
                                        locatorProp.MinSize = xmlAttr.Value;
                                    }
                                    xmlAttr = locatorItem.Attributes["MaxSize"];
                                    if (xmlAttr != null) {
                                        locatorProp.MaxSize = xmlAttr.Value;
                                    }
                                    xmlAttr = locatorItem.Attributes["MinDate"];
                                    if (xmlAttr != null) {
                                        locatorProp.MinDate = xmlAttr.Value;
                                    }
                                    xmlAttr = locatorItem.Attributes["MaxDate"];
                                    if (xmlAttr != null) {
                                        locatorProp.MaxDate = xmlAttr.Value;
                                    }
                                    xmlAttr = locatorItem.Attributes["Languages"];
                                    if (xmlAttr != null) {
                                        locatorProp.Languages = xmlAttr.Value;
                                    }
                                    xmlAttr = locatorItem.Attributes["Property"];
                                    if (xmlAttr != null) {
                                        locatorProp.Property = xmlAttr.Value;
                                    }
                                    // Attributes that are missing simply leave their fields unset.
                                    // The locator is still added.
                                    this.locatorList.Add(locatorProp);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads launch conditions and splits framework version strings into a short version and a
        /// profile.
        /// </summary>
        private void ParseLaunchConditions() {
            System.Xml.XmlElement deployable = this.xmlContent.DocumentElement["Deployable"];
            if (deployable != null) {
                // Read launch conditions
                System.Xml.XmlElement[] launchConditionsArray = new System.Xml.XmlElement[2];
                // Launch conditions can sit in two places: in a LaunchCondition element under
                // ExternalPersistence, and in a LaunchCondition element directly under Deployable.
                // Both are processed in that order, so conditions from the first place come first
                // in launchConditionList.
                System.Xml.XmlElement launchConditions;
                launchConditionsArray[0] = deployable["ExternalPersistence"]; 
                // When ExternalPersistence is missing, slot 0 stays null, and the null check in
                // the loop skips it.
                if (launchConditionsArray[0] != null) { 
                    launchConditionsArray[0] = launchConditionsArray[0]["LaunchCondition"];
                }
                launchConditionsArray[1] = deployable["LaunchCondition"];
                // The loop always runs twice, once per slot.
                for (int index = 0; index < launchConditionsArray.Length; index++) {
                    launchConditions = launchConditionsArray[index];

                    // A missing or empty container is skipped. The other slot is still processed.
                    if (launchConditions != null && launchConditions.HasChildNodes) {
                        System.Xml.XmlAttribute xmlAttr;
                        LaunchConditionProperties launchCondition;
                        string localizedMessage, tempStr;
                        string[] tempArray;
                        int equalsIndex;

                        // The foreach casts every child to XmlElement, as the other sections do.
                        foreach (System.Xml.XmlElement launchChildItem in launchConditions.ChildNodes) {
                            xmlAttr = launchChildItem.Attributes["Name"];

                            // The Name attribute is required. Conditions without a non-empty Name
                            // are dropped.
                            if (xmlAttr != null && !string.IsNullOrEmpty(xmlAttr.Value)) {
                                launchCondition = new LaunchConditionProperties();
                                // The id comes from NormalizeId of the element name, as it does
                                // for files and shortcuts.
                                launchCondition.Id = this.NormalizeId(launchChildItem.Name);
                                launchCondition.Name = xmlAttr.Value;
                                xmlAttr = launchChildItem.Attributes["Condition"];
                                if (xmlAttr != null) {
                                    // The condition is stored as written, without the Trim that
                                    // file and registry conditions get.
                                    launchCondition.Condition = xmlAttr.Value;
                                }
                                xmlAttr = launchChildItem.Attributes["FrameworkVersion"];
                                // FrameworkVersion takes precedence. Version is read only when
                                // FrameworkVersion is absent.
                                if (xmlAttr == null) {
                                    xmlAttr = launchChildItem.Attributes["Version"];
                                }
                                if (xmlAttr != null && !string.IsNullOrEmpty(xmlAttr.Value)) {
                                    // FrameworkVersion always keeps the full original string. The
                                    // short version and the profile are derived from it.
                                    launchCondition.FrameworkVersion = xmlAttr.Value;

                                    // Check, this is a shorted version .NET Framework Version?
                                    if (launchCondition.FrameworkVersion.Contains(",")) {
                                        // Appears that this is a full version of .NET Framework Version e.g.
                                        // .NETFramework, Version=v3.5, Profile=Client
                                        tempArray = launchCondition.FrameworkVersion.Split(',');
                                        // For ".NETFramework, Version=v3.5, Profile=Client", Split
                                        // gives ".NETFramework", " Version=v3.5" and "
                                        // Profile=Client". After Trim, the first part matches
                                        // neither prefix, the second gives ShortFrameworkVersion
                                        // "v3.5", and the third gives FrameworkProfile "Client".
                                        if (tempArray.Length > 0) {
                                            foreach (string s in tempArray) {
                                                tempStr = s.Trim();
                                                if (tempStr.StartsWith("Version=", StringComparison.InvariantCultureIgnoreCase)) {
                                                    // In "Version=v3.5" the equals sign is at index 7,
                                                    // so Substring(8) gives "v3.5". If several Version
                                                    // parts appear, the last one wins.
                                                    equalsIndex = tempStr.IndexOf('=');

                                                    // A bare "Version=" or "Profile=" with nothing after
                                                    // the equals sign leaves the field unset.
                                                    if (tempStr.Length > (equalsIndex + 1)) {
                                                        // This branch takes the text after the equals sign
                                                        // as it is and adds no "v" prefix.
                                                        launchCondition.ShortFrameworkVersion = tempStr.Substring((equalsIndex + 1));
                                                    }
                                                } else if (tempStr.StartsWith("Profile=", StringComparison.InvariantCultureIgnoreCase)) {
                                                    // "Profile=" also has its equals sign at index 7, so
                                                    // the profile starts at index 8.
                                                    equalsIndex = tempStr.IndexOf('=');

                                                    if (tempStr.Length > (equalsIndex + 1)) {
                                                        launchCondition.FrameworkProfile = tempStr.Substring((equalsIndex + 1));
                                                    }
                                                }
                                            }
                                        }
                                    } else {
                                        // A version without a comma is taken as already short. A
                                        // "v" is prefixed when missing, so "4.5" becomes "v4.5"
                                        // while "v4.0" stays unchanged.
                                        launchCondition.ShortFrameworkVersion = launchCondition.FrameworkVersion;

                                        // This StartsWith check is case-sensitive, so only a
                                        // lowercase "v" counts as already present.
                                        if (!launchCondition.ShortFrameworkVersion.StartsWith("v")) {
                                            launchCondition.ShortFrameworkVersion = "v" + launchCondition.ShortFrameworkVersion;
                                        }
                                    }
                                }
                                // When no Message attribute exists, Message stays unset, even if a
                                // short version is known.
                                xmlAttr = launchChildItem.Attributes["Message"];
                                if (xmlAttr != null) {
                                    if (!string.IsNullOrEmpty(launchCondition.ShortFrameworkVersion)) {
                                        // Both placeholders are replaced by the localized
                                        // VSDNETMSG text with "[1]" set to the short version. This
                                        // happens only when a short version is known.
                                        if (xmlAttr.Value.Equals("[VSDNETMSG]", StringComparison.InvariantCultureIgnoreCase) || xmlAttr.Value.Equals("[VSDNETURLMSG]", StringComparison.InvariantCultureIgnoreCase)) {
                                            // For example, if the localized text were "Requires
                                            // .NET Framework [1]" and the short version "v4.0",
                                            // the stored message would read "Requires .NET
                                            // Framework v4.0".
                                            localizedMessage = Property2LocalizedString("VSDNETMSG");
                                            if (!string.IsNullOrEmpty(localizedMessage)) {
                                                launchCondition.Message = localizedMessage.Replace("[1]", launchCondition.ShortFrameworkVersion);
                                            }
                                        }
                                    }

                                    // When no substitution took place, or the localized text was
                                    // empty, the raw Message attribute is kept, placeholder
                                    // included.
                                    if (string.IsNullOrEmpty(launchCondition.Message)) {
                                        launchCondition.Message = xmlAttr.Value;
                                    }
                                }
                                // InstallUrl is stored as written.
                                xmlAttr = launchChildItem.Attributes["InstallUrl"];
                                if (xmlAttr != null) {
                                    launchCondition.InstallUrl = xmlAttr.Value;
                                }
                                xmlAttr = launchChildItem.Attributes["AllowLaterVersions"];
                                if (xmlAttr != null) {
                                    // AllowLaterVersions is true only for "TRUE", in any letter
                                    // case. A missing attribute leaves it unset.
                                    launchCondition.AllowLaterVersions = xmlAttr.Value.Equals("TRUE", StringComparison.InvariantCultureIgnoreCase);
                                }
                                // Every named condition is added, including conditions with no
                                // version or message.
                                this.launchConditionList.Add(launchCondition);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads custom actions into customActionList, keyed by action and sequence.
        /// </summary>
        private void ParseCustomActions() {
            System.Xml.XmlElement deployable = this.xmlContent.DocumentElement["Deployable"];
            if (deployable != null) {
                System.Xml.XmlElement customActions = deployable["CustomAction"];
                // A missing or empty CustomAction section is skipped entirely.
                if (customActions != null && customActions.HasChildNodes) {
                    System.Xml.XmlAttribute xmlAttr;
                    CustomActionProperties caprop;

                    // The foreach casts every child to XmlElement, so only element children are
                    // expected.
                    foreach (System.Xml.XmlElement caItem in customActions.ChildNodes) {
                        xmlAttr = caItem.Attributes["Name"];

                        // Custom actions without a Name are skipped.
                        if (xmlAttr != null && !string.IsNullOrEmpty(xmlAttr.Value)) {
                            caprop = new CustomActionProperties();
                            caprop.Name = xmlAttr.Value;
                            xmlAttr = caItem.Attributes["Condition"];
                            if (xmlAttr != null) {
                                // Condition is stored as written, without trimming.
                                caprop.Condition = xmlAttr.Value;
                            }
                            xmlAttr = caItem.Attributes["Object"];
                            if (xmlAttr != null) {
                                caprop.Object = xmlAttr.Value;
                            }
                            xmlAttr = caItem.Attributes["FileType"];
                            if (xmlAttr != null) {
                                // Only FileType and InstallAction are converted, through
                                // CAFileTypeToString and InstallAction2String. Every other
                                // attribute is stored as a raw string.
                                caprop.FileType = this.CAFileTypeToString(xmlAttr.Value);
                            }
                            xmlAttr = caItem.Attributes["InstallAction"];
                            if (xmlAttr != null) {
                                caprop.InstallAction = this.InstallAction2String(xmlAttr.Value);
                            }
                            xmlAttr = caItem.Attributes["Arguments"];
                            if (xmlAttr != null) {
                                caprop.Arguments = xmlAttr.Value;
                            }
                            xmlAttr = caItem.Attributes["EntryPoint"];
                            if (xmlAttr != null) {
                                caprop.EntryPoint = xmlAttr.Value;
                            }
                            xmlAttr = caItem.Attributes["Sequence"];
                            if (xmlAttr != null) {
                                // Sequence stays a string. It is only concatenated into the id and
                                // never parsed as a number.
                                caprop.Sequence = xmlAttr.Value;
                            }
                            xmlAttr = caItem.Attributes["Identifier"];
                            if (xmlAttr != null) {
                                caprop.Identifier = xmlAttr.Value;
                            }
                            xmlAttr = caItem.Attributes["InstallerClass"];
                            if (xmlAttr != null) {
                                // InstallerClass is true only for "TRUE", in any letter case.
                                caprop.InstallerClass = xmlAttr.Value.Equals("TRUE", StringComparison.InvariantCultureIgnoreCase);
                            }
                            xmlAttr = caItem.Attributes["CustomActionData"];
                            if (xmlAttr != null) {
                                caprop.CustomActionData = xmlAttr.Value;
                            }

                            // The id combines the action and its sequence. For example, if
                            // InstallAction2String gives "Install" and Sequence is "1", the id is
                            // "Install1". A missing attribute adds nothing to the concatenation,
                            // and two actions with the same action and sequence map to the same
                            // id.
                            caprop.Id = caprop.InstallAction + caprop.Sequence;
                            // The action is stored in customActionList under the combined id built
                            // above.
                            this.customActionList.Add(caprop.Id, caprop);
                        }
                    }
                }
            }
        }
    }
}
