/*
 * Renders one club's roster as a landscape A4 PDF page. The public Export overload creates or
 * reuses a stream, a document and a writer, then starts a new page. PrintHeader draws the event
 * name, start date, club name and a print stamp at coordinates read from print.xml. PrintTable
 * then adds a three-column table with one row per user. Callers can pass the returned document and
 * the written-back ref values into the next call, so several clubs share one file; this class
 * never closes the document.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.IO;
using System.Windows;
using System.Xml.Linq;
using EvidenceTranserObjects;
using iTextSharp.text;
using iTextSharp.text.pdf;
using VelneTra.Dto;
using VelneTra.Helpers;
using VelneTra.Localization;
using VelneTra.Reporting.Dto;
using VelneTra.Properties;
using System.Linq;

namespace VelneTra.Reporting.Pdf
{
	public class ClubPdfExporter : ISortitionPdfExporter
	{
		private readonly IList<UserDto> Users = new List<UserDto>();
		private readonly SortitionInfo sortitionInfo;
		private readonly EventDto eventDto;
		private readonly PrintClubDto Club;
		private readonly string path;

		public ClubPdfExporter(PrintClubDto club, string path, IList<UserDto> users, EventDto eventdto)
		{
			this.Club = club;
			// A null or empty path falls back to the EXPORT_PATH setting, and Export combines file
			// names with that folder.
			this.path = string.IsNullOrEmpty(path) ? Settings.Default.EXPORT_PATH : path;
			this.Users = users;
			this.eventDto = eventdto;
		}

		public ReportResult Export()
		{
			return new ReportResult(false, string.Empty, string.Empty);
		}

		/// <summary>
		/// The stream, writer and document are each created only when the caller passes null, so a
		/// second call with the first call's results appends a page to the same file. An
		/// IOException while creating the file or writing shows a localized message naming the path
		/// and returns null; any stream already created stays in the ref argument.
		/// </summary>
		public Document Export(string name, Document doc, ref FileStream outputStream, ref PdfWriter pdfWriter)
		{
			string pdfFilePath = Path.Combine(path, name + ".pdf");
			try
			{
				if (outputStream == null)
					outputStream = new FileStream(pdfFilePath, FileMode.Create);
				bool createdNew = false;
				if (doc == null)
				{
					doc = new Document(PageSize.A4.Rotate());
					createdNew = true;
				}
				// Margins are set on every call, including on a document passed in. They take
				// effect from the next page, which NewPage starts right after. The 100-point top
				// margin keeps the flowing table below the header text that PrintHeader draws at
				// absolute positions.
				doc.SetMargins(10, 10, 100, 10);

				if (pdfWriter == null)
					pdfWriter = PdfWriter.GetInstance(doc, outputStream);

				// Only a document made here is opened, since a document passed in must already be
				// open with its writer attached.
				if (createdNew)
					doc.Open();

				// Each club starts on its own page; on a freshly opened, still empty document
				// iText ignores NewPage, so no blank first page appears.
				doc.NewPage();

				Export(doc, pdfWriter);
				
				return doc;
			}
			catch (IOException)
			{
				var message = string.Format(AppLocalizationManager.GetString("PrintedFileAlreadyOpen"), pdfFilePath);
				MessageBox.Show(message);
				return null;
			}
		}

		private void Export(Document doc, PdfWriter writer)
		{
			PrintHeader(doc, writer);
			PrintTable(doc);
		}

		/// <summary>
		/// The table spans the full width with columns in a 50:30:20 ratio and starts with a header
		/// row. It then holds one row per user in list order, so an empty Users list yields only
		/// the header row.
		/// </summary>
		private void PrintTable(Document doc)
		{
			int n = 3;
			float[] dwidths = { 50, 30, 20 };
			PdfPTable t = new PdfPTable(n);
			t.SetWidths(dwidths);
			t.WidthPercentage = 100;
			t.SpacingAfter = 0;
			t.SpacingBefore = 15;

			var tci1 = new TableCellInfo() { Content = "Jméno", HorizontalAlignment = Element.ALIGN_CENTER, VerticalAlignment = Element.ALIGN_MIDDLE, Border = Rectangle.NO_BORDER, Font = PdfFontFactory.LoadFontHeader2() };
			var tci2 = new TableCellInfo() { Content = "Věková kategorie", HorizontalAlignment = Element.ALIGN_CENTER, VerticalAlignment = Element.ALIGN_MIDDLE, Border = Rectangle.NO_BORDER, Font = PdfFontFactory.LoadFontHeader2() };
			var tci3 = new TableCellInfo() { Content = "Váhová kategorie", HorizontalAlignment = Element.ALIGN_CENTER, VerticalAlignment = Element.ALIGN_MIDDLE, Border = Rectangle.NO_BORDER, Font = PdfFontFactory.LoadFontHeader2() };

		  PdfPCell Cell = new PdfPCell(CreateRowspanTable(new List<TableCellInfo>() { tci1 }, Element.ALIGN_CENTER, Element.ALIGN_MIDDLE, Rectangle.LEFT_BORDER));
			t.AddCell(Cell);
			PdfPCell Cell1 = new PdfPCell(CreateRowspanTable(new List<TableCellInfo>() { tci2 }, Element.ALIGN_CENTER, Element.ALIGN_MIDDLE, Rectangle.LEFT_BORDER));
			t.AddCell(Cell1);
			PdfPCell Cell2 = new PdfPCell(CreateRowspanTable(new List<TableCellInfo>() { tci3 }, Element.ALIGN_CENTER, Element.ALIGN_MIDDLE, Rectangle.LEFT_BORDER));
			t.AddCell(Cell2);
			t.CompleteRow();

			foreach (var s in Users)
			{
			  // Names are written last name first, joined by a space, and the category strings are
			  // copied as they are.
			  var tci1a = new TableCellInfo() { Content = s.LastName + " " + s.FirstName, HorizontalAlignment = Element.ALIGN_LEFT, VerticalAlignment = Element.ALIGN_MIDDLE, Border = Rectangle.NO_BORDER, Font = PdfFontFactory.LoadFontHeader2() };
			  var tci1b = new TableCellInfo() { Content = s.EventAgeCategory, HorizontalAlignment = Element.ALIGN_LEFT, VerticalAlignment = Element.ALIGN_MIDDLE, Border = Rectangle.NO_BORDER, Font = PdfFontFactory.LoadFontHeader2() };
			  var tci1c = new TableCellInfo() { Content = s.EventWeightCategory, HorizontalAlignment = Element.ALIGN_LEFT, VerticalAlignment = Element.ALIGN_MIDDLE, Border = Rectangle.NO_BORDER, Font = PdfFontFactory.LoadFontHeader2() };

			  Cell = new PdfPCell(CreateRowspanTable(new List<TableCellInfo>() { tci1a }, Element.ALIGN_CENTER, Element.ALIGN_MIDDLE, Rectangle.NO_BORDER));
				t.AddCell(Cell);
				Cell1 = new PdfPCell(CreateRowspanTable(new List<TableCellInfo>() { tci1b }, Element.ALIGN_CENTER, Element.ALIGN_MIDDLE, Rectangle.NO_BORDER));
				t.AddCell(Cell1);
				Cell2 = new PdfPCell(CreateRowspanTable(new List<TableCellInfo>() { tci1c }, Element.ALIGN_CENTER, Element.ALIGN_MIDDLE, Rectangle.NO_BORDER));
				t.AddCell(Cell2);
				t.CompleteRow();
			}

			doc.Add(t);
		}

		/// <summary>
		/// Returns a one-column table with one stacked cell per TableCellInfo, and this table
		/// becomes the content of one outer cell. Each property is applied only when it is set: a
		/// missing font falls back to the body font, and an unset border, alignment or background
		/// keeps iText's cell default.
		/// </summary>
		private PdfPTable CreateRowspanTable(IList<TableCellInfo> values, int? horizontalAlignment, int? verticalAlignment, int? border)
		{
			PdfPTable table = new PdfPTable(1);
			foreach (var item in values)
			{
				PdfPCell cell;
				if (item.Font != null)
				{
					cell = new PdfPCell(new Phrase(item.Content, item.Font));
				}
				else
				{
					cell = new PdfPCell(new Phrase(item.Content, PdfFontFactory.LoadFontBody()));
				}
				if (item.Border.HasValue)
				{
					cell.Border = item.Border.Value;
				}

				if (item.HorizontalAlignment.HasValue)
				{
					cell.HorizontalAlignment = item.HorizontalAlignment.Value;
				}

				if (item.VerticalAlignment.HasValue)
				{
					cell.VerticalAlignment = item.VerticalAlignment.Value;
				}

				if (item.BackgroundColor != null)
				{
					cell.BackgroundColor = item.BackgroundColor;
				}

				table.AddCell(cell);
			}

			return table;
		}

      /// <summary>
      /// Text positions are "x,y" pairs separated by semicolons, taken from print.xml in the
      /// working directory. The built-in strings are used when the file, or its header or footer
      /// element, is missing. The first three header pairs centre the event name, the start date
      /// and the club name, and the first footer pair left-aligns the print time and machine name.
      /// Single.Parse uses the current culture, so a malformed pair throws. DateFrom must have a
      /// value.
      /// </summary>
      private void PrintHeader(Document doc, PdfWriter writer)
      {
          Font headerFont = PdfFontFactory.LoadFontHeaderBold();
          Font bodyFont = PdfFontFactory.LoadFontBody();

          XElement settings = null;
          // Any load failure is swallowed, so the export still proceeds with the default
          // positions.
          try
          {
              settings = XElement.Load("print.xml");
          }
          catch
          {
          }
          XElement headerElement = settings == null ? null : settings.Element("header");
          string headerText = headerElement == null ? "421,565;421,547;421,529;722,547;722,529;" : headerElement.Value;
          XElement footerElement = settings == null ? null : settings.Element("footer");
          string footerText = footerElement == null ? "100,10;" : footerElement.Value;
          string[] headerParts = headerText.Split(';');

          // Every ShowTextAligned call must sit between BeginText and EndText; the font size drops
          // from 14 to 10 before the footer.
          writer.DirectContent.BeginText();
          writer.DirectContent.SetFontAndSize(headerFont.BaseFont, 14);

          String[] pos = headerParts[0].Split(',');
          writer.DirectContent.ShowTextAligned(Element.ALIGN_CENTER, eventDto.Name, Single.Parse(pos[0]), Single.Parse(pos[1]), 0);

          pos = headerParts[1].Split(',');
          writer.DirectContent.ShowTextAligned(Element.ALIGN_CENTER, eventDto.DateFrom.Value.ToLongDateString(), Single.Parse(pos[0]), Single.Parse(pos[1]), 0);

          pos = headerParts[2].Split(',');
          writer.DirectContent.ShowTextAligned(Element.ALIGN_CENTER, Club.ClubName, Single.Parse(pos[0]), Single.Parse(pos[1]), 0);

          writer.DirectContent.SetFontAndSize(bodyFont.BaseFont, 10);

          headerParts = footerText.Split(';');
          pos = headerParts[0].Split(',');

          writer.DirectContent.ShowTextAligned(Element.ALIGN_LEFT, string.Format("Vytištěno: {0} {1}", DateTime.Now.ToString(), Environment.MachineName), Single.Parse(pos[0]), Single.Parse(pos[1]), 0);
          
          writer.DirectContent.EndText();

          // The logo is scaled to 94% and anchored at 10,10 on the under-content layer, so the
          // text and table draw over it. The image is added only when the resource lookup returns
          // a stream.
          var logo = System.Windows.Application.GetResourceStream(new Uri(@"pack://application:,,,/VelneTra;component/Images/losovani-header.jpg"));
          if (logo != null)
          {
              iTextSharp.text.Image jpg = iTextSharp.text.Image.GetInstance(logo.Stream);
              jpg.ScalePercent(94f);
              jpg.Alignment = iTextSharp.text.Image.UNDERLYING;
              jpg.SetAbsolutePosition(10, 10);
              writer.DirectContentUnder.AddImage(jpg);
          }

      }
  }
}
