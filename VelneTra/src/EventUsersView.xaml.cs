/*
 * Drives competitor registration for the current event, either by QR scan or by manual search. In
 * scan mode an overlay captures scanner input in txtQrInput. The first character starts a one-shot
 * 800 ms timer, after which the whole accumulated text is parsed into a user id and that user is
 * loaded into registeredUserDetail. A manual search through SearchUserDialog turns on the shared
 * AppContext.ManualRegistration flag, which makes later loads of this view skip the overlay.
 * Finish, or a QR command raised by the detail control, validates and saves the user and then
 * replaces the view with a fresh instance, while Cancel and Find first ask before discarding
 * unsaved changes.
 */
using EvidenceTranserObjects;
using VelneTra.Context;
using VelneTra.Controls;
using VelneTra.Helpers;
using VelneTra.Localization;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using  AppContext = VelneTra.Context.AppContext;

namespace VelneTra
{
    /// <summary>
    /// Interaction logic for EventUsersView.xaml
    /// </summary>
    public partial class EventUsersView : UserControl
    {
        /// <summary>
        /// Sentinel -1 with two uses: the user id before parsing succeeds, and the weight-category
        /// selection value that means nothing was chosen.
        /// </summary>
        private const int NOT_SELECTED = -1;

        public MainWindow MainWindow
        {
            get { return (MainWindow) System.Windows.Application.Current.MainWindow; }
        }

        /// <summary>
        /// Set from the first scanned character until waitForQrCodeInput runs again; while it is
        /// set, further text changes start no new timer, so one scan leads to one load.
        /// </summary>
        private bool overlayInputBlocked = false;
        private readonly AppContext appContext = AppContext.GetInstance();
        private UserDto currentUser = null;

        public EventUsersView()
        {
            InitializeComponent();
            // The detail control is initialized only at run time, so the designer can render the
            // view without the application context.
            if (!System.ComponentModel.DesignerProperties.GetIsInDesignMode(this))
            {
                this.registeredUserDetail.Initialize();
            }
            RegisterUIEvents();
        }

        private void RegisterUIEvents()
        {
            this.PART_Cancel.Click += new RoutedEventHandler(PART_Cancel_Click);
            this.PART_FindUser.Click += new RoutedEventHandler(PART_FindUser_Click);
            this.PART_Finish.Click += new RoutedEventHandler(PART_Finish_Click);
            // A QR command scanned into the detail form finishes registration exactly as the
            // Finish button does; the handler does not read the null event arguments.
            this.registeredUserDetail.OnQrCommandRegisterUserEvent += delegate {
                                                      PART_Finish_Click(this.PART_Finish, null);
            };
        }

        /// <summary>
        /// Runs on a timer thread rather than the UI thread, so all control access is marshalled
        /// through the Dispatcher; the scan is treated as complete 800 ms after its first
        /// character.
        /// </summary>
        private void OnTimerTimerElapsedHandler(object sender, ElapsedEventArgs e)
        {
            overlayInputBlocked = true;
            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, 
                new Action(
                    delegate()
                    {
                        // Locks the input box and swaps the overlay for the form before loading,
                        // so no further scan text is typed into it.
                        txtQrInput.Focusable = false;
                        PART_Finish.Visibility = System.Windows.Visibility.Visible;
                        Overlay.Visibility = System.Windows.Visibility.Hidden;

                        loadUserData(txtQrInput.Text);
                    }));
        }

        /// <summary>
        /// Loads the competitor named by the scanned text. If the text cannot be parsed, an error
        /// is shown and the view goes back to waiting for a scan. A failure while loading shows
        /// a localized message, the original exception is discarded and the view waits for a scan.
        /// </summary>
        private void loadUserData(string userIdStr)
        {
            int userId = NOT_SELECTED;
            try
            {
                string userQr = QrCodeHelper.ReplaceIllegalCharacters(userIdStr);
                userId = QrCodeHelper.ExtractUserId(userQr);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, AppLocalizationManager.GetString("Error"), MessageBoxButton.OK, MessageBoxImage.Error);
                this.waitForQrCodeInput();
                return;
            }
            try
            {
                // The form is reset before the fetched user is assigned. Changed is then set so
                // that Cancel or Find warns before discarding the loaded user, and focus moves to
                // the manual weight field.
                this.registeredUserDetail.Initialize();
                this.currentUser = appContext.EvidenceFacade.GetUser(userId);
                this.registeredUserDetail.User = this.currentUser;
                this.registeredUserDetail.Changed = true;
                this.PART_Finish.IsEnabled = true;
                this.registeredUserDetail.txtManualWeight.Focus();
            }
            catch (Exception)
            {
                MessageBox.Show(AppLocalizationManager.GetString("UsersDetailLoadFailed"), AppLocalizationManager.GetString("Error"), MessageBoxButton.OK, MessageBoxImage.Error);
                this.waitForQrCodeInput();
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // when enter Income for first time using QR code
            if (!appContext.ManualRegistration) 
            {
                this.waitForQrCodeInput();
            }
        }

        /// <summary>
        /// Returns the view to scan mode: the input is emptied and focused, Finish is hidden behind
        /// the overlay, and the block flag is cleared last so the next character starts a timer.
        /// </summary>
        private void waitForQrCodeInput()
        {
            this.txtQrInput.Clear();
            this.PART_Finish.Visibility = System.Windows.Visibility.Hidden;
            this.Overlay.Visibility = System.Windows.Visibility.Visible;
            this.txtQrInput.Focusable = true;
            this.txtQrInput.Focus();
            this.txtQrInput.TextChanged += new TextChangedEventHandler(txtQrInput_TextChanged);
            overlayInputBlocked = false;
        }

        void txtQrInput_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!overlayInputBlocked)
            {
                this.overlayInputBlocked = true;

                // The 800 ms window lets the rest of the scanned characters arrive before the text
                // is read; with AutoReset off, the timer fires once.
                Timer timer = new Timer(800);
                timer.AutoReset = false;       // One-off event.
                timer.Elapsed += new ElapsedEventHandler(OnTimerTimerElapsedHandler);
                timer.Start();
            }
        }

        private void PART_Cancel_Click(object sender, RoutedEventArgs e)
        {
            // Navigation stops if the user declines to lose unsaved changes.
            if (StopWhenFormChanges()) return;

            this.MainWindow.LoadContent(
                new MainWindow.LoadingDelegate(
                    delegate()
                    {
                        EventRegistrationView v = new EventRegistrationView();
                        this.MainWindow.MainContent.Content = v;
                    }));
        }

        private void PART_Finish_Click(object sender, RoutedEventArgs e)
        {
            this.Save();
        }

        /// <summary>
        /// All checks and the save run inside MainWindow.LoadContent. The checks run in order: form
        /// validity, age category, then duplicity within the current event. Each failed check
        /// returns early and leaves the form as it is for correction.
        /// </summary>
        private void Save()
        {
            this.MainWindow.LoadContent(
                new MainWindow.LoadingDelegate(
                    delegate()
                    {
                        UserDto userDto = this.registeredUserDetail.User;

                        if (!this.registeredUserDetail.IsValid())
                            return;

                        if (!this.registeredUserDetail.CheckAgeCategory())
                            return;

                        if (!this.registeredUserDetail.CheckUserDuplicity(appContext.CurrentEvent.Id))
                            return;

                        AgeCategoryDto ageCategoryDto = (AgeCategoryDto)this.registeredUserDetail.selectionPanelAgeCategories.SelectedItem;
                        int calendarId = appContext.CurrentEventId.Value;
                        // Weight categories of the chosen age category count only if their
                        // CalendarId equals CurrentEventId or is 0. For example, with event 7 and
                        // categories on calendars 0, 7 and 9, two are assignable, so a weight
                        // category must be chosen. If the only category is on calendar 9, none are
                        // assignable and the weight may stay unset.
                        List<WeightCategoryDto> assignableWeights =
                          ageCategoryDto.WeightCategories.Where(i => i.CalendarId == calendarId || i.CalendarId == 0).ToList();

                        if (assignableWeights.Count > 0
                            && this.registeredUserDetail.selectionPanelWeightCategories.SelectedValue == NOT_SELECTED)
                        {
                            MessageBox.Show("Je nutné zadat věkovou i váhovou kategorii", AppLocalizationManager.GetString("Error"), MessageBoxButton.OK, MessageBoxImage.Error);
                            return;
                        }

                        try
                        {
                            // After saving, the user's sortition is deleted and a new
                            // EventUsersView replaces this one, so the next registration starts
                            // from an empty form.
                            appContext.EvidenceFacade.SaveUser(appContext.CurrentEvent.Id, userDto);
                            this.registeredUserDetail.DeleteSortition(userDto);
                            this.MainWindow.LoadContent(
                                new MainWindow.LoadingDelegate(
                                    delegate()
                                    {
                                        EventUsersView v = new EventUsersView();
                                        this.MainWindow.MainContent.Content = v;
                                    }));
                            PART_Finish.Visibility = System.Windows.Visibility.Hidden;

                        }
                        catch (System.Data.SqlServerCe.SqlCeException ex)
                        {
                            // Restores the arrow cursor before reporting, since the view stays in
                            // place for another attempt.
                            this.Cursor = Cursors.Arrow;
                            // Native error 25016 gets a message naming the competitor's last name
                            // and age and weight categories; any other database error shows its
                            // own message.
                            if (ex.NativeError == 25016)
                            {
                                string msg = string.Format("Závodník {0} je již přihlášen do kategorie {1} a hmotnostní kategorie {2}",
                                    userDto.LastName, userDto.EventAgeCategory, userDto.EventWeightCategory);
                                MessageBox.Show(msg, AppLocalizationManager.GetString("Error"), MessageBoxButton.OK, MessageBoxImage.Error);
                            }
                            else
                            {
                                MessageBox.Show(ex.Message, AppLocalizationManager.GetString("Error"), MessageBoxButton.OK, MessageBoxImage.Error);
                            }
                        }
                        catch (Exception ex)
                        {
                            this.Cursor = Cursors.Arrow;
                            MessageBox.Show(ex.Message, AppLocalizationManager.GetString("Error"), MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                    }));
        }

        private void PART_FindUser_Click(object sender, RoutedEventArgs e)
        {
            if (this.StopWhenFormChanges())
                return;

            // The first manual search leaves scan mode. Setting the shared ManualRegistration flag
            // makes later loads of this view skip the overlay, and Finish becomes visible.
            if (!appContext.ManualRegistration)
            {
                appContext.ManualRegistration = true;
                PART_Finish.Visibility = System.Windows.Visibility.Visible;
                Overlay.Visibility = System.Windows.Visibility.Hidden;
            }

            SearchUserDialog dialog = new SearchUserDialog();
            dialog.Owner = this.MainWindow;
            dialog.ShowDialog();
            if (dialog.UserExist)
            {
                this.registeredUserDetail.Initialize();
                // An exception while assigning the found user is swallowed, and Finish is enabled
                // either way.
                try
                {
                    this.registeredUserDetail.User = dialog.User;
                }
                catch (Exception)
                {
                }
                this.PART_Finish.IsEnabled = true;
            }
        }

        /// <summary>
        /// Returns true only when the form has unsaved changes and the user picks Cancel in the
        /// warning; with no changes, or with OK, it returns false and the caller goes on.
        /// </summary>
        private bool StopWhenFormChanges()
        {
            bool returnValue = false;
            if (this.registeredUserDetail.Changed)
            {
                MessageBoxResult result = MessageBox.Show(AppLocalizationManager.GetString("FormContainsUnsavedChanged") + Environment.NewLine +
                                                          AppLocalizationManager.GetString("ReallyWantToContinue"),
                                                          AppLocalizationManager.GetString("Warning"), MessageBoxButton.OKCancel, MessageBoxImage.Warning);
                if (result == MessageBoxResult.Cancel)
                {
                    returnValue = true;
                }
            }
            return returnValue;
        }
    }
}
