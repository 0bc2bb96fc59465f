using System;
using System.Dynamic;
using System.IO;
using System.Windows;
using EvidenceTranserObjects;
using iTextSharp.text;
using iTextSharp.text.pdf;
using VelneTra.Dto;
using VelneTra.Localization;
using VelneTra.Reporting.Dto;
using ZaldaRel.Sortition.Implementation.Combined;
using Org.BouncyCastle.Security;
using Sortition.Implementation.RoundRobin;
using Sortition.Implementation.Combined;
using VelneTra.Properties;
using VelneTra.Helpers;

namespace VelneTra.Reporting.Pdf
{
	public class CombinedPdfExporter : ISortitionPdfExporter
	{
		private const int SPIDER_LIMIT = 10;

		private readonly SortitionInfo sortitionInfo;
		private readonly string path;

		/// <summary>
		/// Rejects any sortition that is not combined, so the later casts to CombinedSortition
		/// cannot fail.
		/// </summary>
		public CombinedPdfExporter(SortitionInfo sortitionInfo, string path)
		{
			var sort = sortitionInfo.Sortition as CombinedSortition;
			if (sort == null)
			{
				throw new InvalidParameterException("Must be CombinedSortition");
			}
			this.sortitionInfo = sortitionInfo;
			this.path = string.IsNullOrEmpty(path) ? Settings.Default.EXPORT_PATH : path;
		}

		public ReportResult Export()
		{
			string name = (sortitionInfo.Sortition.Event == null ? string.Empty : sortitionInfo.Sortition.Event.Name) + "_" + sortitionInfo.LongDescription;
			// Colons are removed because Windows file names cannot contain them.
			string pdfFilePath = Path.Combine(path, name.Replace(":", "") + ".pdf");
			// FileMode.Create overwrites an existing file with the same name.
			FileStream pdfStream = new FileStream(pdfFilePath, FileMode.Create);
			Document doc = null;
			try
			{
				doc = new Document(PageSize.A4.Rotate());
				doc.SetMargins(10, 10, 100, 10);
				PdfWriter writer = PdfWriter.GetInstance(doc, pdfStream);
				doc.Open();

				//Export results of each round robin
				int count = 0;
				// Groups share a block through ExportNext while the running racer total stays
				// below SPIDER_LIMIT. Once the total reaches it, the group is written with Export
				// and the count restarts at that group's size. For groups of 4, 4 and 3: Export
				// (4), then ExportNext (8), then Export (11, reset to 3). A group with zero racers
				// leaves the count at 0, so the next group takes the first branch too.
				foreach (var sortit in ((CombinedSortition)sortitionInfo.Sortition).QualificationSortitions.Values)
				{
					IPdfExportHandler exportHandler = new PdfTableExportHandler(sortitionInfo, sortit);
					if (count == 0)
					{
						//Exporting one round robin
						exportHandler.Export(doc, writer, false);
						count += sortit.Racers.Count;
					}
					else
					{
						//there must be at least two round robins
						count += sortit.Racers.Count;
						if (count < SPIDER_LIMIT)
							exportHandler.ExportNext(doc, writer);
						else
						{
							exportHandler.Export(doc, writer, false);
							//Exporting new round robin
							count = sortit.Racers.Count;
						}
					}
				}

				//Export spider diagram
				SpiderToPdf.AppCombinedPageSpider(sortitionInfo, ((CombinedSortition)sortitionInfo.Sortition).FinalSortition, doc, writer);

			}
			finally
			{
				// Closing the document also finishes the writer and the file.
				doc.Close();
			}
			return new ReportResult(true, "Bylo vytvořeno pdf: " + pdfFilePath, pdfFilePath);
		}

		/// <summary>
		/// Writes into the caller's document with the caller's writer, which must already be open
		/// with that writer attached. Without a document, one is opened on name.pdf in the folder.
		/// </summary>
		public Document Export(string name, Document doc, ref FileStream outputStream, ref PdfWriter pdfWriter)
		{
			string pdfFilePath = Path.Combine(path, name + ".pdf");
			try
			{
				if (doc == null)
				{
					outputStream = new FileStream(pdfFilePath, FileMode.Create);
					doc = new Document(PageSize.A4.Rotate());
					doc.SetMargins(10, 10, 100, 10);
					pdfWriter = PdfWriter.GetInstance(doc, outputStream);
					doc.Open();
				}

				doc.NewPage();

				//Export results of each round robin
				int count = 0;
				foreach (var sortit in ((CombinedSortition)sortitionInfo.Sortition).QualificationSortitions.Values)
				{
					IPdfExportHandler exportHandler = new PdfTableExportHandler(sortitionInfo, sortit);
					if (count == 0)
					{
						//Exporting one round robin
						exportHandler.Export(doc, pdfWriter, false);
						count += sortit.Racers.Count;
					}
					else
					{
						//there must be at least two round robins
						count += sortit.Racers.Count;
						if (count < SPIDER_LIMIT)
							exportHandler.ExportNext(doc, pdfWriter);
						else
						{
							exportHandler.Export(doc, pdfWriter, false);
							//Exporting new round robin
							count = sortit.Racers.Count;
						}
					}
				}

				//Export spider diagram
				SpiderToPdf.AppCombinedPageSpider(sortitionInfo, ((CombinedSortition)sortitionInfo.Sortition).FinalSortition, doc, pdfWriter);
			}
			finally
			{
			}
			return doc;
		}
	}
}
