/*
 * A modal dialog that asks for a weight category's new name. The constructor fills the captions
 * from localized strings, wires Save and puts the focus in the name box. Save sets DialogResult to
 * true, which closes a window shown with ShowDialog, and the caller then reads the trimmed text
 * from CategoryName.
 */
using System.Windows;
using VelneTra.Localization;

namespace VelneTra
{
    /// <summary>
    /// Asks for the new name of a weight category.
    /// </summary>
    public partial class WeightCategoryName : Window
    {
        public WeightCategoryName()
        {
            this.InitializeComponent();
            this.Title = AppLocalizationManager.GetString("ChangeCategoryName");
            this.PART_Caption.Content = AppLocalizationManager.GetString("SetWeightCategoryNewName");
            this.PART_Save.Content = AppLocalizationManager.GetString("Save");
            this.PART_Cancel.Content = AppLocalizationManager.GetString("Cancel");
            this.RegisterUIEvents();
            this.PART_Name.Focus();
        }

        private void RegisterUIEvents()
        {
            this.PART_Save.Click += (s, e) =>
            {
                // Blank or whitespace-only text shows an error and keeps the dialog open, so after
                // a true result CategoryName is never empty.
                if (string.IsNullOrWhiteSpace(this.PART_Name.Text))
                {
                    MessageBox.Show(AppLocalizationManager.GetString("WeightCategoryNameEmpty"), AppLocalizationManager.GetString("Error"), MessageBoxButton.OK, MessageBoxImage.Hand);
                    return;
                }
                this.DialogResult = true;
            };
        }

        public string CategoryName
        {
            get { return this.PART_Name.Text.Trim(); }
        }
    }
}
