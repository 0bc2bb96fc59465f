namespace VelneTra.Reporting.Pdf
{
    using iTextSharp.text;
    using iTextSharp.text.pdf;

    /// <summary>
    /// IPdfExportHandler
    /// </summary>
    internal interface IPdfExportHandler
    {
        /// <summary>
        /// Export.
        /// </summary>
        /// <param name="doc">
        /// The doc.
        /// </param>
        /// <param name="writer">
        /// The writer.
        /// </param>
        /// <param name="firstPage">
        /// The first page.
        /// </param>
        /// <returns>
        /// The <see cref="int"/>.
        /// </returns>
        int Export(Document doc, PdfWriter writer, bool firstPage = false);

        /// <summary>
        /// Export next page.
        /// </summary>
        /// <param name="doc">
        /// The doc.
        /// </param>
        /// <param name="writer">
        /// The writer.
        /// </param>
        /// <returns>
        /// The <see cref="int"/>.
        /// </returns>
        int ExportNext(Document doc, PdfWriter writer);
    }
}
