/*
 * Event argument that carries one fight result, set by the constructor and writable afterward.
 */
using System;
using Sortition.Dto;

namespace VelneTra.Helpers
{
    public class FightResultEventArgs : EventArgs
    {
        public FightResultDto FightResult { get; set; }

        public FightResultEventArgs(FightResultDto result)
        {
            FightResult = result;
        }
    }
}
