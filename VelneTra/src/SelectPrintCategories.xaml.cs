/*
 * A modal dialog that, when Print is clicked, turns the checked entries of the DataContext's
 * SelectPrintCategoriesModel into PrintedSortitionInfo and closes with a true result. The property
 * stays null if Print is never clicked.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using VelneTra.Dto;
using VelneTra.Localization;
using VelneTra.Models;

namespace VelneTra
{
    /// <summary>
    /// Lets the user tick the draws to print; the caller sets a SelectPrintCategoriesModel as
    /// DataContext.
    /// </summary>
    public partial class SelectPrintCategories : Window
    {
        public SelectPrintCategories()
        {
            this.InitializeComponent();
            this.Title = AppLocalizationManager.GetString("PrintAll");
            this.PART_Print.Content = AppLocalizationManager.GetString("Print");
            this.PART_Cancel.Content = AppLocalizationManager.GetString("Cancel");
            this.RegisterUIEvents();
        }

        private void RegisterUIEvents()
        {
            this.PART_Print.Click += (s, e) =>
            {
                var model = (SelectPrintCategoriesModel)this.DataContext;
                // Keeps the model's order and takes each checked entry's Data. With nothing
                // checked, the list is empty rather than null, and the dialog still closes.
                this.PrintedSortitionInfo = model.SortitionInfos.Where(i => i.IsChecked).Select(i => i.Data).ToList();
                this.DialogResult = true;
            };
        }

        public List<SortitionInfo> PrintedSortitionInfo { get; private set; }
    }
}
