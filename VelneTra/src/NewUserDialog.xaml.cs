/*
 * Modal dialog that registers one racer into a given age category. Its constructor changes shared
 * AppContext state before the detail form is initialized: it turns manual registration on and
 * replaces the current event's logged-in age categories with only the category passed in. The user
 * is filled in through SearchUserDialog. Finish then runs the same validity, age-category and
 * duplicity checks as event registration, and only when all of them pass is Racer set and the
 * dialog closed with DialogResult true.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using EvidenceTranserObjects;
using VelneTra.Context;
using  AppContext = VelneTra.Context.AppContext;

namespace VelneTra
{
    /// <summary>
    /// Interaction logic for NewUserDialog.xaml
    /// </summary>
    public partial class NewUserDialog : System.Windows.Window
    {
        public UserDto Racer
        {
            get
            {
                // Stays null until Save succeeds, so it holds a user only after the dialog closed
                // with DialogResult true.
                return racer;
            }
        }
        private readonly AppContext appContext = AppContext.GetInstance();
        private UserDto racer = null;

        public NewUserDialog(AgeCategoryDto ageCategoryDto)
        {
            this.InitializeComponent();

            if (!System.ComponentModel.DesignerProperties.GetIsInDesignMode(this))
            {
                // These writes change the shared AppContext for all its users, not only this
                // dialog, and they happen before Initialize runs.
                this.appContext.ManualRegistration = true;
                this.appContext.CurrentEvent.LoggedInAgeCategories = 
                    new System.Collections.Generic.List<AgeCategoryDto> { ageCategoryDto };
                this.registeredUserDetail.Initialize();
            }
            RegisterUIEvents();
        }

        private void RegisterUIEvents()
        {
            this.PART_Storno.Click += new RoutedEventHandler(PART_Storno_Click);
            this.PART_FindUser.Click += new RoutedEventHandler(PART_FindUser_Click);
            this.PART_Finish.Click += new RoutedEventHandler(PART_Finish_Click);
        }

        private void PART_Storno_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

        private void PART_FindUser_Click(object sender, RoutedEventArgs e)
        {
            SearchUserDialog dialog = new SearchUserDialog();
            dialog.Owner = this;
            dialog.ShowDialog();
            if (dialog.UserExist)
            {
                this.registeredUserDetail.Initialize();
                this.registeredUserDetail.User = dialog.User;
                this.PART_Finish.IsEnabled = true;
            }
        }

        private void PART_Finish_Click(object sender, RoutedEventArgs e)
        {
            if (this.Save())
            {
                this.DialogResult = true;
                this.Close();
            }
        }

        /// <summary>
        /// Returns false at the first failed check, which leaves racer unchanged and the dialog
        /// open.
        /// </summary>
        private bool Save()
        {
            UserDto userDto = this.registeredUserDetail.User;

            if (!this.registeredUserDetail.IsValid())
                return false;

            if (!this.registeredUserDetail.CheckAgeCategory())
                return false;

            // check possibility to register
            if (!this.registeredUserDetail.CheckUserDuplicity(this.appContext.CurrentEvent.Id))
                return false;

            this.racer = userDto;
            return true;
        }
    }
}
