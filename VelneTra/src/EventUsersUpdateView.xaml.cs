/*
 * Edits a registered user of the current event. On load it keeps only the event's age categories
 * that match the user's gender, stores them on the shared app context, then sets up the detail
 * control and hands it the user. Finish saves the edited user, deletes the sortition for that
 * user's event, age and weight categories, then goes back. Storno goes back without saving.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using EvidenceTranserObjects;
using VelneTra.Context;
using VelneTra.Controls;
using VelneTra.Server;
using AppContext = VelneTra.Context.AppContext;
using System.Collections.ObjectModel;

namespace VelneTra
{
    /// <summary>
    /// Interaction logic for EventUsersUpdateView.xaml
    /// </summary>
    public partial class EventUsersUpdateView : UserControl
    {
        private const int NOT_SELECTED = -1;

        private readonly AppContext appContext = VelneTra.Context.AppContext.GetInstance();
        public UserDto CurrentUser { get; set; }
        public MainWindow MainWindow
        {
            get { 
                return (MainWindow) Application.Current.MainWindow;
            }
        }
        /// <summary>
        /// Page shown again when leaving this view. It is refreshed first if it implements
        /// IRefresheable.
        /// </summary>
        public object ReturnPage { get; set; }


        private UserDto currentUser = null;

        public EventUsersUpdateView()
        {
            InitializeComponent();
            RegisterUIEvents();
        }

        private void RegisterUIEvents()
        {
            PART_Storno.Click += (s, e) => { NaviagateToPreviousPage(); };
            PART_Finish.Click += PART_Finish_Click;
        }

        void PART_Finish_Click(object sender, RoutedEventArgs e)
        {
            var user = registeredUserDetail.User;

            // Update user in database
            appContext.EvidenceFacade.UpdateUser(user);
            // The category ids are read from the edited user, so the sortition removed is the one
            // for the categories just saved.
            this.DeleteSortition(user);
            NaviagateToPreviousPage();

        }

        private void NaviagateToPreviousPage()
        {
            // Refreshing before the content is assigned means the return page appears with
            // reloaded data.
            MainWindow.LoadContent(delegate {
                var refreshVm = ReturnPage as IRefresheable;
                if(refreshVm != null) {
                    refreshVm.RefreshData();
                }
                MainWindow.MainContent.Content = ReturnPage;
            });
        }

        private void registeredUserDetail_Loaded(object sender, RoutedEventArgs e)
        {
            var ageCategories = new ObservableCollection<AgeCategoryDto>(appContext.CurrentEvent.AgeCategories);
            // CurrentUser must be set before the control loads, or this line throws a null
            // reference.
            var filteredByGender = ageCategories.Where(p => p.Gender == this.CurrentUser.Gender).ToList();
            // The filtered list is stored before Initialize runs, so the detail control reads only
            // gender-matching categories.
            appContext.CurrentEvent.LoggedInAgeCategories = filteredByGender;
            this.registeredUserDetail.Initialize();
            this.registeredUserDetail.FillCategoryData = true;
            this.registeredUserDetail.User = this.CurrentUser;
        }

        private void DeleteSortition(UserDto userDto)
        {
            var eventId = AppContext.GetInstance().CurrentEvent.Id;
            var ageCategoryId = userDto.EventAgeCategoryId;
            var weightCategoryId = userDto.EventWeightCategoryId;
            AppContext.GetInstance().EvidenceFacade.DeleteSortition(eventId, ageCategoryId, weightCategoryId);
        }
    }
}
