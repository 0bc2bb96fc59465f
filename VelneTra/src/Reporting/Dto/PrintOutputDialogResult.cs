/*
 * Pairs the chosen print output with the PDF path that goes with it.
 */
namespace VelneTra.Reporting.Dto
{
    public class PrintOutputDialogResult
    {
        public PrintOutputEnum PrintOutput { get; set; }
        
        public string PdfPath { get; set; }        
    }
}
