/*
 * Runs a full data import from the synchronization service into the local database on a background
 * worker, and logs each step to a message list. When the window loads, the worker is wired up, the
 * client cache is cleared and the work starts. The worker first reads the locally kept weight
 * categories and their age-category links, then gets a synchronization id, loads eight tables from
 * the service one after another, writes the kept rows back and closes the synchronization as
 * finished or failed. Progress and completion events come back on the UI thread, where they update
 * the bar, the list and the button caption.
 */
#region

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Data;
using System.Data.SqlServerCe;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using VelneTra.Dao;
using VelneTra.Infrastructure.Caching;
using VelneTra.Localization;
using VelneTra.Properties;
using VelneTra.Server;
using VelneTra.SynchronizationService;
using log4net;
using EvidenceTranserObjects;

#endregion
namespace VelneTra
{
    /// <summary>
    ///     Interaction logic for SynchronizationProgress.xaml
    /// </summary>
    public partial class SynchronizationProgress
    {
        #region Constant and Static Fields

        /// <summary>
        /// Named logger that receives the per-table timing messages written during the import.
        /// </summary>
        private static readonly ILog logger = LogManager.GetLogger("Synchronization");

        #endregion

        #region Fields

        /// <summary>
        /// One worker per window. Its handlers are attached in StartSynchronization, and its IsBusy
        /// flag decides whether the Cancel button cancels or closes.
        /// </summary>
        private BackgroundWorker worker = new BackgroundWorker();

        /// <summary>
        /// Data access used for the batch inserts and for opening and closing the synchronization
        /// identified by the returned id.
        /// </summary>
        private readonly SynchronizationDao syncDao = new SynchronizationDao();

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// </summary>
        public SynchronizationProgress()
        {
            InitializeComponent();
            Title = AppLocalizationManager.GetString("DataSynchronizationInProcess");

            // Events are wired after InitializeComponent because the handlers use PART_Cancel,
            // which is created from the markup.
            RegisterUIEvents();
        }

        #endregion

        #region Methods

        private void RegisterUIEvents()
        {
            Loaded += (s, e) => StartSynchronization();
            // The same button does two jobs. While DoWork runs it only requests cancellation; once
            // the worker has finished it closes the window, which matches the caption switched to
            // Close in worker_RunWorkerCompleted.
            PART_Cancel.Click += (s, e) => { if (worker.IsBusy) worker.CancelAsync(); else Close(); };
        }

        private void StartSynchronization()
        {
            worker.WorkerReportsProgress = true;
            worker.WorkerSupportsCancellation = true;
            worker.DoWork += worker_DoWork;
            worker.RunWorkerCompleted += worker_RunWorkerCompleted;
            worker.ProgressChanged += worker_RunWorkerProgress;
            //clear client cache
            ClientCache.Clear();
            // DoWork runs on a thread-pool thread, so it must not touch controls. It talks to the
            // window only through ReportProgress, whose handler runs on the UI thread.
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
            // DoWork needs the worker to report progress and read CancellationPending; without one
            // it does nothing.
            var senderAsBGW = sender as BackgroundWorker;
            if (senderAsBGW == null) return;

            //notifikace - zacatek 
            var currentCulture = Settings.Default.LANGUAGE_CULTURE;
            // The UI culture is set on this worker thread so the localized messages built here use
            // the configured language rather than the thread's default.
            AppLocalizationManager.SetCurrentUICulture(currentCulture);
            // Both reads happen before PrepareSynchronization, so they see the local rows as they
            // were before the clean-up step. A failure in either gives an empty list, and the
            // import goes on without restoring those rows.
            List<WeightCategoryDto> persistCategories = GetPersistCategories();
            List<AgeCategoryWeightCategoryDto> persistCagegories = GetCategoryCategories();
            // Progress values are fixed milestones from 0 to 90. The bar never gets 100 from here;
            // it is hidden instead when the worker completes.
            senderAsBGW.ReportProgress(0, AppLocalizationManager.GetString("ImportStarted"));

            //preparation
            senderAsBGW.ReportProgress(10, AppLocalizationManager.GetString("DatabaseBackupAndCleanUp"));
            // A cancel is honoured only before the clean-up. Once the tables are cleared, the
            // import runs to its end, so the kept categories above are written back.
            if (senderAsBGW.CancellationPending) { e.Cancel = true; return; }
            // PrepareSynchronization sits outside the try. An exception from it reaches
            // worker_RunWorkerCompleted as e.Error without any FinishSynchronization call. syncId
            // is needed to close the same synchronization later.
            int syncId = syncDao.PrepareSynchronization();
            // One stopwatch is reused for every table. Start and Stop wrap only the batch insert,
            // so the logged milliseconds leave out the time spent fetching from the service.
            var s = new Stopwatch();
            try
            {
                //syncing
                senderAsBGW.ReportProgress(15,
                                           string.Format(AppLocalizationManager.GetString("LoadingTableData"),
                                                         "Calendar"));
                // A single service client serves all eight table requests.
                var service = new SynchronizationServiceClient();
                var calendar = service.GetTableCalendar();
                s.Start();
                syncDao.InsertEventBatch(calendar);
                s.Stop();
                logger.Info("Synchronization of the table Calendar finished. Time elapsed..." + s.ElapsedMilliseconds);
                // Reset clears the elapsed time, so the next table's log shows its own insert time
                // instead of a running total.
                s.Reset();

                senderAsBGW.ReportProgress(20,
                                           string.Format(AppLocalizationManager.GetString("LoadingTableData"),
                                                         "CalendarCategory"));
                IList<CalendarCategoryDto> calendarCategory = service.GetTableCalendarCategory();
                s.Start();
                syncDao.InsertCalendarCategoryBatch(calendarCategory);
                s.Stop();
                logger.Info("Synchronization of the table CalendarCategory finished. Time elapsed..." +
                            s.ElapsedMilliseconds);
                s.Reset();

                senderAsBGW.ReportProgress(30,
                                           string.Format(AppLocalizationManager.GetString("LoadingTableData"),
                                                         "Category"));
                IList<AgeCategoryDto> category = service.GetTableCategory();
                s.Start();
                syncDao.InsertAgeCategoryBatch(category);
                s.Stop();
                logger.Info("Synchronization of the table Category finished. Time elapsed..." + s.ElapsedMilliseconds);
                s.Reset();

                senderAsBGW.ReportProgress(40,
                                           string.Format(AppLocalizationManager.GetString("LoadingTableData"),
                                                         "WeightCategory"));
                IList<AgeCategoryWeightCategoryDto> categoryCategory = service.GetTableCategoryWeightCategory();
                s.Start();
                syncDao.InsertCategoryWeightCategoryBatch(categoryCategory);
                s.Stop();
                logger.Info("Synchronization of the table CategoryWeightCategory finished. Time elapsed..." +
                            s.ElapsedMilliseconds);
                s.Reset();

                senderAsBGW.ReportProgress(50,
                                           string.Format(AppLocalizationManager.GetString("LoadingTableData"),
                                                         "Club"));
                IList<ClubDto> club = service.GetTableClub();
                s.Start();
                syncDao.InsertClubBatch(club);
                s.Stop();
                logger.Info("Synchronization of the table Club finished. Time elapsed..." + s.ElapsedMilliseconds);
                s.Reset();

                senderAsBGW.ReportProgress(60,
                                           string.Format(AppLocalizationManager.GetString("LoadingTableData"),
                                                         "Location"));
                IList<LocationDto> location = service.GetTableLocation();
                s.Start();
                syncDao.InsertLocationBatch(location);
                s.Stop();
                logger.Info("Synchronization of the table Location finished. Time elapsed..." + s.ElapsedMilliseconds);
                s.Reset();

                senderAsBGW.ReportProgress(75,
                                           string.Format(AppLocalizationManager.GetString("LoadingTableData"),
                                                         "Users"));
                IList<UserDto> user = service.GetTableUser();
                s.Start();
                syncDao.InsertUserBatch(user);
                s.Stop();
                logger.Info("Synchronization of the table User finished. Time elapsed..." + s.ElapsedMilliseconds);
                s.Reset();

                senderAsBGW.ReportProgress(90,
                                           string.Format(AppLocalizationManager.GetString("LoadingTableData"),
                                                         "WeightCategory"));
                IList<WeightCategoryDto> weightCategory = service.GetTableWeightCategory();
                s.Start();
                syncDao.InsertWeightCategoryBatch(weightCategory);
                s.Stop();
                logger.Info("Synchronization of the table WeightCategory finished. Time elapsed..." +
                            s.ElapsedMilliseconds);
                s.Reset();

                // Local weight categories are written back after the WeightCategory table is
                // loaded and before the age/weight links that refer to them. Only Id, Name and
                // the event are passed on; Description and the weight range read earlier are not
                // used by the save.
                foreach (var category1 in persistCategories)
                {
                    SaveCategory(category1);
                }

                // The age/weight links are restored after the weight categories, so the categories
                // they point at are already back in place.
                foreach (var category1 in persistCagegories)
                {
                    SaveCategoryForCategory(category1);
                }
                //close synchronization
                syncDao.FinishSynchronization(syncId, "F");
            }
            catch (Exception ex)
            {
                // A failure in any fetch, insert or restore marks the synchronization with status
                // "E" and the exception message. The bare throw then passes the same exception on,
                // so the completion handler sees it in e.Error.
                syncDao.FinishSynchronization(syncId, "E", ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Reads the weight categories that the local query selects for keeping and turns each row
        /// into a DTO flagged Persist. Columns are read by position 0 to 5, so the query's column
        /// order must match.
        /// </summary>
        private List<WeightCategoryDto> GetPersistCategories()
        {
            try
            {
                var persistCategories = new List<WeightCategoryDto>();
                //nacteni kategorii, ktere nebyly prenesenepo siti a uchovat je
                string cs = ConfigurationManager.ConnectionStrings["LocalDbConnection"].ConnectionString;
                using (SqlCeDataReader reader = SqlCeHelper.ExecuteReader(cs, CommandType.Text,
                                                                          SqlQueries.GetPersistWeightCategories))
                {
                    while (reader.Read())
                    {
                        var category = new WeightCategoryDto();
                        category.Id = SqlCeHelper.GetInt32(reader.GetValue(0));
                        category.Name = SqlCeHelper.GetString(reader.GetValue(1));
                        category.Description = SqlCeHelper.GetString(reader.GetValue(2));
                        // A NULL weight bound becomes 0, so a category without limits reads as the
                        // range 0 to 0.
                        category.WeightFrom = reader.IsDBNull(3) ? 0 : reader.GetInt32(3);
                        category.WeightTo = reader.IsDBNull(4) ? 0 : reader.GetInt32(4);
                        category.CalendarId = SqlCeHelper.GetInt32(reader.GetValue(5));
                        category.Persist = true;
                        persistCategories.Add(category);
                    }
                }
                return persistCategories;
            }
            catch (Exception)
            {
                // Any failure returns an empty list, including a missing connection string, which
                // fails when .ConnectionString is read on null. In that case nothing is written
                // back after the import.
                return new List<WeightCategoryDto>();
            }
        }

        /// <summary>
        /// Follows the same pattern as GetPersistCategories for the age-to-weight category links.
        /// Only the three id columns are read, by position.
        /// </summary>
        private List<AgeCategoryWeightCategoryDto> GetCategoryCategories()
        {
            try
            {
                var persistCagegories = new List<AgeCategoryWeightCategoryDto>();
                //nacteni kategorii, ktere nebyly prenesenepo siti a uchovat je
                string cs = ConfigurationManager.ConnectionStrings["LocalDbConnection"].ConnectionString;
                using (SqlCeDataReader reader = SqlCeHelper.ExecuteReader(cs, CommandType.Text,
                                                                          SqlQueries.GetCategoryWeightCategories))
                {
                    while (reader.Read())
                    {
                        var category = new AgeCategoryWeightCategoryDto();
                        category.Id = SqlCeHelper.GetInt32(reader.GetValue(0));
                        category.AgeCategoryId = SqlCeHelper.GetInt32(reader.GetValue(1));
                        category.WeightCategoryId = SqlCeHelper.GetInt32(reader.GetValue(2));
                        persistCagegories.Add(category);
                    }
                }
                return persistCagegories;
            }
            catch (Exception)
            {
                return new List<AgeCategoryWeightCategoryDto>();
            }
        }

        /// <summary>
        /// Runs its own SqlCeHelper command for each category, so restoring n categories issues n
        /// separate statements against the local database.
        /// </summary>
        private void SaveCategory(WeightCategoryDto category)
        {
            try
            {
                string cs = ConfigurationManager.ConnectionStrings["LocalDbConnection"].ConnectionString;
                var p1 = new SqlCeParameter("@name", SqlDbType.NText);
                p1.Value = category.Name;
                var p2 = new SqlCeParameter("@id", SqlDbType.Int);
                p2.Value = category.Id;
                var p3 = new SqlCeParameter("@calendarId", SqlDbType.Int);
                p3.Value = category.CalendarId;
                var parameters = new[] { p1, p2, p3 };
                SqlCeHelper.ExecuteNonQuery(cs, CommandType.Text, SqlQueries.SaveWeightCategory, parameters);
            }
            catch (Exception ex)
            {
                // The original exception is kept as InnerException. Because this exception
                // propagates out of DoWork's try, the synchronization is closed with "E" and the
                // completion handler shows the wrapper's message, not the inner one.
                throw new Exception("Nelze uložit záznam.", ex);
            }
        }

        /// <summary>
        /// Restores one age/weight link with the SaveCategoryWeightCategory query, binding the age
        /// id, the weight id and the link's own id. Errors are wrapped the same way as in
        /// SaveCategory.
        /// </summary>
        private void SaveCategoryForCategory(AgeCategoryWeightCategoryDto categorycategory)
        {
            try
            {
                string cs = ConfigurationManager.ConnectionStrings["LocalDbConnection"].ConnectionString;
                var p1 = new SqlCeParameter("@ageid", SqlDbType.Int);
                p1.Value = categorycategory.AgeCategoryId;
                var p2 = new SqlCeParameter("@weightid", SqlDbType.Int);
                p2.Value = categorycategory.WeightCategoryId;
                var p3 = new SqlCeParameter("@id", SqlDbType.Int);
                p3.Value = categorycategory.Id;
                var parameters = new[] { p1, p2, p3 };
                SqlCeHelper.ExecuteNonQuery(cs, CommandType.Text, SqlQueries.SaveCategoryWeightCategory, parameters);
            }
            catch (Exception ex)
            {
                throw new Exception("Nelze uložit záznam.", ex);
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
            // Cancelled is checked first because DoWork sets e.Cancel only when it returns before
            // the clean-up. An exception sets Error instead, and the final branch means DoWork ran
            // to its end.
            if (e.Cancelled)
                AppendNotification(AppLocalizationManager.GetString("ImportWasCanceledByUser"));
            else if (e.Error != null)
                AppendNotification(String.Format(AppLocalizationManager.GetString("AnErrorOccursDuringImport"),
                                                 e.Error.Message));
            else
                AppendNotification(AppLocalizationManager.GetString("ImportCompletedSuccessfully"));

            // Collapsing removes the bar from the layout, since no more progress will arrive.
            // After the caption changes to Close, the Cancel handler closes the window because the
            // worker is no longer busy.
            PART_Progress.Visibility = Visibility.Collapsed;
            PART_Cancel.Content = AppLocalizationManager.GetString("Close");
        }


        private void worker_RunWorkerProgress(object sender, ProgressChangedEventArgs e)
        {
            // Runs on the UI thread. UserState is a string here, because every ReportProgress call
            // in DoWork passes a message.
            PART_Progress.Value = e.ProgressPercentage;
            AppendNotification(e.UserState.ToString());
        }

        private void AppendNotification(string notification)
        {
            // Each entry is prefixed with the local time as day.month.year hours:minutes:seconds.
            // The new last item is selected and scrolled into view, so the latest step stays
            // visible.
            PART_Messages.Items.Add(String.Format("{0} - {1}", DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss"), notification));
            int index = PART_Messages.Items.Count - 1;
            PART_Messages.SelectedIndex = index;
            PART_Messages.ScrollIntoView(PART_Messages.Items[index]);
        }
        #endregion
    }
}
