/*
 * Lets the user generate, view, regenerate and print the draw (sortition) for each weight category
 * of the current event. Choosing a category resets the screen and lists the configurations allowed
 * for its logged-in racers, with a Combined entry expanded into its concrete combined
 * configurations. Choosing a configuration creates and saves a draw, or loads the saved one, and
 * shows a control matched to the draw's type. Edits from that control go through a delete, save
 * and reload cycle; inserting a late racer saves the racer, drops the draw and rebuilds the whole
 * screen on the same model. Printing covers the shown draw, a chosen set of categories, or chosen
 * clubs merged into one PDF.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using EvidenceTranserObjects;
using VelneTra.Context;
using AppContext = VelneTra.Context.AppContext;
using VelneTra.Controls;
using VelneTra.Dto;
using VelneTra.Helpers;
using VelneTra.Localization;
using VelneTra.Models;
using VelneTra.Properties;
using VelneTra.Reporting;
using VelneTra.Reporting.Dto;
using VelneTra.Reporting.Pdf;
using VelneTra.Reporting.Pdf.Printing;
using VelneTra.Sortition.Model;
using ZaldaRel.Sortition.Exceptions;
using ZaldaRel.Sortition.Implementation;
using ZaldaRel.Sortition.Implementation.SingleElimination;
using ZaldaRel.Sortition.Model;
using Sortition.Dto;
using Sortition.Implementation.Combined;
using Sortition.Implementation.Match;
using Sortition.Implementation.RoundRobin;
using Sortition.Implementation.SingleElimination;
using Sortition.Model;
using SortitionType = VelneTra.Sortition.Model.SortitionType;

namespace VelneTra
{
	/// <summary>
	/// Interaction logic for CreateSortition.xaml
	/// </summary>
	public partial class CreateSortition
	{
		[Obsolete("Presunout do lokalizaovanych resources. (Novak)")]
		private const string HELP_TEXT = "Vyberte váhové kategorie pro které chcete vygenerovat losování.";


		/// <summary>
		/// Resolved on every access by casting the application's main window, so it is only valid
		/// while that window is a MainWindow.
		/// </summary>
		public MainWindow MainWindow
		{
			get { return (MainWindow) Application.Current.MainWindow; }
		}

		/// <summary>
		/// Shared application context from AppContext.GetInstance; it supplies the sortition
		/// factory and the current event.
		/// </summary>
		private readonly AppContext context = AppContext.GetInstance();

		/// <summary>
		/// True only while the constructor builds the screen, so that repassage option clicks
		/// during that time skip the delete confirmation.
		/// </summary>
		private bool loading = false;
		private ISortitionControl sortitionControl;
		
		/// <summary>
		/// Setting this swaps the displayed content and refreshes the new control; setting null
		/// clears the view, which every reset path relies on.
		/// </summary>
		private ISortitionControl CurrentControl
		{
			get { return sortitionControl; }
			set
			{
				sortitionControl = value;
				SortitionContent.Content = sortitionControl;
				if (sortitionControl != null)
				{
					sortitionControl.Refresh();
				}
			}
		}

		public IDirectPrintManager PrintManager { get; set; }

		/// <summary>
		/// Remembers the Id and ExternalId of the configuration last applied in the current
		/// category, so that reselecting it does not rebuild the draw.
		/// </summary>
		private CurrentSortitionType currentSortitionType = new CurrentSortitionType();

		/// <summary>
		/// Initializes a new instance of the <see cref="CreateSortition"/> class.
		/// </summary>
		/// <param name="model">The model.</param>
		public CreateSortition(CreateSortitionModel model)
		{
			// The flag stays set across component setup, event wiring and data loading, and is
			// cleared only after the help text is set.
			loading = true;
			InitializeComponent();
			RegisterUIEvents();
			DataContext = model;
			LoadData(model);
            textHelp.Text = HELP_TEXT;

			loading = false;
			
			PART_Print.Disable();

			// Default printer for direct output; the property setter lets another
			// IDirectPrintManager take its place.
			PrintManager = new PdfDirectPrintManager();

		}

		/// <summary>
		/// Wires every button and both selection lists; the two SelectionChanged handlers carry
		/// most of the screen's flow.
		/// </summary>
		private void RegisterUIEvents()
		{
			PART_NoRepassage.Click += PART_RepassageOption_Click;
			PART_FullRepassage.Click += PART_RepassageOption_Click;
			PART_SimpleRepassage.Click += PART_RepassageOption_Click;
			PART_Create.Click += PART_Create_Click;
			PART_Delete.Click += PART_Delete_Click;


			// Continue and Cancel both replace the main content with a new welcome screen and save
			// nothing themselves.
			PART_Continue.Click += delegate
			{
				var c = new WelcomeScreenView();
				this.MainWindow.MainContent.Content = c;
			};

			PART_Print.Click += PART_Print_Click;
			PART_PrintAll.Click += PART_PrintAll_Click;
			PART_PrintClub.Click += PART_PrintClub_Click;
		
			PART_Cancel.Click += delegate { var c = new WelcomeScreenView(); this.MainWindow.MainContent.Content = c; };

			PART_WeightCategories.SelectionChanged += delegate
			{
				// A new category starts from a clean state: the remembered configuration is reset
				// and the shown control removed.
				currentSortitionType.Reset();
				this.CurrentControl = null;
				var model = this.DataContext as CreateSortitionModel;
				var sortitionInfo = (SortitionInfo) PART_WeightCategories.SelectedItem;
				// The late racer handlers work on the category shown.
				model.CurrentSortitionInfo = sortitionInfo;
				// The "as" cast assumes the factory returns a List, since the Combined entry is
				// replaced in place below.
				var possible = context.SortitionFactory.GetPossibleSortitions(sortitionInfo.LoggedInUsers) as List<SortitionConfiguration>;
				
				// The single Combined entry is swapped for concrete combined configurations sized
				// to the racer count; for example [RoundRobin, Combined] with two combined
				// configurations becomes [RoundRobin, C1, C2], with the new entries appended at
				// the end.
				var combined = possible.Where(w => w.SortitionType == SortitionType.Combined).FirstOrDefault();
				if (combined != null) {
					int numOfUsers = sortitionInfo.LoggedInUsers.Count;

					List<SortitionConfiguration> possibleCombined = context.SortitionFactory.GetCombinedSortitionsConfigurations(numOfUsers,
						combined);

					if (possibleCombined != null) {
						possible.Remove(combined);
						possible.AddRange(possibleCombined);
					}
				}

				// Selecting an item here raises the configuration SelectionChanged handler below,
				// which creates or loads the draw.
				LoadPossibleSortitions(possible, sortitionInfo);

				// Runs after the configuration list is set, so it sees whatever draw that
				// selection produced.
				DisplaySortition();
			};

			PART_PossibleSortitions.SelectionChanged += delegate(object s, SelectionChangedEventArgs e)
			{
				var selectedValue = (PART_PossibleSortitions.SelectedItem as SortitionConfiguration);
				// Fires with null when the list is cleared or SelectedIndex is set to -1; nothing
				// is done then.
				if (selectedValue == null) return;

				// When Check returns true for the chosen Id and ExternalId, the handler stops
				// before any delete or create.
				if (currentSortitionType.Check(selectedValue.Id, selectedValue.ExternalId)) return;

				// A LastSelectedId other than -1 means a draw was already applied in this
				// category, so switching needs confirmation because the old draw is deleted.
				if (currentSortitionType.LastSelectedId != -1)
				{
					var result =
						MessageBox.Show(string.Format("{0}\n{1}", AppLocalizationManager.GetString("DeleteSortitionOnChange"),
						AppLocalizationManager.GetString("ReallyWantToContinue")), AppLocalizationManager.GetString("ConfirmationRequired"),
										MessageBoxButton.YesNo, MessageBoxImage.Question);
					if (result == MessageBoxResult.No)
					{
						// On No the previous configuration is put back by matching both Id and
						// ExternalId, since combined configurations share a type and differ only
						// by ExternalId.
						var values = PART_PossibleSortitions.ItemsSource as List<SortitionConfiguration>;
						var oldItem = values.Where(w => w.Id == currentSortitionType.LastSelectedId && w.ExternalId == currentSortitionType.ExternalId).FirstOrDefault();
						PART_PossibleSortitions.SelectedItem = oldItem;

						return;
					}
				}

				// Only a real switch, where an item was deselected, deletes the stored draw; a
				// first selection has nothing to remove.
				if(e.RemovedItems.Count != 0){
					DeleteSortition(true);
				}
				
				// With the draw cleared, SetCurrentSortition creates and saves a new one for the
				// chosen configuration.
				SetCurrentSortition();
				SetNavigationButtons();
				
				// Recorded last, so a cancelled or failed switch leaves the earlier configuration
				// as the remembered one.
				currentSortitionType.Attach(selectedValue.Id, selectedValue.ExternalId);
			};
		}

		/// <summary>
		/// Handles the Click event of the PART_NoRepassage control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
		[Obsolete("Pro 'Losovani' toto nebude dostupne a bude odstraneno. (Novak)")]
		private void PART_RepassageOption_Click(object sender, RoutedEventArgs e)
		{
			// Prompts only when a draw is actually shown; if the user says No the draw is kept.
			if (!loading && CurrentControl != null && CurrentControl.Sortition != null)
			{
				var result = MessageBox.Show(AppLocalizationManager.GetString("ReallyWantToDeleteSortition"), AppLocalizationManager.GetString("ConfirmationRequired"), MessageBoxButton.YesNo, MessageBoxImage.Question);
				if (result == MessageBoxResult.Yes)
				{
					DeleteSortition(true);
				}
			}
			// If the draw was deleted, this builds a new one with the current repassage choice;
			// otherwise it reloads the existing draw.
			SetCurrentSortition();
		}

		/// <summary>
		/// Loads the data.
		/// </summary>
		/// <param name="model">The data.</param>
		private void LoadData(CreateSortitionModel model)
		{
			PART_WeightCategories.ItemsSource = model.SortitionInfoList;
		}

		/// <summary>
		/// Displays the sortition.
		/// </summary>
		private void DisplaySortition()
		{
			// Assumes a category is selected; this is called only from the category
			// SelectionChanged handler.
			var sortitionInfo = (SortitionInfo)PART_WeightCategories.SelectedItem;

			if (sortitionInfo.Sortition == null)
			{
				panelSortitionVariant.Visibility = Visibility.Collapsed;
				PART_Delete.IsEnabled = false;

				//pokud existuje jen jedna moznost vypis ji
				AppContext context = AppContext.GetInstance();
				var configurations = context.SortitionFactory.GetPossibleSortitions(sortitionInfo.LoggedInUsers);
				
				// With exactly one allowed configuration it is selected automatically, which
				// starts draw creation through the configuration handler.
				if (configurations.Count == 1)
					PART_PossibleSortitions.SelectedItem = configurations[0];
			}

			if (sortitionInfo.Sortition != null)
			{
				PART_Delete.IsEnabled = true;
				LoadSortition(sortitionInfo);
				SetNavigationButtons();
			}
		}

		/// <summary>
		/// Sets the sortition.
		/// </summary>
		private void SetCurrentSortition()
		{
			this.CurrentControl = null;

			var sortitionInfo = PART_WeightCategories.SelectedItem as SortitionInfo;

			var selectedSortition = PART_PossibleSortitions.SelectedItem as SortitionConfiguration;

			if (selectedSortition == null) return;

			// A saved draw is shown as stored; only a category without a draw gets one created
			// from the selected configuration.
			if (sortitionInfo.Sortition != null)
			{
				SetVariantPanelVisibility(sortitionInfo);
				LoadSortition(sortitionInfo);
			}
			else
			{
				CreateAndSaveSortition(sortitionInfo, selectedSortition);
			}
			
			// Delete is enabled in both branches because a draw now exists.
			PART_Delete.IsEnabled = true;
		}

		/// <summary>
		/// Builds the factory parameters, creates the draw, fills in its category and event, shows
		/// it, then saves it; the save result is not checked here.
		/// </summary>
		private void CreateAndSaveSortition(SortitionInfo sortitionInfo, SortitionConfiguration sortitionConfiguration)
		{
            IDictionary<String, Object> parameters = new Dictionary<String, Object>(0);
			if (sortitionConfiguration.SortitionType == Sortition.Model.SortitionType.SingleElimination)
			{
				// NoRepasage stays the default when neither repassage option is checked; IsChecked
				// is nullable, so both HasValue and Value are tested.
				SingleEliminationRepasage repassageType = SingleEliminationRepasage.NoRepasage;
				if (PART_SimpleRepassage.IsChecked.HasValue && PART_SimpleRepassage.IsChecked.Value){
					repassageType = SingleEliminationRepasage.Repasage;
				}else if (PART_FullRepassage.IsChecked.HasValue && PART_FullRepassage.IsChecked.Value){
					repassageType = SingleEliminationRepasage.Repasage;
				}

				parameters.Add("PARAMETER_REPASSAGE_TYPE", repassageType);
			}

			// Added for every type, so combined configurations pass along which combined system
			// was chosen.
			parameters.Add("EXTERNAL_ID", sortitionConfiguration.ExternalId);
			
			sortitionInfo.Sortition = context.SortitionFactory.CreateSortitionByType(sortitionInfo.LoggedInUsers,
																		sortitionConfiguration.SortitionType,
																		parameters);
			
			// The factory only receives racers and type, so age and weight category are copied
			// from the SortitionInfo afterwards.
			sortitionInfo.Sortition.AgeCategory = sortitionInfo.ParentAgeCategory;
			sortitionInfo.Sortition.WeightCategory = sortitionInfo.WeightCategory;

			// An event the factory already set is kept; the model's current event only fills a
			// missing one.
			if (sortitionInfo.Sortition.Event == null)
			{
				sortitionInfo.Sortition.Event = ((CreateSortitionModel)DataContext).CurrentEventDto;
			}

			// The control is built before the save, so the user sees the draw even when saving
			// fails and shows an error.
			SetVariantPanelVisibility(sortitionInfo);
			LoadSortition(sortitionInfo);
			SaveSortition(sortitionInfo);
		}

		/// <summary>
		/// Loads the sortition.
		/// </summary>
		/// <param name="sortitionInfo">The sortition info.</param>
		private void LoadSortition(SortitionInfo sortitionInfo)
		{
			if (sortitionInfo.Sortition != null)
			{
				// Draws that no longer allow changes are opened read-only in every control type.
				EditMode mode = sortitionInfo.Sortition.ChangesAllowed ? EditMode.Sortition : EditMode.ReadOnly;

				// Each draw type gets its own control; round robin and match share DrawingTable
				// and its racer insert handler, while the single elimination view also listens for
				// racer inserted.
				if (sortitionInfo.Sortition is RoundRobinSortition)
				{
					var vs = new DrawingTable(mode);
					vs.SortitionChanged += Sortition_Changed;
					vs.SortitionRacerInserting += TableDrawingOnSortitionRacerInserting;
					vs.Sortition = sortitionInfo.Sortition;
					this.CurrentControl = vs;
				}
				else if (sortitionInfo.Sortition is SingleEliminationSortition)
				{
					var vs = new SpidersMatch(mode, sortitionInfo.Sortition as SingleEliminationSortition);
					vs.SortitionChanged += Sortition_Changed;
					vs.SortitionRacerInserting += DrawingSpiderOnSortitionRacerInserting;
					vs.SortitionRacerInserted += DrawingSpiderOnSortitionRacerInserted;
					this.CurrentControl = vs;
				}
				else if (sortitionInfo.Sortition is MatchSortition)
				{
					var vs = new DrawingTable(mode);
					sortitionInfo.Sortition.AgeCategory = sortitionInfo.ParentAgeCategory;
					vs.SortitionChanged += Sortition_Changed;
					vs.SortitionRacerInserting += TableDrawingOnSortitionRacerInserting;
					vs.Sortition = sortitionInfo.Sortition;
					this.CurrentControl = vs;
				}
				else if (sortitionInfo.Sortition is CombinedSortition)
				{
					// Combined draws only report changes; no racer insert handler is attached to
					// them.
					var c = new CombinedSortitionDrawing(mode, sortitionInfo.Sortition);
					c.SortitionChanged += Sortition_Changed;

					this.CurrentControl = c;
				}
				else{
					// Any other draw type stops loading with an exception and no control is shown.
					throw new BadSortitionConfigurationException(AppLocalizationManager.GetString("SortitionConfigurationNotFound"));
				}
			}

			//set button
			SetNavigationButtons();
		}

		/// <summary>
		/// Runs after the single elimination view has placed a late racer: the racer is saved to
		/// the event, the stored draw is deleted and the racer joins the category's users.
		/// </summary>
		private void DrawingSpiderOnSortitionRacerInserted(object sender, SortitionRacerInsertedEventArgs sortitionRacerInsertedEventArgs)
		{
			AppContext.GetInstance().EvidenceFacade.SaveUser(context.CurrentEvent.Id, sortitionRacerInsertedEventArgs.Racer);
			var createSortitionModel = (CreateSortitionModel)DataContext;
			// Uses CurrentSortitionInfo from the model, which the category SelectionChanged
			// handler keeps pointing at the shown category.
			AppContext.GetInstance().EvidenceFacade.DeleteSortition(createSortitionModel.CurrentSortitionInfo.Sortition);
			
			createSortitionModel.CurrentSortitionInfo.Sortition = null;
			createSortitionModel.CurrentSortitionInfo.LoggedInUsers.Add(sortitionRacerInsertedEventArgs.Racer);


			// The screen is rebuilt on the same model; with Sortition now null, a new draw
			// including the racer is generated when the category is picked again.
			this.MainWindow.LoadContent(
					delegate
					{
						var cs = new CreateSortition(createSortitionModel);
						this.MainWindow.MainContent.Content = cs;
					});
		}

		private void TableDrawingOnSortitionRacerInserted(object sender, SortitionRacerInsertedEventArgs sortitionRacerInsertedEventArgs)
		{
			AppContext.GetInstance().EvidenceFacade.SaveUser(context.CurrentEvent.Id, sortitionRacerInsertedEventArgs.Racer);
			var createSortitionModel = (CreateSortitionModel)DataContext;
			AppContext.GetInstance().EvidenceFacade.DeleteSortition(createSortitionModel.CurrentSortitionInfo.Sortition);
			
			createSortitionModel.CurrentSortitionInfo.Sortition = null;
			createSortitionModel.CurrentSortitionInfo.LoggedInUsers.Add(sortitionRacerInsertedEventArgs.Racer);


			this.MainWindow.LoadContent(
					delegate
					{
						var cs = new CreateSortition(createSortitionModel);
						this.MainWindow.MainContent.Content = cs;
					});
		}

		private void AddNewRacer(UserDto userDto)
		{
			var sortitionInfo = (SortitionInfo)PART_WeightCategories.SelectedItem;
			var firstFightWithBye = sortitionInfo.Sortition.Rounds[0].Fights.Where(f => f.FightResult != null && (f.Racer1 is ReplacementRacer || f.Racer2 is ReplacementRacer)).FirstOrDefault();
		}


		/// <summary>
		/// Only collects the racer through the dialog; whatever dialog.Racer holds, including null,
		/// is handed back to the view, which then raises the inserted event.
		/// </summary>
		private void DrawingSpiderOnSortitionRacerInserting(object sender, SortitionRacerInsertingEventArgs sortitionRacerInsertingEventArgs)
		{
			var dialog = new NewUserDialog(sortitionRacerInsertingEventArgs.AgeCategory);
			dialog.Owner = MainWindow;
			dialog.ShowDialog();
			sortitionRacerInsertingEventArgs.Racer = dialog.Racer;
		}

		/// <summary>
		/// For table based draws the save, delete and rebuild happen here at once, since no
		/// inserted handler is wired for them.
		/// </summary>
		private void TableDrawingOnSortitionRacerInserting(object sender, SortitionRacerInsertingEventArgs sortitionRacerInsertingEventArgs)
		{
			var dialog = new NewUserDialog(sortitionRacerInsertingEventArgs.AgeCategory);
			dialog.Owner = MainWindow;
			dialog.ShowDialog();

			if (dialog.Racer != null)
			{
				AppContext.GetInstance().EvidenceFacade.SaveUser(context.CurrentEvent.Id, dialog.Racer);
				var createSortitionModel = (CreateSortitionModel)DataContext;
				AppContext.GetInstance().EvidenceFacade.DeleteSortition(createSortitionModel.CurrentSortitionInfo.Sortition);
				createSortitionModel.CurrentSortitionInfo.Sortition = null;
				createSortitionModel.CurrentSortitionInfo.LoggedInUsers.Add(dialog.Racer);

				this.MainWindow.LoadContent(
					delegate{
						var cs = new CreateSortition(createSortitionModel);
						this.MainWindow.MainContent.Content = cs;
					});
				// The racer is still handed back to the control, although the screen rebuild has
				// already been scheduled.
				sortitionRacerInsertingEventArgs.Racer = dialog.Racer;
			}
		}

		/// <summary>
		/// Saves the sortition.
		/// </summary>
		/// <param name="sortitionInfo">The sortition info.</param>
		private int SaveSortition(SortitionInfo sortitionInfo)
		{
			// The wait cursor lasts for the whole save; a failure shows a message and returns -1
			// instead of an id.
			using (new WaitCursor())
			{
				try
				{
					return AppContext.GetInstance().EvidenceFacade.SaveSortition(sortitionInfo);
				}
				catch (Exception ex)
				{
					MessageBox.Show(AppLocalizationManager.GetString("UnableToSaveSortition") + " " + ex.Message, AppLocalizationManager.GetString("Error"));
				}

				return -1;
			}
		}

		/// <summary>
		/// Deletes the sortition.
		/// </summary>
		private void DeleteSortition(bool clearSelection)
		{
			// Removes the stored copy of the selected category's draw; errors are shown to the
			// user and not rethrown.
			try
			{
				var sortitionInfo = (SortitionInfo)PART_WeightCategories.SelectedItem;
				AppContext.GetInstance().EvidenceFacade.DeleteSortition(sortitionInfo.Sortition);

				// True drops the draw and the view; false keeps the object in memory with Id reset
				// to 0 so Sortition_Changed can save it again.
				if (clearSelection)
				{
					sortitionInfo.Sortition = null;
					this.CurrentControl = null;
				}
				else
				{
					if(sortitionInfo.Sortition != null)
						sortitionInfo.Sortition.Id = 0;
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(AppLocalizationManager.GetString("UnableToSaveSortition") + " " + ex.Message, AppLocalizationManager.GetString("Error"));
			}
		}

		/// <summary>
		/// Loads the possible sortitions for selected age category.
		/// </summary>
		/// <param name="possibleSortitions">The possible sortitions.</param>
		/// <param name="saved">The saved.</param>
		private void LoadPossibleSortitions(IList<SortitionConfiguration> possibleSortitions, SortitionInfo saved)
		{
			PART_PossibleSortitions.ItemsSource = possibleSortitions;
			// Clearing the selection first makes the assignment below raise SelectionChanged even
			// when the same index would be chosen again.
			PART_PossibleSortitions.SelectedIndex = -1;

			if (possibleSortitions != null)
			{
				if (saved != null)
				{
					if (saved.Sortition != null)
					{
						int? externalId;
						SortitionConfiguration selected = null;
						externalId = null;
						// A saved combined draw is matched on type plus the Id of its combined
						// system, because several combined configurations share one type; other
						// types match on type alone.
						if(saved.Sortition is CombinedSortition){
							var combinedSortition = saved.Sortition as CombinedSortition;
							externalId = combinedSortition.CombinedSortitionSystem.Id;
							selected = possibleSortitions.Where(w => w.SortitionType == saved.Sortition.SortitionType && w.ExternalId == externalId).FirstOrDefault();
						}else{	
							selected = possibleSortitions.Where(w => w.SortitionType == saved.Sortition.SortitionType).FirstOrDefault();
						}

						
						if (selected != null)
						{
							PART_PossibleSortitions.SelectedItem = selected;
							return;
						}
					}
				}

				// Without a matching saved draw the first configuration is taken; an empty list
				// selects nothing.
				PART_PossibleSortitions.SelectedItem = possibleSortitions.FirstOrDefault();
			}
		}

		private void SetVariantPanelVisibility(SortitionInfo sortitionInfo)
		{

			// The variant panel is shown only for single elimination draws that have variants.
			SingleEliminationSortition sortition = sortitionInfo.Sortition as SingleEliminationSortition;
			if (sortition != null && sortition.HasVariants)
				panelSortitionVariant.Visibility = Visibility.Visible;
			else
				panelSortitionVariant.Visibility = Visibility.Collapsed;
		}


		#region Event handlers
		
		protected void Sortition_Changed(object sender, EventArgs e)
		{
			Debug.WriteLine("SORTITION_CHANGED!!!");
			// Keeps the edited draw in memory, deletes its stored copy and saves it anew; the save
			// result is not checked.
			DeleteSortition(false);
			var sortitionInfo = (SortitionInfo)PART_WeightCategories.SelectedItem;
			int saveSortitionResult = SaveSortition(sortitionInfo);

			// The draw is reloaded by event, age category and weight category, and
			// SetCurrentSortition then rebuilds the control from that stored state.
			sortitionInfo.Sortition = AppContext.GetInstance().EvidenceFacade.GetSortition(AppContext.GetInstance().CurrentEventId.Value, sortitionInfo.ParentAgeCategory.Id, sortitionInfo.WeightCategory.Id);
            SetCurrentSortition();

		}
		#endregion

		#region Toogle of buttons

		private void SetNavigationButtons()
		{
			// Create is enabled only when no draw is shown, and Delete and Print only when one is.
			var createEnable = CurrentControl != null && CurrentControl.Sortition != null;

			PART_Delete.IsEnabled = createEnable;
			PART_Create.IsEnabled = !createEnable;
			PART_Print.IsEnabled = createEnable;
		}
		#endregion

		#region button event handlers

		/// <summary>
		/// Handles the Click event of the PART_Create control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
		private void PART_Create_Click(object sender, RoutedEventArgs e)
		{
			// Same path as picking a configuration with no saved draw: it creates, saves and shows
			// one.
			SetCurrentSortition();
			SetNavigationButtons();
		}

		private void PART_Print_Click(object sender, RoutedEventArgs e)
		{

			// Print needs both a shown draw control and a selected category.
			var sortitionControlView = this.CurrentControl as UserControl;


			if (sortitionControlView == null) return;

			var sortitionInfo = PART_WeightCategories.SelectedItem as SortitionInfo;

			if (sortitionInfo == null) return;

			var pdfDialog = new PrintOutputDialog();
			pdfDialog.Owner = MainWindow;
			pdfDialog.ShowDialog();

			// DialogResult is nullable; only an explicit false cancels, a null result continues.
			if (pdfDialog.DialogResult == false)
			{
				return;
			}

			// Single elimination is recognised by its control, the other kinds by type code; any
			// code other than ROUND, MATCH or COMBN prints nothing.
			if (sortitionControlView is SpidersMatch)
			{
				ReportResult result = SpiderToPdf.PrintSpider(sortitionInfo, pdfDialog.Result.PdfPath);
				HandlePrintResult(result, pdfDialog.Result.PrintOutput == PrintOutputEnum.DirectPrint);
				
				return;
			}
			else
		if (sortitionInfo.Sortition.SortitionTypeCode.Equals("ROUND") || sortitionInfo.Sortition.SortitionTypeCode.Equals("MATCH"))
			{
				ISortitionPdfExporter pdfExporter = new TablePdfExporter(sortitionInfo, pdfDialog.Result.PdfPath);
				ReportResult result = pdfExporter.Export();
				HandlePrintResult(result, pdfDialog.Result.PrintOutput == PrintOutputEnum.DirectPrint);
			}
			else
				if (sortitionInfo.Sortition.SortitionTypeCode.Equals("COMBN"))
				{
					ISortitionPdfExporter pdfExporter = new CombinedPdfExporter(sortitionInfo, pdfDialog.Result.PdfPath);
					ReportResult result = pdfExporter.Export();
					HandlePrintResult(result, pdfDialog.Result.PrintOutput == PrintOutputEnum.DirectPrint);
				}

		}

		private void HandlePrintResult(ReportResult result, bool directPrint)
		{
			// A failed report is ignored without a message; success either sends the file to the
			// printer or shows the result message.
			if (result.Succesfull)
			{
				if (directPrint)
				{
					// Combining a single path returns it unchanged.
					PrintManager.PrintWithDialog(Path.Combine(new string[] { result.ReportPath }));
				}
				else
				{
					MessageBox.Show(result.Message);
				}
			}
		}

		private string GetPdfPathFromDialog()
		{
			string selected = Settings.Default.EXPORT_PATH;

			using (System.Windows.Forms.FolderBrowserDialog fbd = new System.Windows.Forms.FolderBrowserDialog())
			{

				fbd.SelectedPath = selected;

				if (fbd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
				{
					try
					{

						selected = fbd.SelectedPath;
						Settings.Default.EXPORT_PATH = selected;
						Settings.Default.Save();
					}
					catch { }
				}
			}
			return selected;
		}

		private void PART_PrintAll_Click(object sender, RoutedEventArgs e)
		{
			// Printing several categories first offers to generate missing draws; declining
			// cancels the whole print.
			SelectPrintCategories selectPrintCategories = new SelectPrintCategories();
			var model = this.DataContext as CreateSortitionModel;

			List<SortitionInfo> notGeneratedSortitions = model.SortitionInfoList.Where(s => s.Sortition == null).ToList();
			if(notGeneratedSortitions.Count > 0){
				//zeptat se zda chce sortiteration oten generovat
				MessageBoxResult result = MessageBox.Show(AppLocalizationManager.GetString("ShoudGenerateNonExistingSortitionsForPrint"), AppLocalizationManager.GetString("ConfirmationRequired"), MessageBoxButton.YesNo, MessageBoxImage.Question);
								if (result == MessageBoxResult.Yes)
								{
									var notCreatedSortitions = new List<SortitionInfo>();
									foreach(var sortitionToCreate in notGeneratedSortitions){
										
										List<SortitionConfiguration> possible = context.SortitionFactory.GetPossibleSortitions(sortitionToCreate.LoggedInUsers) as List<SortitionConfiguration>;
										
										// Categories with no allowed configuration are collected
										// and listed to the user once generation ends.
										if(possible.Count == 0){
											notCreatedSortitions.Add(sortitionToCreate);
											continue;
										}
										
										var combined = possible.Where(w => w.SortitionType == SortitionType.Combined).FirstOrDefault();
										if (combined != null) {
											int numOfUsers = sortitionToCreate.LoggedInUsers.Count;

											List<SortitionConfiguration> possibleCombined = context.SortitionFactory.GetCombinedSortitionsConfigurations(numOfUsers,
												combined);

											if (possibleCombined != null) {
												possible.Remove(combined);
												possible.AddRange(possibleCombined);
											}
										}

										// Each missing draw uses the first configuration, after
										// the same Combined expansion as the category list.
										CreateAndSaveSortition(sortitionToCreate, possible[0]);
									}
									// Creating a draw shows it, so the selected category's draw is shown again.
									SetCurrentSortition();
									
									//kategorie,ktere nebylo mozne vygenerovat
									if(notCreatedSortitions.Count > 0)
									{
										string notCreatedMessage = CreateNotCreatedSortitionsMessage(notCreatedSortitions);
										MessageBox.Show(notCreatedMessage.ToString(), AppLocalizationManager.GetString("Error"), MessageBoxButton.OK, MessageBoxImage.Hand);
									}
								}
								else
									return;
			}
			
			
			// The selection dialog receives all categories; a category still without a draw is
			// skipped in the export loop.
			selectPrintCategories.DataContext = new SelectPrintCategoriesModel(model.SortitionInfoList);
			selectPrintCategories.Owner = MainWindow;

			var selectResult = selectPrintCategories.ShowDialog();
			// Closing the category dialog in any way other than OK stops here.
			if (!selectResult.HasValue || !selectResult.Value)  return;

			var pdfDialog = new PrintOutputDialog();
			pdfDialog.Owner = MainWindow;
			pdfDialog.ShowDialog();

			if (pdfDialog.DialogResult == false)
			{
				return;
			}

			var printedSortitionInfo = selectPrintCategories.PrintedSortitionInfo;

			bool anyPrinted = false;

			// A set, so a report path produced twice is printed only once.
			var filesToPrint = new HashSet<string>();
			foreach (var sortitionInfo in printedSortitionInfo)
			{
				var pdfControlView = new PART_PrintContentControl();

				if (sortitionInfo.Sortition != null)
				{
					if (sortitionInfo.Sortition is RoundRobinSortition)
					{
						ISortitionPdfExporter pdfExporter = new TablePdfExporter(sortitionInfo, pdfDialog.Result.PdfPath);
						ReportResult result = pdfExporter.Export();
						addReportResultToPrint(filesToPrint, result);
						anyPrinted = true;
					}
					else if (sortitionInfo.Sortition is SingleEliminationSortition)
					{
						ReportResult result = SpiderToPdf.PrintSpider(sortitionInfo, pdfDialog.Result.PdfPath);
						addReportResultToPrint(filesToPrint, result);
						anyPrinted = true;
					}
					else if (sortitionInfo.Sortition is MatchSortition)
					{
						ISortitionPdfExporter pdfExporter = new TablePdfExporter(sortitionInfo, pdfDialog.Result.PdfPath);
						ReportResult result = pdfExporter.Export();
						addReportResultToPrint(filesToPrint, result);
						anyPrinted = true;
					}
					else if (sortitionInfo.Sortition is CombinedSortition)
					{
						ISortitionPdfExporter pdfExporter = new CombinedPdfExporter(sortitionInfo, pdfDialog.Result.PdfPath);
						ReportResult result = pdfExporter.Export();
						addReportResultToPrint(filesToPrint, result);
						anyPrinted = true;
					}
					else
					{
						continue;
					}
				}
			}

			// anyPrinted is set for every exported draw, even one whose report failed; failed
			// reports are just left out of the files to print.
			if(anyPrinted){
				if (pdfDialog.Result.PrintOutput == PrintOutputEnum.DirectPrint)
				{
					PrintManager.PrintWithDialog(filesToPrint.ToList());
				}
				else
				{
					MessageBox.Show("Soubory byly vytvořeny v adresáři " + pdfDialog.Result.PdfPath);
				}
			}
		}


		/// <summary>
		/// Adds only successful reports, each path once.
		/// </summary>
		private static void addReportResultToPrint(ISet<String> filesToPrint , ReportResult reportResult)
		{
			if (reportResult.Succesfull && !filesToPrint.Contains(reportResult.ReportPath))
			{
				filesToPrint.Add(reportResult.ReportPath);
			}
		}

		private String CreateNotCreatedSortitionsMessage(IList<SortitionInfo> notGeneratedSortitions)
		{
			StringBuilder sortitionsBuilder = new StringBuilder();

			foreach(var sortitionsMiss in notGeneratedSortitions){
				sortitionsBuilder.Append(sortitionsMiss.Caption);
				sortitionsBuilder.Append(Environment.NewLine);
			}


			// Captions go one per line into the localized message; for captions A and B the
			// argument is "A", newline, "B", newline.
			StringBuilder message = new StringBuilder(string.Format(AppLocalizationManager.GetString("SortitionsNotGenerated"), sortitionsBuilder.ToString()));

			return message.ToString();
		}

		private void PART_PrintClub_Click(object sender, RoutedEventArgs e)
		{
			//1) Vytvorit dictionary keyed by club_id
			Dictionary<string, PrintClubDto> allClubs = new Dictionary<string, PrintClubDto>();

			// Groups every logged-in racer by club key, keeping the club's racers and the
			// categories they compete in, each category added once per club by its Id.
			foreach(SortitionInfo sortitionInfo in ((CreateSortitionModel)DataContext).SortitionInfoList)
			{
				//Pro kazdou sortiteration
				foreach (var user in sortitionInfo.LoggedInUsers)
				{
					// The key comes from getDictionaryClubId, so racers without a club id but with
					// the same club name end up in one group.
					string clubKey = getDictionaryClubId(user);
					if (!allClubs.ContainsKey(clubKey))
					{
						
						allClubs.Add(clubKey, new PrintClubDto { ClubId = user.ClubId.ToString(), ClubName = user.Club, AssignedUsers = new List<UserDto> { user } } );
					}
					else
					{
						allClubs[clubKey].AssignedUsers.Add(user);
					}

					if (!allClubs[clubKey].AssignedSortitions.ContainsKey(sortitionInfo.Id))
					{
						allClubs[clubKey].AssignedSortitions.Add(sortitionInfo.Id, sortitionInfo);
					}
				}

				
			}

			SelectClubsPrint selectPrintClubs = new SelectClubsPrint();
			selectPrintClubs.DataContext = new SelectPrintClubsModel(allClubs.Values.ToList());
			selectPrintClubs.Owner = MainWindow;

			var selectResult = selectPrintClubs.ShowDialog();
			if (!selectResult.HasValue || !selectResult.Value) return;


			List<PrintClubDto> printedClubDto = selectPrintClubs.printedClubDto;

			var pdfDialog = new PrintOutputDialog();
			pdfDialog.Owner = MainWindow;
			pdfDialog.ShowDialog();

			if (pdfDialog.DialogResult == false)
			{
				return;
			}

			bool anyPrinted = false;
			// All clubs go into one PDF named after the event caption plus a fixed suffix.
			String fileName = AppContext.GetInstance().CurrentEvent.Caption;
			fileName += "_kluby";

			// The document, stream and writer are passed by ref through every exporter so each one
			// appends to the same open file.
			iTextSharp.text.Document doc = null;

			FileStream fs = null;
			iTextSharp.text.pdf.PdfWriter writer = null;

			foreach(PrintClubDto printClub in printedClubDto)
			{
				// Each club starts with its own section before the draws of its categories.
				ISortitionPdfExporter pdfExporter = new ClubPdfExporter(printClub, pdfDialog.Result.PdfPath, printClub.AssignedUsers, AppContext.GetInstance().CurrentEvent);
				
				doc = pdfExporter.Export(fileName, doc, ref fs, ref writer);
				// A null document from the club exporter stops the whole club print.
				if (doc == null)
				{
					return;
				}
				
				foreach (var sortitionInfo in printClub.AssignedSortitions.Values)
				{
					if (sortitionInfo.Sortition != null)
					{
						if (sortitionInfo.Sortition is RoundRobinSortition)
						{
							ISortitionPdfExporter tableExporter = new TablePdfExporter(sortitionInfo, pdfDialog.Result.PdfPath);
							doc = tableExporter.Export(fileName, doc, ref fs, ref writer);
							
							anyPrinted = true;
						}
						else if (sortitionInfo.Sortition is SingleEliminationSortition)
						{
							// The spider export writes through the shared stream and writer; its
							// result is not checked.
							ReportResult spiderResult = SpiderToPdf.PrintSpider(sortitionInfo, pdfDialog.Result.PdfPath, fileName, doc, ref fs, ref writer);

							anyPrinted = true;
						}
						else if (sortitionInfo.Sortition is MatchSortition)
						{
							ISortitionPdfExporter tableExporter = new TablePdfExporter(sortitionInfo, pdfDialog.Result.PdfPath);
							doc = tableExporter.Export(fileName, doc, ref fs, ref writer);
							anyPrinted = true; 
						}
						else if (sortitionInfo.Sortition is CombinedSortition)
						{
							ISortitionPdfExporter combinedExporter = new CombinedPdfExporter(sortitionInfo, pdfDialog.Result.PdfPath);
							doc = combinedExporter.Export(fileName, doc, ref fs, ref writer);
							anyPrinted = true;
						}
						else
						{
							continue;
						}
					}

				}

			}
			// The document is closed once after all clubs; nothing is closed if no club was
			// exported.
			if(doc != null)
				doc.Close();

			if (anyPrinted)
			{
				if (pdfDialog.Result.PrintOutput == PrintOutputEnum.DirectPrint)
				{
					// Direct print sends the single merged file built from the output folder and
					// event name.
					PrintManager.PrintWithDialog(Path.Combine(pdfDialog.Result.PdfPath, fileName + ".pdf"));
				} else
				{
					MessageBox.Show("Soubory byly vytvořeny v adresáři " + pdfDialog.Result.PdfPath);
				}
			}
			
			
		}

		/// <summary>
		/// Handles the Click event of the PART_Delete control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
		private void PART_Delete_Click(object sender, RoutedEventArgs e)
		{
			// After confirmation the draw is deleted and, as the configuration stays selected,
			// SetCurrentSortition at once creates and saves a fresh draw.
			var result = MessageBox.Show(AppLocalizationManager.GetString("ReallyWantToActualizeSortition"), AppLocalizationManager.GetString("ConfirmationRequired"), MessageBoxButton.YesNo, MessageBoxImage.Question);
			if (result == MessageBoxResult.Yes)
			{
				DeleteSortition(true);
                
                SetCurrentSortition();
               
                SetNavigationButtons();
			}
		}
		#endregion


		/// <summary>
		/// Builds the club grouping key: the numeric club id as text, or for ClubId -1 the club
		/// name, or a fixed fallback key when the name is empty. For example ClubId 12 gives "12",
		/// and ClubId -1 with club name X gives "X".
		/// </summary>
		private string getDictionaryClubId(UserDto user)
		{
			string dictKey = "Nezařezeno";

			if(user.ClubId == -1)
			{
				if(!string.IsNullOrEmpty(user.Club))
					dictKey = user.Club;
			}
			else
			{
				dictKey = user.ClubId.ToString();
			}

			return dictKey;
		}
	}
}
