/*
 * Runs a combined competition: named round-robin qualification groups are registered along with
 * their finish events. When the last group finishes, the configured qualification rules copy
 * placed racers into the first round of a single-elimination final. The combined status comes from
 * the groups' lowest and highest statuses and, once the groups are done, from the final. Winners
 * come from the final, while the flat Fights and Rounds lists cannot be read, so callers go
 * through QualificationSortitions and FinalSortition. Filling reads both CombinedSortitionSystem
 * and FinalSortition.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvidenceTranserObjects;
using VelneTra.Sortition.Model;
using ZaldaRel.Sortition;
using ZaldaRel.Sortition.Implementation;
using ZaldaRel.Sortition.Implementation.Combined;
using ZaldaRel.Sortition.Implementation.SingleElimination;
using ZaldaRel.Sortition.Interfaces;
using ZaldaRel.Sortition.Model;
using Sortition.Dto;
using Sortition.Implementation.SingleElimination;
using Sortition.Model;


namespace Sortition.Implementation.Combined
{
    public class CombinedSortition : AbstractSortition
    {
        /// <summary>
        /// Access to list of sortitions configured inside CombinedSortition system
        /// </summary>
        private readonly List<CombinedSortitionSystem> configuredSortitionSystems;

        #region Private fields

        /// <summary>
        /// Groups keyed by their Name; AddQualificationSortition is the only method here that adds
        /// to it.
        /// </summary>
        private IDictionary<string, CombinedRoundRobinSortition> qualificationSortitions = new Dictionary<string, CombinedRoundRobinSortition>(0);
        /// <summary>
        /// Set through FinalSortition and read by filling, by GetStatus and by Winners.
        /// </summary>
        private SingleEliminationSortition finalSortition = null;

        #endregion


        #region Constructors

        /// <summary>
        /// Racers and parameters go to the base constructor; groups and the final are attached
        /// afterwards.
        /// </summary>
        public CombinedSortition(IList<UserDto> users, IDictionary<string, object> parameters)
            : base(users, parameters)
        {
        }

        public CombinedSortition()
        {
            foreach (var qualificationSortition in QualificationSortitions.Values)
                qualificationSortition.SortitionFinished += RoundRobin_SortitionFinished;
        }

        #endregion

        #region Events

        /// <summary>
        /// Inform when the final grid was filled
        /// </summary>
        public event EventHandler<EventArgs> SortitionFinalFilled = null;
        #endregion

        #region Public properties

        public override SortitionType SortitionType
        {
            get
            {
                return SortitionType.Combined;
            }
        }

        public override string SortitionTypeCode
        {
            get
            {
                return "COMBN";
            }
        }

        /// <summary>
        /// Access to Combined sortition system to properly initialize combined competition
        /// </summary>
        public ICombinedSortitionSystem CombinedSortitionSystem { get; set; }

        /// <summary>
        /// Readonly
        /// </summary>
        public override IList<Fight> Fights
        {
            // Throws on every read, because a combined sortition has no single fight list; fights
            // are read from each group and from the final.
            get { throw new InvalidOperationException("Cannot call property in this context"); }
        }

        /// <summary>
        /// Readonly
        /// </summary>
        public override IList<Round> Rounds
        {
            get { throw new InvalidOperationException("Cannot call property in this context"); }
        }

        /// <summary>
        /// Return Qualification sortitions
        /// </summary>
        public IDictionary<string, CombinedRoundRobinSortition> QualificationSortitions
        {
            get { return qualificationSortitions; }
        }

        /// <summary>
        /// Final sorititon
        /// </summary>
        public SingleEliminationSortition FinalSortition
        {
            get { return finalSortition; }
            set { finalSortition = value; }
        }

        /// <summary>
        /// Changes are allowed
        /// </summary>
        public override bool ChangesAllowed
        {
            get
            {
                // True only while GetStatus reports Incomplete or ReadyForRace; groups in mixed
                // progress report Running, so they block changes.
                return Status == SortitionStatusEnum.Incomplete || Status == SortitionStatusEnum.ReadyForRace;
            }
        }

        /// <summary>
        /// Sortition is qualification is finished
        /// </summary>
        public bool QualificationFinished
        {
            // True when no fight in any group lacks a FightResult, and also true when no group is
            // registered.
            get { return QualificationSortitions.Values.SelectMany(s => s.Fights).Where(e => e.FightResult == null).Select(e => e).Any() == false; }
        }

        /// <summary>
        /// Winners
        /// </summary>
        public override IList<WinnerOrderDto> Winners
        {
            get
            {
                // Recomputed from the final's bracket on every read, so the results follow any
                // later change to the final.
                SingleEliminationResultCalculator resultCalculator = new SingleEliminationResultCalculator(finalSortition);
                return resultCalculator.GetResults().Results;
            }
            set
            {                
                throw new InvalidOperationException("Cannot set the Winners.");                
            }
        }

        /// <summary>
        /// Combined sortition status
        /// </summary>
        public override SortitionStatusEnum Status
        {
            get { return GetStatus(); }
        }
        #endregion


        #region Public methods

        public void AddQualificationSortition(CombinedRoundRobinSortition sortition)
        {
            // The finish handler is attached before the Add; a name already in the dictionary
            // makes Add throw, and the handler stays attached.
            sortition.SortitionFinished += RoundRobin_SortitionFinished;
            qualificationSortitions.Add(sortition.Name, sortition);
        }

        protected void RoundRobin_SortitionFinished(object source, EventArgs args)
        {
            // Every group that finishes triggers an attempt, but only the last one gets past the
            // QualificationFinished check.
            FillFinalSortition();
        }

        #endregion


        #region Private methods

        private void FillFinalSortition()
        {
            if (QualificationFinished == false)
                return;

            try
            {
                // Each rule is (group name, 1-based place in that group's Winners, 1-based fight
                // in the final's first round, slot). For example, ("A", 2, 3, 1) puts group A's
                // second-placed racer into Racer1 of the third fight.
                IList<Tuple<string, int, int, int>> qualificationRules = CombinedSortitionSystem.QualificationRules;

                foreach (Tuple<string, int, int, int> qualificationRule in qualificationRules)
                {
                    // Rules whose group name is the text "null" leave their slot unfilled.
                    if (qualificationRule.Item1.Equals("null") == false)
                    {
                        if (qualificationRule.Item4 == 1)
                        {
                            // A rule that fails, for instance with an index beyond the group's
                            // Winners or beyond the fight list, is skipped silently and the loop
                            // goes on.
                            try
                            {
                                FinalSortition.Rounds[0].Fights[qualificationRule.Item3 - 1].Racer1 =
                                    QualificationSortitions[qualificationRule.Item1].Winners[qualificationRule.Item2 - 1].
                                        Racer;
                            }
                            catch { }
                        }
                        else
                        {
                            try
                            {
                                FinalSortition.Rounds[0].Fights[qualificationRule.Item3 - 1].Racer2 =
                                    QualificationSortitions[qualificationRule.Item1].Winners[qualificationRule.Item2 - 1].
                                        Racer;
                            }
                            catch { }
                        }
                    }
                }

                // Reached only when reading the rules did not throw; an exception outside the
                // per-rule blocks ends the fill without raising either notification.
                if (SortitionFinalFilled != null)
                    SortitionFinalFilled(this, new EventArgs());

                this.OnSortitionChanged();
            }
            catch (Exception)
            {
            }
        }

        private SortitionStatusEnum GetStatus()
        {
            SortitionStatusEnum status;
            // Enum order runs from Incomplete to Finshed, so this is the least advanced group;
            // with no groups, FirstOrDefault yields Incomplete.
            SortitionStatusEnum qualificationStatus = QualificationSortitions.Values.OrderBy(qs => qs.Status).Select(qs => qs.Status).FirstOrDefault();
            SortitionStatusEnum qualificationHighestStatus = QualificationSortitions.Values.OrderByDescending(qs => qs.Status).Select(qs => qs.Status).FirstOrDefault();

            // While the least advanced group has not finished, the combined status follows that
            // group; after that it follows the final's status.
            if (qualificationStatus == SortitionStatusEnum.Incomplete || qualificationStatus == SortitionStatusEnum.ReadyForRace || qualificationStatus == SortitionStatusEnum.Running)
                status = qualificationStatus;
            else
            {
                if (FinalSortition.Status == SortitionStatusEnum.Finshed)
                    status = SortitionStatusEnum.Finshed;
                else
                    status = SortitionStatusEnum.Running;
            }

            // Mixed progress counts as running. For example, groups at ReadyForRace and Finshed
            // give a lowest of ReadyForRace and a highest of Finshed, so the result is Running.
            if (qualificationStatus == SortitionStatusEnum.ReadyForRace && (qualificationHighestStatus == SortitionStatusEnum.Running || qualificationHighestStatus == SortitionStatusEnum.Finshed))
                status = SortitionStatusEnum.Running;


            return status;
        }
        #endregion
    }
}
