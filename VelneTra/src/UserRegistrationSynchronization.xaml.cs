/*
 * Imports a given list of users into the current event on a background worker, skipping those
 * already registered, and writes each step into a text box. Loading the window starts the worker.
 * For each user, the worker asks the evidence facade whether the user is registered for the
 * current event, saves the user if not, and reports a percentage and a message. On completion the
 * result is appended, the progress bar is hidden and the button caption becomes Close.
 */
#region

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Windows;
using VelneTra.Context;
using VelneTra.Infrastructure.Caching;
using VelneTra.Localization;
using VelneTra.Properties;
using EvidenceTranserObjects;
using AppContext = VelneTra.Context.AppContext;

#endregion

namespace VelneTra
{
    /// <summary>
    /// Interaction logic for UserRegistrationSynchronization.xaml
    /// </summary>
    public partial class UserRegistrationSynchronization
    {
        #region Fields

        /// <summary>
        /// The list passed to the constructor, kept as given and enumerated on the worker thread.
        /// </summary>
        private readonly IList<UserDto> users;
        private BackgroundWorker worker = new BackgroundWorker();

        /// <summary>
        /// Shared application context. The current event id is read from it for every check and
        /// every save.
        /// </summary>
        private readonly AppContext appContext = AppContext.GetInstance();

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// </summary>
        public UserRegistrationSynchronization(IList<UserDto> users)
        {
            InitializeComponent();
            Title = AppLocalizationManager.GetString("DataSynchronizationInProcess");
            this.users = users;
            RegisterUIEvents();
        }

        #endregion

        #region Methods

        private void RegisterUIEvents()
        {
            Loaded += (s, e) => StartSynchronization();
        }

        /// <summary>
        /// This method called when the window is loaded is responsible for start synchronization.
        /// </summary>
        private void StartSynchronization()
        {
            worker.WorkerReportsProgress = true;
            worker.WorkerSupportsCancellation = true;
            worker.DoWork += worker_DoWork;
            worker.RunWorkerCompleted += worker_RunWorkerCompleted;
            worker.ProgressChanged += worker_RunWorkerProgress;
            worker.RunWorkerAsync();
        }

        /// <summary>
        /// </summary>
        /// <param name="sender">
        /// </param>
        /// <param name="e">
        /// </param>
        private void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            //notifikace - zacatek 
            var currentCulture = Settings.Default.LANGUAGE_CULTURE;
            AppLocalizationManager.SetCurrentUICulture(currentCulture);
            // This local worker hides the field; it is the same instance that raised DoWork.
            var worker = (BackgroundWorker) sender;

            worker.ReportProgress(0, AppLocalizationManager.GetString("SynchronizationStart"));

            try
            {
                // The percent for each user is itemCount / count * 100 in decimal, rounded away
                // from zero. With 3 users the steps are 33, 67 and 100. An empty list skips the
                // loop, so the division never runs with count 0.
                int count = users.Count;
                int itemCount = 0;
                foreach (UserDto user in users)
                {
                    itemCount++;
                    // The check and the save are separate facade calls, so each user costs one
                    // registration query before any save.
                    if (ValidateNotExists(user))
                    {
                        worker.ReportProgress(
                            (int)Math.Round((itemCount / (decimal)count * 100), MidpointRounding.AwayFromZero),
                            string.Format(AppLocalizationManager.GetString("UserImportMessage"), user.LastName,
                                          user.FirstName, user.DateOfBirth.ToString()));
                        // The user is saved on the worker thread. The progress message is reported
                        // before the save, so it appears even if the save then fails.
                        appContext.EvidenceFacade.SaveUser(appContext.CurrentEvent.Id, user);
                    }
                    else
                    {
                        worker.ReportProgress(
                            (int)Math.Round((itemCount / (decimal)count * 100), MidpointRounding.AwayFromZero),
                            String.Format(AppLocalizationManager.GetString("UserImportSkipMessge"),
                                          user.LastName, user.FirstName, user.DateOfBirth.ToString()));
                    }
                }
            }
            catch (Exception)
            {
                // Rethrowing ends the loop at the failing user. Users saved before it stay saved,
                // and the completion handler shows the error message.
                throw;
            }
        }


        /// <summary>
        /// </summary>
        /// <param name="sender">
        /// </param>
        /// <param name="e">
        /// </param>
        private void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Cancelled)
            {
                textOutput.Text = AppendTextToOutput(textOutput.Text,
                                                     AppLocalizationManager.GetString("ImportWasCanceledByUser"));
            }
            else if (e.Error != null)
            {
                string text = String.Format(AppLocalizationManager.GetString("AnErrorOccursDuringImport"), e.Error.Message);
                textOutput.Text = AppendTextToOutput(textOutput.Text, text);
            }
            else
            {
                textOutput.Text = AppendTextToOutput(textOutput.Text,
                                                     AppLocalizationManager.GetString("ImportCompletedSuccessfully"));
            }

            // Hidden keeps the bar's layout space, unlike Collapsed, so the rest of the window
            // does not shift.
            progressBar.Visibility = Visibility.Hidden;
            btnCancel.Content = AppLocalizationManager.GetString("Close");
        }


        private void worker_RunWorkerProgress(object sender, ProgressChangedEventArgs e)
        {
            progressBar.Value = e.ProgressPercentage;

            textOutput.Text = AppendTextToOutput(textOutput.Text, e.UserState.ToString());
        }

        /// <summary>
        /// </summary>
        /// <param name="currentText">
        /// </param>
        /// <param name="newText">
        /// </param>
        /// <returns>
        /// </returns>
        private string AppendTextToOutput(string currentText, string newText)
        {
            // Adds an empty line and then the message, so entries are separated by a blank line.
            // The output starts with a line break even when it was empty.
            var sb = new StringBuilder(currentText);
            sb.AppendLine(string.Empty);
            sb.AppendLine(newText);
            return sb.ToString();
        }

        private bool ValidateNotExists(UserDto user)
        {
            // True means the user is not yet registered for the current event and should be
            // imported.
            return !appContext.EvidenceFacade.IsUserRegistered(appContext.CurrentEvent.Id, user);
        }

        #endregion

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // While the worker runs, the click only sets CancellationPending on it; after
            // completion the click closes the window.
            if (worker.IsBusy) worker.CancelAsync(); else Close();
        }
    }
}
