// The resources the converter splices into or writes beside the generated WiX project, embedded from
// the files in Resources/Trial. Every language member of a kind returns the kind's one English text.
// adxdpca and adxdpca64 are PLACEHOLDERS: the Windows custom-action DLLs that the generated installer
// calls (SetTARGETDIR, GatherWebSites, GatherAppPools, CreateURLs, GetConfig) cannot be built here.
using System.Drawing;
using System.IO;

namespace ObroVik.Installer.Resources.Trial
{
    /// <summary>
    /// Every field below is static readonly with an initializer, so all 40 text resources and both
    /// byte arrays are read during type initialization, at or before the first use of a static
    /// field, even if only one of them is needed.
    /// </summary>
    internal static class ResData
    {
        /// <summary>
        /// Looks up the name exactly as written among this assembly's manifest resources and
        /// returns null when none matches. Each resource must therefore be embedded under this bare
        /// logical name, with no namespace prefix, and with matching case.
        /// </summary>
        private static Stream Open(string name)
        {
            return typeof(ResData).Assembly.GetManifestResourceStream(name);
        }

        /// <summary>
        /// Reads a whole resource as a string; disposing the reader also closes the stream that
        /// Open returned. When a resource is missing, Open returns null and the StreamReader
        /// constructor throws ArgumentNullException.
        /// </summary>
        private static string Text(string name)
        {
            // The reader decodes as UTF-8 unless the text begins with a byte order mark naming
            // another encoding, so each resource has to be stored as UTF-8 or carry a BOM.
            using (StreamReader reader = new StreamReader(Open(name)))
                return reader.ReadToEnd();
        }

        /// <summary>
        /// Copies a resource into a new array sized from the stream's Length; for example, a
        /// 4096-byte resource gives a 4096-element array. A missing resource gets past the using
        /// statement as null and then throws NullReferenceException at stream.Length.
        /// </summary>
        private static byte[] Bytes(string name)
        {
            using (Stream stream = Open(name))
            {
                byte[] data = new byte[stream.Length];
                stream.Read(data, 0, data.Length);
                return data;
            }
        }

        /// <summary>
        /// Each field calls Text once during type initialization and then hands every reader the
        /// same string.
        /// </summary>
        internal static readonly string Setup = Text("Setup.wixproj.in");
        /// <summary>
        /// The three stylesheets are kept as raw text and nothing here parses them, so a malformed
        /// one only fails where a caller loads it as XSLT.
        /// </summary>
        internal static readonly string XslProjectOutput = Text("XslProjectOutput.xslt");
        internal static readonly string XslFile = Text("XslFile.xslt");
        internal static readonly string XslRegisterForCOM = Text("XslRegisterForCOM.xslt");
        /// <summary>
        /// Callers get the XML as a string, not as a parsed document.
        /// </summary>
        internal static readonly string RegisterForCOM = Text("RegisterForCOM.xml");
        internal static readonly string readme = Text("readme.txt");
        /// <summary>
        /// The v2 and v4 configs are separate resources read independently. A missing one fails
        /// type initialization for the whole class, not just its own field.
        /// </summary>
        internal static readonly string VSDNETCFG_v2 = Text("VSDNETCFG_v2.config");
        internal static readonly string VSDNETCFG_v4 = Text("VSDNETCFG_v4.config");
        /// <summary>
        /// Copied whole into one array that every reader shares. readonly fixes only the reference,
        /// so writing into the array changes what later readers see.
        /// </summary>
        internal static readonly byte[] adxdpca = Bytes("adxdpca.placeholder");
        /// <summary>
        /// Loaded the same way from its own resource; the two arrays are independent.
        /// </summary>
        internal static readonly byte[] adxdpca64 = Bytes("adxdpca64.placeholder");

        // GDI+ objects are made on each use, so the texts load without GDI+.
        internal static Icon WiXUpFolderBtn { get { return new Icon(Open("WiXUpFolderBtn.ico")); } }
        /// <summary>
        /// Each read builds a new Icon over a freshly opened stream; the caller owns the returned
        /// icon and should dispose it.
        /// </summary>
        internal static Icon WiXNewFolderBtn { get { return new Icon(Open("WiXNewFolderBtn.ico")); } }
        /// <summary>
        /// A Bitmap built from a stream needs that stream open for the bitmap's whole lifetime, so
        /// the stream from Open is not closed here. The caller owns and disposes the returned
        /// bitmap.
        /// </summary>
        internal static Bitmap WiXDefBannerBitmap { get { return new Bitmap(Open("WiXDefBannerBitmap.bmp")); } }

        /// <summary>
        /// Declarators initialize left to right, so WelcomeDlg0 already holds its text before the
        /// numbered members copy it. Moving a numbered member ahead of the 0 member would leave
        /// that member null.
        /// </summary>
        internal static readonly string WelcomeDlg0 = Text("WelcomeDlg.wxi"),
            WelcomeDlg1028 = WelcomeDlg0, WelcomeDlg1029 = WelcomeDlg0, WelcomeDlg1031 = WelcomeDlg0, WelcomeDlg1033 = WelcomeDlg0, WelcomeDlg1036 = WelcomeDlg0,
            WelcomeDlg1040 = WelcomeDlg0, WelcomeDlg1041 = WelcomeDlg0, WelcomeDlg1042 = WelcomeDlg0, WelcomeDlg1045 = WelcomeDlg0, WelcomeDlg1046 = WelcomeDlg0,
            WelcomeDlg1049 = WelcomeDlg0, WelcomeDlg1055 = WelcomeDlg0, WelcomeDlg2052 = WelcomeDlg0, WelcomeDlg3082 = WelcomeDlg0;

        /// <summary>
        /// A single resource read fills all 15 members: ProgressDlg0 plus 14 numbered members
        /// holding the same reference, so the extra numbers cost no extra load.
        /// </summary>
        internal static readonly string ProgressDlg0 = Text("ProgressDlg.wxi"),
            ProgressDlg1028 = ProgressDlg0, ProgressDlg1029 = ProgressDlg0, ProgressDlg1031 = ProgressDlg0, ProgressDlg1033 = ProgressDlg0, ProgressDlg1036 = ProgressDlg0,
            ProgressDlg1040 = ProgressDlg0, ProgressDlg1041 = ProgressDlg0, ProgressDlg1042 = ProgressDlg0, ProgressDlg1045 = ProgressDlg0, ProgressDlg1046 = ProgressDlg0,
            ProgressDlg1049 = ProgressDlg0, ProgressDlg1055 = ProgressDlg0, ProgressDlg2052 = ProgressDlg0, ProgressDlg3082 = ProgressDlg0;

        /// <summary>
        /// Every numbered member is the same string instance, so
        /// object.ReferenceEquals(FinishedDlg1036, FinishedDlg0) is true. To give one number its
        /// own text, replace its "= FinishedDlg0" with its own Text call.
        /// </summary>
        internal static readonly string FinishedDlg0 = Text("FinishedDlg.wxi"),
            FinishedDlg1028 = FinishedDlg0, FinishedDlg1029 = FinishedDlg0, FinishedDlg1031 = FinishedDlg0, FinishedDlg1033 = FinishedDlg0, FinishedDlg1036 = FinishedDlg0,
            FinishedDlg1040 = FinishedDlg0, FinishedDlg1041 = FinishedDlg0, FinishedDlg1042 = FinishedDlg0, FinishedDlg1045 = FinishedDlg0, FinishedDlg1046 = FinishedDlg0,
            FinishedDlg1049 = FinishedDlg0, FinishedDlg1055 = FinishedDlg0, FinishedDlg2052 = FinishedDlg0, FinishedDlg3082 = FinishedDlg0;

        /// <summary>
        /// Every group declares the same 14 numbers, and code naming a number that some group lacks
        /// will not compile. A new number therefore needs a member in every group it is used with.
        /// </summary>
        internal static readonly string ConfirmDlg0 = Text("ConfirmDlg.wxi"),
            ConfirmDlg1028 = ConfirmDlg0, ConfirmDlg1029 = ConfirmDlg0, ConfirmDlg1031 = ConfirmDlg0, ConfirmDlg1033 = ConfirmDlg0, ConfirmDlg1036 = ConfirmDlg0,
            ConfirmDlg1040 = ConfirmDlg0, ConfirmDlg1041 = ConfirmDlg0, ConfirmDlg1042 = ConfirmDlg0, ConfirmDlg1045 = ConfirmDlg0, ConfirmDlg1046 = ConfirmDlg0,
            ConfirmDlg1049 = ConfirmDlg0, ConfirmDlg1055 = ConfirmDlg0, ConfirmDlg2052 = ConfirmDlg0, ConfirmDlg3082 = ConfirmDlg0;

        /// <summary>
        /// These members are readonly, so once type initialization ends no code can point one
        /// number of FolderDlg at different text.
        /// </summary>
        internal static readonly string FolderDlg0 = Text("FolderDlg.wxi"),
            FolderDlg1028 = FolderDlg0, FolderDlg1029 = FolderDlg0, FolderDlg1031 = FolderDlg0, FolderDlg1033 = FolderDlg0, FolderDlg1036 = FolderDlg0,
            FolderDlg1040 = FolderDlg0, FolderDlg1041 = FolderDlg0, FolderDlg1042 = FolderDlg0, FolderDlg1045 = FolderDlg0, FolderDlg1046 = FolderDlg0,
            FolderDlg1049 = FolderDlg0, FolderDlg1055 = FolderDlg0, FolderDlg2052 = FolderDlg0, FolderDlg3082 = FolderDlg0;

        /// <summary>
        /// If LicenseDlg.wxi is not embedded, the exception from Text escapes the type initializer.
        /// Every ResData member then throws TypeInitializationException, not only the license ones.
        /// </summary>
        internal static readonly string LicenseDlg0 = Text("LicenseDlg.wxi"),
            LicenseDlg1028 = LicenseDlg0, LicenseDlg1029 = LicenseDlg0, LicenseDlg1031 = LicenseDlg0, LicenseDlg1033 = LicenseDlg0, LicenseDlg1036 = LicenseDlg0,
            LicenseDlg1040 = LicenseDlg0, LicenseDlg1041 = LicenseDlg0, LicenseDlg1042 = LicenseDlg0, LicenseDlg1045 = LicenseDlg0, LicenseDlg1046 = LicenseDlg0,
            LicenseDlg1049 = LicenseDlg0, LicenseDlg1055 = LicenseDlg0, LicenseDlg2052 = LicenseDlg0, LicenseDlg3082 = LicenseDlg0;

        /// <summary>
        /// The text is read from the embedded copy only, so edits to ReadmeDlg.wxi reach the
        /// program only by embedding the file again.
        /// </summary>
        internal static readonly string ReadmeDlg0 = Text("ReadmeDlg.wxi"),
            ReadmeDlg1028 = ReadmeDlg0, ReadmeDlg1029 = ReadmeDlg0, ReadmeDlg1031 = ReadmeDlg0, ReadmeDlg1033 = ReadmeDlg0, ReadmeDlg1036 = ReadmeDlg0,
            ReadmeDlg1040 = ReadmeDlg0, ReadmeDlg1041 = ReadmeDlg0, ReadmeDlg1042 = ReadmeDlg0, ReadmeDlg1045 = ReadmeDlg0, ReadmeDlg1046 = ReadmeDlg0,
            ReadmeDlg1049 = ReadmeDlg0, ReadmeDlg1055 = ReadmeDlg0, ReadmeDlg2052 = ReadmeDlg0, ReadmeDlg3082 = ReadmeDlg0;

        /// <summary>
        /// All 15 members share one string, and strings are immutable, so no caller can change the
        /// text another number sees.
        /// </summary>
        internal static readonly string WebFolderDlg0 = Text("WebFolderDlg.wxi"),
            WebFolderDlg1028 = WebFolderDlg0, WebFolderDlg1029 = WebFolderDlg0, WebFolderDlg1031 = WebFolderDlg0, WebFolderDlg1033 = WebFolderDlg0, WebFolderDlg1036 = WebFolderDlg0,
            WebFolderDlg1040 = WebFolderDlg0, WebFolderDlg1041 = WebFolderDlg0, WebFolderDlg1042 = WebFolderDlg0, WebFolderDlg1045 = WebFolderDlg0, WebFolderDlg1046 = WebFolderDlg0,
            WebFolderDlg1049 = WebFolderDlg0, WebFolderDlg1055 = WebFolderDlg0, WebFolderDlg2052 = WebFolderDlg0, WebFolderDlg3082 = WebFolderDlg0;

        /// <summary>
        /// The type initializer reads every group in turn, so the first touch of any member, even
        /// Setup, waits until SplashDlg.wxi and all the other resources have loaded.
        /// </summary>
        internal static readonly string SplashDlg0 = Text("SplashDlg.wxi"),
            SplashDlg1028 = SplashDlg0, SplashDlg1029 = SplashDlg0, SplashDlg1031 = SplashDlg0, SplashDlg1033 = SplashDlg0, SplashDlg1036 = SplashDlg0,
            SplashDlg1040 = SplashDlg0, SplashDlg1041 = SplashDlg0, SplashDlg1042 = SplashDlg0, SplashDlg1045 = SplashDlg0, SplashDlg1046 = SplashDlg0,
            SplashDlg1049 = SplashDlg0, SplashDlg1055 = SplashDlg0, SplashDlg2052 = SplashDlg0, SplashDlg3082 = SplashDlg0;

        /// <summary>
        /// These are fields, not properties, so no lookup by number happens at run time;
        /// RegisterDlg1033 binds directly to the shared string.
        /// </summary>
        internal static readonly string RegisterDlg0 = Text("RegisterDlg.wxi"),
            RegisterDlg1028 = RegisterDlg0, RegisterDlg1029 = RegisterDlg0, RegisterDlg1031 = RegisterDlg0, RegisterDlg1033 = RegisterDlg0, RegisterDlg1036 = RegisterDlg0,
            RegisterDlg1040 = RegisterDlg0, RegisterDlg1041 = RegisterDlg0, RegisterDlg1042 = RegisterDlg0, RegisterDlg1045 = RegisterDlg0, RegisterDlg1046 = RegisterDlg0,
            RegisterDlg1049 = RegisterDlg0, RegisterDlg1055 = RegisterDlg0, RegisterDlg2052 = RegisterDlg0, RegisterDlg3082 = RegisterDlg0;

        /// <summary>
        /// The 0 member is the only one that reads a resource; removing it breaks the 14
        /// initializers that copy from it.
        /// </summary>
        internal static readonly string CustomerInfoDlg0 = Text("CustomerInfoDlg.wxi"),
            CustomerInfoDlg1028 = CustomerInfoDlg0, CustomerInfoDlg1029 = CustomerInfoDlg0, CustomerInfoDlg1031 = CustomerInfoDlg0, CustomerInfoDlg1033 = CustomerInfoDlg0, CustomerInfoDlg1036 = CustomerInfoDlg0,
            CustomerInfoDlg1040 = CustomerInfoDlg0, CustomerInfoDlg1041 = CustomerInfoDlg0, CustomerInfoDlg1042 = CustomerInfoDlg0, CustomerInfoDlg1045 = CustomerInfoDlg0, CustomerInfoDlg1046 = CustomerInfoDlg0,
            CustomerInfoDlg1049 = CustomerInfoDlg0, CustomerInfoDlg1055 = CustomerInfoDlg0, CustomerInfoDlg2052 = CustomerInfoDlg0, CustomerInfoDlg3082 = CustomerInfoDlg0;

        /// <summary>
        /// Follows the same layout as the 3- and 4-button groups below: one read into the 0 member,
        /// then 14 copies of that reference.
        /// </summary>
        internal static readonly string Custom2ButtonDlg0 = Text("Custom2ButtonDlg.wxi"),
            Custom2ButtonDlg1028 = Custom2ButtonDlg0, Custom2ButtonDlg1029 = Custom2ButtonDlg0, Custom2ButtonDlg1031 = Custom2ButtonDlg0, Custom2ButtonDlg1033 = Custom2ButtonDlg0, Custom2ButtonDlg1036 = Custom2ButtonDlg0,
            Custom2ButtonDlg1040 = Custom2ButtonDlg0, Custom2ButtonDlg1041 = Custom2ButtonDlg0, Custom2ButtonDlg1042 = Custom2ButtonDlg0, Custom2ButtonDlg1045 = Custom2ButtonDlg0, Custom2ButtonDlg1046 = Custom2ButtonDlg0,
            Custom2ButtonDlg1049 = Custom2ButtonDlg0, Custom2ButtonDlg1055 = Custom2ButtonDlg0, Custom2ButtonDlg2052 = Custom2ButtonDlg0, Custom2ButtonDlg3082 = Custom2ButtonDlg0;

        /// <summary>
        /// Read from its own resource, separate from Custom2ButtonDlg.wxi and Custom4ButtonDlg.wxi;
        /// none of the three is derived from another.
        /// </summary>
        internal static readonly string Custom3ButtonDlg0 = Text("Custom3ButtonDlg.wxi"),
            Custom3ButtonDlg1028 = Custom3ButtonDlg0, Custom3ButtonDlg1029 = Custom3ButtonDlg0, Custom3ButtonDlg1031 = Custom3ButtonDlg0, Custom3ButtonDlg1033 = Custom3ButtonDlg0, Custom3ButtonDlg1036 = Custom3ButtonDlg0,
            Custom3ButtonDlg1040 = Custom3ButtonDlg0, Custom3ButtonDlg1041 = Custom3ButtonDlg0, Custom3ButtonDlg1042 = Custom3ButtonDlg0, Custom3ButtonDlg1045 = Custom3ButtonDlg0, Custom3ButtonDlg1046 = Custom3ButtonDlg0,
            Custom3ButtonDlg1049 = Custom3ButtonDlg0, Custom3ButtonDlg1055 = Custom3ButtonDlg0, Custom3ButtonDlg2052 = Custom3ButtonDlg0, Custom3ButtonDlg3082 = Custom3ButtonDlg0;

        internal static readonly string Custom4ButtonDlg0 = Text("Custom4ButtonDlg.wxi"),
            Custom4ButtonDlg1028 = Custom4ButtonDlg0, Custom4ButtonDlg1029 = Custom4ButtonDlg0, Custom4ButtonDlg1031 = Custom4ButtonDlg0, Custom4ButtonDlg1033 = Custom4ButtonDlg0, Custom4ButtonDlg1036 = Custom4ButtonDlg0,
            Custom4ButtonDlg1040 = Custom4ButtonDlg0, Custom4ButtonDlg1041 = Custom4ButtonDlg0, Custom4ButtonDlg1042 = Custom4ButtonDlg0, Custom4ButtonDlg1045 = Custom4ButtonDlg0, Custom4ButtonDlg1046 = Custom4ButtonDlg0,
            Custom4ButtonDlg1049 = Custom4ButtonDlg0, Custom4ButtonDlg1055 = Custom4ButtonDlg0, Custom4ButtonDlg2052 = Custom4ButtonDlg0, Custom4ButtonDlg3082 = Custom4ButtonDlg0;

        /// <summary>
        /// The check groups 1, 2 and 3 each read their own resource, so the three can differ while
        /// each group's numbers still share one text.
        /// </summary>
        internal static readonly string CustomCheck1Dlg0 = Text("CustomCheck1Dlg.wxi"),
            CustomCheck1Dlg1028 = CustomCheck1Dlg0, CustomCheck1Dlg1029 = CustomCheck1Dlg0, CustomCheck1Dlg1031 = CustomCheck1Dlg0, CustomCheck1Dlg1033 = CustomCheck1Dlg0, CustomCheck1Dlg1036 = CustomCheck1Dlg0,
            CustomCheck1Dlg1040 = CustomCheck1Dlg0, CustomCheck1Dlg1041 = CustomCheck1Dlg0, CustomCheck1Dlg1042 = CustomCheck1Dlg0, CustomCheck1Dlg1045 = CustomCheck1Dlg0, CustomCheck1Dlg1046 = CustomCheck1Dlg0,
            CustomCheck1Dlg1049 = CustomCheck1Dlg0, CustomCheck1Dlg1055 = CustomCheck1Dlg0, CustomCheck1Dlg2052 = CustomCheck1Dlg0, CustomCheck1Dlg3082 = CustomCheck1Dlg0;

        internal static readonly string CustomCheck2Dlg0 = Text("CustomCheck2Dlg.wxi"),
            CustomCheck2Dlg1028 = CustomCheck2Dlg0, CustomCheck2Dlg1029 = CustomCheck2Dlg0, CustomCheck2Dlg1031 = CustomCheck2Dlg0, CustomCheck2Dlg1033 = CustomCheck2Dlg0, CustomCheck2Dlg1036 = CustomCheck2Dlg0,
            CustomCheck2Dlg1040 = CustomCheck2Dlg0, CustomCheck2Dlg1041 = CustomCheck2Dlg0, CustomCheck2Dlg1042 = CustomCheck2Dlg0, CustomCheck2Dlg1045 = CustomCheck2Dlg0, CustomCheck2Dlg1046 = CustomCheck2Dlg0,
            CustomCheck2Dlg1049 = CustomCheck2Dlg0, CustomCheck2Dlg1055 = CustomCheck2Dlg0, CustomCheck2Dlg2052 = CustomCheck2Dlg0, CustomCheck2Dlg3082 = CustomCheck2Dlg0;

        internal static readonly string CustomCheck3Dlg0 = Text("CustomCheck3Dlg.wxi"),
            CustomCheck3Dlg1028 = CustomCheck3Dlg0, CustomCheck3Dlg1029 = CustomCheck3Dlg0, CustomCheck3Dlg1031 = CustomCheck3Dlg0, CustomCheck3Dlg1033 = CustomCheck3Dlg0, CustomCheck3Dlg1036 = CustomCheck3Dlg0,
            CustomCheck3Dlg1040 = CustomCheck3Dlg0, CustomCheck3Dlg1041 = CustomCheck3Dlg0, CustomCheck3Dlg1042 = CustomCheck3Dlg0, CustomCheck3Dlg1045 = CustomCheck3Dlg0, CustomCheck3Dlg1046 = CustomCheck3Dlg0,
            CustomCheck3Dlg1049 = CustomCheck3Dlg0, CustomCheck3Dlg1055 = CustomCheck3Dlg0, CustomCheck3Dlg2052 = CustomCheck3Dlg0, CustomCheck3Dlg3082 = CustomCheck3Dlg0;

        internal static readonly string CustomText1Dlg0 = Text("CustomText1Dlg.wxi"),
            CustomText1Dlg1028 = CustomText1Dlg0, CustomText1Dlg1029 = CustomText1Dlg0, CustomText1Dlg1031 = CustomText1Dlg0, CustomText1Dlg1033 = CustomText1Dlg0, CustomText1Dlg1036 = CustomText1Dlg0,
            CustomText1Dlg1040 = CustomText1Dlg0, CustomText1Dlg1041 = CustomText1Dlg0, CustomText1Dlg1042 = CustomText1Dlg0, CustomText1Dlg1045 = CustomText1Dlg0, CustomText1Dlg1046 = CustomText1Dlg0,
            CustomText1Dlg1049 = CustomText1Dlg0, CustomText1Dlg1055 = CustomText1Dlg0, CustomText1Dlg2052 = CustomText1Dlg0, CustomText1Dlg3082 = CustomText1Dlg0;

        internal static readonly string CustomText2Dlg0 = Text("CustomText2Dlg.wxi"),
            CustomText2Dlg1028 = CustomText2Dlg0, CustomText2Dlg1029 = CustomText2Dlg0, CustomText2Dlg1031 = CustomText2Dlg0, CustomText2Dlg1033 = CustomText2Dlg0, CustomText2Dlg1036 = CustomText2Dlg0,
            CustomText2Dlg1040 = CustomText2Dlg0, CustomText2Dlg1041 = CustomText2Dlg0, CustomText2Dlg1042 = CustomText2Dlg0, CustomText2Dlg1045 = CustomText2Dlg0, CustomText2Dlg1046 = CustomText2Dlg0,
            CustomText2Dlg1049 = CustomText2Dlg0, CustomText2Dlg1055 = CustomText2Dlg0, CustomText2Dlg2052 = CustomText2Dlg0, CustomText2Dlg3082 = CustomText2Dlg0;

        internal static readonly string CustomText3Dlg0 = Text("CustomText3Dlg.wxi"),
            CustomText3Dlg1028 = CustomText3Dlg0, CustomText3Dlg1029 = CustomText3Dlg0, CustomText3Dlg1031 = CustomText3Dlg0, CustomText3Dlg1033 = CustomText3Dlg0, CustomText3Dlg1036 = CustomText3Dlg0,
            CustomText3Dlg1040 = CustomText3Dlg0, CustomText3Dlg1041 = CustomText3Dlg0, CustomText3Dlg1042 = CustomText3Dlg0, CustomText3Dlg1045 = CustomText3Dlg0, CustomText3Dlg1046 = CustomText3Dlg0,
            CustomText3Dlg1049 = CustomText3Dlg0, CustomText3Dlg1055 = CustomText3Dlg0, CustomText3Dlg2052 = CustomText3Dlg0, CustomText3Dlg3082 = CustomText3Dlg0;

        /// <summary>
        /// The Admin groups repeat the same pattern with their own resources: AdminWelcomeDlg.wxi
        /// is read separately from WelcomeDlg.wxi, so the two can differ.
        /// </summary>
        internal static readonly string AdminWelcomeDlg0 = Text("AdminWelcomeDlg.wxi"),
            AdminWelcomeDlg1028 = AdminWelcomeDlg0, AdminWelcomeDlg1029 = AdminWelcomeDlg0, AdminWelcomeDlg1031 = AdminWelcomeDlg0, AdminWelcomeDlg1033 = AdminWelcomeDlg0, AdminWelcomeDlg1036 = AdminWelcomeDlg0,
            AdminWelcomeDlg1040 = AdminWelcomeDlg0, AdminWelcomeDlg1041 = AdminWelcomeDlg0, AdminWelcomeDlg1042 = AdminWelcomeDlg0, AdminWelcomeDlg1045 = AdminWelcomeDlg0, AdminWelcomeDlg1046 = AdminWelcomeDlg0,
            AdminWelcomeDlg1049 = AdminWelcomeDlg0, AdminWelcomeDlg1055 = AdminWelcomeDlg0, AdminWelcomeDlg2052 = AdminWelcomeDlg0, AdminWelcomeDlg3082 = AdminWelcomeDlg0;

        internal static readonly string AdminProgressDlg0 = Text("AdminProgressDlg.wxi"),
            AdminProgressDlg1028 = AdminProgressDlg0, AdminProgressDlg1029 = AdminProgressDlg0, AdminProgressDlg1031 = AdminProgressDlg0, AdminProgressDlg1033 = AdminProgressDlg0, AdminProgressDlg1036 = AdminProgressDlg0,
            AdminProgressDlg1040 = AdminProgressDlg0, AdminProgressDlg1041 = AdminProgressDlg0, AdminProgressDlg1042 = AdminProgressDlg0, AdminProgressDlg1045 = AdminProgressDlg0, AdminProgressDlg1046 = AdminProgressDlg0,
            AdminProgressDlg1049 = AdminProgressDlg0, AdminProgressDlg1055 = AdminProgressDlg0, AdminProgressDlg2052 = AdminProgressDlg0, AdminProgressDlg3082 = AdminProgressDlg0;

        internal static readonly string AdminFinishedDlg0 = Text("AdminFinishedDlg.wxi"),
            AdminFinishedDlg1028 = AdminFinishedDlg0, AdminFinishedDlg1029 = AdminFinishedDlg0, AdminFinishedDlg1031 = AdminFinishedDlg0, AdminFinishedDlg1033 = AdminFinishedDlg0, AdminFinishedDlg1036 = AdminFinishedDlg0,
            AdminFinishedDlg1040 = AdminFinishedDlg0, AdminFinishedDlg1041 = AdminFinishedDlg0, AdminFinishedDlg1042 = AdminFinishedDlg0, AdminFinishedDlg1045 = AdminFinishedDlg0, AdminFinishedDlg1046 = AdminFinishedDlg0,
            AdminFinishedDlg1049 = AdminFinishedDlg0, AdminFinishedDlg1055 = AdminFinishedDlg0, AdminFinishedDlg2052 = AdminFinishedDlg0, AdminFinishedDlg3082 = AdminFinishedDlg0;

        /// <summary>
        /// The name passed to Text must match the embedded name's case exactly, because manifest
        /// resource lookup is case-sensitive.
        /// </summary>
        internal static readonly string AdminConfirmDlg0 = Text("AdminConfirmDlg.wxi"),
            AdminConfirmDlg1028 = AdminConfirmDlg0, AdminConfirmDlg1029 = AdminConfirmDlg0, AdminConfirmDlg1031 = AdminConfirmDlg0, AdminConfirmDlg1033 = AdminConfirmDlg0, AdminConfirmDlg1036 = AdminConfirmDlg0,
            AdminConfirmDlg1040 = AdminConfirmDlg0, AdminConfirmDlg1041 = AdminConfirmDlg0, AdminConfirmDlg1042 = AdminConfirmDlg0, AdminConfirmDlg1045 = AdminConfirmDlg0, AdminConfirmDlg1046 = AdminConfirmDlg0,
            AdminConfirmDlg1049 = AdminConfirmDlg0, AdminConfirmDlg1055 = AdminConfirmDlg0, AdminConfirmDlg2052 = AdminConfirmDlg0, AdminConfirmDlg3082 = AdminConfirmDlg0;

        internal static readonly string AdminFolderDlg0 = Text("AdminFolderDlg.wxi"),
            AdminFolderDlg1028 = AdminFolderDlg0, AdminFolderDlg1029 = AdminFolderDlg0, AdminFolderDlg1031 = AdminFolderDlg0, AdminFolderDlg1033 = AdminFolderDlg0, AdminFolderDlg1036 = AdminFolderDlg0,
            AdminFolderDlg1040 = AdminFolderDlg0, AdminFolderDlg1041 = AdminFolderDlg0, AdminFolderDlg1042 = AdminFolderDlg0, AdminFolderDlg1045 = AdminFolderDlg0, AdminFolderDlg1046 = AdminFolderDlg0,
            AdminFolderDlg1049 = AdminFolderDlg0, AdminFolderDlg1055 = AdminFolderDlg0, AdminFolderDlg2052 = AdminFolderDlg0, AdminFolderDlg3082 = AdminFolderDlg0;

        internal static readonly string AdminLicenseDlg0 = Text("AdminLicenseDlg.wxi"),
            AdminLicenseDlg1028 = AdminLicenseDlg0, AdminLicenseDlg1029 = AdminLicenseDlg0, AdminLicenseDlg1031 = AdminLicenseDlg0, AdminLicenseDlg1033 = AdminLicenseDlg0, AdminLicenseDlg1036 = AdminLicenseDlg0,
            AdminLicenseDlg1040 = AdminLicenseDlg0, AdminLicenseDlg1041 = AdminLicenseDlg0, AdminLicenseDlg1042 = AdminLicenseDlg0, AdminLicenseDlg1045 = AdminLicenseDlg0, AdminLicenseDlg1046 = AdminLicenseDlg0,
            AdminLicenseDlg1049 = AdminLicenseDlg0, AdminLicenseDlg1055 = AdminLicenseDlg0, AdminLicenseDlg2052 = AdminLicenseDlg0, AdminLicenseDlg3082 = AdminLicenseDlg0;

        internal static readonly string AdminReadmeDlg0 = Text("AdminReadmeDlg.wxi"),
            AdminReadmeDlg1028 = AdminReadmeDlg0, AdminReadmeDlg1029 = AdminReadmeDlg0, AdminReadmeDlg1031 = AdminReadmeDlg0, AdminReadmeDlg1033 = AdminReadmeDlg0, AdminReadmeDlg1036 = AdminReadmeDlg0,
            AdminReadmeDlg1040 = AdminReadmeDlg0, AdminReadmeDlg1041 = AdminReadmeDlg0, AdminReadmeDlg1042 = AdminReadmeDlg0, AdminReadmeDlg1045 = AdminReadmeDlg0, AdminReadmeDlg1046 = AdminReadmeDlg0,
            AdminReadmeDlg1049 = AdminReadmeDlg0, AdminReadmeDlg1055 = AdminReadmeDlg0, AdminReadmeDlg2052 = AdminReadmeDlg0, AdminReadmeDlg3082 = AdminReadmeDlg0;

        internal static readonly string AdminWebFolderDlg0 = Text("AdminWebFolderDlg.wxi"),
            AdminWebFolderDlg1028 = AdminWebFolderDlg0, AdminWebFolderDlg1029 = AdminWebFolderDlg0, AdminWebFolderDlg1031 = AdminWebFolderDlg0, AdminWebFolderDlg1033 = AdminWebFolderDlg0, AdminWebFolderDlg1036 = AdminWebFolderDlg0,
            AdminWebFolderDlg1040 = AdminWebFolderDlg0, AdminWebFolderDlg1041 = AdminWebFolderDlg0, AdminWebFolderDlg1042 = AdminWebFolderDlg0, AdminWebFolderDlg1045 = AdminWebFolderDlg0, AdminWebFolderDlg1046 = AdminWebFolderDlg0,
            AdminWebFolderDlg1049 = AdminWebFolderDlg0, AdminWebFolderDlg1055 = AdminWebFolderDlg0, AdminWebFolderDlg2052 = AdminWebFolderDlg0, AdminWebFolderDlg3082 = AdminWebFolderDlg0;

        internal static readonly string AdminSplashDlg0 = Text("AdminSplashDlg.wxi"),
            AdminSplashDlg1028 = AdminSplashDlg0, AdminSplashDlg1029 = AdminSplashDlg0, AdminSplashDlg1031 = AdminSplashDlg0, AdminSplashDlg1033 = AdminSplashDlg0, AdminSplashDlg1036 = AdminSplashDlg0,
            AdminSplashDlg1040 = AdminSplashDlg0, AdminSplashDlg1041 = AdminSplashDlg0, AdminSplashDlg1042 = AdminSplashDlg0, AdminSplashDlg1045 = AdminSplashDlg0, AdminSplashDlg1046 = AdminSplashDlg0,
            AdminSplashDlg1049 = AdminSplashDlg0, AdminSplashDlg1055 = AdminSplashDlg0, AdminSplashDlg2052 = AdminSplashDlg0, AdminSplashDlg3082 = AdminSplashDlg0;

        /// <summary>
        /// Base.wxi, like every group's resource, is kept as unparsed text; nothing here checks
        /// that it is well-formed XML.
        /// </summary>
        internal static readonly string Base0 = Text("Base.wxi"),
            Base1028 = Base0, Base1029 = Base0, Base1031 = Base0, Base1033 = Base0, Base1036 = Base0,
            Base1040 = Base0, Base1041 = Base0, Base1042 = Base0, Base1045 = Base0, Base1046 = Base0,
            Base1049 = Base0, Base1055 = Base0, Base2052 = Base0, Base3082 = Base0;

        /// <summary>
        /// Read after Base, but neither depends on the other's value, so the order between groups
        /// could change. The order within a group, with the 0 member first, cannot.
        /// </summary>
        internal static readonly string BasicDialogs0 = Text("BasicDialogs.wxi"),
            BasicDialogs1028 = BasicDialogs0, BasicDialogs1029 = BasicDialogs0, BasicDialogs1031 = BasicDialogs0, BasicDialogs1033 = BasicDialogs0, BasicDialogs1036 = BasicDialogs0,
            BasicDialogs1040 = BasicDialogs0, BasicDialogs1041 = BasicDialogs0, BasicDialogs1042 = BasicDialogs0, BasicDialogs1045 = BasicDialogs0, BasicDialogs1046 = BasicDialogs0,
            BasicDialogs1049 = BasicDialogs0, BasicDialogs1055 = BasicDialogs0, BasicDialogs2052 = BasicDialogs0, BasicDialogs3082 = BasicDialogs0;

        /// <summary>
        /// This is the last initializer: once it completes, the type is initialized and reading any
        /// field does no further resource I/O. Only the icon and bitmap getters open streams after
        /// that.
        /// </summary>
        internal static readonly string UserInterface0 = Text("UserInterface.wxi"),
            UserInterface1028 = UserInterface0, UserInterface1029 = UserInterface0, UserInterface1031 = UserInterface0, UserInterface1033 = UserInterface0, UserInterface1036 = UserInterface0,
            UserInterface1040 = UserInterface0, UserInterface1041 = UserInterface0, UserInterface1042 = UserInterface0, UserInterface1045 = UserInterface0, UserInterface1046 = UserInterface0,
            UserInterface1049 = UserInterface0, UserInterface1055 = UserInterface0, UserInterface2052 = UserInterface0, UserInterface3082 = UserInterface0;
    }
}
