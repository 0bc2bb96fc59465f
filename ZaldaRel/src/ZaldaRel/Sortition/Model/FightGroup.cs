/*
 * A named node holding fights and child groups keyed by string. Both collections are created once
 * and returned as the same instances, so callers fill them in place.
 */
using System.Collections.Generic;
using VelneTra.Sortition;
using Sortition.Model;

namespace ZaldaRel.Sortition.Model
{
    public class FightGroup
    {
		private IDictionary<string, FightGroup> subgroups = new Dictionary<string, FightGroup>();

		private IList<Fight> fights = new List<Fight>();
        
        public FightGroup(string name)
        {
            Name = name;
        }

        public string Name { get; set; }

		public IDictionary<string, FightGroup> Subgroups 
		{
			get { return subgroups; }
		}

		public IList<Fight> Fights
		{
			get { return fights; }
		}

	}
}
