using System.ComponentModel;
using EvidenceTranserObjects;


namespace Sortition.Dto
{
    /// <summary>
    /// Fight result type
    /// </summary>
    public enum FightResultType
    {
        /// <summary>
        /// Values rise with the strength of the win, so comparing them numerically orders the
        /// result types.
        /// </summary>
        Ippon = 1000,
        Wazari = 100,
        Yuko = 10,
        Hantei = 5,
        /// <summary>
        /// A result whose kind is not known, as read back from the database: the weakest scored
        /// result.
        /// </summary>
        Standard = 1,
        /// <summary>
        /// Negative, so it never outranks a scored result.
        /// </summary>
        NoneOponent = -1
    }

    /// <summary>
    /// Result type for looser
    /// </summary>
    public enum FightLoserResultType
    {
        /// <summary>
        /// The hansoku make values are placed far above Trest.
        /// </summary>
        Trest = 5,
        [Description("Hansoku make")]
        HansokuMake = 1000,
        [Description("Hansoku make (přímé)")]
        HansokuMakePrime = 1001,
        NullUser = -1
    };

    /// <summary>
    /// Data tranfer object for fight result
    /// </summary>
    public class FightResultDto
    {
        /// <summary>
        /// Winner
        /// </summary>
        public UserDto Winner { get; set; }

        /// <summary>
        /// Loser
        /// </summary>
        public UserDto Loser { get; set; }

        /// <summary>
        /// Comment
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// ResultType
        /// </summary>
        public FightResultType? ResultType { get; set; }

        /// <summary>
        /// ResultToLoserType
        /// </summary>
        public FightLoserResultType? ResultLoserType { get; set; }

        /// <summary>
        /// Winner's points - only for round-robin
        /// </summary>
        public decimal WinnerPoints { get; set; }

        /// <summary>
        /// Loser's points - only for round-robin
        /// </summary>
        public decimal LoserPoints { get; set; }

        /// <summary>
        /// Id of the corresponding fight
        /// </summary>
        public int FightId { get; set; }

        /// <summary>
        /// Copy Result DTO object
        /// </summary>
        /// <returns></returns>
        public FightResultDto Copy()
        {
            var newFightResult = new FightResultDto();
            newFightResult.FightId = FightId;
            // A null Winner or Loser stays null in the copy.
            newFightResult.Winner = Winner == null ? null : Winner.Copy();
            newFightResult.Loser = Loser == null ? null : Loser.Copy();
            newFightResult.ResultType = ResultType;
            newFightResult.ResultLoserType = ResultLoserType;
            newFightResult.Comment = Comment;
            newFightResult.WinnerPoints = WinnerPoints;
            newFightResult.LoserPoints = LoserPoints;

            return newFightResult;
        }
    }
}
