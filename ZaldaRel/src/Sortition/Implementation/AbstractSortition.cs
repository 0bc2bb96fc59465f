/*
 * Base class for a draw of racers that holds rounds of fights, the racer list and a parameter
 * dictionary, and works out the draw's status from the fights' results instead of storing it. The
 * Fights property flattens every round into one list, and GetStatus walks that list. Status,
 * ChangesAllowed, AddResult and CheckSortitionFinished therefore read fresh state on each call.
 * Subclasses supply the type, type code and winners, and can raise the events through the
 * protected On methods.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvidenceTranserObjects;
using ZaldaRel.Sortition.Events;
using ZaldaRel.Sortition.Implementation;
using ZaldaRel.Sortition.Model;
using VelneTra.Sortition.Model;
using Sortition.Dto;
using Sortition.Model;

namespace Sortition.Implementation
{
    public abstract class AbstractSortition : ISortition
    {
        /// <summary>
        /// Starts empty, and Rounds hands out this same list, so rounds added through it are what
        /// Fights and Status see.
        /// </summary>
        private IList<Round> rounds = new List<Round>(0);
        protected readonly IDictionary<string, object> parameters;
        protected readonly IList<UserDto> racers = new List<UserDto>(0);


        /// <summary>
        /// The given racers list replaces the empty initial list and is kept by reference. The
        /// parameterless constructor leaves parameters null and racers as the empty list.
        /// </summary>
        protected AbstractSortition(IList<UserDto> racers, IDictionary<string, object> parameters)
        {
            this.racers = racers;
            this.parameters = parameters;
        }

        protected AbstractSortition()
        {

        }

        #region ISortition Members

        public int Id { get; set; }

        public string Name { get; set; }

        public abstract SortitionType SortitionType { get; }

        public int ParentSortitionId { get; set; }

        public virtual bool HasVariants
        {
            get { return false; }
        }

        public virtual SortitionStatusEnum Status
        {
            get { return GetStatus(); }
        }

        public EventDto Event { get; set; }

        public AgeCategoryDto AgeCategory { get; set; }

        public WeightCategoryDto WeightCategory { get; set; }

        public DateTime? Closed { get; set; }

        public abstract string SortitionTypeCode { get; }

        public virtual IList<Round> Rounds
        {
            get
            {
                return rounds;
            }
        }

        public virtual IList<Fight> Fights
        {
            get
            {
                try
                {
                    // Fights from all rounds are merged and ordered by Sequence alone, not by
                    // round. A new list is built on every read.
                    var f = rounds.SelectMany(round => round.Fights,
                                              (round, fight) => new {round, fight}).OrderBy(e => e.fight.Sequence).Select(
                                                  e => e.fight);
                    return f.ToList();
                }
                catch
                {
                    return new List<Fight>();
                }
            }
        }

        public IList<UserDto> Racers
        {
            get
            {
                return racers;
            }
        }

        public virtual bool ChangesAllowed
        {
            get
            {
                // Status is recomputed on each read: a draw still missing racers or not yet
                // raced allows changes.
                return Status == SortitionStatusEnum.Incomplete || Status == SortitionStatusEnum.ReadyForRace;
            }
        }

        public abstract IList<WinnerOrderDto> Winners { get; set; }

        public virtual void AddResult(FightResultDto result)
        {
            // Single throws unless exactly one fight has the result's FightId. The fight object
            // comes from the rounds, so setting its result changes the draw itself.
            var f = Fights.Where(fight => fight.Id == result.FightId).Single();
            f.FightResult = result;

            if (FightResultChanged != null)
            {
                FightResultChanged(this, new FightResultChangeEventArgs(this, Id, result));
            }

            // Status is recomputed after the assignment, so the result that decides the last open
            // fight raises SortitionFinished here; each later result on a finished draw raises it
            // again.
            if (Status == SortitionStatusEnum.Finshed)
            {
                if (SortitionFinished != null)
                {
                    SortitionFinished(this, new EventArgs());
                }
            }
        }

        public virtual void CheckSortitionFinished()
        {
            // Unlike AddResult, this raises SortitionChanged before SortitionFinished, and does
            // nothing while any fight is undecided.
            if (Status == SortitionStatusEnum.Finshed)
            {
                if (SortitionChanged != null) SortitionChanged(this, new EventArgs());
                if (SortitionFinished != null)
                {
                    SortitionFinished(this, new EventArgs());
                }
            }

        }

        public event EventHandler<EventArgs> SortitionChanged;

        public event EventHandler<FightResultChangeEventArgs> FightResultChanged;

        public event EventHandler<EventArgs> SortitionFinished;

        #endregion

        #region ISortiton Members

        public virtual void ChangeSortitionRacer(SortitionDrawingItem source, SortitionDrawingItem target)
        {

        }


        #endregion


        protected void OnSortitionChanged()
        {
            if (SortitionChanged != null)
            {
                SortitionChanged(this, new EventArgs());
            }
        }

        protected virtual void OnFightResultChanged(FightResultChangeEventArgs e)
        {
            // Copying the delegate to a local means a handler removed between the null check and
            // the call cannot cause a null invocation.
            EventHandler<FightResultChangeEventArgs> handler = FightResultChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        protected virtual void OnFightRacerUpdated(FightRacerUpdatedEventArgs e)
        {
            EventHandler<FightRacerUpdatedEventArgs> handler = FightRacerUpdated;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        public event EventHandler<FightRacerUpdatedEventArgs> FightRacerUpdated;

        protected virtual void OnSortitionFinished(EventArgs e)
        {
            if (SortitionFinished != null)
            {
                SortitionFinished(this, e);
            }
        }


        /// <summary>
        /// A racer with Id -100 in any fight makes the draw Incomplete before results are counted.
        /// A fight counts as decided only when its result names both a winner and a loser. With 4
        /// fights, 1 decided gives Running, 4 give Finshed and 0 give ReadyForRace. A draw with no
        /// fights has 0 of 0 decided and reports Finshed.
        /// </summary>
        private SortitionStatusEnum GetStatus()
        {
            SortitionStatusEnum r;
            int resultCount = 0;
            foreach (Fight fight in Fights)
            {
                if (fight.Racer1.Id == -100
                    || fight.Racer2.Id == -100)
                {
                    return SortitionStatusEnum.Incomplete;
                }

                if (fight.FightResult != null)
                {
                    if (fight.FightResult.Winner != null && fight.FightResult.Loser != null)
                    {
                        resultCount++;
                    }
                }
            }

            if (resultCount == Fights.Count)
            {
                r = SortitionStatusEnum.Finshed;
            }
            else if (resultCount > 0)
            {
                r = SortitionStatusEnum.Running;
            }
            else
            {
                r = SortitionStatusEnum.ReadyForRace;
            }
            return r;
        }

        public virtual void SetClosed()
        {

        }
    }
}
