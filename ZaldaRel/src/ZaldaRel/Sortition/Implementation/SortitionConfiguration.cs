/*
 * Describes one sortition setup with a name, racer bounds, a type and an optional external id, and
 * turns one-letter codes into SortitionType values.
 */
using System;
using VelneTra.Sortition.Model;

namespace ZaldaRel.Sortition.Implementation
{
	public class SortitionConfiguration
	{
		public int Id
		{
			get;
			set;
		}
		public string Name
		{
			get;
			set;
		}
		public int MinRacers
		{
			get;
			set;
		}
		public int MaxRacers
		{
			get;
			set;
		}
		public SortitionType SortitionType
		{
			get;
			set;
		}
		public String Description
		{
			get;
			set;
		}

		public int? ExternalId
		{
			get;
			set;
		}


        /// <summary>
        /// Matches only the exact, case-sensitive codes C, S, R, M, E and T. Any other text,
        /// including null or a lowercase letter, yields SortitionType.NotDefined.
        /// </summary>
        public static SortitionType FromString(string value)
        {
            var type = SortitionType.NotDefined;

            switch (value)
            {
                case "C":
                    type = SortitionType.Combined;
                    break;
				case "S":
                    type = SortitionType.SingleElimination;
                    break;
				case "R":
                    type = SortitionType.RoundRobin;
                    break;
				case "M":
                    type = SortitionType.Match;
                    break;
				case "E":
					type = SortitionType.CombinedSingleElimination;
					break;
				case "T":
					type = SortitionType.CombinedRoundRobin;
					break;

            }

            return type;
        }

		public SortitionConfiguration()
		{
			ExternalId = null;
		}

		/// <summary>
		/// Copies all seven properties one by one into a new instance. A property added to the
		/// class must also be added here, or the clone silently drops it.
		/// </summary>
		public SortitionConfiguration Clone()
		{
			SortitionConfiguration copy = new SortitionConfiguration();

			copy.Id = this.Id;
			copy.Name = this.Name;
			copy.MinRacers = this.MinRacers;
			copy.MaxRacers = this.MaxRacers;
			copy.SortitionType = this.SortitionType;
			copy.Description = this.Description;
			copy.ExternalId = this.ExternalId;

			return copy;
		}
	}
}
