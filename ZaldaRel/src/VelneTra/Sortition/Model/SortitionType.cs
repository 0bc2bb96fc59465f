/*
 * Lists the sortition systems a category can be drawn in, each with a fixed integer value.
 */
using System.ComponentModel;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using EvidenceTranserObjects;
using ZaldaRel.Sortition;
using ZaldaRel.Sortition.Implementation;
using ZaldaRel.Sortition.Implementation.Combined;
using ZaldaRel.Sortition.Implementation.SingleElimination;
using ZaldaRel.Sortition.Interfaces;
using ZaldaRel.Sortition.Model;
using Sortition;
using Sortition.Extensions;
using Sortition.Implementation.Combined;
using Sortition.Implementation.RoundRobin;
using Sortition.Implementation.SingleElimination;
using Sortition.Model;


namespace VelneTra.Sortition.Model
{
    /// <summary>
    /// NotDefined is zero, so it is the value of any unset field of this type.
    /// </summary>
    public enum SortitionType
    {
        [Description("")]
        NotDefined = 0,
        [Description("")]
        RoundRobin = 1,
        [Description("")]
        SingleElimination = 2,

        [Description("")]
        SingleEliminationCorrection = 3,
        [Description("")]
        SingleEliminationCorrectionRepassage = 4,
        /// <summary>
        /// CombinedSortition reports this value for round-robin groups that feed a
        /// single-elimination final.
        /// </summary>
        [Description("")]
        Combined = 5,
        [Description("")]
        Match = 6,
        [Description("")]
        CombinedRoundRobin = 7,
        [Description("")]
        CombinedSingleElimination = 8,
        /// <summary>
        /// Draw systems of other federations; the program's drawing screens give them no tooltip.
        /// </summary>
        [Description("")]
        Regular = 9,
        /// <summary>
        /// Like Regular and CompFed, a separate system with its own fixed value.
        /// </summary>
        [Description("")]
        Altai = 10,
        [Description("")]
        CompFed = 11
    }
}
