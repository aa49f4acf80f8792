// Stands in for Visual Studio hosting an add-in: reads the .AddIn file, loads the add-in, connects it
// to a main window that lists the opened solution's projects, shows its command in the Project
// menu and the project context menu as QueryStatus answers, runs Exec on a click, and disconnects
// the add-in when the window closes.
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using EnvDTE;
using Extensibility;

namespace ObroVik.Installer.VSHost
{
    public class HostForm : Form
    {
        public readonly HostDte Dte = new HostDte();
        public readonly HostCommands Commands = new HostCommands();
        public readonly HostBar CommandBars = new HostBar(string.Empty);
        public readonly Items SelectedItems = new Items(typeof(SelectedItems));
        public readonly ListBox ProjectList = new ListBox();
        public readonly ToolStripMenuItem ProjectMenu = new ToolStripMenuItem("&Project");
        private HostSolution _solution;
        private readonly string _solutionFile;
        private readonly IDTExtensibility2 _addIn;
        private readonly Served _addInInstance;

        public HostForm(string addInFile, string solutionFile)
        {
            _solutionFile = Path.GetFullPath(solutionFile);
            XmlDocument registration = new XmlDocument();
            registration.Load(addInFile);
            XmlNamespaceManager ns = new XmlNamespaceManager(registration.NameTable);
            ns.AddNamespace("a", "http://schemas.microsoft.com/AutomationExtensibility");
            string assemblyFile = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(addInFile)), registration.SelectSingleNode("//a:Addin/a:Assembly", ns).InnerText);
            string className = registration.SelectSingleNode("//a:Addin/a:FullClassName", ns).InnerText;
            _addIn = (IDTExtensibility2)Assembly.LoadFrom(assemblyFile).CreateInstance(className);
            _addInInstance = new Served(typeof(AddIn)).Set("ProgID", className);

            Text = "Visual Studio (stand-in)";
            Commands.List.Add(new HostCommand(Commands, "File.SaveAll", "Save All"));
            CommandBars.Add("MenuBar").Add("Project");
            HostBar contextMenus = CommandBars.Add("Project and Solution Context Menus");
            foreach (string name in new string[] { "Project", "Project Node", "Cab Project Node", "Stub Project" })
                contextMenus.Add(name);
            Dte.Set("Commands", Commands).Set("CommandBars", CommandBars).Set("SelectedItems", SelectedItems);

            ProjectList.Dock = DockStyle.Fill;
            ProjectList.SelectionMode = SelectionMode.MultiExtended;
            ProjectList.ContextMenuStrip = new ContextMenuStrip();
            ProjectList.ContextMenuStrip.Opening += delegate(object sender, CancelEventArgs e)
            {
                // A setup project's node has its own context menu; the others share "Project".
                bool setup = SelectedItems.Count > 0 && (string)((Served)SelectedItems.List[0].Get("Project")).Get("Kind") == HostSolution.SetupKind;
                FillMenu(ProjectList.ContextMenuStrip.Items, contextMenus[setup ? "Project Node" : "Project"]);
                // Only commands the add-in placed on the bar appear, so the menu is cancelled when
                // none is available, whereas Visual Studio's context menus also carry their own
                // entries.
                e.Cancel = !ProjectList.ContextMenuStrip.Items.Cast<ToolStripItem>().Any(item => item.Available);
            };
            ProjectList.MouseDown += delegate(object sender, MouseEventArgs e)
            {
                int index = ProjectList.IndexFromPoint(e.Location);
                if (e.Button == MouseButtons.Right && index >= 0 && !ProjectList.GetSelected(index))
                {
                    ProjectList.ClearSelected();
                    ProjectList.SetSelected(index, true);
                }
            };
            ProjectList.SelectedIndexChanged += delegate { ListSelection(); };
            ProjectMenu.DropDownItems.Add(new ToolStripMenuItem());
            ProjectMenu.DropDownOpening += delegate { FillMenu(ProjectMenu.DropDownItems, CommandBars["MenuBar"]["Project"]); };
            MenuStrip menuStrip = new MenuStrip();
            menuStrip.Items.Add(ProjectMenu);
            Controls.Add(ProjectList);
            Controls.Add(menuStrip);
            MainMenuStrip = menuStrip;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            Dte.Set("MainWindow", new Served(typeof(Window)).Set("HWnd", Handle));
            Array custom = new object[0];
            // No solution is set on Dte yet, so reading DTE.Solution during OnConnection throws
            // NotImplementedException here, while Visual Studio gives an empty solution.
            _addIn.OnConnection(Dte.Wrap(), ext_ConnectMode.ext_cm_Startup, _addInInstance.Wrap(), ref custom);
            _addIn.OnStartupComplete(ref custom);

            _solution = new HostSolution(Dte, _solutionFile);
            _solution.Changed += delegate { ListProjects(); };
            Dte.Set("Solution", _solution);
            ListProjects();
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            Array custom = new object[0];
            _addIn.OnBeginShutdown(ref custom);
            _addIn.OnDisconnection(ext_DisconnectMode.ext_dm_HostShutdown, ref custom);
            base.OnFormClosed(e);
        }

        private void ListProjects()
        {
            ProjectList.Items.Clear();
            foreach (Served project in _solution.Projects.List)
                ProjectList.Items.Add(project);
            ListSelection();
        }

        private void ListSelection()
        {
            SelectedItems.List.Clear();
            foreach (Served project in ProjectList.SelectedItems)
                SelectedItems.List.Add(new Served(typeof(SelectedItem)).Set("Project", project));
        }

        // Shows each command placed on the bar as the add-in's QueryStatus answers; a click runs Exec.
        private void FillMenu(ToolStripItemCollection items, HostBar bar)
        {
            items.Clear();
            foreach (HostCommand command in bar.Placed)
            {
                string name = (string)command.Get("Name");
                vsCommandStatus status = vsCommandStatus.vsCommandStatusUnsupported;
                object text = null;
                ((IDTCommandTarget)_addIn).QueryStatus(name, vsCommandStatusTextWanted.vsCommandStatusTextWantedNone, ref status, ref text);
                ToolStripItem item = items.Add((string)command.Get("LocalizedName"));
                item.Available = !command.IsDeleted && (status & vsCommandStatus.vsCommandStatusSupported) != 0
                    && (status & vsCommandStatus.vsCommandStatusInvisible) == 0;
                item.Enabled = (status & vsCommandStatus.vsCommandStatusEnabled) != 0;
                item.Click += delegate
                {
                    object varIn = null, varOut = null;
                    bool handled = false;
                    ((IDTCommandTarget)_addIn).Exec(name, vsCommandExecOption.vsCommandExecOptionDoDefault, ref varIn, ref varOut, ref handled);
                };
            }
        }

        [STAThread]
        private static void Main(string[] args)
        {
            WixSetup.Run();
            Application.EnableVisualStyles();
            Application.Run(new HostForm(args[0], args[1]));
        }
    }
}
