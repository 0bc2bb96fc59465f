/*
 * Builds and maintains a WPF grid that shows a draw as a table: two rows per racer, one column per
 * fight in round order, then a totals column and an order column. InitializeTable runs through
 * Refresh and whenever the assigned sortition raises SortitionChanged; it clears gridDrawing,
 * rebuilds every cell, and stores the created controls in per-row lists and dictionaries. The sum,
 * result and swap handlers later read those controls by position, or by the digits at the end of
 * each text box name. In Control mode, fight cells are FightResultTextBox controls: a menu choice
 * builds a FightResultDto, passes it to the sortition and rewrites the cell texts. In Sortition
 * mode, names become drag-drop labels and UpdateItem carries racer swaps into the fights, while
 * closing stamps the sortition, shows the close time and locks the text boxes.
 */
using EvidenceTranserObjects;
using VelneTra.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using Sortition;
using ZaldaRel.Sortition.Events;
using ZaldaRel.Sortition.Model;
using VelneTra.Helpers;
using VelneTra.Sortition.Model;
using Sortition.Dto;
using VelneTra.Localization;
using Sortition.Model;

namespace VelneTra.Controls
{
    /// <summary>
    /// Interaction logic for DrawingTable.xaml
    /// </summary>
    public partial class DrawingTable : UserControl, ISortitionControl
    {
        /// <summary>
        /// Grid column that holds the close-time block. InitializeTable sets it to the order column
        /// (countGrid + 1), so CreateCloseGrid must run after InitializeTable has set it.
        /// </summary>
        private int columnClose = 0;
        /// <summary>
        /// Raised when an order box receives a whole number, carrying the racer whose Order was
        /// just set.
        /// </summary>
        public event EventHandler<UserDtoEventArgs> OrderChanged;

        /// <summary>
        /// Totals labels and order boxes, one per shown racer, in the same order as users but with
        /// skipped racers left out; CalcRowsSum and CalcRowSum address them by row index.
        /// </summary>
        List<Label> listWinners = null;
        List<Label> listPoints = null;
        List<TextBox> listResult = null;
        List<Label> listUsers = null;
        List<Label> listClubs = null;

        /// <summary>
        /// Fight slots already replaced during the current UpdateItem pass, keyed as round * 1000 +
        /// running fight count, so that no slot is swapped twice in one pass.
        /// </summary>
        List<int> listFightRacer1 = new List<int>(0);
        List<int> listFightRacer2 = new List<int>(0);

        /// <summary>
        /// Fight-cell text boxes grouped by racer row index c, in fight order; a racer with no
        /// fights gets no key.
        /// </summary>
        Dictionary<int, List<TextBox>> listTextBoxWinners = null;
        Dictionary<int, List<TextBox>> listTextBoxPoints = null;

        private ISortition sortition = null;
        public event EventHandler<SortitionRacerChangeEventArgs> SortitionRacerChanged;

        /// <summary>
        /// Racers shown as table rows, in row order; row c occupies grid rows (c + 1) * 2 and (c +
        /// 1) * 2 + 1.
        /// </summary>
        IList<UserDto> users = null;

        /// <summary>
        /// Button that closes the draw. It is created only while the sortition is not closed,
        /// otherwise it stays null.
        /// </summary>
        Button setResult = null;

        public DrawingTable()
        {
            InitializeComponent();
        }

        /// <summary>
        /// EditMode is set before the XAML loads; it decides which kind of name labels and text
        /// boxes InitializeTable builds.
        /// </summary>
        public DrawingTable(EditMode editMode)
        {
            this.EditMode = editMode;            
            InitializeComponent();
        }

        public EditMode EditMode
        {
            get;
            set;
        }

        /// <summary>
        /// Discards every cell and rebuilds the whole table from the current sortition.
        /// </summary>
        public void Refresh()
        {
            InitializeTable();
        }

        public ISortition Sortition
        {
            get { return this.sortition; }
            // Subscribes to the new sortition, so that its changes rebuild the table and its fight
            // result changes are re-raised through this control's own FightResultChanged event.
            set
            {
                sortition = value;
                if( sortition != null )
                {
                    this.Sortition.SortitionChanged += new EventHandler<EventArgs>(Sortition_SortitionChanged);
                    this.Sortition.FightResultChanged += (s,e) =>
                    {
                        if( FightResultChanged != null )
                            FightResultChanged(s, e);
                    };
                }
                
            }
        }

        /// <summary>
        /// When set, the table is built for this one racer instead of the sortition's racers.
        /// </summary>
        public UserDto SingleUserTable
        {
            get;
            set;
        }

        /// <summary>
        /// Rebuilds gridDrawing in a fixed order: choose the row racers, count the fights, lay out
        /// columns and rows, then fill names, fight cells, totals, order boxes and the close state.
        /// Sortition must be set before this runs.
        /// </summary>
        private void InitializeTable()
        {
            // Row height, and the base for the fight cell size: cells are cellHight - 2 = 38
            // pixels.
            int cellHight = 40;
            List<UserDto> racers = SingleUserTable == null ?new List<UserDto>(this.Sortition.Racers) : new List<UserDto>() { SingleUserTable };
            // Two racers give a one-fight table; if the second racer has Id -100 it is left out,
            // leaving one row.
            if (racers.Count == 2)
            {
                if (racers[1].Id == -100)
                    users = new List<UserDto>() { racers[0] };
                else
                {
                    users = new List<UserDto>() { racers[0], racers[1] };
                }
            }
            else
            {
                if (racers.Count == 1)
                {
                    users = new List<UserDto>() { racers[0] };
                }
                else
                {
                    // For any other racer count, rows are collected from the fights round by round
                    // in Sequence order, each racer once (by UserDto equality through Contains),
                    // so row order follows first appearance in the draw.
                    users = new List<UserDto>();
                    foreach (Round round in this.Sortition.Rounds.OrderBy(r => r.Sequence))
                    {
                        foreach (Fight fight in round.Fights)
                        {
                            if (fight.Racer1 != null && !users.Contains(fight.Racer1))
                            {
                                users.Add(fight.Racer1);
                            }

                            if (fight.Racer2 != null && !users.Contains(fight.Racer2))
                            {
                                users.Add(fight.Racer2);
                            }
                        }
                    }
                }
            }

            int numberFights = 0;
            // Counts fights to size the fight columns; an exception here is swallowed and leaves
            // the count reached so far.
            try
            {
                foreach (Round round in this.Sortition.Rounds.OrderBy(r => r.Sequence))
                {
                    foreach (Fight fight in round.Fights)
                        ++numberFights;
                }
            }
            catch {}

            Color colorGray = Color.FromArgb(255, 125, 125, 125);

            // Clearing definitions and children first lets every rebuild start from an empty grid.
            gridDrawing.ColumnDefinitions.Clear();
            gridDrawing.RowDefinitions.Clear();
            gridDrawing.Children.Clear();
 
            // Column 0 holds the row number (40 px) and column 1 the name (180 px), followed by
            // one 50 px column per fight starting at 2, then totals (120 px) and order (130 px).
            // With 3 fights, the totals sit in column 5 and the order in column 6.
            ColumnDefinition gridCol = new ColumnDefinition();
            gridCol.Width = new GridLength(cellHight, GridUnitType.Pixel);
            gridDrawing.ColumnDefinitions.Add(gridCol);
            gridCol = new ColumnDefinition();
            gridCol.Width = new GridLength(180, GridUnitType.Pixel);
            gridDrawing.ColumnDefinitions.Add(gridCol);

            for (int c = 0; c < numberFights; c++)
            {
                gridCol = new ColumnDefinition();
                gridCol.Width = new GridLength(50, GridUnitType.Pixel);
                gridDrawing.ColumnDefinitions.Add(gridCol);
            }

            gridCol = new ColumnDefinition();
            gridCol.Width = new GridLength(120, GridUnitType.Pixel);
            gridDrawing.ColumnDefinitions.Add(gridCol);
            gridCol = new ColumnDefinition();
            gridCol.Width = new GridLength(130, GridUnitType.Pixel);
            gridDrawing.ColumnDefinitions.Add(gridCol);

            // Rows 0 and 1 are header rows. Each racer then gets two rows: the first for name and
            // wins, the second for club and points.
            RowDefinition gridRow = new RowDefinition();
            gridRow.Height = new GridLength(cellHight, GridUnitType.Pixel);
            gridDrawing.RowDefinitions.Add(gridRow);
            gridRow = new RowDefinition();
            gridRow.Height = new GridLength(cellHight, GridUnitType.Pixel);
            gridDrawing.RowDefinitions.Add(gridRow);

            for (int c = 0; c < users.Count; c++)
            {
                gridRow = new RowDefinition();
                gridRow.Height = new GridLength(cellHight, GridUnitType.Pixel);
                gridDrawing.RowDefinitions.Add(gridRow);
                gridRow = new RowDefinition();
                gridRow.Height = new GridLength(cellHight, GridUnitType.Pixel);
                gridDrawing.RowDefinitions.Add(gridRow);
            }

            listUsers = new List<Label>();
            listClubs = new List<Label>();

            // Maps row index c to the racer's UsersRegistrationId; fight cells and order boxes
            // match racers through this value, and rows with Id -100 get no entry.
            Dictionary<int, int> listUsersTable = new Dictionary<int, int>();
            for (int c = 0; c < users.Count; c++)
            {
                if (users[c].Id == -100)
                    continue;
                listUsersTable.Add(c, users[c].UsersRegistrationId);

                // The row number goes in column 0 of the racer's first row, the name beside it,
                // and the club under the name; drag and drop on the name is used only in Sortition
                // mode.
                CreateLabel(0, 0, 20, true, System.Windows.VerticalAlignment.Center, VerticalAlignment.Center, HorizontalAlignment.Center, (c + 1) * 2, 0, null, (c + 1).ToString());
                listUsers.Add(CreateNameLabel(0, 0, 20, true, System.Windows.VerticalAlignment.Center, VerticalAlignment.Center, HorizontalAlignment.Left, (c + 1) * 2, 1, null, string.Format("{0} {1}", users[c].LastName, users[c].FirstName), this.EditMode == EditMode.Sortition,users[c]));
                listClubs.Add(CreateLabel(0, 0, 16, false, System.Windows.VerticalAlignment.Center, VerticalAlignment.Center, HorizontalAlignment.Left, (c + 1) * 2 + 1, 1, null, users[c].Club));
            }

            listTextBoxWinners = new Dictionary<int, List<TextBox>>();
            listTextBoxPoints = new Dictionary<int, List<TextBox>>();

            // countGrid is the current fight's grid column, starting after the number and name
            // columns; after the loop it points at the totals column.
            int countGrid = 2;
            int countFight = 0;
            try
            {
                foreach (Round round in this.Sortition.Rounds.OrderBy(r => r.Sequence))
                {
                    foreach (Fight fight in round.Fights)
                    {
                        // Fight number header in row 1 above the fight column, counting 1, 2, 3
                        // across all rounds.
                        CreateLabel(0, 0, 20, true, System.Windows.VerticalAlignment.Center, VerticalAlignment.Center, HorizontalAlignment.Center, 1, countGrid, null, (++countFight).ToString());
                        for (int c = 0; c < users.Count; c++)
                        {
                            if (!listUsersTable.ContainsKey(c))
                                continue;
                            // A racer who is in this fight gets a winner box in the first row and
                            // a points box in the second; every other racer gets two gray
                            // rectangles for this fight.
                            if ((fight.Racer1 != null && fight.Racer1.UsersRegistrationId == listUsersTable[c]) || (fight.Racer2 != null && fight.Racer2.UsersRegistrationId == listUsersTable[c]))
                            {
                                // Winner text is empty when there is no result, "1" if this row's
                                // racer is the stored winner, and "0" otherwise. The name "winner"
                                // + c lets handlers recover c with Substring(6).
                                TextBox tb = CreateTextBox(cellHight - 2, cellHight - 2, 18, false, VerticalAlignment.Center, VerticalAlignment.Center, HorizontalAlignment.Center, (c + 1) * 2, countGrid, fight, "winner" + c.ToString(), new TextChangedEventHandler(tb_TextChangedWinner), (fight.FightResult == null) ? string.Empty : (fight.FightResult.Winner.UsersRegistrationId == listUsersTable[c]) ? "1" : "0", true);
                                AddTextBoxToDictionary(ref tb, ref listTextBoxWinners, c);
                                // Points come from the winner or loser side of the result. A whole
                                // value shows without decimals and any other value with one
                                // decimal: 2.5 shows as "2.5", 3.0 as "3".
                                decimal points = (fight.FightResult == null) ? 0 : (fight.FightResult.Winner.UsersRegistrationId == listUsersTable[c]) ? fight.FightResult.WinnerPoints : fight.FightResult.LoserPoints;
                                int pointsInt = (int)points;
                                tb = CreateTextBox(cellHight - 2, cellHight - 2, 18, false, VerticalAlignment.Center, VerticalAlignment.Center, HorizontalAlignment.Center, (c + 1) * 2 + 1, countGrid, fight, "points" + c.ToString(), new TextChangedEventHandler(tb_TextChangedPoints), (fight.FightResult == null) ? string.Empty : ((points > pointsInt) ? points.ToString("F1") : pointsInt.ToString()), true);
                                AddTextBoxToDictionary(ref tb, ref listTextBoxPoints, c);
                            }
                            else
                            {
                                CreateRectangle(cellHight - 2, cellHight - 2, colorGray, (c + 1) * 2, countGrid);
                                CreateRectangle(cellHight - 2, cellHight - 2, colorGray, (c + 1) * 2 + 1, countGrid);
                            }
                        }
                        countGrid++;
                    }
                }
            }
            catch { }

            // The close block goes into the order column, which is countGrid + 1.
            columnClose = countGrid + 1;
            // Headers: Winnings over the totals column in row 0, Points below it in row 1, and
            // Order in row 1 of the order column.
            CreateLabel(0, 0, 20, true, VerticalAlignment.Center, VerticalAlignment.Center, HorizontalAlignment.Center, 0, countGrid, null, AppLocalizationManager.GetString("Winnings"));
            CreateLabel(0, 0, 20, true, VerticalAlignment.Center, VerticalAlignment.Center, HorizontalAlignment.Center, 1, countGrid, null, AppLocalizationManager.GetString("Points"));
            CreateLabel(0, 0, 20, true, VerticalAlignment.Center, VerticalAlignment.Center, HorizontalAlignment.Center, 1, countGrid + 1, null, AppLocalizationManager.GetString("Order"));

            // A closed sortition shows its close time in row 0 of the order column; an open one
            // shows the Set Result button in that cell instead.
            if (this.Sortition.Closed.HasValue)
            {
                CreateCloseGrid();
            }
            else
            {
                setResult = new Button();
                setResult.Content = AppLocalizationManager.GetString("SetResult");
                setResult.Margin = new Thickness(4);
                setResult.Background = Brushes.PowderBlue;
                setResult.Width = 120;
                // The Set Result button is shown only once the draw is finished. It sits in the order
                // column, in row 0.
                setResult.Visibility = this.Sortition.Status == SortitionStatusEnum.Finshed ? Visibility.Visible : Visibility.Collapsed;
                // Clicking the button raises SortitionClosed through ClosedButton_Click.
                setResult.Click += ClosedButton_Click;
                gridDrawing.Children.Add(setResult);
                Grid.SetColumn(setResult, countGrid + 1);
                Grid.SetRow(setResult, 0);
            }

            listWinners = new List<Label>();
            listPoints = new List<Label>();
            listResult = new List<TextBox>();

            // The wins total goes in the racer's first row and the points total in the second,
            // both in column countGrid; the order box goes in the first row of the order column.
            for (int c = 0; c < users.Count; c++)
            {
                if (users[c].Id == -100)
                    continue;

                listWinners.Add(CreateLabel(cellHight - 2, cellHight - 2, 18, false, VerticalAlignment.Center, VerticalAlignment.Center, HorizontalAlignment.Center, (c + 1) * 2, countGrid, null, string.Empty));
                listPoints.Add(CreateLabel(0, cellHight - 2, 18, false, VerticalAlignment.Center, VerticalAlignment.Center, HorizontalAlignment.Center, (c + 1) * 2 + 1, countGrid, null, string.Empty));
                // The order box name is "u" plus the UsersRegistrationId, which tb_TextChanged
                // parses back with Substring(1). The box shows the stored Order or nothing, and
                // has no menu.
                TextBox tbr = CreateTextBox(cellHight - 2, cellHight - 2, 18, false, VerticalAlignment.Center, VerticalAlignment.Center, HorizontalAlignment.Center, (c + 1) * 2, countGrid + 1, null, "u" + listUsersTable[c].ToString(), null, users[c].Order == null ? string.Empty : users[c].Order.Value.ToString(), false);
                listResult.Add(tbr);
            }
            // Boxes are locked only after all of them exist; the totals are then filled from the
            // cell texts.
            if (this.Sortition.Closed.HasValue)
                DisableResult();
            CalcRowsSum(users.Count);
        }

        /// <summary>
        /// Creates the name cell. With dragdrop, it wraps the name in a RacerDragDropLabel carrying
        /// a LabelUserFightTag for the racer and this table, then returns the inner label; without
        /// dragdrop it creates a plain label, so listUsers holds labels in both cases.
        /// </summary>
        protected Label CreateNameLabel(int width, int height, int fontsize, bool bold, VerticalAlignment verticalAlignment, VerticalAlignment verticalContentAlignment, HorizontalAlignment horizontalContentAlignment, int gridRow, int gridColumn, object tag, string content,bool dragdrop,UserDto racer)
        {
            if (dragdrop)
            {
                RacerDragDropLabel drl = new RacerDragDropLabel(content, null, new LabelUserFightTag(null,racer,this), 1, fontsize, false);
                gridDrawing.Children.Add(drl);
                Grid.SetColumn(drl, gridColumn);
                Grid.SetRow(drl, gridRow);

                Label result = drl.RacerLabel;
                drl.Tag = tag;
                if (width > 0)
                    drl.Width = width;
                if (height > 0)
                    drl.Height = height;

                if (bold)
                    drl.FontWeight = FontWeights.Bold;
                drl.VerticalAlignment = verticalAlignment;
                drl.HorizontalContentAlignment = horizontalContentAlignment;
                drl.VerticalContentAlignment = verticalContentAlignment;
                drl.SortitionRacerChanged+= (s,e)=>
                {
                };
                return result;
            }
            else
            {
                return CreateLabel(width, height, fontsize, bold, verticalAlignment, verticalContentAlignment, horizontalContentAlignment, gridRow, gridColumn, tag, content);
            }
        }

        /// <summary>
        /// Places a nested 80 px grid with two 15 px rows in row 0 of columnClose, showing the
        /// Closed text above the close time as day.month.year hours:minutes:seconds. It reads
        /// Sortition.Closed.Value, so Closed must already have a value.
        /// </summary>
        protected void CreateCloseGrid()
        {
            Grid grid = new Grid();
            grid.Height = 80;
            RowDefinition def = new RowDefinition();
            def.Height = new GridLength(15, GridUnitType.Pixel);
            grid.RowDefinitions.Add(def);
            def = new RowDefinition();
            def.Height = new GridLength(15, GridUnitType.Pixel);
            grid.RowDefinitions.Add(def);
            
            gridDrawing.Children.Add(grid);
            Grid.SetColumn(grid, columnClose);
            Grid.SetRow(grid, 0);

            CreateTextBlock(0, 0, 14, false, VerticalAlignment.Center, VerticalAlignment.Center, HorizontalAlignment.Center, 0, 0, null, AppLocalizationManager.GetString("Closed"), grid);

            CreateTextBlock(0, 0, 14, false, VerticalAlignment.Center, VerticalAlignment.Center, HorizontalAlignment.Center, 1, 0, null, string.Format("{0:dd.MM.yyyy HH:mm:ss}", this.Sortition.Closed.Value), grid);
        }

        /// <summary>
        /// Makes every order, winner and points box read-only with a transparent background, so
        /// results can no longer be typed after closing; the boxes stay enabled.
        /// </summary>
        protected void DisableResult()
        {
            foreach (TextBox tbr in listResult)
            {
                tbr.IsEnabled = true;
                tbr.IsReadOnly = true;
                tbr.Background = Brushes.Transparent;
            }

            foreach (int key in listTextBoxWinners.Keys)
            {
                foreach (TextBox tb in listTextBoxWinners[key])
                {
                    tb.IsEnabled = true;
                    tb.IsReadOnly = true;
                    tb.Background = Brushes.Transparent;
                }
            }

            foreach (int key in listTextBoxPoints.Keys)
            {
                foreach (TextBox tb in listTextBoxPoints[key])
                {
                    tb.IsEnabled = true;
                    tb.IsReadOnly = true;
                    tb.Background = Brushes.Transparent;
                }
            }
        }

        /// <summary>
        /// Creates a label, adds it to gridDrawing at the given row and column, and returns it; a
        /// width, height or font size of 0 keeps the default.
        /// </summary>
        protected Label CreateLabel(int width, int height, int fontsize, bool bold, VerticalAlignment verticalAlignment, VerticalAlignment verticalContentAlignment, HorizontalAlignment horizontalContentAlignment, int gridRow, int gridColumn, object tag, string content)
        {
            Label result = new Label();
            if (width > 0)
                result.Width = width;
            if (height > 0)
                result.Height = height;

            if (fontsize > 0)
                result.FontSize = fontsize;

            if (bold)
                result.FontWeight = FontWeights.Bold;
            result.VerticalAlignment = verticalAlignment;
            result.HorizontalContentAlignment = horizontalContentAlignment;
            result.VerticalContentAlignment = verticalContentAlignment;
            result.Tag = tag;
            result.Content = content;

            gridDrawing.Children.Add(result);
            Grid.SetColumn(result, gridColumn);
            Grid.SetRow(result, gridRow);
            return result;
        }

        /// <summary>
        /// Adds a label with no margin or padding to the given grid. The horizontal content value
        /// sets the label's own horizontal alignment, and the second vertical value overwrites the
        /// first as its vertical alignment.
        /// </summary>
        protected Label CreateTextBlock(int width, int height, int fontsize, bool bold, VerticalAlignment verticalAlignment, VerticalAlignment verticalContentAlignment, HorizontalAlignment horizontalContentAlignment, int gridRow, int gridColumn, object tag, string content, Grid grid)
        {
            Label result = new Label();
            if (width > 0)
                result.Width = width;
            if (height > 0)
                result.Height = height;

            if (fontsize > 0)
                result.FontSize = fontsize;

            if (bold)
                result.FontWeight = FontWeights.Bold;
            result.VerticalAlignment = verticalAlignment;
            result.HorizontalAlignment = horizontalContentAlignment;
            result.VerticalAlignment = verticalContentAlignment;
            result.Tag = tag;
            result.Content = content;
            result.Margin = new Thickness(0);
            result.Padding = new Thickness(0);

            grid.Children.Add(result);
            Grid.SetColumn(result, gridColumn);
            Grid.SetRow(result, gridRow);
            return result;
        }

        /// <summary>
        /// In Control mode, builds a FightResultTextBox: menu boxes send result choices to
        /// ContextMenu_Click, other boxes send text changes to tb_TextChanged, and the inner
        /// TextBox is returned so callers store plain text boxes. In other modes, it builds a
        /// read-only TextBox wired to tb_TextChangedPoints.
        /// </summary>
        protected TextBox CreateTextBox(int width, int height, int fontsize, bool bold, VerticalAlignment verticalAlignment, VerticalAlignment verticalContentAlignment, HorizontalAlignment horizontalContentAlignment, int gridRow, int gridColumn, object tag, string name, TextChangedEventHandler handler, string text, bool menu)
        {
            if (this.EditMode == VelneTra.Controls.EditMode.Control)
            {
                FightResultTextBox tbmenu = new FightResultTextBox(width, height, fontsize, bold, verticalAlignment, verticalContentAlignment, horizontalContentAlignment, tag, name, handler, text, menu);
                if (menu)
                {
                    tbmenu.FightResultChanged += new EventHandler<ResultTypeArgs>(ContextMenu_Click);
                }
                else
                {
                    tbmenu.TextChanged += new EventHandler<TextChangedEventArgs>(tb_TextChanged);
                }
                gridDrawing.Children.Add(tbmenu);
                Grid.SetColumn(tbmenu, gridColumn);
                Grid.SetRow(tbmenu, gridRow);

                return tbmenu.ResultTextBox;
            }
            else
            {
                TextBox tb = new TextBox();
                tb.Width = width;
                tb.FontSize = fontsize;
                tb.VerticalAlignment = verticalAlignment;
                tb.HorizontalContentAlignment = horizontalContentAlignment;
                tb.VerticalContentAlignment = verticalContentAlignment;
                tb.Height = height;
                tb.Name = name;
                tb.Text = text;
                tb.TextChanged += new TextChangedEventHandler( tb_TextChangedPoints );
                tb.Tag = tag;
                tb.IsReadOnly = true;

                gridDrawing.Children.Add(tb);
                Grid.SetColumn(tb, gridColumn);
                Grid.SetRow(tb, gridRow);
                return tb;
            }
        }

        /// <summary>
        /// Fills a fight cell the racer does not take part in with a solid rectangle of the given
        /// color.
        /// </summary>
        protected void CreateRectangle(int width, int height, Color color , int gridRow, int gridColumn)
        {
            Rectangle rect = new Rectangle();
            rect.Fill = new SolidColorBrush(color);
            rect.Height = height;
            rect.Width = width;
            gridDrawing.Children.Add(rect);
            Grid.SetColumn(rect, gridColumn);
            Grid.SetRow(rect, gridRow);
        }

        /// <summary>
        /// Appends the box to the list under index, creating that list on first use, so each row's
        /// list keeps fight order.
        /// </summary>
        protected void AddTextBoxToDictionary(ref TextBox textBox, ref Dictionary<int, List<TextBox>> dictionary, int index)
        {
            List<TextBox> list = null;
            if (dictionary.ContainsKey(index))
                list = dictionary[index];
            else
            {
                list = new List<TextBox>();
                dictionary.Add(index, list);
            }
            list.Add(textBox);
        }

        protected void SaveResult(TextBox textbox)
        { }

        /// <summary>
        /// Recomputes the changed row's wins total; the row comes from the box name.
        /// </summary>
        protected void tb_TextChangedWinner(object sender, EventArgs e)
        {
            TextBox tb = sender as TextBox;
            CalcRowSum(tb, listWinners, listTextBoxWinners );
        }

        protected void tb_TextChangedPoints(object sender, EventArgs e)
        {
            TextBox tb = sender as TextBox;
            CalcRowSum(tb, listPoints , listTextBoxPoints );
        }

        /// <summary>
        /// Rebuilds the table on any sortition change, then shows the close button when the draw is
        /// finished and the button exists.
        /// </summary>
        protected void Sortition_SortitionChanged(object source, EventArgs args)
        {
            this.Refresh();
            if( this.Sortition.Status == SortitionStatusEnum.Finshed && setResult != null)
                setResult.Visibility=  System.Windows.Visibility.Visible;
        }

        /// <summary>
        /// Fills the wins and points totals for rows 0 to count - 1 by summing the parsed texts of
        /// each row's boxes; text that does not parse counts as 0. Nothing happens in Sortition
        /// mode, and any exception ends the pass silently and skips CalcOrder.
        /// </summary>
        protected void CalcRowsSum(int count)
        {
            if (this.EditMode == VelneTra.Controls.EditMode.Sortition)
                return;
            try
            {
                for (int r = 0; r < count; r++)
                {
                    Label label = listWinners[r];
                    decimal fullpoints = 0;
                    int fullpointsInt = 0;
                    List<TextBox> list = listTextBoxWinners[r];
                    foreach (TextBox tb in list)
                    {
                        decimal points = 0;
                        decimal.TryParse(tb.Text, out points);
                        fullpoints += points;
                    }

                    // Totals follow the same display rule as points cells: 4.5 shows as "4.5", 4
                    // as "4".
                    fullpointsInt = (int)fullpoints;
                    label.Content = (fullpoints > fullpointsInt) ? fullpoints.ToString("F1") : fullpointsInt.ToString();

                    label = listPoints[r];
                    fullpoints = 0;
                    list = listTextBoxPoints[r];
                    foreach (TextBox tb in list)
                    {
                        decimal points = 0;
                        decimal.TryParse(tb.Text, out points);
                        fullpoints += points;
                    }

                    fullpointsInt = (int)fullpoints;
                    label.Content = (fullpoints > fullpointsInt) ? fullpoints.ToString("F1") : fullpointsInt.ToString();
                }
                CalcOrder();
            }
            catch { }
        }

        /// <summary>
        /// Recomputes one total. The row index comes from the digits after the six-letter prefix of
        /// the box name ("points2" gives row 2), and that row's boxes in textboxsInRow are summed
        /// into labelsSum[i]. Nothing happens when the totals list has not been built yet.
        /// </summary>
        protected void CalcRowSum(TextBox textbox, List<Label> labelsSum, Dictionary<int, List<TextBox>> textboxsInRow)
        {
            if (labelsSum == null)
                return;

            string index = textbox.Name.Substring(6);
            int i = 0;

            if (int.TryParse(index, out i))
            {
                Label label = labelsSum[i];
                decimal fullpoints = 0;
                int fullpointsInt = 0;

                // i is checked against the number of rows that have fight boxes; a row past that
                // count gets a total of 0.
                if (textboxsInRow != null && i < textboxsInRow.Count)
                {
                    foreach (TextBox tb in textboxsInRow[i])
                    {
                        decimal points = 0;
                        decimal.TryParse(tb.Text, out points);
                        fullpoints += points;
                    }
                }

                fullpointsInt = (int)fullpoints;
                label.Content = (fullpoints > fullpointsInt) ? fullpoints.ToString("F1") : fullpointsInt.ToString();
            }

            SaveResult(textbox);
            CalcOrder();
        }

        protected void CalcOrder()
        {
        }

        /// <summary>
        /// Handles order boxes: parses the UsersRegistrationId from the name after "u", stores a
        /// whole number typed in the box as that racer's Order, and raises OrderChanged. Any other
        /// text leaves Order unchanged.
        /// </summary>
        private void tb_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox textbox = (TextBox)sender;
            int indexUser = int.Parse(textbox.Name.Substring(1));
            UserDto racer = users.Where(u => u.UsersRegistrationId == indexUser).FirstOrDefault();
            if (racer != null)
            {
                int order = 0;
                if (int.TryParse(textbox.Text, out order))
                {
                    racer.Order = order;
                    if (OrderChanged != null)
                        OrderChanged(this, new UserDtoEventArgs(racer));
                }
            }
        }

        /// <summary>
        /// Turns a menu choice on a fight cell into a result. The row index from the box name picks
        /// the racer: a non-null result type makes that racer the winner, null makes them the
        /// loser, and the other racer in the fight takes the opposite role.
        /// </summary>
        private void ContextMenu_Click(object sender, ResultTypeArgs e)
        {
            FightResultTextBox tbmenu = (FightResultTextBox)sender;
            Fight fight = tbmenu.Fight;
            TextBox textbox = tbmenu.ResultTextBox;

            UserDto racerWinner = null;
            UserDto racerLoser = null;

            int index = 0;
            string si = textbox.Name.Substring(6);
            if (int.TryParse(si, out index))
            {
                if (e.FightResultType != null)
                {
                    racerWinner = users[index];
                }
                else
                {
                    racerLoser = users[index];
                }
            }

            FightResultDto result = new FightResultDto();

            result.ResultType = e.FightResultType;
            result.ResultLoserType = e.FightLoserResultType;

            if (racerWinner != null)
            {
                result.Winner = fight.Racer1.Id == racerWinner.Id ? fight.Racer1 : fight.Racer2;
                result.Loser = fight.Racer1.Id == racerWinner.Id ? fight.Racer2 : fight.Racer1;
            }
            if (racerLoser != null)
            {
                result.Winner = fight.Racer1.Id == racerLoser.Id ? fight.Racer2 : fight.Racer1;
                result.Loser = fight.Racer1.Id == racerLoser.Id ? fight.Racer1 : fight.Racer2;
            }
            // The loser gets 0 points, and the winner's points come from the result and loser
            // types; every racer's Order is cleared before the result is stored.
            result.LoserPoints = 0;
            result.WinnerPoints = SortitionResultHelper.CountWinnerPoints(e.FightResultType, e.FightLoserResultType);
            result.FightId = fight.Id;
            foreach (UserDto u in users)
                u.Order = null;

            // The result is handed to the sortition and also kept on the fight, which
            // UpdateTextBoxes reads next.
            this.Sortition.AddResult(result);
            fight.FightResult = result;

            // A HansokuMakePrime loser result is also passed on to the loser's next fight through
            // the helper.
            if (e.FightLoserResultType.HasValue && e.FightLoserResultType.Value == FightLoserResultType.HansokuMakePrime)
            {
                SortitionResultHelper.SetHansokuMakePrimeToNextFight(Sortition, result.Loser.Id);
            }
            this.UpdateTextBoxes();
        }

        /// <summary>
        /// Rewrites each fight cell that has a result: winner boxes become "1" or "0", and points
        /// boxes the winner or loser points, matched by the UsersRegistrationId of the row's racer.
        /// Each box's Tag holds its Fight, and setting Text raises that box's TextChanged.
        /// </summary>
        private void UpdateTextBoxes()
        {
            foreach (int key in listTextBoxWinners.Keys)
            {
                foreach (TextBox tb in listTextBoxWinners[key])
                {
                    Fight fight = (Fight)tb.Tag;
                    if( fight.FightResult != null )
                    {
                        string si = tb.Name.Substring(6);
                        int index = 0;

                        if (int.TryParse(si, out index))
                        {
                            var racer = users[index];
                            tb.Text = (fight.FightResult.Winner.UsersRegistrationId == racer.UsersRegistrationId) ? "1" : "0";
                        }
                    }
                }
            }

            foreach (int key in listTextBoxPoints.Keys)
            {
                foreach (TextBox tb in listTextBoxPoints[key])
                {
                    Fight fight = (Fight)tb.Tag;
                    if (fight.FightResult != null)
                    {
                        string si = tb.Name.Substring(6);
                        int index = 0;

                        if (int.TryParse(si, out index))
                        {
                            var racer = users[index];
                            tb.Text = (fight.FightResult.Winner.UsersRegistrationId == racer.UsersRegistrationId) ? fight.FightResult.WinnerPoints.ToString() : fight.FightResult.LoserPoints.ToString();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Applies racer swaps made on the name labels. For each label whose tag has a change type
        /// other than None, the name and club are redrawn, the row's racer is replaced, and every
        /// fight slot holding the old racer's Id gets the new racer; SortitionChanged is raised
        /// afterwards when requested.
        /// </summary>
        public void UpdateItem(bool fireSortitionChangedEvent)
        {
            // Clearing the replaced-slot keys on each pass is what makes a swap of A and B work:
            // A's slots become B and are marked, so the later B-to-A step skips them instead of
            // turning them back.
            listFightRacer1.Clear();
            listFightRacer2.Clear();

            int index = 0;
            // index walks users, listUsers and listClubs together, so the three must line up by
            // position.
            foreach (Label label in listUsers)
            {
                LabelUserFightTag tag = (LabelUserFightTag)label.Tag;
                if (tag != null && tag.ChangeType != SortitionRacerChangeType.None)
                {
                    label.Content = string.Format("{0} {1}", tag.Racer.LastName, tag.Racer.FirstName);
                    listClubs[index].Content = tag.Racer.Club;
                    UserDto oldRacer = users[index];
                    users[index] = tag.Racer;                    

                    UpdateFights(oldRacer, tag.Racer);
                }
                index++;
            }

            if (fireSortitionChangedEvent && SortitionChanged != null)
            {
                SortitionChanged(this,EventArgs.Empty);
            }
        }

        /// <summary>
        /// Replaces oldRacer, matched by Id, in both racer slots of each fight not yet replaced in
        /// this pass.
        /// </summary>
        private void UpdateFights(UserDto oldRacer, UserDto newRacer)
        {
            int round = 0;
            int fight = 0;

            foreach (Round r in this.Sortition.Rounds.OrderBy(r => r.Sequence))
            {
                foreach (Fight f in r.Fights)
                {
                    // fight is a running count across rounds and is not reset per round, so keys
                    // rise through the draw; round 1 with a running count of 5 gives 1005.
                    int key = round * 1000 + fight;
                    if (f.Racer1.Id == oldRacer.Id && !listFightRacer1.Contains(key))
                    {
                        f.Racer1 = newRacer;
                        listFightRacer1.Add(key);
                    }

                    if (f.Racer2.Id == oldRacer.Id && !listFightRacer2.Contains(key))
                    {
                        f.Racer2 = newRacer;
                        listFightRacer2.Add(key);
                    }
                    fight++;
                }
                round++;
            }
        }

        public event EventHandler<SortitionRacerInsertingEventArgs> SortitionRacerInserting;
        public event EventHandler<SortitionRacerInsertedEventArgs> SortitionRacerInserted;
        public event EventHandler<EventArgs> SortitionChanged;
        public event EventHandler<FightResultChangeEventArgs> FightResultChanged;
        public event EventHandler<ManualResultCorrectionArgs> SortitionClosed;

        /// <summary>
        /// Moves tablecontrol's content into a new window titled with the age category, the weight
        /// category and the racer count in parentheses.
        /// </summary>
        private void OnDoubleClick(object sender, EventArgs e)
        {
            Window view = new Window();
            view.Content = tablecontrol.Content;
            view.Title = string.Format("{0} - {1}({2})", this.Sortition.AgeCategory.Name, this.Sortition.WeightCategory.Name, this.Sortition.Racers.Count);
            view.Closed += new EventHandler(window_Closed);
            view.Show();
        }

        /// <summary>
        /// When the window closes, tablecontrol's content is set as this control's content.
        /// </summary>
        protected void window_Closed(object sender, EventArgs e)
        {
            this.Content = tablecontrol.Content;
        }

        /// <summary>
        /// Asks subscribers for a racer to add for the sortition's age category.
        /// SortitionRacerInserted is raised with a copy of that racer only when one is supplied and
        /// the request is not cancelled; with no Inserting subscribers, nothing happens.
        /// </summary>
        private void buttonAdd_Click(object sender, RoutedEventArgs e)
        {
            if (this.SortitionRacerInserting != null)
            {
                SortitionRacerInsertingEventArgs args = new SortitionRacerInsertingEventArgs(this.Sortition.AgeCategory);
                this.SortitionRacerInserting(this, args);

                if (!args.Cancel && args.Racer != null)
                {
                    if (this.SortitionRacerInserted != null)
                        this.SortitionRacerInserted(this, new SortitionRacerInsertedEventArgs(args.Racer.Copy()));
                }
            }
        }

        /// <summary>
        /// Closes the draw only when SortitionClosed has a subscriber: stamps Closed with the local
        /// time, shows it in the button's cell, hides the button, locks the boxes, and raises
        /// SortitionClosed with the finished status. Closed must be stamped before CreateCloseGrid,
        /// which reads it.
        /// </summary>
        private void ClosedButton_Click(object sender, RoutedEventArgs e)
        {
            if (this.SortitionClosed != null)
            {
                this.Sortition.Closed = DateTime.Now;
                this.CreateCloseGrid();
                setResult.Visibility = System.Windows.Visibility.Hidden;
                this.DisableResult();
                SortitionClosed(this, new ManualResultCorrectionArgs(Sortition, SortitionStatusEnum.Finshed));
            }
        }
    }
}
