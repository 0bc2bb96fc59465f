/*
 * Draws a single-elimination bracket of an ISortition onto a WPF canvas, one column of
 * SpiderDrawingItem per round, and passes edits made in the drawing back to the sortition. Refresh
 * calls InitializeSpider, which clears the canvas and the items dictionary and adds drag-drop
 * labels in Sortition mode. It then lays out each column with vertical positions taken from the
 * midpoints of the previous column, and finally links every item to the item it feeds in the next
 * column. Bracket size is the first round's fight count padded to a power of two, or in Correction
 * mode comes from the sortition type code, with a fixed table choosing which slots are drawn.
 * Result and racer-change events from items and labels go to Sortition.AddResult and
 * ChangeSortitionRacer. The zoom buttons rescale items and canvas, and HideOnPrintRequest hides
 * the editing controls and can show the repair table and header.
 */
using VelneTra.Localization;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using ZaldaRel.Sortition.Model;
using Sortition;
using VelneTra.Helpers;
using EvidenceTranserObjects;
using VelneTra.Infrastructure;

namespace VelneTra.Controls
{
    public partial class SpiderDrawing
        : UserControl, ISortitionControl
    {
        /// <summary>
        /// Padding around the drawing; it is multiplied by zoom for the canvas margin and for the
        /// canvas size after zooming.
        /// </summary>
        private const int CANVAS_BORDER = 20; // 20
        /// <summary>
        /// Each zoom click changes the factor by 20% of its current value, so steps compound rather
        /// than add.
        /// </summary>
        private const double ZOOM_STEP = 0.2; // 20%

        /// <summary>
        /// Read by InitializeSpider for the canvas margin and updated by DoZoom; it is never reset
        /// by Refresh.
        /// </summary>
        private double zoom = 1; // 1 = 100%

        /// <summary>
        /// Created only in Sortition edit mode without Correction, and kept so HideOnPrintRequest
        /// can make it visible.
        /// </summary>
        private PART_SpiderRepairTable mainRepairTable = null;

        /// <summary>
        /// Created together with mainRepairTable, and likewise shown only through
        /// HideOnPrintRequest.
        /// </summary>
        private PART_PrintContentControlHeader mainHeader = null;

        /// <summary>
        /// Labels from the last CreateDrops call; it stays null until InitializeSpider first runs,
        /// which is why ShowSortitionControls checks it.
        /// </summary>
        private List<RacerDragDropLabel> labelDragDrops = null;

        /// <summary>
        /// This event is rasied when user try to insert new racer to sortition.
        /// </summary>
        public event EventHandler<SortitionRacerInsertingEventArgs> SortitionRacerInserting;

        /// <summary>
        /// This event is rasied when new user is inserted.
        /// </summary>
        public event EventHandler<SortitionRacerInsertedEventArgs> SortitionRacerInserted;

        /// <summary>
        /// This event is rasied when user was deleted.
        /// </summary>
        public event EventHandler<SortitionRacerDeletedEventArgs> SortitionRacerDeleted;

        #region Public Properties

        /// <summary>
        /// Must be set before Refresh; InitializeSpider reads its Rounds and casts it to
        /// SingleEliminationSortition in several places.
        /// </summary>
        public global::Sortition.ISortition Sortition { get; set; }

        /// <summary>
        /// Ends up holding the canvas width computed during layout; DoZoom scales the canvas from
        /// it.
        /// </summary>
        public double WidthSpider { get; set; }

        /// <summary>
        /// Height of the drawn bracket without the border; DoZoom scales the canvas from it.
        /// </summary>
        public double HeightSpider { get; set; }

        /// <summary>
        /// Width of the last item laid out; it is overwritten for every item.
        /// </summary>
        public double WidthSpiderItem { get; set; }

        /// <summary>
        /// Gap of the last item laid out, overwritten for every item like WidthSpiderItem.
        /// </summary>
        public double HeightSpiderItem { get; set; }

        public EditMode EditMode { get; set; }

        /// <summary>
        /// When true, the bracket size and the set of drawn slots come from the sortition type code
        /// instead of the first round's fight count.
        /// </summary>
        public bool Correction { get; set; }

        #endregion

        /// <summary>
        /// Leaves EditMode at its default value and Correction false.
        /// </summary>
        public SpiderDrawing()
        {
            InitializeComponent();
        }

        public SpiderDrawing(EditMode editMode)
        {
            this.Correction = false;
            this.EditMode = editMode;
            InitializeComponent();
        }

        /// <summary>
        /// Rebuilds the whole drawing from Sortition; call it again after Sortition, EditMode or
        /// Correction change.
        /// </summary>
        public void Refresh()
        {
            InitializeSpider();
        }

        /// <summary>
        /// Items of each column keyed by zero-based column index; consecutive keys are what the
        /// linking step pairs, and DoZoom walks every entry.
        /// </summary>
        private Dictionary<int, List<SpiderDrawingItem>> items
            = new Dictionary<int, List<SpiderDrawingItem>>(0);

        /// <summary>
        /// Adds one draggable label per DropLabelInfo in a row along the top of the canvas, only in
        /// Sortition edit mode, where Sortition must be a SingleEliminationSortition.
        /// </summary>
        private void CreateDrops()
        {
            // PART VYMENNE ZACATECEK
            labelDragDrops = new List<RacerDragDropLabel>();

            if (EditMode == VelneTra.Controls.EditMode.Sortition)
            {
                DropLabelCollection dropLabels = ((global::Sortition.Implementation.SingleElimination.SingleEliminationSortition)this.Sortition).DropLabels;

                int count = 0;

                foreach (DropLabelInfo dli in dropLabels)
                {
                    // Text is "LastName, FirstName" of the assigned user, or a fixed placeholder
                    // when no user is assigned.
                    RacerDragDropLabel rddLabel =
                        new RacerDragDropLabel(dli.AssignedUser == null ? "xxxxxxxxxxxxxxxx" : string.Format("{0}, {1}",
                            dli.AssignedUser.LastName, dli.AssignedUser.FirstName),
                            "drop" + count.ToString(), null, 1, false);

                    rddLabel.ToolTip = AppLocalizationManager.GetString("UsersStowagePlace");

                    // The name keeps the "drop" substring, which DoZoom uses to leave these labels
                    // on the canvas; HideOnPrintRequest collapses them because the name is not
                    // empty.
                    rddLabel.Name = "droprdd" + count.ToString();

                    // Drops on a label go through the same handler as drops on items, so they also
                    // end in ChangeSortitionRacer.
                    rddLabel.SortitionRacerChanged += new EventHandler<RacerPositionChangedEventArgs>(spiderDrawingItem_SortitionRacerChanged);

                    canvasSpider.Children.Add(rddLabel);

                    // Labels sit 120 units apart from the left edge, so the third label (count 2)
                    // starts at x = 240.
                    Canvas.SetLeft(rddLabel, count * 120);
                    Canvas.SetTop(rddLabel, 1);

                    labelDragDrops.Add(rddLabel);

                    count++;
                }
            }

            // PART VYMENNE KONCE
        }

        /// <summary>
        /// buttonAdd is hidden whatever the flag says; only the two zoom buttons and the drop
        /// labels follow visible.
        /// </summary>
        public void ShowSortitionControls(bool visible)
        {
            this.buttonAdd.Visibility = Visibility.Hidden;

            this.button1.Visibility = visible ? Visibility.Visible : Visibility.Hidden;
            this.button2.Visibility = visible ? Visibility.Visible : Visibility.Hidden;

            if (this.labelDragDrops != null)
            {
                foreach (RacerDragDropLabel rdd in this.labelDragDrops)
                    rdd.Visibility = visible ? Visibility.Visible : Visibility.Hidden;
            }
        }

        protected void InitializeSpider()
        {
            // Clearing both the dictionary and the canvas lets repeated Refresh calls start from
            // nothing; stale entries would otherwise also be zoomed by DoZoom.
            items.Clear();
            canvasSpider.Children.Clear();

            canvasSpider.Margin = new Thickness(CANVAS_BORDER * zoom);

            border.BorderThickness = new Thickness(0);

            CreateDrops();

            // The first column starts 50 units down; wPos1 is the column width, wPositions the gap
            // inside a first-column item and hPositions the space between first-column items.
            double yStart = 50.0;
            double xStart = CANVAS_BORDER;

            double wPos1 = 300.0; // sirka ramcika tabulky

            double wPositions = 50.0;
            double hPositions = 30.0;

            // Missing first round or its fights => total count is 2
            int topnumber = this.Sortition.Rounds[0] == null || this.Sortition.Rounds[0].Fights == null ? 2 : this.Sortition.Rounds[0].Fights.Count;
            double y = yStart;
            int nextFightNumber = 0;

            int roundindex = 0;
            List<double> prev = new List<double>();
            int stopRound = 1;
            // Pads the count to a power of two with a minimum of 2, e.g. 5 fights become 8; each
            // pass of the loop below halves it, giving columns of 8, 4, 2 and 1 items.
            topnumber = this.AddToTwoPower(topnumber);

            // If the type code ends in none of the four suffixes, topnumber keeps its padded value
            // and stopRound stays 1.
            if (Correction)
            {
                if (Sortition.SortitionTypeCode.EndsWith("4"))
                    topnumber = 4;
                else if (Sortition.SortitionTypeCode.EndsWith("8"))
                    topnumber = 8;
                else if (Sortition.SortitionTypeCode.EndsWith("16"))
                    topnumber = 16;
                else if (Sortition.SortitionTypeCode.EndsWith("32"))
                    topnumber = 32;

                // stopRound is the one-based column index at which two extra items are added; for
                // a 4-bracket the loop runs 4, 2, 1, so roundindex reaches 3 on the last column.
                switch (topnumber)
                {
                    case 32: stopRound = 6; break;
                    case 16: stopRound = 5; break;
                    case 8: stopRound = 4; break;
                    case 4: stopRound = 3; break;
                }
            }

            double currentheight = 0;
            double currentgap = 0;

            // Integer division turns 1 into 0, which ends the loop after the single-item column.
            while (topnumber > 0)
            {
                List<double> currentArray = new List<double>();
                List<SpiderDrawingItem> roundItems = new List<SpiderDrawingItem>();

                // roundindex is incremented here, so inside the loop roundindex - 1 is the
                // zero-based index of the column being drawn.
                items.Add(roundindex++, roundItems);

                currentheight = 0;

                // Without Correction, i follows j; in Correction, i advances only for drawn slots,
                // so fights are taken in order for those slots alone.
                for (int i = 0, j = 0; j < topnumber; j++)
                {
                    if (!Correction) i = j;

                    global::Sortition.Model.Fight res = null;

                    // An index past the fight list gives null, and any exception during the lookup
                    // also leaves res null, so an empty Fight is drawn instead.
                    try
                    {
                        res = i < this.Sortition.Rounds[roundindex - 1].Fights.Count ? this.Sortition.Rounds[roundindex - 1].Fights[i] : null;
                    }
                            
                    catch
                    { }

                    if (res == null)
                        res = new global::Sortition.Model.Fight();

                    // From the second column on in Sortition mode the columns narrow to 75, and
                    // this width stays for the rest of the layout, including the final item.
                    if (roundindex > 1 && EditMode == Controls.EditMode.Sortition)
                        wPos1 = 75.0;

                    SpiderDrawingItem spiderDrawingItem = null;

                    if (Correction)
                    {
                        bool isDraw = true;

                        // Rows are picked by column index shifted by 6 - stopRound, so smaller
                        // brackets start on lower rows; entry j says whether slot j of that column
                        // is drawn.
                        bool[][] nestings = new bool[][]
                        {
                            new bool[]{true, false, false, false, true, false, false, false, false, false,	false, false, false, false, false,	false, true, false, false, false, true, false, false, false, false, false, false, false, false, false, false, false},
                            new bool[]{true, false, true, false, false, false, false, false, true, false, true, false, false, false, false, false},
                            new bool[]{true, true, false, false, true, true, false, false},
                            new bool[]{true, false, true, false},
                            new bool[]{true, true},
                            new bool[]{false} };

                        // For example, a 4-bracket (stopRound 3) reads rows 3, 4 and 5 for its
                        // three columns.
                        isDraw = nestings[roundindex - 1 + (6 - stopRound)][j];

                        if (isDraw)
                        {
                            int colnumber = roundindex - 1 + (6 - stopRound);
                            // The gap is wPositions except in columns 3 and 5 of the shifted
                            // numbering, where it is the distance between the first two midpoints
                            // of the previous column.
                            currentgap = prev.Count == 0 ?
                                                 wPositions :
                                                 colnumber == 3 || colnumber ==5 ? (prev[1] - prev[0]) : wPositions;
                            
                            // Column 4 gets 10 extra units of gap unless the bracket has four
                            // slots.
                            if (colnumber ==4 && !(stopRound==3))
                                currentgap += 10;

                            currentheight = prev.Count == 0 ?
                                                hPositions :
                                                colnumber == 3 || colnumber == 5 ? currentgap : hPositions;

                            // A drawn item starts at the midpoint of its first feeding item
                            // (prev[2j]); the first column simply stacks downward from y.
                            y = prev.Count == 0 ? y : prev[2 * j];

                            // This midpoint becomes an entry of prev for the next column, which
                            // indexes it as 2*j.
                            currentArray.Add(y + currentgap / 2);

                            spiderDrawingItem = new SpiderDrawingItem(
                                ref this.canvasSpider,
                                xStart,
                                xStart + wPos1,
                                y,
                                y + currentgap,
                                res,
                                res.Sequence,
                                false,
                                this.EditMode == Controls.EditMode.Sortition && roundindex == 1,
                                this.EditMode,
                                roundindex - 1,
                                false,
                                this.Sortition
                                );

                            // i counts only drawn slots, so the next drawn slot takes the next
                            // fight.
                            i++;

                            y += currentgap + currentheight;
                        }
                        else
                        {
                            // An undrawn slot still records a midpoint so prev keeps one entry per
                            // slot and the 2*j indexing of the next column stays aligned.
                            currentArray.Add(y + currentgap / 2);

                            spiderDrawingItem = new SpiderDrawingItem(false);

                            y += 2;
                        }

                        // At stopRound two zero-height items are placed at the previous column's
                        // first two midpoints; the first is added here and the second goes through
                        // the common hook-up below, so prev needs at least two entries.
                        if (roundindex == stopRound)
                        {
                            spiderDrawingItem = new SpiderDrawingItem(ref this.canvasSpider, xStart, xStart + wPos1, prev[0], prev[0], new global::Sortition.Model.Fight(), 0, true, false, this.EditMode, roundindex - 1, false, this.Sortition); // Musim takto zistit suradnice pre bronzovy spiderdrawingitem
                            spiderDrawingItem.FightResultChanged += new EventHandler<FightResultEventArgs>(spiderDrawingItem_FightResultChanged);
                            spiderDrawingItem.SortitionRacerChanged += new EventHandler<RacerPositionChangedEventArgs>(spiderDrawingItem_SortitionRacerChanged);
                            roundItems.Add(spiderDrawingItem);

                            spiderDrawingItem = new SpiderDrawingItem(
                                ref this.canvasSpider, xStart, xStart + wPos1, prev[1], prev[1], new global::Sortition.Model.Fight(), 0, true, false, this.EditMode, roundindex - 1, false, this.Sortition); // Musim takto zistit suradnice pre bronzovy spiderdrawingitem
                            y += currentgap;
                        }
                    }
                    else
                    {
                        // Standard layout: each column's gap is the distance between the first two
                        // midpoints before it. With gap 50 and spacing 30, first-column midpoints
                        // are 75, 155, 235, 315; the second column gets gap 80 with items at 75
                        // and 235, and the third gets gap 160 at 115.
                        currentgap = prev.Count == 0 ? wPositions : prev[1] - prev[0];
                        currentheight = prev.Count == 0 ? hPositions : currentgap;

                        y = prev.Count == 0 ? y : prev[2 * j];

                        currentArray.Add(y + currentgap / 2);

                        spiderDrawingItem = new SpiderDrawingItem(
                                ref this.canvasSpider,
                                xStart,
                                xStart + wPos1,
                                y,
                                y + currentgap,
                                res,
                                res.Sequence,
                                false,
                                this.EditMode == Controls.EditMode.Sortition && roundindex == 1,
                                this.EditMode,
                                roundindex - 1,
                                false,
                                this.Sortition
                                );

                        y += currentgap + currentheight;
                    }

                    // Every item, drawn or not, forwards its events to the sortition.
                    spiderDrawingItem.FightResultChanged += new EventHandler<FightResultEventArgs>(spiderDrawingItem_FightResultChanged);
                    spiderDrawingItem.SortitionRacerChanged += new EventHandler<RacerPositionChangedEventArgs>(spiderDrawingItem_SortitionRacerChanged);

                    roundItems.Add(spiderDrawingItem);

                    this.WidthSpiderItem = wPos1;
                    this.HeightSpiderItem = currentgap;
                }

                topnumber /= 2;

                // Recomputed after each column; the final sizes are set again after the linking
                // step.
                this.canvasSpider.Height = y + currentgap + CANVAS_BORDER;
                this.canvasSpider.Width = xStart + 2 * wPos1 + CANVAS_BORDER + 2 * CANVAS_BORDER * zoom;
                // The next column starts one column width to the right.
                xStart += wPos1;
                prev = currentArray;
            }

            // After the loop prev holds the last column's midpoints; the extra item is skipped in
            // Correction and when repassage is used without a correction sortition.
            if (prev.Count > 0)
            {
                // 3. miesto
                if (Correction || (((global::Sortition.Implementation.SingleElimination.SingleEliminationSortition)this.Sortition).UseRepassage &&
                    ((global::Sortition.Implementation.SingleElimination.SingleEliminationSortition)this.Sortition).CorrectionSortition == null))
                {
                }
                else {
                    // A zero-height item at the last midpoint, with sequence 1 because
                    // nextFightNumber is pre-incremented from 0; it becomes its own column.
                    SpiderDrawingItem final =
                        new SpiderDrawingItem(ref this.canvasSpider, xStart, xStart + wPos1, prev[0], prev[0],
                            new global::Sortition.Model.Fight(), ++nextFightNumber, true, false, this.EditMode, roundindex - 1, false, this.Sortition);

                    List<SpiderDrawingItem> li = new List<SpiderDrawingItem>();

                    li.Add(final);

                    items.Add(roundindex++, li);
                }
            }

            // Walks columns in key order; the last column has no next column and is skipped.
            foreach (int roundIndex in items.Keys.OrderBy(k => k))
            {
                List<SpiderDrawingItem> current = items[roundIndex];
                List<SpiderDrawingItem> next = items.ContainsKey(roundIndex + 1) ? items[roundIndex + 1] : null;

                if (next != null)
                {
                    for (int k = 0; k < current.Count; k++)
                    {
                        SpiderDrawingItem currentItem = current[k];

                        // roundindex is now one past the last key, so with repassage and no
                        // correction sortition the last three linked columns pair item k with
                        // next[k], and the third-from-last marks it as top.
                        if (roundIndex >= roundindex-3 && ((global::Sortition.Implementation.SingleElimination.SingleEliminationSortition)this.Sortition).UseRepassage && ((global::Sortition.Implementation.SingleElimination.SingleEliminationSortition)this.Sortition).CorrectionSortition == null)
                        {
                            currentItem.ResultItem = next[k];

                            if (roundIndex == roundindex - 3)
                                currentItem.IsTopResultItem = true;
                        }
                        else
                        {
                            // In Correction, the column two before stopRound also links
                            // one-to-one, with every item marked as top.
                            if (this.Correction && roundIndex + 2 == stopRound)
                            {
                                currentItem.ResultItem = next[k];
                                currentItem.IsTopResultItem = true;
                            }
                            else{
                            // Default pairing: items 2k and 2k + 1 feed next item k, the even one
                            // being the top entry, e.g. items 4 and 5 feed item 2.
                            currentItem.ResultItem = next[k / 2];
                            currentItem.IsTopResultItem = k % 2 == 0;
                            }
                        }

                        // In Control mode each item checks its racers and result only after its
                        // link is set.
                        if (EditMode == Controls.EditMode.Control)
                        {
                            currentItem.CheckRicers();
                            currentItem.CheckResult();
                        }
                    }
                }
            }

            // xStart is replaced two lines below by the canvas width from the loop, which includes
            // the border and zoomed padding.
            this.WidthSpider = xStart;
            this.HeightSpider = y - currentgap + currentheight;

            // Uses the current zoom, so a Refresh after zooming keeps the zoomed border.
            this.canvasSpider.Height = this.HeightSpider + CANVAS_BORDER * zoom * 2;
            this.WidthSpider = this.canvasSpider.Width;

            if (EditMode == Controls.EditMode.Sortition)
            {
                // Correction drawings get no repair table or header.
                if (Correction) return;

                mainRepairTable = new PART_SpiderRepairTable();

                mainRepairTable.Width = 320;

                mainRepairTable.Name = "PART_MainRepairTable";

                canvasSpider.Children.Add(mainRepairTable);

                // The table sits 100 units left of the drawing's right edge and 40 down; the
                // canvas is widened by its width plus 10, and it stays collapsed until a print
                // request.
                Canvas.SetLeft(mainRepairTable, (this.WidthSpider - 100));
                Canvas.SetTop(mainRepairTable, 40);

                this.canvasSpider.Width = this.canvasSpider.Width + mainRepairTable.Width + 10;

                mainRepairTable.Visibility = Visibility.Collapsed;

                mainHeader = new PART_PrintContentControlHeader();

                mainHeader.Name = "PART_MainHeader";
                mainHeader.Background = null;

                // The header spans from the left edge to the table's right edge and sits above the
                // canvas origin; Sortition.Racers is cast to List<UserDto> for it.
                mainHeader.Width = this.mainRepairTable.Width + Canvas.GetLeft(mainRepairTable);
                mainHeader.HorizontalAlignment = HorizontalAlignment.Stretch;

                canvasSpider.Children.Add(mainHeader);

                Canvas.SetLeft(mainHeader, 5);
                Canvas.SetTop(mainHeader, -50);

                mainHeader.Visibility = Visibility.Collapsed;

                mainHeader.AttachHeader("", Sortition.WeightCategory, (List<UserDto>)this.Sortition.Racers);
            }
        }

        /// <summary>
        /// Returns the smallest power of two that is at least input, never less than 2: 1 gives 2,
        /// 3 gives 4, 8 gives 8, 9 gives 16.
        /// </summary>
        protected int AddToTwoPower(int input)
        {
            int output = 2;
            while (output < input)
                output *= 2;

            return output;
        }

        /// <summary>
        /// Every item's result change is passed straight to the sortition.
        /// </summary>
        protected void spiderDrawingItem_FightResultChanged(object sender, FightResultEventArgs e)
        {
            this.Sortition.AddResult(e.FightResult);
        }

        /// <summary>
        /// Moves a racer from the source position to the target position in the sortition, for both
        /// items and drop labels.
        /// </summary>
        protected void spiderDrawingItem_SortitionRacerChanged(object sender, RacerPositionChangedEventArgs e)
        {
            this.Sortition.ChangeSortitionRacer(e.Source, e.Target);
        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            DoZoom(true);
        }

        private void button2_Click(object sender, RoutedEventArgs e)
        {
            DoZoom(false);
        }

        /// <summary>
        /// Removes every canvas child except the drop labels, calls DoZoom on each item with the
        /// same direction, then updates the factor and rescales the canvas from WidthSpider and
        /// HeightSpider.
        /// </summary>
        private void DoZoom(bool add)
        {
            UIElementCollection elements = this.canvasSpider.Children;

            // Walking backwards keeps indices that are still to be visited valid while children
            // are removed.
            for (int i = elements.Count - 1; i > -1; i--)
            {
                UIElement element = elements[i];

                if (!(element is RacerDragDropLabel && ((RacerDragDropLabel)element).Name.Contains("drop")))
                {
                    this.canvasSpider.Children.Remove(element);
                }
            }

            foreach (int roundIndex in this.items.Keys)
            {
                foreach (SpiderDrawingItem item in this.items[roundIndex])
                {
                    item.DoZoom(add);
                }
            }

            // Zooming in from 1 gives 1.2 and then 1.44; zooming out from 1.44 gives 1.152, so in
            // and out steps are not symmetric.
            this.zoom += add ? (ZOOM_STEP * this.zoom) : (-1 * ZOOM_STEP * this.zoom);

            this.canvasSpider.Height = HeightSpider * this.zoom + 2 * CANVAS_BORDER * zoom;
            this.canvasSpider.Width = WidthSpider * this.zoom + 2 * CANVAS_BORDER * zoom;

            this.canvasSpider.Margin = new Thickness(CANVAS_BORDER * zoom);
        }

        /// <summary>
        /// Raises SortitionRacerInserting with the sortition's age category; with no subscriber the
        /// click does nothing.
        /// </summary>
        private void buttonAdd_Click(object sender, RoutedEventArgs e)
        {
            if (SortitionRacerInserting != null)
            {
                SortitionRacerInsertingEventArgs arg = new SortitionRacerInsertingEventArgs(this.Sortition.AgeCategory);
                SortitionRacerInserting(this, arg);
            }
        }

        public void UpdateItem(bool fireSortitionChangedEvent)
        {
        }

        /// <summary>
        /// Collapses the named drag-drop labels and the zoom buttons; with showRepairTable it also
        /// shows the repair table and header, refreshing the header only when at least one of the
        /// three values is given.
        /// </summary>
        [Obsolete("TOTO JE NUTNE PREPISAT!!! (Horak) ... jedna sa len o hotfix pre zapas v Beroune.")]
        internal void HideOnPrintRequest(
            bool showRepairTable = false, 
            string categoryDescription = null, WeightCategoryDto weightCategory = null, IList<UserDto> loggedInUsers = null)
        {
            for (int i = 0; i <= canvasSpider.Children.Count - 1; i++)
            {
                UIElement child = canvasSpider.Children[i];

                if (child is RacerDragDropLabel && !String.IsNullOrEmpty(((RacerDragDropLabel)child).Name))
                    child.Visibility = Visibility.Collapsed;
            }

            this.button1.Visibility = Visibility.Collapsed;
            this.button2.Visibility = Visibility.Collapsed;

            if (mainRepairTable != null)
            {
                if (showRepairTable)
                    mainRepairTable.Visibility = Visibility.Visible;
            }

            // The header is shown only when it exists and showRepairTable is true.
            if (this.mainHeader != null) if (showRepairTable)
            {
                if (categoryDescription != null || weightCategory != null || loggedInUsers != null)
                    mainHeader.AttachHeader(categoryDescription, weightCategory, loggedInUsers);

                this.mainHeader.Visibility = Visibility.Visible;
            }
        }
    }
}
