/*
 * A WPF user-list grid that exposes its items and selection as UserDto values and re-raises the
 * row buttons' delete, change and category clicks as its own events, with this control as sender.
 * Integer cell edits are checked in CellEditEnding and passed to RowEditEnding subscribers, who
 * can veto them through the args' Cancel flag. The constructor that is used decides whether the
 * grid's cells can be edited at all.
 */
using EvidenceTranserObjects;
using VelneTra.Context;
using AppContext = VelneTra.Context.AppContext;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace VelneTra.Controls
{
    /// <summary>
    /// Interaction logic for RegisteredUsersGrid.xaml
    /// </summary>
    public partial class RegisteredUsersGrid : UserControl
    {
        private bool isManualEditCommit = false;
        /// <summary>
        /// Set only while CellEditEnding runs, so that a nested CellEditEnding raised by the
        /// CancelEdit call inside it returns at once.
        /// </summary>
        private bool isEditEnding = false;

        public event RoutedEventHandler UserDeleted;
        public event RoutedEventHandler UserChanged;
        public event RoutedEventHandler CategoryCreated;
        public event RoutedEventHandler CategoryChanged;

        /// <summary>
        /// Shared singleton, so the ManualRegistration flag cleared in registeredUser_change is
        /// seen by the rest of the application.
        /// </summary>
        private readonly AppContext appContext = AppContext.GetInstance();

        public event EventHandler<DataGridRowEditEndingExEventArgs> RowEditEnding;

        private DataGridRow editedRow = null;
        public int IsCategory = 0;

        public RegisteredUsersGrid()
        {
            this.InitializeComponent();
            SetSortitionNumberEditability(false);
        }

        /// <summary>
        /// Always makes the grid editable, whatever the argument.
        /// </summary>
        public RegisteredUsersGrid(bool editSortitionMuberAllowed) {
            this.InitializeComponent();
            SetSortitionNumberEditability(true);
        }

        /// <summary>
        /// Applies to the whole grid, not to a single column.
        /// </summary>
        private void SetSortitionNumberEditability(bool allow)
        {
            if (allow)
            {
                dataGrid_users.IsReadOnly = false;
            }
            else
            {
                dataGrid_users.IsReadOnly = true;
            }

        }

        public MainWindow MainWindow
        {
            get
            {
                return (MainWindow)System.Windows.Application.Current.MainWindow;
            }
        }

        public System.Collections.ObjectModel.ObservableCollection<UserDto> DataSource
        {
            get
            {
                return (System.Collections.ObjectModel.ObservableCollection<UserDto>)dataGrid_users.ItemsSource;
            }
            set
            {
                dataGrid_users.ItemsSource = value;
            }
        }

        public UserDto SelectedUser
        {
            get
            {
                return (UserDto)dataGrid_users.SelectedItem;
            }
        }

        public IList<UserDto> SelectedItems
        {
            get
            {
                // Makes a new list on each call, so changing it does not change the grid's
                // selection.
                return dataGrid_users.SelectedItems.Cast<UserDto>().ToList();
            }
        }

        public void AllowCategories()
        {
            // Extended mode allows several rows to be selected, which SelectedItems then returns.
            dataGrid_users.SelectionMode = DataGridSelectionMode.Extended;
            IsCategory = 1;
        }

        private void registeredUser_delete(object sender, RoutedEventArgs e)
        {
            if(UserDeleted != null)
                UserDeleted(this, e);
            
        }

        private void registeredUser_change(object sender, RoutedEventArgs e)
        {
            // Cleared before UserChanged is raised, so its handlers already see the flag as false.
            appContext.ManualRegistration = false;
            if(UserChanged != null)
                UserChanged(this, e);
        }

        private void registeredUser_CategoryCreated(object sender, RoutedEventArgs e)
        {
            if (CategoryCreated != null)
                CategoryCreated(this, e);
        }

        private void registeredUser_CategoryChanged(object sender, RoutedEventArgs e)
        {
            if (CategoryChanged != null)
                CategoryChanged(this, e);
        }

        private void dataGrid_users_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            if (isEditEnding)
                return;

            try
            {
                isEditEnding = true;
                // Assumes the edited column uses a TextBox editor; any other editor makes this
                // cast throw.
                string newValue = ((TextBox)e.EditingElement).Text;
                int result;

                // int.TryParse accepts surrounding white space, so " 7" passes and is forwarded
                // unchanged as " 7", while "7a" fails.
                if (!int.TryParse(newValue, out result))
                {
                    //only numbers are accepted - clear the entered text
                    ((TextBox)e.EditingElement).Text = string.Empty;
                    // The edit is not cancelled here, so the cell commits the now empty text.
                    return;
                }

                //save edited value
                if (RowEditEnding != null)
                {
                    var args = new DataGridRowEditEndingExEventArgs(
                        e.Row,
                        DataGridEditAction.Commit,
                        newValue);

                    RowEditEnding(this, args);

                    if (args.Cancel)
                    {
                        // Cancelling both the event and the cell edit leaves the cell in edit mode
                        // with its old value.
                        e.Cancel = true;
                        (sender as DataGrid).CancelEdit(DataGridEditingUnit.Cell);
                    }
                }
            }
            finally
            {
                // Runs on every exit, including the early return and exceptions, so later edits
                // are not skipped.
                isEditEnding = false;
            }
        }
    }
}
