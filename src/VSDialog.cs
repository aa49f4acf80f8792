/*
 * Fills the XML-like template text held in _vsdContent for one installer dialog: it picks the
 * template from SourcePath and a language string, then rewrites placeholder tokens from dialog
 * properties. LoadVsdContent maps the dialog file name to a DialogName and a ResData template, and
 * LoadVSDialogProps turns each child of an XML node into a VSDialogProperty in _properties. Each
 * Handle... method reads the "Value" (and sometimes "DefaultValue") of one or two properties and
 * edits _vsdContent in place through ReplaceSubstring or RemoveSubstring. Several handlers also
 * register entries in the owner's MsiCustomActions or MsiBinaries lists, so the state they share
 * is _vsdContent plus the owner's collections. The handlers only have an effect once _vsdContent
 * holds a template that contains their tokens.
 */
using ObroVik.Installer.Resources.Trial;
using System;

namespace ObroVik.Installer
{
    internal partial class VDProjToWiXConverter
    {
        internal partial class VSDialog
        {
            /// <summary>
            /// Reads the exe property's "Setting" and handles only "0" and "2"; a null or empty
            /// Setting, any other value, or a failed file lookup adds nothing and leaves
            /// {BinaryIDPlaceholder} in the text. Both handled branches add a Binary custom action
            /// named "RegisterUserExeForm_Action" whose command argument comes from the args
            /// property's Value, with "ignore" as its last argument.
            /// </summary>
            private void HandleRegisterBinandArgsProperties(VSDialogProperty exe, VSDialogProperty args)
            {
                // The args Value becomes the custom action's argument text in both branches, so it
                // is read once up front even when no action is added.
                string strValueProp = args.FindPropValue("Value");
                string exeSetting = exe.FindPropValue("Setting");
                if (!string.IsNullOrEmpty(exeSetting))
                {
                    // Setting "0" adds the action with string.Empty in the binary id slot, so no
                    // MsiBinary is created or referenced, and the placeholder is removed rather
                    // than filled.
                    if (exeSetting == "0")
                    {
                        _owner.MsiCustomActions.Add(new MsiCustomAction(MsiCustomType.Binary, "RegisterUserExeForm_Action", string.Empty, strValueProp, "ignore"));
                        RemoveSubstring(ref _vsdContent, "{BinaryIDPlaceholder}");
                    }
                    else if (exeSetting == "2")
                    {
                        // For Setting "2" the exe property's own Value is the key into the
                        // converter's fileList; it must match the key that fileList was built with
                        // exactly, or the whole branch is skipped.
                        string strValue = exe.FindPropValue("Value");
                        FileProperties outFile;
                        if (_owner.Converter.fileList.TryGetValue(strValue, out outFile))
                        {
                            // Binaries are shared by source path: a second dialog that points at
                            // the same file reuses the existing MsiBinary and its Id instead of
                            // adding a duplicate entry.
                            MsiBinary findBinary = _owner.MsiBinaries.FindBySourcePath(outFile.SourcePath);
                            if (findBinary == null)
                            {
                                // The "N" format gives 32 hex digits without hyphens, so the id is
                                // 33 characters long and always starts with an underscore, never
                                // with a digit; for example "_" followed by 32 hex characters.
                                var id = "_" + Guid.NewGuid().ToString("N");
                                findBinary = new MsiBinary(id, outFile.SourcePath);
                                _owner.MsiBinaries.Add(findBinary);
                            }
                            // Records this dialog among the binary's users whether the binary was
                            // just created or found, so a binary shared by two dialogs lists both.
                            findBinary.usedIn.Add(this);
                            // Uses the binary's Id rather than the local id variable, which is
                            // only set when a new binary was created; this keeps reused binaries
                            // correct.
                            _owner.MsiCustomActions.Add(new MsiCustomAction(MsiCustomType.Binary, "RegisterUserExeForm_Action", findBinary.Id, strValueProp, "ignore"));
                            // The same Id is written into the template text so the dialog markup
                            // and the custom action refer to the same binary.
                            ReplaceSubstring(ref _vsdContent, "{BinaryIDPlaceholder}", findBinary.Id);
                        }
                    }
                }
            }
            /// <summary>
            /// Copies the property's Value verbatim into {PIDTemplateValuePlaceholder}; no check is
            /// made, so a null or empty Value is passed on as it is.
            /// </summary>
            private void HandleSerialTemplateProperty(VSDialogProperty vsDialogProperty)
            {
                string strValue = vsDialogProperty.FindPropValue("Value");
                ReplaceSubstring(ref _vsdContent, "{PIDTemplateValuePlaceholder}", strValue);
            }

            /// <summary>
            /// Any Value other than the exact string "0", including null, empty or "false", is
            /// treated as showing the field: the value token becomes "1" and the hide token is
            /// removed.
            /// </summary>
            private void HandleShowOrganizationProperty(VSDialogProperty vsDialogProperty)
            {
                string strValue = vsDialogProperty.FindPropValue("Value");
                // For "0" the value token gets "0" and the hide token gets the attribute text
                // Hidden="yes" with a trailing space, so it can sit in front of a following
                // attribute in the markup.
                if (strValue == "0")
                {
                    ReplaceSubstring(ref _vsdContent, "{CIF_SO_ValuePlaceholder}", "0");
                    ReplaceSubstring(ref _vsdContent, "{CIF_SO_HidePlaceholder}", "Hidden=\"yes\" ");
                }
                else
                {
                    ReplaceSubstring(ref _vsdContent, "{CIF_SO_ValuePlaceholder}", "1");
                    RemoveSubstring(ref _vsdContent, "{CIF_SO_HidePlaceholder}");
                }
            }

            /// <summary>
            /// Same pattern as the organization handler but with the CIF_SS tokens: only an exact
            /// "0" hides the field; every other Value shows it.
            /// </summary>
            private void HandleShowSerialProperty(VSDialogProperty vsDialogProperty)
            {
                string strValue = vsDialogProperty.FindPropValue("Value");
                if (strValue == "0")
                {
                    ReplaceSubstring(ref _vsdContent, "{CIF_SS_ValuePlaceholder}", "0");
                    ReplaceSubstring(ref _vsdContent, "{CIF_SS_HidePlaceholder}", "Hidden=\"yes\" ");
                }
                else
                {
                    ReplaceSubstring(ref _vsdContent, "{CIF_SS_ValuePlaceholder}", "1");
                    RemoveSubstring(ref _vsdContent, "{CIF_SS_HidePlaceholder}");
                }
            }

            /// <summary>
            /// When the banner text was not changed from its default, both marker tokens are simply
            /// stripped out; otherwise both markers and the new text go to the four-argument
            /// ReplaceSubstring overload.
            /// </summary>
            private void HandleBannerTextProperty(VSDialogProperty vsDialogProperty)
            {
                string strValue = vsDialogProperty.FindPropValue("Value");
                string strDefaultValue = vsDialogProperty.FindPropValue("DefaultValue");
                // Plain string equality, so a Value and DefaultValue that are both null count as
                // unchanged, while values that differ only in case or whitespace count as changed.
                if (strValue == strDefaultValue)
                {
                    RemoveSubstring(ref _vsdContent, "{Banner_START}");
                    RemoveSubstring(ref _vsdContent, "{Banner_END}");
                }
                else
                    ReplaceSubstring(ref _vsdContent, "{Banner_START}", "{Banner_END}", strValue);
            }

            /// <summary>
            /// Same rule as the banner handler for the body text, using {Body_START} and
            /// {Body_END}; the markers are removed when Value equals DefaultValue and are handed to
            /// the marker overload otherwise.
            /// </summary>
            private void HandleBodyTextProperty(VSDialogProperty vsDialogProperty)
            {
                string strValue = vsDialogProperty.FindPropValue("Value");
                string strDefaultValue = vsDialogProperty.FindPropValue("DefaultValue");
                if (strValue == strDefaultValue)
                {
                    RemoveSubstring(ref _vsdContent, "{Body_START}");
                    RemoveSubstring(ref _vsdContent, "{Body_END}");
                }
                else
                    ReplaceSubstring(ref _vsdContent, "{Body_START}", "{Body_END}", strValue);
            }
            /// <summary>
            /// The index is pasted into the token names, so index "2" gives "{Button2_START}" and
            /// "{Button2_END}"; the template must use this exact mixed-case spelling.
            /// </summary>
            private void HandleButtonLabelProperty(VSDialogProperty vsDialogProperty, string index)
            {
                string btnStartPlaceholder = "{Button" + index + "_START}";
                string btnEndPlaceholder = "{Button" + index + "_END}";

                string strValue = vsDialogProperty.FindPropValue("Value");
                string strDefaultValue = vsDialogProperty.FindPropValue("DefaultValue");
                // An unchanged label only strips the two markers; a changed one passes both
                // markers and the new label to the marker overload of ReplaceSubstring.
                if (strValue == strDefaultValue)
                {
                    RemoveSubstring(ref _vsdContent, btnStartPlaceholder);
                    RemoveSubstring(ref _vsdContent, btnEndPlaceholder);
                }
                else
                    ReplaceSubstring(ref _vsdContent, btnStartPlaceholder, btnEndPlaceholder, strValue);
            }
            /// <summary>
            /// Unlike the label tokens, the value token is upper case: index "3" gives
            /// "{BUTTON3_VALUE}", and the template must match this exact case.
            /// </summary>
            private void HandleButtonValueProperty(VSDialogProperty vsDialogProperty, string index)
            {
                // The index string is used as given, so "03" and "3" build different tokens.
                string strValuePlaceholder = "{BUTTON" + index + "_VALUE}";
                string strValue = vsDialogProperty.FindPropValue("Value");
                ReplaceSubstring(ref _vsdContent, strValuePlaceholder, strValue);
            }
            /// <summary>
            /// Fills the single {BUTTON_PROP_ID} token with the property's Value; the token has no
            /// index, so the same value applies to the whole dialog.
            /// </summary>
            private void HandleButtonIDProperty(VSDialogProperty vsDialogProperty)
            {
                string strValue = vsDialogProperty.FindPropValue("Value");
                ReplaceSubstring(ref _vsdContent, "{BUTTON_PROP_ID}", strValue);
            }
            /// <summary>
            /// Fills {BUTTON_DEF_VALUE} with this property's Value, not with its DefaultValue
            /// entry, despite the method and token names.
            /// </summary>
            private void HandleDefaultValueProperty(VSDialogProperty vsDialogProperty)
            {
                string strValue = vsDialogProperty.FindPropValue("Value");
                ReplaceSubstring(ref _vsdContent, "{BUTTON_DEF_VALUE}", strValue);
            }
            /// <summary>
            /// Builds start and end markers for each of the A, B and C checkbox variants, so one
            /// call works on whichever of those templates _vsdContent holds; for index "1" the A
            /// markers are "{CHECKBOXA1_START}" and "{CHECKBOXA1_END}".
            /// </summary>
            private void HandleCheckboxLabelProperty(VSDialogProperty vsDialogProperty, string index)
            {
                string checkAStartPlaceholder = "{CHECKBOXA" + index + "_START}";
                string checkAEndPlaceholder = "{CHECKBOXA" + index + "_END}";
                string checkBStartPlaceholder = "{CHECKBOXB" + index + "_START}";
                string checkBEndPlaceholder = "{CHECKBOXB" + index + "_END}";
                string checkCStartPlaceholder = "{CHECKBOXC" + index + "_START}";
                string checkCEndPlaceholder = "{CHECKBOXC" + index + "_END}";

                string strValue = vsDialogProperty.FindPropValue("Value");
                string strDefaultValue = vsDialogProperty.FindPropValue("DefaultValue");
                // An unchanged label strips all six markers; a changed one sends each variant's
                // marker pair with the same label text to the marker overload.
                if (strValue == strDefaultValue)
                {
                    RemoveSubstring(ref _vsdContent, checkAStartPlaceholder);
                    RemoveSubstring(ref _vsdContent, checkAEndPlaceholder);
                    RemoveSubstring(ref _vsdContent, checkBStartPlaceholder);
                    RemoveSubstring(ref _vsdContent, checkBEndPlaceholder);
                    RemoveSubstring(ref _vsdContent, checkCStartPlaceholder);
                    RemoveSubstring(ref _vsdContent, checkCEndPlaceholder);
                }
                else
                {
                    ReplaceSubstring(ref _vsdContent, checkAStartPlaceholder, checkAEndPlaceholder, strValue);
                    ReplaceSubstring(ref _vsdContent, checkBStartPlaceholder, checkBEndPlaceholder, strValue);
                    ReplaceSubstring(ref _vsdContent, checkCStartPlaceholder, checkCEndPlaceholder, strValue);
                }
            }
            /// <summary>
            /// Only an exact Value of "0" writes Hidden="yes" into the A, B and C hidden tokens for
            /// this index; any other Value, including null, removes those tokens so the checkbox
            /// stays visible.
            /// </summary>
            private void HandleCheckboxVisibleProperty(VSDialogProperty vsDialogProperty, string index)
            {
                string checkAHidden = "{CHECKBOXA" + index + "_HIDDEN}";
                string checkBHidden = "{CHECKBOXB" + index + "_HIDDEN}";
                string checkCHidden = "{CHECKBOXC" + index + "_HIDDEN}";

                string strValue = vsDialogProperty.FindPropValue("Value");
                if (strValue == "0")
                {
                    ReplaceSubstring(ref _vsdContent, checkAHidden, "Hidden=\"yes\" ");
                    ReplaceSubstring(ref _vsdContent, checkBHidden, "Hidden=\"yes\" ");
                    ReplaceSubstring(ref _vsdContent, checkCHidden, "Hidden=\"yes\" ");
                }
                else
                {
                    RemoveSubstring(ref _vsdContent, checkAHidden);
                    RemoveSubstring(ref _vsdContent, checkBHidden);
                    RemoveSubstring(ref _vsdContent, checkCHidden);
                }
            }
            /// <summary>
            /// Uses two properties: checkProperty supplies the property name and checkValue its
            /// value. It adds one UIProperty custom action with "firstSequence" as its last
            /// argument and writes the property name into the A, B and C _PROP tokens for this
            /// index.
            /// </summary>
            private void HandleCheckboxPropertyAndValueProperties(VSDialogProperty checkProperty, VSDialogProperty checkValue, string index)
            {
                string checkAProp = "{CHECKBOXA" + index + "_PROP}";
                string checkBProp = "{CHECKBOXB" + index + "_PROP}";
                string checkCProp = "{CHECKBOXC" + index + "_PROP}";

                string strValueProp = checkProperty.FindPropValue("Value");
                string strValueValue = checkValue.FindPropValue("Value");
                string actionName = string.Empty;
                // The action name depends on which template is loaded, tested in order: text
                // containing "CustomCheck1Dlg" gives prefix A, else "CustomCheck2Dlg" gives B,
                // else C. For example, index "2" on a template containing "CustomCheck2Dlg" gives
                // "CustomCheckB_SetProperty_CHECKBOX2". A template that contains neither string
                // also falls through to C.
                if (_vsdContent.Contains("CustomCheck1Dlg"))
                    actionName = "CustomCheckA_SetProperty_CHECKBOX" + index;
                else if (_vsdContent.Contains("CustomCheck2Dlg"))
                    actionName = "CustomCheckB_SetProperty_CHECKBOX" + index;
                else
                    actionName = "CustomCheckC_SetProperty_CHECKBOX" + index;
                // Each call adds a new custom action; nothing here checks for an existing action
                // with the same name, so calling this twice for one index adds two entries.
                _owner.MsiCustomActions.Add(new MsiCustomAction(MsiCustomType.UIProperty, actionName, strValueProp, strValueValue, "firstSequence"));

                // The template test above runs before these replacements, so the choice of action
                // name is made on the text before the property name is substituted in.
                ReplaceSubstring(ref _vsdContent, checkAProp, strValueProp);
                ReplaceSubstring(ref _vsdContent, checkBProp, strValueProp);
                ReplaceSubstring(ref _vsdContent, checkCProp, strValueProp);
            }

            /// <summary>
            /// Same structure as the checkbox label handler, but with EDITA, EDITB and EDITC
            /// markers; for index "1" the A pair is "{EDITA1_START}" and "{EDITA1_END}".
            /// </summary>
            private void HandleEditLabelProperty(VSDialogProperty vsDialogProperty, string index)
            {
                string editAStartPlaceholder = "{EDITA" + index + "_START}";
                string editAEndPlaceholder = "{EDITA" + index + "_END}";
                string editBStartPlaceholder = "{EDITB" + index + "_START}";
                string editBEndPlaceholder = "{EDITB" + index + "_END}";
                string editCStartPlaceholder = "{EDITC" + index + "_START}";
                string editCEndPlaceholder = "{EDITC" + index + "_END}";

                string strValue = vsDialogProperty.FindPropValue("Value");
                string strDefaultValue = vsDialogProperty.FindPropValue("DefaultValue");
                // If the label equals its default, all six edit markers are stripped; otherwise
                // each variant's pair gets the new label through the marker overload.
                if (strValue == strDefaultValue)
                {
                    RemoveSubstring(ref _vsdContent, editAStartPlaceholder);
                    RemoveSubstring(ref _vsdContent, editAEndPlaceholder);
                    RemoveSubstring(ref _vsdContent, editBStartPlaceholder);
                    RemoveSubstring(ref _vsdContent, editBEndPlaceholder);
                    RemoveSubstring(ref _vsdContent, editCStartPlaceholder);
                    RemoveSubstring(ref _vsdContent, editCEndPlaceholder);
                }
                else
                {
                    ReplaceSubstring(ref _vsdContent, editAStartPlaceholder, editAEndPlaceholder, strValue);
                    ReplaceSubstring(ref _vsdContent, editBStartPlaceholder, editBEndPlaceholder, strValue);
                    ReplaceSubstring(ref _vsdContent, editCStartPlaceholder, editCEndPlaceholder, strValue);
                }
            }
            /// <summary>
            /// Only an exact "0" hides the edit field in all three variants by writing Hidden="yes"
            /// into the _HIDDEN tokens; any other Value removes those tokens.
            /// </summary>
            private void HandleEditVisibleProperty(VSDialogProperty vsDialogProperty, string index)
            {
                string editAHidden = "{EDITA" + index + "_HIDDEN}";
                string editBHidden = "{EDITB" + index + "_HIDDEN}";
                string editCHidden = "{EDITC" + index + "_HIDDEN}";

                string strValue = vsDialogProperty.FindPropValue("Value");
                if (strValue == "0")
                {
                    ReplaceSubstring(ref _vsdContent, editAHidden, "Hidden=\"yes\" ");
                    ReplaceSubstring(ref _vsdContent, editBHidden, "Hidden=\"yes\" ");
                    ReplaceSubstring(ref _vsdContent, editCHidden, "Hidden=\"yes\" ");
                }
                else
                {
                    RemoveSubstring(ref _vsdContent, editAHidden);
                    RemoveSubstring(ref _vsdContent, editBHidden);
                    RemoveSubstring(ref _vsdContent, editCHidden);

                }
            }
            /// <summary>
            /// Pairs a property-name property with a value property, adds one UIProperty custom
            /// action with "firstSequence" as its last argument, and writes the name into the A, B
            /// and C _PROP tokens for this index.
            /// </summary>
            private void HandleEditPropertyAndValueProperties(VSDialogProperty editProperty, VSDialogProperty editValue, string index)
            {
                string editAProp = "{EDITA" + index + "_PROP}";
                string editBProp = "{EDITB" + index + "_PROP}";
                string editCProp = "{EDITC" + index + "_PROP}";

                string strValueProp = editProperty.FindPropValue("Value");
                string strValueValue = editValue.FindPropValue("Value");
                string actionName = string.Empty;
                // The prefix comes from the loaded template, tested in order "CustomText1Dlg" → A,
                // "CustomText2Dlg" → B, anything else → C. For example, index "1" with
                // "CustomText1Dlg" present gives "CustomTextA_SetProperty_EDIT1".
                if (_vsdContent.Contains("CustomText1Dlg"))
                    actionName = "CustomTextA_SetProperty_EDIT" + index;
                else if (_vsdContent.Contains("CustomText2Dlg"))
                    actionName = "CustomTextB_SetProperty_EDIT" + index;
                else
                    actionName = "CustomTextC_SetProperty_EDIT" + index;
                // As with the checkboxes, a repeated call for the same index adds a second action
                // with the same name.
                _owner.MsiCustomActions.Add(new MsiCustomAction(MsiCustomType.UIProperty, actionName, strValueProp, strValueValue, "firstSequence"));

                ReplaceSubstring(ref _vsdContent, editAProp, strValueProp);
                ReplaceSubstring(ref _vsdContent, editBProp, strValueProp);
                ReplaceSubstring(ref _vsdContent, editCProp, strValueProp);
            }

            /// <summary>
            /// Wraps every child of the node in a VSDialogProperty, in document order and with the
            /// same language string. XmlNode.ChildNodes also includes comment and text nodes, so
            /// those are wrapped too. _properties is appended to and never cleared here, so calling
            /// this twice gives duplicates.
            /// </summary>
            private void LoadVSDialogProps(System.Xml.XmlNode node, string language)
            {
                for (int i = 0; i < node.ChildNodes.Count; i++)
                {
                    _properties.Add(new VSDialogProperty(node.ChildNodes[i], language));
                }
            }

            /// <summary>
            /// Returns the template text for the dialog named by SourcePath and sets DialogName as
            /// a side effect, so DialogName is only valid after this has run. An unrecognised path
            /// sets both DialogName and the result to string.Empty, and a following handler then
            /// finds no tokens to fill.
            /// </summary>
            private string LoadVsdContent(string language)
            {
                // Matching ignores case but compares the whole string, so "VsdWelcomeDlg.wid"
                // matches while a value that includes a folder, or that lacks the ".wid"
                // extension, falls to the default case.
                switch (SourcePath.ToLower())
                {
                    case "vsdwelcomedlg.wid":
                        DialogName = "WelcomeForm";
                        return GetVsdWelcomeDialog(language);
                    case "vsdprogressdlg.wid":
                        DialogName = "ProgressForm";
                        return GetVsdProgressDialog(language);
                    case "vsdfinisheddlg.wid":
                        DialogName = "FinishedForm";
                        return GetVsdFinishedDialog(language);
                    case "vsdconfirmdlg.wid":
                        DialogName = "ConfirmInstallForm";
                        return GetVsdConfirmDialog(language);
                    case "vsdfolderdlg.wid":
                        DialogName = "FolderForm";
                        return GetVsdFolderDialog(language);
                    case "vsdlicensedlg.wid":
                        DialogName = "EulaForm";
                        return GetVsdLicenseDialog(language);
                    case "vsdreadmedlg.wid":
                        DialogName = "ReadmeForm";
                        return GetVsdReadmeDialog(language);
                    case "vsdwebfolderdlg.wid":
                        DialogName = "WebFolderForm";
                        return GetVsdWebFolderDialog(language);
                    case "vsdsplashdlg.wid":
                        DialogName = "SplashForm";
                        return GetVsdSplashDialog(language);
                    case "vsdregisterdlg.wid":
                        DialogName = "RegisterUserExeForm";
                        return GetVsdRegisterDialog(language);
                    case "vsdcustomerinfodlg.wid":
                        DialogName = "CustomerInfoForm";
                        return GetVsdCustomerInfoDialog(language);
                    case "vsdcustom2buttondlg.wid":
                        DialogName = "Custom2Buttons";
                        return GetVsd2ButtonDialog(language);
                    case "vsdcustom3buttondlg.wid":
                        DialogName = "Custom3Buttons";
                        return GetVsd3ButtonDialog(language);
                    case "vsdcustom4buttondlg.wid":
                        DialogName = "Custom4Buttons";
                        return GetVsd4ButtonDialog(language);
                    // The numbered check and text files map to lettered dialog names (1 → A, 2 →
                    // B, 3 → C). This matches the A/B/C action-name prefixes chosen in the
                    // checkbox and edit property handlers.
                    case "vsdcustomcheck1dlg.wid":
                        DialogName = "CustomCheckA";
                        return GetVsdCustomCheck1Dialog(language);
                    case "vsdcustomcheck2dlg.wid":
                        DialogName = "CustomCheckB";
                        return GetVsdCustomCheck2Dialog(language);
                    case "vsdcustomcheck3dlg.wid":
                        DialogName = "CustomCheckC";
                        return GetVsdCustomCheck3Dialog(language);
                    case "vsdcustomtext1dlg.wid":
                        DialogName = "CustomTextA";
                        return GetVsdCustomText1Dialog(language);
                    case "vsdcustomtext2dlg.wid":
                        DialogName = "CustomTextB";
                        return GetVsdCustomText2Dialog(language);
                    case "vsdcustomtext3dlg.wid":
                        DialogName = "CustomTextC";
                        return GetVsdCustomText3Dialog(language);
                    // Each admin variant has its own DialogName with an "Admin" prefix and its own
                    // template getter, so admin and normal dialogs never share a name.
                    case "vsdadminwelcomedlg.wid":
                        DialogName = "AdminWelcomeForm";
                        return GetVsdAdminWelcomeDialog(language);
                    case "vsdadminprogressdlg.wid":
                        DialogName = "AdminProgressForm";
                        return GetVsdAdminProgressDialog(language);
                    case "vsdadminfinisheddlg.wid":
                        DialogName = "AdminFinishedForm";
                        return GetVsdAdminFinishedDialog(language);
                    case "vsdadminconfirmdlg.wid":
                        DialogName = "AdminConfirmInstallForm";
                        return GetVsdAdminConfirmDialog(language);
                    case "vsdadminfolderdlg.wid":
                        DialogName = "AdminFolderForm";
                        return GetVsdAdminFolderDialog(language);
                    case "vsdadminlicensedlg.wid":
                        DialogName = "AdminEulaForm";
                        return GetVsdAdminLicenseDialog(language);
                    case "vsdadminreadmedlg.wid":
                        DialogName = "AdminReadmeForm";
                        return GetVsdAdminReadmeDialog(language);
                    case "vsdadminwebfolderdlg.wid":
                        DialogName = "AdminWebFolderForm";
                        return GetVsdAdminWebFolderDialog(language);
                    case "vsdadminsplashdlg.wid":
                        DialogName = "AdminSplashForm";
                        return GetVsdAdminSplashDialog(language);
                    // The empty DialogName is the only result that shows the path was not
                    // recognised; callers get no exception.
                    default:
                        DialogName = string.Empty;
                        return string.Empty;
                }
            }

            /// <summary>
            /// Picks the welcome template that matches the exact language string. Any string not in
            /// the list, including null, an empty string or a padded value such as " 1033", falls
            /// back to the template with suffix 0.
            /// </summary>
            private string GetVsdWelcomeDialog(string language)
            {
                // A switch on a null string takes the default branch in C#, so a missing language
                // never throws here.
                switch (language)
                {
                    case "1028":
                        return ResData.WelcomeDlg1028;
                    case "1029":
                        return ResData.WelcomeDlg1029;
                    case "1031":
                        return ResData.WelcomeDlg1031;
                    case "1033":
                        return ResData.WelcomeDlg1033;
                    case "1036":
                        return ResData.WelcomeDlg1036;
                    case "1040":
                        return ResData.WelcomeDlg1040;
                    case "1041":
                        return ResData.WelcomeDlg1041;
                    case "1042":
                        return ResData.WelcomeDlg1042;
                    case "1045":
                        return ResData.WelcomeDlg1045;
                    case "1046":
                        return ResData.WelcomeDlg1046;
                    case "1049":
                        return ResData.WelcomeDlg1049;
                    case "1055":
                        return ResData.WelcomeDlg1055;
                    case "2052":
                        return ResData.WelcomeDlg2052;
                    case "3082":
                        return ResData.WelcomeDlg3082;
                    default:
                        return ResData.WelcomeDlg0;
                }
            }
            /// <summary>
            /// Same lookup as the welcome getter but for the progress template: an exact string
            /// match on one of 14 language strings, with the suffix-0 template for everything else.
            /// </summary>
            private string GetVsdProgressDialog(string language)
            {
                switch (language)
                {
                    case "1028":
                        return ResData.ProgressDlg1028;
                    case "1029":
                        return ResData.ProgressDlg1029;
                    case "1031":
                        return ResData.ProgressDlg1031;
                    case "1033":
                        return ResData.ProgressDlg1033;
                    case "1036":
                        return ResData.ProgressDlg1036;
                    case "1040":
                        return ResData.ProgressDlg1040;
                    case "1041":
                        return ResData.ProgressDlg1041;
                    case "1042":
                        return ResData.ProgressDlg1042;
                    case "1045":
                        return ResData.ProgressDlg1045;
                    case "1046":
                        return ResData.ProgressDlg1046;
                    case "1049":
                        return ResData.ProgressDlg1049;
                    case "1055":
                        return ResData.ProgressDlg1055;
                    case "2052":
                        return ResData.ProgressDlg2052;
                    case "3082":
                        return ResData.ProgressDlg3082;
                    default:
                        return ResData.ProgressDlg0;
                }
            }
            /// <summary>
            /// Returns the finished template for the language string; unknown or null values fall
            /// back to FinishedDlg0.
            /// </summary>
            private string GetVsdFinishedDialog(string language)
            {
                switch (language)
                {
                    case "1028":
                        return ResData.FinishedDlg1028;
                    case "1029":
                        return ResData.FinishedDlg1029;
                    case "1031":
                        return ResData.FinishedDlg1031;
                    case "1033":
                        return ResData.FinishedDlg1033;
                    case "1036":
                        return ResData.FinishedDlg1036;
                    case "1040":
                        return ResData.FinishedDlg1040;
                    case "1041":
                        return ResData.FinishedDlg1041;
                    case "1042":
                        return ResData.FinishedDlg1042;
                    case "1045":
                        return ResData.FinishedDlg1045;
                    case "1046":
                        return ResData.FinishedDlg1046;
                    case "1049":
                        return ResData.FinishedDlg1049;
                    case "1055":
                        return ResData.FinishedDlg1055;
                    case "2052":
                        return ResData.FinishedDlg2052;
                    case "3082":
                        return ResData.FinishedDlg3082;
                    default:
                        return ResData.FinishedDlg0;
                }
            }
            /// <summary>
            /// Returns the confirm template for the language string, with the same 14 explicit
            /// cases and the same fallback to the suffix-0 resource.
            /// </summary>
            private string GetVsdConfirmDialog(string language)
            {
                switch (language)
                {
                    case "1028":
                        return ResData.ConfirmDlg1028;
                    case "1029":
                        return ResData.ConfirmDlg1029;
                    case "1031":
                        return ResData.ConfirmDlg1031;
                    case "1033":
                        return ResData.ConfirmDlg1033;
                    case "1036":
                        return ResData.ConfirmDlg1036;
                    case "1040":
                        return ResData.ConfirmDlg1040;
                    case "1041":
                        return ResData.ConfirmDlg1041;
                    case "1042":
                        return ResData.ConfirmDlg1042;
                    case "1045":
                        return ResData.ConfirmDlg1045;
                    case "1046":
                        return ResData.ConfirmDlg1046;
                    case "1049":
                        return ResData.ConfirmDlg1049;
                    case "1055":
                        return ResData.ConfirmDlg1055;
                    case "2052":
                        return ResData.ConfirmDlg2052;
                    case "3082":
                        return ResData.ConfirmDlg3082;
                    default:
                        return ResData.ConfirmDlg0;
                }
            }
            /// <summary>
            /// Returns the folder template for the language string; values outside the 14 listed
            /// strings use FolderDlg0.
            /// </summary>
            private string GetVsdFolderDialog(string language)
            {
                switch (language)
                {
                    case "1028":
                        return ResData.FolderDlg1028;
                    case "1029":
                        return ResData.FolderDlg1029;
                    case "1031":
                        return ResData.FolderDlg1031;
                    case "1033":
                        return ResData.FolderDlg1033;
                    case "1036":
                        return ResData.FolderDlg1036;
                    case "1040":
                        return ResData.FolderDlg1040;
                    case "1041":
                        return ResData.FolderDlg1041;
                    case "1042":
                        return ResData.FolderDlg1042;
                    case "1045":
                        return ResData.FolderDlg1045;
                    case "1046":
                        return ResData.FolderDlg1046;
                    case "1049":
                        return ResData.FolderDlg1049;
                    case "1055":
                        return ResData.FolderDlg1055;
                    case "2052":
                        return ResData.FolderDlg2052;
                    case "3082":
                        return ResData.FolderDlg3082;
                    default:
                        return ResData.FolderDlg0;
                }
            }
            /// <summary>
            /// Returns the license template for the language string; an unmatched value, including
            /// null, uses LicenseDlg0.
            /// </summary>
            private string GetVsdLicenseDialog(string language)
            {
                switch (language)
                {
                    case "1028":
                        return ResData.LicenseDlg1028;
                    case "1029":
                        return ResData.LicenseDlg1029;
                    case "1031":
                        return ResData.LicenseDlg1031;
                    case "1033":
                        return ResData.LicenseDlg1033;
                    case "1036":
                        return ResData.LicenseDlg1036;
                    case "1040":
                        return ResData.LicenseDlg1040;
                    case "1041":
                        return ResData.LicenseDlg1041;
                    case "1042":
                        return ResData.LicenseDlg1042;
                    case "1045":
                        return ResData.LicenseDlg1045;
                    case "1046":
                        return ResData.LicenseDlg1046;
                    case "1049":
                        return ResData.LicenseDlg1049;
                    case "1055":
                        return ResData.LicenseDlg1055;
                    case "2052":
                        return ResData.LicenseDlg2052;
                    case "3082":
                        return ResData.LicenseDlg3082;
                    default:
                        return ResData.LicenseDlg0;
                }
            }
            /// <summary>
            /// Returns the readme template for the language string, falling back to ReadmeDlg0 for
            /// any other value.
            /// </summary>
            private string GetVsdReadmeDialog(string language)
            {
                switch (language)
                {
                    case "1028":
                        return ResData.ReadmeDlg1028;
                    case "1029":
                        return ResData.ReadmeDlg1029;
                    case "1031":
                        return ResData.ReadmeDlg1031;
                    case "1033":
                        return ResData.ReadmeDlg1033;
                    case "1036":
                        return ResData.ReadmeDlg1036;
                    case "1040":
                        return ResData.ReadmeDlg1040;
                    case "1041":
                        return ResData.ReadmeDlg1041;
                    case "1042":
                        return ResData.ReadmeDlg1042;
                    case "1045":
                        return ResData.ReadmeDlg1045;
                    case "1046":
                        return ResData.ReadmeDlg1046;
                    case "1049":
                        return ResData.ReadmeDlg1049;
                    case "1055":
                        return ResData.ReadmeDlg1055;
                    case "2052":
                        return ResData.ReadmeDlg2052;
                    case "3082":
                        return ResData.ReadmeDlg3082;
                    default:
                        return ResData.ReadmeDlg0;
                }
            }
            /// <summary>
            /// Returns the web folder template for the language string; like the other getters it
            /// has no culture fallback beyond the single suffix-0 default.
            /// </summary>
            private string GetVsdWebFolderDialog(string language)
            {
                switch (language)
                {
                    case "1028":
                        return ResData.WebFolderDlg1028;
                    case "1029":
                        return ResData.WebFolderDlg1029;
                    case "1031":
                        return ResData.WebFolderDlg1031;
                    case "1033":
                        return ResData.WebFolderDlg1033;
                    case "1036":
                        return ResData.WebFolderDlg1036;
                    case "1040":
                        return ResData.WebFolderDlg1040;
                    case "1041":
                        return ResData.WebFolderDlg1041;
                    case "1042":
                        return ResData.WebFolderDlg1042;
                    case "1045":
                        return ResData.WebFolderDlg1045;
                    case "1046":
                        return ResData.WebFolderDlg1046;
                    case "1049":
                        return ResData.WebFolderDlg1049;
                    case "1055":
                        return ResData.WebFolderDlg1055;
                    case "2052":
                        return ResData.WebFolderDlg2052;
                    case "3082":
                        return ResData.WebFolderDlg3082;
                    default:
                        return ResData.WebFolderDlg0;
                }
            }
            /// <summary>
            /// Returns the splash template for the language string; matching is exact, so a value
            /// not in the 14 cases selects SplashDlg0.
            /// </summary>
            private string GetVsdSplashDialog(string language)
            {
                switch (language)
                {
                    case "1028":
                        return ResData.SplashDlg1028;
                    case "1029":
                        return ResData.SplashDlg1029;
                    case "1031":
                        return ResData.SplashDlg1031;
                    case "1033":
                        return ResData.SplashDlg1033;
                    case "1036":
                        return ResData.SplashDlg1036;
                    case "1040":
                        return ResData.SplashDlg1040;
                    case "1041":
                        return ResData.SplashDlg1041;
                    case "1042":
                        return ResData.SplashDlg1042;
                    case "1045":
                        return ResData.SplashDlg1045;
                    case "1046":
                        return ResData.SplashDlg1046;
                    case "1049":
                        return ResData.SplashDlg1049;
                    case "1055":
                        return ResData.SplashDlg1055;
                    case "2052":
                        return ResData.SplashDlg2052;
                    case "3082":
                        return ResData.SplashDlg3082;
                    default:
                        return ResData.SplashDlg0;
                }
            }
        }
    }
}
