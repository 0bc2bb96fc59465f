using EvidenceTranserObjects;

namespace ZaldaRel.Sortition.Model
{
    /// <summary>
    /// One numbered drop label of a single elimination bracket and the racer assigned to it.
    /// </summary>
    public class DropLabelInfo
    {
        public DropLabelInfo(int id)
        {
            this.Id = id;
        }

        public int Id { get; set; }

        public UserDto AssignedUser { get; set; }

        public DropLabelInfo Copy()
        {
            return new DropLabelInfo(Id) { AssignedUser = AssignedUser };
        }
    }
}
