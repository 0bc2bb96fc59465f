/*
 * Event arguments carrying an optional fight result type and an optional loser result type, either
 * of which may be null.
 */
namespace VelneTra.Helpers
{
    using System;

    using global::Sortition.Dto;

    public class ResultTypeArgs : EventArgs
    {
        public ResultTypeArgs(FightResultType? type, FightLoserResultType? losertype)
        {
            FightResultType = type;
            FightLoserResultType = losertype;
        }
        public FightResultType? FightResultType { get; set; }
        public FightLoserResultType? FightLoserResultType { get; set; }
    }
}
