/*
 * Exports one sortition to a landscape A4 PDF through PdfTableExportHandler; the constructor
 * accepts only round-robin or match sortitions. The parameterless Export writes a stand-alone
 * file, closes it and reports the outcome. The four-argument Export adds one page to a shared
 * document. It creates the document, stream and writer only when the passed document is null, and
 * leaves closing to the caller.
 */
using System;
using System.Text;
using Org.BouncyCastle.Security;
using VelneTra.Dto;
using Sortition.Implementation.RoundRobin;
using Sortition.Implementation.Match;
using System.IO;
using iTextSharp.text;
using iTextSharp.text.pdf;
using VelneTra.Reporting.Dto;
using System.Windows.Resources;
using System.Windows;
using Spire.Pdf;
using System.Drawing.Printing;
using VelneTra.Localization;
namespace VelneTra.Reporting.Pdf
{
    public class TablePdfExporter : ISortitionPdfExporter
    {
        private readonly SortitionInfo sortitionInfo;

        private readonly string path;

        public TablePdfExporter(SortitionInfo sortitionInfo, string path)
        {
            var sortitionRoundRobin = sortitionInfo.Sortition as RoundRobinSortition;
            if (sortitionRoundRobin == null)
            {
                var sortitionMatch = sortitionInfo.Sortition as MatchSortition;
                if (sortitionMatch == null)
                {
                    // Rejects any other sortition type before any state is stored.
                    throw new InvalidParameterException("Must be RoundRobinSortition or MatchSortition");
                }
            }
            this.sortitionInfo = sortitionInfo;
            this.path = string.IsNullOrEmpty(path) ? Properties.Settings.Default.EXPORT_PATH : path;
        }

        public ReportResult Export()
        {
            // Builds the file name as event name, underscore and long description, then removes
            // colons; for example, event "Cup" and description "A 10:30" give "Cup_A 1030.pdf". A
            // null event leaves only "_A 1030.pdf".
            string reportPath = Path.Combine(this.path, (((this.sortitionInfo.Sortition.Event == null) ? string.Empty : this.sortitionInfo.Sortition.Event.Name) + "_" + this.sortitionInfo.LongDescription).Replace(":", "") + ".pdf");
            Document doc = null;

            try
            {
                var outputSstream = new FileStream(reportPath, FileMode.Create);
                doc = new Document(PageSize.A4.Rotate());
                doc.SetMargins(10f, 10f, 100, 10f);
                IPdfExportHandler exporter = new PdfTableExportHandler(sortitionInfo);
                PdfWriter writer = PdfWriter.GetInstance(doc, outputSstream);
                doc.Open();
                doc.NewPage();
                exporter.Export(doc, writer, true);
            }
            catch (IOException exception)
            {
                string message = string.Format(AppLocalizationManager.GetString("PrintedFileAlreadyOpen"), reportPath);
                MessageBox.Show(message);
                return new ReportResult(false, message, null);
            }
            finally
            {
                // Runs on both the success and failure paths, so a created document is always
                // closed before returning.
                if (doc != null)
                {
                    doc.Close();
                }
            }
            return new ReportResult(true, "Bylo vytvořeno pdf: " + reportPath, reportPath);
        }

        /// <summary>
        /// Reuses the passed stream and writer unchanged when the document is not null, so all
        /// three must come from an earlier call; the name matters only when a new file is created.
        /// </summary>
        public Document Export(string name, Document doc, ref FileStream outputStream, ref PdfWriter pdfWriter)
        {      
            string reportPath = Path.Combine(this.path, name + ".pdf");

            try
            {                
                if (doc == null)
                {                    
                    outputStream = new FileStream(reportPath, FileMode.Create);
                    doc = new Document(PageSize.A4.Rotate());
                    doc.SetMargins(10f, 10f, 100, 10f);
                    pdfWriter = PdfWriter.GetInstance(doc, outputStream);
                    doc.Open();
                }

                IPdfExportHandler exporter;
                exporter = new PdfTableExportHandler(sortitionInfo);                
                doc.NewPage();
                exporter.Export(doc, pdfWriter, true);
            }
            catch (Exception)
            {
            }
            
            return doc;
        }
    }
}
