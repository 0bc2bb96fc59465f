/*
 * Holds one round's fights under a sequence number; Finished is true only when no fight in Fights
 * has a null FightResult, so a round with no fights counts as finished.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelneTra.Sortition;
using Sortition.Model;

namespace VelneTra.Sortition.Model {
	[Serializable]
	public class Round {
		public int ID { get; set; }

		public int Sequence { get; set; }

		private IList<Fight> fights = new List<Fight>();

		public IList<Fight> Fights {
			get { return fights; }
			set { fights = value; }
		}

		public Round(int sequence) {
			Sequence = sequence;
			Fights = new List<Fight>();
		}

		public bool Finished {
			get { return !Fights.Where(fight => fight.FightResult == null).Any(); }
		}


	}
}
