/*
 * Carries one fight's report data as ready-to-print strings: both racers' names, clubs, numbers
 * and result points, the fight sequence and two positions. It also derives a full name for each
 * racer.
 */
using System;
using System.ServiceModel;
using System.Xml.Serialization;
using System.Xml.Schema;
using EvidenceTranserObjects;

namespace VelneTra.Reporting.Dto
{
	[Serializable]
	public class FightReportDto
	{
		public string Racer1Firstname { get; set; }

		public string Racer1Lastname { get; set; }

		public string Racer2Firstname { get; set; }

		public string Racer2Lastname { get; set; }

		public string Racer1Club { get; set; }

		public string Racer2Club { get; set; }

		public string FightSequence { get; set; }

		public string Racer1Number { get; set; }

		public string Racer2Number { get; set; }

		public string Racer1ResultPoints { get; set; }

		public string Racer2ResultPoints { get; set; }

		public string FightPosition1 { get; set; }

		public string FightPosition2 { get; set; }

		/// <summary>
		/// Returns the last name alone when the first name is null or empty, otherwise "Last,
		/// First"; for example, last name "B" and first name "A" give "B, A".
		/// </summary>
		public string Racer1FullName
		{
			get
			{
				if (string.IsNullOrEmpty(Racer1Firstname))
				{
					return Racer1Lastname;
				}
				else
				{
					return Racer1Lastname + ", " + Racer1Firstname;
				}
			}
	    }

		/// <summary>
		/// Follows the same rule as Racer1FullName, using racer 2's fields.
		/// </summary>
		public string Racer2FullName
		{
			get
			{
				if (string.IsNullOrEmpty(Racer2Firstname))
				{
					return Racer2Lastname;
				}
				else
				{
					return Racer2Lastname + ", " + Racer2Firstname;
				}
			}
		}
	}
}
