/*
 * This is the application shell: main menu requests swap the view shown in MainContent, open modal
 * dialogs or toggle user settings. Views that need a current event first check the shared
 * AppContext. When no event is selected, they show the event list with a NextPageEnum that names
 * the page to open after selection. User settings are applied to the window at load and again
 * after the settings dialog closes. The toggle handlers save their setting at once.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using log4net;
using log4net.Config;
using VelneTra.Context;
using AppContext = VelneTra.Context.AppContext;
using VelneTra.Models;
using VelneTra.Localization;
using VelneTra.Controls;
using VelneTra.Infrastructure.Caching;
using VelneTra.Helpers;
using System.ServiceModel;
using VelneTra.SynchronizationService;

namespace VelneTra
{
	public partial class MainWindow : Window
	{
		public delegate void LoadingDelegate();

		readonly AppContext context = AppContext.GetInstance();

		public MainWindow()
		{
			this.InitializeComponent();

			// The localized title template takes the application version as {0} and the database
			// version as {1}.
			this.Title = String.Format(AppLocalizationManager.GetString("ApplicationTitle"), VersionHelper.GetVersion(), VersionHelper.GetDatabaseVersion());

			this.RegisterUIEvents();
		}

		private void RegisterUIEvents()
		{
			// A menu item that matches no case in the switch is ignored.
			PART_AppMainMenu.OnMenuItemRequestEvent += (TargetMenuItem s) =>
			{
				switch (s)
				{
					case TargetMenuItem.MatchSelection: this.ShowEvents(SelectEventView.NextPageEnum.EventDetail); break;
					case TargetMenuItem.RacersRegistration: this.RacersRegistrationRequest(); break;
					case TargetMenuItem.Sortition: this.SortitionRequest(); break;
					case TargetMenuItem.MatchOrganization: this.OrganizationRequest(); break;
					case TargetMenuItem.DataSynchronization: this.SynchronizeRequest(); break;
					case TargetMenuItem.Settings: this.ShowSettings(); break;
				}
			};
		}

		/// <summary>
		/// Runs the delegate synchronously between the wait and arrow cursors, so the wait cursor
		/// covers only work done inside the delegate itself.
		/// </summary>
		public void LoadContent(LoadingDelegate loadingDelegate)
		{
			this.Cursor = System.Windows.Input.Cursors.Wait;

			loadingDelegate();

			this.Cursor = System.Windows.Input.Cursors.Arrow;
		}

		void ShowEvents(SelectEventView.NextPageEnum nextPageEnum)
		{
			LoadContent(() =>
			{
				SelectEventView selectEvent = new SelectEventView(nextPageEnum);

				this.MainContent.Content = selectEvent;
			});
		}

		void SynchronizeRequest()
		{
			String msg = String.Format(
				"{0}\n{1}",
				AppLocalizationManager.GetString("WantToStartTheDataSynchronization"),
				AppLocalizationManager.GetString("ReallyWantToContinue"));

			MessageBoxResult result = MessageBox.Show(
				msg,
				AppLocalizationManager.GetString("Warning"),
				MessageBoxButton.OKCancel,
				MessageBoxImage.Warning);

			// A WPF OKCancel box also returns Cancel when it is closed without choosing, so only
			// an explicit OK starts synchronization.
			if (result == MessageBoxResult.Cancel)
			{
				return;
			}

			var frm = new SynchronizationProgress();
			frm.Owner = this;
			frm.ShowDialog();
			// ShowDialog blocks, so this line runs only after the progress window closes. The
			// welcome screen then replaces the previous view however synchronization ended.
			this.MainContent.Content = new WelcomeScreenView();
		}

		void RacersRegistrationRequest()
		{
			// Without a selected event, the event list opens with EventDetail as its next page, so
			// registration continues after a pick. Sortition and organization follow the same
			// pattern with their own targets.
			if (this.context.CurrentEvent == null)
			{
				this.ShowEvents(SelectEventView.NextPageEnum.EventDetail);
				return;
			}

			LoadContent(() =>
			{
				EventDetail eventDetail = new EventDetail();
				this.MainContent.Content = eventDetail;
			});
		}

		public void SortitionRequest()
		{
			if (this.context.CurrentEvent == null)
			{
				this.ShowEvents(SelectEventView.NextPageEnum.StartSortition);
				return;
			}

			LoadContent(() =>
			{
				StartSortition startSortition = new StartSortition();
				this.MainContent.Content = startSortition;
			});
		}

		/// <summary>
		/// Runs after loading, so the named parts that ManageUserSettingsOnChange touches already
		/// exist.
		/// </summary>
		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			if (this.context.RunAsAdministrator)
			{
				this.Title = String.Format("{0} [ADMIN]", this.Title);

				this.AllowAdminFunctions();
			}

			this.ManageUserSettingsOnChange();
		}

		/// <summary>
		/// Applies stored settings to the visible UI. It is called both at load and from the
		/// settings dialog's Closed handler, so changes show without a restart.
		/// </summary>
		void ManageUserSettingsOnChange()
		{
			ContextMenu contextMenu = PART_ShowQrUserRegistrationCode.ContextMenu;

			MenuItem menuItem = contextMenu.Items[0] as MenuItem;
			// This assumes the first context menu item is a MenuItem. If it is not,
			// ChangeMenuItemTooltip returns without changing anything.
			ChangeMenuItemTooltip(contextMenu.Items[0], "SETTINGS_QR_CODE");

			var showQrCode = Properties.Settings.Default.SHOW_QR_CODE;

			PART_QrRegisterUserLayout.Visibility = showQrCode ? Visibility.Visible : Visibility.Collapsed;
			PART_AppMainMenu.ShowOrHide(Properties.Settings.Default.OPENED_MAIN_MENU);
		}

		void OrganizationRequest()
		{
			if (this.context.CurrentEvent == null)
			{
				this.ShowEvents(SelectEventView.NextPageEnum.StartOrganization);
				return;
			}

			LoadContent(() =>
			{
				EventOrganisationView eventOrganisation = new EventOrganisationView(new EventOrganisationModel());
				this.MainContent.Content = eventOrganisation;
			});
		}

		void AllowAdminFunctions()
		{
		}

		/// <summary>
		/// The stored setting, not the cache's current state, decides the new value. For example, a
		/// stored True turns the cache off, and False is saved.
		/// </summary>
		private void PART_DisableEnableClientCache_Click(object sender, RoutedEventArgs e)
		{
			var clientCacheEnabled = Properties.Settings.Default.ENABLE_CLIENT_CACHE;

			if (clientCacheEnabled)
			{
				ClientCache.ClientCacheEnabled = false;
			}
			else
			{
				ClientCache.ClientCacheEnabled = true;
			}

			// Save writes the flipped user-scoped value immediately, and the header refresh below
			// reads that new value.
			Properties.Settings.Default.ENABLE_CLIENT_CACHE = !clientCacheEnabled;
			Properties.Settings.Default.Save();
			ChangeMenuItemTooltip(sender, "SETTINGS_CACHE");
		}

		private void PART_ClearClientCache_Click(object sender, RoutedEventArgs e)
		{
			ClientCache.Clear();
		}

		/// <summary>
		/// Same toggle pattern as the cache item: the saved SHOW_QR_CODE value, not the layout's
		/// current visibility, picks the new state.
		/// </summary>
		private void PART_ShowHideQrUserRegistrationCode_Click(object sender, RoutedEventArgs e)
		{
			var showQrCode = Properties.Settings.Default.SHOW_QR_CODE;

			if (showQrCode)
			{
				PART_QrRegisterUserLayout.Visibility = Visibility.Collapsed;
			}
			else
			{
				PART_QrRegisterUserLayout.Visibility = Visibility.Visible;
			}

			Properties.Settings.Default.SHOW_QR_CODE = !showQrCode;
			Properties.Settings.Default.Save();
			ChangeMenuItemTooltip(sender, "SETTINGS_QR_CODE");
		}

		private void PART_QrSettings_Click(object sender, RoutedEventArgs e)
		{
			this.ShowSettings(SettingsTab.QrSettingsTab);
		}

		/// <summary>
		/// Opens the settings dialog modally on the requested tab, or the common tab by default.
		/// </summary>
		void ShowSettings(SettingsTab targetTab = SettingsTab.CommonSettingsTab)
		{
			var settings = new PART_AppSettings();
			settings.Owner = this;
			settings.ActivateTab(targetTab);
			// The handler is attached before ShowDialog blocks, so it is in place when the dialog
			// closes and reapplies the settings to this window.
			settings.Closed += delegate (object sender, EventArgs args)
			{
				ManageUserSettingsOnChange();
			};
			settings.ShowDialog();
		}

		/// <summary>
		/// An empty key, or a target that is not a MenuItem, leaves the header unchanged.
		/// </summary>
		void ChangeMenuItemTooltip(object targetItem, string targetKey)
		{
			if (String.IsNullOrEmpty(targetKey))
			{
				return;
			}

			MenuItem menuItem = targetItem as MenuItem;

			if (menuItem == null)
			{
				return;
			}

			ContextMenuSettingsConverter converter = new ContextMenuSettingsConverter();

			// The converter gets the key as its parameter, with null value, target type and
			// culture, and its result becomes the header.
			menuItem.Header = converter.Convert(null, null, targetKey, null);
		}
	}
}
