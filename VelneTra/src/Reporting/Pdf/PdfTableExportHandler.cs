/*
 * Renders a results grid for one sortition into an iTextSharp PDF document, with a positioned text
 * header and a background image beneath it. A constructor picks the sortition whose racers and
 * fights fill the grid. Export draws the header and then the grid, while ExportNext adds only
 * another grid. PrintTable gets one row per racer from LoadRoundRobinData, keyed by racer id, with
 * fight results keyed by 1-based position in the sortition's Fights list. Each grid cell is a
 * small nested one-column table from CreateRowspanTable. Header text positions come from an
 * optional print.xml file, with built-in defaults when it is missing or lacks an element.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Xml.Linq;
using iTextSharp.text;
using iTextSharp.text.pdf;
using VelneTra.Dto;
using VelneTra.Reporting.Dto;
using Org.BouncyCastle.Security;
using Sortition.Implementation;
using Image = iTextSharp.text.Image;
using RoundRobinSortition = Sortition.Implementation.RoundRobin.RoundRobinSortition;
using MatchSortition = Sortition.Implementation.Match.MatchSortition;
using CombinedSortition = Sortition.Implementation.Combined.CombinedSortition;

#endregion

namespace VelneTra.Reporting.Pdf
{
    public class PdfTableExportHandler : IPdfExportHandler
    {
        /// <summary>
        /// Source of the racers and fights shown in the grid. With the second constructor this is
        /// the passed round-robin sortition, not sortitionInfo.Sortition.
        /// </summary>
        private readonly AbstractSortition sortition;


        private iTextSharp.text.pdf.PdfWriter writer;

        /// <summary>
        /// Supplies the header data (event, weight category, description, logged-in users).
        /// LoadRoundRobinData also uses it for the single-racer fallback row.
        /// </summary>
        private readonly SortitionInfo sortitionInfo;

        /// <summary>
        /// Accepts only a round-robin or match sortition. Any other type, or a null Sortition,
        /// fails both casts and throws InvalidParameterException.
        /// </summary>
        public PdfTableExportHandler(SortitionInfo sortitionInfo)
        {

            var roundRobinSortition = sortitionInfo.Sortition as RoundRobinSortition;
            if (roundRobinSortition == null)
            {
                var matchSortition = sortitionInfo.Sortition as MatchSortition;
                if (matchSortition == null) throw new InvalidParameterException("Must be RoundRobinSortition or MatchSortition");

                this.sortitionInfo = sortitionInfo;
                sortition = matchSortition;
            }
            else
            {
                this.sortitionInfo = sortitionInfo;
                sortition = roundRobinSortition;
            }
        }

        /// <summary>
        /// For a combined sortition, the header still reads sortitionInfo.Sortition, while the grid
        /// is built from the given round-robin sortition. That sortition is stored without a null
        /// check.
        /// </summary>
        public PdfTableExportHandler(SortitionInfo sortitionInfo, RoundRobinSortition sortition)
        {
            var combinedSortition = sortitionInfo.Sortition as CombinedSortition;
            if (combinedSortition == null)
            {
                throw new InvalidParameterException("Must be CombinedSortition");
            }

            this.sortitionInfo = sortitionInfo;
            this.sortition = sortition;
        }

        /// <summary>
        /// Starts a new page unless this is the first export, then draws the header and the grid.
        /// It returns 1 in every case.
        /// </summary>
        public int Export(Document doc, iTextSharp.text.pdf.PdfWriter writer, bool firstPage = true)
        {
            if (!firstPage)
                doc.NewPage();

            PrintHeader2(doc, writer);

            PrintTable(doc);
            return 1;
        }

        /// <summary>
        /// Adds another grid in the current flow without a header or page break. The writer
        /// argument is not read.
        /// </summary>
        public int ExportNext(Document doc, iTextSharp.text.pdf.PdfWriter writer)
        {
            PrintTable(doc);
            return 1;
        }

        private void PrintTable(Document doc)
        {
            // Every row gets fightCount + 3 cells: name and club, one cell per fight, the
            // won/points totals, and a final column headed PL whose body cells stay empty.
            int fightCount = sortition.Fights.Count;
           var tableColumns = fightCount + 3;
           // The widths are relative. For example, 4 fights give 7 columns; each gets 80/6 ≈
           // 13.33, and the first is then set to 20, so the total is 100. With no fights there are
           // 3 columns: 20, 40 and 40.
           float[] columnWidths = calculateColumnWidths(tableColumns);

            var table = new PdfPTable(tableColumns);
            table.SetWidths(columnWidths);
            table.WidthPercentage = 100;
            table.SpacingAfter = 0;
            table.SpacingBefore = 15;

            var blankCell = new TableCellInfo {Content = string.Empty, Border = 0};
            // Empty top-left corner above the name column.
            var cell = new PdfPCell(CreateRowspanTable(new List<TableCellInfo> {blankCell}, 1, 6, 0));
            cell.Border = PdfPCell.NO_BORDER;
            table.AddCell(cell);
            // Fight headers are numbered 1..fightCount, which matches the fightIndex keys built in
            // LoadRoundRobinData.
            for (int i = 0; i < fightCount; i++)
            {
                blankCell = new TableCellInfo
                {
                    Content = (i + 1).ToString(),
                    VerticalAlignment = PdfPCell.ALIGN_MIDDLE,
                    HorizontalAlignment = PdfPCell.ALIGN_CENTER,
                    Font = PdfFontFactory.LoadFontBodyBold(),
                    Border = 0
                };
                cell = new PdfPCell(CreateRowspanTable(new List<TableCellInfo> {blankCell}, 1, 6, 0));
                cell.HorizontalAlignment = PdfPCell.ALIGN_CENTER;
                cell.Border = PdfPCell.NO_BORDER;
                table.AddCell(cell);
            }

            var col11 = new TableCellInfo { Content = "Games won", HorizontalAlignment = PdfPCell.ALIGN_CENTER, VerticalAlignment = PdfPCell.ALIGN_MIDDLE, Border = PdfPCell.BOTTOM_BORDER, Font = PdfFontFactory.LoadFontBodyBold() };
            var col12 = new TableCellInfo { Content = "Games results", HorizontalAlignment = PdfPCell.ALIGN_CENTER, VerticalAlignment = PdfPCell.ALIGN_MIDDLE, Border = PdfPCell.NO_BORDER, Font = PdfFontFactory.LoadFontBodyBold() };
            // The totals header stacks the won label over the results label, mirroring the
            // two-line totals cell in each racer row.
            cell = new PdfPCell(CreateRowspanTable(new List<TableCellInfo> { col11, col12 }, 1, 5, 4));
            table.AddCell(cell);

            var col21 = new TableCellInfo { Content = "PL", HorizontalAlignment = PdfPCell.ALIGN_CENTER, VerticalAlignment = PdfPCell.ALIGN_MIDDLE, Border = PdfPCell.NO_BORDER, Font = PdfFontFactory.LoadFontBodyBold() };
            cell = new PdfPCell(CreateRowspanTable(new List<TableCellInfo> { col21 }, 1, 5, 0));
            table.AddCell(cell);

            // Closes the header row so the racer rows start on a fresh row.
            table.CompleteRow();

            IDictionary<int, RoundRobinReportRow> data = LoadRoundRobinData(sortition);
            // Totals are shown only when some racer has more than 0 points. If every finished
            // fight ended 0:0, the totals column stays blank even though winners have result
            // points.
            var anySorted = data.Any(r => r.Value.Points > 0);
            foreach (var racer in data)
            {
                var col31 = new TableCellInfo {Content = racer.Value.Racer.LastName + " " + racer.Value.Racer.FirstName, HorizontalAlignment = PdfPCell.ALIGN_LEFT, VerticalAlignment = PdfPCell.ALIGN_MIDDLE, Border = PdfPCell.NO_BORDER, Font = PdfFontFactory.LoadFontBodyBold() };
                var col32 = new TableCellInfo {Content = racer.Value.Racer.Club, HorizontalAlignment = PdfPCell.ALIGN_LEFT, VerticalAlignment = PdfPCell.ALIGN_MIDDLE, Border = PdfPCell.NO_BORDER, Font = PdfFontFactory.LoadFontBody()};
                cell = new PdfPCell(CreateRowspanTable(new List<TableCellInfo> {col31, col32}, 1, 5, 0));
                // A fixed height of 40 leaves room for the two stacked lines (name over club, or
                // result over points).
                cell.FixedHeight = 40;
                table.AddCell(cell);
                for (int i = 0; i < fightCount; i++)
                {
                    // A missing key means this racer has no entry for that fight, so the else
                    // branch draws a gray cell instead.
                    if (racer.Value.Fights.ContainsKey(i + 1))
                    {
                        TableCellInfo col41 = new TableCellInfo { Content = racer.Value.Fights[i + 1].ResultPoints.ToString(), VerticalAlignment = PdfPCell.ALIGN_MIDDLE,  HorizontalAlignment = PdfPCell.ALIGN_CENTER, FixedHeight = 20, Border = PdfPCell.BOTTOM_BORDER };
                        TableCellInfo col42 = new TableCellInfo{Content = racer.Value.Fights[i+1].Points.ToString(), VerticalAlignment = PdfPCell.ALIGN_MIDDLE, HorizontalAlignment =PdfPCell.ALIGN_CENTER, FixedHeight = 20, Border = PdfPCell.NO_BORDER};
                        // A pending fight keeps its layout, but both lines are blanked, so it
                        // shows neither a 0 result nor points.
                        if (!racer.Value.Fights[i + 1].Finished)
                        {
                            col41.Content = string.Empty;
                            col42.Content = string.Empty;
                        }
                        cell = new PdfPCell(CreateRowspanTable(new List<TableCellInfo> {col41, col42}, 1, 5, 0));
                        cell.HorizontalAlignment = PdfPCell.ALIGN_CENTER;
                        cell.VerticalAlignment = PdfPCell.ALIGN_MIDDLE;
                        cell.FixedHeight = 40;
                       table.AddCell(cell);
                    }
                    else
                    {
                        TableCellInfo col41 = new TableCellInfo{Content = "", VerticalAlignment = PdfPCell.ALIGN_MIDDLE,  HorizontalAlignment = PdfPCell.ALIGN_CENTER};
                        cell = new PdfPCell(CreateRowspanTable(new List<TableCellInfo> {col41}, 1, 6, 0));
                        cell.HorizontalAlignment = PdfPCell.ALIGN_CENTER;
                        cell.Border = PdfPCell.NO_BORDER;
                       // Gray marks fights that don't involve this racer.
                       cell.BackgroundColor = BaseColor.LightGray;
                        table.AddCell(cell);
                       
                    }

                }

                // Upper line is the fights won (one result point per win); lower line is the
                // summed points from the fights that have a result.
                var col51 = new TableCellInfo { Content = anySorted ? racer.Value.ResultPoints.ToString() : string.Empty, HorizontalAlignment = PdfPCell.ALIGN_CENTER, VerticalAlignment = PdfPCell.ALIGN_MIDDLE, FixedHeight = 20, Border = PdfPCell.BOTTOM_BORDER};
                var col52 = new TableCellInfo { Content = anySorted ? racer.Value.Points.ToString() : string.Empty, HorizontalAlignment = PdfPCell.ALIGN_CENTER, VerticalAlignment = PdfPCell.ALIGN_MIDDLE, FixedHeight = 20, Border = PdfPCell.NO_BORDER};
                cell = new PdfPCell(CreateRowspanTable(new List<TableCellInfo> { col51, col52}, 1, 5, 4));
                cell.HorizontalAlignment = PdfPCell.ALIGN_CENTER;
                cell.VerticalAlignment = PdfPCell.ALIGN_MIDDLE;
                cell.FixedHeight = 40;
                table.AddCell(cell);

                var col61 = new TableCellInfo {Content = "", HorizontalAlignment = PdfPCell.ALIGN_CENTER, VerticalAlignment = PdfPCell.ALIGN_MIDDLE, Border = PdfPCell.NO_BORDER};
                cell = new PdfPCell(CreateRowspanTable(new List<TableCellInfo>{col61}, 1, 5, 0));
                table.AddCell(cell);

                // Closes the racer row before the next racer. The rows come out in the
                // dictionary's enumeration order.
                table.CompleteRow();
            }

            doc.Add(table);
        }

        private void PrintHeader2(Document doc, PdfWriter writer)
        {
           var mainFont = PdfFontFactory.LoadFontHeaderBold();
           var itemFont = PdfFontFactory.LoadFontBody();

            // The file is looked up by a relative path, so it depends on the process working
            // directory. Any load exception is swallowed, which leaves xElement null and selects
            // the defaults below.
            XElement xElement = null;
           try
           {
               xElement = XElement.Load("print.xml");
           }
            catch (Exception)
            {
            }

            XElement headerElement = xElement == null ? null : xElement.Element("header");
           // The layout is a ';'-separated list of "x,y" pairs. The trailing ';' adds an empty
           // last entry that is never read. At least five pairs are needed, or elements[4] throws
           // IndexOutOfRangeException.
           var layout = headerElement == null ? @"421,565;421,547;421,529;722,547;722,529;" : headerElement.Value;
            
            XElement footerElement = xElement == null ? null : xElement.Element("footer");
           // Only the first footer pair is used, for the print stamp.
           var footerLayout = footerElement == null ? "100,10;" : footerElement.Value;
            var elements = layout.Split(';');

            // All header strings are drawn inside one text block. Each SetFontAndSize applies to
            // the ShowTextAligned calls that follow it until the next change.
            writer.DirectContent.BeginText();

            writer.DirectContent.SetFontAndSize(mainFont.BaseFont, 14);

            var positions = elements[0].Split(',');
            writer.DirectContent.ShowTextAligned(Element.ALIGN_CENTER, sortitionInfo.Sortition.Event.Name, float.Parse(positions[0]), float.Parse(positions[1]), 0);

            positions = elements[1].Split(',');
            // DateFrom must have a value; reading .Value on an empty nullable throws
            // InvalidOperationException.
            writer.DirectContent.ShowTextAligned(Element.ALIGN_CENTER, sortitionInfo.Sortition.Event.DateFrom.Value.ToLongDateString(), float.Parse(positions[0]), float.Parse(positions[1]), 0);

            positions = elements[2].Split(',');
            writer.DirectContent.ShowTextAligned(Element.ALIGN_CENTER, sortitionInfo.LongDescription, float.Parse(positions[0]), float.Parse(positions[1]), 0);

            writer.DirectContent.SetFontAndSize(mainFont.BaseFont, 24);

            positions = elements[3].Split(',');
            writer.DirectContent.ShowTextAligned(Element.ALIGN_CENTER, sortitionInfo.Sortition.WeightCategory.Caption, float.Parse(positions[0]), float.Parse(positions[1]), 0);

            writer.DirectContent.SetFontAndSize(mainFont.BaseFont, 10);

            positions = elements[4].Split(',');
            // Picks one of three word forms by count: 1 gives the first, under 5 the second, and 5
            // or more the third. For example, 3 gives the second form, 7 the third, and 0 the
            // second.
            writer.DirectContent.ShowTextAligned(Element.ALIGN_CENTER, string.Format("({0} {1})", sortitionInfo.LoggedInUsers.Count, sortitionInfo.LoggedInUsers.Count == 1 ? "závodník" : sortitionInfo.LoggedInUsers.Count < 5 ? "závodníci" : "závodníků"), float.Parse(positions[0]), float.Parse(positions[1]), 0);


            writer.DirectContent.SetFontAndSize(itemFont.BaseFont, 10);

            elements = footerLayout.Split(';');
            positions = elements[0].Split(',');
            // Stamps the current local time and the machine name at the footer position.
            writer.DirectContent.ShowTextAligned(Element.ALIGN_LEFT, string.Format("Vytištěno: {0} {1}", DateTime.Now.ToString(), Environment.MachineName), float.Parse(positions[0]), float.Parse(positions[1]), 0);
            writer.DirectContent.EndText();

            // Reads the header image from an embedded application resource. When no stream is
            // returned, the page is left without the image.
            var resource = Application.GetResourceStream(new Uri("pack://application:,,,/VelneTra;component/Images/losovani-header.jpg"));
            if (resource == null)
                return;

            var image = Image.GetInstance(resource.Stream);

            image.ScalePercent(94);
            image.Alignment = iTextSharp.text.Image.ALIGN_CENTER;
            image.SetAbsolutePosition(10, 10);
            // DirectContentUnder draws below the text and the table, so the image acts as a page
            // background. It is scaled to 94% and its lower-left corner is placed at (10,10).
            writer.DirectContentUnder.AddImage(image);
        }


        private float[] calculateColumnWidths(int tableColumns)
        {
            
            // The fight, totals and PL columns share 80 units equally; the name column is fixed at
            // 20. The minimum of 3 columns keeps the divisor at 2 or more.
            const float totalWidth = 80;
            var itemWidth = totalWidth/(tableColumns - 1);
            var columnWidths = Enumerable.Repeat(itemWidth, tableColumns).ToArray();
            columnWidths[0] = 20;
            return columnWidths;
        }

        private IDictionary<int, RoundRobinReportRow> LoadRoundRobinData(AbstractSortition sortition)
        {
            // Keyed by racer id, so a racer listed twice in Racers gets only one row.
            var data = new Dictionary<int, RoundRobinReportRow>();

            // The fallback covers a sortition with no racers, exactly one logged-in user and a
            // single null round. That user gets a row with no fights, so the grid still shows one
            // name.
            if (sortition.Racers.Count == 0 && sortitionInfo.LoggedInUsers.Count == 1 && sortition.Rounds.Count == 1 && sortition.Rounds[0] == null )
            {

                var onlyRacer = sortitionInfo.LoggedInUsers[0];
                if (!data.ContainsKey(onlyRacer.Id))
                {
                    var rr = new RoundRobinReportRow();
                    rr.Racer = onlyRacer;
                    data.Add(onlyRacer.Id, rr);
                }
            }

            foreach (var racer in sortition.Racers)
            {
                if (!data.ContainsKey(racer.Id))
                {
                    var rr = new RoundRobinReportRow();
                    rr.Racer = racer;
                    data.Add(racer.Id, rr);
                }
                // 1-based to match the fight numbers in the grid header.
                var fightIndex = 1;
                foreach (var fight in sortition.Fights)
                {
                    // A win adds one result point and the winner's points to the totals, and
                    // records the fight as finished.
                    if (fight.FightResult != null && fight.FightResult.Winner != null && fight.FightResult.Winner.Id == racer.Id)
                    {
                        // Winner.Id equals racer.Id in this branch, so the data lookup below hits
                        // the row created above.
                        var fr = new FightResult(true) { Points = fight.FightResult.WinnerPoints, ResultPoints = 1 };
                        data[fight.FightResult.Winner.Id].ResultPoints += 1;
                        data[fight.FightResult.Winner.Id].Points += fight.FightResult.WinnerPoints;
                        data[fight.FightResult.Winner.Id].Fights.Add(fightIndex, fr);
                    }
                    else if (fight.FightResult != null && fight.FightResult.Loser != null && fight.FightResult.Loser.Id == racer.Id)
                    {
                        var fr = new FightResult(true) { Points = fight.FightResult.LoserPoints, ResultPoints = 0 };
                        data[fight.FightResult.Loser.Id].Points += fight.FightResult.LoserPoints;
                        data[fight.FightResult.Loser.Id].Fights.Add(fightIndex, fr);
                    }
                    else if ((fight.Racer1.Id == racer.Id || fight.Racer2.Id == racer.Id) && (fight.FightResult == null || fight.FightResult.Winner == null))
                    {
                        var fr = new FightResult(false);
                        data[racer.Id].Fights.Add(fightIndex, fr);
                    }

                    // Advances for every fight, including those without this racer, so keys stay
                    // aligned with the header columns.
                    fightIndex++;
                }
            }
            return data;
        }

        /// <summary>
        /// Metoda vrátí tabulku na 1 sloupec s rowspan podle počtu hodnot
        /// </summary>
        /// <param name="values">- cell informations</param>
        /// <param name="horizontalAlignment">global horizontal alignment - possible override</param>
        /// <param name="verticalAlignment">global vertical alignment - possible override</param>
        /// <param name="border">global border - possible override</param>
        /// <returns></returns>
        private PdfPTable CreateRowspanTable(IList<TableCellInfo> values, int? horizontalAlignment, int? verticalAlignment, int? border)
        {
            // Stacks one cell per value vertically in a single-column table. Two values give the
            // upper and lower halves used by the two-line cells; one value gives a single cell.
            PdfPTable t = new PdfPTable(1);

            foreach (var value in values)
            {
                PdfPCell cell;
                // When a value has no font of its own, the cell falls back to the body font.
                if (value.Font != null)
                    cell = new PdfPCell(new Phrase(value.Content, value.Font));
                else
                    cell = new PdfPCell(new Phrase(value.Content, PdfFontFactory.LoadFontBody()));

                // Each nullable setting is applied only when set; otherwise the PdfPCell keeps its
                // default border, alignment and background.
                if (value.Border != null)
                    cell.Border = value.Border.Value;

                if (value.HorizontalAlignment != null)
                    cell.HorizontalAlignment = value.HorizontalAlignment.Value;

                if (value.VerticalAlignment != null)
                    cell.VerticalAlignment = value.VerticalAlignment.Value;

                if (value.BackgroundColor != null)
                    cell.BackgroundColor = value.BackgroundColor;

                t.AddCell(cell);
            }
            return t;
        }
    }
}
