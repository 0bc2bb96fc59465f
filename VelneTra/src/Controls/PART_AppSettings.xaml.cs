/*
 * Loads the user settings into the controls at construction and writes them back, persisted with
 * Settings.Save, when Save is clicked. The number of printed places is not a user setting: it is a
 * per-event SettingDto with code PRINT_NUMBER, read from and written to the evidence facade for
 * AppContext's current event. The printNumber field links the load and save steps. LoadSettings
 * fills it only when an event is current, and SaveSettings sends it only when it is set and its
 * text changed. A changed language is stored, and the user is told a restart is needed.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using EvidenceTranserObjects;
using VelneTra.Infrastructure.Caching;
using VelneTra.Localization;
using AppContext = VelneTra.Context.AppContext;

namespace VelneTra.Controls
{
    /// <summary>
    /// Edits and saves the user settings the program reads, one tab per SettingsTab member, and
    /// the current event's number of printed places.
    /// </summary>
    public partial class PART_AppSettings : Window
    {
        /// <summary>
        /// Identifies the printed-places entry among the settings the facade returns for an event.
        /// </summary>
        private const string PRINT_NUMBER = "PRINT_NUMBER";
        private readonly AppContext appContext = AppContext.GetInstance();
        /// <summary>
        /// Stays null when no event was current at load time. In that case the places box is
        /// disabled and nothing is sent to the server on save.
        /// </summary>
        private SettingDto printNumber;

        public PART_AppSettings()
        {
            this.InitializeComponent();
            this.Title = AppLocalizationManager.GetString("Settings");
            this.PART_CommonTab.Header = AppLocalizationManager.GetString("CommonSettings");
            this.PART_PrintTab.Header = AppLocalizationManager.GetString("PrintImportExport");
            this.PART_QrTab.Header = AppLocalizationManager.GetString("AuxiliaryQrCode");
            this.PART_LanguageCaption.Content = AppLocalizationManager.GetString("Language");
            this.PART_ClientCache.Content = AppLocalizationManager.GetString("ClientCache");
            this.PART_ExportPathCaption.Content = AppLocalizationManager.GetString("PrintPaths");
            this.PART_CsvExportPathCaption.Content = AppLocalizationManager.GetString("ExportData");
            this.PART_ImportPathCaption.Content = AppLocalizationManager.GetString("ImportData");
            this.PART_PrintPlacesCaption.Content = AppLocalizationManager.GetString("PrintPlacesCount");
            this.PART_ShowQrCode.Content = AppLocalizationManager.GetString("ShowAuxiliaryQrCode");
            this.PART_Save.Content = AppLocalizationManager.GetString("Save");
            this.PART_Cancel.Content = AppLocalizationManager.GetString("Cancel");

            // Filled before LoadSettings runs, so the stored LANGUAGE_CULTURE has entries to be
            // selected from.
            this.PART_Language.ItemsSource = new Dictionary<string, string>
            {
                { AppLocalizationManager.LANGUAGE_CZ_CODE, AppLocalizationManager.GetString("CzechLanguage") },
                { AppLocalizationManager.LANGUAGE_SK_CODE, AppLocalizationManager.GetString("SlovakLanguage") },
                { AppLocalizationManager.LANGUAGE_DEFAULT_CODE, AppLocalizationManager.GetString("EnglishLanguage") }
            };
            this.LoadSettings();
            this.RegisterUIEvents();
        }

        private void RegisterUIEvents()
        {
            this.PART_Save.Click += (s, e) => this.SaveSettings();
        }

        public void ActivateTab(SettingsTab tab)
        {
            // Selects the tab whose index equals the enum's numeric value, so the SettingsTab
            // values must follow the order of the tabs in the window. For example, a member with
            // value 0 opens the first tab.
            this.PART_Tabs.SelectedIndex = (int)tab;
        }

        private void LoadSettings()
        {
            var settings = Properties.Settings.Default;
            this.PART_Language.SelectedValue = settings.LANGUAGE_CULTURE;
            this.PART_ClientCache.IsChecked = settings.ENABLE_CLIENT_CACHE;
            this.PART_ExportPath.Text = settings.EXPORT_PATH;
            this.PART_CsvExportPath.Text = settings.CSV_EXPORT_PATH;
            this.PART_ImportPath.Text = settings.RACERS_IMPORT_PATH;
            this.PART_ShowQrCode.IsChecked = settings.SHOW_QR_CODE;

            // The number of places printed in the results belongs to the current event.
            this.PART_PrintPlaces.IsEnabled = appContext.CurrentEvent != null;
            if (appContext.CurrentEvent != null)
            {
                // When the event has no PRINT_NUMBER setting yet, a new SettingDto holding only
                // the code is made. Its null Value leaves the box empty, and saving can still pass
                // it to UpdateSettings.
                printNumber = appContext.EvidenceFacade.GetSettings(appContext.CurrentEvent.Id).FirstOrDefault(s => s.Code == PRINT_NUMBER)
                    ?? new SettingDto { Code = PRINT_NUMBER };
                this.PART_PrintPlaces.Text = printNumber.Value;
            }
        }

        private void SaveSettings()
        {
            var settings = Properties.Settings.Default;
            // Computed before the stored value is overwritten. With no selection, the stored
            // language is left as it is.
            bool languageChanged = settings.LANGUAGE_CULTURE != (string)this.PART_Language.SelectedValue;
            if (this.PART_Language.SelectedValue != null)
                settings.LANGUAGE_CULTURE = (string)this.PART_Language.SelectedValue;
            settings.ENABLE_CLIENT_CACHE = this.PART_ClientCache.IsChecked == true;
            // Copies the flag to ClientCache's static switch as well as to the stored settings.
            ClientCache.ClientCacheEnabled = settings.ENABLE_CLIENT_CACHE;
            settings.EXPORT_PATH = this.PART_ExportPath.Text;
            settings.CSV_EXPORT_PATH = this.PART_CsvExportPath.Text;
            settings.RACERS_IMPORT_PATH = this.PART_ImportPath.Text;
            settings.SHOW_QR_CODE = this.PART_ShowQrCode.IsChecked == true;
            settings.Save();

            // Calls the server only if the box differs from the loaded value; for example, "3"
            // loaded and "3" saved makes no call. printNumber is filled only when an event was
            // current at load. EventId is set here because a newly made SettingDto carries none.
            if (printNumber != null && printNumber.Value != this.PART_PrintPlaces.Text)
            {
                printNumber.EventId = appContext.CurrentEvent.Id;
                printNumber.Value = this.PART_PrintPlaces.Text;
                appContext.EvidenceFacade.UpdateSettings(printNumber);
            }

            if (languageChanged)
                MessageBox.Show(AppLocalizationManager.GetString("ApplicationRestartIsRequiredForChanges"), AppLocalizationManager.GetString("Warning"), MessageBoxButton.OK, MessageBoxImage.Information);
            this.DialogResult = true;
        }
    }
}
