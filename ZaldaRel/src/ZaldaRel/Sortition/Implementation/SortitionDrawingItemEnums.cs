/*
 * Identifies which of a fight's two slots a racer occupies, and the kind of drawing item.
 */
using EvidenceTranserObjects;


namespace ZaldaRel.Sortition.Implementation
{
    public enum FightRacerPosition
    {
        Racer1 = 0,
        Racer2 = 1
    }

    public enum SortitionDrawingItemType
    {
        Fight,
        DropLabel
    }
}
