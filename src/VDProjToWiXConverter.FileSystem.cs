using System;
using System.Collections;
using System.IO;
using System.Collections.Generic;
using System.Xml;

namespace ObroVik.Installer
{
	#region VDProjToWiXConverter
	/// <summary>
	/// Class VDProjToWiXConverter.
	/// </summary>
	internal partial class VDProjToWiXConverter : IDisposable
	{
		/// <summary>
		/// Parses the file system.
		/// </summary>
		private void ParseFileSystem()
		{
			// Later set to the comment node that annotates the TARGETDIR Directory element. Web
			// properties, the on-demand helper Binary, folder custom actions and, for one project
			// type, merge modules are placed relative to this node.
			XmlNode topLevelDirectory = null;

			// When the source document is null or has no child nodes, nothing is parsed and
			// wxsContent is left as it was.
			if ((xmlContent != null) && xmlContent.HasChildNodes)
			{
				XmlElement productFragment = null;
				// ParseCommonProperties assigns productFragment through the ref argument. If it
				// returns false, every stage below is skipped.
				if (this.ParseCommonProperties(ref productFragment))
				{
					// These scratch variables are shared by several sections below. Each section
					// assigns them before reading, so none of them carries a meaning from one
					// section into the next.
					string tempData;
					string tempItemString;
					XmlAttribute tempAttr;
					string tempBinaryId;
					string tempFileId;
					XmlElement productFragmentDll;
					XmlElement productFragmentWebCustomAction;
					XmlElement productFragmentGroupRef;
					XmlElement productFragmentComponent;
					XmlElement productFragmentRegistryKey;
					XmlElement productFragmentRegistryValue;
					XmlElement productFragmentMergeRef;

					// Configurations and project outputs are parsed before ParseFiles and before
					// GetProjectInfo is used in the file pass.
					this.ParseConfigurations();
					this.ParseProjectOutputs();

					#region Locators
					// For this one project-type GUID, both the locator and the launch-condition
					// sections are skipped. The same comparison is repeated further down for the
					// Feature block, the registry layout and the extra sequences.
					if (this.projectType != "{06A35CCD-C46D-44D5-987B-CF40FF872267}")
					{
						this.ParseLocators();   // Locators
						if (this.locatorList.Count > 0)
						{
							foreach (LocatorProperties locatorItem in this.locatorList)
							{
								// Each locator becomes a Property element whose Id is the
								// locator's Property value. The search child added beneath it
								// tells Windows Installer how to fill that property.
								XmlElement productFragmentLocator = this.wxsContent.WxsDocument.CreateElement("Property", WixFiles.WixNamespaceUri);
								AddXmlAttribute(productFragmentLocator, "Id", locatorItem.Property, this.wxsContent);
								InsertNewXmlNode(productFragment, productFragmentLocator, this.wxsContent);

								// Locator types are compared case-insensitively against three
								// GUIDs. A locator of any other type still yields the bare
								// Property element, with no search child and no descriptive
								// comment.
								if (locatorItem.Type.Equals("{B8A5E33E-1082-4FE2-AC2E-1197791E9409}", StringComparison.InvariantCultureIgnoreCase))
								{
									#region Search by file version
									InsertCommentXmlNode(" The '" + locatorItem.Name + "' Windows Installer Search. ", productFragmentLocator, this.wxsContent);
									XmlElement productFragmentSearch = this.wxsContent.WxsDocument.CreateElement("ComponentSearch", WixFiles.WixNamespaceUri);
									// Search ids are built from a fresh GUID: dashes become
									// underscores and a leading underscore is added, so the id
									// never starts with a digit or contains a dash. For example, a
									// GUID beginning "0f3a-" becomes "_0f3a_".
									AddXmlAttribute(productFragmentSearch, "Id", "_" + CreateNewGuid().Replace("-", "_"), this.wxsContent);
									// The component search looks up an installed component by the
									// locator's ComponentId.
									AddXmlAttribute(productFragmentSearch, "Guid", locatorItem.ComponentId, this.wxsContent);
									InsertNewXmlNode(productFragmentLocator, productFragmentSearch, this.wxsContent);
									#endregion
								}
								else if (locatorItem.Type.Equals("{CF66B7F7-B7DA-4B08-A67A-233430638C9C}", StringComparison.InvariantCultureIgnoreCase))
								{
									#region Search the registry value
									InsertCommentXmlNode(" The '" + locatorItem.Name + "' Registry Search. ", productFragmentLocator, this.wxsContent);
									XmlElement productFragmentSearch = this.wxsContent.WxsDocument.CreateElement("RegistrySearch", WixFiles.WixNamespaceUri);
									AddXmlAttribute(productFragmentSearch, "Id", "_" + CreateNewGuid().Replace("-", "_"), this.wxsContent);
									AddXmlAttribute(productFragmentSearch, "Root", locatorItem.Root, this.wxsContent);
									AddXmlAttribute(productFragmentSearch, "Key", locatorItem.RegKey, this.wxsContent);
									AddXmlAttribute(productFragmentSearch, "Name", locatorItem.Value, this.wxsContent);
									// Type "raw" makes Windows Installer return the registry value
									// in its raw form, instead of treating it as a file or
									// directory path.
									AddXmlAttribute(productFragmentSearch, "Type", "raw", this.wxsContent);
									InsertNewXmlNode(productFragmentLocator, productFragmentSearch, this.wxsContent);
									#endregion
								}
								else if (locatorItem.Type.Equals("{39E1837C-0DB9-45A2-89C8-438377A77565}", StringComparison.InvariantCultureIgnoreCase))
								{
									#region Search the directory (by using the file search)
									InsertCommentXmlNode(" The '" + locatorItem.Name + "' File Search. ", productFragmentLocator, this.wxsContent);
									// The directory search bounds the scan by Path and Depth. The
									// FileSearch created below is nested inside it and filters the
									// files found there.
									XmlElement productFragmentSearch = this.wxsContent.WxsDocument.CreateElement("DirectorySearch", WixFiles.WixNamespaceUri);
									AddXmlAttribute(productFragmentSearch, "Id", "_" + CreateNewGuid().Replace("-", "_"), this.wxsContent);
									AddXmlAttribute(productFragmentSearch, "Depth", locatorItem.Depth, this.wxsContent);
									AddXmlAttribute(productFragmentSearch, "Path", locatorItem.Folder, this.wxsContent);
									InsertNewXmlNode(productFragmentLocator, productFragmentSearch, this.wxsContent);

									XmlElement productFragmentFileSearch = this.wxsContent.WxsDocument.CreateElement("FileSearch", WixFiles.WixNamespaceUri);
									AddXmlAttribute(productFragmentFileSearch, "Name", locatorItem.FileName, this.wxsContent);
									// Each FileSearch criterion is written only when non-empty, so
									// a blank minimum or maximum leaves that side of the range
									// open.
									if (!string.IsNullOrEmpty(locatorItem.MinVesion))
									{
										AddXmlAttribute(productFragmentFileSearch, "MinVersion", locatorItem.MinVesion, this.wxsContent);
									}
									if (!string.IsNullOrEmpty(locatorItem.MaxVersion))
									{
										AddXmlAttribute(productFragmentFileSearch, "MaxVersion", locatorItem.MaxVersion, this.wxsContent);
									}
									if (!string.IsNullOrEmpty(locatorItem.MinSize))
									{
										AddXmlAttribute(productFragmentFileSearch, "MinSize", locatorItem.MinSize, this.wxsContent);
									}
									if (!string.IsNullOrEmpty(locatorItem.MaxSize))
									{
										AddXmlAttribute(productFragmentFileSearch, "MaxSize", locatorItem.MaxSize, this.wxsContent);
									}
									if (!string.IsNullOrEmpty(locatorItem.MinDate))
									{
										AddXmlAttribute(productFragmentFileSearch, "MinDate", locatorItem.MinDate, this.wxsContent);
									}
									if (!string.IsNullOrEmpty(locatorItem.MaxDate))
									{
										AddXmlAttribute(productFragmentFileSearch, "MaxDate", locatorItem.MaxDate, this.wxsContent);
									}
									if (!string.IsNullOrEmpty(locatorItem.Languages))
									{
										AddXmlAttribute(productFragmentFileSearch , "Languages", locatorItem.Languages, this.wxsContent);
									}
									// The FileSearch goes under the DirectorySearch, not directly
									// under the Property.
									InsertNewXmlNode(productFragmentSearch, productFragmentFileSearch, this.wxsContent);
									#endregion
								}
							}
						}

						// Launch Conditions
						this.ParseLaunchConditions();
						// Each launch condition yields at most one PropertyRef, at most one
						// Condition element and one descriptive comment, all under
						// productFragment.
						if (this.launchConditionList.Count > 0)
						{
							foreach (LaunchConditionProperties launchCondition in this.launchConditionList)
							{
								#region Launch Condition
								XmlElement productFragmentPropertyRef = null;
								XmlElement productFragmentLaunchCondition = null;
								// Starts from the project's own condition text. When a framework
								// version is given, the switch below replaces this text entirely.
								string condition = launchCondition.Condition;
								// When a framework version is set, a PropertyRef to the matching
								// NETFRAMEWORK property is added. The condition becomes "Installed
								// OR <property>", so the check passes whenever the product is
								// already installed.
								if (!string.IsNullOrEmpty(launchCondition.ShortFrameworkVersion))
								{
									productFragmentPropertyRef = this.wxsContent.WxsDocument.CreateElement("PropertyRef", WixFiles.WixNamespaceUri);

									// Add the Microsoft .NET Framework property reference 
									switch(launchCondition.ShortFrameworkVersion)
									{
										case "v3.0":
											AddXmlAttribute(productFragmentPropertyRef, "Id", "NETFRAMEWORK30", this.wxsContent);
											condition = "Installed OR NETFRAMEWORK30";
											break;

										case "v3.5":
											if (launchCondition.FrameworkProfile.Equals("Client", StringComparison.InvariantCultureIgnoreCase))
											{
												AddXmlAttribute(productFragmentPropertyRef, "Id", "NETFRAMEWORK35_CLIENT", this.wxsContent);
												condition = "Installed OR NETFRAMEWORK35_CLIENT";
											}
											else
											{
												AddXmlAttribute(productFragmentPropertyRef, "Id", "NETFRAMEWORK35", this.wxsContent);
												condition = "Installed OR NETFRAMEWORK35";
											}
											break;

										case "v4.0":
											if (launchCondition.FrameworkProfile.Equals("Client", StringComparison.InvariantCultureIgnoreCase))
											{
												AddXmlAttribute(productFragmentPropertyRef, "Id", "NETFRAMEWORK40CLIENT", this.wxsContent);
												condition = "Installed OR NETFRAMEWORK40CLIENT";

											}
											else
											{
												AddXmlAttribute(productFragmentPropertyRef, "Id", "NETFRAMEWORK40FULL", this.wxsContent);
												condition = "Installed OR NETFRAMEWORK40FULL";
											}
											break;

										default:
											AddXmlAttribute(productFragmentPropertyRef, "Id", "NETFRAMEWORK20", this.wxsContent);
											condition = "Installed OR NETFRAMEWORK20";
											break;
									}

									// Append a new XML node with the property reference for the Microsoft .NET Framework
									InsertNewXmlNode(productFragment, productFragmentPropertyRef, this.wxsContent);
								}

								//  Append a new XML node with the source condition
								if (!string.IsNullOrEmpty(condition))
								{
									// A Condition element is emitted only for a non-empty
									// condition. Its text goes into a CDATA section, so operators
									// such as < or & need no escaping.
									productFragmentLaunchCondition = this.wxsContent.WxsDocument.CreateElement("Condition", WixFiles.WixNamespaceUri);
									AddXmlAttribute(productFragmentLaunchCondition, "Message", launchCondition.Message, this.wxsContent);
									productFragmentLaunchCondition.AppendChild(this.wxsContent.WxsDocument.CreateCDataSection(condition));
									InsertNewXmlNode(productFragment, productFragmentLaunchCondition, this.wxsContent);
								}

								// Append a comment XML node
								if (productFragmentPropertyRef != null)
								{
									// The comment goes to the PropertyRef when one was created,
									// otherwise to the Condition. If neither was created, the
									// launch condition leaves no trace in the output.
									InsertCommentXmlNode(" The '" + launchCondition.Name + "' launch condition. ", productFragmentPropertyRef, this.wxsContent);
								}
								else if (productFragmentLaunchCondition != null)
								{
									InsertCommentXmlNode(" The '" + launchCondition.Name + "' launch condition. ", productFragmentLaunchCondition, this.wxsContent);
								}

								#endregion
							}
						}
					}
					#endregion

					// Files and directories
					this.ParseFiles();
					// ParseMergeModules fills the merge id list and ParseDirectories fills the
					// file component id list. Both lists are later turned into MergeRef and
					// ComponentRef elements.
					List<string> productFragmentRefMergeIdList = new List<string>();
					List<string> productFragmentRefFileIdList = new List<string>();
					// Keyed by ProjectOutputName and written through the indexer, so a duplicate
					// name keeps one entry holding the last group value seen. The sorted keys make
					// the ComponentGroupRef order alphabetical.
					SortedList<string, WiXProjectOutputGroups> productFragmentRefProjectIdSortedList = new SortedList<string, WiXProjectOutputGroups>();
					// Maps each icon id to its source path. Because it is sorted, the Icon
					// elements come out in key order, and the ContainsKey checks below keep each
					// id to one entry.
					SortedList<string, string> productFragmentIconSortedList = new SortedList<string, string>();
					if (this.fileList.Count > 0)
					{
						#region File type data
						// Get file type data
						this.ParseFileTypes();
						
						FileProperties tempIconFile;
						string tempIconFileName;
						string tempIconFilePath;
						int tempIconFileIndex;
						// First pass over fileList, which runs after ParseFileTypes. Project
						// outputs get their path details and are registered for a component group
						// reference. COM-registered files get a SharedFileId.
						foreach (FileProperties fileItem in this.fileList.Values)
						{
							// A non-empty ProjectOutputGuid marks the file as a project output
							// rather than a plain file.
							if (!string.IsNullOrEmpty(fileItem.ProjectOutputGuid))
							{
								// Outputs in the Binaries group get a SharedFileId here. Both
								// custom-action passes below then use that id as the Binary key,
								// instead of building one from ProjectOutputName.
								if (fileItem.ProjectOutputGroupValue == WiXProjectOutputGroups.Binaries)
								{
									// For the binary project output group, creates the special shared remote component ID (to be as part of the Regsitry group, etc.)
									fileItem.SharedFileId = "_" + CreateNewGuid().Replace("-", "_");
								}

								#region Project output data
								// GetProjectInfo returns a semicolon-separated string. When it is
								// empty or has fewer than three tokens, the file's project output
								// fields are not changed.
								tempData = this.GetProjectInfo(fileItem);
								if (!string.IsNullOrEmpty(tempData))
								{
									#region Parse the data string
									string[] projectInfoTokens = tempData.Split(';');
									if (projectInfoTokens.Length >= 3)
									{
										// 0 - OutputKeyName, 1 - ProjectOutputPath, 2 - TargetDir, 3 - FileName, 
										// 4 - ProjectType, 5 - ProjectOutputGroup, 6 - ProjectName, 
										// 7 -ProjectPath, 8 - ProjectOutputFileName, 9 - AssemblyName
										fileItem.ProjectOutputNameOriginal = projectInfoTokens[0];
										// The raw output key is kept in ProjectOutputNameOriginal.
										// The normalized name, which also depends on the folder
										// and the output group, is the one used as the sorted-list
										// key and in the custom-action ids.
										fileItem.ProjectOutputName = NormalizeProjectOutputName(projectInfoTokens[0], fileItem.Folder, fileItem.ProjectOutputGroupValue);
										fileItem.ProjectOutputPath = projectInfoTokens[1];
										// The third token is trimmed and, if relative, resolved
										// against ProjectOutputPath. For example, path "C:\p" with
										// token "bin\Release\a.dll" gives
										// "C:\p\bin\Release\a.dll", and the directory part
										// "C:\p\bin\Release" becomes ProjectOutputTargetDir.
										tempItemString = projectInfoTokens[2].Trim();
										if (!string.IsNullOrEmpty(tempItemString))
										{
											// Makes a full folder path, if needed
											if (!Path.IsPathRooted(tempItemString))
											{
												tempItemString = Path.GetFullPath(Path.Combine(fileItem.ProjectOutputPath, tempItemString));
											}
											// Gets the folder path name
											fileItem.ProjectOutputTargetDir = Path.GetDirectoryName(tempItemString);
										}
										// When the fifth token is "web", the file is moved into
										// the child folder whose Name attribute is "bin" (in any
										// case) under its current source folder. If there is no
										// such child, Folder stays unchanged.
										if (projectInfoTokens.Length > 4 && projectInfoTokens[4] == "web")
										{
											XmlElement tempFolderElement = this.FindFolderById(fileItem.Folder);
											if (tempFolderElement != null)
											{
												if (tempFolderElement.HasChildNodes)
												{
													foreach(XmlNode fChildNode in tempFolderElement.ChildNodes)
													{
														if (fChildNode.Name.Equals("Folders", StringComparison.InvariantCultureIgnoreCase))
														{
															// Looks inside the Folders element
															foreach(XmlNode fgChildNode in fChildNode.ChildNodes)
															{
																// Verify the 'bin' folder name
																XmlElement fgChildElement = fgChildNode as XmlElement;
																// The Name attribute is read from each child of the
																// Folders element.
																tempAttr = fgChildElement.Attributes["Name"];
																if ((tempAttr != null) && 
																	tempAttr.Value.Equals("bin", StringComparison.InvariantCultureIgnoreCase))
																{
																	// The folder key comes from the child element's tag
																	// name, not its Name attribute. FolderProperty is
																	// replaced only when that bin folder carries a
																	// Property attribute.
																	fileItem.Folder = NormalizeId(fgChildElement.Name);
																	tempAttr = fgChildElement.Attributes["Property"];
																	if (tempAttr != null)
																	{
																		fileItem.FolderProperty = NormalizeId(tempAttr.Value);
																	}
																	// Stops at the first matching bin folder.
																	break;
																}
															}
															// The outer loop ends after the first Folders child,
															// whether or not a bin folder was found in it.
															break;
														}
													}
												}
											}
										}
									}
									#endregion
								}

								// Save the project output group to the temporary sorted list
								if (!string.IsNullOrEmpty(fileItem.ProjectOutputName)
									&& !fileItem.Exclude)
								{
									// Excluded files and outputs without a normalized name add no
									// component group reference.
									productFragmentRefProjectIdSortedList[fileItem.ProjectOutputName] = fileItem.ProjectOutputGroupValue;
								}
								#endregion
							}
							else if ((fileItem.Register == "COM") || (fileItem.Register == "COMRelativePath"))
							{
								// For the COM register, creates the special shared component ID (to be as part of the Regsitry group, etc.)
								fileItem.SharedFileId = "_" + CreateNewGuid().Replace("-", "_");
							}
						}

						#region Parse hierarchy information for files and folders (MSP-dependencies and icons) 
						// The Hierarchy element is looked up only as a direct child of the
						// document element. Without it, owner links, icon ids and dependency
						// resolution are all skipped, and no Icon elements are produced.
						XmlElement hierarchyElement = this.xmlContent.DocumentElement["Hierarchy"];
						if (hierarchyElement != null)
						{
							// Second pass: dependency files are attached to their owner files, and
							// every other file contributes icons for its file types.
							foreach (FileProperties fileItem in this.fileList.Values)
							{
								if (fileItem.IsDependency)
								{
									// This is the MSP file or assembly with MSI-like dependencies to another files
									for (int i = 0; i < hierarchyElement.ChildNodes.Count; i++)
									{
										// Every Hierarchy child is scanned for an MsmKey that,
										// after NormalizeId, equals the file's Id ignoring case.
										// The OwnerKey of that entry names the owning file in
										// fileList.
										tempItemString = NormalizeId(this.GetXmlAttributeValue(hierarchyElement.ChildNodes[i] as XmlElement, "MsmKey"));
										if (fileItem.Id.Equals(tempItemString, StringComparison.InvariantCultureIgnoreCase))
										{
											tempItemString = NormalizeId(this.GetXmlAttributeValue(hierarchyElement.ChildNodes[i] as XmlElement, "OwnerKey"));
											// An "_UNDEFINED" owner, or an owner missing from
											// fileList, is skipped and the scan continues. The
											// break after the first attachment gives each file at
											// most one Owner and a single entry in that owner's
											// Dependencies.
											if (!tempItemString.Equals("_UNDEFINED", StringComparison.InvariantCultureIgnoreCase))
											{
												FileProperties dependencyParent = this.fileList.ContainsKey(tempItemString) ? this.fileList[tempItemString] : null;
												if (dependencyParent != null)
												{
													fileItem.Owner = dependencyParent;
													if (dependencyParent.Dependencies == null)
													{
														dependencyParent.Dependencies = new List<FileProperties>();
													}
													dependencyParent.Dependencies.Add(fileItem);
													break;
												}
											}
										}
									}
								}
								else
								{
									#region Icon
									// Only file types whose IconFileId names a file in fileList
									// with a non-empty SourcePath produce an icon id.
									if ((fileItem.FileTypes != null) && (fileItem.FileTypes.Count > 0))
									{
										foreach (FileTypeProperties fileTypeItem in fileItem.FileTypes)
										{
											if (!string.IsNullOrEmpty(fileTypeItem.IconFileId) && this.fileList.ContainsKey(fileTypeItem.IconFileId))
											{
												//Find an icon file
												tempIconFile = this.fileList[fileTypeItem.IconFileId];
												if (!string.IsNullOrEmpty(tempIconFile.SourcePath))
												{
													// If TryParse fails, the index is left at 0, so a
													// missing or non-numeric IconIndex falls through to
													// the main-icon branch.
													int.TryParse(fileTypeItem.IconIndex, out tempIconFileIndex);
													// For a positive index, the id is the suffix of the
													// icon file's Id from its last underscore, then the
													// index, then the source extension. For example, Id
													// "_A_12", index 3 and source "app.exe" give
													// "_12.3.exe" with path "Resources\app.3.ico".
													if (tempIconFileIndex > 0)
													{
														// Add an extracted icon
														fileTypeItem.IconId = tempIconFile.Id.Substring(tempIconFile.Id.LastIndexOf('_')) + "." + tempIconFileIndex.ToString() + Path.GetExtension(tempIconFile.SourcePath);
														// Only the first use of an icon id registers its
														// resource path and records the index. Later file
														// types with the same id just reuse the existing
														// entry.
														if (!productFragmentIconSortedList.ContainsKey(fileTypeItem.IconId))
														{
															tempIconFileName = Path.GetFileNameWithoutExtension(tempIconFile.SourcePath) + "." + tempIconFileIndex.ToString() + ".ico";
															productFragmentIconSortedList[fileTypeItem.IconId] = Path.Combine("Resources", tempIconFileName);
															// Add to the list all icon resources for the current file
															if (tempIconFile.IconResIds == null)
															{
																// IconResIds and the IconExtractor are created once
																// per icon file. A relative SourcePath is first
																// resolved against WiXProjectDirectory, so the
																// extractor always gets a full path.
																tempIconFile.IconResIds = new List<int>();
																tempIconFilePath = tempIconFile.SourcePath;
																if (!Path.IsPathRooted(tempIconFilePath))
																{
																	tempIconFilePath = Path.GetFullPath(Path.Combine(this.WiXProjectDirectory, tempIconFile.SourcePath));
																}
																tempIconFile.IconResources = new IconExtractor(tempIconFilePath);
															}
															// Each distinct positive index is collected on the
															// icon file itself.
															tempIconFile.IconResIds.Add(tempIconFileIndex);
														}
													}
													else
													{
														// Just add the main icon
														fileTypeItem.IconId = tempIconFile.Id.Substring(tempIconFile.Id.LastIndexOf('_')) + Path.GetExtension(tempIconFile.SourcePath);
														// For index 0, the id has no index part (for example
														// "_12.ico"). The Icon's SourceFile is the file's
														// SourcePath exactly as stored, without resolving
														// it.
														if (!productFragmentIconSortedList.ContainsKey(fileTypeItem.IconId))
														{
															productFragmentIconSortedList[fileTypeItem.IconId] = tempIconFile.SourcePath;
														}
													}
												}
											}
										}
									}
									#endregion
								}
							}
									
							#region Sets all registered MSPs to the corresponding assemblies
							// This third pass must follow the linking loop, because a Dependencies
							// list is only complete once every dependency file has been attached.
							// ResolveDependencies is called only for top-level owners.
							foreach (FileProperties fileItem in this.fileList.Values)
							{
								if (!fileItem.IsDependency && (fileItem.Dependencies != null))
								{
									ResolveDependencies(fileItem.Dependencies);
								}
							}
							#endregion
						}
						#endregion

						#region Icon elements

						// One Icon element per collected id is appended to productFragment in
						// sorted key order.
						if (productFragmentIconSortedList.Count > 0)
						{
							// Add root icon elements
							foreach (string iconId in productFragmentIconSortedList.Keys)
							{
								XmlElement productFragmentIcon = this.wxsContent.WxsDocument.CreateElement("Icon", WixFiles.WixNamespaceUri);
								AddXmlAttribute(productFragmentIcon, "Id", iconId, this.wxsContent);
								AddXmlAttribute(productFragmentIcon, "SourceFile", productFragmentIconSortedList[iconId], this.wxsContent);
								InsertNewXmlNode(productFragment, productFragmentIcon, this.wxsContent);
							}
						}

						#endregion
					}
					#endregion

					#region Web custom actions
					// Web packages always get the helper Binary "ADXDPCADLL" and three immediate
					// custom actions that call into it.
					if (this.isWebType)
					{
					    string resDir = Path.Combine("Resources", "Binary");

						// DLL library with the managed custom actions
						productFragmentDll = this.wxsContent.WxsDocument.CreateElement("Binary", WixFiles.WixNamespaceUri);
						AddXmlAttribute(productFragmentDll, "Id", "ADXDPCADLL", this.wxsContent);
						// Only the exact string "x86" selects the 32-bit DLL. Any other
						// targetPlatform value, including a different case or null, selects the
						// 64-bit file.
						if (targetPlatform == "x86")
						{
							AddXmlAttribute(productFragmentDll, "SourceFile", Path.Combine(resDir, "adxdpca.dll"), this.wxsContent);
						}
						else
						{
							AddXmlAttribute(productFragmentDll, "SourceFile", Path.Combine(resDir, "adxdpca64.dll"), this.wxsContent);
						}
						InsertNewXmlNode(productFragment, productFragmentDll, this.wxsContent);

						// Web custom actions
						InsertCommentXmlNode(" The web site custom actions. ", productFragmentDll, this.wxsContent);
						// The three actions share the same BinaryKey and differ only in Id and
						// DllEntry.
						productFragmentWebCustomAction = this.wxsContent.WxsDocument.CreateElement("CustomAction", WixFiles.WixNamespaceUri);
						AddXmlAttribute(productFragmentWebCustomAction, "Id", "WEBCA_GatherWebSites", this.wxsContent);
						AddXmlAttribute(productFragmentWebCustomAction, "BinaryKey", "ADXDPCADLL", this.wxsContent);
						AddXmlAttribute(productFragmentWebCustomAction, "DllEntry", "GatherWebSites", this.wxsContent);
						InsertNewXmlNode(productFragment, productFragmentWebCustomAction, this.wxsContent);

						productFragmentWebCustomAction = this.wxsContent.WxsDocument.CreateElement("CustomAction", WixFiles.WixNamespaceUri);
						AddXmlAttribute(productFragmentWebCustomAction, "Id", "WEBCA_GatherAppPools", this.wxsContent);
						AddXmlAttribute(productFragmentWebCustomAction, "BinaryKey", "ADXDPCADLL", this.wxsContent);
						AddXmlAttribute(productFragmentWebCustomAction, "DllEntry", "GatherAppPools", this.wxsContent);
						InsertNewXmlNode(productFragment, productFragmentWebCustomAction, this.wxsContent);

						productFragmentWebCustomAction = this.wxsContent.WxsDocument.CreateElement("CustomAction", WixFiles.WixNamespaceUri);
						AddXmlAttribute(productFragmentWebCustomAction, "Id", "WEBCA_CreateURLs", this.wxsContent);
						AddXmlAttribute(productFragmentWebCustomAction, "BinaryKey", "ADXDPCADLL", this.wxsContent);
						AddXmlAttribute(productFragmentWebCustomAction, "DllEntry", "CreateURLs", this.wxsContent);
						InsertNewXmlNode(productFragment, productFragmentWebCustomAction, this.wxsContent);
					}
					#endregion

					#region Custom actions
					// Custom actions are processed in two passes over the same list. The first
					// creates any Binary elements needed, and the second writes the CustomAction
					// elements, which branch on whether the first pass set a file's BinaryElement.
					this.ParseCustomActions();
					if (this.customActionList.Count > 0)
					{
						#region Binarties for custom actions
						foreach (CustomActionProperties customActionItem in this.customActionList.Values)
						{
							// Actions whose Object is not a key in fileList are skipped in both
							// passes.
							if (this.fileList.ContainsKey(customActionItem.Object))
							{
								FileProperties customActionFile = this.fileList[customActionItem.Object];
								// The first installer-class action switches on managed support.
								// The supportManagedCustomActions field makes this block run at
								// most once; later it also suppresses the on-demand helper Binary
								// and adds CA_CreateConfig to the execute sequence.
								if (customActionItem.InstallerClass)
								{
									// Special environment for managed custom action scripts
									if (!this.supportManagedCustomActions)
									{
										this.supportManagedCustomActions = true;
										string resDir = Path.Combine("Resources", "Binary");
										// _dteMajorVersion of 10 or more sets
										// managedRuntimeVersion to "v4.0". Otherwise the field
										// keeps the value it already had.
										if (_dteMajorVersion >= 10)
										{
											this.managedRuntimeVersion = "v4.0";
										}

										productFragmentDll = this.wxsContent.WxsDocument.CreateElement("Binary", WixFiles.WixNamespaceUri);
										AddXmlAttribute(productFragmentDll, "Id", "InstallUtil", this.wxsContent);
										AddXmlAttribute(productFragmentDll, "SourceFile", Path.Combine(resDir, "InstallUtil"), this.wxsContent);
										InsertNewXmlNode(productFragment, productFragmentDll, this.wxsContent);

										InsertCommentXmlNode(" The support for managed custom actions. ", productFragmentDll, this.wxsContent);

										productFragmentDll = this.wxsContent.WxsDocument.CreateElement("Binary", WixFiles.WixNamespaceUri);
										AddXmlAttribute(productFragmentDll, "Id", "InstallUtilConfig", this.wxsContent);
										AddXmlAttribute(productFragmentDll, "SourceFile", Path.Combine(resDir, "InstallUtilConfig"), this.wxsContent);
										InsertNewXmlNode(productFragment, productFragmentDll, this.wxsContent);

										// Web packages already received this helper Binary above.
										// The guard here, together with the
										// supportManagedCustomActions check in the on-demand
										// block, keeps the Binary from being added twice.
										if (!this.isWebType)
										{
											// DLL library with the custom actions. In the web context, always present
											productFragmentDll = this.wxsContent.WxsDocument.CreateElement("Binary", WixFiles.WixNamespaceUri);
											AddXmlAttribute(productFragmentDll, "Id", "ADXDPCADLL", this.wxsContent);
											if (targetPlatform == "x86")
											{
												AddXmlAttribute(productFragmentDll, "SourceFile", Path.Combine(resDir, "adxdpca.dll"), this.wxsContent);
											}
											else
											{
												AddXmlAttribute(productFragmentDll, "SourceFile", Path.Combine(resDir, "adxdpca64.dll"), this.wxsContent);
											}
											InsertNewXmlNode(productFragment, productFragmentDll, this.wxsContent);
										}

										// CA_CreateConfig calls the GetConfig entry of the helper
										// DLL. The InstallExecuteSequence below gives it Sequence
										// 1.
										productFragmentWebCustomAction = this.wxsContent.WxsDocument.CreateElement("CustomAction", WixFiles.WixNamespaceUri);
										AddXmlAttribute(productFragmentWebCustomAction, "Id", "CA_CreateConfig", this.wxsContent);
										AddXmlAttribute(productFragmentWebCustomAction, "BinaryKey", "ADXDPCADLL", this.wxsContent);
										AddXmlAttribute(productFragmentWebCustomAction, "DllEntry", "GetConfig", this.wxsContent);
										InsertNewXmlNode(productFragment, productFragmentWebCustomAction, this.wxsContent);
									}
								}
								else if (customActionFile.Exclude)
								{
									// Adds a Windows Installer binary element, if needed
									if (customActionFile.BinaryElement == null)
									{
										// Files marked Exclude are not installed, so they are
										// embedded as a Binary that the action runs from. Storing
										// the element on the FileProperties lets several actions
										// on the same file share one Binary.
										customActionFile.BinaryElement = this.wxsContent.WxsDocument.CreateElement("Binary", WixFiles.WixNamespaceUri);
										if (!string.IsNullOrEmpty(customActionFile.ProjectOutputGuid))
										{
											// Project outputs use the shared id when they have one,
											// else the name-based Binary Id, as the second loop does.
											if (string.IsNullOrEmpty(customActionFile.SharedFileId))
												tempBinaryId = customActionFile.ProjectOutputName + ".Binaries." + customActionFile.TargetName;
											else
												tempBinaryId = customActionFile.SharedFileId;
										}
										else
										{
											// Plain files use their own Id as the Binary Id.
											tempBinaryId = customActionFile.Id;
										}
										AddXmlAttribute(customActionFile.BinaryElement, "Id", tempBinaryId, this.wxsContent);
										AddXmlAttribute(customActionFile.BinaryElement, "SourceFile", customActionFile.SourcePath, this.wxsContent);
										InsertNewXmlNode(productFragment, customActionFile.BinaryElement, this.wxsContent);
									}
								}
							}
						}
						#endregion
						#region Custom actions
						// Second pass: one CustomAction per action, plus a property-setting action
						// for installer-class DLL/EXE actions and for scripts with data.
						foreach (CustomActionProperties customActionItem in this.customActionList.Values)
						{
							if (this.fileList.ContainsKey(customActionItem.Object))
							{
								FileProperties customActionFile = this.fileList[customActionItem.Object];
								productFragmentWebCustomAction = null;

								// Gets custom action parameters
								if (!string.IsNullOrEmpty(customActionFile.ProjectOutputGuid))
								{
									// A project output without a SharedFileId uses name +
									// ".Binaries." + TargetName for both ids. For example, "MyLib"
									// and "MyLib.dll" give "MyLib.Binaries.MyLib.dll". Otherwise
									// the file id is "com" + binary id; for example, "_x_y"
									// becomes "com_x_y". The file id is the component name used in
									// the $ conditions below.
									if (string.IsNullOrEmpty(customActionFile.SharedFileId))
									{
										tempBinaryId = customActionFile.ProjectOutputName + ".Binaries." + customActionFile.TargetName;
										tempFileId = tempBinaryId;
									}
									else
									{
										tempBinaryId = customActionFile.SharedFileId;
										tempFileId = "com" + tempBinaryId;
									}
								}
								else
								{
									tempBinaryId = customActionFile.Id;
									tempFileId = "com" + tempBinaryId;
								}

								productFragmentWebCustomAction = this.wxsContent.WxsDocument.CreateElement("CustomAction", WixFiles.WixNamespaceUri);
								// Installer-class ids get the install action appended; for
								// example, Identifier "CA1" with "Commit" gives "CA1.Commit". The
								// property-setting action below targets a property with that same
								// name, which is how Windows Installer hands CustomActionData to a
								// deferred action.
								if (customActionItem.InstallerClass)
								{
									AddXmlAttribute(productFragmentWebCustomAction, "Id", customActionItem.Identifier + "." + customActionItem.InstallAction, this.wxsContent);
								}
								else
								{
									AddXmlAttribute(productFragmentWebCustomAction, "Id", customActionItem.Identifier, this.wxsContent);
								}
								InsertNewXmlNode(productFragment, productFragmentWebCustomAction, this.wxsContent);

                                InsertCommentXmlNode(" The '" + customActionItem.Name + "' custom action. ", productFragmentWebCustomAction, this.wxsContent);

                                // Binary-backed actions get a BinaryKey and REMOVE-based
                                // conditions. Non-uninstall actions run unless everything is being
                                // removed. Uninstall actions run only on full removal with
                                // ProductState not 1. Any existing condition is kept in
                                // parentheses; for example, "VersionNT>500" for Install becomes
                                // "(VersionNT>500) AND NOT REMOVE~="ALL"".
                                if (customActionFile.BinaryElement != null)
								{
									// Binary key
									AddXmlAttribute(productFragmentWebCustomAction, "BinaryKey", tempBinaryId, this.wxsContent);

									// Condition
									if (string.IsNullOrEmpty(customActionItem.Condition))
									{
										if (customActionItem.InstallAction != "Uninstall")
										{
											// The Condition is rewritten on the action item
											// itself, so walking the same list through this pass a
											// second time would wrap it again.
											customActionItem.Condition = "NOT REMOVE~=\"ALL\"";
										}
										else
										{
											customActionItem.Condition = "REMOVE~=\"ALL\" AND ProductState <> 1";
										}
									}
									else
									{
										if (customActionItem.InstallAction != "Uninstall")
										{
											customActionItem.Condition = "(" + customActionItem.Condition + ") AND NOT REMOVE~=\"ALL\"";
										}
										else
										{
											customActionItem.Condition = "(" + customActionItem.Condition + ") AND REMOVE~=\"ALL\" AND ProductState <> 1";
										}
									}
                                }
                                else
                                {
                                    // Installer-class actions get no FileKey here because their
                                    // BinaryKey is set to InstallUtil below. Their conditions,
                                    // like those of other file-based actions, use the component
                                    // action state: $id>2 means the component is being installed,
                                    // and $id=2 means it is being removed.
                                    if (!customActionItem.InstallerClass)
                                    {
                                        // File key
                                        AddXmlAttribute(productFragmentWebCustomAction, "FileKey", tempBinaryId, this.wxsContent);
                                    }

									// Condition
									if (string.IsNullOrEmpty(customActionItem.Condition))
									{
										if (customActionItem.InstallAction != "Uninstall")
										{
											customActionItem.Condition = "$" + tempFileId + ">2";
										}
										else
										{
											customActionItem.Condition = "$" + tempFileId + "=2";
										}
									}
									else
									{
										if (customActionItem.InstallAction != "Uninstall")
										{
											customActionItem.Condition = "(" + customActionItem.Condition + ") AND $" + tempFileId + ">2";
										}
										else
										{
											customActionItem.Condition = "(" + customActionItem.Condition + ") AND $" + tempFileId + "=2";
										}
									}
								}

                                // Execution time
                                switch (customActionItem.InstallAction)
                                {
                                    // Install and Uninstall run deferred, Commit and Rollback run
                                    // in their own phases, and any other value leaves Execute
                                    // unset.
                                    case "Install":
                                    case "Uninstall":
                                        AddXmlAttribute(productFragmentWebCustomAction, "Execute", "deferred", this.wxsContent);
                                        break;

                                    case "Commit":
                                        AddXmlAttribute(productFragmentWebCustomAction, "Execute", "commit", this.wxsContent);
                                        break;

                                    case "Rollback":
                                        AddXmlAttribute(productFragmentWebCustomAction, "Execute", "rollback", this.wxsContent);
                                        break;
                                }

                                // Only DLL, EXE, JS and VBS add further attributes. Any other file
                                // type leaves the action with just the attributes set above.
                                switch(customActionItem.FileType)
								{
									case "DLL":
									case "EXE":
										// Installer-class DLL or EXE actions call the
										// ManagedInstall entry of the InstallUtil binary without
										// impersonation, whatever file they point at.
										if (customActionItem.InstallerClass)
										{
											// Sets the .NET Framework script
											AddXmlAttribute(productFragmentWebCustomAction, "BinaryKey", "InstallUtil", this.wxsContent);
											AddXmlAttribute(productFragmentWebCustomAction, "DllEntry", "ManagedInstall", this.wxsContent);
											AddXmlAttribute(productFragmentWebCustomAction, "Impersonate", "no", this.wxsContent);
										}
										else
										{
											// Executable file
											if (customActionItem.FileType.Equals("DLL"))
											{
												// Native DLL actions call the action's EntryPoint
												// without impersonation.
												AddXmlAttribute(productFragmentWebCustomAction, "DllEntry", customActionItem.EntryPoint, this.wxsContent);
												AddXmlAttribute(productFragmentWebCustomAction, "Impersonate", "no", this.wxsContent);
											}
											else
											{
												AddXmlAttribute(productFragmentWebCustomAction, "ExeCommand", customActionItem.Arguments, this.wxsContent);
												// An EXE whose source file name matches this one
												// name, ignoring case, runs impersonated. Every
												// other EXE runs with Impersonate "no".
												if (Path.GetFileName(customActionFile.SourcePath).Equals("adxregistrator.exe", StringComparison.InvariantCultureIgnoreCase))
												{
													AddXmlAttribute(productFragmentWebCustomAction, "Impersonate", "yes", this.wxsContent);
												}
												else
												{
													AddXmlAttribute(productFragmentWebCustomAction, "Impersonate", "no", this.wxsContent);
												}
											}
										}

										// The companion action sets the property named after the
										// main action. For example, Install with data "/dir=x" and
										// id "L.dll" gives "/installtype=notransaction
										// /action=install /LogFile= /dir=x "[#L.dll]"
										// "[VSDFxConfigFile]"". With empty data, the "[#...]" part
										// follows "/LogFile= " directly.
										if (customActionItem.InstallerClass)
										{
											// Property with options, depending on the installation operation
											productFragmentWebCustomAction = this.wxsContent.WxsDocument.CreateElement("CustomAction", WixFiles.WixNamespaceUri);
											AddXmlAttribute(productFragmentWebCustomAction, "Id", customActionItem.Identifier + "." + customActionItem.InstallAction + ".SetProperty", this.wxsContent);
											AddXmlAttribute(productFragmentWebCustomAction, "Property", customActionItem.Identifier + "." + customActionItem.InstallAction, this.wxsContent);

											string param = customActionItem.CustomActionData.Trim();
											tempItemString = string.Format("/installtype=notransaction /action={0} /LogFile= {1}\"[#{2}]\" \"[VSDFxConfigFile]\"",
												customActionItem.InstallAction.ToLowerInvariant(),
												string.IsNullOrEmpty(param) ? string.Empty : param + " ",
												tempBinaryId);
											AddXmlAttribute(productFragmentWebCustomAction, "Value", tempItemString, this.wxsContent);

											InsertNewXmlNode(productFragment, productFragmentWebCustomAction, this.wxsContent);
										}
										break;

									case "JS":
									case "VBS":
										// Sets the console script
										if (customActionItem.FileType.Equals("JS"))
										{
											// JS and VBS actions get an empty call attribute for
											// their script type, and both run without
											// impersonation.
											AddXmlAttribute(productFragmentWebCustomAction, "JScriptCall", string.Empty, this.wxsContent);
										}
										else
										{
											if (customActionItem.FileType.Equals("VBS"))
											{
												AddXmlAttribute(productFragmentWebCustomAction, "VBScriptCall", string.Empty, this.wxsContent);
											}
										}
										AddXmlAttribute(productFragmentWebCustomAction, "Impersonate", "no", this.wxsContent);
										// Script data is passed through a property named after the
										// action Identifier, set by an action named Identifier +
										// ".SetProperty". Unlike installer-class actions, no
										// install-action suffix is added.
										if (!string.IsNullOrEmpty(customActionItem.CustomActionData))
										{
											// Property with arguments
											productFragmentWebCustomAction = this.wxsContent.WxsDocument.CreateElement("CustomAction", WixFiles.WixNamespaceUri);
											AddXmlAttribute(productFragmentWebCustomAction, "Id", customActionItem.Identifier + ".SetProperty", this.wxsContent);
											AddXmlAttribute(productFragmentWebCustomAction, "Property", customActionItem.Identifier, this.wxsContent);
											AddXmlAttribute(productFragmentWebCustomAction, "Value", customActionItem.CustomActionData, this.wxsContent);
											InsertNewXmlNode(productFragment, productFragmentWebCustomAction, this.wxsContent);
										}
										break;
								}
							}
						}
						#endregion
					}
					#endregion

					#region Shortcuts data
					// Shortcuts are parsed before the directory tree is built by ParseDirectories
					// below.
					this.ParseShortcuts();
					#endregion

					// Directory tree of the installation package
					XmlElement productFragmentTargetDir = this.wxsContent.WxsDocument.CreateElement("Directory", WixFiles.WixNamespaceUri);
					AddXmlAttribute(productFragmentTargetDir, "Id", "TARGETDIR", this.wxsContent);
					AddXmlAttribute(productFragmentTargetDir, "Name", "SourceDir", this.wxsContent);
					InsertNewXmlNode(productFragment, productFragmentTargetDir, this.wxsContent);
					// The returned comment node becomes the anchor: the web properties are
					// inserted before it, so they appear ahead of the directory tree in
					// productFragment.
					topLevelDirectory = InsertCommentXmlNode(" The directory tree of the installation package. ", productFragmentTargetDir, this.wxsContent);
					this.targetDirElement = productFragmentTargetDir;

					#region Web folders

					XmlElement tempTargetVirtualDirPropElement = null;
					XmlElement tempTargetWebAppPoolPropElement;
					XmlElement tempIISRootPropElement;
					XmlElement tempIISRootRegSearchElement;
					XmlElement tempWebAppPoolElement;

					// GetElementsByTagName returns Folder elements at any depth. The list is
					// walked twice: first to detect web folders, then to build the directory tree.
					XmlNodeList folderNodeList = this.xmlContent.DocumentElement.GetElementsByTagName("Folder");
					
					#region Web virtual directory search
					// Any folder child with a VirtualDirectory attribute triggers the one-time web
					// setup and may supply the TARGETVDIR value.
					foreach (XmlNode folderNode in folderNodeList)
					{
						if (folderNode.HasChildNodes)
						{
							foreach (XmlNode folderChildNode in folderNode.ChildNodes)
							{
								XmlElement folderElement = folderChildNode as XmlElement;
								if (folderElement.HasAttribute("VirtualDirectory"))
								{
									// hasWebFolders is a field, so this setup runs at most once
									// per converter instance. If it was already true, no web
									// properties are added and TARGETVDIR is never set here.
									if (!this.hasWebFolders)
									{
										this.hasWebFolders = true;
										// Set and add the target web virtual directory property
										if (this.isWebType)
										{
											tempTargetVirtualDirPropElement = this.wxsContent.WxsDocument.CreateElement("Property", WixFiles.WixNamespaceUri);
											AddXmlAttribute(tempTargetVirtualDirPropElement, "Id", "TARGETVDIR", this.wxsContent);
											AddXmlAttribute(tempTargetVirtualDirPropElement, "Value", string.Empty, this.wxsContent);
											InsertBeforeNewXmlNode(productFragment, topLevelDirectory, tempTargetVirtualDirPropElement, this.wxsContent);
											InsertCommentXmlNode(" The name of the target virtual directory. ", tempTargetVirtualDirPropElement, this.wxsContent);
										}

										// Set and add the application pool property
										tempTargetWebAppPoolPropElement = this.wxsContent.WxsDocument.CreateElement("Property", WixFiles.WixNamespaceUri);
										// TARGETAPPPOOL defaults to DefaultAppPool and is
										// referenced by the WebAppPool Name through
										// [TARGETAPPPOOL].
										AddXmlAttribute(tempTargetWebAppPoolPropElement, "Id", "TARGETAPPPOOL", this.wxsContent);
										AddXmlAttribute(tempTargetWebAppPoolPropElement, "Value", "DefaultAppPool", this.wxsContent);
										InsertBeforeNewXmlNode(productFragment, topLevelDirectory, tempTargetWebAppPoolPropElement, this.wxsContent);
										InsertCommentXmlNode(" The name of the application pool. ", tempTargetWebAppPoolPropElement, this.wxsContent);

										// Set and add the IIS root property
										tempIISRootPropElement = this.wxsContent.WxsDocument.CreateElement("Property", WixFiles.WixNamespaceUri);
										AddXmlAttribute(tempIISRootPropElement, "Id", "IISROOT", this.wxsContent);
										InsertBeforeNewXmlNode(productFragment, topLevelDirectory, tempIISRootPropElement, this.wxsContent);
										InsertCommentXmlNode(" Search for the IIS root directory from the registry. ", tempIISRootPropElement, this.wxsContent);
										// IISROOT is filled at install time from HKLM
										// Software\Microsoft\InetStp PathWWWRoot, read as a
										// directory.
										tempIISRootRegSearchElement = this.wxsContent.WxsDocument.CreateElement("RegistrySearch", WixFiles.WixNamespaceUri);
										AddXmlAttribute(tempIISRootRegSearchElement, "Id", "IISROOT", this.wxsContent);
										AddXmlAttribute(tempIISRootRegSearchElement, "Root", "HKLM", this.wxsContent);
										AddXmlAttribute(tempIISRootRegSearchElement, "Key", "Software\\Microsoft\\InetStp", this.wxsContent);
										AddXmlAttribute(tempIISRootRegSearchElement, "Name", "PathWWWRoot", this.wxsContent);
										AddXmlAttribute(tempIISRootRegSearchElement, "Type", "directory", this.wxsContent);
										InsertNewXmlNode(tempIISRootPropElement, tempIISRootRegSearchElement, this.wxsContent);

										// Set and add properties for the AppPool
										tempWebAppPoolElement = this.wxsContent.WxsDocument.CreateElement("iis:WebAppPool", "http://schemas.microsoft.com/wix/IIsExtension");
										AddXmlAttribute(tempWebAppPoolElement, "Id", "TargetWebAppPool", this.wxsContent);
										AddXmlAttribute(tempWebAppPoolElement, "Name", "[TARGETAPPPOOL]", this.wxsContent);
										InsertBeforeNewXmlNode(productFragment, topLevelDirectory, tempWebAppPoolElement, this.wxsContent);
										InsertCommentXmlNode(" The application pool for all web directories. ", tempWebAppPoolElement, this.wxsContent);
										// Append a new reference for the WIX IIS schema namespace 
										if (!(this.wxsContent.WxsDocument.DocumentElement.HasAttribute("xmlns:iis")))
										{
											AddXmlAttribute(this.wxsContent.WxsDocument.DocumentElement, "xmlns:iis", "http://schemas.microsoft.com/wix/IIsExtension", this.wxsContent);
										}
									}
									// Runs only for web packages. The folder Type is stored
									// without braces, so braces are added before an ordinal,
									// case-sensitive comparison. Each matching folder overwrites
									// Value, so the last one seen wins.
									if (tempTargetVirtualDirPropElement != null)
									{
										// Search for the target virtual directory id
										tempAttr = folderElement.Attributes["Type"];
										if (tempAttr != null)
										{
											tempItemString = "{" + tempAttr.Value + "}";
											if (tempItemString.Equals("{80453C8E-1031-40EC-8E7A-9762B297303A}"))
											{
												tempAttr = folderElement.Attributes["VirtualDirectory"];
												if (tempAttr != null)
												{
													tempTargetVirtualDirPropElement.Attributes["Value"].Value = tempAttr.Value;
												}
											}
										}
									}
								}
							}
						}
					}
					// candle rejects an empty Value (CNDL0006); with none, TARGETVDIR stays unset.
					if (tempTargetVirtualDirPropElement != null && tempTargetVirtualDirPropElement.GetAttribute("Value").Length == 0)
						tempTargetVirtualDirPropElement.RemoveAttribute("Value");
					#endregion
					#region Directory tree parsing
					// Every folder child that has a Type attribute is handed to ParseDirectories
					// with the TARGETDIR element. The flag is true for three specific Type GUIDs,
					// and fVirtualSitePropertyElement starts as null for each child.
					foreach (XmlNode folderNode in folderNodeList)
					{
						if (folderNode.HasChildNodes)
						{
							foreach (XmlNode folderChildNode in folderNode.ChildNodes)
							{
								tempAttr = folderChildNode.Attributes["Type"];
								if (tempAttr != null)
								{
									XmlElement fVirtualSitePropertyElement = null;
									tempItemString = "{" + tempAttr.Value + "}";
									this.ParseDirectories(productFragmentTargetDir, folderChildNode,
										tempItemString, 
										(tempItemString.Equals("{80453C8E-1031-40EC-8E7A-9762B297303A}") || tempItemString.Equals("{B217119D-EFCE-4DB2-B977-4E6C310987BC}") || tempItemString.Equals("{4C6F2762-250E-4E7D-82DC-65B304135C98}")), 
										productFragmentRefFileIdList, 
										ref fVirtualSitePropertyElement,
										this.wxsContent);
								}
							}
						}
					}
					#endregion
					#endregion

					// On-demand custom actions
					if (!this.isWebType && !this.supportManagedCustomActions)
					{
						// Adds the helper Binary when the package is not a web package and managed
						// support did not add it. It is placed relative to the directory-tree
						// comment inside its parent.
						string resDir = Path.Combine("Resources", "Binary");
						productFragmentDll = this.wxsContent.WxsDocument.CreateElement("Binary", WixFiles.WixNamespaceUri);
						AddXmlAttribute(productFragmentDll, "Id", "ADXDPCADLL", this.wxsContent);
						if (targetPlatform == "x86")
						{
							AddXmlAttribute(productFragmentDll, "SourceFile", Path.Combine(resDir, "adxdpca.dll"), this.wxsContent);
						}
						else
						{
							AddXmlAttribute(productFragmentDll, "SourceFile", Path.Combine(resDir, "adxdpca64.dll"), this.wxsContent);
						}
						InsertNewXmlNode(topLevelDirectory.ParentNode, topLevelDirectory, productFragmentDll, this.wxsContent);
					}
					#region Custom actions
					// Each folder custom action becomes a CustomAction placed relative to the
					// directory-tree comment. With a BinaryKey it calls a DLL entry; otherwise it
					// sets Property to Value.
					if (this.folderCustomActionList.Count > 0)
					{
						foreach (FolderCustomActionProperties folderCustomActionItem in this.folderCustomActionList)
						{
							XmlElement productFragmentFolderCustomAction = this.wxsContent.WxsDocument.CreateElement("CustomAction", WixFiles.WixNamespaceUri);
							AddXmlAttribute(productFragmentFolderCustomAction, "Id", folderCustomActionItem.Id, this.wxsContent);
							if (!string.IsNullOrEmpty(folderCustomActionItem.BinaryKey))
							{
								AddXmlAttribute(productFragmentFolderCustomAction, "BinaryKey", folderCustomActionItem.BinaryKey, this.wxsContent);
								AddXmlAttribute(productFragmentFolderCustomAction, "DllEntry", folderCustomActionItem.DllEntry, this.wxsContent);
							}
							else
							{
								AddXmlAttribute(productFragmentFolderCustomAction, "Property", folderCustomActionItem.Property, this.wxsContent);
								AddXmlAttribute(productFragmentFolderCustomAction, "Value", folderCustomActionItem.Value, this.wxsContent);
							}
							AddXmlAttribute(productFragmentFolderCustomAction, "Execute", folderCustomActionItem.Execute, this.wxsContent);
							InsertNewXmlNode(topLevelDirectory.ParentNode, topLevelDirectory, productFragmentFolderCustomAction, this.wxsContent);

							InsertCommentXmlNode(" Initialize the '" + folderCustomActionItem.Property + "' directory property. ", productFragmentFolderCustomAction, this.wxsContent);

							// Retargetable folders get a WiX Configuration item named "config." +
							// Property and a Substitution that rewrites the action's Target
							// column. For example, Property "APPDIR" gives Name "config.APPDIR"
							// and Value "[=config.APPDIR]". Both are inserted before the custom
							// action.
							if (folderCustomActionItem.IsRetargetable)
							{
								// Support retargeting
								XmlElement productFragmentFolderConfigProperty = this.wxsContent.WxsDocument.CreateElement("Configuration", WixFiles.WixNamespaceUri);
								AddXmlAttribute(productFragmentFolderConfigProperty, "Name", "config." + folderCustomActionItem.Property, this.wxsContent);
								AddXmlAttribute(productFragmentFolderConfigProperty, "Format", "Text", this.wxsContent);
								AddXmlAttribute(productFragmentFolderConfigProperty, "Type", "Formatted", this.wxsContent);
								AddXmlAttribute(productFragmentFolderConfigProperty, "ContextData", "_RetargetableFolder", this.wxsContent);
								AddXmlAttribute(productFragmentFolderConfigProperty, "DefaultValue", folderCustomActionItem.Value, this.wxsContent);
								AddXmlAttribute(productFragmentFolderConfigProperty, "NonNullable", "yes", this.wxsContent);
								AddXmlAttribute(productFragmentFolderConfigProperty, "DisplayName", folderCustomActionItem.DisplayName, this.wxsContent);
								InsertBeforeNewXmlNode(topLevelDirectory.ParentNode, productFragmentFolderCustomAction, productFragmentFolderConfigProperty, this.wxsContent);

								XmlElement productFragmentFolderConfigPropertySubstitution = this.wxsContent.WxsDocument.CreateElement("Substitution", WixFiles.WixNamespaceUri);
								AddXmlAttribute(productFragmentFolderConfigPropertySubstitution, "Table", "CustomAction", this.wxsContent);
								AddXmlAttribute(productFragmentFolderConfigPropertySubstitution, "Row", folderCustomActionItem.Id, this.wxsContent);
								AddXmlAttribute(productFragmentFolderConfigPropertySubstitution, "Column", "Target", this.wxsContent);
								AddXmlAttribute(productFragmentFolderConfigPropertySubstitution, "Value", "[=config." + folderCustomActionItem.Property + "]", this.wxsContent);
								InsertBeforeNewXmlNode(topLevelDirectory.ParentNode, productFragmentFolderCustomAction, productFragmentFolderConfigPropertySubstitution, this.wxsContent);
							}
						}
					}
					#endregion

					#region Collect merge module information
					// ParseMergeModules fills productFragmentRefMergeIdList. Most projects place
					// merge modules under TARGETDIR; this project type places them relative to the
					// top-level comment instead.
					if (this.projectType != "{06A35CCD-C46D-44D5-987B-CF40FF872267}")
					{
						this.ParseMergeModules(productFragmentTargetDir, productFragmentRefMergeIdList);
					}
					else
					{
						//Put references in the top level
						this.ParseMergeModules(topLevelDirectory, productFragmentRefMergeIdList);
					}
					#endregion

					#region Merge all components of the installation package into one component group
					// Both groups stay null unless they are created below. The Feature references
					// only the groups that exist.
					XmlElement fileSystemGroupElement = null;
					XmlElement registryGroupElement = null;
					if (this.projectType != "{06A35CCD-C46D-44D5-987B-CF40FF872267}")
					{
						// FileSystemGroup is created only when there is something to reference.
						// Project outputs are referenced as name + "." + group, for example
						// "MyLib.Binaries", followed by one ComponentRef per directory component.
						if (productFragmentRefFileIdList.Count > 0 ||
							productFragmentRefProjectIdSortedList.Count > 0)
						{
							fileSystemGroupElement = this.wxsContent.WxsDocument.CreateElement("ComponentGroup", WixFiles.WixNamespaceUri);
							AddXmlAttribute(fileSystemGroupElement, "Id", "FileSystemGroup", this.wxsContent);
							InsertNewXmlNode(productFragment, fileSystemGroupElement, this.wxsContent);
							InsertCommentXmlNode(" The FileSystem group of the installation package. ", fileSystemGroupElement, this.wxsContent);
							foreach (string projectOutputName in productFragmentRefProjectIdSortedList.Keys)
							{
								productFragmentGroupRef = this.wxsContent.WxsDocument.CreateElement("ComponentGroupRef", WixFiles.WixNamespaceUri);
								AddXmlAttribute(productFragmentGroupRef, "Id", projectOutputName + "." + productFragmentRefProjectIdSortedList[projectOutputName], this.wxsContent);
								InsertNewXmlNode(fileSystemGroupElement, productFragmentGroupRef, this.wxsContent);
							}
							foreach (string refComponentId in productFragmentRefFileIdList)
							{
								productFragmentGroupRef = this.wxsContent.WxsDocument.CreateElement("ComponentRef", WixFiles.WixNamespaceUri);
								AddXmlAttribute(productFragmentGroupRef, "Id", refComponentId, this.wxsContent);
								InsertNewXmlNode(fileSystemGroupElement, productFragmentGroupRef, this.wxsContent);
							}
						}
					}
					#endregion

					#region Registry keys for Add-In/Wizard/Installer
					this.ParseRegistry();
					if (this.registryKeyList.Count > 0)
					{
						#region Creates directories and components
						// For this project type, the registry components go straight into the
						// TARGETDIR Directory element, without a Directory attribute, and no
						// RegistryGroup is created.
						if (this.projectType != "{06A35CCD-C46D-44D5-987B-CF40FF872267}")
						{
							registryGroupElement = this.wxsContent.WxsDocument.CreateElement("ComponentGroup", WixFiles.WixNamespaceUri);
							AddXmlAttribute(registryGroupElement, "Id", "RegistryGroup", this.wxsContent);
							InsertNewXmlNode(productFragment, registryGroupElement, this.wxsContent);
							InsertCommentXmlNode(" The Registry group of the installation package. ", registryGroupElement, this.wxsContent);
						}
						else
						{
							registryGroupElement = productFragmentTargetDir;
						}
						// Reused for each registry key, so it holds only the current key's
						// transitive or conditional values.
						ArrayList collapsedRegValues = new ArrayList();
						foreach (RegistryKeyProperties registryKeysItem in this.registryKeyList)
						{
							collapsedRegValues.Clear();
							// Each registry key gets its own component. Both the Id and the Guid
							// are new GUIDs on every run, so component GUIDs differ between
							// conversions.
							productFragmentComponent = this.wxsContent.WxsDocument.CreateElement("Component", WixFiles.WixNamespaceUri);
							AddXmlAttribute(productFragmentComponent, "Id", "_" + CreateNewGuid().Replace("-", "_"), this.wxsContent);
							AddXmlAttribute(productFragmentComponent, "Guid", CreateNewGuid(), this.wxsContent);
							AddXmlAttribute(productFragmentComponent, "Transitive", registryKeysItem.Transitive? "yes" : "no", this.wxsContent);
							if (this.projectType != "{06A35CCD-C46D-44D5-987B-CF40FF872267}")
							{
								AddXmlAttribute(productFragmentComponent, "Directory", "TARGETDIR", this.wxsContent);
							}
							InsertNewXmlNode(registryGroupElement, productFragmentComponent, this.wxsContent);

							if (!string.IsNullOrEmpty(registryKeysItem.Condition))
							{
								XmlElement productFragmentComponentCondition = this.wxsContent.WxsDocument.CreateElement("Condition", WixFiles.WixNamespaceUri);

								productFragmentComponentCondition.AppendChild(this.wxsContent.WxsDocument.CreateCDataSection(registryKeysItem.Condition));
								InsertNewXmlNode(productFragmentComponent, productFragmentComponentCondition, this.wxsContent);
							}
							
							// ForceCreateOnInstall and ForceDeleteOnUninstall come from the key's
							// AlwaysCreate and DeleteAtUninstall flags.
							productFragmentRegistryKey = this.wxsContent.WxsDocument.CreateElement("RegistryKey", WixFiles.WixNamespaceUri);
							AddXmlAttribute(productFragmentRegistryKey, "Root", registryKeysItem.RootKeyName, this.wxsContent);
							AddXmlAttribute(productFragmentRegistryKey, "Key", registryKeysItem.Name, this.wxsContent);
							AddXmlAttribute(productFragmentRegistryKey, "ForceCreateOnInstall", registryKeysItem.AlwaysCreate ? "yes" : "no", this.wxsContent);
							AddXmlAttribute(productFragmentRegistryKey, "ForceDeleteOnUninstall", registryKeysItem.DeleteAtUninstall ? "yes" : "no", this.wxsContent);
							InsertNewXmlNode(productFragmentComponent, productFragmentRegistryKey, this.wxsContent);

							foreach (RegistryValueProperties registryValuesItem in registryKeysItem.ValueList)
							{
								// Plain values are nested under the shared RegistryKey. Transitive
								// or conditional values need their own component, because Windows
								// Installer applies a condition or transitivity to a whole
								// component.
								if (!registryValuesItem.Transitive && string.IsNullOrEmpty(registryValuesItem.Condition))
								{
									productFragmentRegistryValue = this.wxsContent.WxsDocument.CreateElement("RegistryValue", WixFiles.WixNamespaceUri);
									AddXmlAttribute(productFragmentRegistryValue, "Type", registryValuesItem.ValueType, this.wxsContent);
									if (!string.IsNullOrEmpty(registryValuesItem.Name))
									{
										AddXmlAttribute(productFragmentRegistryValue, "Name", registryValuesItem.Name, this.wxsContent);
									}
									AddXmlAttribute(productFragmentRegistryValue, "Value", registryValuesItem.Value, this.wxsContent);
									InsertNewXmlNode(productFragmentRegistryKey, productFragmentRegistryValue, this.wxsContent);
								}
								else
								{
									// Collapse transitive or conditional registry values
									collapsedRegValues.Add(registryValuesItem);
								}
							}
							if (collapsedRegValues.Count > 0)
							{
								// Add new components for the conditional and transitive registry values
								for (int i = 0; i < collapsedRegValues.Count; i++)
								{
									// Add the registry value with condition
									RegistryValueProperties currentRegValue = collapsedRegValues[i] as RegistryValueProperties;
									productFragmentComponent = this.wxsContent.WxsDocument.CreateElement("Component", WixFiles.WixNamespaceUri);
									AddXmlAttribute(productFragmentComponent, "Id", "_" + CreateNewGuid().Replace("-", "_"), this.wxsContent);
									AddXmlAttribute(productFragmentComponent, "Guid", CreateNewGuid(), this.wxsContent);
									AddXmlAttribute(productFragmentComponent, "Transitive", currentRegValue.Transitive ? "yes" : "no", this.wxsContent);
									if (this.projectType != "{06A35CCD-C46D-44D5-987B-CF40FF872267}")
									{
										AddXmlAttribute(productFragmentComponent, "Directory", "TARGETDIR", this.wxsContent);
									}
									InsertNewXmlNode(registryGroupElement, productFragmentComponent, this.wxsContent);

									if (!string.IsNullOrEmpty(currentRegValue.Condition))
									{
										XmlElement productFragmentComponentCondition = this.wxsContent.WxsDocument.CreateElement("Condition", WixFiles.WixNamespaceUri);
										productFragmentComponentCondition.AppendChild(this.wxsContent.WxsDocument.CreateCDataSection(currentRegValue.Condition));
										InsertNewXmlNode(productFragmentComponent, productFragmentComponentCondition, this.wxsContent);
									}

									// A split-off value is not nested under a RegistryKey, so it
									// repeats the key's Root and Key. For example, a conditional
									// value "Enabled" under "Software\X" gets its own component
									// holding a RegistryValue with Key "Software\X".
									productFragmentRegistryValue = this.wxsContent.WxsDocument.CreateElement("RegistryValue", WixFiles.WixNamespaceUri);
									AddXmlAttribute(productFragmentRegistryValue, "Root", registryKeysItem.RootKeyName, this.wxsContent);
									AddXmlAttribute(productFragmentRegistryValue, "Key", registryKeysItem.Name, this.wxsContent);
									AddXmlAttribute(productFragmentRegistryValue, "Type", currentRegValue.ValueType, this.wxsContent);
									if (!string.IsNullOrEmpty(currentRegValue.Name))
									{
										AddXmlAttribute(productFragmentRegistryValue, "Name", currentRegValue.Name, this.wxsContent);
									}
									AddXmlAttribute(productFragmentRegistryValue, "Value", currentRegValue.Value, this.wxsContent);
									InsertNewXmlNode(productFragmentComponent, productFragmentRegistryValue, this.wxsContent);
								}
							}
						}
						#endregion
					}
					#endregion

					#region Feature elements
					// Add all references to the feature element
					if (this.projectType != "{06A35CCD-C46D-44D5-987B-CF40FF872267}")
					{
						// A single Feature, CompleteInstall at Level 1, references whichever
						// groups exist plus every merge module id collected.
						XmlElement productFragmentFeature = this.wxsContent.WxsDocument.CreateElement("Feature", WixFiles.WixNamespaceUri);
						AddXmlAttribute(productFragmentFeature, "Id", "CompleteInstall", this.wxsContent);
						AddXmlAttribute(productFragmentFeature, "Title", "All Files", this.wxsContent);
						AddXmlAttribute(productFragmentFeature, "Level", "1", this.wxsContent);
						InsertNewXmlNode(productFragment, productFragmentFeature, this.wxsContent);
						InsertCommentXmlNode(" The composite feature of the installation package. ", productFragmentFeature, this.wxsContent);
						if (fileSystemGroupElement != null)
						{
							XmlElement productFragmentFeatureGroupRef = this.wxsContent.WxsDocument.CreateElement("ComponentGroupRef", WixFiles.WixNamespaceUri);
							AddXmlAttribute(productFragmentFeatureGroupRef, "Id", "FileSystemGroup", this.wxsContent);
							InsertNewXmlNode(productFragmentFeature, productFragmentFeatureGroupRef, this.wxsContent);
						}
						if (registryGroupElement != null)
						{
							XmlElement productFragmentRegFeatureGroupRef = this.wxsContent.WxsDocument.CreateElement("ComponentGroupRef", WixFiles.WixNamespaceUri);
							AddXmlAttribute(productFragmentRegFeatureGroupRef, "Id", "RegistryGroup", this.wxsContent);
							InsertNewXmlNode(productFragmentFeature, productFragmentRegFeatureGroupRef, this.wxsContent);
						}
						if (productFragmentRefMergeIdList.Count > 0)
						{
							foreach (string mergeId in productFragmentRefMergeIdList)
							{
								productFragmentMergeRef = this.wxsContent.WxsDocument.CreateElement("MergeRef", WixFiles.WixNamespaceUri);
								AddXmlAttribute(productFragmentMergeRef, "Id", mergeId, this.wxsContent);
								InsertNewXmlNode(productFragmentFeature, productFragmentMergeRef, this.wxsContent);
							}
						}
						//Upgrade
						XmlElement productFragmentUpgrade = this.wxsContent.WxsDocument.CreateElement("Upgrade", WixFiles.WixNamespaceUri);
						// The UpgradeVersion has only Minimum 1.0.0 (inclusive) and OnlyDetect.
						// Any related product at that version or above sets NEWERPRODUCTFOUND and
						// is detected, not removed.
						AddXmlAttribute(productFragmentUpgrade, "Id", upgradeCode, this.wxsContent);
						InsertNewXmlNode(productFragment, productFragmentUpgrade, this.wxsContent);
						XmlElement productFragmentUpgradeVersion = this.wxsContent.WxsDocument.CreateElement("UpgradeVersion", WixFiles.WixNamespaceUri);
						AddXmlAttribute(productFragmentUpgradeVersion, "Minimum", "1.0.0", this.wxsContent);
						AddXmlAttribute(productFragmentUpgradeVersion, "Property", "NEWERPRODUCTFOUND", this.wxsContent);
						AddXmlAttribute(productFragmentUpgradeVersion, "OnlyDetect", "yes", this.wxsContent);
						AddXmlAttribute(productFragmentUpgradeVersion, "IncludeMinimum", "yes", this.wxsContent);
						InsertNewXmlNode(productFragmentUpgrade, productFragmentUpgradeVersion, this.wxsContent);
					}
					#endregion

					#region Install and UI sequences
					// The execute sequence is always created. When managed support is on,
					// CA_CreateConfig goes in first at Sequence 1, before the other custom actions
					// are added.
					XmlElement productFragmentInstallExecuteSequence = this.wxsContent.WxsDocument.CreateElement("InstallExecuteSequence", WixFiles.WixNamespaceUri);
					InsertNewXmlNode(productFragment, productFragmentInstallExecuteSequence, this.wxsContent);

					if (this.supportManagedCustomActions)
					{
						XmlElement productFragmentCreateConfigCustom = this.wxsContent.WxsDocument.CreateElement("Custom", WixFiles.WixNamespaceUri);
						AddXmlAttribute(productFragmentCreateConfigCustom, "Action", "CA_CreateConfig", this.wxsContent);
						AddXmlAttribute(productFragmentCreateConfigCustom, "Sequence", "1", this.wxsContent);
						InsertNewXmlNode(productFragmentInstallExecuteSequence, productFragmentCreateConfigCustom, this.wxsContent);
					}

					this.PopulateInstallSequenceWithCustomActions(productFragmentInstallExecuteSequence);

					// This project type also gets the install UI, admin execute and admin UI
					// sequences, each filled by the same custom-action scheduling method.
					if (this.projectType.Equals("{06A35CCD-C46D-44D5-987B-CF40FF872267}"))
					{
						// Install UI Sequence
						XmlElement productFragmentInstallUISequence = this.wxsContent.WxsDocument.CreateElement("InstallUISequence", WixFiles.WixNamespaceUri);
						InsertNewXmlNode(productFragment, productFragmentInstallUISequence, this.wxsContent);
						this.PopulateInstallSequenceWithCustomActions(productFragmentInstallUISequence);

						// Admin Execute Sequence
						XmlElement productFragmentAdminExecuteSequence = this.wxsContent.WxsDocument.CreateElement("AdminExecuteSequence", WixFiles.WixNamespaceUri);
						InsertNewXmlNode(productFragment, productFragmentAdminExecuteSequence, this.wxsContent);
						this.PopulateInstallSequenceWithCustomActions(productFragmentAdminExecuteSequence);

						// Admin UI Sequence
						XmlElement productFragmentAdminUISequence = this.wxsContent.WxsDocument.CreateElement("AdminUISequence", WixFiles.WixNamespaceUri);
						InsertNewXmlNode(productFragment, productFragmentAdminUISequence, this.wxsContent);
						this.PopulateInstallSequenceWithCustomActions(productFragmentAdminUISequence);
					}
					#endregion
				}
			}
		}
	}
	#endregion
}
