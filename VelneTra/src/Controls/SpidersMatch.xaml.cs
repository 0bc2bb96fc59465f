/*
 * WPF control that draws a single-elimination sortition as a main spider and, when a correction
 * sortition exists, a repair spider beside it on one canvas. The two-argument constructor
 * subscribes to the sortition's events, and each handler runs
 * SortitionResultHelper.AutomaticLoserHansokuMakePrime on the sortition before re-raising its own
 * event with this control as sender. Refresh rebuilds the main spider and stores its size, which
 * CreateCorrectionSpider then uses to place the repair spider, so Refresh has to run before the
 * repair spider is drawn. GetPrintableData renders the laid-out canvas to a bitmap image for
 * printing.
 */
#pragma warning disable 1591

namespace VelneTra.Controls
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;

    using global::Sortition;
    using global::Sortition.Implementation.SingleElimination;
    using VelneTra.Helpers;
    using VelneTra.Localization;
    using ZaldaRel.Sortition.Events;
    using ZaldaRel.Sortition.Model;

    public partial class SpidersMatch : ISortitionControl
    {
        /// <summary>
        /// Setting this only stores the value; events are wired only in the two-argument
        /// constructor, and nothing is redrawn until Refresh runs.
        /// </summary>
        public ISortition Sortition { get { return sortition; } set { sortition = value; } }

        /// <summary>
        /// Each SpiderDrawing receives this value when it is created, so a change takes effect at
        /// the next Refresh or CreateCorrectionSpider.
        /// </summary>
        public EditMode EditMode { get; set; }

        /// <summary>
        /// Every read calls HideOnPrintRequest on the main spider before returning it, and
        /// spiderMain stays null until Refresh has run.
        /// </summary>
        public SpiderDrawing SpiderMain
        {
            get
            {
                spiderMain.HideOnPrintRequest();
                return spiderMain;
            }
        }

        /// <summary>
        /// Returns null while no correction spider has been built; otherwise it calls
        /// HideOnPrintRequest on it first, like SpiderMain.
        /// </summary>
        public SpiderDrawing SpiderRepair
        {
            get
            {
                if (spiderRepair != null)
                    spiderRepair.HideOnPrintRequest();
                return spiderRepair;
            }
        }

        /// <summary>
        /// Main spider item width and full height, saved by Refresh and read by
        /// CreateCorrectionSpider to place the repair spider to the right of and below the main
        /// one.
        /// </summary>
        private double spiderMainWidth = 0;
        private double spiderMainHeight = 0;

        private ISortition sortition;

        private SpiderDrawing spiderRepair = null;

        private SpiderDrawing spiderMain = null;

        public SpidersMatch()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A correction sortition has its FightRacerUpdated forwarded, here if it already exists
        /// and in Sortition_CorrectionSortitionChanged if it comes later.
        /// </summary>
        public SpidersMatch(EditMode editMode, SingleEliminationSortition sortition)
        {
            this.InitializeComponent();
            this.Sortition = sortition;

            this.EditMode = editMode;
            // A null sortition leaves the control with no event subscriptions.
            if (this.Sortition != null)
            {
                var singleSortition = this.Sortition as SingleEliminationSortition;
                if (singleSortition != null)
                {
                    // Correction changes rebuild the repair spider, while fight racer updates and
                    // sortition changes are forwarded through this control's own events.
                    singleSortition.CorrectionSortitionChanged += this.Sortition_CorrectionSortitionChanged;
                    singleSortition.FightRacerUpdated += this.Sortition_FightRacerUpdated;
                    singleSortition.SortitionChanged += this.Sortition_Changed;
                    if (singleSortition.CorrectionSortition != null)
                    {
                        singleSortition.CorrectionSortition.FightRacerUpdated += this.Sortition_FightRacerUpdated;
                    }
                }
            }
        }

        /// <summary>
        /// Throws InvalidCastException unless Sortition is a SingleEliminationSortition.
        /// </summary>
        public void Sortition_CorrectionSortitionChanged(object sender, EventArgs e)
        {
            SortitionResultHelper.AutomaticLoserHansokuMakePrime(this.Sortition);
            var correction = ((SingleEliminationSortition)this.Sortition).CorrectionSortition;
            if (correction != null)
            {
                // Removing before adding leaves exactly one subscription, even when the same
                // correction object is reported again.
                correction.FightRacerUpdated -= this.Sortition_FightRacerUpdated;
                correction.FightRacerUpdated += this.Sortition_FightRacerUpdated;
            }
            this.CreateCorrectionSpider();
        }

        public void OnPrintRequest(bool showRepairTable = false, string categoryDescription = null, EvidenceTranserObjects.WeightCategoryDto weightCategory = null, System.Collections.Generic.IList<EvidenceTranserObjects.UserDto> loggedInUsers = null)
        {
            // The SpiderMain getter has already called HideOnPrintRequest() with defaults, so the
            // main spider gets that call first and then this one with the print options; the
            // repair spider only gets the default call.
            this.SpiderMain.HideOnPrintRequest(showRepairTable, categoryDescription, weightCategory, loggedInUsers);

            if (this.spiderRepair != null)
                spiderRepair.HideOnPrintRequest();
        }

        public event EventHandler<FightRacerUpdatedEventArgs> FightRacerUpdated;

        public void Sortition_FightRacerUpdated(object sender, FightRacerUpdatedEventArgs e)
        {
            // The helper runs before listeners are raised, so they see the sortition as it is
            // after the helper ran.
            SortitionResultHelper.AutomaticLoserHansokuMakePrime(this.Sortition);
            if (this.FightRacerUpdated != null)
                this.FightRacerUpdated(this, e);
        }

        public event EventHandler<EventArgs> SortitionChanged;

        public void Sortition_Changed(object sender, EventArgs e)
        {
            SortitionResultHelper.AutomaticLoserHansokuMakePrime(this.Sortition);
            if (this.SortitionChanged != null)
                this.SortitionChanged(this, e);
        }

        public void Refresh()
        {
            // Height starts again from 850 and then grows by the new spider height; for example, a
            // spider 600 high gives a canvas 1450 high.
            this.canvasSpiders.Height = 850;
            if (this.spiderMain != null)
            {
                // The old drawing is unhooked before removal, so it can no longer raise events
                // through this control.
                this.spiderMain.SortitionRacerInserting -= this.SpiderMainOnSortitionRacerInserting;
                this.spiderMain.SortitionRacerDeleted -= this.SpiderMainOnSortitionRacerDeleted;
                this.canvasSpiders.Children.Remove(this.spiderMain);
            }
            this.spiderMain = new SpiderDrawing(this.EditMode);
            this.spiderMain.Sortition = this.Sortition;
            this.spiderMain.SortitionRacerInserting += this.SpiderMainOnSortitionRacerInserting;
            this.spiderMain.SortitionRacerDeleted += this.SpiderMainOnSortitionRacerDeleted;
            this.spiderMain.Refresh();
            this.canvasSpiders.Children.Add(this.spiderMain);
            this.canvasSpiders.Height = this.canvasSpiders.Height + this.spiderMain.HeightSpider;
            this.canvasSpiders.Width = this.spiderMain.WidthSpider + 20;
            // The item width, not the full spider width, is stored; the repair spider's left edge
            // is placed from it.
            this.spiderMainWidth = this.spiderMain.WidthSpiderItem;
            this.spiderMainHeight = this.spiderMain.HeightSpider;
            Canvas.SetLeft(this.spiderMain, 20);
            Canvas.SetTop(this.spiderMain, 20);
            // Requires Sortition to be a non-null SingleEliminationSortition.
            if (((SingleEliminationSortition)this.Sortition).CorrectionSortition != null)
                this.CreateCorrectionSpider();
        }

        public event EventHandler<SortitionRacerDeletedEventArgs> SortitionRacerDeleted;

        private void SpiderMainOnSortitionRacerDeleted(object sender, SortitionRacerDeletedEventArgs sortitionRacerDeletedEventArgs)
        {
            // Listeners receive fresh empty args, not the args the drawing raised.
            if (SortitionRacerDeleted != null)
                SortitionRacerDeleted(this, new SortitionRacerDeletedEventArgs());
        }

        public event EventHandler<SortitionRacerInsertingEventArgs> SortitionRacerInserting;

        private void SpiderMainOnSortitionRacerInserting(object sender, SortitionRacerInsertingEventArgs sortitionRacerInsertingEventArgs)
        {
            if (SortitionRacerInserting != null)
            {
                // The same args object is passed on, so a listener can set Cancel and the check
                // below sees it.
                SortitionRacerInserting(this, sortitionRacerInsertingEventArgs);

                // SortitionRacerInserted is raised only when an Inserting listener exists, the
                // insert was not cancelled and a racer is set; it carries a copy of that racer.
                if (!sortitionRacerInsertingEventArgs.Cancel && sortitionRacerInsertingEventArgs.Racer != null)
                {
                    if (SortitionRacerInserted != null)
                        SortitionRacerInserted(this, new SortitionRacerInsertedEventArgs(sortitionRacerInsertingEventArgs.Racer.Copy()));
                }
            }
        }

        public event EventHandler<SortitionRacerInsertedEventArgs> SortitionRacerInserted;

        /// <summary>
        /// Any previous repair spider is removed first, so only one stays on the canvas. The canvas
        /// height is set from the main and repair spider heights.
        /// </summary>
        private void CreateCorrectionSpider()
        {
            if (this.spiderRepair != null)
                this.canvasSpiders.Children.Remove(this.spiderRepair);
            this.spiderRepair = new SpiderDrawing(this.EditMode);
            this.spiderRepair.Name = "PART_RepairSpider";
            this.spiderRepair.Correction = true;
            this.spiderRepair.Sortition = ((SingleEliminationSortition)this.Sortition).CorrectionSortition;
            this.spiderRepair.Refresh();
            this.canvasSpiders.Children.Add(this.spiderRepair);
            // For example, a main height of 600 and a repair height of 300 give a canvas 1750
            // high.
            this.canvasSpiders.Height = 850 + this.spiderMainHeight + this.spiderRepair.HeightSpider;
            // Width grows only if it is smaller than repair width plus main item width plus 20,
            // and the sum is then added to the current width; with a width of 520, repair 400 and
            // item 200, the width becomes 1140.
            if (this.canvasSpiders.Width < this.spiderRepair.WidthSpider + this.spiderMainWidth + 20)
                this.canvasSpiders.Width = this.canvasSpiders.Width + this.spiderRepair.WidthSpider + this.spiderMainWidth + 20;
            // Left is the main item width plus 20, and top is the main height plus 40.
            Canvas.SetLeft(this.spiderRepair, this.spiderMainWidth + 20);
            Canvas.SetTop(this.spiderRepair, this.spiderMainHeight + 20 + 20);
        }

        [Obsolete("Nepouziva se, bude odstraneno. (Novak)")]
        public void UpdateItem(bool fireSortitionChangedEvent)
        {
        }

        public void ShowSortitionControls(bool visible)
        {
            // Requires Refresh to have built the main spider.
            this.spiderMain.ShowSortitionControls(visible);
            if (this.spiderRepair != null)
                this.spiderRepair.ShowSortitionControls(visible);
        }

        private void OnDoubleClick(object sender, EventArgs e)
        {
            var window = new Window();
            window.Content = this.tablecontrol.Content;
            // The title is built from the age category name, the weight category name and the
            // racer count in parentheses.
            window.Title = $"{this.Sortition.AgeCategory.Name} - {this.Sortition.WeightCategory.Name}({this.Sortition.Racers.Count})";
            window.Closed += (s, args) =>
                {
                    // When the window closes, the same content object is set as this control's
                    // Content.
                    this.Content = this.tablecontrol.Content;
                };
            window.Show();
        }

        /// <summary>
        /// Converts this object to FrameworkElement so it can be added to visualcontainer
        /// </summary>
        /// <returns></returns>
        public UIElement GetPrintableData()
        {
            var container = new ItemsControl();
            var width = this.canvasSpiders.ActualWidth;
            var height = this.canvasSpiders.ActualHeight;

            // A canvas that has not been laid out has an actual size of zero, and then an empty
            // ItemsControl is returned.
            if (width == 0 || height == 0)
            {
                return container;
            }

            this.spiderMain.HideOnPrintRequest();
            if(this.spiderRepair != null)
                this.spiderRepair.HideOnPrintRequest();

            var renderBitmap = this.RenderVisual(this.canvasSpiders);
            // The image is sized to the bitmap's width and height.
            var image = new Image()
                            {
                                Source = renderBitmap,
                                Stretch = Stretch.Fill,
                                VerticalAlignment = VerticalAlignment.Stretch,
                                HorizontalAlignment = HorizontalAlignment.Stretch,
                                Width = renderBitmap.Width,
                                Height = renderBitmap.Height
                            };
            return image;
        }

        private RenderTargetBitmap RenderVisual(UIElement elt)
        {
            var source = PresentationSource.FromVisual(elt);

            // At 96 DPI one device-independent unit is one pixel, and the size is truncated to
            // whole pixels.
            var bitmap = new RenderTargetBitmap((int)elt.RenderSize.Width, (int)elt.RenderSize.Height, 96, 96, PixelFormats.Default);
            var brush = new VisualBrush(elt);
            var visual = new DrawingVisual();
            using (var drawingContext = visual.RenderOpen())
            {
                // Painting the element through a VisualBrush onto a rectangle at the origin
                // captures it from its own top-left corner, whatever its offset inside its parent.
                drawingContext.DrawRectangle(brush, null, new Rect(new Point(0.0, 0.0), new Point(elt.RenderSize.Width, elt.RenderSize.Height)));
            }

            bitmap.Render(visual);

            return bitmap;
        }
    }
}
#pragma warning restore 1591
