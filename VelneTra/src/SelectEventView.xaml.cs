/*
 * A user control that lists the events from the evidence facade. When one is confirmed, it reads
 * that event in full, makes it AppContext's current event, and replaces the main window's content
 * with the page chosen at construction. Continue and a double-click both go through OpenSelected,
 * and Cancel returns to the welcome screen. The MainWindow property casts the application's main
 * window, so this control works only when that window is a MainWindow.
 */
using System.Windows;
using System.Windows.Controls;
using EvidenceTranserObjects;
using VelneTra.Localization;
using AppContext = VelneTra.Context.AppContext;

namespace VelneTra
{
    /// <summary>
    /// Lists the events; the one picked becomes the current event and the page NextPageEnum names
    /// opens.
    /// </summary>
    public partial class SelectEventView : UserControl
    {
        public enum NextPageEnum
        {
            EventDetail,
            StartSortition,
            StartOrganization
        }

        private readonly AppContext appContext = AppContext.GetInstance();
        /// <summary>
        /// Set once by the constructor; OpenSelected uses it to choose the page to open.
        /// </summary>
        private readonly NextPageEnum nextPage;

        public SelectEventView(NextPageEnum nextPage)
        {
            this.InitializeComponent();
            this.nextPage = nextPage;
            this.textHelp.Text = AppLocalizationManager.GetString("ListOfAvailableRaces");
            this.PART_Events.Columns[0].Header = AppLocalizationManager.GetString("Name");
            this.PART_Events.Columns[1].Header = AppLocalizationManager.GetString("Start");
            this.PART_Events.Columns[2].Header = AppLocalizationManager.GetString("End");
            // The event list is read once, when the control is created, and is not refreshed
            // afterwards.
            this.PART_Events.ItemsSource = appContext.EvidenceFacade.GetEvents();
            this.RegisterUIEvents();
        }

        public MainWindow MainWindow
        {
            get { return (MainWindow)Application.Current.MainWindow; }
        }

        private void RegisterUIEvents()
        {
            PART_Cancel.Click += (s, e) =>
            {
                // Go to launch screen
                MainWindow.MainContent.Content = new WelcomeScreenView();
            };
            PART_Continue.Click += (s, e) => this.OpenSelected();
            PART_Events.MouseDoubleClick += (s, e) => this.OpenSelected();
        }

        private void OpenSelected()
        {
            var selected = PART_Events.SelectedItem as EventDto;
            // With no row selected, nothing happens and no message is shown.
            if (selected == null)
                return;

            // Both the read and the page switch run inside LoadContent, in this order, so
            // CurrentEvent is set before the next page is constructed.
            MainWindow.LoadContent(() =>
            {
                // The list holds events without their categories, so the whole event is read.
                appContext.CurrentEvent = appContext.EvidenceFacade.GetEvent(selected.Id);
                // A value outside these three cases leaves the current content in place, although
                // CurrentEvent has already changed.
                switch (nextPage)
                {
                    case NextPageEnum.EventDetail:
                        MainWindow.MainContent.Content = new EventDetail();
                        break;
                    case NextPageEnum.StartSortition:
                        MainWindow.MainContent.Content = new StartSortition();
                        break;
                    case NextPageEnum.StartOrganization:
                        MainWindow.MainContent.Content = new StartOrganisationView();
                        break;
                }
            });
        }
    }
}
