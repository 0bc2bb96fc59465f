/*
 * Hosts the screen where a chosen weight category's draw is shown, edited and output. Picking a
 * category in PART_SelectionAgeWeightCategories runs DisplaySortition. That method loads the draw
 * from EvidenceFacade if needed, then builds a drawing control matching the draw's runtime type.
 * It also wires the draw's and control's events to handlers. Each handler writes its change
 * through EvidenceFacade as soon as it is raised, so edits persist without an explicit save.
 * Print, club print, export and diploma buttons pass the selected SortitionInfo objects to the
 * PDF, printing and export helpers.
 */
using ZaldaRel.Sortition.Events;
using ZaldaRel.Sortition.Exceptions;
using ZaldaRel.Sortition.Model;
using log4net;
using EvidenceTranserObjects;
using VelneTra.Context;
using AppContext = VelneTra.Context.AppContext;
using VelneTra.Controls;
using VelneTra.Dto;
using VelneTra.Helpers;
using VelneTra.Infrastructure;
using VelneTra.Localization;
using VelneTra.Models;
using VelneTra.Reporting;
using VelneTra.Reporting.Dto;
using VelneTra.Reporting.Pdf;
using VelneTra.Reporting.Pdf.Printing;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using Sortition.Implementation.RoundRobin;
using Sortition.Implementation.SingleElimination;
using Sortition.Implementation.Combined;
using Sortition.Implementation.Match;
using Sortition;

namespace VelneTra
{
    /// <summary>
    /// Interaction logic for EventOrganisationView.xaml
    /// </summary>
    public partial class EventOrganisationView : UserControl
    {
        private readonly AppContext context = AppContext.GetInstance();

        public MainWindow MainWindow
        {
            // Casts the application's main window, used as owner for the modal dialogs and to swap
            // the screen content on exit.
            get { return (MainWindow)Application.Current.MainWindow; }
        }

        ISortitionControl sortitionControl;
        
        /// <summary>
        /// The drawing control currently shown; set only from DisplaySortition.
        /// </summary>
        private ISortitionControl CurrentControl
        {
            get { return this.sortitionControl; }
            set
            {
                // The field is assigned first, then placed in the content host, then refreshed, so
                // Refresh runs on the control that is now displayed.
                this.sortitionControl = value;
                this.PART_SortitionContent.Content = this.sortitionControl;
                this.sortitionControl.Refresh();
            }
        }

        /// <summary>
        /// Created as a PdfDirectPrintManager in the constructor; PrintData uses it only when the
        /// user chooses direct printing. Assigning another instance changes how report files are
        /// sent to the printer.
        /// </summary>
        public IDirectPrintManager PrintManager { get; set; }

        public EventOrganisationView(EventOrganisationModel model)
        {
            InitializeComponent();
            this.RegisterUIEvents();
            PART_Diploma.Visibility = System.Windows.Visibility.Hidden;
            PART_Print.Visibility = System.Windows.Visibility.Hidden;
            button_Save.Visibility = System.Windows.Visibility.Hidden;
            // Every handler casts DataContext to EventOrganisationModel, so the view only works
            // with that model type as its data context.
            this.DataContext = model;
            this.PrintManager = new PdfDirectPrintManager();
        }

        private void RegisterUIEvents()
        {
            // Each selection change rebuilds the displayed draw from scratch.
            this.PART_SelectionAgeWeightCategories.ItemSelected += (s, e) =>
            {
                DisplaySortition();
            };
            this.PART_Cancel.Click += PART_Cancel_Click;
            this.PART_Continue.Click += PART_Continue_Click;
            this.PART_Print.Click += PART_Print_Click;
            this.PART_PrintAll.Click += PART_PrintAll_Click;
            this.PART_PrintClubs.Click += PART_PrintClubs_Click;
            this.PART_Settings.Click += PART_Settings_Click;
            this.PART_Diploma.Click += PART_Diploma_Click;
            this.PART_Export.Click += PART_Export_Click;
            this.button_Save.Click += button_Save_Click;
        }

        private void LoadData(EventOrganisationModel model)
        {
        }

        /// <summary>
        /// Cancel (exit) button click
        /// </summary>
        private void PART_Cancel_Click(object sender, RoutedEventArgs e)
        {
            // Leaving replaces the main content with a fresh welcome screen. Nothing is saved
            // here, because draw changes were already written by the event handlers when they
            // happened.
            WelcomeScreenView wcv = new WelcomeScreenView();
            this.MainWindow.MainContent.Content = wcv;
        }

        /// <summary>
        /// Save button click.
        /// </summary>
        private void button_Save_Click(object sender, RoutedEventArgs e)
        {
            // CurrentWeightCategorySortition is set by DisplaySortition, and the Save button stays
            // hidden until that has run, so a category has been shown before this runs.
            AppContext.GetInstance().EvidenceFacade.SaveSortition(((EventOrganisationModel)this.DataContext).CurrentWeightCategorySortition);
        }
        
        /// <summary>
        /// Continue button click (the function is equal to cancel button).
        /// </summary>
        private void PART_Continue_Click(object sender, RoutedEventArgs e)
        {
            WelcomeScreenView wcv = new WelcomeScreenView();
            this.MainWindow.MainContent.Content = wcv;
        }

        private void PART_PrintAll_Click(object sender, RoutedEventArgs e)
        {
            // Reads the categories from the selection control's own StartOrganizationModel, not
            // from this view's model.
            ObservableCollection<TreeViewCheckedWrapper<EvidenceTranserObjects.AgeCategoryDto, SortitionInfo>> categories = ((StartOrganizationModel)this.PART_SelectionAgeWeightCategories.DataContext).Categories;
            // Takes every child of every category, whatever its checked state; categories with no
            // children add nothing.
            List<List<TreeViewCheckedWrapper<SortitionInfo, SortitionInfo>>> checkedSortitions = categories
                            .Where(c => c.Children.Count > 0)
                            .Select(c => c.Children).ToList();
            List<SortitionInfo> sortitions = new List<SortitionInfo>(0);
            // Flattens the per-category lists into one list. For example, categories with 2 and 3
            // draws give 5 SortitionInfo entries, in category order.
            foreach (var s in checkedSortitions)
            {
                foreach (var s1 in s)
                    sortitions.Add(s1.Data);
            }
            PrintData(sortitions);
        }

        private void PART_Print_Click(object sender, RoutedEventArgs e)
        {
            List<SortitionInfo> sortitionInfoList = new List<SortitionInfo>(1);
            // Prints only the currently selected category.
            sortitionInfoList.Add((SortitionInfo) this.PART_SelectionAgeWeightCategories.SelectedItem);
            PrintData(sortitionInfoList);
        }

        private void PART_PrintClubs_Click(object sender, RoutedEventArgs e)
        {
            List<SortitionInfo> sortitionInfoList = new List<SortitionInfo>(1);
            sortitionInfoList.Add((SortitionInfo) this.PART_SelectionAgeWeightCategories.SelectedItem);
            // The same single selection goes to PrintData with isClub set, which takes the club
            // result table path.
            PrintData(sortitionInfoList, true);
        }

        private void PART_Settings_Click(object sender, RoutedEventArgs e)
        {
            // Opened modally with the main window as owner, so this view waits until it closes.
            PART_AppSettings window = new PART_AppSettings();
            window.Owner = this.MainWindow;
            window.ShowDialog();
        }

        private void PART_Diploma_Click(object sender, RoutedEventArgs e)
        {
            // Diplomas are printed through Word, so nothing is attempted without it and only a
            // warning is shown.
            if (!PdfPrinter.IsWordInstaled())
            {
                MessageBox.Show(AppLocalizationManager.GetString("MSWordIsRequiredForDiplomaPrint"),
                    AppLocalizationManager.GetString("Warning"),
                    MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
            else
            {
                // The wait cursor covers the whole loop and is cleared after the last diploma.
                System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
                // Places run from 1 up to CountDiplomaOrder inclusive; for a count of 3 this
                // prints diplomas for places 1, 2 and 3, and a count of 0 prints none.
                for (int place = 1; place < ((EventOrganisationModel)this.DataContext).CountDiplomaOrder + 1; place++)
                {
                    // Each diploma gets the content and text the model builds for that place, plus
                    // the current draw.
                    PdfPrinter.PrintDiploma(((EventOrganisationModel)this.DataContext).DiplomaContent(place),
                        new DiplomaDataDto(((EventOrganisationModel)this.DataContext).CurrentWeightCategorySortition.Sortition, place, ((EventOrganisationModel)this.DataContext).DiplomaText(place)));
                }
                System.Windows.Input.Mouse.OverrideCursor = null;
            }
        }

        private void PART_Export_Click(object sender, RoutedEventArgs e)
        {
            // Export needs a displayed category; without one only an error box appears.
            if (this.PART_SelectionAgeWeightCategories.SelectedItem == null)
            {
                MessageBox.Show(AppLocalizationManager.GetString("SortitionIsRequiredForResultsExport"),
                    AppLocalizationManager.GetString("PrintError"), MessageBoxButton.OK, MessageBoxImage.Hand);
            }
            else
            {
                string errorMessage = string.Empty;
                // ResultExporter reports failure through its return value and gives the reason in
                // errorMessage, which is shown as is.
                bool successful = ResultExporter.Export((SortitionInfo)this.PART_SelectionAgeWeightCategories.SelectedItem,
                    out errorMessage);
                if (!successful)
                    MessageBox.Show(errorMessage, AppLocalizationManager.GetString("ExportError"), MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        private void PrintData(List<SortitionInfo> dataToPrint, bool isClub = false)
        {
            // A null list returns silently. An empty list still opens the output dialog but
            // produces no files.
            if(dataToPrint == null)
                return;
            if (!isClub)
            {
                PrintOutputDialog printOutputDialog = new PrintOutputDialog();
                printOutputDialog.Owner = this.MainWindow;
                printOutputDialog.ShowDialog();
                // Cancelling the output dialog stops before any file is written.
                if (printOutputDialog.DialogResult == false)
                {
                    // exit without file creation
                    return;
                }
                // export sortition
                // list of files to be possibly printed
                ISet<string> filesToPrint = new HashSet<string>();
                
                // The exporter is picked by the draw's type code. Codes outside ROUND, MATCH, the
                // SIN prefix and COMBN produce no file for that entry.
                foreach (SortitionInfo sortition in dataToPrint)
                {
                    if (sortition.Sortition.SortitionTypeCode.Equals("ROUND")
                        || sortition.Sortition.SortitionTypeCode.Equals("MATCH"))
                    {
                        // ROUND and MATCH draws are both tables, so they share TablePdfExporter;
                        // the dialog's PdfPath is the output location.
                        ISortitionPdfExporter tableExport = new TablePdfExporter(sortition, printOutputDialog.Result.PdfPath);
                        ReportResult reportResult = tableExport.Export();
                        addReportResultToPrint(filesToPrint, reportResult);
                    }
                    else if (sortition.Sortition.SortitionTypeCode.StartsWith("SIN"))
                    {
                        // Every code starting with SIN is drawn as a bracket.
                        ReportResult reportResult = SpiderToPdf.PrintSpider(sortition, printOutputDialog.Result.PdfPath);
                        addReportResultToPrint(filesToPrint, reportResult);
                    }
                    else if (sortition.Sortition.SortitionTypeCode.Equals("COMBN"))
                    {
                        ISortitionPdfExporter combinedExport = new CombinedPdfExporter(sortition, printOutputDialog.Result.PdfPath);
                        ReportResult reportResult = combinedExport.Export();
                        addReportResultToPrint(filesToPrint, reportResult);
                    }
                }
                // Direct print sends the collected files to the print manager. Otherwise a message
                // only reports the output folder.
                if (printOutputDialog.Result.PrintOutput == PrintOutputEnum.DirectPrint)
                {
                    PrintManager.PrintWithDialog(filesToPrint.ToList());
                }
                else
                {
                    MessageBox.Show("Soubory byly vytvořeny v adresáři " + printOutputDialog.Result.PdfPath);
                }
            }
            else
            {
                // export for clubs
                try
                {
                    // The club path wraps dialog, generation and settings save in one try, so any
                    // failure shows one localized print error.
                    PrintOutputDialog printOutputDialog = new PrintOutputDialog();
                    printOutputDialog.Owner = this.MainWindow;
                    printOutputDialog.ShowDialog();
                    if (printOutputDialog.DialogResult == false)
                    {
                        // exit without file creation
                        return;
                    }
                    if (isClub)
                        PdfPrinter.PrintClubResultTable(new PrintResultDataDto(dataToPrint), printOutputDialog.Result.PdfPath);
                    else
                        PdfPrinter.PrintResultTable(new PrintResultDataDto(dataToPrint), printOutputDialog.Result.PdfPath);
                    // The chosen folder is stored as EXPORT_PATH and persisted only after the PDF
                    // was produced.
                    Properties.Settings.Default.EXPORT_PATH = printOutputDialog.Result.PdfPath;
                    Properties.Settings.Default.Save();
                }
                catch
                {
                    MessageBox.Show(AppLocalizationManager.GetString("ErrorOccursDuringPrint"), AppLocalizationManager.GetString("PrintError"),
                        MessageBoxButton.OK, MessageBoxImage.Hand);
                }
            }
        }

        private void DisplaySortition()
        {
            // Selection can be cleared, in which case nothing is redrawn and the current control
            // stays.
            if (this.PART_SelectionAgeWeightCategories.SelectedItem == null)
                return;
            CreateSortitionModel sortitionModel = this.DataContext as CreateSortitionModel;
            var sortition = (SortitionInfo)this.PART_SelectionAgeWeightCategories.SelectedItem;
            // Saving and the diplomas work on the draw shown.
            ((EventOrganisationModel)this.DataContext).CurrentWeightCategorySortition = sortition;
            // Draws are loaded lazily and cached on the SortitionInfo. If the store has none,
            // Sortition stays null and the type checks below end in
            // BadSortitionConfigurationException.
            if(sortition.Sortition == null)
            {
                // load the sortition
                AppContext context = AppContext.GetInstance();
                // The stored draw is looked up by current event id, parent age category id and
                // draw id.
                global::Sortition.ISortition sortitionEntity = 
                    context.EvidenceFacade.GetSortition(context.CurrentEvent.Id,
                    sortition.ParentAgeCategory.Id, sortition.Id);
                if (sortitionEntity != null)
                    sortition.Sortition = sortitionEntity;
                else
                {
                    var configurations = context.SortitionFactory.GetPossibleSortitions(sortition.LoggedInUsers);
                }
            }
            
            // Every control created below gets the same edit mode.
            var editMode = EditMode.Control;

            // Print, Diploma and Save are hidden in the constructor and shown only from here, so
            // they become usable once a category has been displayed.
            PART_Diploma.Visibility = System.Windows.Visibility.Visible;
            PART_Print.Visibility = System.Windows.Visibility.Visible;
            button_Save.Visibility = System.Windows.Visibility.Visible;
            DrawingTable drawingTable = null;
            // The branch is chosen by the draw's runtime type; each builds a new control, so
            // events on the control are added with a plain +=.
            if (sortition.Sortition is RoundRobinSortition)
            {
                // Pokud je pouze jedna soustava a jediný závodník a v soustavě je jen jedno kolo, pak jde jen o seznam přihlášených a ne soustavu.
                // Nastavujeme mu jediného závodníka jako jediný výsledek soustavy, to je předáno do table.Sortition a pak se nastaví v table props.
                // Tím se splní jediná podmínka pro zobrazení závodníka v tabulce (jediná položka je null).
                drawingTable = new DrawingTable(editMode);
                RoundRobinSortition sortitionRoundRobin = sortition.Sortition as RoundRobinSortition;
                // The as cast is checked explicitly so a failure raises InvalidOperationException
                // rather than a null reference later.
                if (sortitionRoundRobin == null)
                    throw new InvalidOperationException("Round robin sortition expected");
                // The single-racer case needs all three conditions: one logged-in user, one round,
                // and that round null.
                if (sortition.LoggedInUsers.Count == 1 && sortitionRoundRobin.Rounds.Count == 1 &&
                    sortitionRoundRobin.Rounds[0] == null)
                {
                    drawingTable.SingleUserTable = sortition.LoggedInUsers[0];
                }
                drawingTable.Sortition = sortitionRoundRobin;
                drawingTable.OrderChanged += new EventHandler<UserDtoEventArgs>(drawingTable_OrderChanged);
                drawingTable.FightResultChanged += new EventHandler<FightResultChangeEventArgs>(PART_SortitionContent_FightResultChanged);
                drawingTable.SortitionClosed += new EventHandler<ManualResultCorrectionArgs>(Sortition_SortitionClosed);
                // Draw objects are cached and can be shown again, so each handler is removed
                // before it is added; equal delegates make the removal match, and the handler
                // stays attached once rather than once per display.
                sortitionRoundRobin.ManualResultCorrection -= new EventHandler<ManualResultCorrectionArgs>(PART_SortitionContent_ManualResultCorrection);
                sortitionRoundRobin.ManualResultCorrection += new EventHandler<ManualResultCorrectionArgs>(PART_SortitionContent_ManualResultCorrection);
                sortitionRoundRobin.AllOrdersChanged -= new EventHandler<ManualResultCorrectionArgs>(PART_SortitionContent_AllOrdersChanged);
                sortitionRoundRobin.AllOrdersChanged += new EventHandler<ManualResultCorrectionArgs>(PART_SortitionContent_AllOrdersChanged);
                CurrentControl = drawingTable;
            }
            else if (sortition.Sortition is SingleEliminationSortition)
            {
                // Bracket racer changes are saved one fight slot at a time through the
                // FightRacerUpdated handler.
                var spidersMatch = new SpidersMatch(editMode, (SingleEliminationSortition)sortition.Sortition);
                spidersMatch.FightRacerUpdated += new EventHandler<FightRacerUpdatedEventArgs>(PART_SortitionContent_FightRacerUpdated);
                CurrentControl = spidersMatch;
            }
            else if (sortition.Sortition is MatchSortition)
            {
                // Match draws reuse DrawingTable but get no order-change or control-level fight
                // handlers; their fight results are hooked on the draw below.
                drawingTable = new DrawingTable(editMode);
                drawingTable.Sortition = sortition.Sortition;
                drawingTable.SortitionClosed += new EventHandler<ManualResultCorrectionArgs>(Sortition_SortitionClosed);
                ((MatchSortition)sortition.Sortition).AllOrdersChanged -= new EventHandler<ManualResultCorrectionArgs>(PART_SortitionContent_AllOrdersChanged);
                ((MatchSortition)sortition.Sortition).AllOrdersChanged += new EventHandler<ManualResultCorrectionArgs>(PART_SortitionContent_AllOrdersChanged);
                ((MatchSortition)sortition.Sortition).MatchAdded -= new EventHandler<EventArgs>(sortition_SortitionMatchAdded);
                ((MatchSortition)sortition.Sortition).MatchAdded += new EventHandler<EventArgs>(sortition_SortitionMatchAdded);
                CurrentControl = drawingTable;
            }
            else if(sortition.Sortition is CombinedSortition)
            {
                // For combined draws the final stage's FightResultChanged is also hooked, because
                // it is a separate draw object.
                var combinedSortitionDrawing = new CombinedSortitionDrawing(editMode, sortition.Sortition);
                combinedSortitionDrawing.OnFightResultChanged += new EventHandler<FightResultChangeEventArgs>(PART_SortitionContent_FightResultChanged);
                ((CombinedSortition)sortition.Sortition).FinalSortition.FightResultChanged -= new EventHandler<FightResultChangeEventArgs>(PART_SortitionContent_FightResultChanged);
                ((CombinedSortition)sortition.Sortition).FinalSortition.FightResultChanged += new EventHandler<FightResultChangeEventArgs>(PART_SortitionContent_FightResultChanged);
                combinedSortitionDrawing.OnSortitionClosed += new EventHandler<ManualResultCorrectionArgs>(Sortition_SortitionClosed);
                ((CombinedSortition)sortition.Sortition).SortitionFinalFilled -= new EventHandler<EventArgs>(sortition_SortitionFinalFilled);
                ((CombinedSortition)sortition.Sortition).SortitionFinalFilled += new EventHandler<EventArgs>(sortition_SortitionFinalFilled);
                CurrentControl = combinedSortitionDrawing;
            }
            else
                throw new BadSortitionConfigurationException("Sortition not found");
            // Hooked after the branch on whatever draw the new control holds, so every draw type
            // saves fight results.
            CurrentControl.Sortition.FightResultChanged -= new EventHandler<FightResultChangeEventArgs>(PART_SortitionContent_FightResultChanged);
            CurrentControl.Sortition.FightResultChanged += new EventHandler<FightResultChangeEventArgs>(PART_SortitionContent_FightResultChanged);
            // A bracket's correction draw raises its own fight events, so it is hooked as well
            // when present.
            if(CurrentControl.Sortition is SingleEliminationSortition)
            {
                SingleEliminationSortition temp = CurrentControl.Sortition as SingleEliminationSortition;
                if(temp.CorrectionSortition != null)
                {
                    temp.CorrectionSortition.FightResultChanged -= new EventHandler<FightResultChangeEventArgs>(PART_SortitionContent_FightResultChanged);
                    temp.CorrectionSortition.FightResultChanged += new EventHandler<FightResultChangeEventArgs>(PART_SortitionContent_FightResultChanged);
                }
            }
        }

        /// <summary>
        /// Bracket draws are saved whole: a correction draw is swapped for its parent, so
        /// UpdateSortition always gets the main bracket. Other draw types save only the one fight
        /// reported.
        /// </summary>
        protected void PART_SortitionContent_FightResultChanged(object sender, FightResultChangeEventArgs e)
        {
            AppContext context = AppContext.GetInstance();
            if (e.Sortition is SingleEliminationSortition)
            {
                SingleEliminationSortition sortition = e.Sortition as SingleEliminationSortition;
                // correction sortition
                if (sortition.CorrectionSortitionParent != null)
                    sortition = sortition.CorrectionSortitionParent;
                context.EvidenceFacade.UpdateSortition(sortition);
            }
            else
                context.EvidenceFacade.SaveSortitionFight(e.SortitionId, e.FightResult);
        }

        protected void PART_SortitionContent_ManualResultCorrection(object sender, ManualResultCorrectionArgs e)
        {
            // When the order needs manual correction, the correction dialog is modal, and results
            // are saved once it closes, whatever it returned. A finished sortition saves without
            // the dialog. Other statuses save nothing.
            if(e.Status == SortitionStatusEnum.ManualResultCorrectionNecessary)
            {
                ManualResultCorrection manualCorrection = new ManualResultCorrection(e.Sortition);
                manualCorrection.Owner = this.MainWindow;
                bool? result = manualCorrection.ShowDialog();
                AppContext context = AppContext.GetInstance();
                context.EvidenceFacade.SaveSortitionResults(e.Sortition);
            }
            else if(e.Status == SortitionStatusEnum.Finshed)
            {
                AppContext context = AppContext.GetInstance();
                context.EvidenceFacade.SaveSortitionResults(e.Sortition);
            }
        }

        protected void PART_SortitionContent_AllOrdersChanged(object sender, ManualResultCorrectionArgs e)
        {
            AppContext context = AppContext.GetInstance();
            // Only racers with an order value are written; the rest keep whatever is stored.
            foreach (UserDto racer in e.Sortition.Racers)
            {
                if(racer.Order.HasValue)
                    context.EvidenceFacade.UpdateUserOrder(racer);
            }
        }

        protected void Sortition_SortitionClosed(object sender, ManualResultCorrectionArgs e)
        {
            AppContext context = AppContext.GetInstance();
            // Orders are written before the draw is marked closed, so the stored final placings
            // exist when the closed flag is saved.
            foreach (UserDto racer in e.Sortition.Racers)
            {
                if (racer.Order.HasValue)
                    context.EvidenceFacade.UpdateUserOrder(racer);
            }
            context.EvidenceFacade.SaveSortitionClosed(e.Sortition.Id);
        }

        protected void PART_SortitionContent_FightRacerUpdated(object sender, FightRacerUpdatedEventArgs e)
        {
            AppContext context = AppContext.GetInstance();
            // Records which racer now occupies the given position of the given fight.
            context.EvidenceFacade.UpdateFightRacer(e.SortitionId, e.SortitionFightId, e.FightRacerPosition, e.RacerId);
        }

        protected void drawingTable_OrderChanged(object sender, UserDtoEventArgs e)
        {
            // Saves one racer's order each time the table reports a change.
            AppContext context = AppContext.GetInstance();
            // save or update user into database.
            context.EvidenceFacade.UpdateUserOrder(e.User);

        }

        protected void sortition_SortitionFinalFilled(object sender, EventArgs e)
        {
            // Filling the final stage of a combined draw changes the draw's structure, so the
            // whole draw is saved.
            SaveSortition();
        }

        /// <summary>
        /// A newly added match also changes structure and is saved the same way.
        /// </summary>
        protected void sortition_SortitionMatchAdded(object sender, EventArgs e)
        {
            SaveSortition();
        }

        private void SaveSortition()
        {
            AppContext context = AppContext.GetInstance();
            // Uses the current selection rather than the model's CurrentWeightCategorySortition;
            // DisplaySortition sets both to the same object.
            SortitionInfo sortitionInfo = (SortitionInfo)this.PART_SelectionAgeWeightCategories.SelectedItem;
            // sortition started
            if (sortitionInfo.Sortition != null)
                context.EvidenceFacade.SaveSortition(sortitionInfo);
        }

        /// <summary>
        /// Save file to list of printed files if file wasn't printed yet.
        /// </summary>
        /// <param name="filesToPrint">Set of files that will be printed.</param>
        /// <param name="reportResult">Report result with name of report file (location of report file).</param>
        private static void addReportResultToPrint(ISet<string> filesToPrint, ReportResult reportResult)
        {
            // Failed reports are left out, so direct printing only receives files that were
            // produced.
            if (reportResult.Succesfull && !filesToPrint.Contains(reportResult.ReportPath))
            {
                filesToPrint.Add(reportResult.ReportPath);
            }
        }
    }
}
