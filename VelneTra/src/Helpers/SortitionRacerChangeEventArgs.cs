/*
 * Event arguments carrying one SortitionRacerChangeType value, set by the constructor and still
 * settable later.
 */
using System;

namespace VelneTra.Helpers
{
	public class SortitionRacerChangeEventArgs : EventArgs
	{
		public SortitionRacerChangeEventArgs(SortitionRacerChangeType type)
		{
			SortitionRacerChangeType = type;
		}

		public SortitionRacerChangeType SortitionRacerChangeType { get; set; }
	}
}
