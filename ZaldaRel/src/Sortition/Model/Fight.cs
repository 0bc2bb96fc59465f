/*
 * Fight holds one pairing of two racers, its Sequence, an optional result and a comment. Equals
 * and GetHashCode look only at Sequence and the exact runtime type, so fights with different
 * racers but the same Sequence count as equal in sets and dictionaries.
 */
using EvidenceTranserObjects;
using Sortition.Dto;

namespace Sortition.Model
{
    public class Fight 
    {
        public virtual int Id { get; set; }
        public int Sequence { get; set; }
        public UserDto Racer1 { get; set; }
        public UserDto Racer2 { get; set; }
        public FightResultDto FightResult { get; set; }
        public string Comment { get; set; }
        public bool Finished
        {
            get
            {
                // A result with only one of Winner or Loser set still counts as unfinished.
                return this.FightResult != null && this.FightResult.Winner != null && this.FightResult.Loser != null;                
            }
        }
        public override bool Equals(object obj)
        {
            if (obj == null || GetType() != obj.GetType())
            {
                return false;
            }
            return this.Sequence == ((Fight)obj).Sequence;
        }

        public override int GetHashCode()
        {
            // Uses only Sequence, so fights that are Equal get the same hash code.
            return this.Sequence.GetHashCode();
        }

        public virtual Fight Copy()
        {
            Fight copyOfMe = new Fight();

            copyOfMe.Id = this.Id;
            copyOfMe.Sequence = this.Sequence;
            // Racer1 and Racer2 must be set before Copy, because both are copied with no null
            // check, unlike FightResult.
            copyOfMe.Racer1 = this.Racer1.Copy();
            copyOfMe.Racer2 = this.Racer2.Copy();
            copyOfMe.FightResult = this.FightResult == null ? null : this.FightResult.Copy();
            copyOfMe.Comment = this.Comment;

            return copyOfMe;
        }
    }
}
