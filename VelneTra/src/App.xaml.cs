/*
 * Runs the WPF application's startup: a named mutex allows one instance, and a second launch
 * brings the existing window forward and then exits. The first instance applies the configured UI
 * culture, enables the client cache, points DataDirectory at the user's application data folder
 * and creates the local SQL CE database from a script if it is missing. Holding Shift at launch
 * marks the shared application context to run as administrator.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Configuration;
using VelneTra.Context;
using AppContext = VelneTra.Context.AppContext;
using VelneTra.Dao;
using VelneTra.Controls;
using VelneTra.Helpers;
using VelneTra.Infrastructure.Caching;
using VelneTra.Localization;
using log4net;

namespace VelneTra
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App
    {
        #region Native functions

        [System.Runtime.InteropServices.DllImport("user32", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        private static extern IntPtr FindWindow(string cls, string win);
        [System.Runtime.InteropServices.DllImport("user32")]
        private static extern IntPtr SetForegroundWindow(IntPtr hWnd);
        [System.Runtime.InteropServices.DllImport("user32")]
        private static extern bool IsIconic(IntPtr hWnd);
        [System.Runtime.InteropServices.DllImport("user32")] 
        private static extern bool OpenIcon(IntPtr hWnd);

        #endregion

        /// <summary>
        /// Kept in a static field so the mutex stays referenced for as long as the application
        /// runs.
        /// </summary>
        private static Mutex mutex;

        #region Event Handling

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            Application.Current.DispatcherUnhandledException += AppDispatcherUnhandledException;

            // Allow single instance of the application
            bool firstInstance;
            // The mutex is created already owned; firstInstance is false when another process
            // holds this name.
            mutex = new Mutex(true, "SingleInstMutex", out firstInstance);
            if (!firstInstance)
            {
                ILog log = LogManager.GetLogger("App");
                log.Info("Another running instance found.");
                ActivateOtherWindow();
                this.Shutdown();
                return;
            }

            string cultureName = VelneTra.Properties.Settings.Default.LANGUAGE_CULTURE;
            AppLocalizationManager.SetCurrentUICulture(cultureName);

            ClientCache.ClientCacheEnabled = true;

            ILog logger = LogManager.GetLogger("App");
            logger.Info("Application successfully started.");
            // Set before the database is created or queried, so connection strings that refer to
            // DataDirectory resolve to the roaming application data folder.
            AppDomain.CurrentDomain.SetData("DataDirectory", Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData));

            logger.Info("Searching the database on the path: " + AppDomain.CurrentDomain.GetData("DataDirectory"));
            SqlCeHelper.CreateDatabaseIfMissing(ConfigurationManager.ConnectionStrings["LocalDbConnection"].ConnectionString,
                System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Database", "VelneTra.sql"));
            logger.Info("Using DB Version: "+AppContext.GetInstance().EvidenceFacade.GetDbVersion());
            // Only checked once, at startup, so Shift must be held while the application launches.
            if (Keyboard.Modifiers == ModifierKeys.Shift)
            {
                AppContext ctx = AppContext.GetInstance();
                ctx.RunAsAdministrator = true;
            }
        }

        #endregion

        #region Private functions


        /// <summary>
        /// Finds the running window by its exact title, built from the same localized format and
        /// version values the window uses. If found, it is brought forward and restored when
        /// minimized.
        /// </summary>
        static private void ActivateOtherWindow()
        {
            string title = AppLocalizationManager.GetString("ApplicationTitle");
            IntPtr other = FindWindow(null, string.Format(title, VersionHelper.GetVersion(), VersionHelper.GetDatabaseVersion()));
            if (other != IntPtr.Zero)
            {
                SetForegroundWindow(other);
                if (IsIconic(other))
                    OpenIcon(other);
            }
        }


        private void AppDispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {          
            // Leaving Handled false lets the exception continue to the default WPF handling.
            e.Handled = false;
        }


        /// <summary>
        /// Builds a message from the outer message, any inner message with its stack trace, and the
        /// outer stack trace, then logs it, shows it and shuts down when OK is pressed.
        /// </summary>
        private void ShowUnhandeledException(System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            e.Handled = true;

                string errorMsg = string.Format(AppLocalizationManager.GetString("ApplicationErrorNotification"), e.Exception.Message + (e.Exception.InnerException != null ? 
                                        "\n" + e.Exception.InnerException.Message + " " + e.Exception.InnerException.StackTrace : null) + " " + e.Exception.StackTrace);

                ILog log = LogManager.GetLogger("App");
                log.Error("Application unhandled error:" + errorMsg);

                string caption = AppLocalizationManager.GetString("ApplicationError");
                if (MessageBox.Show(errorMsg, caption, MessageBoxButton.OK, MessageBoxImage.Error) == MessageBoxResult.OK)
                {
                    this.Shutdown();
                }
        }
        #endregion
    }
}
