/*
 * Produces PDF result sheets with iTextSharp and a diploma PDF through Word automation, saves each
 * under a numbered file name from CreateFileName and opens it with the shell. The drawing helpers
 * share static state: CreateFonts fills font and fontbold, and each public table method sets
 * nrows, so both must be done before PrintPage, PrintHeader, PrintTable or PrintTableTexts draw.
 * PrintResultTable lays out landscape pages per age category with tables two across;
 * PrintClubResultTable tallies winners per club into one ranked table; PrintDiploma fills
 * placeholders in a Word template and exports it as PDF.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Xps.Packaging;
using EvidenceTranserObjects;
using VelneTra.Context;
using AppContext = VelneTra.Context.AppContext;
using Microsoft.Office.Interop.Word;
using iTextSharp.text;
using iTextSharp.text.pdf;
using VelneTra.Controls;
using VelneTra.Dto;
using Document = iTextSharp.text.Document;
using Font = iTextSharp.text.Font;
using Image = iTextSharp.text.Image;
using Microsoft.Win32;
using System.Windows.Controls;

namespace VelneTra.Helpers
{
    public class PdfPrinter
    {
        /// <summary>
        /// Arial faces loaded by CreateFonts; they are null until a print method has run it.
        /// </summary>
        private static BaseFont font = null;
        private static BaseFont fontbold = null;
        /// <summary>
        /// Row slots drawn per table; this also sets each table's height and how many tables fit on
        /// a page.
        /// </summary>
        private static int nrows = 8;

        public static void PrintResultTable(PrintResultDataDto data, string path)
        {
            var fileName = CreateFileName(string.Format("{0} {1} - winners", data.EventId, data.EventCaption), path);
            MemoryStream ms = new MemoryStream();

            var settings = AppContext.GetInstance().EvidenceFacade.GetSettings(AppContext.GetInstance().CurrentEvent.Id);
            var printNumberSettings = settings.Where(s => s.Code == "PRINT_NUMBER").FirstOrDefault();
            // TryParse leaves nrows at 0 on failure, so a missing or unparsable PRINT_NUMBER falls
            // back to 8; for example "10" gives 10 rows and "abc" gives 8.
            nrows = 8;
            if (printNumberSettings == null || !int.TryParse(printNumberSettings.Value, out nrows))
                nrows = 8;

            CreateFonts();


            Document document = new Document();
            // Landscape A4, so PrintPage can place two tables side by side at x offsets 0 and 297.
            document.SetPageSize(PageSize.A4.Rotate());
            // FileMode.Create overwrites a file of the same name; the PDF is written straight to
            // disk.
            PdfWriter writer = PdfWriter.GetInstance(document, new FileStream(fileName, FileMode.Create));
            document.Open();

            for (int i = 0; i < data.PrintResultAgeCategories.Count; i++)
            {
                // PrintPage starts a new page for each age category.
                PrintPage(data.EventCaption, data.PrintResultAgeCategories[i], writer.DirectContentUnder, ref document);
            }

            writer.Flush();
            document.Close();

            Process.Start(new ProcessStartInfo(fileName) { UseShellExecute = true });
        }

        /// <summary>
        /// Writes the template to diplom.docx in the temp folder, replaces ##EVENT##, ##TODAY##,
        /// ##NAME##, ##CLUB## and ##REASON##, saves a PDF beside the running assembly and deletes
        /// the temp copy.
        /// </summary>
        public static void PrintDiploma(byte[] diploma, DiplomaDataDto data)
        {   
            var app = new Microsoft.Office.Interop.Word.Application();
            Microsoft.Office.Interop.Word.Document doc = null;
            var path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            // CreateFileName already returns a rooted path under the assembly folder, so
            // Path.Combine returns it unchanged.
            var fileName = Path.Combine(path, CreateFileName(string.Format("diploma_{0}", data.EventId), path));

            try
            {
                File.WriteAllBytes(Path.GetTempPath() + "diplom.docx", diploma);
                doc = app.Documents.Open(Path.GetTempPath() + "diplom.docx");
                doc.Activate();
                object replaceAll = Microsoft.Office.Interop.Word.WdReplace.wdReplaceAll;
                object unknown = Type.Missing;
                // StoryRanges yields the document's separate stories, such as the main text,
                // headers and footers, so placeholders outside the body are replaced too.
                foreach (Microsoft.Office.Interop.Word.Range rng in doc.StoryRanges)
                {
                    rng.Find.Text = "##EVENT##";
                    rng.Find.Replacement.Text = data.EventCaption;
                    // The eleventh argument is Replace, set to wdReplaceAll; every Type.Missing
                    // argument keeps Word's default.
                    rng.Find.Execute(ref unknown, ref unknown, ref unknown, ref unknown, ref unknown,
                            ref unknown, ref unknown, ref unknown, ref unknown, ref unknown,
                              ref replaceAll, ref unknown, ref unknown, ref unknown, ref unknown);

                    rng.Find.Text = "##TODAY##";
                    // Uses the current culture's long date pattern.
                    rng.Find.Replacement.Text = DateTime.Now.ToLongDateString();
                    rng.Find.Execute(ref unknown, ref unknown, ref unknown, ref unknown, ref unknown,
                            ref unknown, ref unknown, ref unknown, ref unknown, ref unknown,
                              ref replaceAll, ref unknown, ref unknown, ref unknown, ref unknown);

                    rng.Find.Text = "##NAME##";
                    rng.Find.Replacement.Text = data.RacerName;
                    rng.Find.Execute(ref unknown, ref unknown, ref unknown, ref unknown, ref unknown,
                            ref unknown, ref unknown, ref unknown, ref unknown, ref unknown,
                              ref replaceAll, ref unknown, ref unknown, ref unknown, ref unknown);

                    rng.Find.Text = "##CLUB##";
                    rng.Find.Replacement.Text = data.RacerClub;
                    rng.Find.Execute(ref unknown, ref unknown, ref unknown, ref unknown, ref unknown,
                            ref unknown, ref unknown, ref unknown, ref unknown, ref unknown,
                              ref replaceAll, ref unknown, ref unknown, ref unknown, ref unknown);

                    rng.Find.Text = "##REASON##";
                    rng.Find.Replacement.Text = data.DiplomaText;
                    rng.Find.Execute(ref unknown, ref unknown, ref unknown, ref unknown, ref unknown,
                            ref unknown, ref unknown, ref unknown, ref unknown, ref unknown,
                              ref replaceAll, ref unknown, ref unknown, ref unknown, ref unknown);
                }

                // wdFormatPDF makes SaveAs export a PDF rather than a Word document.
                object saveAsPDF = WdSaveFormat.wdFormatPDF;
                doc.SaveAs(fileName, saveAsPDF, unknown, unknown, unknown, unknown,
                          unknown, unknown, unknown, unknown, unknown, unknown,
                          unknown, unknown, unknown, unknown);

                doc.Close(unknown, unknown, unknown);
                app.Quit(unknown, unknown, unknown);
                File.Delete(Path.GetTempPath() + "diplom.docx");
            }
            catch
            {
                // A failed fill or save still closes the document and Word, without saving.
                if (doc != null) doc.Close(false, Type.Missing, Type.Missing);
                app.Quit(false, Type.Missing, Type.Missing);
                throw;
            }
            finally
            {
                // Releases the COM references and forces a collection, on success or failure, so
                // no leftover wrappers keep Word running.
                if (doc != null) Marshal.ReleaseComObject(doc);
                if (app != null) Marshal.ReleaseComObject(app);
                doc = null;
                app = null;
                GC.Collect();
            }

            // Reached only when the try block succeeded, because the catch rethrows.
            Process.Start(new ProcessStartInfo(fileName) { UseShellExecute = true });
        }

        /// <summary>
        /// Only checks that the Word.Application ProgID is registered under HKEY_CLASSES_ROOT; Word
        /// is not started.
        /// </summary>
        public static bool IsWordInstaled()
        {
            using (var key = Registry.ClassesRoot.OpenSubKey("Word.Application"))
            {
                return key != null;
            }
        }

        /// <summary>
        /// The default Document size is portrait A4; the PDF is built in memory and written to disk
        /// after document.Close.
        /// </summary>
        public static void PrintClubResultTable(PrintResultDataDto data, string path)
        {
            MemoryStream ms = new MemoryStream();

            CreateFonts();


            Document document = new Document();
            PdfWriter writer = PdfWriter.GetInstance(document, ms);
            document.Open();
            // Clubs are matched by name, so the first ClubId seen for a name is the one kept.
            var clubs = new List<ClubStanding>();
            
            for (int i = 0; i < data.PrintResultAgeCategories.Count; i++)
            {
                for (int j = 0; j < data.PrintResultAgeCategories[i].PrintResultWeightCategories.Count; j++)
                {
                    var weightCategory = data.PrintResultAgeCategories[i].PrintResultWeightCategories[j];
                    var winners = weightCategory.Winners;
                    // The loop condition skips a weight category whose Winners is null.
                    for (int k = 0; winners != null && k < winners.Count; k++)
                    {
                        var user = winners[k].Racer;
                        var clubname = user.Club;
                        var clubid = user.ClubId;
                        var club = clubs.Where(c => c.Name == clubname).FirstOrDefault();
                        if (club == null)
                        {
                            club = new ClubStanding {Id = clubid, Name = clubname};
                            clubs.Add(club);
                        }
                        // Places below 6 are counted in Standing[Order]; for example, two first
                        // places for a club give Standing[1] == 2.
                        if(winners[k].Order < 6)
                            club.Standing[winners[k].Order] += 1;
                    }
                }
            }
            // One table row per club, all on this single page.
            nrows = clubs.Count;

            document.NewPage();
            // The heading steps down 25 points per line, 100 in total, so the grid's first rule
            // sits 115 points below this start.
            float y = 790;
            writer.DirectContentUnder.BeginText();
            writer.DirectContentUnder.SetFontAndSize(fontbold, 14);
            writer.DirectContentUnder.ShowTextAligned(PdfContentByte.ALIGN_CENTER, "NÁRODNÍ SPORTOVNÍ FEDERACE", 298, y, 0);
            y -= 25;
            writer.DirectContentUnder.SetFontAndSize(fontbold, 14);
            writer.DirectContentUnder.ShowTextAligned(PdfContentByte.ALIGN_CENTER, RemoveDiacritics(data.EventCaption), 298, y, 0);
            y -= 25;
            y -= 25;
            writer.DirectContentUnder.SetFontAndSize(fontbold, 18);
            writer.DirectContentUnder.ShowTextAligned(PdfContentByte.ALIGN_CENTER, "POŘADÍ KLUBŮ DLE POČTU MEDAILÍ", 298, y, 0);
            y -= 25;
            writer.DirectContentUnder.EndText();
            var top = y;

            // bottom is the first horizontal rule; the vertical rules run from it to the last
            // rule.
            var bottom = top - 15;
            for (int i = 0; i < nrows + 3; i++ )
            {
                // Rule spacing is 15, then 18 for the header band, 30 per club row and a final 3
                // for a closing double rule, so the grid is 36 + 30*nrows tall; for example, 156
                // points for four clubs.
                var dy = i == 0 ? 15 : (i == 1 ? 18 : (i == nrows + 2 ? 3 : 30));
                var lineWidth = i < 2 ? 1f : (i == nrows + 2 ? 1f : 0.5f);
                top -= dy;
                writer.DirectContentUnder.SetLineWidth(lineWidth);
                writer.DirectContentUnder.MoveTo(20, top);
                writer.DirectContentUnder.LineTo(490, top);
            }
            writer.DirectContentUnder.SetLineWidth(1);
            writer.DirectContentUnder.MoveTo(20, bottom);
            writer.DirectContentUnder.LineTo(20, top);
            writer.DirectContentUnder.MoveTo(40, bottom);
            writer.DirectContentUnder.LineTo(40, top);
            writer.DirectContentUnder.MoveTo(290, bottom);
            writer.DirectContentUnder.LineTo(290, top);
            // Column layout: rank at 20–40, club name at 40–290, then five 40-point columns for
            // places 1 to 5, ending at 490.
            for (int i = 0; i < 5; i++)
            {
                writer.DirectContentUnder.MoveTo(330 + 40 * i, bottom);
                writer.DirectContentUnder.LineTo(330 + 40 * i, top);
            }

            writer.DirectContentUnder.BeginText();
            writer.DirectContentUnder.SetFontAndSize(font, 14);
            writer.DirectContentUnder.ShowTextAligned(PdfContentByte.ALIGN_CENTER, "Kluby", 149, y - 30, 0);
            for (int i = 0; i < 5; i++)
            {
                writer.DirectContentUnder.ShowTextAligned(PdfContentByte.ALIGN_LEFT, (i + 1).ToString() + ".", 305 + 40 * i, y - 30, 0);
            }
            y = top - 30;

            y -= 21;
            int standing = 0;

            // Orders clubs by the count of 1st places, then 2nd, down to 5th; for example, counts
            // of 2-0-1 rank above 1-5-0.
            var standings = clubs.OrderByDescending(c => c.Standing[1]).ThenByDescending(c => c.Standing[2]).ThenByDescending(c=>c.Standing[3]).ThenByDescending(c=>c.Standing[4]).ThenByDescending(c=>c.Standing[5]).ToList();
            y = bottom - 35;
            for (int i = 0; i < nrows; i++)
            {
                var club = standings[i];
                // Dense ranking: the rank shown rises only when a club's five counts differ from
                // the previous club's, so tied clubs share a number, as in 1, 1, 2.
                if (i == 0 || standings[i - 1].Standing[1] != club.Standing[1] || standings[i - 1].Standing[2] != club.Standing[2] ||
                    standings[i - 1].Standing[3] != club.Standing[3] || standings[i - 1].Standing[4] != club.Standing[4] ||
                    standings[i - 1].Standing[5] != club.Standing[5])
                    standing++;

                writer.DirectContentUnder.SetFontAndSize(fontbold, 14);
                writer.DirectContentUnder.ShowTextAligned(PdfContentByte.ALIGN_RIGHT, standing.ToString(), 32, y, 0);
                writer.DirectContentUnder.ShowTextAligned(PdfContentByte.ALIGN_LEFT, club.Name, 44, y, 0);
                writer.DirectContentUnder.SetFontAndSize(font, 10);
                for (int j = 0; j < 5; j++)
                {
                    writer.DirectContentUnder.ShowTextAligned(PdfContentByte.ALIGN_LEFT, club.Standing[j + 1].ToString(), 305 + 40 * j, y, 0);
                }

                y -= 30;
            }


            writer.DirectContentUnder.EndText();
            // A single Stroke paints every rule queued above with MoveTo and LineTo.
            writer.DirectContentUnder.Stroke();
            writer.Flush();

            document.Close();

            var fileName = CreateFileName(string.Format("clubs_{0}", data.EventId), path);
            // MemoryStream.ToArray still returns the bytes after document.Close has closed the
            // stream.
            File.WriteAllBytes(fileName, ms.ToArray());


            Process.Start(new ProcessStartInfo(fileName) { UseShellExecute = true });
        }

        /// <summary>
        /// Loads Arial from the fixed Windows font folder with Identity-H encoding and embedding,
        /// so Czech letters print; fontbold is loaded from the same regular file, not a separate
        /// bold face.
        /// </summary>
        private static void CreateFonts()
        {
            Font f = new Font(font, 8, Font.NORMAL);
            Chunk c = new Chunk("+ěščřžýáíéČŠĚŘŽÝÍÁÉÓÚů=", f);
            var fontpath = "c:/windows/fonts/arial.ttf";
            font = BaseFont.CreateFont(fontpath, BaseFont.IDENTITY_H, true);
            Font font2 = new Font(font, 8, Font.NORMAL);
            Chunk chunk2 = new Chunk("+ěščřžýáíéČŠĚŘŽÝÍÁÉÓÚů=", font2);

            fontbold = BaseFont.CreateFont(fontpath, BaseFont.IDENTITY_H, true);
            Font fontb2 = new Font(fontbold, 8, Font.BOLD);
            Chunk chunkb2 = new Chunk("+ěščřžýáíéČŠĚŘŽÝÍÁÉÓÚů=", fontb2);
        }

        private static void PrintPage(string eventCaption, PrintResultAgeCategoryDto data, PdfContentByte pcb, ref Document document)
        {
            // Tables per page: 2 when nrows > 11, 4 when it is 7 to 11, and 6 otherwise, always
            // two across.
            int weigthcatrows = nrows > 11 ? 2 : (nrows > 6 ? 4 : 6);
            // Ceiling division: 9 categories at 4 per page give 2 + 1 = 3 pages, holding 4, 4 and
            // 1 tables.
            int numpages = data.PrintResultWeightCategories.Count / weigthcatrows;
            int lastpagecats = data.PrintResultWeightCategories.Count % weigthcatrows;
            if (lastpagecats > 0) numpages++;
            int first = 0;
            for (int i = 0; i < numpages; i++)
            {
                document.NewPage();
                float y = 790;
                int last = Math.Min(first + weigthcatrows, data.PrintResultWeightCategories.Count);
                // PrintHeader moves y down by 75, so the tables start below the title.
                PrintHeader(ref document, pcb, eventCaption, data.AgeCategoryCaption, ref y);

                for (int j = first; j < last; j++)
                {
                    var weightCategory = data.PrintResultWeightCategories[j];
                    // j%2 picks the column and (j % per-page)/2 picks the band, each band 40 +
                    // 30*nrows tall; with nrows 8 and 4 per page, j = 6 goes in the left column of
                    // the second band, 280 points lower.
                    var yoff = y - (j%weigthcatrows/2)*(40 + nrows*30);
                    PrintTable(pcb, yoff, j%2 == 0 ? 0 : 297);
                    PrintTableTexts(pcb, yoff - 25, j%2 == 0 ? 0 : 297, weightCategory);
                    // first ends at the last index drawn and is then moved one past it, which
                    // gives the next page's start; for example, 3 becomes 4.
                    first = j;
                }

                // Strokes the grid lines that PrintTable queued for this page.
                pcb.Stroke();
                first++;
            }
        }

        /// <summary>
        /// Writes the caption and up to nrows winners into a grid drawn by PrintTable; y arrives 25
        /// points below the grid's top.
        /// </summary>
        private static void PrintTableTexts(PdfContentByte pcb, float y, float offset, PrintResultWeightCategoryDto wc)
        {
            string caption = wc.WeightCategoryCaption;
            if (wc.Winners == null || wc.Winners.Count == 0)
            {
                // A null or empty Winners list is marked in the caption.
                caption += " (dosud žádné výsledky)";
            }
            caption = RemoveDiacritics(caption);
            pcb.BeginText();
            pcb.SetFontAndSize(font, 14);
            pcb.ShowTextAligned(PdfContentByte.ALIGN_CENTER, caption, 149+offset, y-2, 0);
            y -= 21;
            var winners = wc.Winners;
            int standing = 0;
            
            decimal lastPoints = 1000000;
            for (int i = 0; i < nrows; i++)
            {
                // Stops at nrows or at the end of the list, whichever comes first.
                if (winners == null || winners.Count == i) { break; }
                if (winners[i].Points < lastPoints)
                    standing++;
                lastPoints = winners[i].Points;

                UserDto user = winners[i].Racer;
                pcb.SetFontAndSize(fontbold, 14);
                // Prints the winner's Order as the place, right-aligned in the rank column; the
                // name goes at 44 and the club 15 points lower in 10-point type.
                pcb.ShowTextAligned(PdfContentByte.ALIGN_RIGHT, winners[i].Order.ToString(), 38 + offset, y, 0);
                pcb.ShowTextAligned(PdfContentByte.ALIGN_LEFT, RemoveDiacritics(string.Format("{0}, {1}", user.LastName, user.FirstName)), 44 + offset, y, 0);
                pcb.SetFontAndSize(font, 10);
                pcb.ShowTextAligned(PdfContentByte.ALIGN_LEFT, RemoveDiacritics(user.Club), 44 + offset, y - 15, 0);

                // The 30-point step matches the row height that PrintTable draws.
                y -= 30;
            }

            pcb.EndText();
        }

        /// <summary>
        /// Queues one 270-point-wide grid at x 20–290 plus offset, with the same rule spacing as
        /// the club table (36 + 30*nrows tall) and vertical rules at 20, 40 and 290; the caller
        /// strokes it.
        /// </summary>
        private static void PrintTable(PdfContentByte pcb, float y, float offset)
        {

            float bottom = y - 15;
            for (int i = 0; i < nrows + 3; i++ )
            {
                var dy = i == 0 ? 15 : (i == 1 ? 18 : (i == nrows + 2 ? 3 : 30));
                var lineWidth = i < 2 ? 1f : (i == nrows + 2 ? 1f : 0.5f);
                y -= dy;
                pcb.SetLineWidth(lineWidth);
                pcb.MoveTo(20 + offset, y);
                pcb.LineTo(290 + offset, y);
            }
            pcb.SetLineWidth(1);
            pcb.MoveTo(20 + offset, bottom);
            pcb.LineTo(20 + offset, y);
            pcb.MoveTo(40 + offset, bottom);
            pcb.LineTo(40 + offset, y);
            pcb.MoveTo(290 + offset, bottom);
            pcb.LineTo(290 + offset, y);
        }

        /// <summary>
        /// Lowers y by 75 in total; the title is drawn at the final y. The logo is read from
        /// Images\evroria-logo.png under the current working directory and placed at (20, 730).
        /// </summary>
        private static void PrintHeader(ref Document document, PdfContentByte pcb, string eventCaption, string ageCategoryCaption, ref float y)
        {
            
            pcb.BeginText();
            pcb.SetFontAndSize(fontbold, 14);
            pcb.ShowTextAligned(PdfContentByte.ALIGN_CENTER, "NÁRODNÍ SPORTOVNÍ FEDERACE", 298, y, 0);
            y -= 25;
            pcb.SetFontAndSize(fontbold, 14);
            pcb.ShowTextAligned(PdfContentByte.ALIGN_CENTER, RemoveDiacritics(eventCaption), 298, y, 0);
            y -= 25;
            pcb.SetFontAndSize(fontbold, 12);
            y -= 25;
            pcb.SetFontAndSize(fontbold, 18);
            pcb.ShowTextAligned(PdfContentByte.ALIGN_CENTER, "VÝSLEDKOVÁ LISTINA - " + RemoveDiacritics(ageCategoryCaption), 298, y, 0);
            Uri path = new Uri(System.Environment.CurrentDirectory + "\\Images\\evroria-logo.png");
            var img = Image.GetInstance(path);
            img.SetAbsolutePosition(20, 730);
            pcb.AddImage(img);
            pcb.EndText();
        } 

        /// <summary>
        /// Returns the text unchanged, so accented letters are printed through the embedded
        /// Identity-H font.
        /// </summary>
        private static string RemoveDiacritics(string s)
        {
            return s;
        }

        /// <summary>
        /// Adds one to the highest numeric suffix among files in path whose names contain basename;
        /// with clubs_7_1.pdf and clubs_7_2.pdf present, the result is path\clubs_7_3.pdf.
        /// </summary>
        private static string CreateFileName(string basename, string path)
        {
            var files = Directory.GetFiles(path);
            int order = 0;
            foreach (var file in files)
            {
                if (file.Contains(basename))
                    order = Math.Max(order, GetFileOrder(file));
            }
            return string.Format("{0}\\{1}_{2}.pdf", path, basename, order + 1);

        }

        /// <summary>
        /// Strips ".pdf" and parses the text after the last underscore, so diploma_5_3.pdf gives 3;
        /// a non-numeric suffix makes int.Parse throw.
        /// </summary>
        private static int GetFileOrder(string file)
        {
            file = file.Replace(".pdf", "");
            var sep = file.LastIndexOf("_");
            var tmp = file.Substring(sep + 1);
            return int.Parse(tmp);
        }
    }
}
