/*
 * Prints a WPF element by rendering it to a high-resolution bitmap, cutting the bitmap into
 * page-high strips and showing them as a FixedDocument in a preview window. PrintUserControl lays
 * the element out at the printer's imageable width and renders it. It then walks down the image
 * and places each page break on a row whose pixels vary little, using IsRowGoodBreakingPoint and
 * RowPixelDeviation, so cuts fall on uniform rows rather than through content. GeneratePageContent
 * turns each strip into a page, and the element's layout is restored afterwards. Errors are shown
 * in a message box instead of being thrown.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Drawing;
using System.Drawing.Imaging;
using System.Printing;
using System.Runtime.InteropServices;
using VelneTra.Localization;
using Size = System.Windows.Size;
using Point = System.Windows.Point;
using Image = System.Windows.Controls.Image;
using Color = System.Drawing.Color;
using PixelFormat = System.Drawing.Imaging.PixelFormat;

namespace VelneTra.Helpers
{
    public static class UiToPdf
    {
        /// <summary>
        /// Does nothing for a null element. The dialog is never shown; only its ticket and print
        /// queue are used, so the default queue decides the page geometry.
        /// </summary>
        public static void PrintUserControl(FrameworkElement toPrint, string previewTitle = null)
        {
            try
            {
                if (toPrint == null)
                    return;

                PrintDialog printDlg = new PrintDialog();
                printDlg.PrintTicket.PageOrientation = PageOrientation.Landscape;
                printDlg.PrintTicket.PageBorderless = PageBorderless.Borderless;

                // The wait cursor is cleared in the inner finally block, so it is reset even when
                // layout or rendering throws.
                Mouse.OverrideCursor = Cursors.Wait;

                PrintCapabilities capabilities = printDlg.PrintQueue.GetPrintCapabilities(printDlg.PrintTicket);
                // 3.125 is 300 divided by 96, so each 96-per-inch WPF layout unit becomes 3.125
                // pixels in the 300 DPI bitmap rendered below.
                double scale = 3.125;
                FixedDocument doc = new FixedDocument();
                try
                {
                    // Get the size of the printer page
                    toPrint.Width = capabilities.PageImageableArea.ExtentWidth;
                    toPrint.UpdateLayout();
                    // Measuring with unlimited space finds the height the element wants at the
                    // printer width. The two further measure passes at that width let the height
                    // settle before Arrange fixes the final size.
                    toPrint.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                    var desiredSize = new Size(capabilities.PageImageableArea.ExtentWidth, toPrint.DesiredSize.Height);
                    toPrint.Measure(desiredSize);
                    desiredSize = new Size(capabilities.PageImageableArea.ExtentWidth, toPrint.DesiredSize.Height);
                    toPrint.Measure(desiredSize);
                    toPrint.Arrange(new Rect(desiredSize));

                    // Render the control as it was displayed on the screen to the printer
                    double dpiWidth = 300;
                    double dpiHeight = 300;
                    // Bitmap size is the layout size times scale; for example, a 700-unit-wide
                    // area gives 2187.5, which Convert.ToInt32 rounds to 2188 pixels.
                    var bmp = new RenderTargetBitmap(Convert.ToInt32(capabilities.PageImageableArea.ExtentWidth * scale),
                                                     Convert.ToInt32(toPrint.ActualHeight * scale),
                                                     dpiWidth, dpiHeight, PixelFormats.Pbgra32);
                    bmp.Render(toPrint);
                    PngBitmapEncoder png = new PngBitmapEncoder();
                    png.Frames.Add(BitmapFrame.Create(bmp));

                    Bitmap drawing;
                    using (MemoryStream stream = new MemoryStream())
                    {
                        // Encoding to PNG and loading the result turns the WPF bitmap into a
                        // System.Drawing bitmap whose pixel rows can be read directly.
                        png.Save(stream);
                        drawing = new Bitmap(stream);
                    }

                    doc.DocumentPaginator.PageSize = new Size(printDlg.PrintableAreaWidth, printDlg.PrintableAreaHeight);

                    int top = 0;
                    int bottom = 0;
                    // Page height in bitmap pixels, on the same scale as the rendered image, so
                    // row numbers and page heights can be compared.
                    int pageHeight = Convert.ToInt32(capabilities.PageImageableArea.ExtentHeight * scale);

                    // Loops while more than one page of image remains below the last break; the
                    // final remainder is added after the loop.
                    while (top < (drawing.Height - pageHeight))
                    {
                        top = top + pageHeight;
                        // Moves up from the tentative break one row at a time until it finds a
                        // low-variance row or reaches the previous break.
                        while (top > bottom && !IsRowGoodBreakingPoint(drawing, top))
                        {
                            top--;
                        }
                        // If no suitable row exists inside the page, this falls back to a hard
                        // break exactly one page below the previous break.
                        if (top == bottom) top = bottom + pageHeight;
                        var page = GeneratePageContent(drawing, bottom, top, doc.DocumentPaginator.PageSize.Width, doc.DocumentPaginator.PageSize.Height, capabilities, pageHeight);
                        // A null page means a zero-height slice, which ends paging.
                        if (page == null)
                        {
                            break;
                        }
                        doc.Pages.Add(page);
                        bottom = top;
                    }

                    // The last slice runs from the final break to the bottom of the image;
                    // GeneratePageContent limits it to one page height.
                    var pgOther = GeneratePageContent(drawing, bottom, drawing.Height, doc.DocumentPaginator.PageSize.Width, doc.DocumentPaginator.PageSize.Height, capabilities, pageHeight);
                    doc.Pages.Add(pgOther);
                }
                finally
                {
                    // NaN restores automatic width and the identity transform clears any scaling,
                    // so the on-screen element gets back its normal layout after being stretched
                    // to printer width.
                    toPrint.Width = double.NaN;
                    toPrint.UpdateLayout();
                    toPrint.LayoutTransform = new ScaleTransform(1.0, 1.0);
                    var sz = new Size(capabilities.PageImageableArea.ExtentWidth, capabilities.PageImageableArea.ExtentHeight);
                    toPrint.Measure(sz);
                    toPrint.Arrange(new Rect(new Point(capabilities.PageImageableArea.OriginWidth, capabilities.PageImageableArea.OriginHeight), sz));
                    Mouse.OverrideCursor = null;
                }
                // The preview opens only after the document is complete and the element's layout
                // has been restored.
                ShowPrintPreview(doc, previewTitle);
            }
            catch (Exception ex)
            {
                MessageBox.Show(string.Format("Vyskytla se chyba při zvoleném tisku. Důvod: {0}", ex.Message), AppLocalizationManager.GetString("PrintError"), MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// The caller's previous break arrives here as top and the new break as bottom. PageHeight
        /// is the page size in layout units, used for the FixedPage; pageHeight is the page height
        /// in bitmap pixels, used to cap the slice.
        /// </summary>
        private static PageContent GeneratePageContent(Bitmap bmp, int top, int bottom, double pageWidth, double PageHeight, PrintCapabilities capabilities, int pageHeight)
        {

            // Create the page and the image
            FixedPage fixedpage = new FixedPage();
            fixedpage.Width = pageWidth;
            fixedpage.Height = PageHeight;

            int height = (bottom - top);
            // A zero-height slice returns null, which the paging loop uses as its stop signal.
            if (height == 0) return null;
            if (height > pageHeight) height = pageHeight;
            // Clone crops a full-width strip and converts it to 32-bit ARGB before a GDI handle is
            // made from it.
            Bitmap bmp2 = bmp.Clone(new System.Drawing.Rectangle(0, top, bmp.Width, height), PixelFormat.Format32bppArgb);
            IntPtr hBitmap = bmp2.GetHbitmap();

            Image img = new Image();
            var bitmapSource = Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero,
                                                                     Int32Rect.Empty,
                                                                     BitmapSizeOptions.FromWidthAndHeight(
                                                                         bmp.Width,
                                                                         height));
            // GetHbitmap creates a GDI handle that the managed Bitmap does not own. DeleteObject
            // frees it after CreateBitmapSourceFromHBitmap has copied the pixels, so no GDI object
            // is left behind per page.
            DeleteObject(hBitmap);
            bmp2.Dispose();
            img.Source = bitmapSource;
            img.VerticalAlignment = VerticalAlignment.Top;

            fixedpage.Children.Add(img);

            PageContent pageContent = new PageContent();

            ((System.Windows.Markup.IAddChild)pageContent).AddChild(fixedpage);
            // Places the image at the imageable origin inside a box the size of the imageable
            // area; Image's default uniform stretch keeps the strip's aspect ratio, and it sits at
            // the top.
            FixedPage.SetLeft(img, capabilities.PageImageableArea.OriginWidth);
            FixedPage.SetTop(img, capabilities.PageImageableArea.OriginHeight);
            img.Width = capabilities.PageImageableArea.ExtentWidth;
            img.Height = capabilities.PageImageableArea.ExtentHeight;
            return pageContent;
        }

        /// <summary>
        /// Native GDI call used to release the handle returned by GetHbitmap.
        /// </summary>
        [DllImport("gdi32.dll")]
        private static extern bool DeleteObject(IntPtr hObject);

        private static bool IsRowGoodBreakingPoint(Bitmap bmp, int row)
        {
            // Rows whose RowPixelDeviation falls below this threshold count as uniform enough to
            // cut through.
            const double threshold = 1.6275e6;
            bool isGoodBreakingPoint = false;
            if (RowPixelDeviation(bmp, row) < threshold) isGoodBreakingPoint = true;
            return isGoodBreakingPoint;
        }

        /// <summary>
        /// Packs each pixel's red, green and blue bytes into one int and sums squared differences
        /// from the running mean, so a single-colour row scores 0. It steps 4 bytes per pixel and
        /// reads the bytes as blue, green, red, so it expects a 32-bit pixel format.
        /// </summary>
        private static unsafe double RowPixelDeviation(Bitmap bmp, int row)
        {
            int numberOfPixels = 0;
            double total = 0;
            double squareTotal = 0;
            double stdDeviation = 0;

            // Locks the whole bitmap read-only on every call and unlocks it before returning, so
            // repeated calls from the break search do not overlap.
            BitmapData bitmapData = bmp.LockBits(new Rectangle(0, 0, bmp.Width, bmp.Height), ImageLockMode.ReadOnly, bmp.PixelFormat);

            IntPtr PtrFirstPixel = bitmapData.Scan0;
            byte* PtrFirstPixell = (byte*)PtrFirstPixel;
            int stride = bitmapData.Stride;
            // Stride, not width times 4, gives a row's byte offset, because bitmap rows may be
            // padded.
            PtrFirstPixell += stride * row;

            for (int x = 0; x < bmp.Width; x++)
            {
                numberOfPixels++;

                //convert the single pixel into a unique 32-bit value
                Color c1 = Color.FromArgb(0, PtrFirstPixell[2], PtrFirstPixell[1], PtrFirstPixell[0]);
                // With alpha 0, ToArgb gives R*65536 + G*256 + B; for example, white gives
                // 16777215.
                int pixelCode = c1.ToArgb();
                total = total + pixelCode;

                double average = total / numberOfPixels;
                squareTotal = squareTotal + Math.Pow(pixelCode - average, 2);
                stdDeviation = Math.Sqrt(squareTotal / numberOfPixels);

                PtrFirstPixell += 4;
            }
            bmp.UnlockBits(bitmapData);
            return stdDeviation;
        }

        /// <summary>
        /// Blocks until the preview window closes; a null or empty title falls back to the
        /// localized default.
        /// </summary>
        public static void ShowPrintPreview(FixedDocument fixedDoc, string previewTitle = null)
        {
            Window previewWindow = new Window();
            previewWindow.Title = string.IsNullOrEmpty(previewTitle) ? AppLocalizationManager.GetString("PrintPreview") : previewTitle;
            DocumentViewer viewer = new DocumentViewer();
            viewer.Document = fixedDoc;
            previewWindow.Content = viewer;

            previewWindow.ShowDialog();
        }
    }
}
