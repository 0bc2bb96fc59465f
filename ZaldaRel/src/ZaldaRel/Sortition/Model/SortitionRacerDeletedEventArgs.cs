/*
 * Event data for a racer deletion; it adds no members to EventArgs.
 */
using System;
using EvidenceTranserObjects;

namespace ZaldaRel.Sortition.Model
{
    public class SortitionRacerDeletedEventArgs:EventArgs
    {
    }
}
