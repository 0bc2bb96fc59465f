/*
 * Records one synchronization run: its start time, an optional end time, a one-letter Result code
 * and any error message.
 */
using System;

namespace EvidenceTranserObjects
{
    public class SynchronizationInfoDto : BaseDto
    {
        public DateTime StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        public string Result { get; set; }
        public string ErrorMessage { get; set; }

        /// <summary>
        /// Maps the codes F, R and E to their Czech status labels, and any other code gives an
        /// empty string. A null Result throws a NullReferenceException at the first Equals call.
        /// </summary>
        public string ResultDescription
        {
            get
            {
                if (Result.Equals("F")) return "Dokončeno";
                if (Result.Equals("R")) return "Probíhá";
                if (Result.Equals("E")) return "Dokončeno s chybou";
                else return string.Empty;
            }
        }

        public override string Caption
        {
            get { return this.ToString(); }
        }
    }
}
