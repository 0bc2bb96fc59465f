/*
 * A modal dialog that collects an output folder, starting from the EXPORT_PATH setting, and a
 * print mode. Browse opens a Windows Forms folder picker seeded with the current text. Print first
 * checks that the folder exists, and only then fills Result and closes with a true DialogResult.
 * Result therefore stays null after a cancel.
 */
using System.IO;
using System.Windows;
using VelneTra.Localization;
using VelneTra.Reporting;
using VelneTra.Reporting.Dto;

namespace VelneTra
{
    /// <summary>
    /// Asks where the PDF files go and whether they are printed at once.
    /// </summary>
    public partial class PrintOutputDialog : Window
    {
        public PrintOutputDialog()
        {
            this.InitializeComponent();
            this.Title = AppLocalizationManager.GetString("SelectPrintOutpuut");
            this.PART_ToPdf.Content = AppLocalizationManager.GetString("PrintOutputToPdf");
            this.PART_Direct.Content = AppLocalizationManager.GetString("PrintOutputDirect");
            this.PART_PathCaption.Content = AppLocalizationManager.GetString("PrintPaths");
            this.PART_Print.Content = AppLocalizationManager.GetString("Print");
            this.PART_Cancel.Content = AppLocalizationManager.GetString("Cancel");
            this.PART_Path.Text = Properties.Settings.Default.EXPORT_PATH;
            this.RegisterUIEvents();
        }

        private void RegisterUIEvents()
        {
            this.PART_Browse.Click += (s, e) =>
            {
                // The using block disposes the Forms dialog. The path text changes only when the
                // user confirms with OK.
                using (var dialog = new System.Windows.Forms.FolderBrowserDialog { SelectedPath = this.PART_Path.Text })
                {
                    if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                        this.PART_Path.Text = dialog.SelectedPath;
                }
            };
            this.PART_Print.Click += (s, e) =>
            {
                // A missing or empty path shows an error and keeps the dialog open, so when Result
                // is set it names a folder that existed at that moment.
                if (!Directory.Exists(this.PART_Path.Text))
                {
                    MessageBox.Show(AppLocalizationManager.GetString("UnableToOpenFolder"), AppLocalizationManager.GetString("Error"), MessageBoxButton.OK, MessageBoxImage.Hand);
                    return;
                }
                this.Result = new PrintOutputDialogResult
                {
                    PdfPath = this.PART_Path.Text,
                    PrintOutput = this.PART_Direct.IsChecked == true ? PrintOutputEnum.DirectPrint : PrintOutputEnum.SaveToFile
                };
                this.DialogResult = true;
            };
        }

        public PrintOutputDialogResult Result { get; private set; }
    }
}
