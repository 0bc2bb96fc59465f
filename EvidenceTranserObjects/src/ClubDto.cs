/*
 * Holds a club's name, address, contact details, identifiers such as Ico, Dic and UnionId, and an
 * account number, along with Ids for its location, contact person and parent organisation. None of
 * its members carry data-contract attributes. No constructor sets defaults, so the string members
 * start as null and the Id members as 0.
 */
namespace EvidenceTranserObjects
{
    public class ClubDto : BaseDto
    {
        public string Name { get; set; }
        public int LocationId { get; set; }
        public int ContactPersonId { get; set; }
        public int ParentOrganisationId { get; set; }
        public string Street { get; set; }
        public string Number { get; set; }
        public string City { get; set; }
        public string ZipCode { get; set; }
        public string CityArea { get; set; }
        public string Description { get; set; }
        public string Www { get; set; }
        public string UnionId { get; set; }
        public string Phone { get; set; }
        public string PhoneMobil { get; set; }
        public string Mail { get; set; }
        public string Ico { get; set; }
        public string Dic { get; set; }
        public string AccountNumber { get; set; }
        public string Status { get; set; }
        public string Logo { get; set; }

        public override string Caption
        {
            get { return Name; }
        }
    }
}
