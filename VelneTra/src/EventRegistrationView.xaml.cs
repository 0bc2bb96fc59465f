/*
 * Shows who is registered for the current event in a WPF user control, with one tab for all
 * registrations and one tab per age category of the event. The constructor wires the buttons and
 * then LoadData builds the tabs once. RefreshData fetches the full registration list from the
 * facade again and splits it into the category tabs by EventAgeCategoryId. Deleting a registration
 * calls RefreshData afterwards, while a sortition-number edit is saved through the facade without
 * a refresh. Navigation swaps MainWindow.MainContent inside MainWindow.LoadContent, and the update
 * view is handed this control as its ReturnPage.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using VelneTra.Context;
using VelneTra.Controls;
using VelneTra.Localization;
using EvidenceTranserObjects;
using IRefresheable = VelneTra.Server.IRefresheable;
using AppContext = VelneTra.Context.AppContext;
using DataGridRowEditEndingExEventArgs = VelneTra.Controls.DataGridRowEditEndingExEventArgs;

namespace VelneTra
{
    /// <summary>
    /// Interaction logic for EventRegistrationView.xaml
    /// </summary>
    public partial class EventRegistrationView : UserControl, IRefresheable
    {
        /// <summary>
        /// The cast throws InvalidCastException if the application's main window is not a
        /// MainWindow.
        /// </summary>
        public MainWindow MainWindow
        {
            get { return (MainWindow)Application.Current.MainWindow; }
        }

        /// <summary>
        /// LoadData and RefreshData dereference CurrentEvent, so the shared context must have an
        /// event selected before this view is constructed.
        /// </summary>
        private readonly AppContext appContext = AppContext.GetInstance();

        public EventRegistrationView()
        {
            // InitializeComponent must run first, because it assigns the named PART_ fields and
            // the grids and tab control that the next two calls use.
            InitializeComponent();
            RegisterUIEvents();
            LoadData();
        }

        private void RegisterUIEvents()
        {
            PART_Register.Click += PART_Register_Click;
            PART_RegisterManually.Click += PART_RegisterManually_Click;

            PART_Cancel.Click += PART_Cancel_Click;
        }


        /// <summary>
        /// This builds the tab items and must run only once, since calling it again would append a
        /// second set of tabs.
        /// </summary>
        private void LoadData()
        {
            // only categories that are flagged for the current event registration
            lstCategories.ItemsSource = appContext.CurrentEvent.LoggedInAgeCategories;
            lstCategories.DisplayMemberPath = @"Name";

            // This list only gives the initial header count; the RefreshData call at the end
            // fetches it again and replaces the grid source and header.
            ObservableCollection<UserDto> allUsers = appContext.EvidenceFacade.GetAllRegistered(appContext.CurrentEvent.Id);
            dataGrid_AgeCategories.ItemsSource = appContext.CurrentEvent.AgeCategories;

            RegisteredUsersGrid allUsersGrid = new RegisteredUsersGrid {DataSource = allUsers};
            allUsersGrid.UserChanged += registeredUser_change;
            allUsersGrid.UserDeleted += registeredUser_delete;

            CategoryTabItem allusersTabItem = new CategoryTabItem();
            // RefreshData recognises the all-categories tab by this exact name, so both strings
            // must change together.
            allusersTabItem.Name = "tabItemAllcategories";
            allusersTabItem.Style = FindResource("TabItemBaseStyle") as Style;
            allusersTabItem.Content = allUsersGrid;
            allusersTabItem.Header = string.Format("{0} ({1})", AppLocalizationManager.GetString("AllCategories"),
                                                   allUsers.Count());
            tabControllUsers.Items.Add(allusersTabItem);

            foreach (AgeCategoryDto ageCategory in appContext.CurrentEvent.AgeCategories)
            {
                // create category user grid
                // create additional properties for updatind grid after modifications
                RegisteredUsersGrid registeredUsersGrid = new RegisteredUsersGrid(true);
                registeredUsersGrid.UserChanged += registeredUser_change;
                registeredUsersGrid.UserDeleted += registeredUser_delete;
                // Only the category grids subscribe to RowEditEnding, so row edits that end in the
                // all-categories grid are not saved by this view.
                registeredUsersGrid.RowEditEnding += dataGrid_WeightCategories_RowEditEnding;

                CategoryTabItem tabItem = new CategoryTabItem();
                tabItem.Content = registeredUsersGrid;
                tabItem.Header = ageCategory.Name;
                tabItem.Style = FindResource("TabItemBaseStyle") as Style;
                // CategoryId is the key RefreshData matches against the grouped users.
                // CategoryHeaderText restores the plain header when a category has no
                // registrations.
                tabItem.CategoryId = ageCategory.Id;
                tabItem.CategoryHeaderText = ageCategory.Name;
                tabControllUsers.Items.Add(tabItem);
            }

            RefreshData();
        }


        /// <summary>
        /// Open Users.xaml as User control 
        ///  as Manually registration
        ///  for select category user should be registered for
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PART_RegisterManually_Click(object sender, RoutedEventArgs e)
        {

            // ManualRegistration is set on the shared context before EventUsersView is
            // constructed. The other register button sets it to false in the same way.
            MainWindow.LoadContent(delegate
                                       {
                                           appContext.ManualRegistration = true;

                                           EventUsersView eventUsersView = new EventUsersView();

                                           MainWindow.MainContent.Content =
                                               eventUsersView;
                                       });
        }

        /// <summary>
        /// Open Users.xaml as UserControl
        ///  as automatic users registration
        ///  user gets registered in category according to his age
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PART_Register_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.LoadContent(delegate
                                       {
                                          appContext.ManualRegistration = false;
                                           EventUsersView eventUsersView = new EventUsersView();

                                           MainWindow.MainContent.Content =
                                               eventUsersView;

                                       });

        }

        private void PART_Cancel_Click(object sender, RoutedEventArgs e)
        {
            // Cancel only navigates back to EventDetail and saves nothing.
            MainWindow.LoadContent(delegate
                                       {
                                           EventDetail eventDetail = new EventDetail();

                                           MainWindow.MainContent.Content =
                                               eventDetail;
                                       });
        }

        /// <summary>
        /// The sender must be a RegisteredUsersGrid, or the cast throws. The handler does nothing
        /// when no row is selected or the user answers No. Otherwise it deletes by
        /// UsersRegistrationId, not by user id, and then reloads every tab.
        /// </summary>
        private void registeredUser_delete(object sender, RoutedEventArgs e)
        {
            RegisteredUsersGrid grid = (RegisteredUsersGrid)
                                       sender;
            if (grid.SelectedUser == null)
                return;

            MessageBoxResult result =
                MessageBox.Show(AppLocalizationManager.GetString("DeleteRacerFromReaedQuestion"),
                                AppLocalizationManager.GetString("ConfirmationRequired"), MessageBoxButton.YesNo,
                                MessageBoxImage.Question);

            //  только если хочет удалить
            if (result == MessageBoxResult.Yes)
            {
                UserDto liUser = grid.SelectedUser;
                appContext.EvidenceFacade.DeleteUser(liUser.UsersRegistrationId);
                RefreshData();
            }
        }

        /// <summary>
        /// The selected user is read inside the delegate and handed to the update view together
        /// with this control as ReturnPage.
        /// </summary>
        private void registeredUser_change(object sender, RoutedEventArgs e)
        {
            RegisteredUsersGrid registeredUsersGrid = (RegisteredUsersGrid)
                                                      sender;

            if (registeredUsersGrid.SelectedUser == null)
                return;

            MainWindow.LoadContent(delegate
                                       {
                                           EventUsersUpdateView updateView = new EventUsersUpdateView();
                                           updateView.CurrentUser = registeredUsersGrid.SelectedUser;
                                           updateView.ReturnPage = this;

                                           MainWindow.MainContent.Content =
                                              updateView;
                                       });
        }


        /// <summary>
        /// Example: registrations with category ids 3, 3 and 5, and tabs for 3, 5 and 7. The all
        /// tab shows three users with "(3)". Tab 3 gets two users with "Name (2)" and tab 5 gets
        /// "(1)". Tab 7 gets a null DataSource and its bare name. Users whose category id matches
        /// no tab appear only in the all tab.
        /// </summary>
        public void RefreshData()
        {
            // loads whole list of registered users
            ObservableCollection<UserDto> allUsers = appContext.EvidenceFacade.GetAllRegistered(appContext.CurrentEvent.Id);

            // GroupBy is deferred, so the Where below regroups the list for every tab. Each key
            // occurs once, so SingleOrDefault returns a group or null and never throws.
            IEnumerable<IGrouping<int, UserDto>> groupedByCategories = allUsers.GroupBy(liu => liu.EventAgeCategoryId);

            // Each item is cast to CategoryTabItem, which holds for every tab LoadData adds.
            foreach (CategoryTabItem tabItem in tabControllUsers.Items)
            {
                // search grids for "All categories"
                // get their items source (current user list)
                if (tabItem.Name.Equals("tabItemAllcategories"))
                {
                    RegisteredUsersGrid registeredUsersGrid = (RegisteredUsersGrid)tabItem.Content;
                    registeredUsersGrid.DataSource = allUsers;

                    tabItem.Header = string.Format("{0} ({1})", AppLocalizationManager.GetString("AllCategories"),
                                                   allUsers.Count());
                    // for tabs with categories
                    // search grids with users (excluding "All categories")

                }
                else
                {
                    // collect users by category key  
                    IGrouping<int, UserDto> users =
                        groupedByCategories.Where(u => u.Key == tabItem.CategoryId).SingleOrDefault();

                    // load user list for cuerrent category
                    RegisteredUsersGrid registeredUsersGrid = (RegisteredUsersGrid)tabItem.Content;
                    // A null group means no registrations in this category, so the grid is emptied
                    // instead of keeping the previous list.
                    if (users == null)
                    {
                        registeredUsersGrid.DataSource = null;
                        tabItem.Header = tabItem.CategoryHeaderText;
                    }
                    else
                    {
                        // update list sourse
                        registeredUsersGrid.DataSource = new ObservableCollection<UserDto>(users.AsEnumerable());
                        // update header
                        tabItem.Header = users.First().EventAgeCategory + " (" +
                                      users.Count() + ")";
                    }
                }
            }
        }
        /// <summary>
        /// TryParse leaves sortNumber at 0 when parsing fails. For example, "12" stores 12, while
        /// "abc" or an empty value stores 0, and either value is saved at once.
        /// </summary>
        private void dataGrid_WeightCategories_RowEditEnding(object sender, DataGridRowEditEndingExEventArgs e)
        {
            UserDto liu = e.Row.Item as UserDto;

            int sortNumber = 0;
            Int32.TryParse(e.NewValue, out sortNumber);
            // Rows whose item is not a UserDto are ignored. The grid is not refreshed after the
            // save, so the tab keeps its current ordering and header.
            if (liu != null)
            {
                liu.SortitionNumber = sortNumber;
                SaveUser(liu);
            }

        }

        /// <summary>
        /// Failures are caught and shown with the exception message, so the caller continues as if
        /// the save succeeded. The finally block restores the arrow cursor on both paths.
        /// </summary>
        private void SaveUser(UserDto user)
        {
            Cursor = Cursors.Wait;
            try
            {
                appContext.EvidenceFacade.UpdateUser(user);
            }
            catch (Exception ex)
            {
                MessageBox.Show(string.Format("{0} {1}", AppLocalizationManager.GetString("UnableToSaveChanges"), ex.Message),
                                AppLocalizationManager.GetString("Error"));
            }
            finally
            {
                Cursor = Cursors.Arrow;
            }
        }
    }

    /// <summary>
    /// The flag can only be set through the constructor, so instances cannot be changed after they
    /// are created.
    /// </summary>
    public sealed class SuccessResultGeneralEvent : EventArgs
    {
        public bool IsSuccess { get; private set; }

        public SuccessResultGeneralEvent(bool isSuccess)
        {
            IsSuccess = isSuccess;
        }
    }
}
