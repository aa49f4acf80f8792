// Stands in for the IconExtractor library (icon groups read from the resources of an executable or DLL):
// icoutils' wrestool extracts the RT_GROUP_ICON as an .ico file.
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;

namespace ObroVik.Installer
{
    public class IconExtractor : IDisposable
    {
        private string _fileName;

        public IconExtractor(string fileName)
        {
            _fileName = fileName;
        }

        /// <summary>
        /// Returns the icon group with the given resource id, or null if the file has none.
        /// </summary>
        public Icon GetIconByResourceId(int id)
        {
            string iconFile = Path.GetTempFileName();
            try
            {
                ProcessStartInfo startInfo = new ProcessStartInfo("wrestool",
                    "-x -t 14 -n " + id.ToString() + " -o \"" + iconFile + "\" \"" + _fileName + "\"");
                startInfo.UseShellExecute = false;
                using (Process process = Process.Start(startInfo))
                {
                    process.WaitForExit();
                }
                if (new FileInfo(iconFile).Length == 0)
                    return null;
                return new Icon(new MemoryStream(File.ReadAllBytes(iconFile)));
            }
            finally
            {
                File.Delete(iconFile);
            }
        }

        // Nothing is held between calls: each icon is read by its own wrestool run.
        public void Dispose()
        {
        }
    }
}
