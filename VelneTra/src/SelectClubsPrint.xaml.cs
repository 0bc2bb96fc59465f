/*
 * A modal dialog that, when Print is clicked, collects the Data of every checked entry in the
 * DataContext's SelectPrintClubsModel into printedClubDto and closes with a true result.
 * printedClubDto stays null unless Print is clicked.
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
    /// Lets the user tick the clubs whose draws are printed; the caller sets a
    /// SelectPrintClubsModel as DataContext.
    /// </summary>
    public partial class SelectClubsPrint : Window
    {
        public List<PrintClubDto> printedClubDto;

        public SelectClubsPrint()
        {
            this.InitializeComponent();
            this.Title = AppLocalizationManager.GetString("PrintSelectedClubs");
            this.PART_Print.Content = AppLocalizationManager.GetString("Print");
            this.PART_Cancel.Content = AppLocalizationManager.GetString("Cancel");
            this.RegisterUIEvents();
        }

        private void RegisterUIEvents()
        {
            this.PART_Print.Click += (s, e) =>
            {
                // The cast fails with an exception unless DataContext is a SelectPrintClubsModel,
                // so the caller must set it before showing the window.
                var model = (SelectPrintClubsModel)this.DataContext;
                this.printedClubDto = model.SortitionInfos.Where(i => i.IsChecked).Select(i => i.Data).ToList();
                this.DialogResult = true;
            };
        }
    }
}
