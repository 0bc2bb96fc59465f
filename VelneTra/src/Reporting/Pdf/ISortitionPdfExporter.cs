namespace VelneTra.Reporting.Pdf
{
    using System.IO;

    using iTextSharp.text;
    using iTextSharp.text.pdf;

    using VelneTra.Reporting.Dto;

    /// <summary>
    /// Export sortice do PDF.
    /// </summary>
    internal interface ISortitionPdfExporter
    {
        /// <summary>
        /// Provede export.existujici sorticky.
        /// </summary>
        /// <returns>
        /// The <see cref="ReportResult"/>.
        /// </returns>
        ReportResult Export();

        /// <summary>
        /// Provede export pro konkretni turnaj, vekovou i vahovou kategorii.
        /// </summary>
        /// <param name="name">
        /// The name.
        /// </param>
        /// <param name="doc">
        /// The doc.
        /// </param>
        /// <param name="outputStream">
        /// The output stream.
        /// </param>
        /// <param name="pdfWriter">
        /// The pdf writer.
        /// </param>
        /// <returns>
        /// The <see cref="Document"/>.
        /// </returns>
        Document Export(string name, Document doc, ref FileStream outputStream, ref PdfWriter pdfWriter);
    }
}
