/*
 * Turns fight results into winner points and spreads a hansoku make prime result from one
 * competitor to the fights they have not fought yet. SetHansokuMakePrimeToNextFight writes a
 * forfeit into each undecided fight of the given competitor, first in the sortition and then, for
 * single elimination with a correction sortition, in that correction sortition too.
 * AutomaticLoserHansokuMakePrime does the same in the correction sortition for each loser already
 * recorded with that result in the main bracket. Each forfeit goes to the sortition's AddResult
 * first and is stored on the fight only afterwards.
 */
using System.Collections.Generic;
using EvidenceTranserObjects;
using Sortition;
using Sortition.Dto;
using Sortition.Implementation;
using Sortition.Implementation.SingleElimination;
using Sortition.Model;

namespace VelneTra.Helpers
{
    public class SortitionResultHelper
    {
        /// <summary>
        /// Uses the winner result type when it is present and otherwise the loser type, working on
        /// the enum's numeric value. A value ending in 1 drops that 1, and the value is then
        /// divided by ten: 71 gives 70 and then 7, and 70 gives 7 as well. The result is decimal,
        /// so 75 gives 7.5. If both arguments are null, the cast of the null loser type throws
        /// InvalidOperationException.
        /// </summary>
        public static decimal CountWinnerPoints(FightResultType? wintype, FightLoserResultType? losertype)
        {
            decimal result = wintype != null ? (decimal)wintype : (decimal)losertype;

            if (result % 10 == 1)
                result -= 1;

            result = result / 10;

            return result;
        }

        /// <summary>
        /// Aktualizuje hansoku make v následujících kolech zadané soutěže
        /// </summary>
        /// <param name="sortition">Soutěž</param>
        /// <param name="loserid">Id soutěžícího, který dostal hansoku make prime</param>
        public static void SetHansokuMakePrimeToNextFight(ISortition sortition, int loserid)
        {
            SetHansokuMakePrimeInSortition(sortition, loserid);
            // Only single elimination has a correction sortition to update, and it is skipped when
            // absent.
            if (sortition is SingleEliminationSortition)
            {
                if ((sortition as SingleEliminationSortition).CorrectionSortition != null)
                    SetHansokuMakePrimeInSortition((sortition as SingleEliminationSortition).CorrectionSortition, loserid);
            }
        }

        /// <summary>
        /// Any other kind of sortition, or one without a correction sortition, returns unchanged.
        /// Losers are gathered from every decided fight in the main rounds first. Then each
        /// undecided correction fight with both racers set gets a forfeit against a listed racer.
        /// </summary>
        public static void AutomaticLoserHansokuMakePrime(ISortition sortition)
        {
            if (sortition is SingleEliminationSortition)
            {

                SingleEliminationSortition el = sortition as SingleEliminationSortition;
                if (el.CorrectionSortition == null)
                    return;
                // Holds the ids of racers who lost a main-bracket fight by HansokuMakePrime.
                List<int> loosers = new List<int>();
                foreach (var r in el.Rounds)
                {
                    foreach (var f in r.Fights)
                    {
                        if (f == null || f.FightResult == null)
                            continue;
                        if (f.FightResult.ResultLoserType == FightLoserResultType.HansokuMakePrime)
                            loosers.Add(f.FightResult.Loser.Id);
                    }
                }
               
                foreach (var r in el.CorrectionSortition.Rounds)
                {
                    foreach (var f in r.Fights)
                    {
                        // Fights that already have a result, or that still lack a racer, are left
                        // alone.
                        if (f != null && f.FightResult == null && f.Racer1 != null && f.Racer2 != null)
                        {
                            UserDto user = null;
                            UserDto openent = null;
                            // Here openent holds the disqualified racer and user the racer awarded
                            // the win. The other racer needs an Id above zero to receive it. If
                            // both racers are listed, the second check runs last, so Racer2 ends
                            // up as the loser: Racer1 Id 5 and Racer2 Id 8, both listed, give
                            // winner 5 and loser 8.
                            if (loosers.Contains(f.Racer1.Id) && f.Racer2.Id > 0)
                            {
                                openent = f.Racer1;
                                user = f.Racer2;
                            }
                            if (loosers.Contains(f.Racer2.Id) && f.Racer1.Id > 0)
                            {
                                openent = f.Racer2;
                                user = f.Racer1;
                            }

                            // Both stay null when neither racer is listed, or when the opposing
                            // racer's Id is zero or less, and the fight then keeps no result.
                            if (user != null && openent != null)
                            {
                                var result = new FightResultDto();
                                // ResultType stays null, so only the loser type carries the
                                // outcome. Points are fixed at 100 for the winner and 0 for the
                                // loser.
                                result.ResultType = null;
                                result.ResultLoserType = FightLoserResultType.HansokuMakePrime;
                                result.Winner = user;
                                result.Loser = openent;
                                result.LoserPoints = 0;
                                result.WinnerPoints = 100;
                                result.FightId = f.Id;
                                // The result is stored on the fight only after AddResult succeeds.
                                // A failing AddResult is swallowed, so the fight stays undecided and
                                // the loop continues.
                                try
                                {
                                    el.CorrectionSortition.AddResult(result);
                                    f.FightResult = result;
                                }
                                catch
                                {
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes a HansokuMakePrime forfeit against loserid into each undecided fight where that
        /// id is Racer1 or Racer2, with the other racer as winner. The fight is skipped when the
        /// other slot is empty. Unlike the automatic path, there is no Id check on the winner and
        /// an exception from AddResult is not caught. Such an exception leaves the loop: the
        /// current fight keeps no result, and fights handled earlier keep theirs.
        /// </summary>
        private static void SetHansokuMakePrimeInSortition(ISortition sortition, int loserid)
        {

            foreach (var r in sortition.Rounds)
            {
                foreach (var f in r.Fights)
                {
                    // Decided fights are never overwritten.
                    if (f == null || f.FightResult != null)
                        continue;
                    UserDto enemy = null;
                    UserDto hansokuMaker = null;
                    if (f.Racer1 != null && loserid == f.Racer1.Id)
                    {
                        enemy = f.Racer2;
                        hansokuMaker = f.Racer1;
                    }
                    if (f.Racer2 != null && loserid == f.Racer2.Id)
                    {
                        enemy = f.Racer1;
                        hansokuMaker = f.Racer2;
                    }
                    
                    if (enemy != null && hansokuMaker != null)
                    {
                        var result = new FightResultDto();
                        result.ResultType = null;
                        result.ResultLoserType = FightLoserResultType.HansokuMakePrime;
                        result.Winner = enemy;
                        result.Loser = hansokuMaker;
                        result.LoserPoints = 0;
                        result.WinnerPoints = 100;
                        result.FightId = f.Id;
                        sortition.AddResult(result);
                        f.FightResult = result;
                    }
                }
            }
        }
    }
}
