using System;
using System.Collections.Generic;
using System.Security;
using System.Xml;

namespace ObroVik.Installer
{
    internal partial class VDProjToWiXConverter
    {
        /// <summary>
        /// One property element under a dialog's Properties node. Its attributes (Setting, Value,
        /// DefaultValue, ...) already hold the normalized values of the setup project.
        /// </summary>
        internal class VSDialogProperty
        {
            XmlNode _node;
            internal VSDialogProperty(XmlNode node, string language)
            {
                _node = node;
            }
            internal string Name
            {
                get
                {
                    string name = FindPropValue("Name");
                    return name ?? _node.Name;
                }
            }
            /// <summary>
            /// The attribute's value as it stands, matched ignoring case; null when it is missing.
            /// </summary>
            internal string FindPropValue(string key)
            {
                foreach (XmlAttribute attr in _node.Attributes)
                {
                    if (string.Equals(attr.Name, key, StringComparison.OrdinalIgnoreCase))
                        return attr.Value;
                }
                return null;
            }
        }
        //--------------------------------------------------------------
        internal class MsiBinary
        {
            internal List<VSDialog> usedIn = new List<VSDialog>();
            internal MsiBinary(string id, string sourcePath)
            {
                Id = id;
                SourcePath = sourcePath;
            }
            internal string Id { get; private set; }
            internal string SourcePath { get; private set; }
        }
        //--------------------------------------------------------------
        internal class MsiBinaries : List<MsiBinary>
        {
            internal MsiBinary FindBySourcePath(string sourcePath)
            {
                return Find(b => string.Equals(b.SourcePath, sourcePath, StringComparison.OrdinalIgnoreCase));
            }
            internal string ToXml()
            {
                string xml = string.Empty;
                foreach (MsiBinary binary in this)
                    xml = xml + "    <Binary Id=\"" + SecurityElement.Escape(binary.Id) + "\" SourceFile=\"" + SecurityElement.Escape(binary.SourcePath) + "\" />" + Environment.NewLine;
                return xml;
            }
        }
        //--------------------------------------------------------------
        internal enum MsiCustomType
        {
            Binary,
            Property,
            UIProperty,
            Error
        }
        //--------------------------------------------------------------
        /// <summary>
        /// A row of the CustomAction table. Source is the binary id, the property name or, for
        /// Error, the property holding the message; Target is the command line or the value.
        /// Execute is a WiX Return value (ignore, check, ...) or an Execute value (firstSequence, ...).
        /// </summary>
        internal class MsiCustomAction
        {
            internal MsiCustomAction(MsiCustomType type, string id, string source, string target, string execute)
            {
                Type = type;
                Id = id;
                Source = source;
                Target = target;
                Execute = execute;
            }
            internal MsiCustomType Type { get; private set; }
            internal string Id { get; private set; }
            internal string Source { get; private set; }
            internal string Target { get; private set; }
            internal string Execute { get; private set; }
        }
        //--------------------------------------------------------------
        internal class MsiCustomActions : List<MsiCustomAction>
        {
            /// <summary>
            /// One CustomAction element per entry, in list order. Value and ExeCommand are written
            /// even when empty, because candle needs one of them. A binary action without a
            /// binary becomes a property action that sets nothing, so that a DoAction in the
            /// dialog still finds it.
            /// </summary>
            internal string ToXml()
            {
                string xml = string.Empty;
                foreach (MsiCustomAction action in this)
                {
                    xml = xml + "    <CustomAction Id=\"" + SecurityElement.Escape(action.Id) + "\"";
                    if (action.Type == MsiCustomType.Error)
                        xml = xml + " Error=\"[" + SecurityElement.Escape(action.Source) + "]\"";
                    else if (action.Type == MsiCustomType.Binary && !string.IsNullOrEmpty(action.Source))
                        xml = xml + " BinaryKey=\"" + SecurityElement.Escape(action.Source) + "\" ExeCommand=\"" + SecurityElement.Escape(action.Target) + "\"";
                    else if (action.Type == MsiCustomType.Binary)
                        xml = xml + " Property=\"" + SecurityElement.Escape(action.Id) + "_NoOp\" Value=\"\"";
                    else
                        xml = xml + " Property=\"" + SecurityElement.Escape(action.Source) + "\" Value=\"" + SecurityElement.Escape(action.Target) + "\"";
                    switch (action.Execute)
                    {
                        case null:
                        case "":
                            break;
                        case "check":
                        case "ignore":
                        case "asyncWait":
                        case "asyncNoWait":
                            xml = xml + " Return=\"" + action.Execute + "\"";
                            break;
                        default:
                            xml = xml + " Execute=\"" + SecurityElement.Escape(action.Execute) + "\"";
                            break;
                    }
                    xml = xml + " />" + Environment.NewLine;
                }
                return xml;
            }
        }
        //--------------------------------------------------------------
        internal partial class VSDialog
        {
            /// <summary>
            /// Replaces every occurrence of placeholder, ordinally. A null value counts as empty,
            /// and a missing placeholder leaves the text as it is. The value is not escaped.
            /// </summary>
            private static void ReplaceSubstring(ref string text, string placeholder, string value)
            {
                text = text.Replace(placeholder, value ?? string.Empty);
            }
            /// <summary>
            /// Replaces every span from startMarker through endMarker, markers included, by value.
            /// A start marker without an end marker after it is left as it is. The value is
            /// escaped for XML where the span lies outside a CDATA section, and inserted as it is
            /// inside one.
            /// </summary>
            private static void ReplaceSubstring(ref string text, string startMarker, string endMarker, string value)
            {
                value = value ?? string.Empty;
                int pos = 0;
                int start;
                while ((start = text.IndexOf(startMarker, pos, StringComparison.Ordinal)) >= 0)
                {
                    int end = text.IndexOf(endMarker, start + startMarker.Length, StringComparison.Ordinal);
                    if (end < 0)
                        break;
                    string inserted = text.LastIndexOf("<![CDATA[", start, StringComparison.Ordinal) > text.LastIndexOf("]]>", start, StringComparison.Ordinal)
                        ? value : SecurityElement.Escape(value);
                    text = text.Substring(0, start) + inserted + text.Substring(end + endMarker.Length);
                    // The search goes on after the inserted value, which may hold a marker itself.
                    pos = start + inserted.Length;
                }
            }
            private static void RemoveSubstring(ref string text, string placeholder)
            {
                ReplaceSubstring(ref text, placeholder, string.Empty);
            }
        }
    }
}
