/*
 * Provides the shared single-elimination logic: recording fight results, deriving status and
 * ranking from the rounds, and moving racers between fights and drop labels. A sortition may own a
 * CorrectionSortition and may be built with a parent reference. A result recorded in the main
 * sortition passes its fight to CheckCorrections, which calls the virtual hooks
 * CheckFightForCorrection, CreateCorrections and CreateRepassage depending on the round the fight
 * belongs to. The hooks are empty here and derived classes fill them in. Status, ChangesAllowed
 * and Winners are recomputed from the fights on each read, and both constructors create fight
 * groups A to D.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sortition.Model;
using ZaldaRel.Sortition.Implementation;
using ZaldaRel.Sortition.Model;
using ZaldaRel.Sortition.Dto;
using VelneTra.Sortition.Model;
using ZaldaRel.Sortition.Implementation.SingleElimination;
using ZaldaRel.Sortition.Events;
using Sortition.Dto;
using log4net;
using EvidenceTranserObjects;

namespace Sortition.Implementation.SingleElimination
{
    public abstract class SingleEliminationSortition : AbstractSortition
    {
        public event EventHandler<EventArgs> CorrectionSortitionChanged;
        public event EventHandler<FightResultChangeEventArgs> CorrectionSortitionFightResultChanged;
        public event EventHandler<EventArgs> CorrectionSortitionFinished;

        private SingleEliminationType singleEliminationType;
        /// <summary>
        /// Set once by the constructor; null for a sortition built without a parent.
        /// </summary>
        protected readonly SingleEliminationSortition correctionSortitionParent;
        private readonly DropLabelCollection dropLabels = new DropLabelCollection();
        /// <summary>
        /// Filled with groups A, B, C and D by Initialize in both constructors.
        /// </summary>
        private IDictionary<string, FightGroup> groups = new Dictionary<string, FightGroup>();

        public SingleEliminationSortition()
        {
            Initialize();
            this.correctionSortitionParent = null;
        }

        public SingleEliminationSortition(SingleEliminationSortition correctionSortitionParent)
        {
            Initialize();
            this.correctionSortitionParent = correctionSortitionParent;
        }

        /// <summary>
        /// Both repassage kinds turn the correction sortition on, and any other RepassageType
        /// leaves it off; UseRepassage applies the same test.
        /// </summary>
        public virtual bool UseCorrectionSortition
        {
            get
            {
                return RepassageType == SingleEliminationRepasage.Repasage || RepassageType == SingleEliminationRepasage.DoubleRepasage;
            }
        }

        public SingleEliminationRepasage RepassageType { get; set; }

        public virtual bool UseRepassage
        {
            get
            {
                return RepassageType == SingleEliminationRepasage.Repasage || RepassageType == SingleEliminationRepasage.DoubleRepasage;
            }
        }

        /// <summary>
        /// CheckCorrections, AddCorrectionResult and GetStatus each treat null here as having no
        /// correction sortition.
        /// </summary>
        public SingleEliminationSortition CorrectionSortition { get; set; }


        public DropLabelCollection DropLabels
        {
            get { return dropLabels; }
        }

        public SingleEliminationSortition CorrectionSortitionParent
        {
            get { return correctionSortitionParent; }
        }

        public IList<DropLabelInfo> DropLabelsList
        {
            get
            {
                return this.dropLabels.DropLabels;
            }
        }

        public override SortitionType SortitionType
        {
            get { return SortitionType.SingleElimination; }
        }

        public virtual SingleEliminationType SingleEliminationType
        {
            get
            {
                return singleEliminationType;
            }
        }

        public virtual IDictionary<string, FightGroup> Groups
        {
            get
            {
                return groups;
            }
        }

        public override bool HasVariants
        {
            get { return true; }
        }

        public override IList<WinnerOrderDto> Winners
        {
            get
            {
                // A new SingleEliminationResultCalculator runs on every read, so the ranking
                // always matches the current fight results.
                SingleEliminationResultCalculator calculator = new SingleEliminationResultCalculator(this);
                ResultInfo result = calculator.GetResults();
                return result.Results;
            }
            set
            {
                throw new InvalidOperationException("Cannot set the Winners.");
            }
        }

        public override bool ChangesAllowed
        {
            get
            {
                // Changes stay allowed until either the first round has a result with both winner
                // and loser that is not a NoneOponent walkover, or any fight in the round with
                // Sequence 2 has a result of any kind. Walkovers alone in the first round do not
                // lock the sortition.
                bool result = false;
                //Erster Durchgang
                result = Rounds[0].Fights.Where(fight => fight.FightResult != null && fight.FightResult.Winner != null && fight.FightResult.Loser != null &&
                                                fight.FightResult.ResultType != FightResultType.NoneOponent)
                                                .Select(fight => fight.FightResult).Any();
                if (!result)
                {
                    result = Rounds.Where(round => round.Sequence == 2).SelectMany(round => round.Fights, (round, res) => new { round, res }).Where(e => e.res.FightResult != null).Select(e => e.res.FightResult).Any();
                }
                return !result;
            }
        }

        public override SortitionStatusEnum Status
        {
            get { return GetStatus(); }
        }

        public override void AddResult(FightResultDto result)
        {
            // Single throws unless exactly one fight has this id, so a result for an unknown fight
            // stops here before anything is changed.
            Fight fight = Fights.Where(f => f.Id == result.FightId).Single();
            fight.FightResult = result;
            // The same fight is looked up again and handed to CheckCorrections, which may create
            // correction or repassage fights from it.
            Fight correctedFight = Fights.Where(f => f.Id == result.FightId).SingleOrDefault();
            CheckCorrections(correctedFight);
            OnFightResultChanged(new FightResultChangeEventArgs(this, Id, result));
            // Any exception raised while evaluating the status or in the finished handlers is
            // swallowed, so the stored result and the change event stand either way.
            try
            {
                if (Status == SortitionStatusEnum.Finshed)
                {
                    OnSortitionFinished(new EventArgs());
                }
            }
            catch { }
        }

        public override void ChangeSortitionRacer(SortitionDrawingItem source, SortitionDrawingItem target)
        {
            UpdateSortitionRacer(source, target);
        }

        private void UpdateSortitionRacer(SortitionDrawingItem source, SortitionDrawingItem target)
        {
            // Dragging a fight racer onto a drop label assigns that label a copy of Racer1 when
            // the position is 0, and of Racer2 for any other position. Dragging a label onto a
            // fight clears the label's assignment. Other pairings only raise SortitionChanged.
            if (target.ItemType == SortitionDrawingItemType.DropLabel && source.ItemType == SortitionDrawingItemType.Fight)
            {
                DropLabelInfo info = DropLabels[target.DropLabel.Id];
                info.AssignedUser = source.FightRacerPosition == 0 ?
                                    source.Fight.Racer1.Copy() : source.Fight.Racer2.Copy();
            }
            else if (source.ItemType == SortitionDrawingItemType.DropLabel && target.ItemType == SortitionDrawingItemType.Fight)
            {
                DropLabelInfo sourceInfo = DropLabels.Where(dl => dl.Id == source.DropLabel.Id).FirstOrDefault();
                sourceInfo.AssignedUser = null;
            }
            OnSortitionChanged();
        }

        protected virtual void AddCorrectionResult(FightResultDto result)
        {
            // With no correction sortition, the result is dropped without any event.
            if (CorrectionSortition == null)
                return;

            // The result goes into the correction sortition's fight, but the change event is
            // raised by this sortition and carries the correction sortition's id.
            Fight affectedFight = CorrectionSortition.Fights.Where(fight => fight.Id == result.FightId).Single();
            affectedFight.FightResult = result;
            OnFightResultChanged(new FightResultChangeEventArgs(this, CorrectionSortition.Id, result));
            if (CorrectionSortition.Status == SortitionStatusEnum.Finshed)
            {
                if (CorrectionSortitionFinished != null)
                {
                    CorrectionSortitionFinished(this, new EventArgs());
                }
            }
        }

        protected void CheckCorrections(Fight fight)
        {
            // With exactly two rounds or no correction sortition, nothing is checked and no event
            // is raised.
            if (Rounds.Count == 2 || CorrectionSortition == null)
                return;

            // Erst am Ersatzstarterfeld die erlaubten Korrekturen durchführen
            CheckFightForCorrection(fight);

            // Rounds[Count - 3] and Rounds[Count - 2] are examined; with five rounds these are
            // indexes 2 and 3. A fight in the former triggers CreateCorrections, and one in the
            // latter triggers CreateRepassage when repassage is on.
            Round preLastRound = Rounds[Rounds.Count - 3];
            if (preLastRound.Fights.Contains(fight))
            {
                CreateCorrections(fight);
            }

            Round lastRound = Rounds[Rounds.Count - 2];
            if (lastRound.Fights.Contains(fight))
            {
                if (UseRepassage)
                {
                    CreateRepassage(fight);
                }
            }
            // Raised after every check that gets past the guard, whether or not a hook changed
            // anything.
            if (CorrectionSortitionChanged != null)
            {
                CorrectionSortitionChanged(this, new EventArgs());
            }
        }

        public virtual void CheckFightForCorrection(Fight fight)
        {
        }

        protected virtual void CreateCorrections(Fight fight)
        {
            //Wird in abgeleiteter Klasse überschrieben
        }

        protected virtual void CreateRepassage(Fight fight)
        {
            //Wird in abgeleiteter Klasse überschrieben
        }

        /// <summary>
        /// Gives an unresolved fight that has a NullRacer on one side and a non-null racer on the
        /// other an automatic NoneOponent result with zero points for both. The result is recorded
        /// in the correction sortition; fights that already have a result are left alone.
        /// </summary>
        protected void CheckFightForNullUser(Fight fight)
        {
            if (fight.FightResult != null)
                return;

            if (IsNullUserFight(fight))
            {
                FightResultDto result = new FightResultDto()
                {
                    FightId = fight.Id,
                    WinnerPoints = decimal.Zero,
                    LoserPoints = decimal.Zero,
                    ResultLoserType = FightLoserResultType.NullUser,
                    ResultType = FightResultType.NoneOponent
                };

                // If Racer1 is the NullRacer it loses; otherwise Racer2 is taken as the NullRacer
                // and loses.
                if (fight.Racer1 is NullRacer)
                {
                    result.Loser = fight.Racer1;
                    result.Winner = fight.Racer2;
                }
                else
                {
                    result.Loser = fight.Racer2;
                    result.Winner = fight.Racer1;
                }
                CorrectionSortition.AddResult(result);
            }
        }

        private static bool IsNullUserFight(Fight fight)
        {
            return (fight.Racer1 != null && fight.Racer2 is NullRacer) || (fight.Racer1 is NullRacer && fight.Racer2 != null);
        }

        /// <summary>
        /// Collects the losers of every finished fight whose winner equals the given racer by ==,
        /// in the order of Fights; a racer with no wins gives an empty list.
        /// </summary>
        protected List<UserDto> GetAllOponents(UserDto winner)
        {
            List<UserDto> result = new List<UserDto>();
            foreach (Fight fight in Fights)
            {
                if (fight.Finished && fight.FightResult.Winner == winner)
                {
                    result.Add(fight.FightResult.Loser);
                }
            }
            return result;
        }

        #region privat
        /// <summary>
        /// True only when the key is present and its value's string form, lowercased, is exactly
        /// "true"; a null dictionary or a missing key gives false.
        /// </summary>
        private bool CheckParameters(string key, IDictionary<string, object> parameters)
        {
            bool result = false;
            if (parameters != null)
            {
                if (parameters.ContainsKey(key))
                {
                    if (parameters[key].ToString().ToLower() == "true")
                    {
                        result = true;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Walks the first round: a racer id of -1 on either side, or -100 on both sides, makes the
        /// status Incomplete at once. Otherwise the status stays ReadyForRace unless every
        /// first-round fight, then every fight, and then every fight of any correction sortition
        /// has a result with both winner and loser, which gives Finshed.
        /// </summary>
        private SortitionStatusEnum GetStatus()
        {
            SortitionStatusEnum result;
            result = SortitionStatusEnum.ReadyForRace;
            bool allFinished = true;
            foreach (Fight item in Rounds[0].Fights)
            {
                if (item.Racer1.Id == -1 || item.Racer2.Id == -1)
                {
                    result = SortitionStatusEnum.Incomplete;
                    break;
                }
                else if (item.Racer1.Id == -100 && item.Racer2.Id == -100)
                {
                    result = SortitionStatusEnum.Incomplete;
                    break;
                }
                else if (item.FightResult == null || item.FightResult.Winner == null || item.FightResult.Loser == null)
                {
                    allFinished = false;
                }
            }
            if (allFinished)
            {
                bool resultsComplete = Fights.Select(fight => fight).All(fight => fight.FightResult != null && fight.FightResult.Winner != null && fight.FightResult.Loser != null);
                if (resultsComplete)
                {
                    if (CorrectionSortition != null)
                    {
                        resultsComplete = CorrectionSortition.Fights.Select(fight => fight).All(fight => fight.FightResult != null &&
                                                                                (fight.FightResult.Winner != null && fight.FightResult.Loser != null));
                    }
                }
                if (resultsComplete)
                {
                    result = SortitionStatusEnum.Finshed;
                }
            }
            return result;
        }

        /// <summary>
        /// Each constructor calls this once, giving every instance its own four empty groups keyed
        /// A to D.
        /// </summary>
        private void Initialize()
        {
            groups.Add("A", new FightGroup("A"));
            groups.Add("B", new FightGroup("B"));
            groups.Add("C", new FightGroup("C"));
            groups.Add("D", new FightGroup("D"));
        }

        #endregion
    }
}
