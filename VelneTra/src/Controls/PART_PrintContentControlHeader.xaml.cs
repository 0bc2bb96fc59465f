/*
 * Fills the text blocks of a print header: the event name from the shared AppContext, today's
 * date, the localized weight-category label, the weight and a user count. All values are computed
 * inside each AttachHeader call, so the date shown is the moment of that call.
 */
namespace VelneTra.Controls
{
    using System;
    using System.Collections.Generic;
    using System.Windows.Controls;
    using VelneTra.Context;
    using AppContext = VelneTra.Context.AppContext;
    using VelneTra.Localization;

    using EvidenceTranserObjects;

    public partial class PART_PrintContentControlHeader : UserControl
    {
        public PART_PrintContentControlHeader()
        {
            this.InitializeComponent();
        }

        public void AttachHeader(string categoryDescription, WeightCategoryDto weightCategory, IList<UserDto> loggedInUsers)
        {
            var evento = AppContext.GetInstance().CurrentEvent;

            this.PART_EventName.Text = evento.Name;
            // The weekday name comes first, then day.month.year, formatted and upper-cased using
            // the current culture.
            this.PART_CurrentDate.Text = DateTime.Now.ToString("dddd, dd.MM.yyyy").ToUpper();
            this.PART_CurrentWeightCategory.Text = string.Format("{0}: {1}",
                AppLocalizationManager.GetString("WeightCategory"), categoryDescription);
            // A null category shows "(N/A) kg".
            this.PART_CurrentWeight.Text = string.Format("{0} kg", weightCategory == null ? "(N/A)" : weightCategory.Name);
            // A null user list counts as zero; three users give "(3 " plus the localized Racers
            // text and ")".
            this.PART_UsersCount.Text = string.Format("({0} {1})", loggedInUsers == null ? 0 : loggedInUsers.Count, AppLocalizationManager.GetString("Racers"));
        }
    }
}
