/*
 * Dialog that shows a message and can open a related folder or file through the shell. Callers set
 * NotificationMessage, and optionally Directory and FileName; each open button is enabled when its
 * path is set to a non-empty value. Close sets DialogResult true, which ends a dialog shown with
 * ShowDialog. A failure to open is caught and shown in a message box that ends with the exception
 * message.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using VelneTra.Localization;
using System.Diagnostics;

namespace VelneTra
{
    /// <summary>
    /// Interaction logic for NotificationDialog.xaml
    /// </summary>
    public partial class NotificationDialog : System.Windows.Window
    {
        private string directory;
        private string fileName;

        public string NotificationMessage
        {
            set
            {
                this.PART_NotificationMessage.Text = value;
            }
        }
        public string Directory
        {
            private get
            {
                return directory;
            }
            set
            {
                // A null or empty value is stored but leaves PART_OpenFolder's enabled state
                // unchanged; the setter never disables the button.
                if (!string.IsNullOrEmpty(value)) this.PART_OpenFolder.IsEnabled = true;
                directory = value;
            }
        }
        public string FileName
        {
            private get
            {
                return fileName;
            }
            set
            {
                // A null or empty value is stored but leaves PART_OpenFile's enabled state
                // unchanged; the setter never disables the button.
                if (!string.IsNullOrEmpty(value)) this.PART_OpenFile.IsEnabled = true;
                fileName = value;
            }
        }

        public NotificationDialog()
        {
            this.InitializeComponent();
            this.Title = AppLocalizationManager.GetString("Warning");
            this.RegisterUIEvents();
        }

        private void RegisterUIEvents()
        {
            this.PART_Close.Click += (s, e) =>
            {
                // Assigning DialogResult closes the window when it was opened with ShowDialog; WPF
                // throws if the window was shown modelessly.
                this.DialogResult = true;
            };
            this.PART_OpenFile.Click += new RoutedEventHandler(PART_OpenFile_Click);
            this.PART_OpenFolder.Click += new RoutedEventHandler(PART_OpenFolder_Click);
        }

        private void PART_OpenFolder_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Process process = new Process();
                // Configure the process using the StartInfo properties.
                process.StartInfo.UseShellExecute = true;
                // With UseShellExecute on, the shell opens the path, so a folder opens in the file
                // browser.
                process.StartInfo.FileName = Directory;
                process.Start();
            }
            catch (Exception ex)
            {
                // Builds a three-line message: the failure, a hint to check the settings or
                // contact the administrator, and the reason formatted with the exception message.
                StringBuilder message = new StringBuilder(3);
                message.AppendLine(AppLocalizationManager.GetString("UnableToOpenFolder"));
                message.AppendLine(AppLocalizationManager.GetString("CheckTheSettingsOrContactApplicationAdmin"));
                message.AppendLine(string.Format(AppLocalizationManager.GetString("ReasonExt"), ex.Message));

                MessageBox.Show(message.ToString(),
                                AppLocalizationManager.GetString("OpenFolder"),
                                MessageBoxButton.OK,
                                MessageBoxImage.Error);
            }
        }

        private void PART_OpenFile_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Process process = new Process();
                // Configure the process using the StartInfo properties.
                process.StartInfo.UseShellExecute = true;
                // With the shell handling the path, the file opens in whatever program is
                // associated with its type.
                process.StartInfo.FileName = FileName;
                process.Start();
            }
            catch (Exception ex)
            {
                // Same three-line report as the folder case, using the file-specific texts and
                // caption.
                StringBuilder message = new StringBuilder(3);
                message.AppendLine(AppLocalizationManager.GetString("UnableToOpenFile"));
                message.AppendLine(AppLocalizationManager.GetString("CheckTheSettingsOrContactApplicationAdmin"));
                message.AppendLine(string.Format(AppLocalizationManager.GetString("ReasonExt"), ex.Message));

                MessageBox.Show(message.ToString(),
                                AppLocalizationManager.GetString("OpenFile"),
                                MessageBoxButton.OK,
                                MessageBoxImage.Error);
            }
        }
    }
}
