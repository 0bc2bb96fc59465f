/*
 * Runs a two-racer match as a series of one-fight rounds that ends once a racer has won
 * necessaryWins fights. Each recorded result goes through the base AddResult and then
 * CheckAdditionalFightNecessary. That method either trims the rounds after the deciding one or
 * appends a new round with the sides swapped, raising SortitionChanged and MatchAdded either way.
 * Once the status is finished, each racer's Order is set from the Winners ranking, which
 * MatchSortitionResultCalculator recomputes on every read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sortition.Model;
using ZaldaRel.Sortition.Implementation;
using ZaldaRel.Sortition.Model;
using VelneTra.Sortition.Model;
using ZaldaRel.Sortition.Implementation.Match;
using ZaldaRel.Sortition.Events;
using Sortition.Dto;
using EvidenceTranserObjects;

namespace Sortition.Implementation.Match
{
    public class MatchSortition : AbstractSortition
    {
        public event EventHandler<ManualResultCorrectionArgs> AllOrdersChanged;
        public event EventHandler<EventArgs> MatchAdded;

        /// <summary>
        /// Wins needed to take the match; with 2 the match is decided after two or three fights.
        /// </summary>
        private int necessaryWins = 2;

        public MatchSortition(IList<UserDto> racers, IDictionary<string, object> parameters) : base(racers, parameters)
        {
            
        }

        public MatchSortition()
        {
        }

        public override SortitionType SortitionType
        {
            get { return SortitionType.Match; }
        }

        public override string SortitionTypeCode
        {
            get { return "MATCH"; }
        }

        public override void AddResult(FightResultDto result)
        {
            base.AddResult(result);
            // Runs before the status check, so a decided match has its surplus rounds removed, or
            // an undecided one has its next round added, before Finshed is evaluated.
            CheckAdditionalFightNecessary();

            if (Status == SortitionStatusEnum.Finshed)
            {
                // Winners builds a new calculator on every access, including each Count and index
                // read in this loop. Position i gives Order i + 1, matched by UsersRegistrationId,
                // so the first-ranked racer gets Order 1.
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
        }

        private void CheckAdditionalFightNecessary()
        {
            // Wins are counted only over fights that have a result, comparing the winner with the
            // first two racers by ==.
            int racer1Wins = Fights.Where(f => f.FightResult != null && f.FightResult.Winner == Racers[0]).Count();
            int racer2Wins = Fights.Where(f => f.FightResult != null && f.FightResult.Winner == Racers[1]).Count();

            if (racer1Wins >= necessaryWins || racer2Wins >= necessaryWins)
            {
                // Rounds beyond necessaryWins exist only after an extra round was added. For
                // example, if A wins rounds 1 and 2 of three, CheckRoundsToRemove returns 1 and
                // index 2 is removed.
                if (Rounds.Count > necessaryWins)
                {
                    int index = CheckRoundsToRemove();
                    for (int i = Rounds.Count - 1; i > index; i--)
                    {
                        Rounds.RemoveAt(i);
                    }
                }
                OnSortitionChanged();
                if (MatchAdded != null) MatchAdded(this, new EventArgs());
            }
            else
            {
                // True when any fight still lacks a result, so the next round is only added once
                // every existing fight is decided.
                bool allFinished = Fights.Where(f => f.FightResult == null).Any();
                if (allFinished)
                {
                    return;
                }
                Fight lastFight = Fights[Fights.Count - 1];
                // The new round reverses the sides of the last fight. If round 2 had A as Racer1
                // and B as Racer2, round 3 gets B as Racer1, and its sequence is the round count
                // plus one.
                Round round = MakeRound(Rounds.Count + 1, lastFight.Racer2, lastFight.Racer1);
                Rounds.Add(round);
                OnSortitionChanged();
                if (MatchAdded != null) MatchAdded(this, new EventArgs());
            }
        }

        private int CheckRoundsToRemove()
        {
            // Returns the zero-based index of the round in which either racer reached
            // necessaryWins, or -1 if neither did. Only the first fight's winner of each round is
            // counted, and the walk stops at the first round without a result.
            int result = -1;
            int i = 0;
            Dictionary<UserDto, int> winDic = new Dictionary<UserDto, int>();
            winDic.Add(racers[0], new int());
            winDic.Add(racers[1], new int());
            foreach (Round round in Rounds)
            {
                if (round.Fights[0].FightResult == null)
                    break;
                else
                    winDic[round.Fights[0].FightResult.Winner] += 1;

                if (winDic[round.Fights[0].FightResult.Winner] == necessaryWins)
                {
                    result = i;
                    break;
                }
                i++;
            }
            return result;
        }

        /// <summary>
        /// Builds a one-fight round whose round and fight share the same sequence number.
        /// </summary>
        private Round MakeRound(int sequence, UserDto racer1, UserDto racer2)
        {
            Round result = new Round(sequence);
            Fight fight = new Fight();
            fight.Sequence = sequence;
            fight.Racer1 = racer1;
            fight.Racer2 = racer2;
            result.Fights.Add(fight);
            return result;
        }

        public override IList<WinnerOrderDto> Winners
        {
            get 
            {
                MatchSortitionResultCalculator calculator = new MatchSortitionResultCalculator(this);
                ResultInfo result = calculator.GetResults();
                return result.Results;
            }
            set
            {
                // The ranking is always derived from fight results, so it cannot be assigned.
                throw new InvalidOperationException("Cannot set the Winners.");
            }
        }
    }
}
