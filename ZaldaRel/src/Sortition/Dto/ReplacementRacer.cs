using EvidenceTranserObjects;


namespace Sortition.Dto
{
    /// <summary>
    /// Racer standing in for a missing competitor
    /// </summary>
    public class ReplacementRacer : UserDto
    {
        /// <summary>
        /// Every replacement racer gets -1 for both ids, so all of them share the same ids.
        /// </summary>
        public ReplacementRacer()
        {
            Id = -1;
            UsersRegistrationId = -1;
        }
    }
}
