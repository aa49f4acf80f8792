/*
 * Declares three fields of a partial, disposable converter class.
 */
using System;
using System.Windows.Forms;
using System.Xml;

namespace ObroVik.Installer
{
	internal partial class VDProjToWiXConverter : IDisposable
	{
        private System.Collections.SortedList _solutionProjects;


        XmlElement targetDirElement;
       
        /// <summary>
        /// Static, so every converter instance reads and writes the same value.
        /// </summary>
        static string searchText;
    }
}
