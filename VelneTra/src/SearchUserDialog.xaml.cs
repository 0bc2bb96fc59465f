/*
 * A modal dialog that looks up racers through the evidence facade and returns one of them. Find
 * chooses the query from the fields that are filled. A given id overrides the name fields;
 * otherwise the surname and forename are sent, with the year of birth only when it parses as a
 * number. The results go to the grid. Select, from the button or a double-click, takes the grid's
 * selected UserDto into User, sets UserExist, and closes with a true result.
 */
using System.Collections.Generic;
using System.Windows;
using EvidenceTranserObjects;
using VelneTra.Localization;
using AppContext = VelneTra.Context.AppContext;

namespace VelneTra
{
    /// <summary>
    /// Finds a racer in the evidence by id or by name and year of birth.
    /// </summary>
    public partial class SearchUserDialog : Window
    {
        private readonly AppContext appContext = AppContext.GetInstance();

        public SearchUserDialog()
        {
            this.InitializeComponent();
            this.Title = AppLocalizationManager.GetString("FindUser");
            this.PART_UserIdCaption.Content = AppLocalizationManager.GetString("UserId");
            this.PART_LastNameCaption.Content = AppLocalizationManager.GetString("Surname");
            this.PART_FirstNameCaption.Content = AppLocalizationManager.GetString("Forename");
            this.PART_YearCaption.Content = AppLocalizationManager.GetString("Born");
            this.PART_Find.Content = AppLocalizationManager.GetString("FindUser");
            this.PART_Select.Content = AppLocalizationManager.GetString("Continue");
            this.PART_Cancel.Content = AppLocalizationManager.GetString("Cancel");
            // Headers are set by column index, so the grid must keep these five columns in this
            // order.
            this.PART_Users.Columns[0].Header = AppLocalizationManager.GetString("Id");
            this.PART_Users.Columns[1].Header = AppLocalizationManager.GetString("Surname");
            this.PART_Users.Columns[2].Header = AppLocalizationManager.GetString("Forename");
            this.PART_Users.Columns[3].Header = AppLocalizationManager.GetString("DateOfBirth");
            this.PART_Users.Columns[4].Header = AppLocalizationManager.GetString("Club");
            this.RegisterUIEvents();
        }

        private void RegisterUIEvents()
        {
            this.PART_Find.Click += (s, e) => this.Find();
            this.PART_Select.Click += (s, e) => this.Select();
            // A double-click anywhere on the grid calls Select. With no selected row, Select only
            // shows a warning.
            this.PART_Users.MouseDoubleClick += (s, e) => this.Select();
        }

        /// <summary>
        /// True once a racer has been chosen.
        /// </summary>
        public bool UserExist { get; private set; }

        public UserDto User { get; private set; }

        private void Find()
        {
            IList<UserDto> users;
            int userId, year;
            // Any non-blank id text takes this branch, and the name and year fields are then
            // ignored.
            if (this.PART_UserId.Text.Trim().Length > 0)
            {
                // Text such as "12a" does not parse, so the search stops with an error before
                // ItemsSource is touched, leaving the earlier results in the grid.
                if (!int.TryParse(this.PART_UserId.Text.Trim(), out userId))
                {
                    MessageBox.Show(AppLocalizationManager.GetString("MustEnterAnUserId"), AppLocalizationManager.GetString("Error"), MessageBoxButton.OK, MessageBoxImage.Hand);
                    return;
                }
                // A missing racer comes back as an empty UserDto, with an empty name.
                UserDto user = appContext.EvidenceFacade.GetUser(userId);
                // A null result and an empty last name both count as not found. For example, an
                // unknown id gives an empty list, which clears the grid, together with a warning.
                users = user == null || string.IsNullOrEmpty(user.LastName) ? new List<UserDto>() : new List<UserDto> { user };
                if (users.Count == 0)
                    MessageBox.Show(AppLocalizationManager.GetString("UserByIdNotFound"), AppLocalizationManager.GetString("Warning"), MessageBoxButton.OK, MessageBoxImage.Information);
            }
            else if (int.TryParse(this.PART_Year.Text.Trim(), out year))
            {
                // Names are passed trimmed, even when they are empty.
                users = appContext.EvidenceFacade.GetUsers(this.PART_LastName.Text.Trim(), this.PART_FirstName.Text.Trim(), year);
            }
            else
            {
                users = appContext.EvidenceFacade.GetUsers(this.PART_LastName.Text.Trim(), this.PART_FirstName.Text.Trim());
            }
            this.PART_Users.ItemsSource = users;
        }

        private void Select()
        {
            var user = this.PART_Users.SelectedItem as UserDto;
            if (user == null)
            {
                MessageBox.Show(AppLocalizationManager.GetString("MustSelectAnUser"), AppLocalizationManager.GetString("Warning"), MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }
            this.User = user;
            this.UserExist = true;
            this.DialogResult = true;
        }
    }
}
