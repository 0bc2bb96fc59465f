/*
 * Event argument that carries one user record, set by the constructor and writable afterward.
 */
using Sortition.Dto;
using System;

namespace VelneTra.Helpers
{
    public class UserDtoEventArgs : EventArgs
    {
        public EvidenceTranserObjects.UserDto User { get; set; }

        public UserDtoEventArgs(EvidenceTranserObjects.UserDto user)
        {
            User = user;
        }
    }
}
