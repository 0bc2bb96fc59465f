/*
 * Shows a combined sortition as a scrolling stack: one expandable DrawingTable for each
 * qualification round-robin sortition, then a SpidersMatch for the final sortition. The
 * constructor checks the sortition type, hooks Refresh to its change event, and then builds the
 * stack in LoadContent, after InitializeComponent has created the XAML elements. Events raised by
 * the tables are passed on through this control's own events. LoadContent also fills uiElements,
 * with the final spider's canvas last. GetPrintableData turns each entry into a bitmap, and
 * Refresh swaps that last entry when the final spider is redrawn.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using VelneTra.Helpers;
using ZaldaRel.Sortition.Implementation.Combined;
using ZaldaRel.Sortition.Events;
using Sortition;
using Sortition.Implementation.Combined;

namespace VelneTra.Controls
{
    /// <summary>
    /// Interaction logic for CombinedSortitionDrawing.xaml
    /// </summary>
    public partial class CombinedSortitionDrawing : UserControl, ISortitionControl
    {
        #region Members

        /// <summary>
        /// Holds the same object as the Sortition property, but typed as the combined sortition so
        /// that its qualification and final parts can be reached.
        /// </summary>
        private global::Sortition.Implementation.Combined.CombinedSortition sortition = null;

        /// <summary>
        /// Elements to print, in the order they are stacked: the qualification tables first, then
        /// the final spider's canvas.
        /// </summary>
        private List<FrameworkElement> uiElements = new List<FrameworkElement> (0) ;

        #endregion


        #region Constructors

        public CombinedSortitionDrawing(EditMode editMode, ISortition sortition)
        {
            this.EditMode = editMode;

            if (!(sortition is global::Sortition.Implementation.Combined.CombinedSortition))
                throw new System.InvalidOperationException("Only Combined sortition is enable for the control");

            this.sortition = sortition as global::Sortition.Implementation.Combined.CombinedSortition;
            // Any later change to the combined sortition redraws the final spider through Refresh.
            if (this.sortition != null)
                this.Sortition.SortitionChanged += (s, e) => { Refresh(); };

            InitializeComponent();

            LoadContent();
        }

        #endregion

        public event EventHandler<EventArgs> SortitionChanged;

        public event EventHandler<FightResultEventArgs> FightResultChanged;
        public event EventHandler<FightResultChangeEventArgs> OnFightResultChanged;
        public event EventHandler<ManualResultCorrectionArgs> OnSortitionClosed;

        public ISortition Sortition
        {
            get { return sortition; }
            set 
            {
                if (!(value is global::Sortition.Implementation.Combined.CombinedSortition))
                    throw new System.InvalidOperationException("Only Combined sortition is enable for the control");

                // Unlike the constructor, the setter also passes the sortition's
                // FightResultChanged on through OnFightResultChanged.
                sortition = value as global::Sortition.Implementation.Combined.CombinedSortition;
                if (sortition != null)
                {
                    this.Sortition.SortitionChanged += (s, e) => { Refresh(); };
                    this.Sortition.FightResultChanged += (s, e) => 
                    {
                        if (OnFightResultChanged != null) OnFightResultChanged(s, e);
                    };
                }
            }
        }
        public EditMode EditMode { get; set; }
        public SpidersMatch FinalSortitionControl { get; set;}

        #region Methods

        /// <summary>
        /// LoadContent must have run first, so that FinalSortitionControl is set and uiElements
        /// ends with the final canvas. The qualification tables are not redrawn here.
        /// </summary>
        public void Refresh()
        {
            FinalSortitionControl.Refresh();
            // The refresh draws a new main spider, so its canvas replaces the old one for printing.
            uiElements[uiElements.Count - 1] = FinalSortitionControl.SpiderMain.canvasSpider;
        }

        private void LoadContent()
        {
            // The list starts empty, so its order matches the order in which the elements are
            // added to the stack below.
            uiElements = new List<FrameworkElement>(0);

            ScrollViewer scroller = new ScrollViewer();
            // Mouse-wheel scrolling is handled here so that the whole stack scrolls.
            scroller.PreviewMouseWheel += new MouseWheelEventHandler(ScrollViewer_PreviewMouseWheel);
            StackPanel componentStack = new StackPanel();
            scroller.Content = componentStack;

            componentStack.Orientation = Orientation.Vertical;

            // The Values order sets the order of the expanders on screen and of the entries in
            // uiElements.
            foreach (CombinedRoundRobinSortition rrSortition in sortition.QualificationSortitions.Values)
            {
                Expander expander = new Expander();
                expander.Margin = new Thickness(10);
                expander.BorderThickness = new Thickness(1);
                expander.BorderBrush = new SolidColorBrush(System.Windows.Media.Colors.DarkBlue);
                expander.Background = new SolidColorBrush(System.Windows.Media.Colors.LightBlue);
                expander.IsExpanded = true;

                DrawingTable rrSpider = new DrawingTable(this.EditMode);

                rrSpider.Sortition = rrSortition;
                rrSpider.SortitionChanged += DrawingTable_SortitionChanged;
                rrSpider.FightResultChanged += (s, e) => { if (OnFightResultChanged != null) OnFightResultChanged(s, e); };
                rrSpider.SortitionClosed += (s, e) => { if (OnSortitionClosed != null) OnSortitionClosed(s, e); };

                // The tables are given the combined sortition's weight and age categories before
                // Refresh, so they draw with them.
                rrSpider.Sortition.WeightCategory = sortition.WeightCategory;
                rrSpider.Sortition.AgeCategory = sortition.AgeCategory;
                rrSpider.Refresh();

                expander.Content = rrSpider;
                // The table itself is kept for printing, not its expander, so the blue frame is
                // not printed.
                uiElements.Add(rrSpider);

                componentStack.Children.Add(expander);
            }

            Expander final = new Expander();
            final.Margin = new Thickness(10);
            final.BorderThickness = new Thickness(1);
            final.BorderBrush = new SolidColorBrush(System.Windows.Media.Colors.DarkBlue);
            final.Background = new SolidColorBrush(System.Windows.Media.Colors.LightPink);

            // The final sortition takes the same categories before its spider is built and drawn.
            sortition.FinalSortition.AgeCategory = sortition.AgeCategory;
            sortition.FinalSortition.WeightCategory = sortition.WeightCategory;
            SpidersMatch spider = new SpidersMatch(this.EditMode, sortition.FinalSortition);
            spider.Refresh();

            final.Content = spider;
            FinalSortitionControl = spider;

            // Added last, because Refresh replaces the last entry with the new canvas.
            uiElements.Add(spider.SpiderMain.canvasSpider);

            componentStack.Children.Add(final);

            // The scroller goes into the XAML element named Content, which replaces whatever that
            // element showed before.
            Content.Content = scroller;
        }

        /// <summary>
        /// Builds a plain stack with no expanders, no scroller and no event forwarding, and puts it
        /// into the Content element. uiElements is left as it is, so GetPrintableData still uses
        /// the elements from LoadContent.
        /// </summary>
        public void LoadPrintContent()
        {
            StackPanel componentStack = new StackPanel();

            foreach (CombinedRoundRobinSortition rrSortition in sortition.QualificationSortitions.Values)
            {
                DrawingTable rrSpider = new DrawingTable(this.EditMode);

                rrSpider.Sortition = rrSortition;
                rrSpider.Sortition.WeightCategory = sortition.WeightCategory;
                rrSpider.Sortition.AgeCategory = sortition.AgeCategory;
                rrSpider.Refresh();

                componentStack.Children.Add(rrSpider);
            }

            sortition.FinalSortition.AgeCategory = sortition.AgeCategory;
            sortition.FinalSortition.WeightCategory = sortition.WeightCategory;
            SpidersMatch finalSpider = new SpidersMatch(this.EditMode, sortition.FinalSortition);
            finalSpider.Refresh();

            finalSpider.OnPrintRequest(false, null, null, null);

            componentStack.Children.Add(finalSpider);
            Content.Content = componentStack;
        }

        void DrawingTable_SortitionChanged(object sender, EventArgs e)
        {
            if (SortitionChanged != null)
                SortitionChanged(sender, e);
        }

        public void UpdateItem(bool fireSortitionChangedEvent)
        {
        }

        /// <summary>
        /// Scrolls by the raw wheel delta. For example, a Delta of 120 at offset 300 gives offset
        /// 180, which moves up. Marking the event handled stops the inner controls from handling
        /// the wheel too.
        /// </summary>
        void ScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            ScrollViewer scrollviewr = (ScrollViewer)sender;
            scrollviewr.ScrollToVerticalOffset(scrollviewr.VerticalOffset - e.Delta);
            e.Handled = true;
        }

        /// <summary>
        /// Each element is drawn through a VisualBrush at its own size into an image of the same
        /// size, so it prints without the space around it in the stack.
        /// </summary>
        public System.Windows.UIElement GetPrintableData()
        {
            ItemsControl result = new ItemsControl();

            for (int i = 0; i <= (uiElements.Count - 1); i++)
            {
                var actualWidth = uiElements[i].ActualWidth;
                var actualHeight = uiElements[i].ActualHeight;

                // An element that has not been laid out has a size of zero and is skipped, since
                // the bitmap needs a size of at least one pixel.
                if (actualWidth == 0 || actualHeight == 0)
                    continue;

                // The pixel size equals the rounded layout size, and at 96 DPI the bitmap's Width
                // equals the pixel count. For example, 500 px gives a Width of 500.
                RenderTargetBitmap rtb = new RenderTargetBitmap((int)Math.Round(actualWidth), (int)Math.Round(actualHeight), 96, 96, System.Windows.Media.PixelFormats.Default);

                DrawingVisual drawingVisual = new DrawingVisual();

                using (DrawingContext ctx = drawingVisual.RenderOpen())
                {
                    VisualBrush visualBrush = new VisualBrush(uiElements[i]);
                    ctx.DrawRectangle(visualBrush, null, new Rect(new System.Windows.Point(), new System.Windows.Size(actualWidth, actualHeight)));
                }

                rtb.Render(drawingVisual);

                // Setting the image size to the bitmap size keeps each picture at the size it has
                // on screen.
                result.Items.Add(new System.Windows.Controls.Image() { Source = rtb, Stretch = Stretch.UniformToFill, Width = rtb.Width, Height = rtb.Height });
            }

            return result;
        }

        #endregion



    }
}
