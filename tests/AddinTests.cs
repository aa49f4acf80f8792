using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using Microsoft.Win32;
using ObroVik.Installer.VSHost;
using Xunit;

// The tests share WinForms, the process environment (WIX) and the registry.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ObroVik.Installer.Tests
{
    /// <summary>
    /// Runs the add-in in the Visual Studio stand-in on a copy of tests/data/addin. A timer on the
    /// test's thread records every dialog that opens and clicks its first button, so no test waits
    /// on a modal box.
    /// </summary>
    public class AddinTests
    {
        private const string CommandId = "ObroVik.Installer.VDProjConverterAddin.Command";
        private const string TrialKey = @"SOFTWARE\Add-in Express\ADX Converter 1 Trial\";
        /// <summary>
        /// Each dismissed dialog as its form type name, a colon, a space and its text, in the order
        /// closed; xUnit creates a new instance per test, so it starts empty.
        /// </summary>
        private readonly List<string> _dialogs = new List<string>();
        private string _dir;

        private void WithHost(Action<HostForm> test, string solution = "Sample.sln")
        {
            WixSetup.Run();
            // A fresh folder per run, named by a GUID, so runs don't share files; it is deleted in
            // the finally below.
            _dir = Path.Combine(Path.GetTempPath(), "addin-" + Guid.NewGuid().ToString("N"));
            Conversion.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "addin"), _dir);
            using (Timer closer = new Timer())
            using (HostForm host = new HostForm(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "VDProjConverterAddin.AddIn"), Path.Combine(_dir, solution)))
            {
                closer.Interval = 100;
                // WinForms timers tick on this thread, also inside a modal ShowDialog loop, so
                // dialogs opened during a click still get closed.
                closer.Tick += delegate { CloseDialogs(host); };
                closer.Start();
                // Show raises Load at once, so the add-in is connected and the solution listed
                // before the test body runs.
                host.Show();
                try
                {
                    test(host);
                }
                finally
                {
                    // A test may have closed the host already, and Close disposes a shown
                    // non-modal form, so it is not closed twice.
                    if (!host.IsDisposed)
                        host.Close();
                    Directory.Delete(_dir, true);
                }
            }
        }

        private void CloseDialogs(HostForm host)
        {
            // ToArray takes a snapshot, since each click closes a form and changes
            // Application.OpenForms.
            foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f != host && f.Visible).ToArray())
            {
                // Mono's MessageBox draws its text; MessageBoxEx shows it in a Label.
                FieldInfo text = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                _dialogs.Add(form.GetType().Name + ": " + (text != null ? text.GetValue(form) : string.Join(" ", form.Controls.OfType<Label>().Select(l => l.Text))));
                form.Controls.OfType<Button>().First().PerformClick();
            }
        }

        private static ToolStripItem ProjectMenuItem(HostForm host, params string[] selected)
        {
            host.ProjectList.ClearSelected();
            foreach (string name in selected)
                host.ProjectList.SetSelected(host.ProjectList.FindStringExact(name), true);
            // Opening raises DropDownOpening, which rebuilds the items from QueryStatus for the
            // current selection; item 0 is the first command placed on the MenuBar's Project bar.
            host.ProjectMenu.ShowDropDown();
            host.ProjectMenu.HideDropDown();
            return host.ProjectMenu.DropDownItems[0];
        }

        [Fact]
        public void Connect_CreatesCommandInProjectMenuAndContextMenus()
        {
            WithHost(host =>
            {
                Served command = host.Commands.List.Single(c => (string)c.Get("Name") == CommandId);
                HostBar contextMenus = host.CommandBars["Project and Solution Context Menus"];
                foreach (HostBar bar in new HostBar[] { host.CommandBars["MenuBar"]["Project"], contextMenus["Project Node"], contextMenus["Cab Project Node"], contextMenus["Stub Project"] })
                    Assert.Contains(command, bar.Placed);
            });
        }

        [Fact]
        public void QueryStatus_ShowsCommandOnlyForOneSetupProject()
        {
            WithHost(host =>
            {
                // Only Setup selected alone shows the command enabled; App, alone or with Setup,
                // hides it.
                ToolStripItem item = ProjectMenuItem(host, "Setup");
                Assert.True(item.Available && item.Enabled);
                Assert.False(ProjectMenuItem(host, "App").Available);
                Assert.False(ProjectMenuItem(host, "App", "Setup").Available);
            });
        }

        [Fact]
        public void QueryStatus_ExpiredTrialDisablesCommandAndWarns()
        {
            object saved;
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(TrialKey))
            {
                saved = key.GetValue("ProductID");
                DateTime start = DateTime.Now.AddDays(-8);
                // A start eight days back, as day/month/year without leading zeros after the
                // value's prefix, stored as UTF-16 bytes; the test expects that to count as
                // expired.
                key.SetValue("ProductID", Encoding.Unicode.GetBytes("0x7;" + start.Day + "/" + start.Month + "/" + start.Year));
            }
            try
            {
                WithHost(host =>
                {
                    ToolStripItem item = ProjectMenuItem(host, "Setup");
                    Assert.True(item.Available);
                    Assert.False(item.Enabled);
                    Stopwatch watch = Stopwatch.StartNew();
                    // Pumps messages for up to 15 seconds so the timer can tick and record the
                    // warning; Assert.Single then fails on none or several.
                    while (_dialogs.Count == 0 && watch.Elapsed.TotalSeconds < 15)
                    {
                        Application.DoEvents();
                        System.Threading.Thread.Sleep(20);
                    }
                    Assert.Contains("trial period has expired", Assert.Single(_dialogs));
                });
            }
            finally
            {
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(TrialKey))
                {
                    if (saved == null)
                        key.DeleteValue("ProductID");
                    else
                        key.SetValue("ProductID", saved, RegistryValueKind.Binary);
                }
            }
        }

        [Fact]
        public void Exec_ConvertsSetupProjectAndAddsItToSolution()
        {
            WithHost(host =>
            {
                // Created empty where the host resolves App's project reference: a Lib/Lib.csproj
                // with Debug OutputPath bin\Debug\ and AssemblyName Lib gives
                // Lib/bin/Debug/Lib.dll.
                string lib = Path.Combine(_dir, "Lib", "bin", "Debug", "Lib.dll");
                Directory.CreateDirectory(Path.GetDirectoryName(lib));
                File.WriteAllText(lib, string.Empty);
                ProjectMenuItem(host, "Setup").PerformClick();
                Assert.True(File.Exists(Path.Combine(_dir, "Setup", "Setup_wix.wixproj")));
                Assert.NotEqual(-1, host.ProjectList.FindStringExact("Setup_wix"));
                Assert.Contains("converted successfully", _dialogs.Last());
                // The dependency Lib.dll is found among App's references, through its project reference to Lib.
                XmlDocument wxs = new XmlDocument();
                wxs.Load(Path.Combine(_dir, "Setup", "Product.wxs"));
                // Source is relative to the Setup folder, so it is resolved from there before
                // comparing.
                string source = wxs.SelectSingleNode("//*[local-name()='File'][@Name='Lib.dll']/@Source").Value;
                Assert.Equal(lib, Path.GetFullPath(Path.Combine(_dir, "Setup", source)));
            });
        }

        /// <summary>
        /// An earlier Setup_wix listed before App is replaced; App, which then moves up, still
        /// gives its output to the conversion.
        /// </summary>
        [Fact]
        public void Exec_ReplacesEarlierConversionAndKeepsLaterProjects()
        {
            WithHost(host =>
            {
                ProjectMenuItem(host, "Setup").PerformClick();
                Assert.Contains(_dialogs, d => d.Contains("Do you want to replace it?"));
                Assert.Contains("App.csproj", File.ReadAllText(Path.Combine(_dir, "Setup", "Setup_wix.wixproj")));
                // One Setup_wix entry means the earlier one was removed, not listed twice.
                Assert.Equal(1, host.ProjectList.Items.Cast<object>().Count(p => p.ToString() == "Setup_wix"));
            }, "Replace.sln");
        }

        [Fact]
        public void Exec_WithoutWix_ShowsNotInstalledBox()
        {
            try
            {
                WithHost(host =>
                {
                    // Cleared after WithHost's WixSetup.Run and the host's start, so only the
                    // click sees WIX missing.
                    Environment.SetEnvironmentVariable("WIX", null);
                    ProjectMenuItem(host, "Setup").PerformClick();
                    Assert.StartsWith("MessageBoxExForm: Windows Installer Xml (WiX) is not installed.", Assert.Single(_dialogs));
                    Assert.False(File.Exists(Path.Combine(_dir, "Setup", "Setup_wix.wixproj")));
                });
            }
            finally
            {
                WixSetup.Run();
            }
        }

        [Fact]
        public void OnDisconnection_AtShutdownDeletesCommand()
        {
            WithHost(host =>
            {
                HostCommand command = (HostCommand)host.Commands.List.Single(c => (string)c.Get("Name") == CommandId);
                // Close runs OnFormClosed, which calls OnBeginShutdown and then OnDisconnection
                // with HostShutdown; WithHost's finally then skips its own Close.
                host.Close();
                Assert.True(command.IsDeleted);
            });
        }
    }
}
