using VelneTra.Context;
using VelneTra.Helpers;
using VelneTra.Localization;
using VelneTra.Models;
using ZaldaRel.Sortition.Model;
using Sortition;
using Sortition.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using CsvHelper;
using Sortition.Implementation.SingleElimination;

namespace VelneTra.Controls
{
    /// <summary>
    /// Interaction logic for SpiderCorrectionDrawing4.xaml
    /// </summary>
    public partial class SpiderCorrectionDrawing4 : UserControl, ISortitionControl
    {
        

        #region Constants

        /// <summary>
        /// Holds count of pixel for outer border of spider
        /// </summary>
        const int CANVAS_BORDER = 20;

        /// <summary>
        /// Holds zoom step.
        /// </summary>
        const double ZOOM_STEP = 0.20;

        #endregion

        #region Variables
        
        /// <summary>
        /// Zoom
        /// </summary>
        private double zoom = 1;

        /// <summary>
        /// Holds width of spider diargramm.
        /// </summary>
        public double WidthSpider { get; set; }

        /// <summary>
        /// Holds height of spider diagframm
        /// </summary>
        public double HeightSpider { get; set; }

        /// <summary>
        /// Holds width of spider diagramm item.
        /// </summary>
        public double WidthSpiderItem { get; set; }

        /// <summary>
        /// Holds height of spider diagramm item.
        /// </summary>
        public double HeightSpiderItem { get; set; }

        /// <summary>
        /// Holds inforamtion for edit mode.
        /// </summary>
        public EditMode EditMode { get; set; }

        /// <summary>
        /// Holds information about organized fightsets.
        /// </summary>
        private Dictionary<int, List<SpiderDrawingItem>> items = new Dictionary<int,List<SpiderDrawingItem>>();

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes new instance.
        /// </summary>
        public SpiderCorrectionDrawing4()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Initializes new instance.
        /// </summary>
        public SpiderCorrectionDrawing4(EditMode editMode)
        {
            this.EditMode = editMode;
            InitializeComponent();
        }

        #endregion


        #region ISortitionControl Members

            /// <summary>
            /// Sortition  Property.
            /// </summary>
            public global::Sortition.ISortition Sortition { get; set; }

        // Event declaration.
        public event System.EventHandler<ZaldaRel.Sortition.Model.RacerPositionChangedEventArgs> SortitionRacerChanged;

        #endregion

        #region ISortitionControl implementation


        /// <summary>
        /// Do refresh.
        /// </summary>
        public void Refresh()
        {
            // Rebuilds the whole drawing from Sortition; previous items are discarded.
            InitializeSpider();
        }
        
        #endregion    

        #region Private methods

        private void CreateDrops()
        {
            // Drop slots exist only in Sortition mode. There are eight of them in one row at x =
            // 0, 120 … 840, y = 1. Their names contain "drop", which DoZoom relies on to keep
            // them.
            if (this.EditMode == EditMode.Sortition)
            {
                for (int i = 0; i < 8; i++)
                {
                    RacerDragDropLabel r = new RacerDragDropLabel("xxxxxxxxxxxxxxxx", "drop" + i.ToString(), null , 1, false);
                    r.ToolTip = AppLocalizationManager.GetString("UsersStowagePlace");
                    r.Name = "droprdd" + i.ToString(); ;
                    r.SortitionRacerChanged += new EventHandler<RacerPositionChangedEventArgs>(spiderDrawingItem_SortitionRacerChanged);
                    canvasSpider.Children.Add(r);
                    Canvas.SetLeft(r, i * 120);
                    Canvas.SetTop(r, 1);

                }
            }
        }

        /// <summary>
        /// Init table of spider of fights.
        /// </summary>
        protected void InitializeSpider()
        {
            //Clear spider items.
            items.Clear();
            canvasSpider.Children.Clear();

            //True, at the beginning we have to have same margins.
            canvasSpider.Margin = new Thickness(CANVAS_BORDER * zoom);

            //Default visibility of AddNum button is no.
            buttonAdd.Visibility = System.Windows.Visibility.Hidden;
            // In Control mode the spider is drawn without a frame.
            if(this.EditMode == EditMode.Control)
            border.BorderThickness = new Thickness(0);

            CreateDrops();

            //Here we will store calculated boundaries while iterating.
            double currentY = 50; //It will be calculated as the sume of every prior height.
            double currentX = CANVAS_BORDER; 
            double heightSpider = 200 ; //Item_Height;
            // The first round uses items 50 high with 30 between them, so item tops fall at 50,
            // 130, 210 …
            double defaultSpiderItemHeight = 50;
            double defaultSpiderItemSpace = 30;

            int sumOfFights = this.Sortition.Rounds[0].Fights.Count ;
            sumOfFights = 2;
            
                                      
            double currentItemHeight = currentY;
            int itemKey = 0;
            int racerKey = 0;

            //This tool variable will hold boundaries of all top sections of fights, and then will be used for calculating bottom 
            //section of drawing.
            List<double> prevRoundHeights = new List<double>();

            //Increase if needed number of fights to be equal of two in power.

            sumOfFights = this.AddToTwoPower(sumOfFights);

            double spaceLeft = 0;
            double spaceTop = 0;

            //Iterate while drawing all racers fights. We will draw faster and faster, because the cycle decreases the number of 
            //elements per cycle.
            while (sumOfFights > 0)
            {
                List<double> currentRoundHeights = new List<double>();
                List<SpiderDrawingItem> fightDrawings = new List<SpiderDrawingItem>();

                // The key is the round index; Rounds[itemKey - 1] below must exist for every key
                // the loop creates.
                items.Add(itemKey++, fightDrawings);

                spaceLeft = 0;

                for (int i = 0; i < sumOfFights; i++)
                {
                    
                    // Slots beyond the round's real fights get an empty Fight, so each round stays
                    // a full power of two.
                    Fight fight = i < this.Sortition.Rounds[itemKey - 1].Fights.Count ? this.Sortition.Rounds[itemKey - 1].Fights[i] : null;
                    //Can not calculate from round -1, example with 2 rounds, round zero iteration

                    spaceLeft = prevRoundHeights.Count == 0 ? defaultSpiderItemHeight : prevRoundHeights[1] - prevRoundHeights[0];

                    // After the first round, an item's height and the gap below it both equal the
                    // distance between the first two midpoints of the previous round. Example:
                    // midpoints 75 and 155 give height 80 and gap 80. The previous round always
                    // has twice as many entries, so indices [1] and [2 * i] exist.
                    spaceTop = (prevRoundHeights.Count == 0) ? defaultSpiderItemSpace  : spaceLeft;
                    // Item i starts at the midpoint of its upper feeder (2i) and, with height
                    // spaceLeft, ends at the midpoint of its lower feeder (2i + 1).
                    currentY = prevRoundHeights.Count == 0 ? currentY : prevRoundHeights[2 * i];

                    // These midpoints become prevRoundHeights and place the next round.
                    currentRoundHeights.Add(currentY + spaceLeft / 2);                    

                    if (fight == null) fight = new Fight();
                    SpiderDrawingItem spiderDrawingItem = new SpiderDrawingItem(ref canvasSpider,
                        currentX, currentX + heightSpider,
                        currentY, currentY + spaceLeft,
                        fight,
                        ++racerKey, false, this.EditMode == EditMode.Sortition && itemKey == 1, this.EditMode, itemKey - 1, false, this.Sortition);
                    spiderDrawingItem.FightResultChanged += new EventHandler<FightResultEventArgs>(spiderDrawingItem_FightResultChanged);
                    spiderDrawingItem.SortitionRacerChanged += new EventHandler<RacerPositionChangedEventArgs>(spiderDrawingItem_SortitionRacerChanged);

                    fightDrawings.Add(spiderDrawingItem);

                    WidthSpiderItem = heightSpider;
                    HeightSpiderItem = spaceLeft;

                    // In the first round each item advances y by 50 + 30 = 80.
                    currentY += spaceLeft + spaceTop;
                }

                sumOfFights /= 2;

                canvasSpider.Height = currentY + spaceLeft + CANVAS_BORDER;
                canvasSpider.Width = currentX + 2 * heightSpider + CANVAS_BORDER + (CANVAS_BORDER * 2 * zoom);

                currentX += heightSpider;
                prevRoundHeights = currentRoundHeights;
            }

            // Represents looser spider.
            if (prevRoundHeights.Count > 0)
            {
                // The cast throws unless Sortition is a SingleEliminationSortition. A final
                // zero-height item at the first midpoint is added except when repassage is used
                // without a CorrectionSortition.
                if (!(((SingleEliminationSortition)this.Sortition).UseRepassage && ((SingleEliminationSortition)this.Sortition).CorrectionSortition == null))
                {
                    SpiderDrawingItem spiderDrawingItem = new SpiderDrawingItem(ref canvasSpider, currentX, currentX + heightSpider,
                            prevRoundHeights[0], prevRoundHeights[0],new Fight(),
                            ++racerKey, true, false, this.EditMode,itemKey - 1, false, this.Sortition);

                    List<SpiderDrawingItem> lastItem = new List<SpiderDrawingItem>();
                    lastItem.Add(spiderDrawingItem);
                    items.Add(itemKey++, lastItem);
                }
            }

            //Iterate defined itemKeys
            foreach (int key in items.Keys.OrderBy(k => k))
            {
                List<SpiderDrawingItem> spiders = items[key];
                List<SpiderDrawingItem> resultSpiders = items.ContainsKey(key + 1) ? items[key + 1] : null;

                if (resultSpiders != null)
                {

                    // Compare segments cont with result Segments count.
                    for (int i = 0; i < spiders.Count; i++)
                    {
                        SpiderDrawingItem spider = spiders[i];

                        // In repassage mode without a CorrectionSortition, the last rounds link
                        // index i to i instead of pairing. resultSpiders must then hold at least
                        // as many items as spiders.
                        if (key >= itemKey - 3 && ((SingleEliminationSortition)this.Sortition).UseRepassage && ((SingleEliminationSortition)this.Sortition).CorrectionSortition == null)
                        {
                            spider.ResultItem = resultSpiders[i];
                            if (key == itemKey - 3) spider.IsTopResultItem = true;
                        }
                        else
                        {
                            // Items 2k and 2k + 1 feed item k, and the even one is the top entry.
                            // Example: 0 and 1 feed 0, and 2 and 3 feed 1.
                            spider.ResultItem = resultSpiders[i / 2];
                            spider.IsTopResultItem = (i % 2 == 0);
                        }
                            // Checks run only after ResultItem is assigned. Items of the highest
                            // key have no next key, so they never get a ResultItem or these
                            // checks.
                            spider.CheckRicers();
                            spider.CheckResult();
                    }

                }
            }

            WidthSpider = currentX;
            HeightSpider = currentY - spaceLeft + spaceTop;
           
            canvasSpider.Height = HeightSpider + (CANVAS_BORDER * 2 * zoom);            
            // WidthSpider takes the canvas width, which already includes the border terms; DoZoom
            // scales this value by zoom.
            WidthSpider = canvasSpider.Width;            

        }

        /// <summary>
        ///  Retreives next integer from param, so then result to be power of two.
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        protected int AddToTwoPower(int input)
        {
            // The result is never below 2. Examples: 0 and 1 give 2, 3 gives 4, 5 gives 8, and 8
            // stays 8.
            int res = 2;
            while (res < input) res *= 2;
            return res;

        }

        /// <summary>
        /// Wins result changed.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void spiderDrawingItem_FightResultChanged(object sender, FightResultEventArgs e)
        {
            // Every result change from an item is pushed straight into the sortition.
            this.Sortition.AddResult(e.FightResult);
        }

        protected void spiderDrawingItem_SortitionRacerChanged(object sender, RacerPositionChangedEventArgs e) {
        }

        /// <summary>
        /// Zoom controls.
        /// </summary>
        /// <param name="add"></param>
        private void DoZoom(bool add)
        {
            // This is the live collection, not a copy. Walking backwards lets children be removed
            // without skipping any.
            var colClone = canvasSpider.Children;
            for (int i = colClone.Count - 1; i > -1; i--)
            {
                var child = colClone[i];
                // Only the drop labels survive; every other child is removed and redrawn by the
                // items' own DoZoom.
                if(!(child is RacerDragDropLabel) || !((RacerDragDropLabel)child).Name.Contains("drop"))
                {
                    canvasSpider.Children.Remove(child); 
                }
            }
            foreach (int key in items.Keys)
            {
                foreach (SpiderDrawingItem spiderItem in items[key])
                    spiderItem.DoZoom(add);
            }

            // Each step is relative to the current zoom. Zooming in goes 1 → 1.2 → 1.44; zooming
            // out from 1 goes to 0.8.
            zoom += add == true ? ZOOM_STEP * zoom : -0.2 * zoom;
            canvasSpider.Height = HeightSpider * zoom + (CANVAS_BORDER * 2 * zoom);
            canvasSpider.Width = WidthSpider * zoom + (CANVAS_BORDER * 2 * zoom);
            canvasSpider.Margin = new Thickness(CANVAS_BORDER * zoom);
        }


        #endregion

        #region Events



        /// <summary>
        /// Update item
        /// </summary>
        /// <param name="fireSortitionChangedEvent">Indicates whether to fire Sortition.SortitionChanged event.</param>
        public void UpdateItem(bool fireSortitionChangedEvent)
        {
        }

        #endregion

        private void buttonAdd_Click(object sender, RoutedEventArgs e)
        {
        }

        private void button2_Click(object sender, RoutedEventArgs e)
        {
        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
        }
    }
}
