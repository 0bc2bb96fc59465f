/*
 * Base for sortition builders. It keeps the racer list, a reordered list of the same racers and a
 * parameter dictionary read through CheckParameters. Racers must be set before ShuffleRacers runs,
 * because that method reads Racers and replaces ShuffeledRacers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvidenceTranserObjects;
using ZaldaRel.Sortition.Model;
using Sortition.Model;
using Sortition;

namespace ZaldaRel.Sortition.Implementation
{
    public abstract class BaseSortitionBuilder
    {
        protected IList<UserDto>       racers          = new List<UserDto>(0);


        protected IList<UserDto>       shuffeledRacers = new List<UserDto>(0);


        /// <summary>
        /// Setting Racers makes the shuffled list the same instance, until ShuffleRacers replaces
        /// shuffeledRacers with a new list.
        /// </summary>
        public IList<UserDto> Racers
        {
            set { racers = value; shuffeledRacers = racers; }
            get { return racers; }
        }
        public IList<UserDto> ShuffeledRacers
        {
            get { return shuffeledRacers; }
        }

        public IDictionary<string, Object> Parameters { get; set; }

		public virtual void ShuffleRacers ()
		{
			// Racers with a nonzero SortitionNumber keep their given order and go first. Those
			// with zero are passed through SortitionUtils.GetShuffeldList and appended. With three
			// such seeded racers, the first three entries of the result are those racers.
			var seeded = Racers.Where(u => u.SortitionNumber != 0).ToList();

			var notSeeded = Racers.Where(u => u.SortitionNumber == 0).ToList();
			notSeeded = SortitionUtils.GetShuffeldList(notSeeded).ToList();

			seeded.AddRange(notSeeded);

            shuffeledRacers = seeded;
		}

        /// <summary>
        /// Returns true only when Parameters exists, holds the key and the value's lowercased text
        /// is "true", so "True" and "TRUE" also pass; anything else gives false.
        /// </summary>
        protected virtual bool CheckParameters(string key)
        {
            bool shouldBoSeeded = false;
            if (Parameters != null)
            {
                if (Parameters.ContainsKey(key))
                {
                    var parameter = Parameters[key].ToString();
                    if (parameter.ToLower() == "true")
                        shouldBoSeeded = true;
                }
            }
            return shouldBoSeeded;
        }
    }
}
