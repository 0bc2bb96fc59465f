namespace VelneTra.Reporting.Pdf.Printing
{
    using System.Collections.Generic;

    /// <summary>
    /// IDirectPrintManager
    /// </summary>
    public interface IDirectPrintManager
    {
        /// <summary>
        /// Prints the with dialog.
        /// </summary>
        /// <param name="reportPath">The report path.</param>
        void PrintWithDialog(string reportPath);

        /// <summary>
        /// Prints the with dialog.
        /// </summary>
        /// <param name="reportPaths">The report paths.</param>
        void PrintWithDialog(List<string> reportPaths); 
    }
}
