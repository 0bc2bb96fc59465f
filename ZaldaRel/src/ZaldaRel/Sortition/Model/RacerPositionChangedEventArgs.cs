using System;

namespace ZaldaRel.Sortition.Model
{
    /// <summary>
    /// Carries the source and target drawing items of a drag that moves a racer between bracket
    /// positions.
    /// </summary>
    public class RacerPositionChangedEventArgs : EventArgs
    {
        /// <summary>
        /// The draging source SortitionDrawingItem
        /// </summary>
        public ZaldaRel.Sortition.Implementation.SortitionDrawingItem Source { get; set; }

        /// <summary>
        /// The draging target SortitionDrawingItem
        /// </summary>
        public ZaldaRel.Sortition.Implementation.SortitionDrawingItem Target { get; set; }
    }
}
