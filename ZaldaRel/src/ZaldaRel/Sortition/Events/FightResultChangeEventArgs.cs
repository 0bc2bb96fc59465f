/*
 * Event data that pairs a fight result with the sortition it belongs to and that sortition's id.
 * The constructor sets all three, and they stay writable afterwards.
 */
using System;
using Sortition.Dto;
using EvidenceTranserObjects;

namespace ZaldaRel.Sortition.Events
{
    public class FightResultChangeEventArgs : EventArgs
    {
        public FightResultDto FightResult { get; set; }
        public int SortitionId { get; set; }
        public global::Sortition.ISortition Sortition { get; set; }

        public FightResultChangeEventArgs(global::Sortition.ISortition sortition, int sortitionId, FightResultDto result)
        {
            this.SortitionId = sortitionId;
            this.FightResult = result;
            this.Sortition = sortition;
        }
    }
}
