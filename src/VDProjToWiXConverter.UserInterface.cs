/*
 * Turns the UserInterface section of a Visual Studio setup project's XML into WiX markup inside
 * the converter's WiX document. ParseUI drives the work. It passes dialog groups to ParseUIGroup,
 * which fills InstallDialogs or AdminDialogs, and then passes module entries to
 * ParseUISectionModule, which splices in stock dialog text and writes icon and bitmap files under
 * the project's Resources folder. InsertVsdBasePart and InsertVsdDialogs add text before the
 * closing Product tag. Every insertion edits the document's OuterXml as a string and reloads it
 * with LoadXml, so an XmlElement taken before an insertion is no longer part of the document
 * afterward.
 */
using EnvDTE;
using System;
using System.Xml;
using System.IO;
using Microsoft.VisualStudio.CommandBars;
using System.ComponentModel.Design;
using System.Windows.Forms;
using static ObroVik.Installer.Resources.Trial.ResData;

namespace ObroVik.Installer {
    #region VDProjToWiXConverter

    internal partial class VDProjToWiXConverter : IDisposable {
        #region Public Members

        /// <summary>
        /// Converts the setup's UserInterface section into WiX markup. If any dialog frames are
        /// found, it writes the dialogs, custom actions and both UI sequences into Product. If none
        /// are found, it adds LIMITUI and ARPNOMODIFY instead. The FolderDlg/AdminFolderDlg
        /// adjustment at the end runs in every case, even when xmlContent is null, so wxsContent
        /// must already hold Wix/Product or Wix/Module.
        /// </summary>
        private void ParseUI() {
            // Skips all conversion when there is no source document or it has no children; the
            // FolderDlg/AdminFolderDlg adjustment after this block still runs.
            if (this.xmlContent != null && this.xmlContent.HasChildNodes) {
                // The UserInterface section is looked up only under the root's Deployable child;
                // if either element is missing, nothing is converted.
                XmlElement deployableNode = this.xmlContent.DocumentElement["Deployable"];
                if (deployableNode != null) {
                    XmlElement uiNode = deployableNode["UserInterface"];
                    if (uiNode != null) {
                        // This branch needs Wix/Product to exist and to carry a Language
                        // attribute, because the attribute value is read below with no null check.
                        XmlElement wixNode = this.wxsContent.WxsDocument["Wix"];
                        XmlElement productNode = wixNode["Product"];

                        // The product language is passed to every resource lookup and dialog
                        // constructor, so the stock dialog text is chosen to match the product.
                        string language = productNode.Attributes["Language"].Value;
                        // Counts the dialog nodes that ParseUIGroup reports; a nonzero total
                        // selects the full-UI branch, and zero selects the LIMITUI/ARPNOMODIFY
                        // branch.
                        int frames = 0;

                        // This inserts text and reloads WxsDocument with LoadXml, which replaces
                        // every node. From here on productNode is no longer part of the document,
                        // so later steps work on the document text rather than on this element.
                        InsertVsdBasePart(productNode, language);

                        // First pass: only children whose Type matches this identifier, compared
                        // after lowering both sides, are treated as dialog groups. It has to
                        // finish before the module pass, because the frame count decides whether
                        // modules are processed at all.
                        for (int i = 0; i < uiNode.ChildNodes.Count; i++) {
                            XmlElement childElem = uiNode.ChildNodes[i] as XmlElement;
                            if (childElem != null) {
                                string node_Type = GetXmlAttributeValue(childElem, "Type");
                                if (!string.IsNullOrEmpty(node_Type)) {
                                    if ("DF760B10-853B-4699-99F2-AFF7185B4A62".ToLower() == node_Type.ToLower()) {
                                        // ParseUIGroup returns the number of child nodes under the
                                        // group's first child; for example, a group listing three
                                        // dialogs adds 3 to frames.
                                        frames += ParseUIGroup(childElem, language, productNode);
                                    }
                                }
                            }
                        }
                        if (frames > 0) {
                            // Second pass: children whose Type matches the second identifier are
                            // module references, and each one is spliced into the document text by
                            // ParseUISectionModule.
                            for (int i = 0; i < uiNode.ChildNodes.Count; i++) {
                                XmlElement childElem = uiNode.ChildNodes[i] as XmlElement;
                                if (childElem != null) {
                                    string node_Type = GetXmlAttributeValue(childElem, "Type");
                                    if (!string.IsNullOrEmpty(node_Type)) {
                                        if ("2479F3F5-0309-486D-8047-8187E2CE5BA0".ToLower() == node_Type.ToLower()) {
                                            ParseUISectionModule(childElem, language, productNode);
                                        }
                                    }
                                }
                            }

                            // The scope comparison is exact and case-sensitive. The action added
                            // here is the VSDCA_FolderForm_AllUsers entry that the perMachine
                            // clause of the install sequence below schedules at 997.
                            if (installScope == "perMachine") {
                                this.InstallDialogs.MsiCustomActions.Add(new MsiCustomAction(MsiCustomType.Property, "VSDCA_FolderForm_AllUsers", "FolderForm_AllUsers", "ALL", ""));
                            }

                            // ERRCA_UIANDADVERTISED is added only when install dialogs exist,
                            // which is the same case in which the install sequence schedules it at
                            // 5. It must be added before InsertVsdDialogs runs, because that call
                            // writes out the action list.
                            if (this.InstallDialogs.Count > 0) {
                                this.InstallDialogs.MsiCustomActions.Add(new MsiCustomAction(MsiCustomType.Error, "ERRCA_UIANDADVERTISED", "VSDUIANDADVERTISED", string.Empty, string.Empty));
                            }
                            // Install dialogs are written before admin dialogs. Each call reloads
                            // the document, and the admin call sees the web combo properties the
                            // install call may already have written.
                            InsertVsdDialogs(productNode, this.InstallDialogs);
                            InsertVsdDialogs(productNode, this.AdminDialogs);

                            // These four fragments stay empty when the matching collection has
                            // nothing to show, so the sequences built below simply leave those
                            // lines out.
                            string installUISequenceBeforeCustomActions = string.Empty;
                            string installUISequenceStartShow = string.Empty;
                            string installUISequenceProgressShow = string.Empty;
                            string installUISequenceEndShow = string.Empty;
                            // UIProperty actions are numbered one after another from 701, which
                            // places them after ValidateProductID (700) and before CostInitialize
                            // (800); for example, three such actions get 701, 702 and 703.
                            int seqNumb = 701;
                            for (int i = 0; i < this.InstallDialogs.MsiCustomActions.Count; i++) {
                                MsiCustomAction rec = this.InstallDialogs.MsiCustomActions[i];
                                if (rec.Type == MsiCustomType.UIProperty) {
                                    installUISequenceBeforeCustomActions = installUISequenceBeforeCustomActions +
                                                    "    <Custom Action=\"" + rec.Id + "\" Sequence=\"" + seqNumb.ToString() + "\" />" +
                                                    Environment.NewLine;
                                    seqNumb++;
                                }
                            }

                            // Only the first Start dialog is scheduled, at 1001 just after
                            // CostFinalize (1000), and only on a first-time, non-resumed install.
                            // The other Start dialogs are linked through the _PrevArgs/_NextArgs
                            // properties that InsertVsdDialogs writes.
                            if (this.InstallDialogs.Start.Count > 0) {
                                string dlgID = this.InstallDialogs.Start[0].DialogName;
                                installUISequenceStartShow = "    <Show Dialog=\"" + dlgID + "\" Sequence=\"1001\"><![CDATA[Installed=\"\" AND NOT RESUME]]></Show>" +
                                                            Environment.NewLine;
                            }

                            // Whatever dialogs Progress holds, the fixed name ProgressForm is
                            // shown, at 1299, just before ExecuteAction at 1300.
                            if (this.InstallDialogs.Progress.Count > 0) {
                                installUISequenceProgressShow = "    <Show Dialog=\"ProgressForm\" Sequence=\"1299\" />" +
                                                                Environment.NewLine;
                            }

                            // An End dialog is scheduled only when End holds two or more entries,
                            // and then only End[0], at 1301 when REMOVE is empty. With a single
                            // End entry nothing is added here, which matches InsertVsdDialogs
                            // chaining only End[0..Count-2].
                            if (this.InstallDialogs.End.Count > 1) {
                                string dlgID = this.InstallDialogs.End[0].DialogName;
                                installUISequenceEndShow = "    <Show Dialog=\"" + dlgID + "\" Sequence=\"1301\"><![CDATA[REMOVE=\"\"]]></Show>" +
                                                            Environment.NewLine;
                            }


                            string installUISequence = string.Empty;
                            string adminUISequence = string.Empty;
                            // When install dialogs exist, the full table is built with standard
                            // actions, folder actions and web actions; otherwise the table holds
                            // only the Show entries and uses the Admin* form names.
                            if (this.InstallDialogs.Count > 0) {
                                string folderActionsString = string.Empty;

                                // A folder action with no BeforeActionName gets its own numeric
                                // Sequence; any other folder action is placed Before the named
                                // action. Conditions are wrapped in CDATA, so characters such as <
                                // and > need no escaping.
                                if (folderCustomActionList.Count > 0) {
                                    foreach (var item in folderCustomActionList) {
                                        if (string.IsNullOrEmpty(item.BeforeActionName)) {
                                            folderActionsString = folderActionsString +
                                                "    <Custom Action=\"" + item.Id + "\" Sequence=\"" + item.Sequence + "\"><![CDATA[" + item.Condition + "]]></Custom>" +
                                                Environment.NewLine;
                                        } else {
                                            folderActionsString = folderActionsString +
                                                "    <Custom Action=\"" + item.Id + "\" Before=\"" + item.BeforeActionName + "\"><![CDATA[" + item.Condition + "]]></Custom>" +
                                                Environment.NewLine;
                                        }
                                    }
                                }

                                string CA_WEBCA_GatherAppPoolsStr = string.Empty;
                                bool webFolderFormHere = false;
                                // The two web actions at 996 and 997 are added only when an
                                // install dialog is named exactly WebFolderForm.
                                foreach (var dialog in this.InstallDialogs) {
                                    if (dialog.DialogName == "WebFolderForm") {
                                        webFolderFormHere = true;
                                        break;
                                    }
                                }
                                if (webFolderFormHere) {
                                    CA_WEBCA_GatherAppPoolsStr =
                                        "    <Custom Action=\"WEBCA_GatherAppPools\" Sequence=\"996\"><![CDATA[NOT Installed AND TARGETAPPPOOL<>\"\"]]></Custom>" + Environment.NewLine +
                                        "    <Custom Action=\"WEBCA_GatherWebSites\" Sequence=\"997\"><![CDATA[NOT Installed]]></Custom>" + Environment.NewLine;
                                }


                                // Windows Installer runs these rows by Sequence value, not by
                                // their order in this string. ResumeForm (998) and MaintenanceForm
                                // (999) therefore run before the start dialog (1001) even though
                                // they are written after it, and the OnExit rows carry no
                                // Sequence.
                                installUISequence = "<InstallUISequence>" + Environment.NewLine +
                                                "    <Custom Action=\"ERRCA_UIANDADVERTISED\" Sequence=\"5\"><![CDATA[ProductState=1]]></Custom>" + Environment.NewLine +
                                                "    <AppSearch Sequence=\"100\" />" + Environment.NewLine +
                                                "    <FindRelatedProducts Sequence=\"200\" />" + Environment.NewLine +
                                                "    <LaunchConditions Sequence=\"400\"><![CDATA[NOT Installed]]></LaunchConditions>" + Environment.NewLine +
                                                "    <CCPSearch Sequence=\"500\"><![CDATA[NOT Installed]]></CCPSearch>" + Environment.NewLine +
                                                "    <RMCCPSearch Sequence=\"600\"><![CDATA[NOT Installed]]></RMCCPSearch>" + Environment.NewLine +
                                                "    <ValidateProductID Sequence=\"700\" />" + Environment.NewLine +
                                                folderActionsString +
                                                "    <CostInitialize Sequence=\"800\" />" + Environment.NewLine +
                                                "    <FileCost Sequence=\"900\" />" + Environment.NewLine +
                                                "    <IsolateComponents Sequence=\"950\"><![CDATA[RedirectedDllSupport]]></IsolateComponents>" + Environment.NewLine +
                                                CA_WEBCA_GatherAppPoolsStr +
                                                "    <CostFinalize Sequence=\"1000\" />" + Environment.NewLine +
                                                "    <ExecuteAction Sequence=\"1300\" />" + Environment.NewLine +
                                                installUISequenceBeforeCustomActions +
                                                installUISequenceStartShow +
                                                installUISequenceProgressShow +
                                                installUISequenceEndShow +
                                                "    <Show Dialog=\"FatalErrorForm\" OnExit=\"error\"><![CDATA[NOT HideFatalErrorForm]]></Show>" + Environment.NewLine +
                                                "    <Show Dialog=\"UserExitForm\" OnExit=\"cancel\" />" + Environment.NewLine +
                                                "    <Show Dialog=\"FinishedForm\" OnExit=\"success\" />" + Environment.NewLine +
                                                (installScope == "perMachine" ? "<Custom Action=\"VSDCA_FolderForm_AllUsers\" Sequence=\"997\"><![CDATA[Installed=\"\" AND NOT RESUME AND ALLUSERS=1]]></Custom>" + Environment.NewLine : "") +
                                                "    <Show Dialog=\"ResumeForm\" Sequence=\"998\"><![CDATA[Installed=\"\" AND RESUME]]></Show>" + Environment.NewLine +
                                                "    <Show Dialog=\"MaintenanceForm\" Sequence=\"999\"><![CDATA[Installed<>\"\"]]></Show>" + Environment.NewLine +
                                                "</InstallUISequence>" + Environment.NewLine;
                            } else {
                                // Without install dialogs, the install table shows the Admin*
                                // forms and leaves out the standard actions and
                                // ERRCA_UIANDADVERTISED.
                                installUISequence = "<InstallUISequence>" + Environment.NewLine +
                                                    installUISequenceBeforeCustomActions +
                                                    installUISequenceStartShow +
                                                    installUISequenceProgressShow +
                                                    installUISequenceEndShow +
                                                    "    <Show Dialog=\"AdminFatalErrorForm\" OnExit=\"error\"><![CDATA[NOT HideFatalErrorForm]]></Show>" + Environment.NewLine +
                                                    "    <Show Dialog=\"AdminUserExitForm\" OnExit=\"cancel\" />" + Environment.NewLine +
                                                    "    <Show Dialog=\"AdminFinishedForm\" OnExit=\"success\" />" + Environment.NewLine +
                                                    "    <Show Dialog=\"AdminResumeForm\" Sequence=\"998\"><![CDATA[Installed=\"\" AND RESUME]]></Show>" + Environment.NewLine +
                                                    "    <Show Dialog=\"AdminMaintenanceForm\" Sequence=\"999\"><![CDATA[Installed<>\"\"]]></Show>" + Environment.NewLine +
                                                    "</InstallUISequence>" + Environment.NewLine;
                            }

                            #region AdminUISequence
                            string adminUISequenceBeforeCustomActions = string.Empty;
                            string adminUISequenceStartShow = string.Empty;
                            string adminUISequenceProgressShow = string.Empty;
                            string adminUISequenceEndShow = string.Empty;

                            // The admin block mirrors the install block, using AdminDialogs and
                            // Admin* form names. adminUISequenceBeforeCustomActions stays
                            // empty, so no UIProperty actions are scheduled in AdminUISequence.
                            if (this.AdminDialogs.Start.Count > 0) {
                                // As in the install table, only the first admin Start dialog is
                                // scheduled, at 1001, on a first-time, non-resumed run.
                                string dlgID = this.AdminDialogs.Start[0].DialogName;
                                adminUISequenceStartShow = "    <Show Dialog=\"" + dlgID + "\" Sequence=\"1001\"><![CDATA[Installed=\"\" AND NOT RESUME]]></Show>" +
                                                            Environment.NewLine;
                            }

                            // The fixed name AdminProgressForm is shown at 1299 whenever any admin
                            // Progress dialog exists.
                            if (this.AdminDialogs.Progress.Count > 0) {
                                adminUISequenceProgressShow = "    <Show Dialog=\"AdminProgressForm\" Sequence=\"1299\" />" +
                                                                Environment.NewLine;
                            }

                            // The same two-entry rule as the install table: End[0] is shown at
                            // 1301 only if AdminDialogs.End holds at least two dialogs.
                            if (this.AdminDialogs.End.Count > 1) {
                                string dlgID = this.AdminDialogs.End[0].DialogName;
                                adminUISequenceEndShow = "    <Show Dialog=\"" + dlgID + "\" Sequence=\"1301\"><![CDATA[REMOVE=\"\"]]></Show>" +
                                                            Environment.NewLine;
                            }


                            // The admin table reuses folderCustomActionList, so each folder action
                            // is scheduled in both InstallUISequence and AdminUISequence when both
                            // collections have dialogs.
                            if (this.AdminDialogs.Count > 0) {
                                string folderActionsString = string.Empty;

                                if (folderCustomActionList.Count > 0) {
                                    foreach (var item in folderCustomActionList) {
                                        if (string.IsNullOrEmpty(item.BeforeActionName)) {
                                            folderActionsString = folderActionsString +
                                                "    <Custom Action=\"" + item.Id + "\" Sequence=\"" + item.Sequence + "\"><![CDATA[" + item.Condition + "]]></Custom>" +
                                                Environment.NewLine;
                                        } else {
                                            folderActionsString = folderActionsString +
                                                "    <Custom Action=\"" + item.Id + "\" Before=\"" + item.BeforeActionName + "\"><![CDATA[" + item.Condition + "]]></Custom>" +
                                                Environment.NewLine;
                                        }
                                    }
                                }

                                string CA_WEBCA_GatherAppPoolsStr = string.Empty;
                                bool webFolderFormHere = false;
                                // Here the web actions depend on a dialog named
                                // AdminWebFolderForm, not WebFolderForm.
                                foreach (var dialog in this.AdminDialogs) {
                                    if (dialog.DialogName == "AdminWebFolderForm") {
                                        webFolderFormHere = true;
                                        break;
                                    }
                                }
                                if (webFolderFormHere) {
                                    CA_WEBCA_GatherAppPoolsStr =
                                        "    <Custom Action=\"WEBCA_GatherAppPools\" Sequence=\"996\"><![CDATA[NOT Installed AND TARGETAPPPOOL<>\"\"]]></Custom>" + Environment.NewLine +
                                        "    <Custom Action=\"WEBCA_GatherWebSites\" Sequence=\"997\"><![CDATA[NOT Installed]]></Custom>" + Environment.NewLine;
                                }

                                // Compared with the install table, this one has no search,
                                // launch-condition or validation actions, no
                                // ERRCA_UIANDADVERTISED, and no condition on the fatal-error form.
                                adminUISequence = "<AdminUISequence>" + Environment.NewLine +
                                                folderActionsString +
                                                "    <CostInitialize Sequence=\"800\" />" + Environment.NewLine +
                                                "    <FileCost Sequence=\"900\" />" + Environment.NewLine +
                                                CA_WEBCA_GatherAppPoolsStr +
                                                "    <CostFinalize Sequence=\"1000\" />" + Environment.NewLine +
                                                "    <ExecuteAction Sequence=\"1300\" />" + Environment.NewLine +
                                                adminUISequenceBeforeCustomActions +
                                                adminUISequenceStartShow +
                                                adminUISequenceProgressShow +
                                                adminUISequenceEndShow +
                                                "    <Show Dialog=\"AdminFatalErrorForm\" OnExit=\"error\" />" + Environment.NewLine +
                                                "    <Show Dialog=\"AdminUserExitForm\" OnExit=\"cancel\" />" + Environment.NewLine +
                                                "    <Show Dialog=\"AdminFinishedForm\" OnExit=\"success\" />" + Environment.NewLine +
                                                "    <Show Dialog=\"AdminResumeForm\" Sequence=\"998\"><![CDATA[Installed=\"\" AND RESUME]]></Show>" + Environment.NewLine +
                                                "    <Show Dialog=\"AdminMaintenanceForm\" Sequence=\"999\"><![CDATA[Installed<>\"\"]]></Show>" + Environment.NewLine +
                                                "</AdminUISequence>" + Environment.NewLine;
                            } else {
                                // Without admin dialogs, the admin table falls back to the
                                // non-admin form names, mirroring the install table's fallback to
                                // Admin* names.
                                adminUISequence = "<AdminUISequence>" + Environment.NewLine +
                                                    adminUISequenceBeforeCustomActions +
                                                    adminUISequenceStartShow +
                                                    adminUISequenceProgressShow +
                                                    adminUISequenceEndShow +
                                                    "    <Show Dialog=\"FatalErrorForm\" OnExit=\"error\" />" + Environment.NewLine +
                                                    "    <Show Dialog=\"UserExitForm\" OnExit=\"cancel\" />" + Environment.NewLine +
                                                    "    <Show Dialog=\"FinishedForm\" OnExit=\"success\" />" + Environment.NewLine +
                                                    "    <Show Dialog=\"ResumeForm\" Sequence=\"998\"><![CDATA[Installed=\"\" AND RESUME]]></Show>" + Environment.NewLine +
                                                    "    <Show Dialog=\"MaintenanceForm\" Sequence=\"999\"><![CDATA[Installed<>\"\"]]></Show>" + Environment.NewLine +
                                                    "</AdminUISequence>" + Environment.NewLine;
                            }
                            #endregion

                            // Both tables are inserted together, directly before the first
                            // occurrence of the text "<UI" in the serialized document. This is a
                            // plain text match, so a tag such as <UIRef also qualifies; if the
                            // text is not found, neither table is written.
                            string text = this.wxsContent.WxsDocument.OuterXml;
                            int start = text.IndexOf("<UI");
                            if (start >= 0) {
                                text = text.Insert(start, installUISequence + adminUISequence);
                                // Reloading turns the inserted text into real nodes, and it also
                                // replaces every node taken from the document before this point.
                                this.wxsContent.WxsDocument.LoadXml(text);
                            }

                        } else {
                            // Product is read again from the current document, because
                            // InsertVsdBasePart has already reloaded it. Returning when there is
                            // no UI element also skips the FolderDlg/AdminFolderDlg adjustment
                            // below.
                            XmlElement wixNode2 = this.wxsContent.WxsDocument["Wix"];
                            XmlElement productNode2 = wixNode2["Product"];
                            XmlElement uiNode2 = productNode2["UI"];
                            if (uiNode2 == null) return;

                            // The property is created in the WiX namespace so it matches the
                            // elements around it; its Id and Value attributes have no namespace.
                            XmlElement propertyElem = this.wxsContent.WxsDocument.CreateElement("Property", WixFiles.WixNamespaceUri);
                            XmlAttribute idAttr = this.wxsContent.WxsDocument.CreateAttribute("Id");
                            idAttr.Value = "LIMITUI";
                            propertyElem.Attributes.Append(idAttr);
                            XmlAttribute valueAttr = this.wxsContent.WxsDocument.CreateAttribute("Value");
                            valueAttr.Value = "1";
                            propertyElem.Attributes.Append(valueAttr);
                            // Each property is inserted directly before UI, so the final order is
                            // LIMITUI, ARPNOMODIFY, UI.
                            productNode2.InsertBefore(propertyElem, uiNode2);

                            // The same variables are reused to build the second property,
                            // ARPNOMODIFY, with the value 1.
                            propertyElem = this.wxsContent.WxsDocument.CreateElement("Property", WixFiles.WixNamespaceUri);
                            idAttr = this.wxsContent.WxsDocument.CreateAttribute("Id");
                            idAttr.Value = "ARPNOMODIFY";
                            propertyElem.Attributes.Append(idAttr);
                            valueAttr = this.wxsContent.WxsDocument.CreateAttribute("Value");
                            valueAttr.Value = "1";
                            propertyElem.Attributes.Append(valueAttr);
                            productNode2.InsertBefore(propertyElem, uiNode2);
                        }
                    } //uiNode
                } //wixNode
            } //this.xmlContent

            #region changes to WiXUI_InstallDir dialog
            // This runs even if nothing above was inserted, and reads Wix/Product (Wix/Module for a
            // merge module) from the reloaded document.
            XmlElement wxsWixElem = this.wxsContent.WxsDocument["Wix"];
            // Falls back to Module for merge-module output. If neither Product nor Module exists,
            // the loop below fails on a null element.
            XmlElement wxsProductElem = wxsWixElem["Product"] ?? wxsWixElem["Module"];

            // Only direct children are scanned. The node Name is compared after upper-casing, so
            // "ui" matches, but a prefixed name such as "wix:UI" does not.
            for (int i = 0; i < wxsProductElem.ChildNodes.Count; i++) {
                if (wxsProductElem.ChildNodes[i].Name.ToUpper() == "UI" &&
                    wxsProductElem.ChildNodes[i].Attributes.Count > 0) {
                    XmlNode idNode = wxsProductElem.ChildNodes[i].Attributes.GetNamedItem("Id");
                    if (idNode != null) {
                        // The Id values FolderDlg and AdminFolderDlg are matched without regard to
                        // case.
                        if (idNode.Value.ToLower() == "folderdlg" || idNode.Value.ToLower() == "adminfolderdlg") {
                            XmlNode folderEditControl = null;
                            try {
                                // The wix prefix is resolved through WxsNsmgr. Any exception from
                                // the query is caught and treated as "no such control", so that
                                // control is left unchanged.
                                folderEditControl = wxsProductElem.ChildNodes[i].SelectSingleNode("descendant::wix:Control[@Id='FolderEdit']", this.wxsContent.WxsNsmgr);
                            } catch { folderEditControl = null; }
                            if (folderEditControl != null) {
                                // If Disabled is already present, XmlAttributeCollection.Append
                                // replaces the existing attribute of the same name, so the control
                                // ends up with exactly one Disabled="yes".
                                XmlAttribute disabledAtr = this.wxsContent.WxsDocument.CreateAttribute("Disabled");
                                disabledAtr.Value = "yes";
                                folderEditControl.Attributes.Append(disabledAtr);
                            }
                            XmlNode browseButtonControl = null;
                            try {
                                browseButtonControl = wxsProductElem.ChildNodes[i].SelectSingleNode("descendant::wix:Control[@Id='BrowseButton']", this.wxsContent.WxsNsmgr);
                            } catch { browseButtonControl = null; }
                            // The browse button is disabled the same way as the folder edit box,
                            // so in both folder dialogs the folder can be neither typed nor
                            // browsed.
                            if (browseButtonControl != null) {
                                XmlAttribute disabledAtr = this.wxsContent.WxsDocument.CreateAttribute("Disabled");
                                disabledAtr.Value = "yes";
                                browseButtonControl.Attributes.Append(disabledAtr);
                            }
                        }
                    }
                }
            }
            #endregion
        }

        /// <summary>
        /// Inserts the language's base dialog text before the first "&lt;/Product&gt;" and reloads
        /// the document. Nothing happens if the resource text is empty or the document has no
        /// closing Product tag, as in a merge module. The element argument is not read.
        /// </summary>
        private void InsertVsdBasePart(XmlElement wxsProductElem, string language) {
            string text = this.GetVsdBaseDialog(language);
            if (!string.IsNullOrEmpty(text)) {
                string docText = this.wxsContent.WxsDocument.OuterXml;
                int productEnd = docText.IndexOf("</Product>");
                if (productEnd >= 0) {
                    docText = docText.Insert(productEnd, text);
                    this.wxsContent.WxsDocument.LoadXml(docText);
                }
            }
        }

        /// <summary>
        /// Writes a dialog collection's custom actions, binaries, chain properties and dialog
        /// markup before &lt;/Product&gt;, then reloads the document. The wxsProductElem argument
        /// is not used, so a stale element is harmless here.
        /// </summary>
        private void InsertVsdDialogs(XmlElement wxsProductElem, VSDialogs dialogs) {
            // If the serialized text has no "</Product>", nothing from this collection is written.
            string docText = this.wxsContent.WxsDocument.OuterXml;
            int productEnd = docText.IndexOf("</Product>");
            if (productEnd >= 0) {
                string vsdContent = string.Empty;

                // The output order is custom actions, binaries, web combo properties, chain
                // properties, and then the markup of the Start, Progress and End dialogs in that
                // order.
                vsdContent = vsdContent + dialogs.MsiCustomActions.ToXml();
                vsdContent = vsdContent + dialogs.MsiBinaries.ToXml();

                bool webFolderFormHere = false;
                foreach (var item in dialogs) {
                    if (item.DialogName == "AdminWebFolderForm" || item.DialogName == "WebFolderForm") {
                        // The two web combo properties are written at most once per document: when
                        // the text VsdAppPoolsCombo is already present, for example from the
                        // install call, the admin call skips them.
                        if (docText.IndexOf("VsdAppPoolsCombo") == -1) {
                            webFolderFormHere = true;
                            break;
                        }
                    }
                }
                if (webFolderFormHere) {
                    vsdContent = vsdContent +
                            @"    <Property Id=""VsdAppPoolsCombo"" Value=""TARGETAPPPOOL"" />" + Environment.NewLine +
                            @"    <Property Id=""VsdSiteCombo"" Value=""TARGETSITE"" />" + Environment.NewLine;
                }

                var start = dialogs.Start; var progress = dialogs.Progress; var end = dialogs.End;
                // Generate header
                for (int k = 0; k < start.Count; k++) {
                    if (k > 0) // Combine with previous
                        vsdContent = vsdContent +
                        "    <Property Id=\"" + start[k].DialogName + "_PrevArgs\" Value=\"" + start[k - 1].DialogName + "\" />" + Environment.NewLine;
                    if (k + 1 < start.Count) {// Combine with next
                        vsdContent = vsdContent +
                        "    <Property Id=\"" + start[k].DialogName + "_NextArgs\" Value=\"" + start[k + 1].DialogName + "\" />" + Environment.NewLine;
                    }
                }
                // The last End dialog is left out of the chain. For End D, E, F only D_NextArgs=E
                // and E_PrevArgs=D are written; with two End entries no properties are written at
                // all.
                for (int k = 0; k < end.Count - 1; k++) {
                    if (k > 0) // Combine with previous
                        vsdContent = vsdContent +
                        "    <Property Id=\"" + end[k].DialogName + "_PrevArgs\" Value=\"" + end[k - 1].DialogName + "\" />" + Environment.NewLine;
                    if (k + 1 < end.Count - 1) {// Combine with next
                        vsdContent = vsdContent +
                        "    <Property Id=\"" + end[k].DialogName + "_NextArgs\" Value=\"" + end[k + 1].DialogName + "\" />" + Environment.NewLine;
                    }
                }

                // Content
                for (int k = 0; k < start.Count; k++) {
                    // Each dialog's own markup is appended in group order. Progress dialogs get
                    // markup but no chain properties.
                    vsdContent = vsdContent + start[k].VsdContent;
                }
                for (int k = 0; k < progress.Count; k++) {
                    vsdContent = vsdContent + progress[k].VsdContent;
                }
                for (int k = 0; k < end.Count; k++) {
                    vsdContent = vsdContent + end[k].VsdContent;
                }

                // When the collection adds no text at all, the document is not reloaded, and
                // element references taken before this call stay valid.
                if (!string.IsNullOrEmpty(vsdContent)) {
                    docText = docText.Insert(productEnd, vsdContent);
                    this.wxsContent.WxsDocument.LoadXml(docText);
                }
            }
        }

        /// <summary>
        /// Maps the group's Name to Start, Progress or End; any other name leaves the type empty,
        /// and the dialogs are still created. Only Sequence "1" sends dialogs to InstallDialogs, so
        /// any other or missing value sends them to AdminDialogs.
        /// </summary>
        private int ParseUIGroup(XmlElement node, string language, XmlElement wxsProductElem) {
            int dialogCount = 0;

            string dialogType = string.Empty;
            if (node.HasAttribute("Name")) {
                if (node.Attributes["Name"].Value == "#1900") {
                    dialogType = "Start";
                } else if (node.Attributes["Name"].Value == "#1901") {
                    dialogType = "Progress";
                } else if (node.Attributes["Name"].Value == "#1902") {
                    dialogType = "End";
                }
            }
            string sequenceType = string.Empty;
            if (node.HasAttribute("Sequence")) {
                if (node.Attributes["Sequence"].Value == "1") {
                    sequenceType = "Install";
                } else if (node.Attributes["Sequence"].Value == "2") {
                    sequenceType = "Administrative Install";
                }
            }
            string attributes = string.Empty;
            if (node.HasAttribute("Attributes")) {
                attributes = node.Attributes["Attributes"].Value;
            }
            if (node.HasChildNodes) {
                // Only the group's first child node is examined. If it is not an element with
                // children, for example a comment, the group contributes zero dialogs.
                if (node.ChildNodes[0] is XmlElement && node.ChildNodes[0].HasChildNodes) {
                    XmlElement subDlgsElem = node.ChildNodes[0] as XmlElement;
                    // The count includes every child node, not only elements, and each node is
                    // passed as-is to a new VSDialog.
                    dialogCount = subDlgsElem.ChildNodes.Count;
                    for (int i = 0; i < subDlgsElem.ChildNodes.Count; i++) {
                        if (sequenceType == "Install") {
                            // Each VSDialog receives the collection it is added to along with its
                            // group type and language.
                            this.InstallDialogs.Add(new VSDialog(subDlgsElem.ChildNodes[i], language, dialogType, this.InstallDialogs));
                        } else {
                            this.AdminDialogs.Add(new VSDialog(subDlgsElem.ChildNodes[i], language, dialogType, this.AdminDialogs));
                        }
                    }
                }
            }

            return dialogCount;
        }

        private void ParseUISectionModule(XmlElement node, string language, XmlElement wxsProductElem) {
            bool useDynamicProperties = false;
            if (node.HasAttribute("UseDynamicProperties")) {
                // TryConvertToBoolean receives the current value as the fallback, so an unparsable
                // attribute keeps false.
                useDynamicProperties = TryConvertToBoolean(node.Attributes["UseDynamicProperties"].Value, useDynamicProperties);
            }
            bool isDependency = false;
            if (node.HasAttribute("IsDependency")) {
                isDependency = TryConvertToBoolean(node.Attributes["IsDependency"].Value, isDependency);
            }

            string SourcePath = string.Empty;
            if (node.HasAttribute("SourcePath")) {
                SourcePath = node.Attributes["SourcePath"].Value;
            }
            if (!string.IsNullOrEmpty(SourcePath)) {
                // Modules are matched by a case-insensitive substring of SourcePath, so any path
                // containing the file name qualifies; the basic dialogs test runs first.
                if (SourcePath.ToLower().Contains("vsdbasicdialogs.wim")) {
                    string text = GetVsdBasicDialog(language);
                    if (!string.IsNullOrEmpty(text)) {
                        string resourcesDir = Path.Combine(this.WiXProjectDirectory, "Resources");
                        if (!Directory.Exists(resourcesDir)) {
                            Directory.CreateDirectory(resourcesDir);
                        }

                        // FileMode.Create overwrites an existing icon, so every run writes the
                        // files again from the embedded resources.
                        using (FileStream file = new FileStream(Path.Combine(resourcesDir, @"WiXUpFolderBtn.ico"), FileMode.Create, FileAccess.Write)) {
                            WiXUpFolderBtn.Save(file);
                            file.Close();
                        }
                        using (FileStream file = new FileStream(Path.Combine(resourcesDir, @"WiXNewFolderBtn.ico"), FileMode.Create, FileAccess.Write)) {
                            WiXNewFolderBtn.Save(file);
                            file.Close();
                        }
                        // The resource text uses {0} for the new-folder icon and {1} for the
                        // up-folder icon. Replace changes every occurrence to a path relative to
                        // the WiX project directory.
                        text = text.Replace(@"{0}", @"Resources\WiXNewFolderBtn.ico");
                        text = text.Replace(@"{1}", @"Resources\WiXUpFolderBtn.ico");

                        // As with the base part, the text goes before the first "</Product>", and
                        // the reload replaces any element taken earlier.
                        string docText = this.wxsContent.WxsDocument.OuterXml;
                        int productEnd = docText.IndexOf("</Product>");
                        if (productEnd >= 0) {
                            docText = docText.Insert(productEnd, text);
                            this.wxsContent.WxsDocument.LoadXml(docText);
                        }
                    }
                } else if (SourcePath.ToLower().Contains("vsduserinterface.wim")) {
                    string text = GetVsdUserInterface(language);
                    if (!string.IsNullOrEmpty(text)) {
                        string resourcesDir = Path.Combine(this.WiXProjectDirectory, "Resources");
                        if (!Directory.Exists(resourcesDir)) {
                            Directory.CreateDirectory(resourcesDir);
                        }

                        // Image.Save overwrites an existing banner bitmap. In this template {0}
                        // stands for the banner path rather than an icon.
                        WiXDefBannerBitmap.Save(Path.Combine(resourcesDir, @"WiXDefBannerBitmap.bmp"));
                        text = text.Replace(@"{0}", @"Resources\WiXDefBannerBitmap.bmp");

                        string docText = this.wxsContent.WxsDocument.OuterXml;
                        int productEnd = docText.IndexOf("</Product>");
                        if (productEnd >= 0) {
                            // The user-interface template is inserted after any text already added
                            // before "</Product>", so module pieces appear in the order the
                            // modules are listed.
                            docText = docText.Insert(productEnd, text);
                            this.wxsContent.WxsDocument.LoadXml(docText);
                        }
                    }
                }
            }
        }
        #endregion
    }
    #endregion
}
