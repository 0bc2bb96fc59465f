/*
 * Event data naming a sortition, one of its fights, a racer and that racer's FightRacerPosition in
 * the fight. The parameterless constructor leaves every value at its default so the properties can
 * be set one by one, while the other constructor sets all four.
 */
using System;
using ZaldaRel.Sortition.Implementation;

namespace ZaldaRel.Sortition.Events
{
    public class FightRacerUpdatedEventArgs : EventArgs
    {
        public int SortitionId { get; set; }
        public int SortitionFightId { get; set; }
        public int RacerId { get; set; }
        public FightRacerPosition FightRacerPosition { get; set; }

        public FightRacerUpdatedEventArgs() { }

        public FightRacerUpdatedEventArgs(int sortitionId, int sortitionFightId, int racerId, FightRacerPosition fightRacerPosition)
        {
            this.SortitionId = sortitionId;
            this.SortitionFightId = sortitionFightId;
            this.RacerId = racerId;
            this.FightRacerPosition = fightRacerPosition;
        }

    }
}
