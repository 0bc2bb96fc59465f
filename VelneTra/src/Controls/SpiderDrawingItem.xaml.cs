using System;
using System.Collections.Generic;
using EvidenceTranserObjects;
using System.Windows.Controls;
using Sortition;
using Sortition.Dto;
using Sortition.Model;
using System.Windows.Shapes;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows;
using VelneTra.Helpers;
using ZaldaRel.Sortition.Model;

namespace VelneTra.Controls
{
    /// <summary>
    /// Interaction logic for SpiderDrawingItem.xaml
    /// </summary>
    public partial class SpiderDrawingItem : System.Windows.Controls.UserControl, ISortitionControl
    {
        /// <summary>
        /// Gets or sets the tree result item.
        /// </summary>
        /// <value>
        /// The tree result item.
        /// </value>
        public SpiderDrawingItem ResultItem { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is top result item.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is top result item; otherwise, <c>false</c>.
        /// </value>
        public bool IsTopResultItem { get; set; }

        /// <summary>
        /// Gets or sets the first racer.
        /// </summary>
        /// <value>
        /// The first racer.
        /// </value>
        public UserDto Racer1 { get; set; }

        /// <summary>
        /// Gets or sets the second racer.
        /// </summary>
        /// <value>
        /// The second racer.
        /// </value>
        public UserDto Racer2 { get; set; }

        /// <summary>
        /// Gets or sets the edit mode.
        /// </summary>
        /// <value>
        /// The edit mode.
        /// </value>
        public EditMode EditMode { get; set; }

        /// <summary>
        /// Gets or sets the sortition.
        /// </summary>
        /// <value>
        /// The sortition.
        /// </value>
        public global::Sortition.ISortition Sortition { get; set; }

        /// <summary>
        /// Occurs when [fight result changed].
        /// </summary>
        public event EventHandler<VelneTra.Helpers.FightResultEventArgs> FightResultChanged;

        /// <summary>
        /// Occurs when [sortition racer changed].
        /// </summary>
        public event EventHandler<RacerPositionChangedEventArgs> SortitionRacerChanged;

        /// <summary>
        /// The fight
        /// </summary>
        public Fight fightItem = null;
        /// <summary>
        /// The canvas spider
        /// </summary>
        protected Canvas canvasSpider = null;
        /// <summary>
        /// The fight order
        /// </summary>
        protected int fightOrder = 0;
        /// <summary>
        /// The x1
        /// </summary>
        protected double x1 = 0;
        /// <summary>
        /// The x2
        /// </summary>
        protected double x2 = 0;
        /// <summary>
        /// The y1
        /// </summary>
        protected double y1 = 0;
        /// <summary>
        /// The y2
        /// </summary>
        protected double y2 = 0;
        /// <summary>
        /// The end
        /// </summary>
        protected bool end = false;
        /// <summary>
        /// The can drag and drop
        /// </summary>
        protected bool canDragAndDrop = false;
        /// <summary>
        /// The deep
        /// </summary>
        protected int deep = 0;
        /// <summary>
        /// The repasage
        /// </summary>
        protected bool repasage = false;
        /// <summary>
        /// The tb racer1
        /// </summary>
        private TextBox tbRacer1 = null;
        /// <summary>
        /// The tb racer2
        /// </summary>
        private TextBox tbRacer2 = null;
        /// <summary>
        /// The cb racer1
        /// </summary>
        private ComboBox cbRacer1 = null;
        /// <summary>
        /// The cb racer2
        /// </summary>
        private ComboBox cbRacer2 = null;
        /// <summary>
        /// The label racer1top
        /// </summary>
        private Label lblRacer1top = null;
        /// <summary>
        /// The label racer1bottom
        /// </summary>
        private Label lblRacer1bottom = null;
        /// <summary>
        /// The label racer2top
        /// </summary>
        private Label lblRacer2top = null;
        /// <summary>
        /// The label racer2bottom
        /// </summary>
        private Label lblRacer2bottom = null;
        /// <summary>
        /// The label racer1 identifier
        /// </summary>
        private Label lblRacer1Id = null;
        /// <summary>
        /// The label racer2 identifier
        /// </summary>
        private Label lblRacer2Id = null;
        /// <summary>
        /// The nodraw
        /// </summary>
        private bool nodraw = true;
        /// <summary>
        /// The zoom
        /// </summary>
        private double zoom = 1;

        /// <summary>
        /// Initializes a new instance of the <see cref="SpiderDrawingItem"/> class.
        /// </summary>
        public SpiderDrawingItem()
            : base()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SpiderDrawingItem"/> class.
        /// </summary>
        /// <param name="n">if set to <c>true</c> [n].</param>
        public SpiderDrawingItem(bool n)
            : base()
        {
            // This constructor draws nothing itself. With n false, InitializeItem, CheckRicers and
            // CheckResult return at once.
            nodraw = n;
            InitializeComponent();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SpiderDrawingItem" /> class.
        /// </summary>
        /// <param name="canvas">The canvas.</param>
        /// <param name="x1">The x1.</param>
        /// <param name="x2">The x2.</param>
        /// <param name="y1">The y1.</param>
        /// <param name="y2">The y2.</param>
        /// <param name="fight">The fight.</param>
        /// <param name="fightOrder">The fight order.</param>
        /// <param name="end">if set to <c>true</c> [end].</param>
        /// <param name="canDragAndDrop">if set to <c>true</c> [can drag and drop].</param>
        /// <param name="mode">The mode.</param>
        /// <param name="deep">The deep.</param>
        /// <param name="repasage">if set to <c>true</c> [repasage].</param>
        /// <param name="sortition">The sortition.</param>
        public SpiderDrawingItem(ref Canvas canvas, double x1, double x2, double y1,
                                 double y2, Fight fight, int fightOrder, bool end, bool canDragAndDrop, EditMode mode, int deep, bool repasage,
                                 global::Sortition.ISortition sortition)
        {
            // Lines and labels go onto this canvas, not into the control's own content.
            canvasSpider = canvas;
            this.x1 = x1;
            this.x2 = x2;
            this.y1 = y1;
            this.y2 = y2;
            this.fightItem = fight;
            this.fightOrder = fightOrder;
            this.end = end;
            this.canDragAndDrop = canDragAndDrop;
            this.EditMode = mode;
            this.deep = deep;
            this.repasage = repasage;
            this.Sortition = sortition;
            InitializeComponent();
            // Every field is set before InitializeItem, because drawing reads all of them.
            InitializeItem();
        }

        /// <summary>
        /// Initializes the item.
        /// </summary>
        protected void InitializeItem()
        {
            // When nodraw is false nothing is drawn, and CheckRicers and CheckResult also return
            // at once. Only the one-argument constructor can set it to false.
            if (!nodraw) return;
            if (end)
            {
                // An end item is a single slot with one line at y1 and the name and club above it.
                DrawLine(CalcZoom(x1), CalcZoom(x2), CalcZoom(y1), CalcZoom(y1));
                // Racer1 is shown if set, otherwise Racer2, otherwise nothing.
                lblRacer1top = DrawLabel(CalcZoom(x1), CalcZoom(y1 - 20), Racer1 == null ? Racer2 == null ? string.Empty : string.Format("{0}, {1}", Racer2.LastName, Racer2.FirstName) : string.Format("{0}, {1}", Racer1.LastName, Racer1.FirstName), false);
                lblRacer1bottom = DrawLabel(CalcZoom(x1), CalcZoom(y1 - 5), Racer1 == null ? Racer2 == null ? string.Empty : Racer2.Club : Racer1.Club, false);
                // The end item has a single slot, so both racer sides share one pair of labels.
                // When UpdateRacer writes both racers, Racer2 is written last and stays shown.
                lblRacer2top = lblRacer1top;
                lblRacer2bottom = lblRacer1bottom;
            }
            else
            {
                DrawLine(CalcZoom(x1), CalcZoom(x2), CalcZoom(y1), CalcZoom(y1));
                DrawLine(CalcZoom(x1), CalcZoom(x2), CalcZoom(y2), CalcZoom(y2));
                DrawLine(CalcZoom(x2), CalcZoom(x2), CalcZoom(y1), CalcZoom(y2));
                DrawLine(CalcZoom(x2 - 30), CalcZoom(x2 - 30), CalcZoom(y1), CalcZoom(y2));
                if (canDragAndDrop)
                {
                    // Names sit 20 units above their line and clubs 5 units above. The offsets are
                    // scaled by zoom together with the coordinates: y1 100 at zoom 1.2 puts the
                    // name at 96.
                    lblRacer1top = DrawLabel(CalcZoom(x1), CalcZoom(y1 - 20), GetRacerName(fightItem, 1), fightItem == null || fightItem.Racer1 == null ? string.Empty : fightItem.Racer1.Id.ToString(), fightItem.Racer1, true, false);
                    lblRacer2top = DrawLabel(CalcZoom(x1), CalcZoom(y2 - 20), GetRacerName(fightItem, 2), fightItem == null || fightItem.Racer2 == null ? string.Empty : fightItem.Racer2.Id.ToString(), fightItem.Racer2, true, false);
                    lblRacer1bottom = DrawLabel(CalcZoom(x1), CalcZoom(y1 - 5), fightItem == null || fightItem.Racer1 == null ? string.Empty : fightItem.Racer1.Club, fightItem == null || fightItem.Racer1 == null ? string.Empty : fightItem.Racer1.Id.ToString(), fightItem.Racer1, false, true);
                    lblRacer2bottom = DrawLabel(CalcZoom(x1), CalcZoom(y2 - 5), fightItem == null || fightItem.Racer2 == null ? string.Empty : fightItem.Racer2.Club, fightItem == null || fightItem.Racer2 == null ? string.Empty : fightItem.Racer2.Id.ToString(), fightItem.Racer2, false, true);
                }
                else
                {
                    if (this.EditMode == EditMode.Control)
                    {
                        lblRacer1top = DrawContextMenuLabel(CalcZoom(x1), CalcZoom(y1 - 20), GetRacerName(fightItem, 1), fightItem == null || fightItem.Racer1 == null ? string.Empty : fightItem.Racer1.Id.ToString(), fightItem.Racer1, canDragAndDrop);
                        lblRacer2top = DrawContextMenuLabel(CalcZoom(x1), CalcZoom(y2 - 20), GetRacerName(fightItem, 2), fightItem == null || fightItem.Racer2 == null ? string.Empty : fightItem.Racer2.Id.ToString(), fightItem.Racer2, canDragAndDrop);
                        lblRacer1bottom = DrawContextMenuLabel(CalcZoom(x1), CalcZoom(y1 - 5), fightItem == null || fightItem.Racer1 == null ? string.Empty : fightItem.Racer1.Club, fightItem == null || fightItem.Racer1 == null ? string.Empty : fightItem.Racer1.Id.ToString(), fightItem.Racer1, false);
                        lblRacer2bottom = DrawContextMenuLabel(CalcZoom(x1), CalcZoom(y2 - 5), fightItem == null || fightItem.Racer2 == null ? string.Empty : fightItem.Racer2.Club, fightItem == null || fightItem.Racer2 == null ? string.Empty : fightItem.Racer2.Id.ToString(), fightItem.Racer2, false);
                    }
                    else
                    {
                        lblRacer1top = DrawLabel(CalcZoom(x1), CalcZoom(y1 - 20), GetRacerName(fightItem, 1), fightItem == null || fightItem.Racer1 == null ? string.Empty : fightItem.Racer1.Id.ToString(), fightItem.Racer1, false, false);
                        lblRacer2top = DrawLabel(CalcZoom(x1), CalcZoom(y2 - 20), GetRacerName(fightItem, 2), fightItem == null || fightItem.Racer2 == null ? string.Empty : fightItem.Racer2.Id.ToString(), fightItem.Racer2, false, false);
                        lblRacer1bottom = DrawLabel(CalcZoom(x1), CalcZoom(y1 - 5), fightItem == null || fightItem.Racer1 == null ? string.Empty : fightItem.Racer1.Club, fightItem == null || fightItem.Racer1 == null ? string.Empty : fightItem.Racer1.Id.ToString(), fightItem.Racer1, false, true);
                        lblRacer2bottom = DrawLabel(CalcZoom(x1), CalcZoom(y2 - 5), fightItem == null || fightItem.Racer2 == null ? string.Empty : fightItem.Racer2.Club, fightItem == null || fightItem.Racer2 == null ? string.Empty : fightItem.Racer2.Id.ToString(), fightItem.Racer2, false, true);
                    }
                }
                SingleEliminationFight singleEliminationFight = fightItem as SingleEliminationFight;
                // Seed positions appear only in the first round (deep 0), and position 0 shows as
                // empty. Other items still get an empty label, so lblRacer1Id and lblRacer2Id are
                // set in this branch.
                if (singleEliminationFight != null && deep == 0) lblRacer1Id = DrawLabel(CalcZoom(x1 - 25), CalcZoom(y1 - 14), singleEliminationFight.Position1 == 0 ? string.Empty : singleEliminationFight.Position1.ToString(), true);
                else lblRacer1Id = DrawLabel(CalcZoom(x1 - 25), CalcZoom(y1 - 14), string.Empty, true);
                if (singleEliminationFight != null && deep == 0) lblRacer2Id = DrawLabel(CalcZoom(x1 - 25), CalcZoom(y2 - 14), singleEliminationFight.Position2 == 0 ? string.Empty : singleEliminationFight.Position2.ToString(), true);
                else lblRacer2Id = DrawLabel(CalcZoom(x1 - 25), CalcZoom(y2 - 14), string.Empty, true);
                // The number is centred vertically between the two slots. For example, y1 100 and
                // y2 160 give 100 + 30 - 12 = 118 before zoom.
                DrawLabel(CalcZoom(x2 - 25), CalcZoom((y2 - y1) / 2 + y1 - 12), fightOrder.ToString(), true);
            }
        }

        /// <summary>
        /// Gets the name of the racer.
        /// </summary>
        /// <param name="fight">The fight.</param>
        /// <param name="order">The order.</param>
        private string GetRacerName(Fight fight, int order)
        {
            // Id -1 shows an empty name. With both name parts present the text is "Last, First".
            // If either part is empty, the parts are joined with no separator, so only the present
            // part shows.
            return order == 1 ? fight == null || fight.Racer1 == null || fight.Racer1.Id == -1 ? string.Empty : string.IsNullOrEmpty(fight.Racer1.LastName) || string.IsNullOrEmpty(fight.Racer1.FirstName) ? string.Format("{0}{1}", fight.Racer1.LastName, fight.Racer1.FirstName) : string.Format("{0}, {1}", fight.Racer1.LastName, fight.Racer1.FirstName) : fight == null || fight.Racer2 == null || fight.Racer2.Id == -1 ? string.Empty : string.IsNullOrEmpty(fight.Racer2.LastName) || string.IsNullOrEmpty(fight.Racer2.FirstName) ? string.Format("{0}{1}", fight.Racer2.LastName, fight.Racer2.FirstName) : string.Format("{0}, {1}", fight.Racer2.LastName, fight.Racer2.FirstName);
        }

        /// <summary>
        /// Calculates the zoom.
        /// </summary>
        /// <param name="x">The x.</param>
        private double CalcZoom(double x)
        {
            return x * zoom;
        }

        /// <summary>
        /// Draws the line.
        /// </summary>
        /// <param name="x1">The x1.</param>
        /// <param name="x2">The x2.</param>
        /// <param name="y1">The y1.</param>
        /// <param name="y2">The y2.</param>
        protected void DrawLine(double x1, double x2, double y1, double y2)
        {
            Line line = new Line();
            line.StrokeThickness = 2;
            line.Stroke = Brushes.Black;
            line.X1 = x1;
            line.X2 = x2;
            line.Y1 = y1;
            line.Y2 = y2;
            canvasSpider.Children.Add(line);
        }

        /// <summary>
        /// Draws the label.
        /// </summary>
        /// <param name="x">The x.</param>
        /// <param name="y">The y.</param>
        /// <param name="content">The content.</param>
        /// <param name="club">if set to <c>true</c> [club].</param>
        protected Label DrawLabel(double x, double y, string content, bool club)
        {
            return DrawLabel(x, y, content, null, null, false, club);
        }

        /// <summary>
        /// Draws the label.
        /// </summary>
        /// <param name="x">The x.</param>
        /// <param name="y">The y.</param>
        /// <param name="content">The content.</param>
        /// <param name="name">The name.</param>
        /// <param name="racer">The racer.</param>
        /// <param name="canDragDrop">if set to <c>true</c> [can drag drop].</param>
        /// <param name="club">if set to <c>true</c> [club].</param>
        protected Label DrawLabel(double x, double y, string content, string name, UserDto racer, bool canDragDrop, bool club)
        {
            if (canDragDrop)
            {
                // The inner RacerLabel is returned, not the wrapper added to the canvas, so later
                // Name, Content and Tag changes act on the inner label. The flag passed to the
                // wrapper is the opposite of club.
                RacerDragDropLabel label = new RacerDragDropLabel(content, name, new LabelUserFightTag(fightItem, racer, this), zoom, !club);
                label.SortitionRacerChanged += spiderDrawingItem_SortitionRacerChanged;
                canvasSpider.Children.Add(label);
                Canvas.SetLeft(label, x);
                Canvas.SetTop(label, y);
                return label.RacerLabel;
            }
            else
            {
                Label label = new Label();
                label.Content = content;
                // A WPF element name must be a valid identifier, so a minus sign becomes "e": a
                // racer id of -1 gives "labele1". The "label" prefix also keeps a name from
                // starting with a digit.
                if (name != null) label.Name = "label" + name.Replace("-", "e");
                label.Tag = this;
                // Font size follows zoom so the text scales with the lines: 12 at zoom 1, 14.4 at
                // zoom 1.2.
                label.FontSize = 12 * zoom;
                canvasSpider.Children.Add(label);
                Canvas.SetLeft(label, x);
                Canvas.SetTop(label, y);
                return label;
            }
        }

        /// <summary>
        /// Draws the context menu label.
        /// </summary>
        /// <param name="x">The x.</param>
        /// <param name="y">The y.</param>
        /// <param name="content">The content.</param>
        /// <param name="name">The name.</param>
        /// <param name="racer">The racer.</param>
        /// <param name="canDragDrop">if set to <c>true</c> [can drag drop].</param>
        protected Label DrawContextMenuLabel(double x, double y, string content, string name, UserDto racer, bool canDragDrop)
        {
            FightResultLabel label = new FightResultLabel(content, name, fightItem, zoom);
            label.FightResultChanged += label_FightResultChanged;
            canvasSpider.Children.Add(label);
            Canvas.SetLeft(label, x);
            Canvas.SetTop(label, y);
            return label.RacerLabel;
        }

        /// <summary>
        /// Creates the text box.
        /// </summary>
        /// <param name="x">The x.</param>
        /// <param name="y">The y.</param>
        /// <param name="tag">The tag.</param>
        /// <param name="name">The name.</param>
        /// <param name="handler">The handler.</param>
        protected TextBox CreateTextBox(double x, double y, object tag, string name,
            TextChangedEventHandler handler)
        {
            TextBox tb = new TextBox();
            // The width is fixed and does not follow zoom.
            tb.Width = 25;
            tb.TextChanged += handler;
            tb.HorizontalContentAlignment = HorizontalAlignment.Right;
            tb.Name = name;
            tb.Tag = tag;
            canvasSpider.Children.Add(tb);
            Canvas.SetLeft(tb, x);
            Canvas.SetTop(tb, y);
            return tb;
        }

        /// <summary>
        /// Gets the bottom label for top.
        /// </summary>
        /// <param name="top">The top.</param>
        public Label GetBottomLabelForTop(Label top)
        {
            // Labels are matched by Name, not by reference. If both top labels carry the same
            // name, the racer 1 label is returned; this happens with two bare "label" names or
            // with the shared labels of an end item.
            return lblRacer1top.Name == top.Name ? lblRacer1bottom : lblRacer2bottom;
        }

        /// <summary>
        /// Gets the identifier label for top.
        /// </summary>
        /// <param name="top">The top.</param>
        public Label GetIdLabelForTop(Label top)
        {
            return lblRacer1top.Name == top.Name ? lblRacer1Id : lblRacer2Id;
        }

        /// <summary>
        /// Creates the combo box.
        /// </summary>
        /// <param name="x">The x.</param>
        /// <param name="y">The y.</param>
        /// <param name="tag">The tag.</param>
        /// <param name="name">The name.</param>
        /// <param name="list">The list.</param>
        protected ComboBox CreateComboBox(double x, double y, object tag, string name,
            List<string> list)
        {
            ComboBox cb = new ComboBox();
            // The size is fixed and does not follow zoom.
            cb.Width = 20;
            cb.Height = 18;
            cb.Name = name;
            cb.Tag = tag;
            cb.SelectionChanged += new SelectionChangedEventHandler(cb_SelectionChanged);
            cb.SetBinding(ItemsControl.ItemsSourceProperty, new System.Windows.Data.Binding() { Source = list });
            // The combo box is created hidden, and this method never shows it.
            cb.Visibility = System.Windows.Visibility.Hidden;
            canvasSpider.Children.Add(cb);
            Canvas.SetLeft(cb, x);
            Canvas.SetTop(cb, y);
            return cb;
        }

        /// <summary>
        /// Handles the SelectionChanged event of the cb control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        protected void cb_SelectionChanged(object sender, EventArgs e)
        {
            ComboBox cb = (ComboBox)sender;
            cb.ToolTip = cb.SelectedItem.ToString();
        }

        /// <summary>
        /// Updates the racer.
        /// </summary>
        /// <param name="racer">The racer.</param>
        /// <param name="top">if set to <c>true</c> [top].</param>
        /// <param name="resultType">Type of the result.</param>
        public void UpdateRacer(UserDto racer, bool top, string resultType)
        {
            // A null racer clears only the given side of the fight and its labels. It leaves the
            // Racer1 and Racer2 properties unchanged.
            if (racer == null)
            {
                if (top)
                {
                    fightItem.Racer1 = racer;
                    UpdateRacerLabels(racer, resultType, ref lblRacer1top, ref lblRacer1bottom);
                }
                else
                {
                    fightItem.Racer2 = racer;
                    UpdateRacerLabels(racer, resultType, ref lblRacer2top, ref lblRacer2bottom);
                }
            }
            else
            {
                if (top)
                    Racer1 = racer;
                else
                    Racer2 = racer;
                // Both sides are rewritten here. A racer stored earlier on the other side is
                // written again to fightItem and its labels, and its tooltip takes this call's
                // resultType.
                if (Racer1 != null)
                {
                    fightItem.Racer1 = Racer1;
                    UpdateRacerLabels(Racer1, resultType, ref lblRacer1top, ref lblRacer1bottom);
                }
                if (Racer2 != null)
                {
                    fightItem.Racer2 = Racer2;
                    UpdateRacerLabels(Racer2, resultType, ref lblRacer2top, ref lblRacer2bottom);
                }
            }
        }

        /// <summary>
        /// Updates the racer labels.
        /// </summary>
        /// <param name="racer">The racer.</param>
        /// <param name="resultType">Type of the result.</param>
        /// <param name="labelTop">The label top.</param>
        /// <param name="labelBottom">The label bottom.</param>
        private void UpdateRacerLabels(UserDto racer, string resultType, ref Label labelTop, ref Label labelBottom)
        {
            // Id -100 is cleared the same way as a null racer. Both labels get the bare name
            // "label", which label_FightResultChanged parses as id 0.
            if (racer == null || racer.Id == -100)
            {
                labelTop.Content = string.Empty;
                labelTop.ToolTip = string.Empty;
                labelBottom.Content = string.Empty;
                labelTop.Name = "label";
                labelBottom.Name = labelTop.Name;
            }
            else
            {
                labelTop.Content = string.IsNullOrEmpty(racer.LastName) || string.IsNullOrEmpty(racer.FirstName) ? string.Format("{0}{1}", racer.LastName, racer.FirstName) : string.Format("{0}, {1}", racer.LastName, racer.FirstName);
                labelTop.ToolTip = resultType;
                labelBottom.Content = racer.Club;
                // Id -1 yields the bare "label" name, so no minus sign reaches the element name.
                labelTop.Name = "label" + (racer.Id == -1 ? "" : racer.Id.ToString());
                // The bottom label shares the top label's name. GetBottomLabelForTop and
                // GetIdLabelForTop compare only the top labels' names.
                labelBottom.Name = labelTop.Name;
            }
        }

        /// <summary>
        /// Updates the item.
        /// </summary>
        public void UpdateItem(bool fireSortitionChangedEvent)
        {
            // The casts require each top label's Tag to be a LabelUserFightTag or null. A null tag
            // leaves that side's labels as they are and puts a new ReplacementRacer into that side
            // of the fight.
            LabelUserFightTag tag1 = (LabelUserFightTag)lblRacer1top.Tag;
            if (tag1 != null)
            {
                lblRacer1top.Content = string.IsNullOrEmpty(tag1.Racer.LastName) || string.IsNullOrEmpty(tag1.Racer.FirstName) ? string.Format("{0}{1}", tag1.Racer.LastName, tag1.Racer.FirstName) : string.Format("{0}, {1}", tag1.Racer.LastName, tag1.Racer.FirstName);
                lblRacer1bottom.Content = tag1.Racer.Club;
                SingleEliminationFight singleEliminationFight = tag1.Fight as SingleEliminationFight;
                if (singleEliminationFight != null) lblRacer1Id.Content = singleEliminationFight.Position1;
            }
            LabelUserFightTag tag2 = (LabelUserFightTag)lblRacer2top.Tag;
            if (tag2 != null)
            {
                lblRacer2top.Content = string.IsNullOrEmpty(tag2.Racer.LastName) || string.IsNullOrEmpty(tag2.Racer.FirstName) ? string.Format("{0}{1}", tag2.Racer.LastName, tag2.Racer.FirstName) : string.Format("{0}, {1}", tag2.Racer.LastName, tag2.Racer.FirstName);
                lblRacer2bottom.Content = tag2.Racer.Club;
                SingleEliminationFight singleEliminationFight = tag2.Fight as SingleEliminationFight;
                if (singleEliminationFight != null) lblRacer2Id.Content = singleEliminationFight.Position2;
            }
            fightItem.Racer1 = tag1 == null ? new ReplacementRacer() : tag1.Racer;
            fightItem.Racer2 = tag2 == null ? new ReplacementRacer() : tag2.Racer;          
            // Only control mode forwards a racer past a -1 opponent after the labels are
            // refreshed.
            if (this.EditMode == EditMode.Control) CheckRicers();
        }

        /// <summary>
        /// Checks the ricers.
        /// </summary>
        public void CheckRicers()
        {
            if (!nodraw) return;
            // GetRacerName shows Id -1 as an empty name. When either racer has Id or
            // UsersRegistrationId -1, the other side is passed on without a fight result.
            if (fightItem.Racer1 != null && fightItem.Racer2 != null &&
                    (fightItem.Racer1.Id == -1 || fightItem.Racer2.Id == -1 ||
                     fightItem.Racer1.UsersRegistrationId == -1 ||
                     fightItem.Racer2.UsersRegistrationId == -1))
            {
                // Only first-round items (deep 0) forward a racer here, and their ResultItem must
                // be set. Racer1 advances when Racer2's Id or UsersRegistrationId is -1. In every
                // other case Racer2 advances.
                if (deep == 0) ResultItem.UpdateRacer(fightItem.Racer2.Id == -1 || fightItem.Racer2.UsersRegistrationId == -1 ? fightItem.Racer1 : fightItem.Racer2, IsTopResultItem, string.Empty);
            }
            else
            {
                if (this.EditMode == EditMode.Sortition)
                {
                    // In sortition mode, a first-round fight without a -1 racer clears the slot it
                    // feeds in the next match. This removes a racer that an earlier check had
                    // forwarded.
                    if (deep == 0) ResultItem.UpdateRacer(null, IsTopResultItem, string.Empty);
                }
            }
        }

        /// <summary>
        /// Checks the result.
        /// </summary>
        public void CheckResult()
        {
            if (!nodraw) return;
            // Nothing happens until the fight has a result. The tooltip in the next match shows
            // the winner result type, or the loser result type when no winner type is set.
            if (ResultItem != null && fightItem.FightResult != null) ResultItem.UpdateRacer(fightItem.FightResult.Winner, IsTopResultItem, fightItem.FightResult.ResultType.HasValue ? fightItem.FightResult.ResultType.ToString() : fightItem.FightResult.ResultLoserType.ToString());
        }

        /// <summary>
        /// Handles the FightResultChanged event of the label control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="VelneTra.Helpers.ResultTypeArgs"/> instance containing the event data.</param>
        protected void label_FightResultChanged(object sender, VelneTra.Helpers.ResultTypeArgs e)
        {
            FightResultLabel resultLabel = (FightResultLabel)sender;
            Fight fight = resultLabel.Fight;
            // A result is taken only when both racers are present.
            if (fight.Racer1 == null || fight.Racer2 == null) return;
            Label label = resultLabel.RacerLabel;
            int id = 0;
            // The five characters skipped are the "label" prefix given by DrawLabel and
            // UpdateRacerLabels. A bare "label" does not parse, and neither does a name whose
            // minus sign became "e"; id then stays 0.
            int.TryParse(label.Name.Substring(5), out id);
            // With a winner result type, the racer whose label was clicked wins. With only a loser
            // result type, the clicked racer loses and the other one wins. If id matches neither
            // racer, Racer2 wins in the first case and Racer1 in the second.
            UserDto racer = e.FightResultType.HasValue ? fight.Racer1.Id == id ? fight.Racer1 : fight.Racer2 : fight.Racer1.Id == id ? fight.Racer2 : fight.Racer1;
            UserDto loser = fight.Racer1.Id == racer.Id ? fight.Racer2 : fight.Racer1;
            ResultItem.UpdateRacer(racer, IsTopResultItem, e.FightResultType.HasValue ? e.FightResultType.ToString() : e.FightLoserResultType.ToString());
            FightResultDto result = new FightResultDto();
            result.ResultType = e.FightResultType;
            result.ResultLoserType = e.FightLoserResultType;
            result.Winner = racer;
            result.Loser = loser;
            // The loser always gets 0 points. The winner's points depend on both the winner and
            // the loser result type.
            result.LoserPoints = 0;
            result.WinnerPoints = SortitionResultHelper.CountWinnerPoints(e.FightResultType, e.FightLoserResultType);
            result.FightId = fight.Id;
            fight.FightResult = result;
            if (e.FightLoserResultType.HasValue && e.FightLoserResultType.Value == FightLoserResultType.HansokuMake)
            {
                SortitionResultHelper.SetHansokuMakePrimeToNextFight(this.Sortition, result.Loser.Id);
            }
            // The event is raised last, so handlers see the result already stored in
            // fight.FightResult and the winner already placed in the next match.
            if (FightResultChanged != null) FightResultChanged.Invoke(this, new VelneTra.Helpers.FightResultEventArgs(result));
        }

        /// <summary>
        /// Does the zoom.
        /// </summary>
        /// <param name="add">if set to <c>true</c> [add].</param>
        public void DoZoom(bool add)
        {
            // Each step scales zoom by 1.2 or 0.8, and these are not inverses: 1 zoomed in and
            // then out gives 0.96. Zoom stays positive because every step multiplies by a positive
            // factor.
            zoom += add ? 0.2 * zoom : -0.2 * zoom;
            // InitializeItem only adds lines and labels to the canvas and removes none. It also
            // points the label fields at the newly drawn labels.
            InitializeItem();
        }

        /// <summary>
        /// Refreshes this instance.
        /// </summary>
        public void Refresh()
        {

        }

        /// <summary>
        /// Handles the SortitionRacerChanged event of the spiderDrawingItem control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="ZaldaRel.Sortition.Model.RacerPositionChangedEventArgs"/> instance containing the event data.</param>
        protected void spiderDrawingItem_SortitionRacerChanged(object sender, RacerPositionChangedEventArgs e)
        {
            this.Sortition.ChangeSortitionRacer(e.Source.Copy(), e.Target.Copy());
            // In control mode, after the sortition change, this fight's stored result is pushed to
            // the next match again.
            if (this.EditMode == VelneTra.Controls.EditMode.Control) CheckResult();
        }
    }

    /// <summary>
    /// Tag that ties a drag-and-drop label to its fight, its racer and the drawing item that owns
    /// it.
    /// </summary>
    public class LabelUserFightTag
    {
        /// <summary>
        /// Gets or sets the fight.
        /// </summary>
        /// <value>
        /// The fight.
        /// </value>
        public Fight Fight { get; set; }

        /// <summary>
        /// Gets or sets the racer.
        /// </summary>
        /// <value>
        /// The racer.
        /// </value>
        public UserDto Racer { get; set; }

        /// <summary>
        /// Gets or sets the item.
        /// </summary>
        /// <value>
        /// The item.
        /// </value>
        public ISortitionControl Item { get; set; }

        /// <summary>
        /// Gets or sets the type of the change.
        /// </summary>
        /// <value>
        /// The type of the change.
        /// </value>
        public SortitionRacerChangeType ChangeType { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="LabelUserFightTag"/> class.
        /// </summary>
        /// <param name="fight">The fight.</param>
        /// <param name="racer">The racer.</param>
        /// <param name="item">The item.</param>
        public LabelUserFightTag(Fight fight, UserDto racer, ISortitionControl item)
        {
            this.Fight = fight;
            this.Racer = racer;
            this.Item = item;
            this.ChangeType = SortitionRacerChangeType.None;
        }
    }

    /// <summary>
    /// Shows the wait cursor for as long as the object lives, so it is meant for a using block.
    /// Dispose restores the override that was active before, which may be null. Nested instances
    /// therefore restore correctly when disposed in reverse order.
    /// </summary>
    public class WaitCursor : IDisposable
    {
        /// <summary>
        /// The _previous cursor
        /// </summary>
        private Cursor _previousCursor;

        /// <summary>
        /// Initializes a new instance of the <see cref="WaitCursor"/> class.
        /// </summary>
        public WaitCursor()
        {
            _previousCursor = Mouse.OverrideCursor;
            Mouse.OverrideCursor = Cursors.Wait;
        }

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            Mouse.OverrideCursor = _previousCursor;
        }
    }
}
