/*
 * Names a location with a status and an optional parent location Id, which stays null when unset.
 */
namespace EvidenceTranserObjects
{
    public class LocationDto : BaseDto
    {
        public string Name { get; set; }
        public int? ParentId { get; set; }
        public string Status { get; set; }

        public override string Caption
        {
            get { return Name; }
        }


    }
}
