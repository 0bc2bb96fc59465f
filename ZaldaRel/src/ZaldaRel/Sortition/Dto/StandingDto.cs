/*
 * Holds one racer's standing (match, win and loss counts plus decimal points) and a comparer that
 * ranks standings by wins, then by points.
 */
using System;
using System.Collections.Generic;

using EvidenceTranserObjects;

namespace ZaldaRel.Sortition.Dto
{
    public class StandingDto
    {
        public class ByPointComparer : IComparer<StandingDto>
        {
            public int Compare(StandingDto x, StandingDto y)
            {
                // Ascending order puts fewer wins first: 3 wins against 5 gives a negative result,
                // and equal wins fall back to comparing points.
                int result = x.Wins.CompareTo(y.Wins);
                if (0 == result)
                {
                    result = x.Points.CompareTo(y.Points);
                }
                return result;
            }
        }

        public UserDto Racer { get; set; }
        public decimal Points { get; set; }
        public int Matches { get; set; }
        public int Wins { get; set; }
        public int Looses { get; set; }

        public override string ToString()
        {
            return base.ToString();
        }
    }
}
