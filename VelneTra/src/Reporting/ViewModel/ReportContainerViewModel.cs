/*
 * Carries a settable list of sortition report records, which stays null until assigned.
 */
using VelneTra.Reporting.Dto;
using System.Collections.Generic;

namespace VelneTra.Reporting.ViewModel
{
  public class ReportContainerViewModel
  {
    public IList<SortitionReportDto> ReportData { get; set; }
  }
}
