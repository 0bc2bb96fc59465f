/*
 * A modal dialog that returns either a newly typed category name or an existing category picked
 * from a list. The name box is shown by default. Calling ShowPossibleCategories before the dialog
 * is shown hides the name box and shows the list instead. On Save, the handler fills
 * SelectCategoryName, and for a picked item also SelectCategoryId, then closes the dialog with a
 * true DialogResult.
 */
using System.Collections.Generic;
using System.Windows;
using EvidenceTranserObjects;
using VelneTra.Localization;

namespace VelneTra
{
    /// <summary>
    /// Asks for the name of a new weight category or, after ShowPossibleCategories, for one of the
    /// existing ones.
    /// </summary>
    public partial class CategoryName : Window
    {
        public CategoryName()
        {
            this.InitializeComponent();
            this.Title = AppLocalizationManager.GetString("WeightCategory");
            this.PART_Caption.Content = AppLocalizationManager.GetString("Name");
            this.PART_Save.Content = AppLocalizationManager.GetString("Save");
            this.PART_Cancel.Content = AppLocalizationManager.GetString("Cancel");
            this.RegisterUIEvents();
        }

        private void RegisterUIEvents()
        {
            // A picked list item wins. The text box counts only while the list is hidden, so in
            // list mode with nothing picked the error is shown even if the hidden box still holds
            // text.
            this.PART_Save.Click += (s, e) =>
            {
                var selected = this.PART_Categories.SelectedItem as WeightCategoryDto;
                if (selected != null)
                {
                    this.SelectCategoryId = selected.Id;
                    this.SelectCategoryName = selected.Name;
                }
                else if (this.PART_Categories.Visibility != Visibility.Visible && !string.IsNullOrWhiteSpace(this.PART_Name.Text))
                {
                    // SelectCategoryId keeps its default of 0 in this branch, since no existing
                    // category was picked.
                    this.SelectCategoryName = this.PART_Name.Text.Trim();
                }
                else
                {
                    MessageBox.Show(AppLocalizationManager.GetString("WeightCategoryMustBeFilled"), AppLocalizationManager.GetString("Error"), MessageBoxButton.OK, MessageBoxImage.Hand);
                    return;
                }
                // Setting DialogResult closes the window and makes ShowDialog return true. The
                // error branch returns before this line, so the dialog stays open.
                this.DialogResult = true;
            };
        }

        public string SelectCategoryName { get; private set; }

        public int SelectCategoryId { get; private set; }

        /// <summary>
        /// Offers the given categories instead of a new name.
        /// </summary>
        public void ShowPossibleCategories(List<WeightCategoryDto> categories)
        {
            this.PART_Categories.ItemsSource = categories;
            this.PART_Categories.Visibility = Visibility.Visible;
            this.PART_Name.Visibility = Visibility.Collapsed;
            this.PART_Caption.Content = AppLocalizationManager.GetString("WeightCategories");
        }
    }
}
