/*
 * Prints existing PDF files through a Windows print dialog, using Spire.Pdf to load and send each
 * file. Both public overloads first check that every file exists. They then show one dialog and
 * print only when the user confirms with OK; cancelling prints nothing and raises nothing. The
 * list overload reuses that single dialog's printer and settings for every file, in list order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Windows.Forms;
using Spire.Pdf;


namespace VelneTra.Reporting.Pdf.Printing
{
    class PdfDirectPrintManager : IDirectPrintManager
    {
        public void PrintWithDialog(string path)
        {
            if (!File.Exists(path))
            {
                throw new ArgumentException("Cannot find path to the pdf file.");
            }
            // Allows printing to a file, but turns off page-range selection, so each document
            // prints in full.
            var dialogPrint = new PrintDialog {AllowPrintToFile = true, AllowSomePages = false};
			if (dialogPrint.ShowDialog() == DialogResult.OK)
			{
			    PrintDocument(path, dialogPrint);
			}
        }

        /// <summary>
        /// Sets the printer name on the loaded document and also copies the dialog's whole printer
        /// settings onto its PrintDocument before printing.
        /// </summary>
        private static void PrintDocument(string path, PrintDialog dialogPrint)
        {            
            PdfDocument doc = new PdfDocument();
            doc.LoadFromFile(path);
            doc.PrinterName = dialogPrint.PrinterSettings.PrinterName;

            var document = doc.PrintDocument;
            document.PrinterSettings = dialogPrint.PrinterSettings;
            document.Print();
        }

        public void PrintWithDialog(List<string> reportPaths) {
            // One missing path aborts the call before any dialog appears, so nothing is printed;
            // an empty list passes this check and still shows the dialog.
            if (reportPaths.Any(r => !File.Exists(r)))
            {
                throw new ArgumentException("Cannot find path to the pdf file.");
            }
            var dialogPrint = new PrintDialog { AllowPrintToFile = true, AllowSomePages = false };
            if (dialogPrint.ShowDialog() == DialogResult.OK)
            {
                foreach(var path in reportPaths){
                    PrintDocument(path, dialogPrint);
                }                    
            }
        }
    }
}
