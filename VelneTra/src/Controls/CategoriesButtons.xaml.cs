/*
 * Builds a WPF grid with one row per category that has child entries or age-level logged-in users:
 * a gender-colored label, then one button per sortition entry. Each button's Tag holds its
 * SortitionInfo, and its background and tooltip show that sortition's status. They are refreshed
 * when the sortition, or for combined sortitions any qualification or final part, raises a
 * result-changed or finished event. Clicking a button stores its Tag in SelectedItem, thickens its
 * border, restores the previous one and raises ItemSelected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using VelneTra.Dto;
using VelneTra.Models;
using ZaldaRel.Sortition.Events;
using ZaldaRel.Sortition.Model;
using Sortition;
using Sortition.Implementation;
using Sortition.Implementation.Combined;

namespace VelneTra.Controls
{
    /// <summary>
    /// Interaction logic for CategoriesButtons.xaml
    /// </summary>
    public partial class CategoriesButtons : UserControl
    {
        #region public
        /// <summary>
        /// Raised after each button click with this control as sender; handlers read SelectedItem
        /// to learn which entry was chosen.
        /// </summary>
        public event RoutedEventHandler ItemSelected;

        /// <summary>
        /// Set on each click to the clicked button's Tag, a SortitionInfo; null until the first
        /// click unless set from outside.
        /// </summary>
        public object SelectedItem { get; set; }
        #endregion

        #region private
        /// <summary>
        /// Last clicked button, kept so its border can be reset to normal when another button is
        /// clicked.
        /// </summary>
        private Button OldButton { get; set; }
        /// <summary>
        /// Every button created, scanned by ChangeButtonBySortition to find the ones tied to the
        /// sortition that raised an event.
        /// </summary>
        private List<Button> Buttons { get; set; }
        #endregion

        #region constructor
        public CategoriesButtons()
        {
            // Created before InitializeButtons runs, because that method adds each new button to
            // it.
            Buttons = new List<Button>();
            InitializeComponent();
            InitializeButtons();
        }        
        #endregion

        #region methods
        private void InitializeButtons()
        {
            // The control builds its own StartOrganizationModel here, and all categories shown
            // come from it.
            DataContext = new StartOrganizationModel();
            
            // Clearing columns, rows and children first means the grid is laid out from scratch.
            gridButtons.ColumnDefinitions.Clear();
            gridButtons.RowDefinitions.Clear();
            gridButtons.Children.Clear();

            // A category gets a row only if it has at least one child or an extension with
            // logged-in users.
            var filteredCategories = ((StartOrganizationModel) DataContext).Categories.Where(a => a.Children.Count > 0 || a.DataExtension != null && a.DataExtension.LoggedInUsers.Count > 0).ToList();

            // An empty list leaves the grid blank, and it also keeps Max below from throwing on an
            // empty sequence.
            if (filteredCategories.Count==0)
                return;

            // The layout is one 180 px label column plus one 100 px column per button of the
            // widest row. For example, a maximum of 4 children and no age-level entry gives 5 columns.
            int rowsCount = filteredCategories.Count;

            int colsCount = filteredCategories.Max(a => a.Children.Count + (a.DataExtension != null && a.DataExtension.LoggedInUsers.Count > 0 ? 1 : 0));
            ColumnDefinition cd = new ColumnDefinition();
            cd.Width = new GridLength(180, GridUnitType.Pixel);
            gridButtons.ColumnDefinitions.Add(cd);
            for (int i = 0; i < colsCount; i++)
            {
                cd = new ColumnDefinition();
                cd.Width = new GridLength(100, GridUnitType.Pixel);
                gridButtons.ColumnDefinitions.Add(cd);
            }
            RowDefinition rd = new RowDefinition();
            // One 30 px row per filtered category, in list order, so the row index matches the
            // loop below.
            for (int i = 0; i < rowsCount; i++)
            {
                rd = new RowDefinition();
                rd.Height = new GridLength(30, GridUnitType.Pixel);
                gridButtons.RowDefinitions.Add(rd);
            }

            int row = 0;
            foreach (var acs in filteredCategories)
            {
                Label lb = new Label { Width = 170, Height = 26, HorizontalContentAlignment = HorizontalAlignment.Left, VerticalContentAlignment = VerticalAlignment.Center, Content = acs.Caption };
                // "M" gives light blue; any other value, null included, gives light salmon.
                lb.Background = acs.Data.Gender == "M" ? Brushes.LightBlue : Brushes.LightSalmon;

                gridButtons.Children.Add(lb);
                Grid.SetColumn(lb, 0);
                Grid.SetRow(lb, row);


                int col = 1;
                // Takes the child entries of every filtered category whose Data.Id equals this
                // one's; the next line appends the extension last, so it becomes the rightmost
                // button.
                var wcs = filteredCategories.SelectMany(a => a.Children, (a, c) => new { acs = a, wc = c }).Where(a => a.acs.Data.Id == acs.Data.Id).Select(a => a.wc.Data).ToList();
                wcs.AddRange(filteredCategories.Where(a => a.Data.Id == acs.Data.Id && a.DataExtension != null && a.DataExtension.LoggedInUsers.Count>0).Select(a=>a.DataExtension).ToList());
                foreach (var wc in wcs)
                {
                    Button btn = new Button();
                    btn.Tag = wc;
                    btn.Width = 90;
                    btn.Height = 26;
                    btn.HorizontalContentAlignment = HorizontalAlignment.Center;
                    btn.VerticalContentAlignment = VerticalAlignment.Center;

                    // Shows the weight category name, or the parent age category name when there
                    // is no weight category, then the logged-in count in brackets, such as
                    // "Name(3)".
                    btn.Content = string.Format("{0}({1})", wc.WeightCategory == null ? wc.ParentAgeCategory.Name : wc.WeightCategory.Name, wc.LoggedInUsers.Count);
                    // Finished gives green; otherwise transparent while changes are allowed, else
                    // coral.
                    btn.Background = wc.Sortition.Status == SortitionStatusEnum.Finshed ? Brushes.LightGreen : wc.Sortition.ChangesAllowed ? Brushes.Transparent : Brushes.LightCoral;
                    if (wc.Sortition is CombinedSortition)
                    {
                        // A combined sortition whose qualification is done but whose final is not
                        // turns gold, overriding the color above.
                        if (((CombinedSortition)wc.Sortition).QualificationFinished && ((CombinedSortition)wc.Sortition).FinalSortition.Status != SortitionStatusEnum.Finshed)
                            btn.Background = Brushes.Gold;
                    }

                    // At build time a tooltip is set only for types other than Regular, Altai and
                    // CompFed, and it counts unfinished fights of this sortition alone.
                    if (wc.Sortition.SortitionType != VelneTra.Sortition.Model.SortitionType.Regular && wc.Sortition.SortitionType != VelneTra.Sortition.Model.SortitionType.Altai && wc.Sortition.SortitionType != VelneTra.Sortition.Model.SortitionType.CompFed)
                        btn.ToolTip = wc.Sortition.Status == SortitionStatusEnum.Finshed ? Localization.AppLocalizationManager.GetString("Finished") : string.Format(Localization.AppLocalizationManager.GetString("RemainsMatches"), wc.Sortition.Fights.Count(f => !f.Finished));

                    btn.Click += btn_Clicked;
                    gridButtons.Children.Add(btn);
                    Grid.SetColumn(btn, col);
                    Grid.SetRow(btn, row);

                    Buttons.Add(btn);

                    // Both events route to ChangeButtonBySortition, which finds the button again
                    // by sortition id.
                    wc.Sortition.FightResultChanged += Sortition_SortitionChanged;
                    wc.Sortition.SortitionFinished += Sortition_SortitionFinished;
                    // For the "COMBN" code the sortition is cast to CombinedSortition, and its
                    // final and each qualification part are also subscribed. Their events arrive
                    // with the part as sender and are matched through ParentSortitionId.
                    if (wc.Sortition.SortitionTypeCode.Equals("COMBN"))
                    {
                        ((CombinedSortition)wc.Sortition).FinalSortition.SortitionFinished +=
                            Sortition_SortitionFinished;
                        foreach (var qsort in ((CombinedSortition)wc.Sortition).QualificationSortitions.Keys)
                        {
                            ((CombinedSortition)wc.Sortition).QualificationSortitions[qsort].FightResultChanged += Sortition_SortitionChanged;
                            ((CombinedSortition)wc.Sortition).QualificationSortitions[qsort].SortitionFinished +=
                                Sortition_SortitionFinished;
                        }
                    }                    
                    
                    col++;
                }
                row++;
            }
        }

        /// <summary>
        /// Always passes this control as sender and a fresh args object, whatever sender it
        /// receives.
        /// </summary>
        private void OnItemSelected(object sender, RoutedEventArgs e)
        {
            if (ItemSelected != null)
                ItemSelected(this, new RoutedEventArgs());
        }

        void btn_Clicked(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            // The Tag set when the button was built carries the SortitionInfo out as the
            // selection.
            SelectedItem = btn.Tag;

            // A thickness of 2 marks the current selection, and the previous button goes back to
            // 1.
            btn.BorderThickness =new Thickness(2);
            if(OldButton!=null)
                OldButton.BorderThickness = new Thickness(1);

            OldButton = btn;

            OnItemSelected(btn, new RoutedEventArgs());
        }

        private void Sortition_SortitionChanged(object sender, FightResultChangeEventArgs e)
        {
            ChangeButtonBySortition(sender);
        }

        void Sortition_SortitionFinished(object sender, EventArgs e)
        {
            ChangeButtonBySortition(sender);
        }

        private void ChangeButtonBySortition(object sender)
        {
            // The sender is the sortition that raised the event; it may be a combined one or one
            // of its parts.
            var so = sender as ISortition;
            foreach (var btn in Buttons)
            {
                var wc = ((SortitionInfo)btn.Tag);
                // Matching on the parent id as well lets events from a qualification or final part
                // update the button of the combined sortition that owns it.
                if (wc.Sortition.Id == so.Id || wc.Sortition.Id == so.ParentSortitionId)
                {
                    // Same color rules as when the button was built.
                    btn.Background = wc.Sortition.Status == SortitionStatusEnum.Finshed ? Brushes.LightGreen : wc.Sortition.ChangesAllowed ? Brushes.Transparent : Brushes.LightCoral;
                    
                    if (wc.Sortition is CombinedSortition)
                    {
                        if (((CombinedSortition)wc.Sortition).QualificationFinished && ((CombinedSortition)wc.Sortition).FinalSortition.Status != SortitionStatusEnum.Finshed)
                            btn.Background = Brushes.Gold;

                        // Remaining fights are summed over every qualification and the final. For
                        // example, 2 and 1 left in two qualifications and 4 in the final give 7.
                        int remains = 0;
                        foreach (var qsort in ((CombinedSortition)wc.Sortition).QualificationSortitions.Keys)
                        {
                            remains += ((CombinedSortition)wc.Sortition).QualificationSortitions[qsort].Fights.Count(f => !f.Finished);
                        }
                        remains += ((CombinedSortition)wc.Sortition).FinalSortition.Fights.Count(f => !f.Finished);

                        btn.ToolTip = wc.Sortition.Status == SortitionStatusEnum.Finshed ? Localization.AppLocalizationManager.GetString("Finished") : string.Format(Localization.AppLocalizationManager.GetString("RemainsMatches"), remains);
                    }
                    else
                        btn.ToolTip = wc.Sortition.Status == SortitionStatusEnum.Finshed ? Localization.AppLocalizationManager.GetString("Finished") : string.Format(Localization.AppLocalizationManager.GetString("RemainsMatches"), wc.Sortition.Fights.Count(f => !f.Finished));
                }
            }            
        }

        #endregion
    }

    /// <summary>
    /// TabItem that carries a category id and header text as plain settable properties.
    /// </summary>
    class CategoryTabItem : TabItem
    {
        public CategoryTabItem()
        {
        }

        public int CategoryId { get; set; }

        public string CategoryHeaderText { get; set; }
    }
}
