/*
 * Runs a round-robin sortition in which RoundRobinResultCalculator recomputes the ranking after
 * every recorded result and stores it in the winners field. Status wraps the base status, so a
 * finished sortition whose ranking the calculator cannot settle is reported as
 * ManualResultCorrectionNecessary. Depending on that status, AddResult either writes final Order
 * values and raises AllOrdersChanged, or raises ManualResultCorrection.
 */
using System;
using System.Collections.Generic;
using Sortition.Model;
using ZaldaRel.Sortition.Implementation;
using ZaldaRel.Sortition.Model;
using VelneTra.Sortition.Model;
using ZaldaRel.Sortition.Implementation.RoundRobin;
using ZaldaRel.Sortition.Events;
using Sortition.Dto;
using EvidenceTranserObjects;

namespace Sortition.Implementation.RoundRobin
{
    public class RoundRobinSortition : AbstractSortition
    {
        public event EventHandler<ManualResultCorrectionArgs> ManualResultCorrection;
        public event EventHandler<ManualResultCorrectionArgs> AllOrdersChanged;

        /// <summary>
        /// Holds the ranking computed in the last AddResult call; unlike the match and elimination
        /// variants, it can also be set from outside.
        /// </summary>
        private IList<WinnerOrderDto> winners = new List<WinnerOrderDto>();

        public RoundRobinSortition(IList<UserDto> racers, IDictionary<string, object> parameters) : base(racers, parameters)
        { 
        }

        public RoundRobinSortition()
        {
        }

        public override SortitionType SortitionType
        {
            get { return SortitionType.RoundRobin; }
        }

        public override string SortitionTypeCode
        {
            get { return "ROUND"; }
        }

        public override IList<WinnerOrderDto> Winners
        {
            get { return winners; }
            set { winners = value; }
        }

        public override void AddResult(FightResultDto result)
        {
            base.AddResult(result);
            RoundRobinResultCalculator calculator = new RoundRobinResultCalculator(this);
            // Recomputed here so that Winners reflects the new result before the status checks
            // below read it.
            Winners = calculator.GetResults().Results;
            // Reached only when the calculator needs no manual correction, because otherwise
            // Status reports ManualResultCorrectionNecessary instead of Finshed.
            if (Status == SortitionStatusEnum.Finshed)
            {
                for (int i = 0; i < Winners.Count; i++)
                {
                    foreach (UserDto racer in Racers)
                    {
                        if (racer.UsersRegistrationId == Winners[i].Racer.UsersRegistrationId)
                        {
                            racer.Order = i + 1;
                            break;
                        }
                    }
                }
                if (AllOrdersChanged != null) AllOrdersChanged(this, new ManualResultCorrectionArgs(this, Status));
                CheckSortitionFinished();
            }

            // Status is evaluated again here, which runs the calculator once more.
            if (Status == SortitionStatusEnum.ManualResultCorrectionNecessary)
            {
                if (ManualResultCorrection != null)
                {
                    ManualResultCorrection(this, new ManualResultCorrectionArgs(this, Status));
                }
            }
            // Called whatever the status turned out to be, after the events above.
            base.CheckSortitionFinished();
        }

        public override SortitionStatusEnum Status
        {
            get
            {
                // Only a finished base status is re-examined, so an incomplete sortition is never
                // flagged for manual correction.
                SortitionStatusEnum result = base.Status;
                if (result == SortitionStatusEnum.Finshed)
                {
                    RoundRobinResultCalculator calculator = new RoundRobinResultCalculator(this);
                    ResultInfo rankResult = calculator.GetResults();
                    if (rankResult.NeedsManualCorrection)
                    {
                        result = SortitionStatusEnum.ManualResultCorrectionNecessary;
                    }
                }
                return result;
            }
        }
    }
}
