/*
 * Lets the user choose which of the current event's age categories are logged in, with one check
 * box per category, and stores the choice in the shared AppContext. LoadData builds the boxes and
 * pre-checks categories already logged in. The Checked handler keeps Continue enabled once any box
 * is checked. Continue runs Save, which rebuilds the logged-in list from the checked boxes, then
 * opens the registration view or warns if the list is empty. Cancel returns to the event detail
 * view without saving.
 */
using EvidenceTranserObjects;
using VelneTra.Context;
using AppContext = VelneTra.Context.AppContext;
using VelneTra.Controls;
using VelneTra.Localization;
using VelneTra.Infrastructure;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace VelneTra
{
    /// <summary>
    /// Interaction logic for SelectCurrentCategories.xaml
    /// </summary>
    public partial class SelectCurrentCategories : UserControl
    {
        /// <summary>
        /// Casts the application's main window so the buttons can replace its MainContent with
        /// another view.
        /// </summary>
        public MainWindow MainWindow
        {
            get { return (MainWindow)Application.Current.MainWindow; }
        }
        /// <summary>
        /// Shared context whose CurrentEvent supplies the categories and receives the saved
        /// selection.
        /// </summary>
        readonly AppContext appContext = AppContext.GetInstance();

        const Int32 NOT_SELECTED = -1;

        public SelectCurrentCategories()
        {
            InitializeComponent();
            LoadData();
            RegisterUIEvents();
        }

        private void RegisterUIEvents()
        {
            PART_Cancel.Click += new RoutedEventHandler(PART_Cancel_Click);
            PART_Continue.Click += new RoutedEventHandler(PART_Continue_Click);
        }

        private void LoadData()
        {
            var ageCategories = appContext.CurrentEvent.AgeCategories;
            itemsControl.Items.Clear();
            foreach (var categ in ageCategories)
            {
                CheckBox chkAgeCategory = new CheckBox();
                chkAgeCategory.Style = FindResource("CheckBoxBaseStyle") as Style;
                chkAgeCategory.Content = categ.Name;
                chkAgeCategory.Name = ("chk_") + (categ.Id.ToString());
                // Save splits this tag on '|' and parses the first part, e.g. Id 7, Name "U12"
                // gives "7|U12", read back as 7.
                chkAgeCategory.Tag = (categ.Id.ToString() + "|" + categ.Name);
                chkAgeCategory.IsChecked = false;
                // The handler is attached before pre-checking, so setting IsChecked true below
                // also runs it.
                chkAgeCategory.Checked += new RoutedEventHandler(chkAgeCategories_Checked);
                // Matches by Id through the comparer, so a logged-in entry that is a different
                // object with the same Id still pre-checks its box.
                if (appContext.CurrentEvent.LoggedInAgeCategories.Contains(categ, new AgeCategoryIdComparer()))
                    chkAgeCategory.IsChecked = true;

                itemsControl.Items.Add(chkAgeCategory);
            }
            PART_Continue.IsEnabled = appContext.CurrentEvent.LoggedInAgeCategories.Count > 0;
        }

        void PART_Continue_Click(object sender, RoutedEventArgs e)
        {
            // Save runs first, so with nothing checked the logged-in list is left empty before the
            // warning appears.
            Save();
            if (appContext.CurrentEvent.LoggedInAgeCategories.Count > 0)
            {
                EventRegistrationView eventRegistrationView = new EventRegistrationView();
                this.MainWindow.MainContent.Content = eventRegistrationView;
            }
            else
            {
                MessageBox.Show(AppLocalizationManager.GetString("AgeCategorySelectionWarning"), AppLocalizationManager.GetString("Error"), MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        private void Save()
        {
            // A fresh list replaces the previous selection as a whole, so unchecked categories
            // drop out.
            IList<AgeCategoryDto> LoggedInAgeCategories = new List<AgeCategoryDto>(0);
            foreach (var ageCateg in itemsControl.Items)
            {
                if (ageCateg is CheckBox)
                {
                    CheckBox currentChk = (CheckBox)ageCateg;
                    if (currentChk.IsChecked.HasValue && currentChk.IsChecked.Value)
                    {
                        string[] ageCategoryInfo = currentChk.Tag.ToString().Split('|');
                        int ageCategoryid = Int32.Parse(ageCategoryInfo[0]);
                        // A checked Id not found among the event's categories is skipped.
                        var selectedAgeCateg = appContext.CurrentEvent.AgeCategories.Where(i => i.Id == ageCategoryid).FirstOrDefault();
                        if (selectedAgeCateg != null)
                            LoggedInAgeCategories.Add(selectedAgeCateg);
                    }
                }
            }
            appContext.CurrentEvent.LoggedInAgeCategories = LoggedInAgeCategories;
        }

        void PART_Cancel_Click(object sender, RoutedEventArgs e)
        {
            EventDetail eventDetail = new EventDetail();
            this.MainWindow.MainContent.Content = eventDetail;
        }

        /// <summary>
        /// Runs only when a box becomes checked, and stops at the first checked box it finds.
        /// </summary>
        void chkAgeCategories_Checked(object sender, RoutedEventArgs e)
        {
            foreach (var ageCateg in itemsControl.Items)
            {
                if (ageCateg is CheckBox)
                {
                    CheckBox currentChk = (CheckBox)ageCateg;
                    if (currentChk.IsChecked.HasValue && currentChk.IsChecked.Value)
                    {
                        PART_Continue.IsEnabled = true;
                        return;
                    }
                }
            }
            PART_Continue.IsEnabled = false;
        }

        /// <summary>
        /// Treats two categories as equal when their Ids match, with a hash taken from the Id alone
        /// so that it agrees with Equals.
        /// </summary>
        private class AgeCategoryIdComparer : IEqualityComparer<AgeCategoryDto>
        {
            public bool Equals(AgeCategoryDto x, AgeCategoryDto y)
            {
                if (x.Id == y.Id) return true;

                return false;
            }

            public int GetHashCode(AgeCategoryDto x)
            {
                return x.Id.GetHashCode();
            }
        }
    }
}
