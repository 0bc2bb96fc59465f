/*
 * Shows the detail screen of the current event: a header bound to the event record, an editable
 * grid of its age categories, and nested tabs listing registered racers by age category and weight
 * category. LoadData builds the tab tree once from appContext.CurrentEvent. RefreshData later
 * refills every grid and header count from a fresh GetAllRegistered call, so handlers that change
 * data through EvidenceFacade end by calling it. Edit, delete, sortition and weight-category
 * events from every grid are wired to the same shared handlers. Other buttons export registrations
 * to CSV, import a CSV into a synchronization dialog, and write PDF lists that are either printed
 * directly or left on disk.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using VelneTra.Context;
using AppContext = VelneTra.Context.AppContext;
using VelneTra.Controls;
using VelneTra.Exceptions;
using VelneTra.Helpers;
using VelneTra.Localization;
using VelneTra.Reporting.Pdf;
using VelneTra.Server;
using EvidenceTranserObjects;
using log4net;
using System.Reflection;
using System.IO;
using System.Text;
using System.Runtime.CompilerServices;

namespace VelneTra
{
    /// <summary>
    /// Interaction logic for EventDetail.xaml
    /// </summary>
    public partial class EventDetail : UserControl, IRefresheable
    {
        /// <summary>
        /// Resolves the host window on each access by casting Application.Current.MainWindow. It is
        /// used as the owner of modal dialogs and to swap the main content.
        /// </summary>
        public MainWindow MainWindow
        {
            get { return (MainWindow)Application.Current.MainWindow; }
        }

        /// <summary>
        /// Shared application state. CurrentEvent and CurrentEventId must already be set before
        /// this control is constructed, because LoadData reads them at once.
        /// </summary>
        private readonly AppContext appContext = AppContext.GetInstance();
        /// <summary>
        /// One logger per declaring type, shared by all instances.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Builds and fills the tab tree before button handlers are attached. The print manager
        /// defaults to direct PDF printing and can be replaced through the public PrintManager
        /// setter.
        /// </summary>
        public EventDetail()
        {
            InitializeComponent();
            LoadData();
            RegisterUIEvents();
            this.PrintManager = new Reporting.Pdf.Printing.PdfDirectPrintManager();
        }

        /// <summary>
        /// Attaches each button handler once. Calling this a second time would attach duplicates,
        /// and each action would then run twice per click.
        /// </summary>
        private void RegisterUIEvents()
        {
            this.PART_Cancel.Click += new RoutedEventHandler(PART_Cancel_Click);
            PART_Export.Click += (s, e) => { ExportUsers(); };
            PART_StartRegistering.Click += new RoutedEventHandler(PART_StartRegistering_Click);
            PART_ExportData.Click += (s, e) => { ExportData(); };
            PART_SaveAgeCategories.Click += new RoutedEventHandler(PART_SaveAgeCategories_Click);
            PART_Export_Current.Click += new RoutedEventHandler(PART_Export_Current_Click);
            PART_Import.Click += (s, e) => { ImportData(); };
            PART_Print.Click += new RoutedEventHandler(PART_Print_Click);
            PART_PrintWeight.Click += new RoutedEventHandler(PART_PrintByWeight_Click);
        }

        /// <summary>
        /// Updates listview
        /// </summary>
        private void LoadData()
        {
            // Builds the tab tree: first one all-categories tab, then one tab per age category in
            // the order of CurrentEvent.AgeCategories, each holding weight-category sub-tabs.
            // Grids start empty here, and the final RefreshData call fills them.
            var evDto = appContext.EvidenceFacade.GetEvent(appContext.CurrentEvent.Id);
            // The header grid binds to a freshly loaded event DTO, while the age-category grid and
            // the tabs below use the cached CurrentEvent.
            PART_DetailHeaderGrid.DataContext = evDto;

            ObservableCollection<UserDto> registeredUsersList = appContext.EvidenceFacade.GetAllRegistered(appContext.CurrentEvent.Id);

            // Binds directly to the cached list, so edits in this grid change the in-memory DTOs
            // that PART_SaveAgeCategories_Click later reads back.
            dataGrid_AgeCategories.ItemsSource = appContext.CurrentEvent.AgeCategories;

            // Write all registered
            RegisteredUsersGrid registeredUsersGrid = new RegisteredUsersGrid();
            registeredUsersGrid.DataSource = registeredUsersList;
            registeredUsersGrid.UserChanged += registeredUser_change;
            registeredUsersGrid.UserDeleted += registeredUser_delete;
            CategoryTabItem allRegisteredTab = new CategoryTabItem();
            // RefreshData recognises this tab by this exact Name and gives it the full unfiltered
            // list. Under another name it would be handled as an age-category tab.
            allRegisteredTab.Name = "tabItemAllcategories";
            allRegisteredTab.Content = registeredUsersGrid;
            allRegisteredTab.Style = this.FindResource("TabItemBaseStyle") as Style;
            allRegisteredTab.Header = String.Format("{0} ({1})", AppLocalizationManager.GetString("AllCategories"), registeredUsersList.Count());
            tabControllUsers.Items.Add(allRegisteredTab);

            // Write by categories
            foreach (AgeCategoryDto ageCategory in appContext.CurrentEvent.AgeCategories)
            {
                RegisteredUsersGrid userGridAge = null;
                userGridAge = new RegisteredUsersGrid();
                userGridAge.UserChanged += registeredUser_change;
                userGridAge.UserDeleted += registeredUser_delete;

                CategoryTabItem tabAgeCategory = new CategoryTabItem();
                tabAgeCategory.Content = userGridAge;
                tabAgeCategory.Style = this.FindResource("TabItemBaseStyle") as Style;
                tabAgeCategory.Header = ageCategory.Name;

                // Only age categories with Gender "B" get sortition editing and the create and
                // change weight-category commands on their grids.
                if (ageCategory.Gender == "B")
                {
                    userGridAge.RowEditEnding += dataGrid_WeightCategories_RowEditEnding;
                    userGridAge.AllowCategories();
                    userGridAge.CategoryCreated += registeredUser_CategoryCreated;
                    userGridAge.CategoryChanged += registeredUser_CategoryChanged;

                }

                // CategoryId ties the tab to its age category. RefreshData, the printing handlers,
                // the export of the current tab and the category handlers all read it from the
                // selected tab.
                tabAgeCategory.CategoryId = ageCategory.Id;
                tabAgeCategory.CategoryHeaderText = ageCategory.Name;
                tabControllUsers.Items.Add(tabAgeCategory);
                // Replaces the Content set above with a nested TabControl, so every age tab ends
                // up holding weight-category sub-tabs rather than a grid.
                this.CreateWeightCategoriesTab(ageCategory, tabAgeCategory);
            }

            RefreshData();
        }

        /// <summary>
        /// Fills an age tab with weight-category sub-tabs. For Gender "B" there is first an extra
        /// tab with CategoryId -1, then one tab per weight category that belongs to the current
        /// event or has CalendarId 0.
        /// </summary>
        private void CreateWeightCategoriesTab(AgeCategoryDto ageCategory, CategoryTabItem tabAgeCategory)
        {
            TabControl tabWeightCategory = new TabControl();
            tabWeightCategory.Name = "tabItemWeightCategories";
            tabWeightCategory.VerticalAlignment = VerticalAlignment.Stretch;
            tabAgeCategory.Content = tabWeightCategory;

            if (ageCategory.Gender == "B")
            {

                RegisteredUsersGrid userGridForNone = new RegisteredUsersGrid(true);
                userGridForNone.UserChanged += registeredUser_change;
                userGridForNone.UserDeleted += registeredUser_delete;
                userGridForNone.RowEditEnding += dataGrid_WeightCategories_RowEditEnding;

                if (ageCategory.Gender == "B")
                {
                    userGridForNone.AllowCategories();
                    userGridForNone.CategoryCreated += registeredUser_CategoryCreated;
                    userGridForNone.CategoryChanged += registeredUser_CategoryChanged;
                }

                CategoryTabItem tabWeightCategoryForNone = new CategoryTabItem();
                tabWeightCategoryForNone.Content = userGridForNone;
                tabWeightCategoryForNone.Style = this.FindResource("TabItemBaseStyle") as Style;
                tabWeightCategoryForNone.Header = "Nezařazení";
                // -1 is the EventWeightCategoryId that RefreshData matches to this tab, so racers
                // with that id are listed here.
                tabWeightCategoryForNone.CategoryId = -1;
                tabWeightCategoryForNone.CategoryHeaderText = "Nezařazení";

                tabWeightCategory.Items.Add(tabWeightCategoryForNone);
            }

            var weightCategoriesEnumerable = ageCategory.WeightCategories;
            // .Value throws when CurrentEventId is null. The id keeps weight categories defined
            // for this event plus those with CalendarId 0.
            int calendarId = appContext.CurrentEventId.Value;

            // Example: WeightTo 50 with the current event, 30 with CalendarId 0 and 40 with
            // another event are sorted to 30, 40, 50; the filter then keeps tabs 30 and 50.
            var weightCategories = weightCategoriesEnumerable
            .OrderBy(w => w.WeightTo)
            .Where(i => (i.CalendarId == calendarId || i.CalendarId == 0))
            .ToList();

            foreach (var weightCategory in weightCategories)
            {
                RegisteredUsersGrid userGridForWeight = new RegisteredUsersGrid(true);
                userGridForWeight.UserChanged += registeredUser_change;
                userGridForWeight.UserDeleted += registeredUser_delete;
                userGridForWeight.RowEditEnding += dataGrid_WeightCategories_RowEditEnding;
                if (ageCategory.Gender == "B")
                {
                    userGridForWeight.AllowCategories();
                    userGridForWeight.CategoryCreated += registeredUser_CategoryCreated;
                    userGridForWeight.CategoryChanged += registeredUser_CategoryChanged;
                }
                CategoryTabItem tabWeightCategoryForWeight = new CategoryTabItem();
                tabWeightCategoryForWeight.Content = userGridForWeight;
                tabWeightCategoryForWeight.Style = this.FindResource("TabItemBaseStyle") as Style;
                tabWeightCategoryForWeight.Header = weightCategory.Name;
                // The tooltip text is built by Utils from the weight category's own data.
                tabWeightCategoryForWeight.ToolTip = Utils.CreateWeightCategoryTooltip(weightCategory);
                tabWeightCategoryForWeight.CategoryId = weightCategory.Id;
                tabWeightCategoryForWeight.CategoryHeaderText = weightCategory.Name;

                if (ageCategory.Gender == "B")
                {
                    // Only weight tabs of "B" age categories get the right-click rename menu; the
                    // -1 tab does not.
                    tabWeightCategoryForWeight.MouseUp += TabItem_MouseUp;
                }

                tabWeightCategory.Items.Add(tabWeightCategoryForWeight);
            }
        }

        /// <summary>
        /// On each right-button release, builds a fresh one-item context menu. The category id goes
        /// into the menu item's Tag and the tab into CommandTarget, so the click handler knows
        /// which tab to rename.
        /// </summary>
        private void TabItem_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Right)
            {
                var tabItem = sender as CategoryTabItem;

                if (tabItem != null)
                {
                    tabItem.Focus();
                    var cm = new ContextMenu();

                    var mi = new MenuItem { Header = AppLocalizationManager.GetString("ChangeCategoryName"), Tag = tabItem.CategoryId, CommandTarget = sender as CategoryTabItem };
                    mi.Click += MenuItem_ChangeWeightCategoryName_Click;

                    cm.Items.Add(mi);

                    tabItem.ContextMenu = cm;
                }
            }
        }

        /// <summary>
        /// Reads the category id back from Tag and runs the rename dialog. On success it rewrites
        /// only this tab's header and keeps the racer count suffix when the grid has rows, for
        /// example "NewName (4)" for four rows.
        /// </summary>
        private void MenuItem_ChangeWeightCategoryName_Click(object sender, RoutedEventArgs e)
        {
            var menuItem = sender as MenuItem;
            if (menuItem != null)
            {
                int categoryId;
                // Tag was set from an int in TabItem_MouseUp. If parsing fails, the handler simply
                // ends.
                if (Int32.TryParse(menuItem.Tag.ToString(), out categoryId))
                {
                    string newCategoryName;
                    if (ChangeWeightCategoryName(categoryId, out newCategoryName))
                    {
                        var tab = menuItem.CommandTarget as CategoryTabItem;
                        if (tab != null)
                        {
                            if (tab.Content is RegisteredUsersGrid)
                            {
                                var grid = (RegisteredUsersGrid)tab.Content;
                                // A null DataSource counts as zero rows, which gives the bare name
                                // without a count.
                                int rows = grid.DataSource == null ? 0 : grid.DataSource.Count;
                                if (rows == 0)
                                {
                                    tab.Header = newCategoryName;
                                }
                                else
                                {
                                    tab.Header = String.Format("{0} ({1})", newCategoryName, rows);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns false with an empty name when the dialog is cancelled or closed. Otherwise it
        /// saves the new name for this event and copies it into every cached weight category with
        /// this id.
        /// </summary>
        private bool ChangeWeightCategoryName(int categoryId, out string newCategoryName)
        {

            WeightCategoryName dlg = new WeightCategoryName();
            dlg.Owner = this.MainWindow;
            var result = dlg.ShowDialog();
            // ShowDialog returns bool?, so both false and null count as cancel.
            if (result == false || result == null)
            {
                newCategoryName = string.Empty;
                return false;
            }

            appContext.EvidenceFacade.UpdateWeightCategoryName(categoryId, appContext.CurrentEvent.Id, dlg.CategoryName);
            // Flattens the weight categories of all cached age categories and updates every one
            // whose Id matches, setting both Name and Description.
            var categoryToUpdate = appContext.CurrentEvent.AgeCategories
                .SelectMany(cat => cat.WeightCategories, (cat, weightCat) => new { cat, weightCat })
                .Where(a => a.weightCat.Id == categoryId)
                .Select(a => a.weightCat);

            foreach (var categoryDto in categoryToUpdate)
            {
                categoryDto.Name = dlg.CategoryName;
                categoryDto.Description = dlg.CategoryName;
            }

            newCategoryName = dlg.CategoryName;
            return true;
        }

        /// <summary>
        /// Swaps the main content for the category selection view through MainWindow.LoadContent.
        /// </summary>
        private void PART_StartRegistering_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.LoadContent(() =>
            {
                SelectCurrentCategories scView = new SelectCurrentCategories();
                MainWindow.MainContent.Content = scView;
            });
        }

        /// <summary>
        /// Returns to event selection, passing EventDetail as the page to open after an event is
        /// chosen.
        /// </summary>
        private void PART_Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.MainWindow.LoadContent(() =>
            {
                SelectEventView selectEventView = new SelectEventView(SelectEventView.NextPageEnum.EventDetail);
                MainWindow.MainContent.Content = selectEventView;
            });
        }

        /// <summary>
        /// Switches to the second main tab, then rewrites all age-category codes. Existing codes
        /// for the event are deleted first, and only categories with a non-empty CategoryCode are
        /// saved again, so clearing a code in the grid removes it. ItemsSource must still be the
        /// IList set in LoadData, or the cast throws.
        /// </summary>
        private void PART_SaveAgeCategories_Click(object sender, RoutedEventArgs e)
        {
            this.PART_MainTab.SelectedIndex = 1;
            var categories = (IList<AgeCategoryDto>)dataGrid_AgeCategories.ItemsSource;
            appContext.EvidenceFacade.DeleteAgeCategoryCodes(appContext.CurrentEvent.Id);

            foreach (AgeCategoryDto category in categories)
            {
                if (!string.IsNullOrEmpty(category.CategoryCode))
                {
                    appContext.EvidenceFacade.SaveAgeCategoryCodes(appContext.CurrentEvent.Id, category);
                }
            }
        }

        /// <summary>
        /// Exports registered racers through CsvRaceWriter. Both arguments null exports all racers,
        /// only ageCategory exports one age category, and both arguments export one weight category
        /// within it. The chosen folder is stored in CSV_EXPORT_PATH only after a successful
        /// export.
        /// </summary>
        private void ExportUsers(AgeCategoryDto ageCategory = null, WeightCategoryDto weightCategory = null)
        {
            string initDir;
            initDir = Properties.Settings.Default.CSV_EXPORT_PATH;

            // Create SaveFileDialog
            var dlg = new Microsoft.Win32.SaveFileDialog();

            // Set filter for file extension and default file extension
            dlg.DefaultExt = ".csv";
            dlg.Title = AppLocalizationManager.GetString("RacersExport");
            dlg.InitialDirectory = initDir;
            dlg.RestoreDirectory = true;
            dlg.Filter = AppLocalizationManager.GetString("CsvTextDocumentsFilter");
            // The suggested name comes from GetExportFileName, built from the event name and any
            // given category names.
            dlg.FileName = GetExportFileName(ageCategory, weightCategory);

            // Display SaveFileDialog by calling ShowDialog method 
            var result = dlg.ShowDialog();

            // Process save file dialog box results 
            if (result == true)
            {
                NotificationDialog ndialog = new NotificationDialog();
                ndialog.Owner = this.MainWindow;
                this.Cursor = Cursors.Wait;
                try
                {
                    string filename = dlg.FileName;
                    // Takes the folder of the chosen file, so the next dialog opens there.
                    initDir = new FileInfo(filename).Directory.FullName;

                    IList <UserDto> registeredUsersList;
                    if(ageCategory == null && weightCategory == null)
                        registeredUsersList = appContext.EvidenceFacade.GetAllRegistered(appContext.CurrentEvent.Id);
                    else if (weightCategory == null)
                        registeredUsersList = appContext.EvidenceFacade.GetRegistered(appContext.CurrentEvent.Id, ageCategory.Id);
                    else
                        registeredUsersList = appContext.EvidenceFacade.GetRegistered(appContext.CurrentEvent.Id, ageCategory.Id, weightCategory.Id);

                    CsvRaceWriter.Export(registeredUsersList, filename);

                    Properties.Settings.Default.CSV_EXPORT_PATH = initDir;
                    Properties.Settings.Default.Save();

                    ndialog.Directory = initDir;
                    ndialog.FileName = filename;
                    ndialog.NotificationMessage = String.Format(AppLocalizationManager.GetString("SuccessExportNotificationWithFileName"), filename);
                    ndialog.ShowDialog();
                }
                catch (ExportException exc)
                {
                    // Only ExportException is caught here; the message shows a localized prefix
                    // and then the inner exception's message on a new line.
                    ndialog.NotificationMessage = String.Format(
                        "{0}\n{1}",
                        AppLocalizationManager.GetString("ErrorOccursDuringExport"),
                        exc.InnerException.Message
                    );
                    ndialog.ShowDialog();
                }
                finally
                {
                    // Restores the arrow cursor whether the export succeeded or threw.
                    this.Cursor = Cursors.Arrow;
                }

            }
            else
            {
                // Exit without selection.
            }
        }

        /// <summary>
        /// Asks for confirmation and deletes the selected racer's registration. It then removes the
        /// sortition data stored under that racer's age and weight category and reloads all grids.
        /// </summary>
        private void registeredUser_delete(object sender, System.Windows.RoutedEventArgs e)
        {
            RegisteredUsersGrid userGrid = (RegisteredUsersGrid)sender;

            if (userGrid.SelectedUser == null)
                return;

            MessageBoxResult result = MessageBox.Show(
                AppLocalizationManager.GetString("DeleteRacerFromReaedQuestion"),
                AppLocalizationManager.GetString("ConfirmationRequired"),
                MessageBoxButton.YesNo,
                MessageBoxImage.Question
            );

            if (result == MessageBoxResult.Yes)
            {
                // The user is captured before RefreshData replaces the grid data, so
                // DeleteSortition still gets the deleted racer's category ids.
                var currentUser = userGrid.SelectedUser;
                appContext.EvidenceFacade.DeleteUser(currentUser.UsersRegistrationId);

                // Removing inner key sortition numbers
                DeleteSortition(currentUser);

                RefreshData();
            }
        }
        /// <summary>
        /// Opens the update view for the selected racer and passes this control as ReturnPage.
        /// </summary>
        private void registeredUser_change(object sender, System.Windows.RoutedEventArgs e)
        {
            RegisteredUsersGrid registeredUsersGrid = (RegisteredUsersGrid)sender;

            if (registeredUsersGrid.SelectedUser == null)
                return;

            this.MainWindow.LoadContent(() =>
            {
                // Clears the manual-registration flag before the update view is created.
                appContext.ManualRegistration = false;
                EventUsersUpdateView eUView = new EventUsersUpdateView();
                eUView.CurrentUser = registeredUsersGrid.SelectedUser;
                eUView.ReturnPage = this;
                MainWindow.MainContent.Content = eUView;
            });
        }

        /// <summary>
        /// Creates a new weight category under the selected age tab from a name dialog and moves
        /// all selected racers into it. It also adds the DTO to the cached age category and a
        /// matching sub-tab to the nested TabControl, then selects that tab and refreshes.
        /// </summary>
        private void registeredUser_CategoryCreated(object sender, System.Windows.RoutedEventArgs e)
        {
            RegisteredUsersGrid regUserGrid = (RegisteredUsersGrid)sender;

            if (regUserGrid.SelectedUser == null)
                return;

            int categoryid = 0;

            CategoryName dlg = new CategoryName();
            dlg.Owner = this.MainWindow;
            var result = dlg.ShowDialog();
            if (result != true)
                return;

            CategoryTabItem categoryTabItem = null;
            // The selected top-level tab supplies the age category id. Every item added to
            // tabControllUsers is a CategoryTabItem, so the cast in the foreach holds.
            foreach (CategoryTabItem tabItem in tabControllUsers.Items)
            {
                if (tabItem.IsSelected)
                {
                    categoryid = tabItem.CategoryId;
                    categoryTabItem = tabItem;
                    break;
                }
            }

            // Saves the new category for this event. The returned id is used both for the racers
            // and for the new tab.
            int categoryWeightId = appContext.EvidenceFacade.SaveWeightCategory(dlg.SelectCategoryName, categoryid, appContext.CurrentEventId.Value);

            AgeCategoryDto ageCategory = appContext.CurrentEvent.AgeCategories.Where(c => c.Id == categoryid).FirstOrDefault();
            // Keeps the cached event in step with the database, so later rename and change dialogs
            // see the new category.
            ageCategory.WeightCategories.Add(appContext.EvidenceFacade.GetWeightCategory(categoryWeightId));

            // Every selected row is reassigned and saved, not just SelectedUser.
            var selectedUsers = regUserGrid.SelectedItems;
            foreach (var user in selectedUsers)
            {
                user.EventWeightCategoryId = categoryWeightId;
                user.EventWeightCategory = dlg.SelectCategoryName;
                appContext.EvidenceFacade.UpdateUser(user);
            }


            // Built like the "B" weight tabs in CreateWeightCategoriesTab, but no right-click
            // rename handler is attached.
            RegisteredUsersGrid userGridForWeight = new RegisteredUsersGrid(true);
            userGridForWeight.UserChanged += registeredUser_change;
            userGridForWeight.UserDeleted += registeredUser_delete;
            userGridForWeight.RowEditEnding += dataGrid_WeightCategories_RowEditEnding;
            userGridForWeight.AllowCategories();
            userGridForWeight.CategoryCreated += registeredUser_CategoryCreated;
            userGridForWeight.CategoryChanged += registeredUser_CategoryChanged;

            CategoryTabItem tabWeightCategoryForWeight = new CategoryTabItem();
            tabWeightCategoryForWeight.Content = userGridForWeight;
            tabWeightCategoryForWeight.Style = this.FindResource("TabItemBaseStyle") as Style;
            tabWeightCategoryForWeight.Header = dlg.SelectCategoryName;
            tabWeightCategoryForWeight.CategoryId = categoryWeightId;
            tabWeightCategoryForWeight.CategoryHeaderText = dlg.SelectCategoryName;
            // The age tab's Content is the nested TabControl set by CreateWeightCategoriesTab.
            TabControl categoryWeightTab = (TabControl)categoryTabItem.Content;
            categoryWeightTab.Items.Add(tabWeightCategoryForWeight);

            // Selects the new sub-tab before RefreshData fills it with the moved racers.
            tabWeightCategoryForWeight.IsSelected = true;
            RefreshData();
        }

        /// <summary>
        /// Moves the selected racers to an existing weight category of the selected age tab. The
        /// dialog offers that age category's cached weight categories.
        /// </summary>
        private void registeredUser_CategoryChanged(object sender, System.Windows.RoutedEventArgs e)
        {
            RegisteredUsersGrid regUserGrid = (RegisteredUsersGrid)sender;

            if (regUserGrid.SelectedUser == null)
                return;

            int categoryid = 0;
            CategoryTabItem categoryTabItem = null;
            foreach (CategoryTabItem tabItem in tabControllUsers.Items)
            {
                if (tabItem.IsSelected)
                {
                    categoryid = tabItem.CategoryId;
                    categoryTabItem = tabItem;
                    break;
                }
            }

            // First throws when no cached age category matches the selected tab's id.
            var categories = appContext.CurrentEvent.AgeCategories.Where(c => c.Id == categoryid).First().WeightCategories;

            CategoryName dlg = new CategoryName();
            dlg.Owner = this.MainWindow;
            dlg.ShowPossibleCategories(categories);
            var result = dlg.ShowDialog();
            if (result != true)
                return;

            int weigtid = dlg.SelectCategoryId;

            var selectedUsers = regUserGrid.SelectedItems;
            foreach (var user in selectedUsers)
            {
                user.EventWeightCategoryId = weigtid;
                // The name is looked up in the same cached list; an id missing from the list sets
                // it to null.
                user.EventWeightCategory = categories.Where(c => c.Id == weigtid).Select(c => c.Name).FirstOrDefault();
                appContext.EvidenceFacade.UpdateUser(user);
            }

            // Selects the age tab whose id was read above before the grids refresh.
            foreach (CategoryTabItem tabItem in tabControllUsers.Items)
            {
                if (tabItem.CategoryId == categoryid)
                {
                    tabItem.IsSelected = true;
                    break;
                }
            }

            RefreshData();
        }

        /// <summary>
        /// Reloads all registrations and rewrites every grid and header. The all-categories tab
        /// gets the full list, each age tab shows its racer count, and each weight sub-tab lists
        /// racers with that age and weight id, sorted by last name and then first name. Sub-tabs
        /// with no matching group get a null DataSource and their plain CategoryHeaderText.
        /// </summary>
        public void RefreshData()
        {
            var registeredUsersList = appContext.EvidenceFacade.GetAllRegistered(appContext.CurrentEvent.Id);

            // GroupBy gives one group per age id, so SingleOrDefault below finds one group or
            // none.
            IEnumerable<IGrouping<int, UserDto>> ageGroupUserDto = registeredUsersList.GroupBy(liu => liu.EventAgeCategoryId);

            foreach (CategoryTabItem tabItem in tabControllUsers.Items)
            {
                if (tabItem.Name.Equals("tabItemAllcategories"))
                {
                    var rootTabUsers = (RegisteredUsersGrid)tabItem.Content;
                    rootTabUsers.DataSource = registeredUsersList;
                    tabItem.Header = String.Format("{0} ({1})", AppLocalizationManager.GetString("AllCategories"), registeredUsersList.Count());
                }
                else
                {
                    var groupItems = ageGroupUserDto
                        .Where(u => u.Key == tabItem.CategoryId).SingleOrDefault();

                    var ageCategory = appContext.CurrentEvent.AgeCategories.Where(c => c.Id == tabItem.CategoryId).FirstOrDefault();
                    
                    if (ageCategory != null)
                    {
                        // Example: an age category with 5 racers, 3 in weight category 12 and 2
                        // with weight id -1, gets the header "Name (5)".
                        int rows = groupItems == null ? 0 : groupItems.Count();
                        if (rows == 0)
                            tabItem.Header = ageCategory.Name;
                        else
                            tabItem.Header = String.Format("{0} ({1})", ageCategory.Name, rows);
                    }

                    // Falls back to the age name carried by the first racer when the category is
                    // not in the cached event, or to an empty string when there are no racers
                    // either.
                    string categoryName = ageCategory == null
                        ? groupItems == null ? "" : groupItems.First().EventAgeCategory
                        : ageCategory.Name;
                   
                    // A grid placed directly under an age tab lists only that age category's
                    // racers with weight id -1.
                    if (tabItem.Content is RegisteredUsersGrid)
                    {
                        var grid = (RegisteredUsersGrid)tabItem.Content;
                        var items = registeredUsersList.Where(u => u.EventAgeCategoryId == tabItem.CategoryId && u.EventWeightCategoryId == -1)
                                                .OrderBy(u => u.LastName)
                                                .ThenBy(u => u.FirstName);
                        grid.DataSource = new ObservableCollection<UserDto>(items);
                        int rows = items.Count();
                        if (rows == 0)
                            tabItem.Header = tabItem.CategoryHeaderText;
                        else
                            tabItem.Header = String.Format("{0} ({1})", categoryName, rows);
                    }
                    else
                    {
                        var wtabControl = (TabControl)tabItem.Content;
                        // Flattens all age groups back into one sequence and regroups it by weight
                        // id, so each weight group spans every age category. The age filter is
                        // applied below through catid.
                        var selectedGroup = ageGroupUserDto.SelectMany(group => group);
                        var weightGroupUserDto = selectedGroup.GroupBy(ubc => ubc.EventWeightCategoryId);

                        foreach (CategoryTabItem wcTabItem in wtabControl.Items)
                        {
                            var weightCategoryGroup = weightGroupUserDto
                                .Where(u => u.Key == wcTabItem.CategoryId).SingleOrDefault();
                            var grid = (RegisteredUsersGrid)wcTabItem.Content;
                            if (weightCategoryGroup == null)
                            {
                                grid.DataSource = null;
                                wcTabItem.Header = wcTabItem.CategoryHeaderText;
                                continue;
                            }
                            // When this age category has racers, catid is its age id. When it has
                            // none, the weight tab's own CategoryId is used as the age filter.
                            int catid = groupItems != null ? groupItems.First().EventAgeCategoryId : wcTabItem.CategoryId;

                            // Continuing the example: sub-tab 12 gets the 3 racers with age 5 and
                            // weight 12 and the header "WeightName (3)", and the -1 tab gets the
                            // other 2.
                            var items = registeredUsersList
                                                .Where(u => u.EventAgeCategoryId == catid && u.EventWeightCategoryId == weightCategoryGroup.First().EventWeightCategoryId)
                                                .OrderBy(u => u.LastName)
                                                .ThenBy(u => u.FirstName);
                            grid.DataSource = new ObservableCollection<UserDto>(items);
                            int rows = items.Count();
                            if (rows == 0)
                                wcTabItem.Header = wcTabItem.CategoryHeaderText;
                            else
                            {
                                // The -1 tab keeps its fixed title. Other titles come from the
                                // weight category name stored on the racers, not from the tab.
                                string wtitle = wcTabItem.CategoryId == -1 ? "Nezařazení" : weightCategoryGroup.First().EventWeightCategory;
                                wcTabItem.Header = String.Format("{0} ({1})", wtitle, rows);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Exports the age category of the selected top-level tab. A CategoryId of 0 or less leaves
        /// ageCategory null, which exports every registered racer.
        /// </summary>
        private void PART_Export_Current_Click(object sender, RoutedEventArgs e)
        {
            AgeCategoryDto ageCategory = null;
            var cat = (CategoryTabItem)tabControllUsers.SelectedItem;
            int ageCategoryId = cat.CategoryId;
            if (ageCategoryId > 0)
                ageCategory = AppContext.GetInstance().EvidenceFacade.GetAgeCategory(ageCategoryId);
            ExportUsers(ageCategory);
        }

        /// <summary>
        /// Exports all registered racers to a UTF-8 file using CsvHelper's automatic mapping of
        /// UserDto, the form ReadImportData reads back with GetRecords&lt;UserDto&gt;. ExportUsers
        /// writes through CsvRaceWriter instead.
        /// </summary>
        private void ExportData()
        {
            string initDir = Properties.Settings.Default.CSV_EXPORT_PATH;

            // Create SaveFileDialog
            var dlg = new Microsoft.Win32.SaveFileDialog();

            // Set filter for file extension and default file extension
            dlg.DefaultExt = ".csv";
            dlg.Title = AppLocalizationManager.GetString("RacersExport");
            dlg.InitialDirectory = initDir;
            dlg.RestoreDirectory = true;
            dlg.Filter = AppLocalizationManager.GetString("CsvTextDocumentsFilter");
            dlg.FileName = GetExportFileName(null, null);

            // Display SaveFileDialog by calling ShowDialog method 
            var result = dlg.ShowDialog();

            // Process save file dialog box results 
            if (result == true)
            {
                NotificationDialog ndialog = new NotificationDialog();
                ndialog.Owner = this.MainWindow;
                this.Cursor = Cursors.Wait;
                try
                {
                    var registeredUsersList = appContext.EvidenceFacade.GetAllRegistered(appContext.CurrentEvent.Id);
                    string filename = dlg.FileName;
                    initDir = new FileInfo(filename).Directory.FullName;
                    // The false argument overwrites any existing file. Disposing the writer
                    // flushes and closes it before the success dialog names the file.
                    using (var writer = new StreamWriter(filename, false, Encoding.UTF8))
                    {
                        var csv = new CsvHelper.CsvWriter(writer);
                        csv.WriteRecords(registeredUsersList.AsEnumerable());
                    }

                    // Stores the folder only after the file has been written.
                    Properties.Settings.Default.CSV_EXPORT_PATH = initDir;
                    Properties.Settings.Default.Save();

                    ndialog.Directory = initDir;
                    ndialog.FileName = filename;
                    ndialog.NotificationMessage = String.Format(AppLocalizationManager.GetString("SuccessExportNotificationWithFileName"), filename);
                    ndialog.ShowDialog();
                }
                catch (ExportException exc)
                {
                    ndialog.NotificationMessage = String.Format(
                        "{0}\n{1}",
                        AppLocalizationManager.GetString("ErrorOccursDuringExport"),
                        exc.InnerException.Message
                    );
                    ndialog.ShowDialog();
                }
                finally
                {
                    this.Cursor = Cursors.Arrow;
                }
            }
            else
            {
                // Exit without selection.
            }
        }

        /// <summary>
        /// Lets the user pick a CSV, reads it into UserDto records and passes them to the
        /// synchronization dialog. If the file dialog is cancelled, nothing is read.
        /// </summary>
        private void ImportData()
        {
            string filePath = null;

            // Create OpenFileDialog
            var dlg = new Microsoft.Win32.OpenFileDialog();

            // Set filter for file extension and default file extension
            dlg.DefaultExt = ".csv";
            dlg.Title = AppLocalizationManager.GetString("RacersImport");
            dlg.InitialDirectory = Properties.Settings.Default.RACERS_IMPORT_PATH;
            dlg.Filter = AppLocalizationManager.GetString("CsvTextDocumentsFilter");
            
            // Display OpenFileDialog by calling ShowDialog method
            var result = dlg.ShowDialog();

            // Process open file dialog box results
            if (result == true)
            {
                filePath = dlg.FileName;
            }
            else
            {
                return;
            }

            // Read import data
            var importList = ReadImportData(filePath);

            // The imported list goes to a modal synchronization dialog owned by the main window.
            UserRegistrationSynchronization userReg = new UserRegistrationSynchronization(importList);
            userReg.Owner = this.MainWindow;
            userReg.ShowDialog();
        }

        /// <summary>
        /// Reads the whole file into a list of UserDto with CsvHelper, detecting the encoding from
        /// any byte order mark. The wait cursor is restored in finally, and read or parse
        /// exceptions pass on to ImportData.
        /// </summary>
        private List<UserDto> ReadImportData(string exportFileFullPath)
        {
            List<UserDto> importUserRegistrationList = new List<UserDto>();
            this.Cursor = Cursors.Wait;
            try
            {
                var registeredUsersList = appContext.EvidenceFacade.GetAllRegistered(appContext.CurrentEvent.Id);

                using (var reader = new StreamReader(exportFileFullPath, true))
                {
                    var csv = new CsvHelper.CsvReader(reader);
                    importUserRegistrationList = csv.GetRecords<UserDto>().ToList();
                }
                
            }
            finally
            {
                this.Cursor = Cursors.Arrow;
            }

            return importUserRegistrationList;
        }

        /// <summary>
        /// Builds a name of the form
        /// Export_&lt;event&gt;_&lt;age&gt;_&lt;weight&gt;_yyyy_MM_dd.csv, leaving out each
        /// category part whose argument is null. With both null the result is
        /// Export_&lt;event&gt;_yyyy_MM_dd.csv.
        /// </summary>
        private string GetExportFileName(AgeCategoryDto ageCategory, WeightCategoryDto weightCategory)
        {

            StringBuilder sb = new StringBuilder("Export_");

            sb.Append(AppContext.GetInstance().CurrentEvent.Name);
            sb.Append("_");
            if (ageCategory != null)
            {
                sb.Append(ageCategory.Name);
                sb.Append("_");
            }
            if (weightCategory != null)
            {
                sb.Append(weightCategory.Name);
                sb.Append("_");
            }

            sb.Append(DateTime.Now.ToString("yyyy_MM_dd"));
            sb.Append(".csv");
            return sb.ToString();
        }
        #region Sortition editation

        /// <summary>
        /// Handles a finished sortition edit on a grid. The typed text becomes SortitionNumber, or
        /// 0 when it is empty or not a number, and the racer is saved at once. A
        /// SortitionNumberNotCorrectException resets the number to 0 and cancels the edit; any
        /// other exception shows its message and also cancels.
        /// </summary>
        private void dataGrid_WeightCategories_RowEditEnding(object sender, DataGridRowEditEndingExEventArgs e)
        {

            UserDto usr = e.Row.Item as UserDto;

            int sortitionNumber = 0;
            int.TryParse(e.NewValue, out sortitionNumber);
            if (usr != null)
                usr.SortitionNumber = sortitionNumber;

            if (usr != null)
                try
                {
                    this.SaveUser(usr);
                }
                catch (SortitionNumberNotCorrectException)
                {
                    MessageBox.Show(
                        AppLocalizationManager.GetString("UnableToSaveIdIsAlreadyUsed"),
                        AppLocalizationManager.GetString("Error"));
                    // Clears the rejected number on the row's DTO.
                    usr.SortitionNumber = 0;
                    e.Cancel = true;
                }
                catch (System.Exception ex)
                {
                    MessageBox.Show(
                        String.Format("{0} {1}", AppLocalizationManager.GetString("UnableToSaveChanges"), ex.Message),
                        AppLocalizationManager.GetString("Error"));
                    e.Cancel = true;
                }
                finally
                {
                    // Undoes the wait cursor set by SaveUser, on success and failure alike.
                    this.Cursor = Cursors.Arrow;
                }
        }

        /// <summary>
        /// Sets the wait cursor before saving. The caller must reset it, as the RowEditEnding
        /// handler does in its finally block.
        /// </summary>
        private void SaveUser(UserDto user)
        {
            this.Cursor = Cursors.Wait;
            this.appContext.EvidenceFacade.UpdateUser(user);
        }
        #endregion

        #region Print card

        /// <summary>
        /// Writes a PDF list of registered racers for the selected top-level tab, or of all racers
        /// when its CategoryId is 0. The name is the event caption plus "_seznam", and the file is
        /// then printed or its folder reported.
        /// </summary>
        private void PART_Print_Click(object sender, RoutedEventArgs e)
        {
            
            string fileName = VelneTra.Context.AppContext.GetInstance().CurrentEvent.Caption;
            fileName += "_seznam";
            PrintOutputDialog outputDialog = new PrintOutputDialog();
            outputDialog.Owner = this.MainWindow;
            outputDialog.ShowDialog();
            // Only an explicit false stops here; a null DialogResult continues.
            if (outputDialog.DialogResult == false)
            {
                return;
            }

            // The cast requires the selected item to be a CategoryTabItem.
            int ageCategoryId = ((CategoryTabItem)this.tabControllUsers.SelectedItem).CategoryId;

            iTextSharp.text.Document pdfDoc = null;
            FileStream output = null;
            iTextSharp.text.pdf.PdfWriter pdfWriter = null;

            IList<UserDto> users = appContext.EvidenceFacade.GetAllRegistered(Convert.ToInt32(appContext.CurrentEventId));

            users = users.Where(i => i.EventAgeCategoryId == ageCategoryId || ageCategoryId == 0).ToList();

            var exporter = new RegisteredPdfExporter(outputDialog.Result.PdfPath, users, appContext.CurrentEvent);

            // The exporter receives the document, stream and writer by reference and may set them.
            // A null document means no PDF was produced, and the method returns before printing.
            pdfDoc = exporter.Export(fileName, pdfDoc, ref output, ref pdfWriter);

            if (pdfDoc == null)
            {
                return;
            }

            // Closing the document finishes the PDF before HandlePrintResult opens it from disk.
            if (pdfDoc != null)
                pdfDoc.Close();
            HandlePrintResult(outputDialog.Result, fileName);
            
        }

        /// <summary>
        /// Same steps as PART_Print_Click, but racers are ordered by Weight ascending before
        /// export; for example, 62, 48, 55 becomes 48, 55, 62.
        /// </summary>
        private void PART_PrintByWeight_Click(object sender, RoutedEventArgs e)
        {
            
            string fileName = VelneTra.Context.AppContext.GetInstance().CurrentEvent.Caption;
            fileName += "_seznam";
            PrintOutputDialog outputDialog = new PrintOutputDialog();
            outputDialog.Owner = this.MainWindow;
            outputDialog.ShowDialog();
            if (outputDialog.DialogResult == false)
            {
                return;
            }

            int ageCategoryId = ((CategoryTabItem)this.tabControllUsers.SelectedItem).CategoryId;

            iTextSharp.text.Document pdfDoc = null;
            FileStream output = null;
            iTextSharp.text.pdf.PdfWriter pdfWriter = null;

            IList<UserDto> users = appContext.EvidenceFacade.GetAllRegistered(Convert.ToInt32(appContext.CurrentEventId));

            users = users.Where(i => i.EventAgeCategoryId == ageCategoryId || ageCategoryId == 0).OrderBy(w => w.Weight).ToList();

            var exporter = new RegisteredPdfExporter(outputDialog.Result.PdfPath, users, appContext.CurrentEvent);

            pdfDoc = exporter.Export(fileName, pdfDoc, ref output, ref pdfWriter);

            if (pdfDoc == null)
            {
                return;
            }

            if (pdfDoc != null)
            {
                pdfDoc.Close();
            }
            HandlePrintResult(outputDialog.Result, fileName);
        }

        /// <summary>
        /// For direct print, the file is expected at PdfPath combined with fileName plus ".pdf"; a
        /// caption "Cup" gives Cup_seznam.pdf in that folder. For other outputs, a message only
        /// names the folder.
        /// </summary>
        private void HandlePrintResult(Reporting.Dto.PrintOutputDialogResult result, string fileName)
        {
            if (result.PrintOutput == Reporting.PrintOutputEnum.DirectPrint)
            {
                this.PrintManager.PrintWithDialog(System.IO.Path.Combine(result.PdfPath, fileName + ".pdf"));
            }
            else
            {
                MessageBox.Show("Soubory byly vytvořeny v adresáři " + result.PdfPath);
            }

        }

        /// <summary>
        /// Set to PdfDirectPrintManager by the constructor. Any IDirectPrintManager assigned here
        /// is the one HandlePrintResult uses.
        /// </summary>
        public Reporting.Pdf.Printing.IDirectPrintManager PrintManager { get; set; }
        #endregion

        #region Sortition deletition

        /// <summary>
        /// Delete data stored under sortition key AgeCategoryId + WeightCategoryId
        /// </summary>
        /// <param name="userDto"></param>
        private void DeleteSortition(UserDto userDto)
        {
            // The sortition key is the event id plus the racer's age and weight category ids,
            // taken from the DTO as it was before deletion.
            int idCalendar = AppContext.GetInstance().CurrentEvent.Id;
            int idAgeCateg = userDto.EventAgeCategoryId;
            int idWeigCateg = userDto.EventWeightCategoryId;

            AppContext.GetInstance().EvidenceFacade.DeleteSortition(idCalendar, idAgeCateg, idWeigCateg);
        }
        #endregion
    }
}
