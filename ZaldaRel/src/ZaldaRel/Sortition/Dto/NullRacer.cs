/*
 * A UserDto whose Id and UsersRegistrationId are both -100, used to fill an empty racer slot.
 */
using EvidenceTranserObjects;

namespace ZaldaRel.Sortition.Dto
{
    public class NullRacer : UserDto
    {
        public NullRacer()
        {
            this.Id = -100;
            this.UsersRegistrationId = -100;
        }
    }
}
