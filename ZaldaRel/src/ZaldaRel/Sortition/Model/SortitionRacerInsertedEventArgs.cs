/*
 * Event data carrying the inserted racer, which is fixed by the constructor and exposed read-only
 * through Racer.
 */
using System;
using EvidenceTranserObjects;

namespace ZaldaRel.Sortition.Model
{
    public class SortitionRacerInsertedEventArgs : EventArgs
    {
        public SortitionRacerInsertedEventArgs(UserDto racer)
        {
            this.racer = racer;
        }


        readonly UserDto racer = null;

        public UserDto Racer
        {
            get { return racer; }
        }

    }
}
