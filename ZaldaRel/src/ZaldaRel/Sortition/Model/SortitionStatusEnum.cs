/*
 * Status values rise with progress; CombinedSortition compares them by this order.
 */
namespace ZaldaRel.Sortition.Model
{
    public enum SortitionStatusEnum
    {
        Incomplete = 0,
        ReadyForRace = 1,
        Running = 2,
        ManualResultCorrectionNecessary = 3,
        Finshed = 4
    }
}
