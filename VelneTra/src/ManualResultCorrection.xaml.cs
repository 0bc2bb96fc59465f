/*
 * Window for manually editing round-robin results. The grid is bound to the sortition's Winners
 * list. Update passes the edited rows to RoundRobinResultCalculator and rebinds the grid to the
 * recalculated results, while Finish and Storno close the window with DialogResult true or false.
 * Callers read the outcome through SortedResults, which returns sortition.Winners.
 */
using ZaldaRel.Sortition.Implementation.RoundRobin;
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using EvidenceTranserObjects;
using Sortition;
using Sortition.Implementation.RoundRobin;
using VelneTra.Localization;
using VelneTra.Context;
using AppContext = VelneTra.Context.AppContext;

namespace VelneTra
{
    /// <summary>
    /// Interaction logic for ManualResultCorrection.xaml
    /// </summary>
    public partial class ManualResultCorrection : System.Windows.Window
    {
        public IList<WinnerOrderDto> SortedResults
        {
            get { return sortition.Winners; }
        }
        private readonly AppContext appContext = AppContext.GetInstance();
        private readonly RoundRobinSortition sortition;

        public ManualResultCorrection(ISortition sortition)
        {
            InitializeComponent();
            this.Title = AppLocalizationManager.GetString("ManualResultsEntry");
            // Any sortition other than RoundRobinSortition makes the cast yield null, and the
            // constructor then throws before events are wired or data is loaded.
            this.sortition = sortition as RoundRobinSortition;

            if (this.sortition == null)
                throw new Org.BouncyCastle.Security.InvalidParameterException("Must be a round robin sortition!");

            this.RegisterUIEvents();
            this.LoadData();
        }

        private void RegisterUIEvents()
        {
            this.PART_Finish.Click += (s, e) =>
            {
                // Finish closes the window with DialogResult true only when Save returns true.
                if (this.Save())
                {
                    this.DialogResult = true;
                    this.Close();
                }
            };

            this.PART_Update.Click += (s, e) =>
            {
                // Reads back the rows the grid currently shows, including edits made in its cells.
                List<WinnerOrderDto> results = (List<WinnerOrderDto>)this.dataGrid_Results.ItemsSource;

                RoundRobinResultCalculator calculator = new RoundRobinResultCalculator(this.sortition);
                IList<WinnerOrderDto> updatedResults = calculator.GetResults(results).Results;

                // Setting ItemsSource to null first makes the grid drop its old rows, so it
                // rebuilds from the recalculated list.
                dataGrid_Results.ItemsSource = null;
                dataGrid_Results.ItemsSource = updatedResults;
            };

            this.PART_Storno.Click += (s, e) =>
            {
                this.DialogResult = false;
                this.Close();
            };

            // The racer column shows the racer's name.
            this.dataGrid_Results.AutoGeneratingColumn += (s, e) =>
            {
                if (e.PropertyName == "Racer")
                {
                    // Replaces the generated column with a read-only text column bound to
                    // Racer.Caption and keeps the generated header.
                    e.Column = new DataGridTextColumn { Header = e.Column.Header, Binding = new System.Windows.Data.Binding("Racer.Caption"), IsReadOnly = true };
                }
            };
        }

        private void LoadData()
        {
            this.dataGrid_Results.ItemsSource = this.sortition.Winners;
        }

        private bool Save()
        {
            return true;
        }
    }

}
