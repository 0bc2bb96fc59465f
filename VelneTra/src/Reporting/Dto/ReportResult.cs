/*
 * Records the outcome of a report export: a success flag, a message for the user and the report
 * file path, all set once by the constructor.
 */
namespace VelneTra.Reporting.Dto
{
	public class ReportResult
	{
		public bool Succesfull { get; private set; }

		public string Message { get; private set; }

		public string ReportPath { get; private set; }

		public ReportResult(bool sucessfull, string message, string reportPath )
		{
			this.Succesfull = sucessfull;
			this.Message = message;
			this.ReportPath = reportPath;
		}

    }
}
