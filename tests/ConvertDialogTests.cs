/*
 * Converts the Dialogs sample and checks in one test that the install and admin dialogs hold the
 * project's values, are chained and sequenced, and that their resource files exist. It then
 * compiles the output with candle, using the extensions the .wixproj lists.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using Xunit;

namespace ObroVik.Installer.Tests
{
    public class ConvertDialogTests
    {
        /// <summary>
        /// Install and admin dialogs (welcome, checkboxes, text boxes, radio buttons, register user, folder,
        /// confirm, progress, finished) become WiX dialogs holding the project's values, chained and
        /// sequenced; the output compiles with candle and the extensions the .wixproj names.
        /// </summary>
        [Fact]
        public void InstallAndAdminDialogs()
        {
            var c = Conversion.Run("Dialogs", "Dialogs.vdproj");
            // The pattern matches only braces around letters, digits and underscores, so GUIDs
            // (which contain hyphens) and {\VsdTitleFont} (which contains a backslash) do not
            // count as leftover placeholders.
            Assert.False(Regex.IsMatch(c.Wxs.OuterXml, @"\{[A-Za-z0-9_]+\}"), "a placeholder is left");

            // The converted banner image becomes a Binary, and the welcome dialog's bitmap control
            // names it by Id.
            string banner = c.Node("//w:Binary[@SourceFile='banner.bmp']").GetAttribute("Id");
            Assert.Equal(banner, c.Node("//w:Dialog[@Id='WelcomeForm']/w:Control[@Id='BannerBmp']").GetAttribute("Text"));
            Assert.Equal("Welcome to Demo.", c.Node("//w:Dialog[@Id='WelcomeForm']/w:Control[@Id='WelcomeText']").InnerText);
            Assert.Equal("Admin image of Demo.", c.Node("//w:Dialog[@Id='AdminWelcomeForm']/w:Control[@Id='WelcomeText']").InnerText);
            Assert.Equal("DefBannerBitmap", c.Node("//w:Dialog[@Id='ConfirmInstallForm']/w:Control[@Id='BannerBmp']").GetAttribute("Text"));

            string check = "//w:Dialog[@Id='CustomCheckA']/w:Control";
            Assert.Equal(@"{\VsdTitleFont}Optional parts", c.Node(check + "[@Id='BannerText']").InnerText);
            Assert.Equal("Pick what to install.", c.Node(check + "[@Id='BodyText']").InnerText);
            XmlElement box = c.Node(check + "[@Id='Checkbox1']");
            // GetAttribute gives "" when Hidden is absent, so Checkbox1 must be visible.
            Assert.Equal(new[] { "INSTALLDOCS", "Docs", "" }, new[] { box.GetAttribute("Property"), box.InnerText, box.GetAttribute("Hidden") });
            Assert.Equal("yes", c.Node(check + "[@Id='Checkbox2']").GetAttribute("Hidden"));
            // The property default comes from a SetProperty custom action named after the dialog
            // and the control.
            Assert.Equal("1", c.Node("//w:CustomAction[@Id='CustomCheckA_SetProperty_CHECKBOX1'][@Property='INSTALLDOCS']").GetAttribute("Value"));

            string text = "//w:Dialog[@Id='CustomTextA']/w:Control";
            Assert.Equal("&User name:", c.Node(text + "[@Id='Label1']").InnerText);
            Assert.Equal("USERNAME", c.Node(text + "[@Id='Edit1']").GetAttribute("Property"));
            Assert.Equal("yes", c.Node(text + "[@Id='Edit2']").GetAttribute("Hidden"));
            Assert.Equal("guest", c.Node("//w:CustomAction[@Id='CustomTextA_SetProperty_EDIT1'][@Property='USERNAME']").GetAttribute("Value"));
            // Select yields a sequence, and Assert.Equal compares it element by element with the
            // array.
            Assert.Equal(new[] { "701", "705" }, new[] { "CustomCheckA_SetProperty_CHECKBOX1", "CustomTextA_SetProperty_EDIT1" }
                .Select(id => c.Node("//w:InstallUISequence/w:Custom[@Action='" + id + "']").GetAttribute("Sequence")));

            Assert.Equal("2", c.Node("//w:Property[@Id='SETUPTYPE']").GetAttribute("Value"));
            // RadioButton elements are compared as value:text pairs in document order.
            Assert.Equal(new[] { "1:&Typical", "2:Option 2", "3:Full" }, c.Nodes("//w:Dialog[@Id='Custom3Buttons']//w:RadioButtonGroup[@Property='SETUPTYPE']/w:RadioButton")
                .Cast<XmlElement>().Select(b => b.GetAttribute("Value") + ":" + b.GetAttribute("Text")));

            XmlElement register = c.Node("//w:CustomAction[@Id='RegisterUserExeForm_Action']");
            Assert.Equal("/user [USERNAME]", register.GetAttribute("ExeCommand"));
            // The register action's BinaryKey must name the Binary built from reg.exe.
            c.Node("//w:Binary[@SourceFile='reg.exe'][@Id='" + register.GetAttribute("BinaryKey") + "']");
            c.Node("//w:Dialog[@Id='RegisterUserExeForm']//w:Publish[@Value='RegisterUserExeForm_Action']");

            Assert.Equal("CustomTextA", c.Node("//w:Property[@Id='CustomCheckA_NextArgs']").GetAttribute("Value"));
            Assert.Equal("AdminFolderForm", c.Node("//w:Property[@Id='AdminConfirmInstallForm_PrevArgs']").GetAttribute("Value"));
            c.Node("//w:InstallUISequence/w:Show[@Dialog='WelcomeForm'][@Sequence='1001']");
            c.Node("//w:AdminUISequence/w:Show[@Dialog='AdminWelcomeForm'][@Sequence='1001']");

            // Backslashes become '/' so the Contains check and Path.Combine work on any platform.
            var resources = c.Nodes("//w:Binary[starts-with(@SourceFile, 'Resources')]/@SourceFile").Cast<XmlNode>().Select(n => n.Value.Replace('\\', '/')).ToList();
            Assert.Contains("Resources/WiXDefBannerBitmap.bmp", resources);
            Assert.All(resources, f => Assert.True(File.Exists(Path.Combine(c.Dir, f)), f));
            // Extensions are read from the .wixproj, so candle gets the same set as a build of
            // that project.
            c.Candle(c.ProjNodes("//m:WixExtension/@Include").Cast<XmlNode>().Select(n => n.Value).ToArray());
        }
    }
}
