/*
 * Converts a parsed setup project (xmlContent) into WiX markup held in a WixFiles document.
 * ParseCommonProperties reads project-level and product or module settings into fields and creates
 * the WiX document from a template. ParseConfigurations fills configList with one entry per build
 * configuration. ParseDirectories walks the folder tree recursively. For each folder it creates or
 * reuses Directory elements, queues property-setting custom actions in folderCustomActionList and
 * collects component references. For web folders it also calls ParseWebDirectories to add IIS
 * extension elements under the folder's component. The directory methods read projectType and
 * isWebType, which ParseCommonProperties sets, so it has to run before them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml;

using EnvDTE;
using EnvDTE80;
using Extensibility;

namespace ObroVik.Installer
{
	partial class VDProjToWiXConverter : IDisposable
	{
		/// <summary>
		/// Turns one web folder node into IIS extension elements under parentComponentElem. Two
		/// folder types build a WebSite holding a WebAddress and a WebVirtualDir, with
		/// WebDirProperties and an optional WebApplication under the virtual dir. The third type
		/// builds a WebDir with its own WebDirProperties. Any other folder type adds nothing. A
		/// newly built website replaces parentWebSiteElem through the ref parameter, so WebDir
		/// folders handled later refer to that website's Id.
		/// </summary>
		private void ParseWebDirectories(XmlElement parentComponentElem, ref XmlElement parentWebSiteElem, XmlNode folderNode, string folderType, WixFiles wxsContent)
		{
			XmlAttribute xmlAttr;
			// Defaults apply when the folder node lacks the attribute; each flag is kept as the
			// "yes"/"no" text WiX expects. For example, AllowReadAccess="False" gives "no", and no
			// AllowReadAccess at all leaves "yes".
			string allowScriptSourceAccess = "no";
			string allowReadAccess = "yes";
			string allowWriteAccess = "no";
			string allowDirectoryBrowse = "no";
			string allowExecute = "no";
			string logVisits = "yes";
			string index = "yes";
			// Filled from the Property attribute and used as the suffix of every Id built here, so
			// two web folders with the same property would produce clashing Ids.
			string webPropId = String.Empty;
			string webOrVirtualDirName = String.Empty;

			#region Browse folder common setting(s)
			// Only the exact text TRUE, in any letter case, counts as true; any other value, such
			// as "1", becomes "no".
			xmlAttr = folderNode.Attributes["AllowScriptSourceAccess"];
			if (xmlAttr != null)
				allowScriptSourceAccess = (xmlAttr.Value.Equals("TRUE", StringComparison.InvariantCultureIgnoreCase) ? "yes" : "no");

			xmlAttr = folderNode.Attributes["AllowReadAccess"];
			if (xmlAttr != null)
				allowReadAccess = (xmlAttr.Value.Equals("TRUE", StringComparison.InvariantCultureIgnoreCase) ? "yes" : "no");

			xmlAttr = folderNode.Attributes["AllowWriteAccess"];
			if (xmlAttr != null)
				allowWriteAccess = (xmlAttr.Value.Equals("TRUE", StringComparison.InvariantCultureIgnoreCase) ? "yes" : "no");

			xmlAttr = folderNode.Attributes["AllowDirectoryBrowse"];
			if (xmlAttr != null)
				allowDirectoryBrowse = (xmlAttr.Value.Equals("TRUE", StringComparison.InvariantCultureIgnoreCase) ? "yes" : "no");

			// Execute permissions 2 (scripts and executables) let executables run; 0 (none) and 1
			// (scripts only) do not.
			xmlAttr = folderNode.Attributes["ExecutePermissions"];
			if (xmlAttr != null)
				allowExecute = (xmlAttr.Value == "2" ? "yes" : "no");

			xmlAttr = folderNode.Attributes["LogVisits"];
			if (xmlAttr != null)
				logVisits = (xmlAttr.Value.Equals("TRUE", StringComparison.InvariantCultureIgnoreCase) ? "yes" : "no");

			xmlAttr = folderNode.Attributes["Index"];
			if (xmlAttr != null)
				index = (xmlAttr.Value.Equals("TRUE", StringComparison.InvariantCultureIgnoreCase) ? "yes" : "no");

			// The property name doubles as the Id suffix and, upper-cased, as the Directory
			// reference of the website and virtual directory.
			xmlAttr = folderNode.Attributes["Property"];
			if (xmlAttr != null)
				webPropId = xmlAttr.Value;

			#endregion

			#region Web Directory and Virtual Directory parsing (based on the Wix extension)
			// These two folder types produce a full website with a virtual directory, while the
			// WebDir branch below only adds a subdirectory to an existing site.
			if (folderType.Equals("{80453C8E-1031-40EC-8E7A-9762B297303A}") ||
				folderType.Equals("{B217119D-EFCE-4DB2-B977-4E6C310987BC}"))
			{
				// Add a Virtual Directory and an iis:WebApplication child element
				bool isApplication = false;
				string httpPortString = string.Empty;
				string defaultDocument = string.Empty;
				// Replaced through ApplicationProtection2Isolation only when the folder has an
				// ApplicationProtection attribute; it is written out only if a WebApplication is
				// created.
				string isolationMode = "medium";
				string appPoolId = parentComponentElem.ParentNode.Attributes["Id"].Value;
				xmlAttr = folderNode.Attributes["IsApplication"];
				if (xmlAttr != null)
					isApplication = (xmlAttr.Value.Equals("TRUE", StringComparison.InvariantCultureIgnoreCase));

				xmlAttr = folderNode.Attributes["VirtualDirectory"];
				if (xmlAttr != null)
					webOrVirtualDirName = xmlAttr.Value;

				xmlAttr = folderNode.Attributes["VirtualDirectory"];
				if (xmlAttr != null)
					webOrVirtualDirName = xmlAttr.Value;

				xmlAttr = folderNode.Attributes["Port"];
				if (xmlAttr != null)
					httpPortString = xmlAttr.Value;

				xmlAttr = folderNode.Attributes["DefaultDocument"];
				if (xmlAttr != null)
					defaultDocument = xmlAttr.Value;

				xmlAttr = folderNode.Attributes["ApplicationProtection"];
				if (xmlAttr != null)
					isolationMode = ApplicationProtection2Isolation(xmlAttr.Value);

				// The new element is assigned to the ref parameter, so the caller and later
				// recursive ParseDirectories calls keep it as the current website.
				parentWebSiteElem = wxsContent.WxsDocument.CreateElement("iis:WebSite", "http://schemas.microsoft.com/wix/IIsExtension");
				AddXmlAttribute(parentWebSiteElem, "Id", "website_" + webPropId, wxsContent);
				// For a web-type project, this folder type gets the [TARGETVDIR] property
				// reference, which Windows Installer resolves at install time. Other cases use the
				// literal VirtualDirectory name. The same choice is repeated for Alias and for the
				// WebApplication Name.
				if (isWebType && folderType.Equals("{80453C8E-1031-40EC-8E7A-9762B297303A}"))
					AddXmlAttribute(parentWebSiteElem, "Description", "[TARGETVDIR]", wxsContent);
				else
					AddXmlAttribute(parentWebSiteElem, "Description", webOrVirtualDirName, wxsContent);
				AddXmlAttribute(parentWebSiteElem, "Directory", webPropId.ToUpperInvariant(), wxsContent);
				InsertNewXmlNode(parentComponentElem, parentWebSiteElem, wxsContent);

				XmlElement webAddrElem = wxsContent.WxsDocument.CreateElement("iis:WebAddress", "http://schemas.microsoft.com/wix/IIsExtension");
				AddXmlAttribute(webAddrElem, "Id", "webaddr_" + webPropId, wxsContent);
				// Port is copied as text without checking; when the attribute is absent the empty
				// string is passed.
				AddXmlAttribute(webAddrElem, "Port", httpPortString, wxsContent);
				InsertNewXmlNode(parentWebSiteElem, webAddrElem, wxsContent);

				XmlElement webVdirElem = wxsContent.WxsDocument.CreateElement("iis:WebVirtualDir", "http://schemas.microsoft.com/wix/IIsExtension");
				AddXmlAttribute(webVdirElem, "Id", "webdir_" + webPropId, wxsContent);
				if (isWebType && folderType.Equals("{80453C8E-1031-40EC-8E7A-9762B297303A}"))
					AddXmlAttribute(webVdirElem, "Alias", "[TARGETVDIR]", wxsContent);
				else
					AddXmlAttribute(webVdirElem, "Alias", webOrVirtualDirName, wxsContent);
				AddXmlAttribute(webVdirElem, "Directory", webPropId.ToUpperInvariant(), wxsContent);
				InsertNewXmlNode(parentWebSiteElem, webVdirElem, wxsContent);

				// Permissions and logging flags gathered at the top are attached to the virtual
				// directory, not to the website.
				XmlElement webPropElem = wxsContent.WxsDocument.CreateElement("iis:WebDirProperties", "http://schemas.microsoft.com/wix/IIsExtension");
				AddXmlAttribute(webPropElem, "Id", "webprop_" + webPropId, wxsContent);
				AddXmlAttribute(webPropElem, "Read", allowReadAccess, wxsContent);
				AddXmlAttribute(webPropElem, "Write", allowWriteAccess, wxsContent);
				AddXmlAttribute(webPropElem, "Script", allowScriptSourceAccess, wxsContent);
				AddXmlAttribute(webPropElem, "Execute", allowExecute, wxsContent);
				AddXmlAttribute(webPropElem, "LogVisits", logVisits, wxsContent);
				AddXmlAttribute(webPropElem, "Index", index, wxsContent);
				// DefaultDocuments is emitted only when the folder named one, so IIS keeps its own
				// default list otherwise.
				if (!string.IsNullOrEmpty(defaultDocument))
					AddXmlAttribute(webPropElem, "DefaultDocuments", defaultDocument, wxsContent);
				InsertNewXmlNode(webVdirElem, webPropElem, wxsContent);

				// Application mappings are read only for folders marked as applications, because
				// each mapping becomes a child of the WebApplication element.
				if (isApplication)
				{
					XmlElement webAppElem = wxsContent.WxsDocument.CreateElement("iis:WebApplication", "http://schemas.microsoft.com/wix/IIsExtension");
					AddXmlAttribute(webAppElem, "Id", "webapp_" + webPropId, wxsContent);
					if (isWebType && folderType.Equals("{80453C8E-1031-40EC-8E7A-9762B297303A}"))
						AddXmlAttribute(webAppElem, "Name", "[TARGETVDIR]", wxsContent);
					else
						AddXmlAttribute(webAppElem, "Name", webOrVirtualDirName, wxsContent);
					AddXmlAttribute(webAppElem, "Isolation", isolationMode, wxsContent);
					// Every generated application refers to the same fixed app pool Id,
					// TargetWebAppPool, whatever the folder settings are.
					AddXmlAttribute(webAppElem, "WebAppPool", "TargetWebAppPool", wxsContent);
					InsertNewXmlNode(webVdirElem, webAppElem, wxsContent);

					// Only the first ApplicationMappings child that has children is processed; the
					// break after its inner loop ends the search.
					foreach (XmlNode mappingsNode in folderNode.ChildNodes)
					{
						if (mappingsNode.HasChildNodes &&
							mappingsNode.Name.Equals("ApplicationMappings", StringComparison.InvariantCultureIgnoreCase))
						{
							XmlElement webAppExtElem = null;
							foreach (XmlNode mappingNode in mappingsNode.ChildNodes)
							{
								string executableString = string.Empty;
								string verbsString = string.Empty;
								string extensionString = string.Empty;

								// The executable path is looked up in fileList and turned into a
								// WiX file reference such as "[#file12]" when fp.Id is "file12",
								// with SharedFileId preferred when set. A mapping whose executable
								// is missing or unknown is skipped entirely.
								xmlAttr = mappingNode.Attributes["Executable"];
								if (xmlAttr != null && !string.IsNullOrEmpty(xmlAttr.Value))
								{
									FileProperties fp = this.fileList.ContainsKey(xmlAttr.Value) ? this.fileList[xmlAttr.Value] : null;
									if (fp != null)
									{
										if (!string.IsNullOrEmpty(fp.SharedFileId))
											executableString = "[#" + fp.SharedFileId + "]";
										else
											executableString = "[#" + fp.Id + "]";
									}
								}

								// Extension and Verbs are read only after the executable resolved,
								// and each is emitted only when non-empty.
								if (!string.IsNullOrEmpty(executableString))
								{
									xmlAttr = mappingNode.Attributes["Extension"];
									if (xmlAttr != null)
										extensionString = xmlAttr.Value;

									xmlAttr = mappingNode.Attributes["Verbs"];
									if (xmlAttr != null)
										verbsString = xmlAttr.Value;

									webAppExtElem = wxsContent.WxsDocument.CreateElement("iis:WebApplicationExtension", "http://schemas.microsoft.com/wix/IIsExtension");
									AddXmlAttribute(webAppExtElem, "Executable", executableString, wxsContent);
									if (!string.IsNullOrEmpty(extensionString))
										AddXmlAttribute(webAppExtElem, "Extension", extensionString, wxsContent);
									if (!String.IsNullOrEmpty(verbsString))
										AddXmlAttribute(webAppExtElem, "Verbs", verbsString, wxsContent);
									InsertNewXmlNode(webAppElem, webAppExtElem, wxsContent);
								}
							}
							break;
						}
					}
				}
			}
			else if (folderType.Equals("{4C6F2762-250E-4E7D-82DC-65B304135C98}"))
			{
				// Add the iis:WebDir element
				string webSiteName = string.Empty;
				// The folder's Name becomes the WebDir Path relative to the website.
				xmlAttr = folderNode.Attributes["Name"];
				if (xmlAttr != null)
					webOrVirtualDirName = xmlAttr.Value;

				// When no website has been built yet, parentWebSiteElem is null and the WebDir
				// gets an empty WebSite value.
				if (parentWebSiteElem != null)
				{
					xmlAttr = parentWebSiteElem.Attributes["Id"];
					if (xmlAttr != null)
						webSiteName = parentWebSiteElem.Attributes["Id"].Value;
				}

				XmlElement webDirElem = wxsContent.WxsDocument.CreateElement("iis:WebDir", "http://schemas.microsoft.com/wix/IIsExtension");
				// Avoids a doubled underscore: property "_ABC" gives "webdir_ABC", and property
				// "ABC" also gives "webdir_ABC". The WebDirProperties Id below follows the same
				// rule.
				AddXmlAttribute(webDirElem, "Id", (webPropId.StartsWith("_", StringComparison.InvariantCultureIgnoreCase)) ? "webdir" + webPropId : "webdir_" + webPropId, wxsContent);
				AddXmlAttribute(webDirElem, "Path", webOrVirtualDirName, wxsContent);
				AddXmlAttribute(webDirElem, "WebSite", webSiteName, wxsContent);
				InsertNewXmlNode(parentComponentElem, webDirElem, wxsContent);

				XmlElement webPropElem = wxsContent.WxsDocument.CreateElement("iis:WebDirProperties", "http://schemas.microsoft.com/wix/IIsExtension");
				AddXmlAttribute(webPropElem, "Id", (webPropId.StartsWith("_", StringComparison.InvariantCultureIgnoreCase)) ? "webprop" + webPropId : "webprop_" + webPropId, wxsContent);
				AddXmlAttribute(webPropElem, "Read", allowReadAccess, wxsContent);
				AddXmlAttribute(webPropElem, "Write", allowWriteAccess, wxsContent);
				AddXmlAttribute(webPropElem, "Script", allowScriptSourceAccess, wxsContent);
				AddXmlAttribute(webPropElem, "Execute", allowExecute, wxsContent);
				AddXmlAttribute(webPropElem, "LogVisits", logVisits, wxsContent);
				AddXmlAttribute(webPropElem, "Index", index, wxsContent);
				InsertNewXmlNode(webDirElem, webPropElem, wxsContent);
			}
			#endregion
		}

		/// <summary>
		/// Converts one folder node and, recursively, its subfolders. A folder produces output and
		/// has its subtree visited only when both a resolved name and a Property are present;
		/// otherwise the whole branch is dropped. Folders with a DefaultLocation, or of the
		/// web-root type, also queue a custom action that sets their directory property. After
		/// that, components and project outputs are created under the folder's Directory element,
		/// and that element becomes the parent for subfolders.
		/// </summary>
		private void ParseDirectories(XmlNode parentNode, XmlNode folderNode, string folderType, bool isWebFolder, List<string> componentRefs, ref XmlElement parentWebSiteElem, WixFiles wixOutput)
		{
			XmlAttribute xmlAttr;
			bool alwaysCreate = false;
			bool instPropsAttribTransitive = false;
			string folderName = string.Empty;
			string defaultLocation = string.Empty;
			string condition = string.Empty;
			string dirProperty = string.Empty;

			xmlAttr = folderNode.Attributes["DefaultLocation"];
			if (xmlAttr != null)
				defaultLocation = xmlAttr.Value;

			// The Name attribute is a setup ID that GetFolderNameBySetupID maps to the directory
			// name.
			xmlAttr = folderNode.Attributes["Name"];
			if (xmlAttr != null)
				folderName = GetFolderNameBySetupID(xmlAttr.Value);

			xmlAttr = folderNode.Attributes["AlwaysCreate"];
			if (xmlAttr != null)
				alwaysCreate = (xmlAttr.Value.Equals("TRUE", StringComparison.InvariantCultureIgnoreCase));

			xmlAttr = folderNode.Attributes["Condition"];
			if (xmlAttr != null)
				condition = xmlAttr.Value;

			xmlAttr = folderNode.Attributes["Transitive"];
			if (xmlAttr != null)
				instPropsAttribTransitive = (xmlAttr.Value.Equals("TRUE", StringComparison.InvariantCultureIgnoreCase));

			xmlAttr = folderNode.Attributes["Property"];
			if (xmlAttr != null)
				dirProperty = xmlAttr.Value;

			// Recorded even when the folder is later skipped for lacking a name, so
			// targetDirDefaultLocation reflects any TARGETDIR folder seen.
			if (dirProperty.Equals("TARGETDIR", StringComparison.InvariantCultureIgnoreCase))
				targetDirDefaultLocation = defaultLocation;

			if (!string.IsNullOrEmpty(folderName) && !string.IsNullOrEmpty(dirProperty))
			{
				XmlElement dirCompElem = null;

				// The web-root folder type always gets a custom action, even without a
				// DefaultLocation, because its value is built from [IISROOT] and [TARGETVDIR].
				if (!string.IsNullOrEmpty(defaultLocation) || folderType.Equals("{80453C8E-1031-40EC-8E7A-9762B297303A}"))
				{
					FolderCustomActionProperties dirCA = new FolderCustomActionProperties();
					dirCA.Id = "DIRCA_" + dirProperty;
					dirCA.Execute = "firstSequence";
					// The action runs only while the property is still empty, so a value set
					// before it is kept; for property APPDIR the condition reads APPDIR = "".
					dirCA.Condition = dirProperty + " = \"\"";
					// TARGETDIR is set by a DLL entry point in the ADXDPCADLL binary instead of by
					// assigning a Property and Value.
					if (dirProperty.Equals("TARGETDIR", StringComparison.InvariantCultureIgnoreCase))
					{
						dirCA.BinaryKey = "ADXDPCADLL";
						dirCA.DllEntry = "SetTARGETDIR";
					}
					else
					{
						dirCA.Property = dirProperty;
						if (folderType.Equals("{80453C8E-1031-40EC-8E7A-9762B297303A}"))
							dirCA.Value = "[IISROOT]\\[TARGETVDIR]"; // Possible to replace the value of "[IISROOT]\\[TARGETVDIR]" by "INSTALLLOCATION"
						else
							dirCA.Value = defaultLocation; // Possible to replace the value of 'defaultLocation' by 'PROJECTDIR'
					}

					// For this project type, folders of type
					// {F4FE1E22-A4D2-4EE8-9259-29A1CE8BB2FF} are also marked retargetable, with
					// the folder's DisplayName or, if absent, its resolved name.
					if (projectType.Equals("{06A35CCD-C46D-44D5-987B-CF40FF872267}"))
					{
						dirCA.BeforeActionName = "CostInitialize";
						if (folderType.Equals("{F4FE1E22-A4D2-4EE8-9259-29A1CE8BB2FF}"))
						{
							dirCA.IsRetargetable = true;
							xmlAttr = folderNode.Attributes["DisplayName"];
							if (xmlAttr != null)
								dirCA.DisplayName = xmlAttr.Value;
							else
								dirCA.DisplayName = folderName;
						}
					}
					else
						dirCA.BeforeActionName = "CostInitialize";

					// The TARGETDIR action is moved to the front of a non-empty list so it is
					// ordered before the other directory actions; on an empty list Add gives the
					// same result.
					if (dirProperty.Equals("TARGETDIR", StringComparison.InvariantCultureIgnoreCase) && folderCustomActionList.Count > 0)
						folderCustomActionList.Insert(0, dirCA);
					else
						folderCustomActionList.Add(dirCA);

					// TARGETDIR gets no Directory element of its own, so its components go
					// directly under the caller's parentNode.
					if (!dirProperty.Equals("TARGETDIR", StringComparison.InvariantCultureIgnoreCase))
					{
						// An existing Directory with this Id is reused and only renamed, which
						// keeps one element per property when several folders share it.
						XmlElement dirElement = FindDirectoryByProperty(dirProperty, wixOutput);
						if (dirElement == null)
						{
							dirElement = wixOutput.WxsDocument.CreateElement("Directory", WixFiles.WixNamespaceUri);
							AddXmlAttribute(dirElement, "Id", dirProperty, wixOutput);
							AddXmlAttribute(dirElement, "Name", folderName, wixOutput);
							InsertNewXmlNode(parentNode, dirElement, wixOutput);
						}
						else
						{
							xmlAttr = dirElement.Attributes["Name"];
							if (xmlAttr != null && !string.IsNullOrEmpty(folderName))
								xmlAttr.Value = folderName;
						}
						// From here on parentNode is this folder's Directory, so components,
						// outputs and subfolders are attached beneath it.
						parentNode = dirElement;
					}

					// Add uninstallable component
					componentRefs.AddRange(CreateComponents((XmlElement)parentNode, alwaysCreate, condition, instPropsAttribTransitive, false, isWebFolder, wixOutput, ref dirCompElem));
					// Project outputs are collected into the same componentRefs list as the
					// folder's components.
					componentRefs.AddRange(CreateProjectOutputs((XmlElement)parentNode, wixOutput));
				}
				else
				{
					// Add uninstallable component to the default folder location depending on the folder
					XmlElement foundElement = FindDirectoryByProperty(dirProperty, wixOutput);
					if (foundElement == null)
					{
						foundElement = wixOutput.WxsDocument.CreateElement("Directory", WixFiles.WixNamespaceUri);
						// Predefined folder Ids keep their exact case; any other property is
						// upper-cased, so "myFolder" becomes "MYFOLDER".
						if (IsPreDefinedFolderId(dirProperty))
							AddXmlAttribute(foundElement, "Id", dirProperty, wixOutput);
						else
							AddXmlAttribute(foundElement, "Id", dirProperty.ToUpperInvariant(), wixOutput);
						AddXmlAttribute(foundElement, "Name", folderName, wixOutput);
						InsertNewXmlNode(parentNode, foundElement, wixOutput);
					}
					parentNode = foundElement;

					// Unlike the custom-action branch, which always passes false, this branch
					// tells CreateComponents whether the directory lies in a user profile folder.
					componentRefs.AddRange(CreateComponents(foundElement, alwaysCreate, condition, instPropsAttribTransitive, IsUserProfileFolder(foundElement), isWebFolder, wixOutput, ref dirCompElem));
					componentRefs.AddRange(CreateProjectOutputs(foundElement, wixOutput));
				}

				// Web elements are added only when CreateComponents returned a component element
				// through dirCompElem; with none, a web folder adds no IIS markup.
				if (isWebFolder && dirCompElem != null)
					ParseWebDirectories(dirCompElem, ref parentWebSiteElem, folderNode, folderType, wixOutput);

				#region Subfolders recursion
				// Subfolders share componentRefs and parentWebSiteElem with this call, so a WebDir
				// subfolder refers to the most recent website built anywhere earlier in the walk.
				foreach (XmlNode foldersNode in folderNode.ChildNodes)
					if (foldersNode.HasChildNodes &&
						foldersNode.Name.Equals("Folders", StringComparison.InvariantCultureIgnoreCase))
					{
						foreach (XmlNode subfolderNode in foldersNode.ChildNodes)
						{
							// Subfolders without a Type attribute are skipped along with their own
							// subtrees.
							xmlAttr = subfolderNode.Attributes["Type"];
							if (xmlAttr != null)
							{
								// The bare Type value is wrapped in braces so it can be compared
								// with the brace-enclosed type strings, e.g.
								// "4C6F2762-250E-4E7D-82DC-65B304135C98" becomes
								// "{4C6F2762-250E-4E7D-82DC-65B304135C98}".
								string subfolderType = string.Concat("{", xmlAttr.Value, "}");
								bool isWebSubfolder = (subfolderType.Equals("{80453C8E-1031-40EC-8E7A-9762B297303A}") ||
									subfolderType.Equals("{B217119D-EFCE-4DB2-B977-4E6C310987BC}") ||
									subfolderType.Equals("{4C6F2762-250E-4E7D-82DC-65B304135C98}"));
								ParseDirectories(parentNode, subfolderNode, subfolderType, isWebSubfolder, componentRefs, ref parentWebSiteElem, wixOutput);
							}
						}
					}
				#endregion
			}
		}

		/// <summary>
		/// Reads the root attributes and then either the Product or the Module settings from
		/// Deployable, builds the matching WiX template in wxsContent and returns its Product or
		/// Module element through the ref parameter. Returns true once the document exists. Returns
		/// false when Deployable or the expected child element is missing. Throws for any other
		/// project type, but only when Deployable is present.
		/// </summary>
		private bool ParseCommonProperties(ref XmlElement wxsProductElem)
		{
			XmlElement root;
			XmlElement parent;

			#region Project common settings
			// projectType and isWebType are read later by ParseDirectories and ParseWebDirectories
			// to pick custom action settings and web naming.
			projectType = GetXmlAttributeValue(xmlContent.DocumentElement, "ProjectType");

			isWebType = (GetXmlAttributeValue(xmlContent.DocumentElement, "IsWebType").Equals("TRUE", StringComparison.InvariantCultureIgnoreCase));

			projectName = GetXmlAttributeValue(xmlContent.DocumentElement, "ProjectName");

			// Language IDs pass through Language2LCID before they are written to the Language and
			// Languages attributes.
			languageId = Language2LCID(GetXmlAttributeValue(xmlContent.DocumentElement, "LanguageId"));

			codePage = GetXmlAttributeValue(xmlContent.DocumentElement, "CodePage");

			uiLanguageId = Language2LCID(GetXmlAttributeValue(xmlContent.DocumentElement, "UILanguageId"));

			XmlElement deployableElem = xmlContent.DocumentElement["Deployable"];
			if (deployableElem != null)
			{
				if (projectType == "{978C614F-708E-4E1A-B201-565925725DBA}")
				{
					XmlElement productElem = deployableElem["Product"];
					if (productElem != null)
					{
						productName = GetXmlAttributeValue(productElem, "ProductName");

						productCode = GetXmlAttributeValue(productElem, "ProductCode");

						packageCode = GetXmlAttributeValue(productElem, "PackageCode");

						upgradeCode = GetXmlAttributeValue(productElem, "UpgradeCode");

						restartWWWService = GetXmlAttributeValue(productElem, "RestartWWWService");

						removePreviousVersions = GetXmlAttributeValue(productElem, "RemovePreviousVersions");

						detectNewerInstalledVersion = GetXmlAttributeValue(productElem, "DetectNewerInstalledVersion");

						// The converted scope feeds both InstallScope and, through
						// InstallScope2Privileges, InstallPrivileges, so the two attributes stay
						// consistent.
						installScope = AllUsers2InstallScope(GetXmlAttributeValue(productElem, "InstallAllUsers"));

						productVersion = GetXmlAttributeValue(productElem, "ProductVersion");

						manufacturer = GetXmlAttributeValue(productElem, "Manufacturer");

						arpHelpTelephone = GetXmlAttributeValue(productElem, "ARPHELPTELEPHONE");

						arpHelpLink = GetXmlAttributeValue(productElem, "ARPHELPLINK");

						title = GetXmlAttributeValue(productElem, "Title");

						runPostBuildEvent = GetXmlAttributeValue(productElem, "RunPostBuildEvent");

						subject = GetXmlAttributeValue(productElem, "Subject");

						arpContact = GetXmlAttributeValue(productElem, "ARPCONTACT");

						keywords = GetXmlAttributeValue(productElem, "Keywords");

						arpComments = GetXmlAttributeValue(productElem, "ARPCOMMENTS");

						arpUrlInfoAbout = GetXmlAttributeValue(productElem, "ARPURLINFOABOUT");

						arpProductIcon = GetXmlAttributeValue(productElem, "ARPPRODUCTICON");

						searchPath = GetXmlAttributeValue(productElem, "SearchPath");

						arpIconIndex = GetXmlAttributeValue(productElem, "ARPIconIndex");

						useSystemSearchPath = GetXmlAttributeValue(productElem, "UseSystemSearchPath");

						targetPlatform = TargetPlatformIndex2Platform(GetXmlAttributeValue(productElem, "TargetPlatform"));

						preBuildEvent = GetXmlAttributeValue(productElem, "PreBuildEvent");

						postBuildEvent = GetXmlAttributeValue(productElem, "PostBuildEvent");

						// AspNetVersion is read only for web-type projects and otherwise keeps its
						// earlier value.
						if (isWebType)
							aspNetVersion = GetXmlAttributeValue(productElem, "AspNetVersion");
						#endregion

						// The WiX document is only created here, so wxsContent stays unset
						// whenever this method returns false.
						wxsContent = new WixFiles(String.Format(emptyWxs, productCode.ToUpper(), upgradeCode.ToUpper(), System.Security.SecurityElement.Escape(productName)));
						// The template was filled with the upper-cased product and upgrade codes
						// and the XML-escaped product name, so "A & B" is inserted as "A &amp; B".
						// The Product attributes set next must already exist in the template,
						// because Attributes[...] returns null for a missing one.
						root = wxsContent.WxsDocument["Wix"];
						wxsProductElem = root["Product"];
						wxsProductElem.Attributes["Codepage"].Value = codePage;
						wxsProductElem.Attributes["Language"].Value = languageId;
						wxsProductElem.Attributes["Manufacturer"].Value = manufacturer;
						wxsProductElem.Attributes["Name"].Value = productName;
						wxsProductElem.Attributes["Version"].Value = productVersion;

						parent = wxsProductElem["Package"];
						AddXmlAttribute(parent, "AdminImage", "no", wxsContent);
						if (!string.IsNullOrEmpty(arpComments))
							AddXmlAttribute(parent, "Comments", arpComments, wxsContent);
						AddXmlAttribute(parent, "Compressed", "yes", wxsContent);
						AddXmlAttribute(parent, "Description", title, wxsContent);
						// InstallerVersion is fixed at 300 and AdminImage, Compressed, ReadOnly
						// and ShortNames are fixed too; none of them is read from the project.
						AddXmlAttribute(parent, "InstallerVersion", "300", wxsContent);
						AddXmlAttribute(parent, "InstallPrivileges", InstallScope2Privileges(installScope), wxsContent);
						AddXmlAttribute(parent, "InstallScope", installScope, wxsContent);
						if (!string.IsNullOrEmpty(keywords))
							AddXmlAttribute(parent, "Keywords", keywords, wxsContent);
						AddXmlAttribute(parent, "Languages", languageId, wxsContent);
						AddXmlAttribute(parent, "Manufacturer", manufacturer, wxsContent);
						AddXmlAttribute(parent, "Platform", targetPlatform, wxsContent);
						AddXmlAttribute(parent, "ReadOnly", "no", wxsContent);
						AddXmlAttribute(parent, "ShortNames", "no", wxsContent);

						// The bootstrapper language is updated only when an MsiBootstrapper
						// element exists.
						XmlElement BootstrapperElem = deployableElem["MsiBootstrapper"];
						if (BootstrapperElem != null)
							bootstrapperLanguageId = Language2LCID(GetXmlAttributeValue(BootstrapperElem, "LangId"));

						return true;
					}
				}
				else if (projectType == "{06A35CCD-C46D-44D5-987B-CF40FF872267}")
				{
					// This branch reads a Module element instead of Product, maps Author to
					// manufacturer and Comments to arpComments, and fills the module template with
					// the signature.
					XmlElement mergeModuleElem = deployableElem["Module"];
					if (mergeModuleElem != null)
					{
						moduleSignature = GetXmlAttributeValue(mergeModuleElem, "ModuleSignature");

						productVersion = GetXmlAttributeValue(mergeModuleElem, "Version");

						title = GetXmlAttributeValue(mergeModuleElem, "Title");

						subject = GetXmlAttributeValue(mergeModuleElem, "Subject");

						runPostBuildEvent = GetXmlAttributeValue(mergeModuleElem, "RunPostBuildEvent");

						manufacturer = GetXmlAttributeValue(mergeModuleElem, "Author");

						keywords = GetXmlAttributeValue(mergeModuleElem, "Keywords");

						arpComments = GetXmlAttributeValue(mergeModuleElem, "Comments");

						searchPath = GetXmlAttributeValue(mergeModuleElem, "SearchPath");

						useSystemSearchPath = GetXmlAttributeValue(mergeModuleElem, "UseSystemSearchPath");

						targetPlatform = TargetPlatformIndex2Platform(GetXmlAttributeValue(mergeModuleElem, "TargetPlatform"));

						preBuildEvent = GetXmlAttributeValue(mergeModuleElem, "PreBuildEvent");

						postBuildEvent = GetXmlAttributeValue(mergeModuleElem, "PostBuildEvent");

						wxsContent = new WixFiles(String.Format(emptyModuleWxs, moduleSignature));
						root = wxsContent.WxsDocument["Wix"];
						wxsProductElem = root["Module"];
						wxsProductElem.Attributes["Codepage"].Value = codePage;
						wxsProductElem.Attributes["Language"].Value = languageId;
						wxsProductElem.Attributes["Version"].Value = productVersion;

						parent = wxsProductElem["Package"];
						// The text after the first dot of the signature is tried as a GUID. A
						// signature of the form Name.GUID yields that GUID as an upper-case,
						// brace-enclosed Package Id. If parsing fails, a new random GUID is used,
						// so the Id then differs on every run.
						String uppercaseMergeModuleSignature = moduleSignature.ToUpperInvariant();
						if (uppercaseMergeModuleSignature.Contains("."))
							uppercaseMergeModuleSignature = uppercaseMergeModuleSignature.Substring(uppercaseMergeModuleSignature.IndexOf(".") + 1);
						Guid packageCode = Guid.Empty;
						if (Guid.TryParse(uppercaseMergeModuleSignature, out packageCode))
							AddXmlAttribute(parent, "Id", packageCode.ToString("B").ToUpperInvariant(), wxsContent);
						else
							AddXmlAttribute(parent, "Id", Guid.NewGuid().ToString("B").ToUpperInvariant(), wxsContent);
						if (!string.IsNullOrEmpty(arpComments))
							AddXmlAttribute(parent, "Comments", arpComments, wxsContent);
						AddXmlAttribute(parent, "Description", title, wxsContent);
						AddXmlAttribute(parent, "InstallerVersion", "300", wxsContent);
						if (!string.IsNullOrEmpty(keywords))
							AddXmlAttribute(parent, "Keywords", keywords, wxsContent);
						AddXmlAttribute(parent, "Languages", languageId, wxsContent);
						AddXmlAttribute(parent, "Manufacturer", manufacturer, wxsContent);
						AddXmlAttribute(parent, "Platform", targetPlatform, wxsContent);
						AddXmlAttribute(parent, "ReadOnly", "no", wxsContent);
						AddXmlAttribute(parent, "ShortNames", "no", wxsContent);

						return true;
					}
				}
				else
					throw new ApplicationException("Unsupported project type.");
			}
			// Reached when Deployable, or the Product or Module element under it, is missing;
			// wxsContent is not created in that case.
			return false;
		}

		/// <summary>
		/// Each child of Configurations becomes one ConfigProperties entry in configList, keyed by
		/// the child's element name. The foreach casts every child to XmlElement, so every child
		/// must be an element.
		/// </summary>
		private void ParseConfigurations()
		{
			XmlElement configurationsElem = xmlContent.DocumentElement["Configurations"];
			if (configurationsElem != null)
				foreach (XmlElement configElem in configurationsElem.ChildNodes)
				{
					ConfigProperties newConfigProperty = new ConfigProperties();

					// The name comes from the element's tag, not from an attribute.
					newConfigProperty.Name = configElem.Name;

					newConfigProperty.DisplayName = GetXmlAttributeValue(configElem, "DisplayName");

					newConfigProperty.IsDebugOnly = (GetXmlAttributeValue(configElem, "IsDebugOnly").Equals("TRUE", StringComparison.InvariantCultureIgnoreCase));

					newConfigProperty.IsReleaseOnly = (GetXmlAttributeValue(configElem, "IsReleaseOnly").Equals("TRUE", StringComparison.InvariantCultureIgnoreCase));

					newConfigProperty.OutputFilename = GetXmlAttributeValue(configElem, "OutputFilename");

					newConfigProperty.PackageFilesAs = PackageFilesAs2String(GetXmlAttributeValue(configElem, "PackageFilesAs"));

					newConfigProperty.PackageFileSize = GetXmlAttributeValue(configElem, "PackageFileSize");

					newConfigProperty.CabType = CabType2String(GetXmlAttributeValue(configElem, "CabType"));

					newConfigProperty.Compression = Compression2String(GetXmlAttributeValue(configElem, "Compression"));

					newConfigProperty.SignOutput = (GetXmlAttributeValue(configElem, "SignOutput").Equals("TRUE", StringComparison.InvariantCultureIgnoreCase));

					newConfigProperty.CertificateFile = GetXmlAttributeValue(configElem, "CertificateFile");

					newConfigProperty.PrivateKeyFile = GetXmlAttributeValue(configElem, "PrivateKeyFile");

					newConfigProperty.TimeStampServer = GetXmlAttributeValue(configElem, "TimeStampServer");

					newConfigProperty.InstallerBootstrapper = GetXmlAttributeValue(configElem, "InstallerBootstrapper");

					// The first child of the configuration is read as the bootstrapper settings
					// element and cast to XmlElement, so it must be an element.
					if (configElem.FirstChild != null)
					{
						newConfigProperty.BootstrapperEnabled = (GetXmlAttributeValue((XmlElement)configElem.FirstChild, "Enabled").Equals("TRUE", StringComparison.InvariantCultureIgnoreCase));

						newConfigProperty.BootstrapperPromptEnabled = (GetXmlAttributeValue((XmlElement)configElem.FirstChild, "PromptEnabled").Equals("TRUE", StringComparison.InvariantCultureIgnoreCase));

						newConfigProperty.BootstrapperPrerequisitesLocation = PrerequisitesLocation2String(GetXmlAttributeValue((XmlElement)configElem.FirstChild, "PrerequisitesLocation"));

						newConfigProperty.BootstrapperUrl = GetXmlAttributeValue((XmlElement)configElem.FirstChild, "Url");

						newConfigProperty.BootstrapperComponentsUrl = GetXmlAttributeValue((XmlElement)configElem.FirstChild, "ComponentsUrl");

						// Prerequisites stays unset when there is no Items element. Items are
						// keyed by Name in a SortedList, so a repeated name overwrites the earlier
						// product code and the entries are ordered by name.
						XmlElement itemsElem = configElem.FirstChild["Items"];
						if (itemsElem != null)
						{
							newConfigProperty.Prerequisites = new SortedList();

							foreach (XmlElement element in itemsElem.ChildNodes)
							{
								string itemName = GetXmlAttributeValue(element, "Name");
								string itemProductCode = GetXmlAttributeValue(element, "ProductCode");
								newConfigProperty.Prerequisites[itemName] = itemProductCode;
							}
						}
					}

					// Entries are added in document order under the configuration element's name.
					configList.Add(newConfigProperty.Name, newConfigProperty);
				}
		}
	}
}
