/*
 * Lets the user choose weight categories and opens the sortition creation screen for them. The
 * model is kept in a field and also bound as DataContext. Continue gathers the Data of checked
 * children plus the DataExtension of checked parents that have no children. It passes that list,
 * with its first item, to CreateSortitionModel. Cancel, wired as a lambda, returns to the welcome
 * screen by replacing MainContent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using ContextMenu = System.Windows.Controls.ContextMenu;
using MenuItem = System.Windows.Controls.MenuItem;
using EvidenceTranserObjects;
using VelneTra.Models;
using VelneTra.Dto;
using VelneTra.Localization;
using VelneTra.Infrastructure;

namespace VelneTra
{
    /// <summary>
    /// Interaction logic for StartSortition.xaml
    /// </summary>
    public partial class StartSortition : UserControl
    {
        [Obsolete("Bude presunuto do lokalizovanych resources! (Galvilia)")]
        private const string HELP_TEXT = "Vyberte váhové kategorie pro které chcete vygenerovat losování.";
        /// <summary>
        /// Kept as a field so Continue can read it without casting DataContext.
        /// </summary>
        private StartSortitionModel model;
        
        public StartSortition()
        {
            InitializeComponent();

            model = new StartSortitionModel();

            RegisterUIEvents();

            DataContext = model;
            textHelp.Text = HELP_TEXT;
        }

        private void RegisterUIEvents()
        {
            PART_Cancel.Click += (s, e) =>
                                     {
                                         // Go to launch screen
                                         var wsv = new WelcomeScreenView();
                                         MainWindow.MainContent.Content = wsv;
                                         
                                     };

            PART_Continue.Click += PART_Continue_Click;
        }

        private void PART_Continue_Click(object sender, RoutedEventArgs e)
        {
            var weightCategories = model.Categories.SelectMany(ac => ac.Children,
                                          (ac, wc) => new {ac, wc})
                .Where(a => a.wc.IsChecked)
                .Select(a => a.wc.Data).ToList();
            
            // A parent with no children counts as a selectable entry itself. These parents are
            // appended after all checked children. The non-short-circuit & evaluates
            // Children.Count even for unchecked parents.
            weightCategories.AddRange(model.Categories.Where( ac => ac.IsChecked & ac.Children.Count == 0).Select(ac => ac.DataExtension).ToList());

            if(weightCategories.Count < 1)
            {
                MessageBox.Show(AppLocalizationManager.GetString("WeightCategorySelectionWarning"), AppLocalizationManager.GetString("Error"), MessageBoxButton.OK, MessageBoxImage.Hand);
            }
            else
            {
                // Example: checked children A and B plus a checked childless parent C give [A, B,
                // C], and A becomes the initial entry.
                CreateSortitionModel createSortitionModel = new CreateSortitionModel(weightCategories, weightCategories.First());

                // The CreateSortition view is only constructed when LoadContent invokes this
                // callback.
                MainWindow.LoadContent(
                    () =>
                    {
                        CreateSortition createSortition = new CreateSortition(createSortitionModel);
                        MainWindow.MainContent.Content = createSortition;
                    }
                );               
            }
        }

        public MainWindow MainWindow
        {
            // Casts on every access, so it throws if the main window is not a MainWindow.
            get { return (MainWindow)Application.Current.MainWindow; }
        }

    }
}
