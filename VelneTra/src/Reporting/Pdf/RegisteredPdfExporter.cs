/*
 * Builds a PDF list of the users registered for an event: a fixed heading row, then one row per
 * user with name, birth year, weight, club, age category and weight category. The four-argument
 * Export either starts a new A4 document, stream and writer, or adds a page to ones the caller
 * passes by reference, so several exports can share one file. It never closes them. Each time a
 * page ends, a page event draws the event name, start date, a print stamp and a background image
 * at absolute positions, taken from print.xml or from built-in defaults. The parameterless Export
 * writes nothing.
 */
using iTextSharp.text;
using iTextSharp.text.pdf;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Xml.Linq;
using VelneTra.Reporting.Dto;
using System.Windows;
using VelneTra.Localization;
using log4net;
using EvidenceTranserObjects;


namespace VelneTra.Reporting.Pdf
{
    class RegisteredPdfExporter
    {
        /// <summary>
        /// Supplies the event name and start date printed in every page header.
        /// </summary>
        private readonly EventDto eventDto;

        /// <summary>
        /// Output folder; when the constructor receives null or empty, it falls back to the
        /// EXPORT_PATH setting.
        /// </summary>
        private readonly string path;

        /// <summary>
        /// Holds the users to print, in list order; the constructor replaces the initial empty list
        /// with its argument.
        /// </summary>
        private readonly IList<UserDto> Users = new List<UserDto>();

        public RegisteredPdfExporter(string path, IList<UserDto> users, EventDto eventdto)
        {
            this.path = string.IsNullOrEmpty(path) ? Properties.Settings.Default.EXPORT_PATH : path;
            this.Users = users;
            this.eventDto = eventdto;
        }
        /// <summary>
        /// Always returns a failed result with an empty message and path, without creating a file.
        /// </summary>
        public ReportResult Export()
        {
            return new ReportResult(false, string.Empty, string.Empty);
        }

        /// <summary>
        /// Creates each shared object only when its reference is null: the stream, the document
        /// (opened only when created here) and the writer. Only a writer created here gets the
        /// header page event. For example, a first call with all three null creates
        /// "&lt;name&gt;.pdf" in the output folder. A second call, given the returned document and
        /// the same stream and writer, just adds a page and a table to that file.
        /// </summary>
        public Document Export(string name, Document doc, ref FileStream outputStream, ref PdfWriter pdfWriter)
        {
            string reportPath = string.Empty;
            try
            {
                reportPath = Path.Combine(this.path, name + ".pdf");
                if (outputStream == null)
                    outputStream = new FileStream(reportPath, FileMode.Create);
                bool newDocument = false;
                if (doc == null)
                {
                    doc = new Document(PageSize.A4);
                    newDocument = true;
                }
                // Applies the margins on every call, including to documents passed in; the
                // 100-point top margin leaves room for the header that the page event draws.
                doc.SetMargins(10f, 10f, 100, 10f);
                if (pdfWriter == null)
                {
                    // Binds the writer to the document before it is opened, as iText needs, or the
                    // content would not reach the stream.
                    pdfWriter = PdfWriter.GetInstance(doc, outputStream);
                    pdfWriter.PageEvent = new HeaderPageEvent(this);
                }
                // Opens only a document created here; a document passed in must already be open.
                if (newDocument)
                    doc.Open();
                // Starts each export's table on a new page; iText ignores a new page while the
                // current one is still empty, so a fresh document gets no blank first page.
                doc.NewPage();
                this.Export(doc, pdfWriter);
                return doc;
            }
            catch (IOException exception)
            {
                MessageBox.Show(
                    string.Format(AppLocalizationManager.GetString("PrintedFileAlreadyOpen"), reportPath),
                    AppLocalizationManager.GetString("Error"));
                return null;
            }
        }

        private void Export(Document doc, PdfWriter writer)
        {
            // The table flows below the top margin; HeaderPageEvent draws the header and image at
            // absolute positions as each page ends.
            this.PrintTable(doc);
        }

        /// <summary>
        /// Prints the header, print stamp and image on every page, so a list that runs over
        /// several pages has them on each.
        /// </summary>
        private class HeaderPageEvent : PdfPageEventHelper
        {
            private readonly RegisteredPdfExporter exporter;

            public HeaderPageEvent(RegisteredPdfExporter exporter)
            {
                this.exporter = exporter;
            }

            /// <summary>
            /// Runs as each page is finished, including the last one when the document closes, so
            /// the header is drawn on top of that page's finished content.
            /// </summary>
            public override void OnEndPage(PdfWriter writer, Document document)
            {
                exporter.PrintHeader(document, writer);
            }
        }

        /// <summary>
        /// Lays out a full-width six-column table with 15 points of space above it and none after.
        /// Every cell wraps a nested one-cell table built by CreateRowspanTable. The table sets no
        /// repeating header rows, so the column headings appear once, at the start.
        /// </summary>
        private void PrintTable(Document doc)
        {
            int numColumns = 6;
            // Relative widths summing to 100, so the club column gets 25% and the weight column
            // 7%; the array length must equal numColumns, because iText's SetWidths rejects a
            // mismatch.
            float[] columnWidths = { 20f, 8f, 7f, 25f, 20f, 20f };
            PdfPTable table = new PdfPTable(numColumns);
            table.SetWidths(columnWidths);        //due to the number columns         
            table.WidthPercentage = 100f;
            table.SpacingAfter = 0;
            table.SpacingBefore = 15;

            // Defines the six heading labels in the same column order as the body cells colA to
            // colF, all in the second header font with no inner border.
            var content1 = new TableCellInfo()
            {
                Content = "Jméno",
                HorizontalAlignment = Element.ALIGN_CENTER,
                VerticalAlignment = Element.ALIGN_MIDDLE,
                Border = Rectangle.NO_BORDER,
                Font = PdfFontFactory.LoadFontHeader2()
            };
            var content2 = new TableCellInfo()
            {
                Content = "Rok",
                HorizontalAlignment = Element.ALIGN_CENTER,
                VerticalAlignment = Element.ALIGN_MIDDLE,
                Border = Rectangle.NO_BORDER,
                Font = PdfFontFactory.LoadFontHeader2()
            };
            var content3 = new TableCellInfo()
            {
                Content = "Váha",
                HorizontalAlignment = Element.ALIGN_CENTER,
                VerticalAlignment = Element.ALIGN_MIDDLE,
                Border = Rectangle.NO_BORDER,
                Font = PdfFontFactory.LoadFontHeader2()
            };
            var content4 = new TableCellInfo()
            {
                Content = "Klub",
                HorizontalAlignment = Element.ALIGN_CENTER,
                VerticalAlignment = Element.ALIGN_MIDDLE,
                Border = Rectangle.NO_BORDER,
                Font = PdfFontFactory.LoadFontHeader2()
            };
            var content5 = new TableCellInfo()
            {
                Content = "Věková kategorie",
                HorizontalAlignment = Element.ALIGN_CENTER,
                VerticalAlignment = Element.ALIGN_MIDDLE,
                Border = Rectangle.NO_BORDER,
                Font = PdfFontFactory.LoadFontHeader2()
            };
            var content6 = new TableCellInfo()
            {
                Content = "Váhová kategorie",
                HorizontalAlignment = Element.ALIGN_CENTER,
                VerticalAlignment = Element.ALIGN_MIDDLE,
                Border = Rectangle.NO_BORDER,
                Font = PdfFontFactory.LoadFontHeader2()
            };
            PdfPCell cell =
            new PdfPCell(this.CreateRowspanTable(new List<TableCellInfo>() { content1 }, Element.ALIGN_CENTER, Element.ALIGN_MIDDLE, Rectangle.LEFT_BORDER));
            table.AddCell(cell);
            PdfPCell cell1 =
            new PdfPCell(this.CreateRowspanTable(new List<TableCellInfo>() { content2 }, Element.ALIGN_CENTER, Element.ALIGN_MIDDLE, Rectangle.LEFT_BORDER));
            table.AddCell(cell1);
            PdfPCell cell2 =
            new PdfPCell(this.CreateRowspanTable(new List<TableCellInfo>() { content3 }, Element.ALIGN_CENTER, Element.ALIGN_MIDDLE, Rectangle.LEFT_BORDER));
            table.AddCell(cell2);
            PdfPCell cell3 =
            new PdfPCell(this.CreateRowspanTable(new List<TableCellInfo>() { content4 }, Element.ALIGN_CENTER, Element.ALIGN_MIDDLE, Rectangle.LEFT_BORDER));
            table.AddCell(cell3);
            PdfPCell cell4 =
            new PdfPCell(this.CreateRowspanTable(new List<TableCellInfo>() { content5 }, Element.ALIGN_CENTER, Element.ALIGN_MIDDLE, Rectangle.LEFT_BORDER));
            table.AddCell(cell4);
            PdfPCell cell5 =
            new PdfPCell(this.CreateRowspanTable(new List<TableCellInfo>() { content6 }, Element.ALIGN_CENTER, Element.ALIGN_MIDDLE, Rectangle.LEFT_BORDER));
            table.AddCell(cell5);
            // Ends the heading row; all six cells are already added, so CompleteRow pads nothing
            // here.
            table.CompleteRow();


            // Adds one body row per user, in list order; with no users, only the heading row is
            // printed.
            foreach (var user in this.Users)
            {
                var colA = new TableCellInfo()
                {
                    Content = user.LastName + " " + user.FirstName,
                    HorizontalAlignment = Element.ALIGN_LEFT,
                    VerticalAlignment = Element.ALIGN_MIDDLE,
                    Border = Rectangle.NO_BORDER,
                    Font = PdfFontFactory.LoadFontBody()
                };
                // Shows only the four-digit birth year, or an empty cell when DateOfBirth is null.
                var colB = new TableCellInfo()
                {
                    Content = user.DateOfBirth != null ? user.DateOfBirth.Value.ToString("yyyy") : "",
                    HorizontalAlignment = Element.ALIGN_LEFT,
                    VerticalAlignment = Element.ALIGN_MIDDLE,
                    Border = Rectangle.NO_BORDER,
                    Font = PdfFontFactory.LoadFontBody()
                };
                var colC = new TableCellInfo()
                {
                    Content = user.Weight.ToString(),
                    HorizontalAlignment = Element.ALIGN_LEFT,
                    VerticalAlignment = Element.ALIGN_MIDDLE,
                    Border = Rectangle.NO_BORDER,
                    Font = PdfFontFactory.LoadFontBody()
                };
                var colD = new TableCellInfo()
                {
                    Content = user.Club,
                    HorizontalAlignment = Element.ALIGN_LEFT,
                    VerticalAlignment = Element.ALIGN_MIDDLE,
                    Border = Rectangle.NO_BORDER,
                    Font = PdfFontFactory.LoadFontBody()
                };
                var colE = new TableCellInfo()
                {
                    Content = user.EventAgeCategory,
                    HorizontalAlignment = Element.ALIGN_LEFT,
                    VerticalAlignment = Element.ALIGN_MIDDLE,
                    Border = Rectangle.NO_BORDER,
                    Font = PdfFontFactory.LoadFontBody()
                };
                var colF = new TableCellInfo()
                {
                    Content = user.EventWeightCategory,
                    HorizontalAlignment = Element.ALIGN_LEFT,
                    VerticalAlignment = Element.ALIGN_MIDDLE,
                    Border = Rectangle.NO_BORDER,
                    Font = PdfFontFactory.LoadFontBody()
                };

                // Reuses the heading row's cell variables for each body row.
                cell =
                new PdfPCell(this.CreateRowspanTable(new List<TableCellInfo>() { colA }, Element.ALIGN_CENTER, Element.ALIGN_MIDDLE, 0));
                table.AddCell(cell);
                cell1 =
                new PdfPCell(this.CreateRowspanTable(new List<TableCellInfo>() { colB }, Element.ALIGN_CENTER, Element.ALIGN_MIDDLE, 0));
                table.AddCell(cell1);
                cell2 =
                new PdfPCell(this.CreateRowspanTable(new List<TableCellInfo>() { colC }, Element.ALIGN_CENTER, Element.ALIGN_MIDDLE, 0));
                table.AddCell(cell2);
                cell3 =
                new PdfPCell(this.CreateRowspanTable(new List<TableCellInfo>() { colD }, Element.ALIGN_CENTER, Element.ALIGN_MIDDLE, 0));
                table.AddCell(cell3);
                cell4 =
                new PdfPCell(this.CreateRowspanTable(new List<TableCellInfo>() { colE }, Element.ALIGN_CENTER, Element.ALIGN_MIDDLE, 0));
                table.AddCell(cell4);
                cell5 =
                new PdfPCell(this.CreateRowspanTable(new List<TableCellInfo>() { colF }, Element.ALIGN_CENTER, Element.ALIGN_MIDDLE, 0));
                table.AddCell(cell5);
                table.CompleteRow();
            }
            doc.Add(table);
        }

        /// <summary>
        /// Builds a one-column table with one cell per value, in list order. Each cell uses the
        /// value's font, or the body font when none is set. Border, alignments and background are
        /// applied only when the TableCellInfo sets them.
        /// </summary>
        private PdfPTable CreateRowspanTable(IList<TableCellInfo> values, Int32? horizontalAlignment, Int32? verticalAlignment, Int32? border)
        {
            var result = new PdfPTable(1);
            foreach (var val in values)
            {
                PdfPCell cell;
                if (val.Font != null)
                {
                    cell = new PdfPCell(new Phrase(val.Content, val.Font));
                }
                else
                {
                    cell = new PdfPCell(new Phrase(val.Content, PdfFontFactory.LoadFontBody()));
                }
                if (val.Border != null)
                {
                    cell.Border = val.Border.Value;
                }
                if (val.HorizontalAlignment != null)
                {
                    cell.HorizontalAlignment = val.HorizontalAlignment.Value;
                }
                if (val.VerticalAlignment != null)
                {
                    cell.VerticalAlignment = val.VerticalAlignment.Value;
                }

                if (val.BackgroundColor != null)
                {
                    cell.BackgroundColor = val.BackgroundColor;
                }
                result.AddCell(cell);
            }
            return result;
        }

        /// <summary>
        /// Draws the per-page header from layout strings of semicolon-separated "x,y" pairs. Only
        /// the first two header pairs (event name, start date) and the first footer pair (print
        /// stamp) are read. With the defaults, the name is centered at (421,805) and the date at
        /// (421,787).
        /// </summary>
        private void PrintHeader(Document doc, PdfWriter writer)
        {
            var fontHeader = PdfFontFactory.LoadFontHeaderBold();
            var fontBody = PdfFontFactory.LoadFontBody();

            XElement root = null;
            try
            {
                // Loads the layout from print.xml, resolved against the current directory; any
                // load failure is swallowed and the defaults below are used.
                root = XElement.Load("print.xml");
            }
            catch { }
            var hdrEl = root == null ? null : root.Element("header");
            // Falls back per element, so a file without a header element still uses the default
            // header; a header value with fewer than two pairs makes hdr[1] throw.
            string header = hdrEl == null ? "421,805;421,787;421,759;722,747;722,729;" : hdrEl.Value;
            var foEl = root == null ? null : root.Element("footer");
            string footer = foEl == null ? "100,10;" : foEl.Value;

            var hdr = header.Split(';');

            // Wraps all text operations in a single BeginText and EndText block; the image is
            // added after the block closes.
            writer.DirectContent.BeginText();
            writer.DirectContent.SetFontAndSize(fontHeader.BaseFont, 14);
            var parts = hdr[0].Split(',');
            {
                writer.DirectContent.ShowTextAligned(1, this.eventDto.Name,
                    float.Parse(parts[0]), float.Parse(parts[1]), 0);
            } 
            
            parts = hdr[1].Split(',');
            {
                // Requires the event to have a start date, because a null DateFrom makes Value
                // throw.
                writer.DirectContent.ShowTextAligned(1, this.eventDto.DateFrom.Value.ToLongDateString(),
                    float.Parse(parts[0]), float.Parse(parts[1]), 0);
            }

            writer.DirectContent.SetFontAndSize(fontBody.BaseFont, 10);

            var footers = footer.Split(';');
            parts = footers[0].Split(',');
            {
                // Stamps the local print time and machine name, left-aligned at the first footer
                // pair; by default that is (100,10), near the bottom edge.
                writer.DirectContent.ShowTextAligned(Element.ALIGN_LEFT, string.Format("Vytištěno: {0} {1}", DateTime.Now.ToString(),
                    Environment.MachineName), float.Parse(parts[0]), float.Parse(parts[1]), 0);
            }

            writer.DirectContent.EndText();

            // -- image
            var what = System.Windows.Application.GetResourceStream(
                new Uri(@"pack://application:,,,/VelneTra;component/Images/losovani-header.jpg"));
            // Adds the image only when the application resource returns a stream.
            if (what != null)
            {
                iTextSharp.text.Image img =
                    iTextSharp.text.Image.GetInstance(what.Stream);
                // Scales the image to 94% and pins it at (10,250) on DirectContentUnder, so it
                // sits beneath the page's text and table.
                img.ScalePercent(94f);
                img.Alignment = iTextSharp.text.Image.UNDERLYING;
                img.SetAbsolutePosition(10,250);
                writer.DirectContentUnder.AddImage(img);                
            }
        }
    }
}
