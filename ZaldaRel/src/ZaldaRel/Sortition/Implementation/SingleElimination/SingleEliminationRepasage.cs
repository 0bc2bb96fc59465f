/*
 * Two enums configure single-elimination brackets: the repasage mode, and a bracket size whose
 * values equal the racer counts.
 */
namespace ZaldaRel.Sortition.Implementation.SingleElimination
{
    /// <summary>
    /// Repasage type
    /// </summary>
    public enum SingleEliminationRepasage
    {
        NoRepasage = 0,
        Repasage = 1,
        DoubleRepasage = 2,
    }

    public enum SingleEliminationType
    {
        Racers4 = 4,
        Racers8 = 8,
        Racers16 = 16,
        Racers32 = 32,
        Racers64 = 64,
        /// <summary>
        /// The only negative size; it marks a correction bracket.
        /// </summary>
        Correction = -1
    }
}
