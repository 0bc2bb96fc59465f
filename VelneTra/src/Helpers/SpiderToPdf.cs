/*
 * Draws a single-elimination draw onto an A4 landscape PDF page with iTextSharp. The page has a
 * header (event name, date, description, weight category and competitor count), a footer with
 * print time and machine name, fighter names at fixed coordinates, and a bracket background image
 * drawn underneath. The three public entry points differ in who owns the document: one creates the
 * file, writer and document and closes them, and two draw a new page onto a caller's document and
 * writer. Coordinates are "x,y;x,y;..." strings read from optional elements of print.xml in the
 * working directory, with hard-coded defaults when the file or an element is missing. A private
 * dispatcher picks Print4/8/16/32/64 from the suffix of SortitionTypeCode, and the background
 * image is chosen by the same suffixes. All text drawing runs between BeginText and EndText, which
 * the public methods wrap around the dispatcher.
 */
using System;
using System.Linq;
using System.Text;
using EvidenceTranserObjects;
using System.Drawing;
using iTextSharp.text;
using iTextSharp.text.pdf;
using System.IO;
using Sortition;
using Sortition.Implementation.SingleElimination;
using System.Windows.Forms;
using VelneTra.Dto;
using System.Xml.Linq;
using System.Windows;
using VelneTra.Reporting.Dto;
using System.Windows.Resources;
using VelneTra.Localization;

namespace VelneTra.Helpers
{
    public class SpiderToPdf
    {
        protected iTextSharp.text.Document document;
        protected PdfWriter writer;
        protected PdfContentByte directContent;        
        protected BaseFont baseFont;

        /// <summary>
        /// Opens a folder picker preselected to the saved EXPORT_PATH. If the user confirms, the
        /// chosen folder replaces the setting and is saved; on cancel the saved path is used
        /// unchanged. The PDF is then produced by PrintSpider(info, path).
        /// </summary>
        public static string PrintSpider(SortitionInfo info)
        {
            var exportPath = Properties.Settings.Default.EXPORT_PATH;
            using (var dialog = new FolderBrowserDialog())
            {
                dialog.SelectedPath = exportPath;
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    // exportPath takes the chosen folder before the settings are touched, so a
                    // failure while saving settings is swallowed and the print still goes to the
                    // folder the user picked.
                    try
                    {
                        exportPath = dialog.SelectedPath;
                        Properties.Settings.Default.EXPORT_PATH = exportPath;
                        Properties.Settings.Default.Save();
                    }
                    catch
                    {
                        // ignored
                    }
                }
            }

            // Only the text of the ReportResult reaches the caller: either the success message
            // with the PDF path or the exception message.
            return PrintSpider(info, exportPath).Message;
        }

        /// <summary>
        /// Tisk pavouka do PDF na existujici plochu document.
        /// </summary>
        public static ReportResult PrintSpider(SortitionInfo info, string path, string name, iTextSharp.text.Document document, ref FileStream outputStream, ref PdfWriter writer)
        {
            // Adds one page to a document and writer the caller already set up. The document is
            // neither opened nor closed here, and writer.DirectContent is used at once, so the
            // writer must already be bound to an open document. The caller finishes and closes the
            // file.
            try
            {
                string exportPath = path;

                // pdfPath only appears in the returned result; no file is created in this method.
                string pdfPath = Path.Combine(exportPath, name + ".pdf");

                // Cp1250 is the Central European Windows code page, so names with Czech diacritics
                // can be shown in the standard Times fonts.
                var objBaseFont = iTextSharp.text.pdf.BaseFont.CreateFont("Times-Roman", "Cp1250", iTextSharp.text.pdf.BaseFont.EMBEDDED);
                var objBaseFontBold = iTextSharp.text.pdf.BaseFont.CreateFont("Times-Bold", "Cp1250", iTextSharp.text.pdf.BaseFont.EMBEDDED);

                if (document == null)
                    document = new iTextSharp.text.Document(iTextSharp.text.PageSize.A4.Rotate());

                document.NewPage();

                PdfContentByte cb = writer.DirectContent;
                // Every SetFontAndSize and ShowTextAligned below, including those in the
                // dispatcher, must run between this BeginText and the EndText after the dispatcher
                // call.
                cb.BeginText();
                XElement result = null;
                // A missing or unreadable print.xml leaves result null. Every later lookup uses ?.
                // and falls back to the built-in coordinate string, so the page still prints with
                // the default layout.
                try
                {
                    result = XElement.Load("print.xml");
                }
                catch
                {
                    // ignored
                }

                XElement element = result?.Element("header");
                // The header string holds at least five "x,y" pairs: event name, event date, long
                // description, weight category and competitor count, in that order. The trailing
                // ';' adds an empty sixth entry that is never read. A custom header with fewer
                // than five pairs makes xyArray[4] throw, and the method returns a failed result.
                string val = element != null ? element.Value : "421,565;421,547;421,529;722,547;722,529;";
                XElement footerElement = result?.Element("footer");
                // Only the first pair of the footer is used, for the "printed" line at the bottom
                // left.
                string footer = footerElement != null ? footerElement.Value : "100,10;";

                string[] xyArray = val.Split(';');
                cb.SetFontAndSize(objBaseFontBold, 14);
                string[] xy = xyArray[0].Split(',');
                // When there is no event the text is skipped, but the coordinate slot is still
                // consumed, so the later header items keep their own positions.
                if (info.Sortition.Event != null)
                    cb.ShowTextAligned(PdfContentByte.ALIGN_CENTER, info.Sortition.Event.Name, float.Parse(xy[0]), float.Parse(xy[1]), 0);
                xy = xyArray[1].Split(',');
                // When an event is present, DateFrom must have a value. Otherwise .Value throws
                // and the generic catch returns a failed result carrying the exception message.
                if (info.Sortition.Event != null)
                    cb.ShowTextAligned(PdfContentByte.ALIGN_CENTER, info.Sortition.Event.DateFrom.Value.ToLongDateString(), float.Parse(xy[0]), float.Parse(xy[1]), 0);
                xy = xyArray[2].Split(',');
                cb.ShowTextAligned(PdfContentByte.ALIGN_CENTER, info.LongDescription, float.Parse(xy[0]), float.Parse(xy[1]), 0);
                cb.SetFontAndSize(objBaseFontBold, 24);
                xy = xyArray[3].Split(',');
                if (info.Sortition.WeightCategory != null)
                    cb.ShowTextAligned(PdfContentByte.ALIGN_CENTER, info.Sortition.WeightCategory.Caption, float.Parse(xy[0]), float.Parse(xy[1]), 0);
                cb.SetFontAndSize(objBaseFontBold, 10);
                xy = xyArray[4].Split(',');
                // Picks one of three noun forms from the count: exactly 1, below 5, otherwise. So
                // 3 gives "(3 závodníci)" and 12 gives "(12 závodníků)"; 0 also falls into the
                // below-5 branch.
                cb.ShowTextAligned(PdfContentByte.ALIGN_CENTER, string.Format("({0} {1})", info.LoggedInUsers.Count, info.LoggedInUsers.Count == 1 ? "závodník" : info.LoggedInUsers.Count < 5 ? "závodníci" : "závodníků"), float.Parse(xy[0]), float.Parse(xy[1]), 0);
                cb.SetFontAndSize(objBaseFont, 10);
                xyArray = footer.Split(';');
                xy = xyArray[0].Split(',');
                // DateTime.Now.ToString() follows the current culture's date and time format.
                cb.ShowTextAligned(PdfContentByte.ALIGN_LEFT, string.Format("Vytištěno: {0} {1}", DateTime.Now.ToString(), Environment.MachineName), float.Parse(xy[0]), float.Parse(xy[1]), 0);

                // Each PrintN sets its own font size and reads its own coordinate element from the
                // same XML, which may be null. The header's 10-point regular font is therefore
                // replaced there.
                PrintSpider(info.Sortition, document, writer, objBaseFont, result);

                cb.EndText();

                // The image goes onto DirectContentUnder, so it lies beneath all the text even
                // though it is added last. It is scaled to 23 percent and anchored at (10,10). A
                // type code matching none of the known suffixes gives null and a page without a
                // background.
                StreamResourceInfo streamResourceInfo = GetStreamResourceInfo(info.Sortition);
                if (streamResourceInfo != null)
                {
                    iTextSharp.text.Image imgJpg = iTextSharp.text.Image.GetInstance(streamResourceInfo.Stream);
                    imgJpg.ScalePercent(23f);
                    imgJpg.Alignment = iTextSharp.text.Image.UNDERLYING;
                    imgJpg.SetAbsolutePosition(10, 10);
                    writer.DirectContentUnder.AddImage(imgJpg);
                }
                return new ReportResult(true, "Bylo vytvořeno pdf: " + pdfPath, pdfPath);
            }
            catch (IOException ex)
            {
                // An IOException shows a localized message box formatted with the file name, then
                // returns a failure with an empty path.
                var message = string.Format(AppLocalizationManager.GetString("PrintedFileAlreadyOpen"), name);
                System.Windows.MessageBox.Show(message);
                return new ReportResult(false, ex.Message, string.Empty);
            }
            catch (Exception ex)
            {
                return new ReportResult(false, ex.Message, string.Empty);
            }
        }

        /// <summary>
        /// Tisk pavouka do PDF.
        /// </summary>
        public static ReportResult PrintSpider(SortitionInfo info, string path)
        {
            // Self-contained variant: creates the file, writer and document, draws the single page
            // and closes the document before returning.
            try
            {
                string exportPath = path;
                // The file name is the event name (empty when there is no event), then "_", then
                // LongDescription, with every ':' removed. Example: event "Cup" and description
                // "Kata 12:30" give "Cup_Kata 1230.pdf". FileMode.Create overwrites an existing
                // file of that name.
                string pdfPath = Path.Combine(exportPath, (((info.Sortition.Event == null ? string.Empty : info.Sortition.Event.Name) + "_" + info.LongDescription).Replace(":", "")) + ".pdf");
                System.IO.FileStream outputStream = new FileStream(pdfPath, FileMode.Create);
                iTextSharp.text.Document document = new iTextSharp.text.Document(iTextSharp.text.PageSize.A4.Rotate());
                // GetInstance binds the writer to the document and the stream. This has to happen
                // before document.Open() so the writer receives the opened document's content.
                PdfWriter writer = PdfWriter.GetInstance(document, outputStream);

                BaseFont objBaseFont = BaseFont.CreateFont("Times-Roman", "Cp1250", BaseFont.EMBEDDED);
                BaseFont objBaseFontBold = BaseFont.CreateFont("Times-Bold", "Cp1250", BaseFont.EMBEDDED);

                // The document must be open before NewPage and before writer.DirectContent is
                // written to.
                document.Open();
                document.NewPage();

                PdfContentByte cb = writer.DirectContent;
                cb.BeginText();
                XElement result = null;
                try
                {
                    result = XElement.Load("print.xml");
                }
                catch
                {
                    // ignored
                }

                XElement element = result?.Element("header");
                string val = element != null ? element.Value : "421,565;421,547;421,529;722,547;722,529;";
                XElement footerElement = result?.Element("footer");
                string footer = footerElement != null ? footerElement.Value : "100,10;";

                string[] xyArray = val.Split(';');
                cb.SetFontAndSize(objBaseFontBold, 14);
                string[] xy = xyArray[0].Split(',');
                if (info.Sortition.Event != null)
                    cb.ShowTextAligned(PdfContentByte.ALIGN_CENTER, info.Sortition.Event.Name, float.Parse(xy[0]), float.Parse(xy[1]), 0);
                xy = xyArray[1].Split(',');
                if (info.Sortition.Event != null)
                    cb.ShowTextAligned(PdfContentByte.ALIGN_CENTER, info.Sortition.Event.DateFrom.Value.ToLongDateString(), float.Parse(xy[0]), float.Parse(xy[1]), 0);
                xy = xyArray[2].Split(',');
                cb.ShowTextAligned(PdfContentByte.ALIGN_CENTER, info.LongDescription, float.Parse(xy[0]), float.Parse(xy[1]), 0);
                cb.SetFontAndSize(objBaseFontBold, 24);
                xy = xyArray[3].Split(',');
                if (info.Sortition.WeightCategory != null)
                    cb.ShowTextAligned(PdfContentByte.ALIGN_CENTER, info.Sortition.WeightCategory.Caption, float.Parse(xy[0]), float.Parse(xy[1]), 0);
                cb.SetFontAndSize(objBaseFontBold, 10);
                xy = xyArray[4].Split(',');
                cb.ShowTextAligned(PdfContentByte.ALIGN_CENTER, string.Format("({0} {1})", info.LoggedInUsers.Count, info.LoggedInUsers.Count == 1 ? "závodník" : info.LoggedInUsers.Count < 5 ? "závodníci" : "závodníků"), float.Parse(xy[0]), float.Parse(xy[1]), 0);
                cb.SetFontAndSize(objBaseFont, 10);
                xyArray = footer.Split(';');
                xy = xyArray[0].Split(',');
                cb.ShowTextAligned(PdfContentByte.ALIGN_LEFT, string.Format("Vytištěno: {0} {1}", DateTime.Now.ToString(), Environment.MachineName), float.Parse(xy[0]), float.Parse(xy[1]), 0);

                PrintSpider(info.Sortition, document, writer, objBaseFont, result);

                cb.EndText();

                StreamResourceInfo streamResourceInfo = GetStreamResourceInfo(info.Sortition);
                if (streamResourceInfo != null)
                {
                    iTextSharp.text.Image imgJpg = iTextSharp.text.Image.GetInstance(streamResourceInfo.Stream);
                    
                    imgJpg.ScalePercent(23f);
                    imgJpg.Alignment = iTextSharp.text.Image.UNDERLYING;
                    imgJpg.SetAbsolutePosition(10, 10);
                    writer.DirectContentUnder.AddImage(imgJpg);
                }

                // Close finishes the PDF. Any exception thrown earlier jumps straight to the catch
                // below, which returns a failure whose path is null rather than empty.
                document.Close();
                return new ReportResult(true, "Bylo vytvořeno pdf: " + pdfPath, pdfPath);
            }
            catch (Exception ex)
            {
                return new ReportResult(false, ex.Message, null);
            }
        }

        /// <summary>
        /// The header texts come from info.Sortition, while the bracket, results and background
        /// image come from the separate sortition argument. The caller's document must already be
        /// open and bound to writer.
        /// </summary>
        public static void AppCombinedPageSpider(SortitionInfo info, ISortition sortition, iTextSharp.text.Document document, PdfWriter writer)
        {
            // Any exception is passed on to the caller, which owns the document and must decide
            // what to do with the half-drawn page.
            try
            {
                BaseFont objBaseFont = BaseFont.CreateFont("Times-Roman", "Cp1250", BaseFont.EMBEDDED);
                BaseFont objBaseFontBold = BaseFont.CreateFont("Times-Bold", "Cp1250", BaseFont.EMBEDDED);

                document.NewPage();

                PdfContentByte cb = writer.DirectContent;
                cb.BeginText();
                XElement result = null;
                try
                {
                    result = XElement.Load("print.xml");
                }
                catch
                {
                    // ignored
                }

                XElement element = result?.Element("header");
                // Same header layout as the other two entry points: five "x,y" pairs in the order
                // event name, date, description, weight category, count.
                string val = element != null ? element.Value : "421,565;421,547;421,529;722,547;722,529;";
                XElement footerElement = result?.Element("footer");
                string footer = footerElement != null ? footerElement.Value : "100,10;";

                string[] xyArray = val.Split(';');
                cb.SetFontAndSize(objBaseFontBold, 14);
                string[] xy = xyArray[0].Split(',');
                if (info.Sortition.Event != null)
                    cb.ShowTextAligned(PdfContentByte.ALIGN_CENTER, info.Sortition.Event.Name, float.Parse(xy[0]), float.Parse(xy[1]), 0);
                xy = xyArray[1].Split(',');
                if (info.Sortition.Event != null)
                    cb.ShowTextAligned(PdfContentByte.ALIGN_CENTER, info.Sortition.Event.DateFrom.Value.ToLongDateString(), float.Parse(xy[0]), float.Parse(xy[1]), 0);
                xy = xyArray[2].Split(',');
                cb.ShowTextAligned(PdfContentByte.ALIGN_CENTER, info.LongDescription, float.Parse(xy[0]), float.Parse(xy[1]), 0);
                cb.SetFontAndSize(objBaseFontBold, 24);
                xy = xyArray[3].Split(',');
                if (info.Sortition.WeightCategory != null)
                    cb.ShowTextAligned(PdfContentByte.ALIGN_CENTER, info.Sortition.WeightCategory.Caption, float.Parse(xy[0]), float.Parse(xy[1]), 0);
                cb.SetFontAndSize(objBaseFontBold, 10);
                xy = xyArray[4].Split(',');
                // Unlike the other two entry points, the count here always uses the "závodníků"
                // form, whatever the number.
                cb.ShowTextAligned(PdfContentByte.ALIGN_CENTER, string.Format("({0} závodníků)", info.LoggedInUsers.Count), float.Parse(xy[0]), float.Parse(xy[1]), 0);
                cb.SetFontAndSize(objBaseFont, 10);
                xyArray = footer.Split(';');
                xy = xyArray[0].Split(',');
                cb.ShowTextAligned(PdfContentByte.ALIGN_LEFT, string.Format("Vytištěno: {0} {1}", DateTime.Now.ToString(), Environment.MachineName), float.Parse(xy[0]), float.Parse(xy[1]), 0);

                PrintSpider(sortition, document, writer, objBaseFont, result);

                cb.EndText();

                StreamResourceInfo streamResourceInfo = GetStreamResourceInfo(sortition);
                if (streamResourceInfo != null)
                {
                    iTextSharp.text.Image imgJpg = iTextSharp.text.Image.GetInstance(streamResourceInfo.Stream);
                    imgJpg.ScalePercent(23f);
                    imgJpg.Alignment = iTextSharp.text.Image.UNDERLYING;
                    imgJpg.SetAbsolutePosition(10, 10);
                    writer.DirectContentUnder.AddImage(imgJpg);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Maps the type code suffix to a bracket image among the application's WPF resources.
        /// Suffixes are tested in the order SIN04, SIN08, SIN16, SIN32, SIN64, and the first match
        /// wins. No match returns null, and callers then skip the background.
        /// </summary>
        private static StreamResourceInfo GetStreamResourceInfo(ISortition sortition)
        {
            StreamResourceInfo streamResourceInfo = null;
            if (sortition.SortitionTypeCode.EndsWith("SIN04"))
            {
                streamResourceInfo = System.Windows.Application.GetResourceStream(new Uri("pack://application:,,,/VelneTra;component/Images/losovani-pavouk-4.jpg"));
            }
            else if (sortition.SortitionTypeCode.EndsWith("SIN08"))
            {
                streamResourceInfo = System.Windows.Application.GetResourceStream(new Uri("pack://application:,,,/VelneTra;component/Images/losovani-pavouk-8-repasaz.jpg"));
            }
            else if (sortition.SortitionTypeCode.EndsWith("SIN16"))
            {
                streamResourceInfo = System.Windows.Application.GetResourceStream(new Uri("pack://application:,,,/VelneTra;component/Images/losovani-pavouk-16-repasaz.jpg"));
            }
            else if (sortition.SortitionTypeCode.EndsWith("SIN32"))
            {
                streamResourceInfo = System.Windows.Application.GetResourceStream(new Uri("pack://application:,,,/VelneTra;component/Images/losovani-pavouk-32-repasaz.jpg"));
            }
            else if (sortition.SortitionTypeCode.EndsWith("SIN64"))
            {
                streamResourceInfo = System.Windows.Application.GetResourceStream(new Uri("pack://application:,,,/VelneTra;component/Images/losovani-pavouk-64-repasaz.jpg"));
            }

            return streamResourceInfo;
        }

        /// <summary>
        /// Same suffix order as GetStreamResourceInfo. A code matching none of them draws nothing
        /// here, leaving only the header and footer on the page.
        /// </summary>
        private static void PrintSpider(ISortition sortition, iTextSharp.text.Document document, PdfWriter writer, BaseFont baseFont, XElement coordinates)
        {
            if (sortition.SortitionTypeCode.EndsWith("SIN04"))
            {
                Print4(sortition, document, writer, baseFont, coordinates);
            }
            else if (sortition.SortitionTypeCode.EndsWith("SIN08"))
            {
                Print8(sortition, document, writer, baseFont, coordinates);
            }
            else if (sortition.SortitionTypeCode.EndsWith("SIN16"))
            {
                Print16(sortition, document, writer, baseFont, coordinates);
            }
            else if (sortition.SortitionTypeCode.EndsWith("SIN32"))
            {
                Print32(sortition, document, writer, baseFont, coordinates);
            }
            else if (sortition.SortitionTypeCode.EndsWith("SIN64"))
            {
                Print64(sortition, document, writer, baseFont, coordinates);
            }
        }

        /// <summary>
        /// Four-fighter bracket: Fights[0] and Fights[1] are the first round and Fights[2] is the
        /// final, so sortition.Fights needs at least three entries. spider4 holds seven pairs, two
        /// per fight plus one for the final's winner. Each name is drawn with the club 12 points
        /// lower.
        /// </summary>
        private static void Print4(ISortition sortition, iTextSharp.text.Document document, PdfWriter writer, BaseFont baseFont, XElement coordinates)
        {
            writer.DirectContent.SetFontAndSize(baseFont, 10);
            XElement element = coordinates?.Element("spider4");
            // Custom spider4 values need at least seven pairs, or xyArray[6] throws.
            string val = element != null ? element.Value : "80,461;80,405;80,344;80,288;280,435;280,315;440,377;";
            string[] xyArray = val.Split(';');
            
            // Final placing list for the result4 block: [0] final winner, [1] final loser, [2] and
            // [3] losers of the two first-round fights.
            UserDto[] mas = new UserDto[4];
            for (int i = 0; i < 4; i++)
                mas[i] = null;
            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < 2; j++)
                {
                    UserDto racer = j == 0 ? sortition.Fights[i].Racer1 : sortition.Fights[i].Racer2;
                    if (racer == null)
                        continue;

                    // Slot index is fight*2 + side. For example Fights[1].Racer2 gives 1*2+1 = 3,
                    // the fourth pair.
                    string[] xy = xyArray[i * 2 + j].Split(',');
                    writer.DirectContent.ShowTextAligned(PdfContentByte.ALIGN_LEFT, racer.Caption, float.Parse(xy[0]), float.Parse(xy[1]), 0);
                    writer.DirectContent.ShowTextAligned(PdfContentByte.ALIGN_LEFT, racer.Club, float.Parse(xy[0]), float.Parse(xy[1]) - 12, 0);
                }

                // Only the two first-round fights feed places 3 and 4. The final (i = 2) is
                // handled after the loop.
                if (i < 2)
                {
                    if (sortition.Fights[i].FightResult != null)
                    {
                        mas[2 + i] = sortition.Fights[i].FightResult.Loser;
                    }
                }
            }

            // Both top places are filled only when the final has a winner. The loser is copied as
            // is and may be null, in which case its line is skipped below.
            if (sortition.Fights[2].FightResult != null)
            {
                UserDto userD = sortition.Fights[2].FightResult.Winner;

                if (userD != null)
                {
                    string[] xy = xyArray[6].Split(',');
                    writer.DirectContent.ShowTextAligned(PdfContentByte.ALIGN_LEFT, userD.Caption, float.Parse(xy[0]), float.Parse(xy[1]), 0);
                    writer.DirectContent.ShowTextAligned(PdfContentByte.ALIGN_LEFT, userD.Club, float.Parse(xy[0]), float.Parse(xy[1]) - 12, 0);
                    mas[0] = userD;
                    mas[1] = sortition.Fights[2].FightResult.Loser;
                }
            }

            element = coordinates?.Element("result4");
            // Four pairs, one per place in mas order. Only the caption is drawn, without the club.
            val = element != null ? element.Value : "470,220;470,205;470,190;470,175;";
            xyArray = val.Split(';');
            for (int i = 0; i < 4; i++)
            {
                UserDto userD = mas[i];
                if (userD != null)
                {
                    string[] xy = xyArray[i].Split(',');
                    writer.DirectContent.ShowTextAligned(PdfContentByte.ALIGN_LEFT, userD.Caption, float.Parse(xy[0]), float.Parse(xy[1]), 0);
                }
            }
        }

        /// <summary>
        /// Eight-fighter bracket: Fights[0]..Fights[6] fill pairs 0–13 at fight*2 + side, and pair
        /// 14 takes the winner of Fights[6]. A correction sub-bracket, when present, supplies
        /// places 3 and 4.
        /// </summary>
        private static void Print8(ISortition sortition, iTextSharp.text.Document document, PdfWriter writer, BaseFont baseFont, XElement coordinates)
        {
            writer.DirectContent.SetFontAndSize(baseFont, 10);
            XElement element = coordinates?.Element("spider8");
            // A custom spider8 needs at least 15 pairs, since index 14 is read for the champion.
            string val = element != null ? element.Value : "70,486;70,454;70,428;70,396;70,370;70,338;70,312;70,280;260,470;260,412;260,354;260,296;420,444;420,326;580,386;";
            string[] xyArray = val.Split(';');
            for (int i = 0; i < 7; i++)
            {
                for (int j = 0; j < 2; j++)
                {
                    UserDto racer = j == 0 ? sortition.Fights[i].Racer1 : sortition.Fights[i].Racer2;
                    if (racer == null)
                        continue;

                    string[] xy = xyArray[i * 2 + j].Split(',');
                    writer.DirectContent.ShowTextAligned(PdfContentByte.ALIGN_LEFT, racer.Caption, float.Parse(xy[0]), float.Parse(xy[1]), 0);
                    writer.DirectContent.ShowTextAligned(PdfContentByte.ALIGN_LEFT, racer.Club, float.Parse(xy[0]), float.Parse(xy[1]) - 12, 0);
                }
            }

            // Placing list: [0] winner and [1] loser of Fights[6], [2] and [3] winners of
            // correction fights 2 and 3.
            UserDto[] mas = new UserDto[4];
            for (int i = 0; i < 4; i++) mas[i] = null;
            if (sortition.Fights[6].FightResult != null)
            {
                UserDto userD = sortition.Fights[6].FightResult.Winner;
                
                if (userD != null)
                {
                    string[] xy = xyArray[14].Split(',');
                    writer.DirectContent.ShowTextAligned(PdfContentByte.ALIGN_LEFT, userD.Caption, float.Parse(xy[0]), float.Parse(xy[1]), 0);
                    writer.DirectContent.ShowTextAligned(PdfContentByte.ALIGN_LEFT, userD.Club, float.Parse(xy[0]), float.Parse(xy[1]) - 12, 0);
                    mas[0] = userD;
                    mas[1] = sortition.Fights[6].FightResult.Loser;
                }
            }

            // Korekce pavouka
            SingleEliminationSortition correction = (sortition as SingleEliminationSortition).CorrectionSortition;
            // Without a correction sub-bracket, mas[2] and mas[3] stay null and only the first two
            // places are printed.
            if (correction != null)
            {
                element = coordinates?.Element("correction8");
                // correction8 holds ten pairs. Pairs 0–3 are correction fights 0 and 1. Pairs 4, 5
                // and winner 6 are fight 2, and pairs 7, 8 and winner 9 are fight 3.
                val = element != null ? element.Value : "240,214;240,181;240,121;240,88;420,197;420,139;580,168;420,105;420,47;580,75;";
                xyArray = val.Split(';');
                
                for (int i = 0; i < 2; i++)
                {
                    for (int j = 0; j < 2; j++)
                    {
                        UserDto racer = j == 0 ? correction.Fights[i].Racer1 : correction.Fights[i].Racer2;
                        if (racer == null)
                            continue;

                        string[] xy = xyArray[i * 2 + j].Split(',');
                        writer.DirectContent.ShowTextAligned(PdfContentByte.ALIGN_LEFT, racer.Caption, float.Parse(xy[0]), float.Parse(xy[1]), 0);
                        writer.DirectContent.ShowTextAligned(PdfContentByte.ALIGN_LEFT, racer.Club, float.Parse(xy[0]), float.Parse(xy[1]) - 12, 0);
                    }
                }

                // Fight 3 shifts by one extra slot to step over fight 2's winner slot. For i = 3
                // and j = 1 the index is 3*2+1+1 = 8, and its winner goes to 3*2+2+1 = 9; for i =
                // 2 the winner slot is 2*2+2+0 = 6.
                for (int i = 2; i < 4; i++)
                {
                    for (int j = 0; j < 2; j++)
                    {
                        UserDto racer = j == 0 ? correction.Fights[i].Racer1 : correction.Fights[i].Racer2;
                        if (racer == null)
                            continue;

                        string[] xy = xyArray[i * 2 + j + (i == 2 ? 0 : 1)].Split(',');
                        writer.DirectContent.ShowTextAligned(PdfContentByte.ALIGN_LEFT, racer.Caption, float.Parse(xy[0]), float.Parse(xy[1]), 0);
                        writer.DirectContent.ShowTextAligned(PdfContentByte.ALIGN_LEFT, racer.Club, float.Parse(xy[0]), float.Parse(xy[1]) - 12, 0);
                    }

                    if (correction.Fights[i].FightResult != null)
                    {
                        UserDto userD = correction.Fights[i].FightResult.Winner;
                        
                        if (userD != null)
                        {
                            string[] xy = xyArray[i * 2 + 2 + (i == 2 ? 0 : 1)].Split(',');
                            writer.DirectContent.ShowTextAligned(PdfContentByte.ALIGN_LEFT, userD.Caption, float.Parse(xy[0]), float.Parse(xy[1]), 0);
                            writer.DirectContent.ShowTextAligned(PdfContentByte.ALIGN_LEFT, userD.Club, float.Parse(xy[0]), float.Parse(xy[1]) - 12, 0);
                            // Correction fight 2 gives mas[2] and fight 3 gives mas[3].
                            mas[i] = userD;
                        }
                    }
                }
            }

            element = coordinates?.Element("result8");
            // Four result pairs in mas order. Places with no one known yet are left blank.
            val = element != null ? element.Value : "600,287;600,272;600,257;600,242;";
            xyArray = val.Split(';');
            for (int i = 0; i < 4; i++)
            {
                UserDto userD = mas[i];
                if (userD != null)
                {
                    string[] xy = xyArray[i].Split(',');
                    writer.DirectContent.ShowTextAligned(PdfContentByte.ALIGN_LEFT, userD.Caption, float.Parse(xy[0]), float.Parse(xy[1]), 0);
                }
            }
        }

        /// <summary>
        /// Sixteen-fighter bracket: Fights[0]..Fights[14] use pairs 0–29 at fight*2 + side, and
        /// pair 30 holds the champion. The placing list has eight entries, six of which come from
        /// the correction sub-bracket.
        /// </summary>
        private static void Print16(ISortition sortition, iTextSharp.text.Document document, PdfWriter writer, BaseFont baseFont, XElement coordinates)
        {
            writer.DirectContent.SetFontAndSize(baseFont, 10);

            XElement element = coordinates?.Element("spider16");
            // The entries after the first start with a space. float.Parse accepts leading
            // whitespace by default, so the parsed values are unaffected.
            string val = element != null ? element.Value : "70,488; 70,472; 70,456; 70,440; 70,425; 70,409; 70,393; 70,377; 70,362; 70,346; 70,330; 70,314; 70,298; 70,282; 70,266; 70,250; 245,480; 245,448; 245,418; 245,386; 245,356; 245,324; 245,294; 245,262; 365,463; 365,401; 365,339; 365,277; 490,432; 490,308; 615,371;";
            string[] xyArray = val.Split(';');

            // First-round fights 0–7 print only the caption. Later rounds, from Fights[8] on, also
            // print the club 12 points lower.
            for (int i = 0; i < 8; i++)
            {
                for (int j = 0; j < 2; j++)
                {
                    UserDto racer = j == 0 ? sortition.Fights[i].Racer1 : sortition.Fights[i].Racer2;
                    if (racer == null)
                        continue;

                    string[] xy = xyArray[i * 2 + j].Split(',');
                    writer.DirectContent.ShowTextAligned(PdfContentByte.ALIGN_LEFT, racer.Caption, float.Parse(xy[0]), float.Parse(xy[1]), 0);
                }
            }
            for (int i = 8; i < 15; i++)
            {
                for (int j = 0; j < 2; j++)
                {
                    UserDto racer = j == 0 ? sortition.Fights[i].Racer1 : sortition.Fights[i].Racer2;
                    if (racer == null)
                        continue;

                    string[] xy = xyArray[i * 2 + j].Split(',');
                    writer.DirectContent.ShowTextAligned(PdfContentByte.ALIGN_LEFT, racer.Caption, float.Parse(xy[0]), float.Parse(xy[1]), 0);
                    writer.DirectContent.ShowTextAligned(PdfContentByte.ALIGN_LEFT, racer.Club, float.Parse(xy[0]), float.Parse(xy[1]) - 12, 0);
                }
            }

            // Placing list: [0] and [1] the final's winner and loser, [2] and [3] winners of
            // correction fights 6 and 7, [4] and [5] their losers, [6] and [7] losers of
            // correction fights 4 and 5.
            UserDto[] mas = new UserDto[8];
            for (int i = 0; i < 8; i++) mas[i] = null;
            if (sortition.Fights[14].FightResult != null)
            {
                UserDto userD = sortition.Fights[14].FightResult.Winner;

                if (userD != null)
                {
                    string[] xy = xyArray[30].Split(',');
                    writer.DirectContent.ShowTextAligned(PdfContentByte.ALIGN_LEFT, userD.Caption, float.Parse(xy[0]), float.Parse(xy[1]), 0);
                    writer.DirectContent.ShowTextAligned(PdfContentByte.ALIGN_LEFT, userD.Club, float.Parse(xy[0]), float.Parse(xy[1]) - 12, 0);

                    mas[0] = userD;
                    mas[1] = sortition.Fights[14].FightResult.Loser;
                }
            }

            // Korekce pavouka
            SingleEliminationSortition correction = (sortition as SingleEliminationSortition).CorrectionSortition;
            if (correction != null)
            {
                element = coordinates?.Element("correction16");
                // correction16 holds 18 pairs. Correction fights 0–5 use pairs 0–11. Fight 6 uses
                // 12, 13 and winner 14; fight 7 uses 15, 16 and winner 17.
                val = element != null ? element.Value : "245,210;245,187;245,163;245,140;245,116;245,93;245,69;245,46;370,197;370,149;370,105;370,57;490,174;490,126;615,150;490,82;490,34;615,58;";
                xyArray = val.Split(';');

                for (int i = 0; i < 6; i++)
                {
                    for (int j = 0; j < 2; j++)
                    {
                        UserDto racer = j == 0 ? correction.Fights[i].Racer1 : correction.Fights[i].Racer2;
                        if (racer == null)
                            continue;

                        string[] xy = xyArray[i * 2 + j].Split(',');

                        writer.DirectContent.ShowTextAligned(PdfContentByte.ALIGN_LEFT, racer.Caption, float.Parse(xy[0]), float.Parse(xy[1]), 0);
                        writer.DirectContent.ShowTextAligned(PdfContentByte.ALIGN_LEFT, racer.Club, float.Parse(xy[0]), float.Parse(xy[1]) - 12, 0);
                    }

                    // Only correction fights 4 and 5 yield placings here, through their losers: i
                    // + 2 puts them in mas[6] and mas[7].
                    if (i > 3)
                    {
                        UserDto userD = correction.Fights[i].FightResult == null ? null : correction.Fights[i].FightResult.Loser;
                        
                        if (userD != null)
                        {
                            mas[i + 2] = userD;
                        }
                    }
                }

                for (int i = 6; i < 8; i++)
                {
                    for (int j = 0; j < 2; j++)
                    {
                        UserDto racer = j == 0 ? correction.Fights[i].Racer1 : correction.Fights[i].Racer2;
                        if (racer == null)
                            continue;

                        // As in Print8, fight 7 skips one slot past fight 6's winner slot. For i =
                        // 7 and j = 0 the index is 14+0+1 = 15.
                        string[] xy = xyArray[i * 2 + j + (i == 6 ? 0 : 1)].Split(',');

                        writer.DirectContent.ShowTextAligned(PdfContentByte.ALIGN_LEFT, racer.Caption, float.Parse(xy[0]), float.Parse(xy[1]), 0);
                        writer.DirectContent.ShowTextAligned(PdfContentByte.ALIGN_LEFT, racer.Club, float.Parse(xy[0]), float.Parse(xy[1]) - 12, 0);
                    }

                    if (correction.Fights[i].FightResult != null)
                    {
                        UserDto userD = correction.Fights[i].FightResult.Winner;
                        if (userD != null)
                        {
                            string[] xy = xyArray[i * 2 + 2 + (i == 6 ? 0 : 1)].Split(',');
                            writer.DirectContent.ShowTextAligned(PdfContentByte.ALIGN_LEFT, userD.Caption, float.Parse(xy[0]), float.Parse(xy[1]), 0);
                            writer.DirectContent.ShowTextAligned(PdfContentByte.ALIGN_LEFT, userD.Club, float.Parse(xy[0]), float.Parse(xy[1]) - 12, 0);
                            // For i = 6 the winner goes to mas[2] and the loser to mas[4]; for i =
                            // 7 they go to mas[3] and mas[5].
                            mas[i - 4] = userD;
                            mas[i - 2] = correction.Fights[i].FightResult.Loser;
                        }
                    }
                }
            }

            element = coordinates?.Element("result16");
            // Eight result pairs in mas order, caption only.
            val = element != null ? element.Value : "610,273;610,261;610,249;610,237;610,225;610,213;610,201;610,189;";
            xyArray = val.Split(';');
            for (int i = 0; i < 8; i++)
            {
                UserDto userD = mas[i];
                if (userD != null)
                {
                    string[] xy = xyArray[i].Split(',');
                    writer.DirectContent.ShowTextAligned(PdfContentByte.ALIGN_LEFT, userD.Caption, float.Parse(xy[0]), float.Parse(xy[1]), 0);
                }
            }
        }

        /// <summary>
        /// Thirty-two-fighter bracket, drawn in 8-point type. Fights[0]..Fights[30] use pairs 0–61
        /// and pair 62 holds the champion. Clubs are drawn only for fights 24–30 and the champion,
        /// 10 points below the caption.
        /// </summary>
        private static void Print32(ISortition sortition, iTextSharp.text.Document document, PdfWriter writer, BaseFont baseFont, XElement coordinates)
        {
            writer.DirectContent.SetFontAndSize(baseFont, 8);
            XElement element = coordinates?.Element("spider32");
            // A custom spider32 needs at least 63 pairs, since index 62 is read for the champion.
            string val = element != null ? element.Value : "60,498;60,488;60,478;60,468;60,458;60,448;60,439;60,429;60,420;60,410;60,400;60,390;60,381;60,371;60,362;60,352;60,343;60,333;60,323;60,312;60,304;60,294;60,286;60,274;60,266;60,256;60,246;60,235;60,226;60,216;60,208;60,198;185,493;185,473;185,455;185,435;185,415;185,395;185,377;185,357;185,339;185,319;185,301;185,281;185,261;185,241;185,223;185,203;300,483;300,445;300,405;300,367;300,329;300,291;300,252;300,214;415,464;415,388;415,311;415,233;525,429;525,273;648,354;";
            string[] xyArray = val.Split(';');

            for (int i = 0; i < 31; i++)
            {
                for (int j = 0; j < 2; j++)
                {
                    UserDto racer = j == 0 ? sortition.Fights[i].Racer1 : sortition.Fights[i].Racer2;
                    if (racer == null)
                        continue;

                    string[] xy = xyArray[i * 2 + j].Split(',');

                    writer.DirectContent.ShowTextAligned(PdfContentByte.ALIGN_LEFT, racer.Caption, float.Parse(xy[0]), float.Parse(xy[1]), 0);

                    // Clubs appear only from Fights[24] onward, i.e. for i > 23.
                    if (i > 23)
                        writer.DirectContent.ShowTextAligned(PdfContentByte.ALIGN_LEFT, racer.Club, float.Parse(xy[0]), float.Parse(xy[1]) - 10, 0);
                }
            }

            // Placing list: [0] and [1] the final's winner and loser, [2] and [3] winners of
            // correction fights 10 and 11, [4] and [5] their losers, [6] and [7] losers of
            // correction fights 8 and 9.
            UserDto[] mas = new UserDto[8];
            for (int i = 0; i < 8; i++) mas[i] = null;
            if (sortition.Fights[30].FightResult != null)
            {
                UserDto userD = sortition.Fights[30].FightResult.Winner;

                if (userD != null)
                {
                    string[] xy = xyArray[62].Split(',');
                    writer.DirectContent.ShowTextAligned(PdfContentByte.ALIGN_LEFT, userD.Caption, float.Parse(xy[0]), float.Parse(xy[1]), 0);
                    writer.DirectContent.ShowTextAligned(PdfContentByte.ALIGN_LEFT, userD.Club, float.Parse(xy[0]), float.Parse(xy[1]) - 10, 0);

                    mas[0] = userD;
                    mas[1] = sortition.Fights[30].FightResult.Loser;
                }
            }

            // Korekce pavouka
            SingleEliminationSortition correction = (sortition as SingleEliminationSortition).CorrectionSortition;
            if (correction != null)
            {
                element = coordinates?.Element("correction32");
                // correction32 holds 26 pairs. Fights 0–7 use pairs 0–15 and fights 8 and 9 use
                // 16–19. Fight 10 uses 20, 21 and winner 22; fight 11 uses 23, 24 and winner 25.
                val = element != null ? element.Value : "185,181;185,161;185,143;185,123;185,105;185,85;185,66;185,46;300,171;300,151;300,133;300,113;300,95;300,75;300,57;300,37;420,162;420,123;420,85;420,46;525,143;525,104;638,125;525,66;525,27;638,46;";
                xyArray = val.Split(';');

                // 1.-8. kolo
                for (int i = 0; i < 8; i++)
                {
                    for (int j = 0; j < 2; j++)
                    {
                        UserDto racer = j == 0 ? correction.Fights[i].Racer1 : correction.Fights[i].Racer2;
                        if (racer == null)
                            continue;

                        string[] xy = xyArray[i * 2 + j].Split(',');
                        writer.DirectContent.ShowTextAligned(PdfContentByte.ALIGN_LEFT, racer.Caption, float.Parse(xy[0]), float.Parse(xy[1]), 0);
                    }
                }

                // 9.-10. kolo
                for (int i = 8; i < 10; i++)
                {
                    // These two fights also print the club. i - 2 stores their losers in mas[6]
                    // and mas[7], even when the loser is null.
                    for (int j = 0; j < 2; j++)
                    {
                        UserDto racer = j == 0 ? correction.Fights[i].Racer1 : correction.Fights[i].Racer2;
                        if (racer == null)
                            continue;

                        string[] xy = xyArray[i * 2 + j].Split(',');
                        writer.DirectContent.ShowTextAligned(PdfContentByte.ALIGN_LEFT, racer.Caption, float.Parse(xy[0]), float.Parse(xy[1]), 0);
                        writer.DirectContent.ShowTextAligned(PdfContentByte.ALIGN_LEFT, racer.Club, float.Parse(xy[0]), float.Parse(xy[1]) - 10, 0);
                    }

                    if (correction.Fights[i].FightResult != null)
                    {
                        mas[i - 2] = correction.Fights[i].FightResult.Loser;
                    }
                }

                // 11.-12. kolo
                for (int i = 10; i < 12; i++)
                {
                    for (int j = 0; j < 2; j++)
                    {
                        UserDto racer = j == 0 ? correction.Fights[i].Racer1 : correction.Fights[i].Racer2;
                        if (racer == null)
                            continue;

                        // Fight 11 is shifted one slot past fight 10's winner slot. For i = 11 and
                        // j = 1 the index is 22+1+1 = 24, and its winner goes to 22+2+1 = 25.
                        string[] xy = xyArray[i * 2 + j + (i == 10 ? 0 : 1)].Split(',');
                        writer.DirectContent.ShowTextAligned(PdfContentByte.ALIGN_LEFT, racer.Caption, float.Parse(xy[0]), float.Parse(xy[1]), 0);
                        writer.DirectContent.ShowTextAligned(PdfContentByte.ALIGN_LEFT, racer.Club, float.Parse(xy[0]), float.Parse(xy[1]) - 10, 0);
                    }

                    // The club line sits fontSize points below the winner's caption.
                    var fontSize = 10;
                    if (correction.Fights[i].FightResult != null)
                    {
                        UserDto userD = correction.Fights[i].FightResult.Winner;
                        if (userD != null)
                        {
                            string[] xy = xyArray[i * 2 + 2 + (i == 10 ? 0 : 1)].Split(',');
                            writer.DirectContent.ShowTextAligned(PdfContentByte.ALIGN_LEFT, userD.Caption, float.Parse(xy[0]), float.Parse(xy[1]), 0);
                            writer.DirectContent.ShowTextAligned(PdfContentByte.ALIGN_LEFT, userD.Club, float.Parse(xy[0]), float.Parse(xy[1]) - fontSize, 0);
                            // For i = 10 the winner goes to mas[2] and the loser to mas[4]; for i
                            // = 11 they go to mas[3] and mas[5].
                            mas[i - 8] = userD;
                            mas[i - 6] = correction.Fights[i].FightResult.Loser;
                        }
                    }
                }
            }

            element = coordinates?.Element("result32");
            // Eight result pairs in mas order, caption only.
            val = element != null ? element.Value : "633,242;633,230;633,218;633,206;633,193;633,181;633,169;633,157;";
            xyArray = val.Split(';');
            for (int i = 0; i < 8; i++)
            {
                UserDto userD = mas[i];
                if (userD != null)
                {
                    string[] xy = xyArray[i].Split(',');
                    writer.DirectContent.ShowTextAligned(PdfContentByte.ALIGN_LEFT, userD.Caption, float.Parse(xy[0]), float.Parse(xy[1]), 0);
                }
            }
        }

        /// <summary>
        /// Sixty-four-fighter bracket in 6-point type. Only the 32 first-round fights are drawn, as
        /// captions at pairs 0–63. No later rounds, champion, correction or result list are
        /// printed.
        /// </summary>
        private static void Print64(ISortition sortition, iTextSharp.text.Document document, PdfWriter writer, BaseFont baseFont, XElement coordinates)
        {
            writer.DirectContent.SetFontAndSize(baseFont, 6);
            XElement element = coordinates?.Element("spider64");
            // The default is built in pieces: six lines of ten pairs and one of four, 64 pairs in
            // total, one per first-round slot.
            string defaultVal = "50,500;50,494;50,488;50,482;50,476;50,470;50,463;50,457;50,450;50,441;";
            defaultVal += "50,435;50,429;50,422;50,415;50,408;50,402;50,396;50,390;50,382;50,375;";
            defaultVal += "50,369;50,362;50,356;50,349;50,342;50,336;50,329;50,322;50,315;50,308;";
            defaultVal += "50,302;50,296;50,291;50,284;50,279;50,271;50,265;50,258;50,252;50,244;";
            defaultVal += "50,238;50,231;50,225;50,218;50,212;50,205;50,198;50,192;50,185;50,179;";
            defaultVal += "50,172;50,165;50,159;50,152;50,145;50,138;50,131;50,125;50,118;50,111;";
            defaultVal += "50,105;50,99;50,92;50,85;";
            string val = element != null ? element.Value : defaultVal;
            string[] xyArray = val.Split(';');

            for (int i = 0; i < 32; i++)
            {
                for (int j = 0; j < 2; j++)
                {
                    UserDto racer = j == 0 ? sortition.Fights[i].Racer1 : sortition.Fights[i].Racer2;
                    if (racer == null)
                        continue;

                    // Slot index is fight*2 + side. For example Fights[31].Racer2 lands on pair
                    // 63, the last entry.
                    string[] xy = xyArray[i * 2 + j].Split(',');
                    writer.DirectContent.ShowTextAligned(PdfContentByte.ALIGN_LEFT, racer.Caption, float.Parse(xy[0]), float.Parse(xy[1]), 0);
                }
            }
        }
    }
}
