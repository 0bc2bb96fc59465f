/*
 * Supplies the fonts for PDF reports through iTextSharp's FontFactory with Cp1250 encoding, which
 * covers the Czech text. The sizes are Helvetica 14 and 12 bold for headers, Helvetica 9 bold and
 * 9 normal for body text, and Times-Bold at 9 points.
 */
namespace VelneTra.Reporting.Pdf
{
  public static class PdfFontFactory
  {
    public static iTextSharp.text.Font LoadFontHeader1()
    {
      return iTextSharp.text.FontFactory.GetFont("Helvetica", "Cp1250", 14, iTextSharp.text.Font.BOLD);
    }
    
    public static iTextSharp.text.Font LoadFontHeader2()
    {
      return iTextSharp.text.FontFactory.GetFont("Helvetica", "Cp1250", 12, iTextSharp.text.Font.BOLD);
    }

    public static iTextSharp.text.Font LoadFontBodyBold()
    {
      return iTextSharp.text.FontFactory.GetFont("Helvetica", "Cp1250", 9, iTextSharp.text.Font.BOLD);
    }

    public static iTextSharp.text.Font LoadFontBody()
    {
      return iTextSharp.text.FontFactory.GetFont("Helvetica", "Cp1250", 9, iTextSharp.text.Font.NORMAL);
    }

    public static iTextSharp.text.Font LoadFontHeaderBold()
    {
      return iTextSharp.text.FontFactory.GetFont("Times-Bold", "Cp1250", 9, iTextSharp.text.Font.BOLD);
    }
  }
}
