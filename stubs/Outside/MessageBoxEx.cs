// Stands in for the MessageBoxEx library (a message box with chosen buttons, kept by name in a manager):
// a modal WinForms form; Show returns the name of the button that closed it.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace ObroVik.Installer
{
    [Flags]
    public enum MessageBoxExButtons
    {
        Ok = 1,
        Cancel = 2,
        Abort = 4,
        Retry = 8,
        Ignore = 16,
        Yes = 32,
        No = 64
    }

    public enum MessageBoxExIcon
    {
        None,
        Information,
        Question,
        Warning,
        Error
    }

    public static class MessageBoxExManager
    {
        private static Dictionary<string, MessageBoxEx> _messageBoxes = new Dictionary<string, MessageBoxEx>();

        // A name already in use throws ArgumentException.
        public static MessageBoxEx CreateMessageBox(string name)
        {
            MessageBoxEx messageBox = new MessageBoxEx();
            _messageBoxes.Add(name, messageBox);
            return messageBox;
        }

        public static void DeleteMessageBox(string name)
        {
            MessageBoxEx messageBox;
            if (_messageBoxes.TryGetValue(name, out messageBox))
            {
                _messageBoxes.Remove(name);
                messageBox.NativeForm.Dispose();
            }
        }
    }

    public class MessageBoxExForm : Form
    {
        // Esc and the close box choose this button.
        public Button CustomCancelButton
        {
            get { return (Button)CancelButton; }
            set { CancelButton = value; }
        }
    }

    public class MessageBoxEx
    {
        private MessageBoxExForm _form = new MessageBoxExForm();
        private List<Button> _buttons = new List<Button>();
        private Button _chosenButton;
        private MessageBoxExIcon _icon;
        private string _text;

        internal MessageBoxEx()
        {
            _form.FormBorderStyle = FormBorderStyle.FixedDialog;
            _form.MaximizeBox = false;
            _form.MinimizeBox = false;
            _form.ShowInTaskbar = false;
            _form.ShowIcon = false;
        }

        public MessageBoxExForm NativeForm
        {
            get { return _form; }
        }

        public string Caption
        {
            get { return _form.Text; }
            set { _form.Text = value; }
        }

        public Font Font
        {
            get { return _form.Font; }
            set { _form.Font = value; }
        }

        public Icon AppIcon
        {
            get { return _form.Icon; }
            set { _form.Icon = value; }
        }

        public bool ShowAppIcon
        {
            get { return _form.ShowIcon; }
            set { _form.ShowIcon = value; }
        }

        public FormStartPosition StartPosition
        {
            get { return _form.StartPosition; }
            set { _form.StartPosition = value; }
        }

        public MessageBoxExIcon Icon
        {
            get { return _icon; }
            set { _icon = value; }
        }

        public string Text
        {
            get { return _text; }
            set { _text = value; }
        }

        public Button AddButton(MessageBoxExButtons button, bool isDefault)
        {
            Button control = new Button();
            control.Name = button.ToString();
            control.Text = button == MessageBoxExButtons.Ok ? "OK" : button.ToString();
            control.Size = new Size(75, 23);
            control.Click += delegate(object sender, EventArgs e)
            {
                _chosenButton = (Button)sender;
                _form.Close();
            };
            _form.Controls.Add(control);
            _buttons.Add(control);
            if (isDefault)
            {
                _form.AcceptButton = control;
                _form.ActiveControl = control;
            }
            return control;
        }

        /// <summary>
        /// Lays out the icon, the text and the buttons, shows the form modally and returns the
        /// chosen button's name ("Ok", "Cancel", ...), the cancel button's name if the form was
        /// closed otherwise, or an empty string if it has none.
        /// </summary>
        public string Show(IWin32Window owner)
        {
            const int margin = 12;
            int left = margin;
            int height = 0;
            Icon icon = null;
            switch (_icon)
            {
                case MessageBoxExIcon.Information: icon = SystemIcons.Information; break;
                case MessageBoxExIcon.Question: icon = SystemIcons.Question; break;
                case MessageBoxExIcon.Warning: icon = SystemIcons.Warning; break;
                case MessageBoxExIcon.Error: icon = SystemIcons.Error; break;
            }
            if (icon != null)
            {
                PictureBox picture = new PictureBox();
                picture.Image = icon.ToBitmap();
                picture.Bounds = new Rectangle(margin, margin, 32, 32);
                _form.Controls.Add(picture);
                left += 32 + margin;
                height = 32;
            }
            Label label = new Label();
            label.Text = _text;
            label.Size = TextRenderer.MeasureText(_text, _form.Font, new Size(400, 0), TextFormatFlags.WordBreak);
            label.Location = new Point(left, margin);
            _form.Controls.Add(label);
            height = Math.Max(height, label.Height);

            int buttonsWidth = _buttons.Count * (75 + 6) - 6;
            int width = Math.Max(left + label.Width, margin + buttonsWidth) + margin;
            _form.ClientSize = new Size(width, margin + height + margin + 23 + margin);
            int x = width - margin - buttonsWidth;
            foreach (Button button in _buttons)
            {
                button.Location = new Point(x, margin + height + margin);
                x += 75 + 6;
            }

            _chosenButton = null;
            _form.ShowDialog(owner);
            if (_chosenButton == null)
                _chosenButton = _form.CustomCancelButton;
            return _chosenButton != null ? _chosenButton.Name : string.Empty;
        }
    }
}
