// Stand-in for Spire.PDF, a commercial library that is not served: it prints a PDF file on a
// printer, a device. Only the members the program calls; the document it hands out prints no
// content of the file.
namespace Spire.Pdf
{
    using System.Drawing.Printing;
    using System.IO;

    public class PdfDocument
    {
        private string fileName;

        public string PrinterName { get; set; }

        public void LoadFromFile(string fileName)
        {
            this.fileName = fileName;
        }

        /// <summary>A print job for the loaded file on the chosen printer.</summary>
        public PrintDocument PrintDocument
        {
            get
            {
                var document = new PrintDocument { DocumentName = Path.GetFileName(fileName) };
                if (!string.IsNullOrEmpty(PrinterName))
                    document.PrinterSettings.PrinterName = PrinterName;
                return document;
            }
        }
    }
}
