/*
 * Holds a club's id, name, an order value and an eight-entry integer standing list, all set to
 * zero by the constructor.
 */
using System.Collections.Generic;
using EvidenceTranserObjects;

namespace VelneTra.Dto
{
    public class ClubStanding
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public List<int> Standing { get; set; }
        public int Order { get; set; }   

        public ClubStanding()
        {
            Standing = new List<int>();
            // Pre-fills exactly eight zeros so callers can read or set indexes 0 to 7 without
            // adding entries first.
            for (int i = 0; i < 8; i++)
                Standing.Add(0);
            Order = 0; 
        }
    }
}
