/*
 * Adds a "Convert to WiX" command to the Visual Studio Project menu and to setup-project context
 * menus, and converts the selected setup project into a WiX project that is added to the open
 * solution. OnConnection stores the host and add-in objects, runs the evaluation check into
 * trialPeriodExpired and registers the command; QueryStatus and Exec both read those fields
 * afterwards. QueryStatus shows the command only when the single selected item resolves to a
 * .vdproj. Exec first checks the WiX installation, then gathers the GUID, path, primary output,
 * references and web/desktop kind of each top-level non-setup project into a SortedList, and hands
 * that list to VDProjToWiXConverter. OnDisconnection deletes the command when the user closes the
 * add-in or the host shuts down, so OnConnection registers it again on the next load.
 */
namespace ObroVik.Installer
{
    using System;
    using System.Collections;
    using System.Drawing;
    using System.Globalization;
    using System.IO;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;
    using System.Xml;
    using EnvDTE;
    using EnvDTE80;
    using Extensibility;
    using Microsoft.VisualStudio.CommandBars;

    [GuidAttribute("322BB8AD-A2FF-4C35-9E89-D2D68433D3FC")]
    [ProgIdAttribute("InstallerConverter.VDProjConverterAddin")]
    [ClassInterfaceAttribute(ClassInterfaceType.None)]
    [ComVisibleAttribute(true)]
    public partial class VDProjConverterAddin : IDTExtensibility2, IDTCommandTarget, IWin32Window
    {
        #region Variables
        /// <summary>
        /// The add-in object the host passes to OnConnection; AddNamedCommand2 uses it as the owner
        /// of the named command.
        /// </summary>
        private EnvDTE.AddIn _addInInstance;
        /// <summary>
        /// Host automation object, set in OnConnection and null until then. Handle checks for null
        /// so that a dialog raised before connection gets no owner window.
        /// </summary>
        private EnvDTE.DTE _applicationObject;
        /// <summary>
        /// Set once in OnConnection from ValidateLicense. When true, QueryStatus marks the command
        /// supported but not enabled, and Exec returns without doing any work. It stays false in
        /// command-line mode, because the check is skipped there.
        /// </summary>
        private bool trialPeriodExpired;
        /// <summary>
        /// WinForms timer that raises the expiry warning 5000 ms after connection. It fires only
        /// once, because its tick handler disables it before it shows the message.
        /// </summary>
        private Timer licenseTimer;
        #endregion Variables

        #region Constructor
        /// <summary>
        /// Creates the timer disabled and with no handler. OnConnection attaches the handler and
        /// starts the timer only when the evaluation has expired.
        /// </summary>
        public VDProjConverterAddin()
        {
            licenseTimer = new Timer();
            licenseTimer.Interval = 5000;
        }
        #endregion Constructor

        #region IWin32Window Members
        /// <summary>
        /// Makes the add-in usable as the owner of its message boxes by returning the host main
        /// window handle. Before OnConnection it returns IntPtr.Zero, which gives the box no owner.
        /// </summary>
        public IntPtr Handle
        {
            get
            {
                if (_applicationObject != null)
                    return _applicationObject.MainWindow.HWnd;
                return IntPtr.Zero;
            }
        }
        #endregion IWin32Window Members

        #region VSCommand
        /// <summary>
        /// Names of the command bars and popups that OnConnection looks up: the Project popup on
        /// the main menu bar, and three popups under the project and solution context menu bar.
        /// </summary>
        private const string MenuBarName = "MenuBar";
        private const string ProjectPopupName = "Project";
        private const string ProjectContextsMenuName = "Project and Solution Context Menus";
        private const string StubProjectMenuName = "Stub Project";
        private const string ProjectNodeMenuName = "Project Node";
        private const string CabProjectNodeMenuName = "Cab Project Node";
        public string CommandId
        {
            // For example, "ObroVik.Installer.VDProjConverterAddin.Command". QueryStatus and Exec
            // compare against this full name.
            get { return (this.GetType().FullName + ".Command"); }
        }
        #endregion VSCommand

        #region Timer Tick
        /// <summary>
        /// Turns the timer off before the modal box opens, so the tick does not fire again every
        /// 5000 ms while the box is waiting or afterwards.
        /// </summary>
        private void licenseTimer_Tick(object sender, EventArgs e)
        {
            licenseTimer.Enabled = false;
            MessageBox.Show(this, "Your trial period has expired. You can either purchase a license or uninstall the VDProj to WiX Converter product.",
                "VDProj to WiX Converter", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }
        #endregion Timer Tick

        #region IDTExtensibility Members
        /// <summary>
        /// The host calls this on load. In command-line mode only the two object fields are set, so
        /// no evaluation check, command or menu entry is created there.
        /// </summary>
        public void OnConnection(object application, ext_ConnectMode connectMode, object addInInst, ref Array custom)
        {
            _applicationObject = (DTE)application;
            _addInInstance = (AddIn)addInInst;
            if (connectMode != ext_ConnectMode.ext_cm_CommandLine)
            {
                // Initialize writes the trial start only once, so it must run before the check.
                // An expired trial still gets the command; QueryStatus shows it disabled.
                EvaluationChecker.Initialize(7);
                trialPeriodExpired = !EvaluationChecker.ValidateLicense();
                if (trialPeriodExpired)
                {
                    // Removing the handler before adding it keeps a single subscription even if
                    // OnConnection runs more than once on the same instance.
                    licenseTimer.Tick -= licenseTimer_Tick;
                    licenseTimer.Tick += licenseTimer_Tick;
                    licenseTimer.Enabled = true;
                }

                // OnDisconnection deletes the command, so it is created again on every start
                // unless it is still there.
                Commands2 commands = (Commands2)_applicationObject.Commands;
                // Item throws when no command of that name exists, so the empty catch below treats
                // the exception the same as "not found".
                Command command = null;
                try
                {
                    command = commands.Item(CommandId);
                }
                catch (Exception) { }
                if (command == null)
                {
                    // With the short name "Command", the command's full name matches CommandId. It
                    // starts as supported and enabled and is shown as a button with picture and
                    // text; QueryStatus then overrides its status whenever the host asks.
                    object[] contextGUIDs = new object[] { };
                    command = commands.AddNamedCommand2(_addInInstance, "Command", "Convert to WiX", "Converts the selected setup project to a WiX setup project",
                        true, 59, ref contextGUIDs, (int)vsCommandStatus.vsCommandStatusSupported + (int)vsCommandStatus.vsCommandStatusEnabled,
                        (int)vsCommandStyle.vsCommandStylePictAndText, vsCommandControlType.vsCommandControlTypeButton);
                }

                // Menu names differ between versions and languages, so each lookup may fail alone.
                CommandBars commandBars = (CommandBars)_applicationObject.CommandBars;
                try
                {
                    // Position 1 places the button at the top of the Project popup.
                    CommandBarPopup projectPopup = (CommandBarPopup)commandBars[MenuBarName].Controls[ProjectPopupName];
                    command.AddControl(projectPopup.CommandBar, 1);
                }
                catch (Exception) { }
                // Puts the same command at the top of each of the three context popups. A popup
                // that cannot be found skips only that entry.
                foreach (string menuName in new string[] { ProjectNodeMenuName, CabProjectNodeMenuName, StubProjectMenuName })
                {
                    try
                    {
                        CommandBarPopup contextPopup = (CommandBarPopup)commandBars[ProjectContextsMenuName].Controls[menuName];
                        command.AddControl(contextPopup.CommandBar, 1);
                    }
                    catch (Exception) { }
                }
            }
        }

        /// <summary>
        /// Only these two modes delete the command. Other disconnect modes leave it registered, and
        /// the Item lookup in OnConnection then reuses it instead of adding a duplicate.
        /// </summary>
        public void OnDisconnection(ext_DisconnectMode disconnectMode, ref Array custom)
        {
            if (disconnectMode == ext_DisconnectMode.ext_dm_HostShutdown
                || disconnectMode == ext_DisconnectMode.ext_dm_UserClosed)
            {
                Commands2 commands = (Commands2)_applicationObject.Commands;
                try
                {
                    Command command = commands.Item(CommandId);
                    if (command != null)
                        command.Delete();
                }
                catch (Exception) { }
            }
        }

        /// <summary>
        /// Required by IDTExtensibility2; this add-in takes no action on these three events.
        /// </summary>
        public void OnAddInsUpdate(ref Array custom)
        {
        }

        public void OnStartupComplete(ref Array custom)
        {
        }

        public void OnBeginShutdown(ref Array custom)
        {
        }
        #endregion IDTExtensibility Members

        #region Methods
        /// <summary>
        /// True when Kind equals either of the two setup-project kind GUIDs. Exec uses it to keep
        /// setup projects out of the list passed to the converter.
        /// </summary>
        private bool IsVSDeploymentProject(Project project)
        {
            if (project.Kind == "{06A35CCD-C46D-44D5-987B-CF40FF872267}" // VS .Net setup project
                || project.Kind == "{54435603-DBB4-11D2-8724-00A0C9A8B90C}") //VS deployment project
                return true;
            return false;
        }
        /// <summary>
        /// Accepts the selection in two ways. If the item has a Project, its Kind must be one of
        /// the two setup kinds. If it has none, the solution must be open, exactly one project must
        /// be active, that project must be of the solution-folder kind, and its UniqueName must
        /// resolve to an existing file with a .vdproj extension. For example, UniqueName
        /// "Setup\Setup.vdproj" with the solution at C:\Src\App.sln gives
        /// C:\Src\Setup\Setup.vdproj.
        /// </summary>
        private bool IsSupportedProject(SelectedItem item)
        {
            if (item.Project != null)
            {
                if (item.Project.Kind == "{06A35CCD-C46D-44D5-987B-CF40FF872267}" // VS .Net setup project
                   || item.Project.Kind == "{54435603-DBB4-11D2-8724-00A0C9A8B90C}") //VS deployment project
                {
                    return true;
                }
            }
            else if (_applicationObject.Solution != null && _applicationObject.Solution.IsOpen
                && _applicationObject.ActiveSolutionProjects != null)
            {
                Array act_prjs = _applicationObject.ActiveSolutionProjects as Array;
                if (act_prjs.Length == 1)
                {
                    Project project = act_prjs.GetValue(0) as Project;
                    if (project != null)
                    {
                        if (project.Kind == "{67294A52-A4F0-11D2-AA88-00C04F688DDE}") //solution folder  
                        {
                            string path = project.UniqueName;
                            // A relative UniqueName is taken as relative to the folder that holds
                            // the .sln file.
                            if (!Path.IsPathRooted(path))
                                path = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(_applicationObject.Solution.FullName), path));
                            if (File.Exists(path))
                            {
                                // The extension is compared case-insensitively, so ".VDPROJ" is
                                // accepted as well.
                                if (Path.GetExtension(path).Equals(".vdproj", StringComparison.InvariantCultureIgnoreCase))
									return true;
                            }
                        }
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Prefers FullName. When no file exists at that path, it falls back to UniqueName, made
        /// absolute against the solution folder. The fallback is not checked for existence, so
        /// callers get a path even for projects that have no file on disk.
        /// </summary>
        private string GetProjectFilePath(Project project)
        {
            string path = project.FullName;
            if (!File.Exists(path))
            {
                path = project.UniqueName;
                if (!Path.IsPathRooted(path))
                    path = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(_applicationObject.Solution.FullName), path));
            }
            return path;
        }
        /// <summary>
        /// Follows the same two routes as IsSupportedProject, but returns the .vdproj path, or an
        /// empty string when the selection is not a setup project. Neither route checks that the
        /// returned file exists; Exec checks that afterwards.
        /// </summary>
        private string GetProjectFilePath(SelectedItem item)
        {
            if (item.Project != null)
            {
                if (item.Project.Kind == "{06A35CCD-C46D-44D5-987B-CF40FF872267}" // VS .Net setup project
                   || item.Project.Kind == "{54435603-DBB4-11D2-8724-00A0C9A8B90C}") //VS deployment project
                {
                    string path = item.Project.FullName;
                    if (!File.Exists(path))
                    {
                        path = item.Project.UniqueName;
                        if (!Path.IsPathRooted(path))
                            path = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(_applicationObject.Solution.FullName), path));
                    }
                    return path;
                }
            }
            else if (_applicationObject.Solution != null && _applicationObject.Solution.IsOpen
                && _applicationObject.ActiveSolutionProjects != null)
            {
                Array act_prjs = _applicationObject.ActiveSolutionProjects as Array;
                if (act_prjs.Length == 1)
                {
                    Project project = act_prjs.GetValue(0) as Project;
                    if (project != null)
                    {
                        if (project.Kind == "{67294A52-A4F0-11D2-AA88-00C04F688DDE}") //solution folder  
                        {
                            string path = project.UniqueName;
                            if (!Path.IsPathRooted(path))
                                path = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(_applicationObject.Solution.FullName), path));
                            if (Path.GetExtension(path).Equals(".vdproj", StringComparison.InvariantCultureIgnoreCase))
                                return path;
                        }
                    }
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Loads the project file as XML. It first looks for a ProjectGuid element and returns the
        /// text of the first one, setting webProject when any WebProjectProperties element is
        /// present. If there is none, it returns the ProjectGUID attribute of the first
        /// VisualStudioProject element, and webProject stays false. Any load or read failure
        /// returns an empty string, and Exec then leaves that project out of the converter's list.
        /// </summary>
        private string GetProjectGuid(string filePath, out bool webProject)
        {
            webProject = false;
            try
            {
                XmlDocument document = new XmlDocument();
                document.Load(filePath);
                XmlNodeList guids = document.GetElementsByTagName("ProjectGuid");
                if(guids.Count > 0)
                {
                    XmlNode node = guids[0];
                    webProject = (document.GetElementsByTagName("WebProjectProperties").Count > 0);
                    // An empty ProjectGuid element has no child node, so this throws; the catch
                    // below turns that into an empty result.
                    return node.FirstChild.Value;
                }
                else 
                {
                    guids = document.GetElementsByTagName("VisualStudioProject");
                    if (guids != null && guids.Count > 0)
                    {
                        XmlNode node = guids[0];
                        XmlAttribute attribute = node.Attributes["ProjectGUID"];
                        if (attribute != null)
                            return attribute.Value;
                    }
                }
            }
            catch (Exception) { }
            return string.Empty;
        }
        #endregion Methods

        #region QueryStatus
        /// <summary>
        /// The host calls this to decide whether the menu entry is shown. It acts only when no
        /// status text is requested and the name is this add-in's command; other commands keep the
        /// status they came with.
        /// </summary>
        public void QueryStatus(string commandName, vsCommandStatusTextWanted neededText, ref vsCommandStatus status, ref object commandText)
        {
            if (neededText == vsCommandStatusTextWanted.vsCommandStatusTextWantedNone)
            {
                if (commandName == CommandId)
                {
                    // Starts out invisible and becomes supported only when exactly one item is
                    // selected and IsSupportedProject accepts it. Enabled is added only while the
                    // evaluation is still valid.
                    status = vsCommandStatus.vsCommandStatusInvisible; //set it to invisible normally 
                    if (_applicationObject.SelectedItems.Count == 1)
                    {
                        SelectedItem item = _applicationObject.SelectedItems.Item(1);
                        if(IsSupportedProject(item))
                        {
                            status = vsCommandStatus.vsCommandStatusSupported;
                            if (!trialPeriodExpired)
                                status = status | vsCommandStatus.vsCommandStatusEnabled;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Takes the integer before the first '.', or before the current culture's decimal
        /// separator if there is no '.'. For example, "10.0" gives 10. With no separator, IndexOf
        /// returns -1 and Substring throws, and a non-numeric prefix also throws; both cases return
        /// 0.
        /// </summary>
        private int GetMajorHostVersion(string hostVersion)
        {
            int ret = 0;
            try
            {
                int dotIndex = hostVersion.IndexOf( '.');
                if (dotIndex < 0)
                    dotIndex = hostVersion.IndexOf(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
                ret = Convert.ToInt32(hostVersion.Substring(0, dotIndex));
            }
            catch { }
            return ret;
        }
        #endregion QueryStatus

        #region Exec
        /// <summary>
        /// Gives "Debug" when the active configuration has no platform name, and "Debug|Win32" when
        /// it does. GetPrimaryOutput matches configuration names against this string.
        /// </summary>
        private string GetProjectConfigurationName(Project proj)
        {
            if (string.IsNullOrEmpty(proj.ConfigurationManager.ActiveConfiguration.PlatformName))
                return proj.ConfigurationManager.ActiveConfiguration.ConfigurationName;
            else
                return proj.ConfigurationManager.ActiveConfiguration.ConfigurationName + "|" + proj.ConfigurationManager.ActiveConfiguration.PlatformName;
        }

        /// <summary>
        /// Streams the project file forward with XmlTextReader. Each PropertyGroup element clears
        /// the load flag, and sets it again when its Condition attribute contains the configuration
        /// name case-insensitively at an index greater than 0. The first non-empty OutputPath
        /// element met while the flag is set is returned as text. A read error or no match returns
        /// an empty string, and the finally block closes the reader in every case.
        /// </summary>
        private string GetChromeOutputPath(string fullPath, string configuration)
        {
			bool load = false;
			XmlTextReader xmlReader = null;
			try
			{
                xmlReader = new XmlTextReader(fullPath); 
				// MoveToContent moves past the declaration to the root element, and Read then
				// steps to the root's first child before the loop starts.
				xmlReader.MoveToContent(); 
				xmlReader.Read();

				while(!xmlReader.EOF) 
				{
					xmlReader.Read(); 
					xmlReader.MoveToContent(); 

					if(xmlReader.NodeType == XmlNodeType.Element) 
					{
						if (xmlReader.Name.Equals("PropertyGroup", StringComparison.InvariantCultureIgnoreCase))
						{
							load = false;
                            if (xmlReader.HasAttributes)
                            {
                                string condition = xmlReader.GetAttribute("Condition");
                                if (condition != null && condition.IndexOf(configuration, StringComparison.InvariantCultureIgnoreCase) > 0)
                                    load = true;
							}
						}
						else if (load)
						{
							if (xmlReader.Name.Equals("OutputPath", StringComparison.InvariantCultureIgnoreCase) && !xmlReader.IsEmptyElement)
							{
                                return xmlReader.ReadElementString();
							}
						}
					}
				} 
			}
			catch
			{
			}
			finally
			{
				if(xmlReader != null)
					xmlReader.Close(); 
			}
        	return string.Empty;
        }
        /// <summary>
        /// Works out the absolute path of a project's build output by choosing a branch from
        /// project.Kind. Any kind not listed falls to default and returns an empty string.
        /// </summary>
        private string GetPrimaryOutput(Project project)
        {
            string output = string.Empty;

            string relativePath = string.Empty, assemblyName = string.Empty;

            switch (project.Kind)
            {
                // These three kinds build the path from the FullPath and OutputFileName project
                // properties and the active configuration's OutputPath. For example, "C:\Src\Lib\"
                // + "bin\Debug\" + "Lib.dll" gives C:\Src\Lib\bin\Debug\Lib.dll. A rooted
                // OutputPath is used as it stands, and an empty one puts the file directly in the
                // project folder.
                case "{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}":
                case "{F184B08F-C81C-45F6-A57F-5ABD9991F28F}":
                case "{E6FDF86B-F3D1-11D4-8576-0002A516ECE8}":
                    EnvDTE.Property property = null;
                    string fullPath = string.Empty;
                    string outputFileName = string.Empty;
                    for (int i = 1; i <= project.Properties.Count; i++)
                    {
                        property = project.Properties.Item(i);
                        if (!string.IsNullOrEmpty(property.Name))
                        {
                            if (property.Name.Equals("FullPath", StringComparison.InvariantCultureIgnoreCase))
                                fullPath = (string)property.Value;
                            else if (property.Name.Equals("OutputFileName", StringComparison.InvariantCultureIgnoreCase))
                                outputFileName = (string)property.Value;
                        }
                    }

                    EnvDTE.Configuration configuration = project.ConfigurationManager.ActiveConfiguration;
                    relativePath = System.Convert.ToString(configuration.Properties.Item("OutputPath").Value);
					if(!string.IsNullOrEmpty(relativePath))
					{
                        if (Path.IsPathRooted(relativePath))
                            output = Path.Combine(relativePath, outputFileName);
                        else
                        {
                            output = Path.GetFullPath(Path.Combine(fullPath, relativePath));
                            output = Path.Combine(output, outputFileName);
                        }
					}
					else
					{
						output = Path.Combine(fullPath, outputFileName);
					}
                    break;

                // This kind is read late-bound through project.Object: it walks the Configurations
                // collection by its 1-based Item index and takes PrimaryOutput from the first
                // configuration whose Name contains the active configuration name. If no
                // configuration matches, output stays empty.
                case "{8BC9CEB8-8B4A-11D0-8D11-00A0C91BC942}":

                    object objProj = project.Object;
                    object objConfigs = objProj.GetType().InvokeMember("Configurations", System.Reflection.BindingFlags.GetProperty, null, objProj, null);
                    int cnt = Convert.ToInt32(objConfigs.GetType().InvokeMember("Count", System.Reflection.BindingFlags.GetProperty, null, objConfigs, null));
                    string name, configName = GetProjectConfigurationName(project);
                    object configItem;
                    for (int i = 1; i <= cnt; i++)
					{
						configItem = objConfigs.GetType().InvokeMember("Item", BindingFlags.InvokeMethod, null, objConfigs, new object[] { i });
						name = Convert.ToString(configItem.GetType().InvokeMember("Name", System.Reflection.BindingFlags.GetProperty, null, configItem, null));
                        if (name.IndexOf(configName, StringComparison.InvariantCultureIgnoreCase) >= 0)
                        {
                            output = Convert.ToString(configItem.GetType().InvokeMember("PrimaryOutput", System.Reflection.BindingFlags.GetProperty, null, configItem, null));
                            break;
                        }
                    }
                    break;
                // Saves everything first, so that GetChromeOutputPath, which reads the project
                // file from disk, sees the current settings. If ActiveConfiguration throws, the
                // solution build configuration name is used to pick the PropertyGroup instead.
                case "{656346D9-4656-40DA-A068-22D5425D4639}":
                    SaveSolution(project);
                    property = null;
                    fullPath = string.Empty;
                    assemblyName = string.Empty;
                    for (int i = 1; i <= project.Properties.Count; i++)
                    {
                        property = project.Properties.Item(i);
                        if (!string.IsNullOrEmpty(property.Name))
                        {
                            if (property.Name.Equals("FullPath", StringComparison.InvariantCultureIgnoreCase))
                                fullPath = (string)property.Value;
                            else if (property.Name.Equals("AssemblyName", StringComparison.InvariantCultureIgnoreCase))
                                assemblyName = (string)property.Value;
                        }
                    }

                    EnvDTE.Configuration activeConfig = null;
                    try
                    {
                        activeConfig = project.ConfigurationManager.ActiveConfiguration;
                    }
                    catch { }
                    string chromeOutputPath = string.Empty;
                    if (activeConfig == null)
                        chromeOutputPath = GetChromeOutputPath(project.FullName, project.DTE.Solution.SolutionBuild.ActiveConfiguration.Name);
                    else
                        chromeOutputPath = GetChromeOutputPath(project.FullName, activeConfig.ConfigurationName);
                    if (chromeOutputPath != string.Empty)
                    {
                        // The output is AssemblyName followed by ".dll". For example,
                        // "Company.Lib" becomes "Company.Lib.dll".
                        if (Path.IsPathRooted(chromeOutputPath))
                            output = Path.Combine(chromeOutputPath, assemblyName + ".dll");
                        else
                        {
                            output = Path.GetFullPath(Path.Combine(fullPath, chromeOutputPath));
                            output = Path.Combine(output, assemblyName + ".dll");
                        }
                    }
                    else 
                    {
                        // When no OutputPath is found, the result is the project folder joined
                        // with AssemblyName, with no extension appended.
                        output = Path.Combine(fullPath, assemblyName);
                    }
                    break;
                default:
                    break;
            }

            return output;
        }
        /// <summary>
        /// Runs File.SaveAll only when the command can be found and reports IsAvailable. A failed
        /// lookup is ignored and nothing is saved.
        /// </summary>
        private void SaveSolution(Project project)
        {
            Command cmd = null;
            try
            {
                cmd = project.DTE.Commands.Item("File.SaveAll");
            }
            catch{}
            if(cmd != null && cmd.IsAvailable)
                project.DTE.ExecuteCommand("File.SaveAll", "");
        }
        #endregion Exec

        #region Showdialog
        /// <summary>
        /// These shorter overloads fill in defaults (centered on screen, no application icon, Ok as
        /// the default button) and forward to the full overload.
        /// </summary>
        private static string Showdialog(IWin32Window parent, string text, string caption,
            MessageBoxExButtons buttons, MessageBoxExIcon icon)
        {
            return Showdialog(parent, FormStartPosition.CenterScreen, null, false, text, caption,
               buttons, icon, MessageBoxExButtons.Ok);
        }
        private static string Showdialog(IWin32Window parent, FormStartPosition startPosition, string text, string caption,
            MessageBoxExButtons buttons, MessageBoxExIcon icon)
        {
            return Showdialog(parent, startPosition, null, false, text, caption,
               buttons, icon, MessageBoxExButtons.Ok);
        }
        private static string Showdialog(IWin32Window parent, string text, string caption,
            MessageBoxExButtons buttons, MessageBoxExIcon icon, MessageBoxExButtons defaultButton)
        {
            return Showdialog(parent, FormStartPosition.CenterScreen, null, false, text, caption,
                 buttons, icon, defaultButton);
        }
        private static string Showdialog(IWin32Window parent, Icon appIcon, bool showAppIcon, string text,
            string caption, MessageBoxExButtons buttons, MessageBoxExIcon icon)
        {
            return Showdialog(parent, FormStartPosition.CenterScreen, appIcon, showAppIcon, text, caption,
               buttons, icon, MessageBoxExButtons.Ok);
        }
        /// <summary>
        /// Creates a MessageBoxEx under a fixed name, adds buttons for the first flag combination
        /// that matches, shows it and returns the text result of Show. Combinations are checked in
        /// this order: Abort/Retry/Ignore, Ok/Cancel, Retry/Cancel, Yes/No without Cancel, and
        /// Yes/No/Cancel. Anything else gets Ok plus each other flag that is set.
        /// </summary>
        private static string Showdialog(IWin32Window parent, FormStartPosition startPosition, Icon appIcon, bool showAppIcon, string text,
            string caption, MessageBoxExButtons buttons, MessageBoxExIcon icon, MessageBoxExButtons defaultButton)
        {
            MessageBoxEx messageBoxEx = null;
            string ret = string.Empty;
            try
            {
                messageBoxEx = MessageBoxExManager.CreateMessageBox("VDProj to WiX Converter");
                messageBoxEx.Caption = caption;
                messageBoxEx.Font = SystemFonts.MessageBoxFont;
                if (appIcon != null)
                    messageBoxEx.AppIcon = appIcon;
                messageBoxEx.ShowAppIcon = showAppIcon;
                messageBoxEx.StartPosition = startPosition;
                if ((buttons & MessageBoxExButtons.Abort) == MessageBoxExButtons.Abort 
                    && (buttons & MessageBoxExButtons.Retry) == MessageBoxExButtons.Retry
                    && (buttons & MessageBoxExButtons.Ignore) == MessageBoxExButtons.Ignore)
                {
                    // Ok is not one of this group's buttons, so a default of Ok, the value the
                    // short overloads pass, makes the first button the default. The Retry/Cancel
                    // and both Yes/No groups follow the same rule. For example, Yes|No with
                    // default Ok gives Yes as default and No as the custom cancel button.
                    if (defaultButton == MessageBoxExButtons.Ok)
                        messageBoxEx.AddButton(MessageBoxExButtons.Abort, true);
                    else
                        messageBoxEx.AddButton(MessageBoxExButtons.Abort, defaultButton == MessageBoxExButtons.Abort);
                    messageBoxEx.AddButton(MessageBoxExButtons.Retry, defaultButton == MessageBoxExButtons.Retry);
                    // The last button of each fixed group (Ignore, Cancel or No) is registered as
                    // the form's CustomCancelButton; the catch-all group registers none.
                    messageBoxEx.NativeForm.CustomCancelButton = messageBoxEx.AddButton(MessageBoxExButtons.Ignore,
                                                                                   defaultButton == MessageBoxExButtons.Ignore);
                }
                else if ((buttons & MessageBoxExButtons.Ok) == MessageBoxExButtons.Ok && (buttons & MessageBoxExButtons.Cancel) == MessageBoxExButtons.Cancel)
                {
                    messageBoxEx.AddButton(MessageBoxExButtons.Ok, defaultButton == MessageBoxExButtons.Ok);
                    messageBoxEx.NativeForm.CustomCancelButton = messageBoxEx.AddButton(MessageBoxExButtons.Cancel,
                                                                                   defaultButton == MessageBoxExButtons.Cancel);
                }
                else if ((buttons & MessageBoxExButtons.Retry) == MessageBoxExButtons.Retry && 
                    (buttons & MessageBoxExButtons.Cancel) == MessageBoxExButtons.Cancel)
                {
                    if (defaultButton == MessageBoxExButtons.Ok)
                        messageBoxEx.AddButton(MessageBoxExButtons.Retry, true);
                    else
                        messageBoxEx.AddButton(MessageBoxExButtons.Retry, defaultButton == MessageBoxExButtons.Retry);
                    messageBoxEx.NativeForm.CustomCancelButton = messageBoxEx.AddButton(MessageBoxExButtons.Cancel,
                                                                                   defaultButton == MessageBoxExButtons.Cancel);
                }
                else if ((buttons & MessageBoxExButtons.Yes) == MessageBoxExButtons.Yes && 
                    (buttons & MessageBoxExButtons.No) == MessageBoxExButtons.No && (buttons & MessageBoxExButtons.Cancel) != MessageBoxExButtons.Cancel)
                {
                    if (defaultButton == MessageBoxExButtons.Ok)
                        messageBoxEx.AddButton(MessageBoxExButtons.Yes, true);
                    else
                        messageBoxEx.AddButton(MessageBoxExButtons.Yes, defaultButton == MessageBoxExButtons.Yes);
                    messageBoxEx.NativeForm.CustomCancelButton = messageBoxEx.AddButton(MessageBoxExButtons.No,
                                                                                   defaultButton == MessageBoxExButtons.No);
                }
                else if ((buttons & MessageBoxExButtons.Yes) == MessageBoxExButtons.Yes && 
                    (buttons & MessageBoxExButtons.No) == MessageBoxExButtons.No && (buttons & MessageBoxExButtons.Cancel) == MessageBoxExButtons.Cancel)
                {
                    if (defaultButton == MessageBoxExButtons.Ok)
                        messageBoxEx.AddButton(MessageBoxExButtons.Yes, true);
                    else
                        messageBoxEx.AddButton(MessageBoxExButtons.Yes, defaultButton == MessageBoxExButtons.Yes);
                    messageBoxEx.AddButton(MessageBoxExButtons.No, defaultButton == MessageBoxExButtons.No);
                    messageBoxEx.NativeForm.CustomCancelButton = messageBoxEx.AddButton(MessageBoxExButtons.Cancel,
                                                                                   defaultButton == MessageBoxExButtons.Cancel);
                }
                else
                {
                    messageBoxEx.AddButton(MessageBoxExButtons.Ok, defaultButton == MessageBoxExButtons.Ok);
                    if ((buttons & MessageBoxExButtons.Cancel) == MessageBoxExButtons.Cancel)
                        messageBoxEx.AddButton(MessageBoxExButtons.Cancel, defaultButton == MessageBoxExButtons.Cancel);
                    if ((buttons & MessageBoxExButtons.Abort) == MessageBoxExButtons.Abort)
                        messageBoxEx.AddButton(MessageBoxExButtons.Abort, defaultButton == MessageBoxExButtons.Abort);
                    if ((buttons & MessageBoxExButtons.Retry) == MessageBoxExButtons.Retry)
                        messageBoxEx.AddButton(MessageBoxExButtons.Retry, defaultButton == MessageBoxExButtons.Retry);
                    if ((buttons & MessageBoxExButtons.Ignore) == MessageBoxExButtons.Ignore)
                        messageBoxEx.AddButton(MessageBoxExButtons.Ignore, defaultButton == MessageBoxExButtons.Ignore);
                    if ((buttons & MessageBoxExButtons.Yes) == MessageBoxExButtons.Yes)
                        messageBoxEx.AddButton(MessageBoxExButtons.Yes, defaultButton == MessageBoxExButtons.Yes);
                    if ((buttons & MessageBoxExButtons.No) == MessageBoxExButtons.No)
                        messageBoxEx.AddButton(MessageBoxExButtons.No, defaultButton == MessageBoxExButtons.No);
                }
                messageBoxEx.Icon = icon;
                messageBoxEx.Text = text;
                ret = messageBoxEx.Show(parent);
            }
            finally
            {
                // Deletes the box under the same name it was created with, and only if creation
                // succeeded, so an exception from Show still removes it.
                if (messageBoxEx != null)
                {
                    MessageBoxExManager.DeleteMessageBox("VDProj to WiX Converter");
                }
            }
            return ret;
        }
        #endregion Showdialog

        #region Exec
        /// <summary>
        /// Sets handled to true for this add-in's command even when it returns early because the
        /// evaluation expired, a check failed or the selection does not resolve. Any exception
        /// inside the try ends in an error message box instead of reaching the host.
        /// </summary>
        public void Exec(string commandName, vsCommandExecOption executeOption, ref object varIn, ref object varOut, ref bool handled)
        {
            handled = false;
            if (executeOption == vsCommandExecOption.vsCommandExecOptionDoDefault)
            {
                if (commandName == CommandId)
                {
                    handled = true;
                    if (trialPeriodExpired)
                        return;
                    if (_applicationObject.SelectedItems.Count == 1)
                    {
                        try
                        {
                            // The major version from the host's Version string is used both to
                            // check the WiX Visual Studio package and by the converter.
                            int major = GetMajorHostVersion(_applicationObject.Version);
                            if (!WixFiles.IsWixInstalled || !WixFiles.IsWixVSPackageInstalled(major))
                            {
                                Showdialog(this, "Windows Installer Xml (WiX) is not installed.\r\nYou can download it here: http://wix.codeplex.com/", "VDProj to WiX Converter",
                                    MessageBoxExButtons.Ok, MessageBoxExIcon.Error);
                                return;
                            }
                            if (!WixFiles.IsWixSupportedVersion)
                            {
                                Showdialog(this, "Windows Installer Xml (WiX) version " + 3.ToString() + "." + 6.ToString()
                                + " and higher is supported.\r\nYou can download the latest version here: http://wix.codeplex.com/", "VDProj to WiX Converter",
                                    MessageBoxExButtons.Ok, MessageBoxExIcon.Error);
                                return;
                            }
                            if (!WixFiles.CheckForXsd())
                            {
                                Showdialog(this, "Cannot find 'wix.xsd'. Please reinstall Windows Installer Xml (WiX).\r\nYou can download the latest version of WiX here: http://wix.codeplex.com/", "VDProj to WiX Converter",
                                    MessageBoxExButtons.Ok, MessageBoxExIcon.Error);
                                return;
                            }

                            SelectedItem item = _applicationObject.SelectedItems.Item(1);
                            // An empty or missing path ends the command without any message.
                            string path = GetProjectFilePath(item);
                            if (!string.IsNullOrEmpty(path) && File.Exists(path))
                            {
                                // The static flag limits this notice to once per process, even
                                // across add-in instances.
                                if (!TrialPopup.IsTrialPopupShown)
                                {
                                    TrialPopup.IsTrialPopupShown = true;
                                    MessageBox.Show(this, "You are using a 7-day trial version of VDProj to WiX Converter.\r\nThis version is for evaluation purposes only.",
                                        "VDProj to WiX Converter", MessageBoxButtons.OK, MessageBoxIcon.Information);
                                }
                                string projectName = string.Empty, projPath = string.Empty, projOutput = string.Empty;
                                SortedList prjPathList = new SortedList();
                                Solution solution = _applicationObject.Solution;
                                // For example, "Setup.vdproj" gives "Setup_wix". The converter
                                // uses this name, and the loop below uses it to find an existing
                                // project with the same name.
                                string outputName = Path.GetFileNameWithoutExtension(path) +"_wix";
                                // Solution.Projects is a 1-based collection that only lists
                                // top-level entries.
                                for (int i = 1; i <= solution.Projects.Count; i++)
                                {
                                    projPath = string.Empty;
                                    projOutput = string.Empty;
                                    Project project = solution.Projects.Item(i);
                                    // If reading the name, path or output throws, the values set
                                    // before the failure are kept. An empty path skips the project
                                    // completely, including the name-clash check below.
                                    try
                                    {
                                        projectName = project.Name;
                                        projPath = GetProjectFilePath(project);
                                        projOutput = GetPrimaryOutput(project);
                                    }
                                    catch (Exception) { }
                                    if (!string.IsNullOrEmpty(projPath))
                                    {
										// Setup projects are left out of the converter's list, but
										// they still go through the name-clash check below.
										if(!IsVSDeploymentProject(project))
										{
											// Collects, through late binding, the Path of each
											// item in the project's References collection.
											// Relative paths are resolved against the project
											// file's folder, and only files that exist are kept,
											// joined by CRLF. A failure on one reference skips
											// only that reference.
											string references = string.Empty;
											try
											{
												object objProj = project.Object;
												object objRefs = objProj.GetType().InvokeMember("References", BindingFlags.GetProperty, null, objProj, null);
												if (objRefs != null)
												{
													object objRef = null;
													System.Collections.IEnumerator tmpEnum = objRefs.GetType().InvokeMember("GetEnumerator", BindingFlags.InvokeMethod, null, objRefs, null) as System.Collections.IEnumerator;
													while (tmpEnum.MoveNext())
													{
														objRef = tmpEnum.Current;
														if (objRef != null)
														{
															try
															{
																string fn = (string)objRef.GetType().InvokeMember("Path", BindingFlags.GetProperty, null, objRef, null);
																if (!string.IsNullOrEmpty(fn))
																{
																	if (!Path.IsPathRooted(fn))
																		fn = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(projPath), fn));
																	if (File.Exists(fn))
																	{
																		if (!string.IsNullOrEmpty(references))
																			references += "\r\n";
																		references += fn;
																	}
																}
															}
															catch (Exception)
															{ }
														}
													}
												}
											}
											catch (Exception)
											{ }
											// The entry is keyed by project GUID, so a later
											// project with the same GUID overwrites an earlier
											// one. The value is "name;path;output;references;web"
											// or "...;desktop", and projects without a readable
											// GUID are dropped.
											string guid = GetProjectGuid(projPath, out bool webProject);
											if (!string.IsNullOrEmpty(guid))
												prjPathList[guid] = projectName + ";" + projPath + ";" + projOutput + ";" + references + ";" + (webProject ? "web" : "desktop");
										}
                                        // Compares the file name of UniqueName, without its
                                        // extension, with the target name, case-insensitively.
                                        // Answering No cancels the whole command before anything
                                        // is converted.
                                        if (Path.GetFileNameWithoutExtension(project.UniqueName).Equals(outputName, StringComparison.InvariantCultureIgnoreCase))
                                        {
                                            if (MessageBox.Show(this, "The solution already contains a setup project with the '"+ outputName +"' name. Do you want to replace it?",
                                                "VDProj to WiX Converter", MessageBoxButtons.YesNo, MessageBoxIcon.Information) == DialogResult.No)
                                                return;
                                            // The project is removed while the loop is still
                                            // running, so the next project moves to index i and
                                            // is read on the next pass.
                                            solution.Remove(project);
                                            i--;
                                        }
                                    }
                                }
                                // The converter is disposed after use. Convert returns the path of
                                // the generated project, which is added only if that file exists.
                                using (VDProjToWiXConverter converter = new VDProjToWiXConverter(path, outputName, prjPathList, major))
                                {
                                    string wixPath = converter.Convert();
                                    if (!string.IsNullOrEmpty(wixPath) && File.Exists(wixPath))
                                    {
                                        // Passing false to AddFromFile adds the project to the
                                        // current solution instead of opening a new one. The
                                        // success message appears only when the add returns a
                                        // project.
                                        if (solution.AddFromFile(wixPath, false) != null)
                                            MessageBox.Show(this, "The Visual Studio setup project has been converted successfully.\r\nA new WiX setup project was added to the current solution.",
                                                "VDProj to WiX Converter", MessageBoxButtons.OK, MessageBoxIcon.Information);
                                    }
                                }
                            }
                        }
                        catch(Exception ex)
                        {
                            // Shows the exception message from any failing step, including a WiX
                            // check or the conversion, in an error box.
                            MessageBox.Show(this,  ex.Message, "VDProj to WiX Converter", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                    }
                }
            }
        }
        #endregion Exec

        #region TrialPopup
        /// <summary>
        /// Holds the process-wide flag that Exec sets after it first shows the evaluation notice.
        /// </summary>
        internal class TrialPopup
        {
            public static bool IsTrialPopupShown = false;
        }
        #endregion TrialPopup
    }
}
