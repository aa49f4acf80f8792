// Stands in for Visual Studio's commands, command bars and solution: the members of them that the
// add-in calls, over plain lists that the host's window shows.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Xml;
using EnvDTE;
using EnvDTE80;
using Microsoft.VisualStudio.CommandBars;

namespace ObroVik.Installer.VSHost
{
    public class HostCommands : Items
    {
        public HostCommands()
            : base(typeof(Commands2))
        {
        }

        /// <summary>
        /// The id is ignored and index alone chooses the command, while Visual Studio's
        /// Commands.Item uses the id with a GUID index.
        /// </summary>
        public Served Item(object index, int id)
        {
            return Item(index);
        }

        // The full name is the add-in's ProgID, a dot and the short name.
        public Served AddNamedCommand2(Served addIn, string name, string buttonText, string tooltip, bool msoButton, object bitmap,
            ref object[] contextGUIDs, int status, int style, vsCommandControlType controlType)
        {
            // Tooltip, bitmap, context GUIDs, status, style and control type are ignored, and a
            // name already taken is added again, where Visual Studio's AddNamedCommand2 throws
            // ArgumentException.
            HostCommand command = new HostCommand(this, addIn.Get("ProgID") + "." + name, buttonText);
            List.Add(command);
            return command;
        }
    }

    public class HostCommand : Served
    {
        private readonly HostCommands _commands;

        public HostCommand(HostCommands commands, string name, string text)
            : base(typeof(Command))
        {
            _commands = commands;
            Set("Name", name).Set("LocalizedName", text).Set("IsAvailable", true);
        }

        public bool IsDeleted
        {
            get { return !_commands.List.Contains(this); }
        }

        public void Delete()
        {
            _commands.List.Remove(this);
        }

        public object AddControl(HostBar owner, int position)
        {
            // A position past the end appends, and null is returned where Visual Studio's
            // AddControl returns the new CommandBarControl.
            owner.Placed.Insert(Math.Min(position - 1, owner.Placed.Count), this);
            return null;
        }
    }

    // One class serves the command bar collection, a bar, its controls and a popup: each finds its
    // children by name, and a popup's bar is the popup itself.
    public class HostBar : Served
    {
        private readonly Dictionary<string, HostBar> _children = new Dictionary<string, HostBar>();
        public readonly List<HostCommand> Placed = new List<HostCommand>();

        public HostBar(string name)
            : base(typeof(CommandBars), typeof(CommandBar), typeof(CommandBarControls), typeof(CommandBarPopup))
        {
            Set("Name", name).Set("Controls", this).Set("CommandBar", this);
        }

        public HostBar this[object name]
        {
            // An unknown name throws KeyNotFoundException, where Visual Studio's command bar
            // collections throw ArgumentException.
            get { return _children[(string)name]; }
        }

        public HostBar Add(string name)
        {
            return _children[name] = new HostBar(name);
        }
    }

    public class HostSolution : Served
    {
        public const string SetupKind = "{54435603-DBB4-11D2-8724-00A0C9A8B90C}";
        private const string CSharpKind = "{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}", VBKind = "{F184B08F-C81C-45F6-A57F-5ABD9991F28F}";
        private static readonly Dictionary<string, string> KindByExtension = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { ".csproj", CSharpKind }, { ".vbproj", VBKind }, { ".vdproj", SetupKind }, { ".wixproj", "{930C7802-8A8C-48F9-8165-68863BCCD9DD}" }
        };
        private readonly Served _dte;
        public readonly Items Projects = new Items(typeof(Projects));
        public event EventHandler Changed;

        public HostSolution(Served dte, string fileName)
            : base(typeof(Solution))
        {
            _dte = dte;
            // SolutionBuild is null here, where Visual Studio gives every solution a SolutionBuild
            // object.
            Set("FullName", fileName).Set("Projects", Projects).Set("SolutionBuild", null);
            foreach (string line in File.ReadAllLines(fileName))
            {
                Match m = Regex.Match(line, "^Project\\(\"(.+?)\"\\) = \"(.+?)\", \"(.+?)\"");
                if (m.Success)
                    Open(Path.GetFullPath(Path.Combine(Path.GetDirectoryName(fileName), ToLocalPath(m.Groups[3].Value))), m.Groups[2].Value, m.Groups[1].Value.ToUpperInvariant());
            }
        }

        public Served AddFromFile(string fileName, bool exclusive)
        {
            string kind;
            // The exclusive flag is ignored and the project always joins the open solution, where
            // Visual Studio closes that solution first when the flag is true.
            KindByExtension.TryGetValue(Path.GetExtension(fileName), out kind);
            Served project = Open(fileName, Path.GetFileNameWithoutExtension(fileName), kind);
            Changed?.Invoke(this, EventArgs.Empty);
            return project;
        }

        public void Remove(Served project)
        {
            Projects.List.Remove(project);
            Changed?.Invoke(this, EventArgs.Empty);
        }

        private static string ToLocalPath(string path)
        {
            return path.Replace('\\', Path.DirectorySeparatorChar);
        }

        // Loads a C# or VB project file and reads its Debug configuration's output path and its
        // output file name.
        private static XmlDocument LoadProject(string fileName, out string outputPath, out string outputFileName)
        {
            XmlDocument document = new XmlDocument();
            document.Load(fileName);
            outputPath = string.Empty;
            foreach (XmlElement element in document.GetElementsByTagName("OutputPath"))
            {
                if (((XmlElement)element.ParentNode).GetAttribute("Condition").Contains("Debug"))
                    outputPath = ToLocalPath(element.InnerText);
            }
            XmlNodeList outputType = document.GetElementsByTagName("OutputType");
            bool exe = outputType.Count > 0 && outputType[0].InnerText.EndsWith("Exe", StringComparison.OrdinalIgnoreCase);
            outputFileName = document.GetElementsByTagName("AssemblyName")[0].InnerText + (exe ? ".exe" : ".dll");
            return document;
        }

        // C# and VB projects get the properties, the Debug configuration's output path and the
        // references (late-bound, each with a Path: a HintPath, or the output file of a referenced
        // project) from their project file.
        private Served Open(string fileName, string name, string kind)
        {
            string solutionDir = Path.GetDirectoryName((string)Get("FullName")) + Path.DirectorySeparatorChar;
            Served project = new Served(typeof(Project)).Set("Name", name).Set("Kind", kind).Set("FullName", fileName).Set("DTE", _dte)
                .Set("UniqueName", fileName.StartsWith(solutionDir) ? fileName.Substring(solutionDir.Length) : fileName);
            if (kind == CSharpKind || kind == VBKind)
            {
                string outputPath, outputFileName;
                XmlDocument document = LoadProject(fileName, out outputPath, out outputFileName);
                string projectDir = Path.GetDirectoryName(fileName) + Path.DirectorySeparatorChar;
                Items properties = new Items(typeof(Properties));
                properties.List.Add(new Served(typeof(Property)).Set("Name", "FullPath").Set("Value", projectDir));
                properties.List.Add(new Served(typeof(Property)).Set("Name", "OutputFileName").Set("Value", outputFileName));
                Items configurationProperties = new Items(typeof(Properties));
                configurationProperties.List.Add(new Served(typeof(Property)).Set("Name", "OutputPath").Set("Value", outputPath));
                Served configuration = new Served(typeof(Configuration)).Set("ConfigurationName", "Debug").Set("Properties", configurationProperties);
                List<object> references = new List<object>();
                foreach (XmlElement element in document.GetElementsByTagName("HintPath"))
                    references.Add(new { Path = Path.GetFullPath(Path.Combine(projectDir, ToLocalPath(element.InnerText))) });
                foreach (XmlElement element in document.GetElementsByTagName("ProjectReference"))
                {
                    string referenced = Path.GetFullPath(Path.Combine(projectDir, ToLocalPath(element.GetAttribute("Include"))));
                    string referencedPath, referencedFileName;
                    LoadProject(referenced, out referencedPath, out referencedFileName);
                    references.Add(new { Path = Path.Combine(Path.GetDirectoryName(referenced), referencedPath, referencedFileName) });
                }
                project.Set("Properties", properties).Set("Object", new { References = references })
                    .Set("ConfigurationManager", new Served(typeof(ConfigurationManager)).Set("ActiveConfiguration", configuration));
            }
            Projects.List.Add(project);
            return project;
        }
    }

    public class HostDte : Served
    {
        public HostDte()
            : base(typeof(DTE))
        {
            // Version is fixed, where Visual Studio reports its own.
            Set("Version", "12.0");
        }

        // The stand-in has no documents, so nothing is left to save.
        public void ExecuteCommand(string commandName, string commandArgs)
        {
        }
    }
}
