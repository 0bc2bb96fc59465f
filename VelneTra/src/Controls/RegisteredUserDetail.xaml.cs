/*
 * Provides a form control for entering or reviewing one registered competitor, including name,
 * club, year of birth, gender, age category and weight category. Initialize must run first: it
 * reads the current event's age categories and fills the drop-downs and category panel. Assigning
 * User then copies a UserDto into the controls, and reading User copies the controls back. An age
 * category chosen from the birth year and gender becomes defaultCategory, which CheckAgeCategory
 * later compares against the chosen one. Choosing an age category refills the weight panel, and a
 * typed weight picks the matching weight class.
 */
using EvidenceTranserObjects;
using VelneTra.Context;
using AppContext = VelneTra.Context.AppContext;
using VelneTra.Helpers;
using VelneTra.Localization;
using log4net;
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace VelneTra.Controls
{
    public partial class RegisteredUserDetail : UserControl
    {
        /// <summary>
        /// One static logger is shared by every instance; only SaveUserData writes to it.
        /// </summary>
        private static ILog logger = LogManager.GetLogger("RegisteredUserDetail");

        private AppContext appContext;
        private UserDto currentUser;
        /// <summary>
        /// The age category worked out from the competitor's age and gender, or null when none
        /// matched; CheckAgeCategory compares the selected category with it.
        /// </summary>
        private AgeCategoryDto defaultCategory = null;
        /// <summary>
        /// Set to true by text edits, selection changes and weight typing; LoadData and
        /// LoadUserData reset it to false, so it reports edits made since the last load.
        /// </summary>
        public bool Changed
        {
            get { return changed; }
            set { changed = value; }
        }
        /// <summary>
        /// When true, LoadUserData restores the user's stored age and weight category ids instead
        /// of picking an age category from the user's age.
        /// </summary>
        public bool FillCategoryData { get; set; }
        

        private bool changed = false;
        /// <summary>
        /// True only while LoadUserData pushes values into the controls, so the gender and
        /// birth-year handlers skip recomputing the age category for each assignment.
        /// </summary>
        bool loading = false;
        /// <summary>
        /// Set when the weight box receives the character '^'; the next Return key in that box then
        /// also raises OnQrCommandRegisterUserEvent.
        /// </summary>
        bool isQrRegisterRequest = false;

        public event OnQrCommandRegisterUserDelegate OnQrCommandRegisterUserEvent;

        public UserDto User
        {
            // Reading User writes the form back into the user. Every read repeats it, so IsValid,
            // CheckAgeCategory and CheckUserDuplicity each trigger it again.
            get 
            {
                SaveUserData();
                return currentUser; 
            }

            set 
            {
                // A user is accepted only if the event has a category for their gender or a
                // category for both ("B"). Otherwise currentUser keeps its previous value and the
                // form is not reloaded. enabledGenders is filled by Initialize, so this setter
                // needs Initialize to have run.
                if (!enabledGenders.Contains(value.Gender) && !enabledGenders.Contains("B"))
                {
                        MessageBox.Show(AppLocalizationManager.GetString("UserFailedToAssignedIntoAgeCategor"),
                                                                  AppLocalizationManager.GetString("Error"), MessageBoxButton.OK,
                                                                  MessageBoxImage.Hand); 
                }
                else
                {
                    currentUser = value;
                    LoadUserData();
                }
            }
        }
        /// <summary>
        /// Placeholder value for "nothing chosen", used for the year drop-down and for empty age or
        /// weight category ids.
        /// </summary>
        private const int NOT_SELECTED = -1;
        /// <summary>
        /// Distinct gender codes of the event's age categories; it controls both the gender
        /// drop-down entries and the User setter check.
        /// </summary>
        private List<string> enabledGenders;
        private IList<AgeCategoryDto> possibleAgeCategories = new List<AgeCategoryDto>(0);

        public RegisteredUserDetail()
        {
            InitializeComponent();
            RegisterUIEvents(); 
        }

        /// <summary>
        /// In design mode nothing is loaded. Otherwise the order matters: enabledGenders and
        /// possibleAgeCategories must be set before LoadData, which builds the gender and category
        /// lists from them.
        /// </summary>
        public void Initialize()
        {
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                appContext = AppContext.GetInstance();
                enabledGenders = appContext.CurrentEvent.LoggedInAgeCategories.Select(ageCat => ageCat.Gender).Distinct().ToList();
                this.possibleAgeCategories = appContext.CurrentEvent.LoggedInAgeCategories;
                LoadData();
                this.SetView();

                if (appContext.ManualRegistration)
                {
                    // Queued at ContextIdle so the focus is set after pending layout and loading
                    // work, not while the panel is still being built.
                    this.Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle, new Action(() => {
                        selectionPanelAgeCategories.Focus();
                    } ));
                }
            }
        }

        private void RegisterUIEvents()
        {
            txtClubName.TextChanged += (s, e) => { changed = true; };
            txtFirstName.TextChanged += (s, e) => { changed = true; };
            txtLastName.TextChanged += (s, e) => { changed = true; };
            PART_SetWeightManualy.Click += PART_SetWeightManualy_Click;
            // On Return the typed weight is applied. For a QR request the event is raised after
            // the click handler runs, including after it has shown an error.
            txtManualWeight.KeyUp += (s, e) =>
            {
                if (e.Key == Key.Return)
                {
                    if (isQrRegisterRequest)
                    {
                        this.PART_SetWeightManualy_Click(null, null);
                        if (OnQrCommandRegisterUserEvent != null)
                            OnQrCommandRegisterUserEvent();
                    }
                    else
                        this.PART_SetWeightManualy_Click(null, null);
                }
            }; 
        }

        #region Data loading and setting
        private void LoadData()
        {
          
            // The panel receives a copy of the category list, not the list itself.
            ObservableCollection<AgeCategoryDto> ages = new ObservableCollection<AgeCategoryDto>(this.possibleAgeCategories);
            this.selectionPanelAgeCategories.ItemsSource = ages;
            this.selectionPanelAgeCategories.SelectedValuePath = "Id";
            this.selectionPanelAgeCategories.DisplayMemberPath = "Name";
            this.selectionPanelAgeCategories.LoadLayout();

            // "X" is the placeholder for no gender; IsValid rejects a user whose gender is still
            // "X".
            dropDownGender.Items.Add(new KeyValuePair<string, string>("X", AppLocalizationManager.GetString("Sex")));
            if(enabledGenders.Contains("M")) dropDownGender.Items.Add(new KeyValuePair<string, string>("M", AppLocalizationManager.GetString("Men")));
            if(enabledGenders.Contains("F")) dropDownGender.Items.Add(new KeyValuePair<string, string>("F", AppLocalizationManager.GetString("Women")));
            if(enabledGenders.Contains("B")) dropDownGender.Items.Add(new KeyValuePair<string, string>("B", AppLocalizationManager.GetString("MenAndWomen")));
            dropDownGender.SelectedValuePath = "Key";
            dropDownGender.DisplayMemberPath = "Value";
            dropDownGender.SelectedValue = "X";

            IList<KeyValuePair<int, string>> yearsOfBirth = new List<KeyValuePair<int, string>>();
            yearsOfBirth.Add(new KeyValuePair<int, string>(NOT_SELECTED, AppLocalizationManager.GetString("Born")));
            // The list runs from the current year down to 1920 after the -1 placeholder, so the
            // newest years come first.
            for(int year = DateTime.Now.Year; year >= 1920; year--)
            {
                KeyValuePair<int, string> yearOfBirth = new KeyValuePair<int, string>(year, year.ToString());
                yearsOfBirth.Add(yearOfBirth);
            }
            dropDownYearOfBirth.ItemsSource = yearsOfBirth;
            dropDownYearOfBirth.SelectedValuePath = "Key";
            dropDownYearOfBirth.DisplayMemberPath = "Value";
            dropDownYearOfBirth.SelectedValue = NOT_SELECTED;

            // With only one age category in the event it is preselected, which also fills the
            // weight panel through the selection handler.
            if (ages.Count == 1)
                this.selectionPanelAgeCategories.SelectedItem = ages[0];
            changed = false;
            isQrRegisterRequest = false;
        }

        private void SaveUserData()
        {
            logger.Info("Entering SaveUserDta");

            // In manual registration a new UserDto is built from the text fields each time, so
            // fields not set here are not carried over from the previous object. Outside manual
            // registration the object passed to the User setter is updated in place, and only
            // categories and weight are written to it.
            if (appContext.ManualRegistration)
            {
                logger.Info("Entering SaveUserDta, manual registration");
                
                Random rn = new Random();
                this.currentUser = new UserDto();
                // An Id of "0" or empty gets a random non-negative number; any other text must
                // parse as an integer or int.Parse throws.
                this.currentUser.Id = (txtId.Text == "0" || txtId.Text == "") ? rn.Next() : int.Parse(txtId.Text);
                this.currentUser.FirstName = this.txtFirstName.Text;
                this.currentUser.LastName = this.txtLastName.Text;
                this.currentUser.Club = this.txtClubName.Text;
                this.currentUser.ClubId = string.IsNullOrEmpty(this.txtClubId.Text) ? -1 : int.Parse(txtClubId.Text);

                int yearOfBirth;
                // DateOfBirth is set only when a real year is selected, as January 1 of that year;
                // with the -1 placeholder it stays unset, which IsValid reports.
                if (dropDownYearOfBirth.SelectedValue.ToString() != NOT_SELECTED.ToString() &&
                    int.TryParse(dropDownYearOfBirth.SelectedValue.ToString(), out yearOfBirth))
                {
                    this.currentUser.DateOfBirth = new DateTime(yearOfBirth, 1, 1);
                }

                this.currentUser.Gender = this.dropDownGender.SelectedValue.ToString();

                logger.Info("Leaving SaveUserDta, manual registration");
            }
            
            logger.Info("SaveUserDta, common part start");
            // This common part runs in both modes and stores -1 and an empty name when no age or
            // weight category is selected.
            AgeCategoryDto selectedAgeCategoryDto = (AgeCategoryDto)this.selectionPanelAgeCategories.SelectedItem;
            logger.Info($"SaveUserDta, curentuser null: {currentUser == null}");
            currentUser.EventAgeCategoryId = ((selectedAgeCategoryDto == null) ? NOT_SELECTED : selectedAgeCategoryDto.Id);
            currentUser.EventAgeCategory = ((selectedAgeCategoryDto == null) ? (string.Empty) : (selectedAgeCategoryDto.Name));
            
            WeightCategoryDto selectedWeightCategoryDto = (WeightCategoryDto)this.selectionPanelWeightCategories.SelectedItem;
            currentUser.EventWeightCategoryId = (selectedWeightCategoryDto == null) ? NOT_SELECTED : (selectedWeightCategoryDto.Id);
            currentUser.EventWeightCategory = (selectedWeightCategoryDto == null) ? (String.Empty) : (selectedWeightCategoryDto.Name);
            double weight = 0d;
            // A weight that does not parse leaves the user's existing Weight unchanged.
            if (double.TryParse(txtManualWeight.Text, out weight))
            {
                currentUser.Weight = weight;
            }
            logger.Info("Leaving SaveUserDta");
        }

        /// <summary>
        /// Deletes the draws of the user's event, age and weight categories; called once the
        /// registration is stored.
        /// </summary>
        public void DeleteSortition(UserDto userDto)
        {
            // The three ids come straight from the DTO, so a category that was never selected is
            // passed as -1.
            int evcalendarId = AppContext.GetInstance().CurrentEvent.Id;
            int ageId = userDto.EventAgeCategoryId;
            int weightId = userDto.EventWeightCategoryId;
            AppContext.GetInstance().EvidenceFacade.DeleteSortition(evcalendarId, ageId, weightId);
        }

        private void LoadUserData()
        {
            // loading stays true until the end, so gender and year changes below do not re-run
            // setDefaultAgeCategory through their handlers.
            loading = true;
            txtFirstName.Text = currentUser.FirstName;
            txtLastName.Text = currentUser.LastName;
            txtId.Text = currentUser.Id.ToString();
            txtClubName.Text = currentUser.Club;
            txtClubId.Text = currentUser.ClubId.ToString();
            // DateOfBirth.Value assumes the user has a date of birth; only its year is shown.
            dropDownYearOfBirth.SelectedValue = currentUser.DateOfBirth.Value.Year;
            dropDownGender.SelectedValue = currentUser.Gender;
            if(currentUser.Weight > 0)
            {
                txtManualWeight.Text = currentUser.Weight.ToString();
            }
            // The default category is derived once here, from the year-based age and the gender
            // code now selected.
            if (dropDownGender.SelectedValue != null)
                setDefaultAgeCategory(
                     calculateAge(Convert.ToInt32(dropDownYearOfBirth.SelectedValue), DateTime.Now),
                     dropDownGender.SelectedValue.ToString());

            Console.WriteLine("currentUser.Age.HasValue " + currentUser.Age.HasValue.ToString());
            Console.WriteLine("FillCategoryData " + FillCategoryData.ToString());
            // This loop uses the user's own Age, not the year-based one, and needs an exact gender
            // match, unlike setDefaultAgeCategory, which also accepts "B". An AgeFrom or AgeTo of
            // 0 leaves that side open: with Age 12, a category 10–14 or 0–14 matches, 13–0 does
            // not. The first match in list order wins.
            foreach (AgeCategoryDto ageCategoryDto in this.possibleAgeCategories)
            {
                if (currentUser.Age.HasValue && !FillCategoryData)
                {
                    Console.WriteLine("ageCategoryDto " + ageCategoryDto.Name);
                    if ((ageCategoryDto.AgeFrom <= currentUser.Age.Value || ageCategoryDto.AgeFrom == 0) &&
                       ((ageCategoryDto.AgeTo >= currentUser.Age.Value || ageCategoryDto.AgeTo == 0))) 
                    {
                        if (ageCategoryDto.Gender.Equals(currentUser.Gender))
                        {
                            this.selectionPanelAgeCategories.SelectedItem = ageCategoryDto;
                            lblAgeCategoryDefault.Content = ageCategoryDto.Name;
                            defaultCategory = ageCategoryDto;
                            break; 
                        }
                    }
                }
            }

            // Stored ids override whatever the age search selected.
            if (FillCategoryData)
            {
                this.selectionPanelAgeCategories.SelectedValue = currentUser.EventAgeCategoryId;
                this.selectionPanelWeightCategories.SelectedValue = currentUser.EventWeightCategoryId;
            }

            changed = false;
            loading = false;
            isQrRegisterRequest = false;
        }

        /// <summary>
        /// Empty or non-numeric text shows the same error and stops before SetWeight.
        /// </summary>
        private void PART_SetWeightManualy_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(txtManualWeight.Text))
            {
                MessageBox.Show(AppLocalizationManager.GetString("InvalidValueInsertARacerWeight"),
                                AppLocalizationManager.GetString("Error"), MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }

            double weight;
            if (!double.TryParse(txtManualWeight.Text, out weight))
            {
                MessageBox.Show(AppLocalizationManager.GetString("InvalidValueInsertARacerWeight"),
                                AppLocalizationManager.GetString("Error"), MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }

            SetWeight(weight);
        }

        private void LoadWeightCategories()
        {
            AgeCategoryDto selectedItem = this.selectionPanelAgeCategories.SelectedItem as AgeCategoryDto;
            if (selectedItem != null)
                FillWeightCategories(selectedItem, null);
        }

        /// <summary>
        /// Only weight classes of the current event, or with CalendarId 0, are shown, sorted by
        /// their upper bound. CurrentEventId must have a value.
        /// </summary>
        private void FillWeightCategories(AgeCategoryDto ageCategory, WeightCategoryDto selectedItem)
        {
            int calendarId = appContext.CurrentEventId.Value;
            List<WeightCategoryDto> eventWeightCategory = ageCategory.WeightCategories.Where(i => i.CalendarId == calendarId || i.CalendarId == 0).ToList();
            List<WeightCategoryDto> weightCategories = eventWeightCategory.OrderBy(w => w.WeightTo).ToList();
          
            this.selectionPanelWeightCategories.ItemsSource = weightCategories;
            this.selectionPanelWeightCategories.SelectedValuePath = "Id";
            this.selectionPanelWeightCategories.DisplayMemberPath = "Name";
            this.selectionPanelWeightCategories.LoadLayout();

            // With no class to select, the selection is cleared to -1, so saving records no weight
            // category.
            if(selectedItem != null)
            {
                this.selectionPanelWeightCategories.SelectedItem = selectedItem;
            }
            else
            {
                this.selectionPanelWeightCategories.SelectedValue = NOT_SELECTED;
            }

            // The manual weight button is hidden when the age category has no weight classes for
            // this event.
            PART_SetWeightManualy.Visibility = (weightCategories.Count() > 0) ? (Visibility.Visible) : (Visibility.Hidden);
        }

        /// <summary>
        /// Personal fields can be edited only in manual registration; otherwise they only show the
        /// loaded user. The category panels and weight box are left as they are.
        /// </summary>
        private void SetView()
        {
            if (appContext.ManualRegistration)
            {
                txtClubName.IsEnabled = true;
                txtFirstName.IsEnabled = true;
                txtLastName.IsEnabled = true;
                dropDownYearOfBirth.IsEnabled = true;
                dropDownGender.IsEnabled = true;
            }

            else
            {
                txtClubName.IsEnabled = false;
                txtFirstName.IsEnabled = false;
                txtLastName.IsEnabled = false;
                dropDownYearOfBirth.IsEnabled = false;
                dropDownGender.IsEnabled = false;
            }
        }

        /// <summary>
        /// Only years are compared, so the birthday within the year is ignored: a birth year ten
        /// less than the current year always yields 10.
        /// </summary>
        private int calculateAge(int yearOfBirth, DateTime now)
        {
            int age = now.Year - yearOfBirth;
            return age;
        }
        #endregion Data loading and setting

        #region User CRUD
        /// <summary>
        /// Every problem is collected and shown in one message box; the result is false if any was
        /// found.
        /// </summary>
        public bool IsValid()
        {
            bool result = true;
            UserDto currentUser = this.User;
            IList<string> messages = new List<string>(0);
            if (string.IsNullOrWhiteSpace(currentUser.LastName))
            {
                messages.Add(AppLocalizationManager.GetString("SurnameMustBeFilled"));
                result = false;
            }
            if (currentUser.DateOfBirth == null)
            {
                messages.Add(AppLocalizationManager.GetString("DateOfBirthMustBeFilled"));
                result = false;
            }
            if (currentUser.EventAgeCategoryId == NOT_SELECTED)
            {
                messages.Add(AppLocalizationManager.GetString("AgeCategoryMustBeFilled"));
                result = false;
            }

            // The category is looked up from the facade's full list, and a weight class is
            // required only when that category has classes for the current event.
            AgeCategoryDto selectedAgeCategory = appContext.EvidenceFacade.GetAgeCategories().Where(c => c.Id == currentUser.EventAgeCategoryId).FirstOrDefault();
            // Counts only the weight classes filtered for the current event, as in
            // FillWeightCategories.
            if (selectedAgeCategory != null && selectedAgeCategory.WeightCategories.Any(i => i.CalendarId == appContext.CurrentEventId.Value || i.CalendarId == 0) && currentUser.EventWeightCategoryId == NOT_SELECTED)
            {
                messages.Add(AppLocalizationManager.GetString("WeightCategoryMustBeFilled"));
                result = false;
            }

            if(currentUser.Gender == "X")
            {
                messages.Add(AppLocalizationManager.GetString("SexMustBeSelected"));
                result = false; 
            }

            if (messages.Count > 0)
            {
                StringBuilder messageBuilder = new StringBuilder(0);
                foreach (string message in messages)
                    messageBuilder.AppendLine(message);
                MessageBox.Show(messageBuilder.ToString(), AppLocalizationManager.GetString("Error"), MessageBoxButton.OK,
                                MessageBoxImage.Hand);
            }
           
            return result;
        }

        /// <summary>
        /// Returns false for a category ranked below the default by AgeCategoryDto's &lt; operator.
        /// A category that differs from the default, or any choice when there is no default, asks
        /// OK/Cancel, and Cancel returns false. Choosing exactly the default returns true silently.
        /// </summary>
        public bool CheckAgeCategory()
        {
            bool result = true;
            AgeCategoryDto selectedAgeCategory = appContext.EvidenceFacade.GetAgeCategories().Where(c => c.Id == User.EventAgeCategoryId).FirstOrDefault();
            if (defaultCategory != null && selectedAgeCategory < defaultCategory)
            {
                MessageBoxResult mbResult = MessageBox.Show($"Závodníka nelze přihlásit do nižší věkové kategorie.",
                    AppLocalizationManager.GetString("Error"), 
                    MessageBoxButton.OK,
                    MessageBoxImage.Hand);
                return false;
            }
            else if (defaultCategory == null || User.EventAgeCategoryId != defaultCategory.Id)
            {
                MessageBoxResult mbResult = MessageBox.Show("Věková kategorie není shodná se skutečnou věkovou kategorií" + 
                                    Environment.NewLine +  AppLocalizationManager.GetString("ReallyWantToContinue"), 
                                    AppLocalizationManager.GetString("Warning"), 
                                    MessageBoxButton.OKCancel,
                                    MessageBoxImage.Exclamation);
                if (mbResult == MessageBoxResult.Cancel)
                    result = false;
            }
            return result;
        }

        /// <summary>
        /// Returns true when no user with the same first name, last name and birth year is
        /// registered in the same event and age category; otherwise it shows an error and returns
        /// false. Registered users must have a date of birth.
        /// </summary>
        public bool CheckUserDuplicity(int eventId)
        {
            UserDto userDto = this.User;
            bool result = appContext.EvidenceFacade.GetRegistered(eventId, User.EventAgeCategoryId).Where(
                                u => u.FirstName == User.FirstName &&
                                u.LastName == User.LastName &&
                                u.DateOfBirth.Value.Year == User.DateOfBirth.Value.Year).Count() > 0;

            if(result)
                MessageBox.Show("Závodník je již do stejné věkové kategorie přihlášen", AppLocalizationManager.GetString("Error"), MessageBoxButton.OK,
                                MessageBoxImage.Hand);
            return !result;
        }

        

        #endregion

        /// <summary>
        /// Clears the previous default first, so if nothing matches, the label is empty and
        /// defaultCategory stays null.
        /// </summary>
        private void setDefaultAgeCategory(Nullable<int> age, string gender)
        {
            lblAgeCategoryDefault.Content = string.Empty;
            this.defaultCategory = null;
            if (age == null || gender == null)
            {
                this.selectionPanelAgeCategories.ItemsSource = this.possibleAgeCategories;
                this.selectionPanelAgeCategories.SelectedValuePath = "Id";
                this.selectionPanelAgeCategories.DisplayMemberPath = "Name";
                this.selectionPanelAgeCategories.LoadLayout();
            }
            else
            {
                IList<AgeCategoryDto> allAges = new ObservableCollection<AgeCategoryDto>(this.possibleAgeCategories);
                // The panel shows categories for the given gender and for "B", or every category
                // when the gender is still the "X" placeholder.
                List<AgeCategoryDto> filteredCategories = allAges.Where(p => (p.Gender == gender) || (p.Gender == "B") || (gender == "X")).ToList();

                this.selectionPanelAgeCategories.ItemsSource = filteredCategories;
                this.selectionPanelAgeCategories.SelectedValuePath = "Id";
                this.selectionPanelAgeCategories.DisplayMemberPath = "Name";
                this.selectionPanelAgeCategories.LoadLayout();

                // The search runs over all possible categories, not only the shown ones, and
                // compares with the gender now selected in the drop-down, not the gender
                // parameter. An AgeFrom or AgeTo of 0 leaves that bound open, and the first match
                // wins.
                foreach (AgeCategoryDto ageCategory in this.possibleAgeCategories)
                {
                    if (ageCategory != null && age != null)
                    {
                        Console.WriteLine("Age category date from: " + ageCategory.AgeFrom);
                        Console.WriteLine("Age category date to: " + ageCategory.AgeTo);
                        Console.WriteLine("Age: " + age.Value);
                        if ((ageCategory.AgeFrom <= age.Value || ageCategory.AgeFrom == 0) &&
                            ((ageCategory.AgeTo >= age.Value || ageCategory.AgeTo == 0)))
                        {
                            if (ageCategory.Gender.Equals("B") || ageCategory.Gender.Equals(dropDownGender.SelectedValue))
                            {
                                this.selectionPanelAgeCategories.SelectedItem = ageCategory;
                                lblAgeCategoryDefault.Content = ageCategory.Name;
                                Console.WriteLine("Nastavuji " + ageCategory.Name);
                                this.defaultCategory = ageCategory;
                                break;
                            }
                        }
                    }
                }
            }
        }

        #region Helpers

        /// <summary>
        /// '^' is swallowed and only marks a QR request; any other input is kept only if
        /// Utils.AreAllValidNumericChars accepts it.
        /// </summary>
        private void txtManualWeight_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            changed = true;
            string text = e.Text;
            if (text == "^")
            {
                e.Handled = true;
                isQrRegisterRequest = true;
            }
            else
                e.Handled = !Helpers.Utils.AreAllValidNumericChars(e.Text);
            base.OnPreviewTextInput(e);
        }

        private void SetWeight(double weight)
        {
            WeightCategoryDto foundWeightCategory = null;
            // Without a selected age category the weight is ignored and no message is shown.
            if (selectionPanelAgeCategories.SelectedItem is AgeCategoryDto)
            {
                AgeCategoryDto selectedAgeCategory = selectionPanelAgeCategories.SelectedItem as AgeCategoryDto;

                int calendarId = appContext.CurrentEventId.Value;
                IList<WeightCategoryDto> weightCategoryDtos = selectedAgeCategory.WeightCategories.Where(i => i.CalendarId == calendarId || i.CalendarId == 0).ToList();
                foreach (WeightCategoryDto weightCategoryDto in weightCategoryDtos)
                {
                    // The lower bound is exclusive, the upper bound inclusive, and 0 is open. With
                    // classes up to 30 and from 30 to 35, a weight of 30.0 lands in the first and
                    // 30.1 in the second. The first match in stored order wins, and this list is
                    // filtered by event but not sorted.
                    if ((weightCategoryDto.WeightFrom < weight || weightCategoryDto.WeightFrom == 0) &&
                        (weightCategoryDto.WeightTo >= weight || weightCategoryDto.WeightTo == 0))
                    {
                        foundWeightCategory = weightCategoryDto;
                        break;
                    }
                }


                // An error is shown only when the event has weight classes and none fits;
                // otherwise the panel is refilled with the found class selected, or with -1 when
                // the list is empty.
                if (foundWeightCategory == null && weightCategoryDtos.Count > 0)
                {
                    MessageBox.Show(string.Concat(new object[] { "Zadaná váha neodpovídá žádne z váhových kategorií!" }), AppLocalizationManager.GetString("Error"), MessageBoxButton.OK, MessageBoxImage.Hand);
                }
                else
                {
                    this.FillWeightCategories(selectedAgeCategory, foundWeightCategory);
                }
            }

        }

        #endregion

        private void selectionPanelWeightCategories_ItemSelected(object sender, RoutedEventArgs e)
        {
            changed = true; 
        }

        private void SetFocusToManualWeight(object sender, RoutedEventArgs e)
        {
            txtManualWeight.Focus();
        }

        private void Enter(object sender, RoutedEventArgs e)
        {
            txtManualWeight.Focus();
        }

        /// <summary>
        /// Choosing an age category rebuilds the weight panel, so any earlier weight class
        /// selection is cleared.
        /// </summary>
        private void selectionPanelAgeCategories_ItemSelected(object sender, RoutedEventArgs e)
        {
            changed = true;
            loadWeightCategories();
        }

        private void loadWeightCategories()
        {
            AgeCategoryDto selectedItem = this.selectionPanelAgeCategories.SelectedItem as AgeCategoryDto;
            Console.WriteLine("Nastavuji");
            if (selectedItem != null)
            {
                Console.WriteLine("Nastavuji 2");
                FillWeightCategories(selectedItem, null);
            }
        }

        /// <summary>
        /// Recomputes the default age category from the chosen year and gender unless LoadUserData
        /// is running or no year is set.
        /// </summary>
        private void dropDownGender_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            changed = true; 
            if (loading)
                return;
            if (dropDownYearOfBirth.SelectedValue == null)
                return;

            setDefaultAgeCategory(
                    calculateAge(Convert.ToInt32(dropDownYearOfBirth.SelectedValue), DateTime.Now),
                    dropDownGender.SelectedValue.ToString());
            
        }

        /// <summary>
        /// Also recomputes the default category from the year drop-down, but does not check for a
        /// missing year the way the gender handler does.
        /// </summary>
        private void datePickerDatOfBirth_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            changed = true; 
            if (loading)
                return;
            

            setDefaultAgeCategory(
                    calculateAge(Convert.ToInt32(dropDownYearOfBirth.SelectedValue), DateTime.Now),
                    dropDownGender.SelectedValue.ToString());
        }
    }
}
