/*
 * Translates parts of a Visual Studio setup project into WiX output and into helper XML files that
 * an XSLT step reads. ParseMergeModules walks the merge module references in the parsed project
 * (xmlContent). It either adds Merge elements under a target directory in the WXS document or, for
 * one project type, adds Dependency elements filled in by GetMergeModuleSignature, which reads the
 * module's ModuleSignature table through MSI interop. CreateProjectOutputXml writes one XML file
 * per project output into the XSLT folder and returns the project-file line that includes it. For
 * COM-registered outputs it calls AddCOMentry, which appends to a shared RegisterForCOM.xml. Both
 * AddFileTypesXml overloads build the same ProgId/Extension/Verb markup, one through a writer and
 * one as a DOM element.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Reflection;
using System.Xml;
using System.Security.Cryptography;
using System.Runtime.InteropServices;
using WindowsInstaller;
using ENV = EnvDTE;
using COMMANDBARCTRLS = Microsoft.VisualStudio.CommandBars;
using EnvDTE;

namespace ObroVik.Installer
{
    internal partial class VDProjToWiXConverter : IDisposable
    {
        // A flag to indicate if web folders are declared.
        private bool hasWebFolders;

        /// <summary>
        /// Loops thru the declared list of MergeModule references in the VDPROJ and adds equivalent
        /// WiX references for the WXS output.
        /// </summary>
        private void ParseMergeModules(XmlNode targetDirElem, List<string> mergeList)
        {
            // Only the Deployable element directly under the document root is searched. When the
            // project has none, no merge references are added and mergeList is left as it was.
            XmlElement msi = xmlContent.DocumentElement["Deployable"];
            if (msi != null)
            {
                XmlElement mergeModules = msi["MergeModule"];
                // Only the first MergeModule element under Deployable is read, and each of its
                // children is one module reference. An empty or missing element adds nothing.
                if (mergeModules != null && mergeModules.HasChildNodes)
                {
                    XmlAttribute attr;
                    XmlElement elem;
                    string mergeSource;
                    string mergeFile;
                    string mergeFileDir;
                    string commonMergeFile;

                    String resolvedMergeFile;
                    String mergeID;
                    String mergeVersion;
                    String mergeLanguage;

                    // Each child node is cast to XmlElement, so the children are expected to be
                    // elements. A non-element child such as an XML comment would make the cast
                    // throw.
                    foreach (XmlElement mergeModule in mergeModules.ChildNodes)
                    {
                        attr = mergeModule.Attributes["Exclude"];
                        // A module is used only when its Exclude attribute is present and equals
                        // "FALSE" in any letter case. A reference with no Exclude attribute is
                        // skipped like an excluded one.
                        if (attr != null && attr.Value.Equals("FALSE", StringComparison.InvariantCultureIgnoreCase))
                        {
                            attr = mergeModule.Attributes["SourcePath"];
                            if (attr != null && !String.IsNullOrEmpty(attr.Value))
                            {
                                mergeSource = attr.Value;
                                // Only the file name is kept here, for example "foo.msm" from
                                // "..\mods\foo.msm". It becomes the Merge Id and the mergeList
                                // entry. Two modules with the same file name give two elements and
                                // two list entries with the same Id.
                                mergeFile = Path.GetFileName(mergeSource);
                                //resolve merge module FIRST at the relative project root then in the common merge modules folder
                                if (!Path.IsPathRooted(mergeSource))
                                {
                                    // A relative source is first resolved against
                                    // WiXProjectDirectory. For example, "..\mods\foo.msm" with
                                    // project directory C:\p\wix gives C:\p\mods\foo.msm.
                                    mergeFileDir = Path.GetFullPath(Path.Combine(WiXProjectDirectory, mergeSource));
                                    if (!System.IO.File.Exists(mergeFileDir))
                                    {
                                        //search in 'CommonFiles\Merge Modules'
                                        commonMergeFile = Path.GetFileName(mergeFileDir);
                                        // When the resolved path does not exist, the same file
                                        // name is looked up under the Common Program Files folder
                                        // in its "Merge Modules" subfolder.
                                        mergeFileDir = Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles);
                                        mergeFileDir = Path.Combine(mergeFileDir, "Merge Modules\\" + commonMergeFile);
                                        if (System.IO.File.Exists(mergeFileDir))
                                        {
                                            // mergeSource switches to the absolute path only when
                                            // the common-folder file exists. Otherwise it keeps
                                            // the original relative text, which is then written
                                            // into SourceFile as it is.
                                            mergeSource = mergeFileDir;
                                        }
                                    }
                                }
                                // Language falls back to "0" when the reference has no LanguageId
                                // attribute.
                                mergeLanguage = "0";
                                attr = mergeModule.Attributes["LanguageId"];
                                if (attr != null)
                                {
                                    mergeLanguage = attr.Value;
                                }
                                // The output shape depends on projectType. Any value other than
                                // this exact GUID string gets a Merge element, and this GUID gets
                                // a Dependency element instead.
                                if (projectType != "{06A35CCD-C46D-44D5-987B-CF40FF872267}")
                                {
                                    // The Merge element is created in the WiX namespace. DiskId is
                                    // always "1", and the element is added under targetDirElem.
                                    elem = wxsContent.WxsDocument.CreateElement("Merge", WixFiles.WixNamespaceUri);
                                    AddXmlAttribute(elem, "Id", mergeFile, wxsContent);
                                    AddXmlAttribute(elem, "SourceFile", mergeSource, wxsContent);
                                    AddXmlAttribute(elem, "DiskId", "1", wxsContent);
                                    AddXmlAttribute(elem, "Language", mergeLanguage, wxsContent);
                                    InsertNewXmlNode(targetDirElem, elem, wxsContent);
                                    // The caller receives the Id of every Merge element added, in
                                    // the order the references appear. The Dependency branch adds
                                    // nothing to this list.
                                    mergeList.Add(mergeFile);
                                }
                                else
                                {
                                    //resolve merge module with path
                                    resolvedMergeFile = mergeSource;
                                    if (!Path.IsPathRooted(resolvedMergeFile))
                                    {
                                        // The module file must be opened for its signature, so a
                                        // relative path is made absolute against
                                        // WiXProjectDirectory. A path already found in the common
                                        // folder is rooted and is left unchanged.
                                        resolvedMergeFile = Path.GetFullPath(Path.Combine(WiXProjectDirectory, resolvedMergeFile));
                                    }
                                    // The out parameters always get values, so mergeLanguage is
                                    // overwritten here. In this branch the LanguageId read above
                                    // is replaced by the module's own Language, or by "0".
                                    GetMergeModuleSignature(mergeFile, resolvedMergeFile, out mergeID, out mergeVersion, out mergeLanguage);
                                    elem = wxsContent.WxsDocument.CreateElement("Dependency", WixFiles.WixNamespaceUri);
                                    AddXmlAttribute(elem, "RequiredId", mergeID, wxsContent);
                                    AddXmlAttribute(elem, "RequiredLanguage", mergeLanguage, wxsContent);
                                    AddXmlAttribute(elem, "RequiredVersion", mergeVersion, wxsContent);
                                    // The Dependency element is placed as a sibling just before
                                    // targetDirElem in targetDirElem's parent, not inside it. It
                                    // therefore needs targetDirElem to have a parent node.
                                    InsertBeforeNewXmlNode(targetDirElem.ParentNode, targetDirElem, elem, wxsContent);
                                    // InsertCommentXmlNode receives the new Dependency element
                                    // along with comment text naming the module file, so the
                                    // reference can be traced back in the output.
                                    InsertCommentXmlNode(" The '" + mergeFile + "' merge module reference. ", elem, wxsContent);
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Reads the module id, language and version from the
        /// ModuleSignature table of the supplied merge module.
        /// Defaults are returned if the file is missing or
        /// cannot be read.
        /// </summary>
        private void GetMergeModuleSignature(String defaultId, String sourceFile, out  String mergeId, out  String mergeVersion, out  String mergeLanguage)
        {
            mergeId = defaultId;
            mergeVersion = "1.0.0.0";
            mergeLanguage = "0";
            if (System.IO.File.Exists(sourceFile))
            {
                // Any exception is swallowed. Values read before the failure stay, and the rest
                // keep their defaults.
                try
                {
                    const uint ERROR_SUCCESS = 0;
                    uint cchBuf = 0;
                    IntPtr phDb = IntPtr.Zero;
                    IntPtr phView = IntPtr.Zero;
                    IntPtr phRec = IntPtr.Zero;

                    StringBuilder valBuf = new StringBuilder(1024);
                    // Get a read-only handle on the MSI
                    uint iRet = (uint)WindowsInstaller.MsiInterop.MsiOpenDatabase(sourceFile, MsiDbPersistMode.ReadOnly, out phDb);
                    // Each MSI step runs only when the previous one returned ERROR_SUCCESS. The
                    // first failing call skips the remaining steps, and all three values then keep
                    // their defaults.
                    if (iRet == ERROR_SUCCESS)
                    {
                        iRet = (uint)MsiInterop.MsiDatabaseOpenView(phDb, "SELECT * FROM `ModuleSignature`", out phView);
                    }
                    if (iRet == ERROR_SUCCESS)
                    {
                        iRet = (uint)MsiInterop.MsiViewExecute(phView, IntPtr.Zero);
                    }
                    if (iRet == ERROR_SUCCESS)
                    {
                        iRet = (uint)MsiInterop.MsiViewFetch(phView, ref phRec);
                    }
                    // Only the first row of the view is read. If the fetch reports success without
                    // a record handle, the defaults are kept.
                    if (iRet == ERROR_SUCCESS && phRec != IntPtr.Zero)
                    {
                        // ModuleSignature column 1 (ModuleID)
                        cchBuf = (uint)(1024 / Marshal.SizeOf(typeof(char)));
                        // MsiRecordGetString treats cchBuf as in/out (buffer size in, characters
                        // written out), so it is reset before each column. A failed call or an
                        // empty column leaves that value at its default.
                        if ((ERROR_SUCCESS == (uint)MsiInterop.MsiRecordGetString(phRec, 1, valBuf, ref cchBuf)) &&
                           (valBuf.Length > 0))
                        {
                            mergeId = valBuf.ToString();
                        }
                        // ModuleSignature column 2 (Language)
                        cchBuf = (uint)(1024 / Marshal.SizeOf(typeof(char)));
                        if ((ERROR_SUCCESS == (uint)MsiInterop.MsiRecordGetString(phRec, 2, valBuf, ref cchBuf)) &&
                           (valBuf.Length > 0))
                        {
                            mergeLanguage = valBuf.ToString();
                        }
                        // ModuleSignature column 3 (Version)
                        cchBuf = (uint)(1024 / Marshal.SizeOf(typeof(char)));
                        if ((ERROR_SUCCESS == (uint)MsiInterop.MsiRecordGetString(phRec, 3, valBuf, ref cchBuf)) &&
                           (valBuf.Length > 0))
                        {
                            mergeVersion = valBuf.ToString();
                        }
                        // clear default MsiViewFetch
                        MsiInterop.MsiViewFetch(phView, ref phRec);
                    }
                }
                catch (System.Exception)
                {
                }
            }
        }
        /// <summary>
        /// Writer form of the file-type markup. It writes a FileTypes element with one ProgId per
        /// entry, in list order. Each ProgId gets Advertise="yes", an xmlns attribute set to the
        /// WiX v3 namespace URI, and Description and Icon only when they are non-empty.
        /// </summary>
        private void AddFileTypesXml(XmlTextWriter txtWriter, List<FileTypeProperties> fileTypes)
        {
            txtWriter.WriteStartElement("FileTypes");
            string extStr;
            string[] extArray;
            foreach (FileTypeProperties fileType in fileTypes)
            {
                txtWriter.WriteStartElement("ProgId");
                txtWriter.WriteAttributeString("Id", fileType.Name);
                if (!string.IsNullOrEmpty(fileType.Description))
                {
                    txtWriter.WriteAttributeString("Description", fileType.Description);
                }
                if (!string.IsNullOrEmpty(fileType.IconId))
                {
                    txtWriter.WriteAttributeString("Icon", fileType.IconId);
                }
                txtWriter.WriteAttributeString("Advertise", "yes");
                txtWriter.WriteAttributeString("xmlns", WixFiles.WixNamespaceUri_V3);
                if (!string.IsNullOrEmpty(fileType.Extension))
                {
                    // Extensions are a semicolon list whose items are trimmed, with empty items
                    // dropped. For example, "txt; log;" yields Extension elements "txt" and "log".
                    // An empty Extension string leaves the ProgId with no children.
                    extArray = fileType.Extension.Split(';');
                    foreach (string ext in extArray)
                    {
                        extStr = ext.Trim();
                        if (!string.IsNullOrEmpty(extStr))
                        {
                            txtWriter.WriteStartElement("Extension");
                            txtWriter.WriteAttributeString("Id", extStr);
                            txtWriter.WriteAttributeString("ContentType", fileType.MIME);
                            txtWriter.WriteAttributeString("xmlns", WixFiles.WixNamespaceUri_V3);
                            // Every verb of the file type is repeated under each extension. Two
                            // extensions and three verbs give six Verb elements.
                            foreach (VerbProperties verb in fileType.VerbList)
                            {
                                txtWriter.WriteStartElement("Verb");
                                txtWriter.WriteAttributeString("Id", verb.Verb);
                                txtWriter.WriteAttributeString("Command", verb.Command);
                                txtWriter.WriteAttributeString("Argument", verb.Argument);
                                txtWriter.WriteAttributeString("Sequence", verb.Order);
                                txtWriter.WriteAttributeString("xmlns", WixFiles.WixNamespaceUri_V3);
                                txtWriter.WriteEndElement();
                            }
                            txtWriter.WriteEndElement();
                        }
                    }
                }
                txtWriter.WriteEndElement();
            }
            txtWriter.WriteEndElement();
        }
        /// <summary>
        /// DOM form of the same FileTypes/ProgId/Extension/Verb structure, built from doc. The
        /// returned element is not attached to anything, so the caller must append it. An empty
        /// list still returns an empty FileTypes element.
        /// </summary>
        private XmlElement AddFileTypesXml(XmlDocument doc, List<FileTypeProperties> fileTypes)
        {
            XmlAttribute attr;
            XmlElement progIdElement, extElement, verbElement;
            XmlElement fileTypesItem = doc.CreateElement("FileTypes");
            string extStr;
            string[] extArray;
            foreach (FileTypeProperties fileType in fileTypes)
            {
                progIdElement = doc.CreateElement("ProgId");
                attr = doc.CreateAttribute("Id");
                attr.Value = fileType.Name;
                progIdElement.Attributes.Append(attr);
                if (!string.IsNullOrEmpty(fileType.Description))
                {
                    attr = doc.CreateAttribute("Description");
                    attr.Value = fileType.Description;
                    progIdElement.Attributes.Append(attr);
                }
                if (!string.IsNullOrEmpty(fileType.IconId))
                {
                    attr = doc.CreateAttribute("Icon");
                    attr.Value = fileType.IconId;
                    progIdElement.Attributes.Append(attr);
                }
                attr = doc.CreateAttribute("Advertise");
                attr.Value = "yes";
                progIdElement.Attributes.Append(attr);

                // The namespace is given as a plain xmlns attribute on each created element, to
                // mirror what the writer form emits.
                attr = doc.CreateAttribute("xmlns");
                attr.Value = WixFiles.WixNamespaceUri_V3;
                progIdElement.Attributes.Append(attr);

                if (!string.IsNullOrEmpty(fileType.Extension))
                {
                    // Same split-and-trim rule as the writer form. Blank items between semicolons
                    // produce no Extension.
                    extArray = fileType.Extension.Split(';');
                    foreach (string ext in extArray)
                    {
                        extStr = ext.Trim();
                        if (!string.IsNullOrEmpty(extStr))
                        {
                            extElement = doc.CreateElement("Extension");
                            attr = doc.CreateAttribute("Id");
                            attr.Value = extStr;
                            extElement.Attributes.Append(attr);
                            attr = doc.CreateAttribute("ContentType");
                            attr.Value = fileType.MIME;
                            extElement.Attributes.Append(attr);

                            attr = doc.CreateAttribute("xmlns");
                            attr.Value = WixFiles.WixNamespaceUri_V3;
                            extElement.Attributes.Append(attr);

                            // Verbs are copied into every extension element, so each extension
                            // carries the file type's whole verb list.
                            foreach (VerbProperties verb in fileType.VerbList)
                            {
                                verbElement = doc.CreateElement("Verb");
                                attr = doc.CreateAttribute("Id");
                                attr.Value = verb.Verb;
                                verbElement.Attributes.Append(attr);
                                attr = doc.CreateAttribute("Command");
                                attr.Value = verb.Command;
                                verbElement.Attributes.Append(attr);
                                attr = doc.CreateAttribute("Argument");
                                attr.Value = verb.Argument;
                                verbElement.Attributes.Append(attr);
                                attr = doc.CreateAttribute("Sequence");
                                attr.Value = verb.Order;
                                verbElement.Attributes.Append(attr);

                                attr = doc.CreateAttribute("xmlns");
                                attr.Value = WixFiles.WixNamespaceUri_V3;
                                verbElement.Attributes.Append(attr);

                                extElement.AppendChild(verbElement);
                            }
                            progIdElement.AppendChild(extElement);
                        }
                    }
                }
                fileTypesItem.AppendChild(progIdElement);
            }
            return fileTypesItem;
        }
        /// <summary>
        /// Appends one COMEntry to RegisterForCOM.xml in xsltDir and writes the whole document back
        /// to that file. Entries therefore build up across calls. The file must already exist,
        /// because the load failure is not caught.
        /// </summary>
        private void AddCOMentry(FileProperties file, string xsltDir)
        {
            XmlTextWriter comWriter = null;
            try
            {
                XmlDocument doc = new XmlDocument();
                // With no resolver, loading does not fetch external resources such as a DTD the
                // file might reference.
                doc.XmlResolver = null;
                string XmlFile = Path.Combine(xsltDir, "RegisterForCOM.xml");
                doc.Load(XmlFile);
                XmlElement container = doc.DocumentElement;
                XmlElement file_Com_Entry = doc.CreateElement("COMEntry");
                container.AppendChild(file_Com_Entry);
                // The ProjectOutput form needs both the output group name and the output name.
                // Otherwise the entry is described as a plain file with its full set of attribute
                // elements.
                if (!string.IsNullOrEmpty(file.ProjectOutputGroupCanonicalName) &&
                    !string.IsNullOrEmpty(file.ProjectOutputName))
                {
                    XmlAttribute attr = doc.CreateAttribute("Type");
                    attr.Value = "ProjectOutput";
                    file_Com_Entry.Attributes.Append(attr);
                    attr = doc.CreateAttribute("Name");
                    attr.Value = file.ProjectOutputName;
                    file_Com_Entry.Attributes.Append(attr);
                    attr = doc.CreateAttribute("Id");
                    // Id is "_" plus the target name without extension, for example "_My Lib" from
                    // "My Lib.dll". ComponentId keeps the extension and replaces spaces, giving
                    // "com_My_Lib.dll".
                    attr.Value = "_" + Path.GetFileNameWithoutExtension(file.TargetName);
                    file_Com_Entry.Attributes.Append(attr);
                    if (!string.IsNullOrEmpty(file.SharedFileId))
                    {
                        attr = doc.CreateAttribute("SharedFileId");
                        attr.Value = file.SharedFileId;
                        file_Com_Entry.Attributes.Append(attr);
                    }
                    attr = doc.CreateAttribute("DirectoryId");
                    // DirectoryId is the output name plus ".Binaries", for example
                    // "Core.Binaries".
                    attr.Value = file.ProjectOutputName + ".Binaries";
                    file_Com_Entry.Attributes.Append(attr);
                    attr = doc.CreateAttribute("ComponentId");
                    attr.Value = "com_" + file.TargetName.Replace(" ", "_");
                    file_Com_Entry.Attributes.Append(attr);
                    attr = doc.CreateAttribute("Source");
                    attr.Value = file.SourcePath;
                    file_Com_Entry.Attributes.Append(attr);
                }
                else
                {
                    XmlAttribute attr = doc.CreateAttribute("Type");
                    attr.Value = "File";
                    file_Com_Entry.Attributes.Append(attr);
                    attr = doc.CreateAttribute("Id");
                    attr.Value = "_" + Path.GetFileNameWithoutExtension(file.TargetName);
                    file_Com_Entry.Attributes.Append(attr);
                    if (!string.IsNullOrEmpty(file.SharedFileId))
                    {
                        attr = doc.CreateAttribute("SharedFileId");
                        attr.Value = file.SharedFileId;
                        file_Com_Entry.Attributes.Append(attr);
                    }
                    attr = doc.CreateAttribute("DirectoryId");
                    // For plain files, DirectoryId is built from the target name with spaces
                    // replaced, for example "dir_My_Lib.dll".
                    attr.Value = "dir_" + file.TargetName.Replace(" ", "_");
                    file_Com_Entry.Attributes.Append(attr);
                    attr = doc.CreateAttribute("ComponentId");
                    attr.Value = "com_" + file.TargetName.Replace(" ", "_");
                    file_Com_Entry.Attributes.Append(attr);
                    attr = doc.CreateAttribute("Source");
                    attr.Value = file.SourcePath;
                    file_Com_Entry.Attributes.Append(attr);

                    XmlElement hiddenElement = doc.CreateElement("Hidden");
                    hiddenElement.InnerText = file.Hidden ? "yes" : "no";
                    file_Com_Entry.AppendChild(hiddenElement);
                    // A folder property of "GAC", in any letter case, marks the file as a .NET
                    // assembly.
                    if (file.FolderProperty.Equals("GAC", StringComparison.InvariantCultureIgnoreCase))
                    {
                        hiddenElement = doc.CreateElement("Assembly");
                        hiddenElement.InnerText = ".net";
                        file_Com_Entry.AppendChild(hiddenElement);
                    }
                    hiddenElement = doc.CreateElement("KeyPath");
                    // Files in the user profile get KeyPath "no". They are also the ones that
                    // receive the HKCUKey element further down, so the two go together.
                    hiddenElement.InnerText = file.IsInUserProfile ? "no" : "yes";
                    file_Com_Entry.AppendChild(hiddenElement);
                    hiddenElement = doc.CreateElement("ReadOnly");
                    hiddenElement.InnerText = file.ReadOnly ? "yes" : "no";
                    file_Com_Entry.AppendChild(hiddenElement);
                    hiddenElement = doc.CreateElement("System");
                    hiddenElement.InnerText = file.System ? "yes" : "no";
                    file_Com_Entry.AppendChild(hiddenElement);
                    hiddenElement = doc.CreateElement("TrueType");
                    // TrueType is "yes" only when Register is exactly "Font".
                    hiddenElement.InnerText = file.Register.Equals("Font") ? "yes" : "no";
                    file_Com_Entry.AppendChild(hiddenElement);
                    hiddenElement = doc.CreateElement("Vital");
                    hiddenElement.InnerText = file.Vital ? "yes" : "no";
                    file_Com_Entry.AppendChild(hiddenElement);
                    hiddenElement = doc.CreateElement("Permanent");
                    hiddenElement.InnerText = file.Permanent ? "yes" : "no";
                    file_Com_Entry.AppendChild(hiddenElement);
                    hiddenElement = doc.CreateElement("SharedDllRefCount");
                    hiddenElement.InnerText = file.SharedLegacy ? "yes" : "no";
                    file_Com_Entry.AppendChild(hiddenElement);
                    hiddenElement = doc.CreateElement("Transitive");
                    hiddenElement.InnerText = file.Transitive ? "yes" : "no";
                    file_Com_Entry.AppendChild(hiddenElement);
                    if (!string.IsNullOrEmpty(file.Condition))
                    {
                        hiddenElement = doc.CreateElement("Condition");
                        // The condition goes into a CDATA section, so characters such as < and &
                        // in it need no escaping.
                        hiddenElement.AppendChild(doc.CreateCDataSection(file.Condition));
                        file_Com_Entry.AppendChild(hiddenElement);
                    }
                    if (file.FileTypes != null && file.FileTypes.Count > 0)
                    {
                        file_Com_Entry.AppendChild(AddFileTypesXml(doc, file.FileTypes));
                    }                    

                    if (file.IsInUserProfile)
                    {
                        hiddenElement = doc.CreateElement("HKCUKey");
                        hiddenElement.AppendChild(doc.CreateCDataSection("Software\\[Manufacturer]\\[ProductName]\\Installer"));
                        file_Com_Entry.AppendChild(hiddenElement);
                    }
                }
                // The file can be reopened for writing here because Load has already read and
                // released it. The writer is closed in finally even if writing fails.
                comWriter = new XmlTextWriter(XmlFile, Encoding.UTF8);
                comWriter.Formatting = Formatting.Indented;
                doc.WriteTo(comWriter);
                comWriter.Flush();
            }
            finally
            {
                if (comWriter != null)
                {
                    comWriter.Close();
                }
            }
        }
        /// <summary>
        /// A project output takes the form of either a dependent
        /// file (dll) or satelite file (resources).
        /// </summary>
        private string CreateProjectOutputXml(ReferenceProperties _ref, string xsltDir)
        {
            // One file per project, named after ProjectName, for example XSLT\Core.xml for "Core".
            // A second call for the same name overwrites it.
            string file = _ref.ProjectName + ".xml";
            string path = Path.Combine(xsltDir, file);
            using (XmlTextWriter writer = new XmlTextWriter(path, Encoding.UTF8))
            {
                writer.Formatting = Formatting.Indented;

                writer.WriteStartDocument();

                writer.WriteStartElement("ProjectOutput");
                writer.WriteAttributeString("Name", _ref.ProjectName);
                writer.WriteAttributeString("OutputGroups", _ref.OutputGroups);
                // ProjectDir is the output's folder made relative to the WiX project directory.
                // One trailing backslash is removed, for example "..\Core\" becomes "..\Core".
                string projDir = GetRelativeDirectory(this.WiXProjectDirectory,
                    Path.GetDirectoryName(_ref.fileRef.ProjectOutputPath));
                if (projDir.EndsWith("\\"))
                {
                    projDir = projDir.Substring(0, projDir.Length - 1);
                }
                writer.WriteAttributeString("ProjectDir", projDir);
                // Without a SourcePath, TargetDir is the relative ProjectOutputTargetDir, or an
                // empty string when that is not set. With a SourcePath it is the source file's
                // directory unchanged, plus SharedFileId when present.
                if (string.IsNullOrEmpty(_ref.fileRef.SourcePath))
                {
                    string targetDir = string.Empty;
                    if (!string.IsNullOrEmpty(_ref.fileRef.ProjectOutputTargetDir))
                    {
                        targetDir = GetRelativeDirectory(this.WiXProjectDirectory,
                        _ref.fileRef.ProjectOutputTargetDir);
                        if (targetDir.EndsWith("\\"))
                        {
                            targetDir = targetDir.Substring(0, targetDir.Length - 1);
                        }
                    }
                    writer.WriteAttributeString("TargetDir", targetDir);
                }
                else
                {
                    writer.WriteAttributeString("TargetDir", Path.GetDirectoryName(_ref.fileRef.SourcePath));
                    if (!string.IsNullOrEmpty(_ref.fileRef.SharedFileId))
                    {
                        writer.WriteAttributeString("SharedFileId", _ref.fileRef.SharedFileId);
                    }
                }

                // DiskId is always 1. Compressed is "no" only when PackageAs is exactly "Loose"
                // and "yes" for every other value.
                writer.WriteStartElement("DiskId");
                writer.WriteString("1");
                writer.WriteEndElement();

                writer.WriteStartElement("Compressed");
                writer.WriteString(_ref.fileRef.PackageAs == "Loose" ? "no" : "yes");
                writer.WriteEndElement();

                writer.WriteStartElement("Hidden");
                writer.WriteString(_ref.fileRef.Hidden ? "yes" : "no");
                writer.WriteEndElement();

                writer.WriteStartElement("KeyPath");
                writer.WriteString(_ref.fileRef.IsInUserProfile ? "no" : "yes");
                writer.WriteEndElement();

                writer.WriteStartElement("ReadOnly");
                writer.WriteString(_ref.fileRef.ReadOnly ? "yes" : "no");
                writer.WriteEndElement();

                writer.WriteStartElement("System");
                writer.WriteString(_ref.fileRef.System ? "yes" : "no");
                writer.WriteEndElement();

                writer.WriteStartElement("Vital");
                writer.WriteString(_ref.fileRef.Vital ? "yes" : "no");
                writer.WriteEndElement();

                if (!string.IsNullOrEmpty(_ref.fileRef.Condition))
                {
                    writer.WriteStartElement("Condition");
                    writer.WriteCData(_ref.fileRef.Condition);
                    writer.WriteEndElement();
                }
                // Registration settings apply only to the Binaries output group. COMSelfReg adds
                // SelfRegCost 0, and Font adds TrueType. Both COM variants write to
                // RegisterForCOM.xml through AddCOMentry and add nothing to this file.
                if (_ref.fileRef.ProjectOutputGroupValue == WiXProjectOutputGroups.Binaries)
                {// primary output
                    if (_ref.fileRef.Register == "COMSelfReg")
                    {
                        writer.WriteStartElement("SelfRegCost");
                        writer.WriteString("0");
                        writer.WriteEndElement();
                    }
                    else if (_ref.fileRef.Register == "Font")
                    {
                        writer.WriteStartElement("TrueType");
                        writer.WriteString("yes");
                        writer.WriteEndElement();
                    }
                    else if (_ref.fileRef.Register == "COM")
                    {
                        AddCOMentry(_ref.fileRef, xsltDir);
                    }
                    else if (_ref.fileRef.Register == "COMRelativePath")
                    {
                        AddCOMentry(_ref.fileRef, xsltDir);
                    }

                }
                
                writer.WriteStartElement("Permanent");
                writer.WriteString(_ref.fileRef.Permanent ? "yes" : "no");
                writer.WriteEndElement();

                writer.WriteStartElement("SharedDllRefCount");
                writer.WriteString(_ref.fileRef.SharedLegacy ? "yes" : "no");
                writer.WriteEndElement();

                writer.WriteStartElement("Transitive");
                writer.WriteString(_ref.fileRef.Transitive ? "yes" : "no");
                writer.WriteEndElement();

                // Same GAC rule as in AddCOMentry: a case-insensitive "GAC" folder property adds
                // Assembly ".net".
                if (_ref.fileRef.FolderProperty.Equals("GAC", StringComparison.InvariantCultureIgnoreCase))
                {
                    writer.WriteStartElement("Assembly");
                    writer.WriteString(".net");
                    writer.WriteEndElement();
                }

                if (_ref.fileRef.FileTypes != null && _ref.fileRef.FileTypes.Count > 0)
                {
                    AddFileTypesXml(writer, _ref.fileRef.FileTypes);
                }

                // User-profile outputs, which were given KeyPath "no" above, get an HKCUKey
                // holding a registry path under the product's Installer key.
                if (_ref.fileRef.IsInUserProfile)
                {
                    writer.WriteStartElement("HKCUKey");
                    writer.WriteCData("Software\\[Manufacturer]\\[ProductName]\\Installer");
                    writer.WriteEndElement();
                }

                writer.WriteEndElement();

                writer.Flush();
            }
            // The returned line is a Content item with four leading spaces, pointing to XSLT\ plus
            // the file written above.
            return "    <Content Include=\"XSLT\\" + file + "\" />";
        }
        /// <summary>
        /// Returns the WXS-based IIS extension element if WebFolders are declared.
        /// </summary>
        private string GetIISExtensionSupportText()
        {
            // hasWebFolders is not set in these methods. When true, the result is a WixExtension
            // item for WixIIsExtension.dll under $(WixExtDir), with CRLF line breaks. When false,
            // the result is an empty string.
            if (hasWebFolders)
            {
                return "<WixExtension Include=\"WixIIsExtension\">\r\n" +
                      "      <HintPath>$(WixExtDir)\\WixIIsExtension.dll</HintPath>\r\n" +
                      "      <Name>WixIIsExtension</Name>\r\n" +
                      "    </WixExtension>";
            }
            else
            {
                return string.Empty;
            }

        }
    }
}
