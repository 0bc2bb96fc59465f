/*
 * Lets the user choose entries from a tree of parent categories and their children, then opens the
 * event organisation screen for the chosen ones. The constructor binds a new
 * StartOrganizationModel as DataContext and wires the three buttons. Continue reads that model
 * back from DataContext, collects the checked children and builds an EventOrganisationModel from
 * them. Cancel and Continue swap the content of the main window's MainContent, while Settings
 * opens a modal dialog owned by that window.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using ContextMenu = System.Windows.Controls.ContextMenu;
using MenuItem = System.Windows.Controls.MenuItem;
using EvidenceTranserObjects;
using VelneTra.Localization;
using VelneTra.Models;
using VelneTra.Dto;
using VelneTra.Infrastructure;

namespace VelneTra
{
    /// <summary>
    /// Interaction logic for StartOrganisationView.xaml
    /// </summary>
    public partial class StartOrganisationView : UserControl
    {
        [Obsolete("Presunou do lokalizovanych resources! (Galvilia)")]
        private const string HELP_TEXT = "Vyberte váhové kategorie pro které chcete zadávat výsledky losování.";
  
        public StartOrganisationView()
        {
            InitializeComponent();

            // The Continue handler casts DataContext back to StartOrganizationModel, so binding
            // any other type here would make that cast throw.
            DataContext = new StartOrganizationModel();

            textHelp.Text = HELP_TEXT;

            RegisterUIEvents();

        }

        private void RegisterUIEvents()
        {

            PART_Cancel.Click += PART_Cancel_Click;
            PART_Settings.Click += PART_Settings_Click;
            PART_Continue.Click += PART_Continue_Click;
  
        }

        /// <summary>
        /// Event handler for Cancel menu item
        /// </summary>
        private void PART_Cancel_Click(object sender, RoutedEventArgs e)
        {
            
            // Go to launch screen
            WelcomeScreenView wsv = new WelcomeScreenView();
            MainWindow.MainContent.Content = wsv;
        }

        /// <summary>
        /// Event handler for Continue menu item
        /// </summary>
        private void PART_Continue_Click(object sender, RoutedEventArgs e)
        {
            var model = (StartOrganizationModel)DataContext;
            // Flattens every parent's Children and keeps only the Data of checked children; a
            // checked parent without children adds nothing here.
            var lentt = model.Categories.SelectMany(ac => ac.Children,
                (ac, wc) => new {ac, wc})
                .Where(a => a.wc.IsChecked)
                .Select(a => a.wc.Data)
                .ToList();

            // With nothing checked, a localized warning is shown and the view stays as it is.
            if(lentt.Count < 1)
            {
                MessageBox.Show(AppLocalizationManager.GetString("WeightCategorySelectionWarning"), AppLocalizationManager.GetString("Error"), MessageBoxButton.OK, MessageBoxImage.Hand);
            }
            else
            {
                // The list keeps parent-then-child order, so the first child of the earliest
                // parent with a checked child becomes the initial entry.
                EventOrganisationModel eventOrganizationModel = new EventOrganisationModel(lentt, lentt.First());

                // The next view is built inside the callback handed to LoadContent rather than
                // here.
                MainWindow.LoadContent(
                    () => {
                        EventOrganisationView eventOrgView = new EventOrganisationView(eventOrganizationModel);
                        MainWindow.MainContent.Content = eventOrgView;
                    }
                );

            }
        }

        public MainWindow MainWindow
        {
            // Casts on every access, so it throws if the application's main window is not a
            // MainWindow.
            get { return (MainWindow)Application.Current.MainWindow; }
        }

        /// <summary>
        /// Event handler for Settings menu item
        /// </summary>
        private void PART_Settings_Click(object sender, RoutedEventArgs e)
        {
            var configForm = new Controls.PART_AppSettings();
            configForm.Owner = MainWindow;
            // ShowDialog blocks this handler until the settings window is closed.
            configForm.ShowDialog();

        }

    }
}
