/*
 * Exercises the draw library in memory. A factory built from four fixed configurations, plus any
 * combined systems, creates draws from synthetic racers. Results are fed in with the rule that the
 * lower id wins, and the assertions check status, places, bracket filling, seeding, club spreading
 * and the result helper. NumberFights gives fights the ids that Result copies into FightId, so it
 * runs before results go into draws other than brackets. PlayBracket moves winners into the next
 * round itself. Draws with random placement are repeated, and each outcome is checked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvidenceTranserObjects;
using Sortition;
using Sortition.Dto;
using Sortition.Implementation;
using Sortition.Implementation.Combined;
using Sortition.Implementation.Match;
using Sortition.Implementation.RoundRobin;
using Sortition.Implementation.SingleElimination;
using Sortition.Model;
using VelneTra.Sortition.Model;
using Xunit;
using ZaldaRel.Sortition.Dto;
using ZaldaRel.Sortition.Exceptions;
using ZaldaRel.Sortition.Implementation;
using ZaldaRel.Sortition.Implementation.Combined;
using ZaldaRel.Sortition.Implementation.RoundRobin;
using ZaldaRel.Sortition.Implementation.SingleElimination;
using ZaldaRel.Sortition.Model;

namespace VelneTra.Tests
{
    /// <summary>The draw library, called as createsortition and the organisation screens call it.</summary>
    public class DrawTests
    {
        /// <summary>
        /// Ids run from 1 to count, and each racer's club is his id modulo clubs. Racers(8, 4)
        /// gives clubs 1, 2, 3, 0, 1, 2, 3, 0, two racers each. The default of 100 gives every
        /// racer below id 100 a club of his own.
        /// </summary>
        internal static List<UserDto> Racers(int count, int clubs = 100)
        {
            return Enumerable.Range(1, count).Select(i => new UserDto
            {
                Id = i, UsersRegistrationId = i, FirstName = "F" + i, LastName = "L" + i,
                ClubId = i % clubs, Club = "Club" + (i % clubs), Gender = "M"
            }).ToList();
        }

        internal static SortitionFactory Factory(params CombinedSortitionSystem[] systems)
        {
            // Racer ranges are: match 2, round robin 3 to 6, single elimination 4 to 64, combined
            // 6 to 32. GetPossibleSortitions_ChoosesByRacerCount relies on them. The systems go in
            // as a list, empty when none are given.
            var configurations = new List<SortitionConfiguration>
            {
                new SortitionConfiguration { Id = 1, Name = "Match", MinRacers = 2, MaxRacers = 2, SortitionType = SortitionType.Match },
                new SortitionConfiguration { Id = 2, Name = "Round robin", MinRacers = 3, MaxRacers = 6, SortitionType = SortitionType.RoundRobin },
                new SortitionConfiguration { Id = 3, Name = "Spider", MinRacers = 4, MaxRacers = 64, SortitionType = SortitionType.SingleElimination },
                new SortitionConfiguration { Id = 4, Name = "Combined", MinRacers = 6, MaxRacers = 32, SortitionType = SortitionType.Combined },
            };
            var parameters = new Dictionary<string, object> { { "CombinedSortitionSystem", systems.ToList() } };
            return new SortitionFactory(configurations, parameters);
        }

        internal static CombinedSortitionSystem EightInTwoGroups()
        {
            // Eight racers in groups A and B of four. Each playing entry names a group, a place, a
            // final fight and its slot, so {B:2-1:2} sends B's second to slot 2 of the first final
            // fight, as the combined tests check.
            return new CombinedSortitionSystem
            {
                Id = 7, Racers = 8,
                SortitionSystemEncoded = "A/4, B/4",
                PlayingSystemEncoded = "{A:1-1:1};{B:2-1:2};{B:1-2:1};{A:2-2:2}"
            };
        }

        /// <summary>Gives the fights ids as saving the draw does; bracket fights take their sequence.</summary>
        internal static void NumberFights(ISortition sortition)
        {
            // Ids start at 1001. Bracket fights are skipped and keep the ids they already have.
            int id = 1000;
            foreach (var fight in sortition.Fights.Where(f => !(f is SingleEliminationFight)))
                fight.Id = ++id;
        }

        /// <summary>The racer with the lower id wins, ten points to nothing.</summary>
        internal static FightResultDto Result(Fight fight)
        {
            // Read as (Racer1 lower and not NullRacer) or Racer2 is NullRacer. A NullRacer loses,
            // and otherwise the lower id wins. With Racer1 a NullRacer and Racer2 id 5, both parts
            // are false, so Racer2 wins.
            var better = fight.Racer1.Id < fight.Racer2.Id && !(fight.Racer1 is NullRacer) || fight.Racer2 is NullRacer ? fight.Racer1 : fight.Racer2;
            var worse = better == fight.Racer1 ? fight.Racer2 : fight.Racer1;
            return new FightResultDto { FightId = fight.Id, Winner = better, Loser = worse, WinnerPoints = 10, LoserPoints = 0, ResultType = FightResultType.Ippon };
        }

        /// <summary>Plays a bracket round by round, moving each pair's winner on as the spider does.</summary>
        internal static void PlayBracket(SingleEliminationSortition sortition)
        {
            for (int r = 0; r < sortition.Rounds.Count; r++)
            {
                var fights = sortition.Rounds[r].Fights;
                // Only fights without a result are played, so byes the draw has already decided
                // keep their results.
                foreach (var fight in fights.Where(f => f.FightResult == null))
                    sortition.AddResult(Result(fight));
                // Fight i of the next round takes the winners of fights 2i and 2i+1. With eight
                // slots, fights 0 and 1 feed the first semifinal and fights 2 and 3 the second.
                if (r + 1 < sortition.Rounds.Count)
                {
                    var next = sortition.Rounds[r + 1].Fights;
                    for (int i = 0; i < next.Count; i++)
                    {
                        next[i].Racer1 = fights[2 * i].FightResult.Winner;
                        next[i].Racer2 = fights[2 * i + 1].FightResult.Winner;
                    }
                }
            }
        }

        internal static UserDto[] FirstRound(SingleEliminationSortition sortition)
        {
            // Slots in draw order, Racer1 then Racer2 of each fight, with byes included as
            // NullRacer.
            return sortition.Rounds[0].Fights.SelectMany(f => new[] { f.Racer1, f.Racer2 }).ToArray();
        }

        [Fact]
        public void SingleElimination_EightRacers_BestRacerWinsAndFinalistIsSecond()
        {
            var racers = Racers(8);
            var draw = (SingleEliminationSortition)Factory().CreateSortitionByType(racers, SortitionType.SingleElimination,
                new Dictionary<string, object> { { "EXTERNAL_ID", null } });

            Assert.Equal("SIN08", draw.SortitionTypeCode);
            Assert.Equal(SortitionStatusEnum.ReadyForRace, draw.Status);
            PlayBracket(draw);

            Assert.Equal(SortitionStatusEnum.Finshed, draw.Status);
            var winners = draw.Winners.OrderBy(w => w.Order).ToList();
            Assert.Equal(1, winners[0].Racer.Id);
            Assert.Equal(1, winners[0].Order);
            var final = draw.Rounds.Last().Fights.Single();
            // The runner-up is the final's loser. His 20 points come from his two wins at 10 each
            // before the final.
            Assert.Equal(final.FightResult.Loser.Id, winners[1].Racer.Id);
            Assert.Equal(2, winners[1].Order);
            Assert.Equal(20, winners[1].Points);
        }

        [Fact]
        public void SingleElimination_WithRepassage_FirstRoundAndSemifinalLosersMeetInRepassage()
        {
            var draw = (SingleEliminationSortition)Factory().CreateSortitionByType(Racers(8), SortitionType.SingleElimination,
                new Dictionary<string, object> { { "PARAMETER_REPASSAGE_TYPE", SingleEliminationRepasage.Repasage } });

            Assert.NotNull(draw.CorrectionSortition);
            // Sequences run 1 to 4 for round one, 5 and 6 for the semifinals and 7 to 10 for the
            // repassage, which leaves 11 for the final.
            Assert.Equal(11, draw.Rounds.Last().Fights.Single().Sequence);
            PlayBracket(draw);

            var byLoser = draw.Fights.Where(f => f.FightResult != null).ToDictionary(f => f.Sequence, f => f.FightResult.Loser);
            var repassage = draw.CorrectionSortition.Fights.ToDictionary(f => f.Sequence);
            // Losers go where CorrectionFightMapper8 points. Round-one losers of fights 1 and 2
            // meet in fight 7, and those of 3 and 4 in fight 8. The loser of semifinal 6 waits in
            // slot 2 of fight 9, and the loser of 5 in slot 2 of fight 10.
            Assert.Same(byLoser[1], repassage[7].Racer1);
            Assert.Same(byLoser[2], repassage[7].Racer2);
            Assert.Same(byLoser[3], repassage[8].Racer1);
            Assert.Same(byLoser[4], repassage[8].Racer2);
            Assert.Same(byLoser[6], repassage[9].Racer2);
            Assert.Same(byLoser[5], repassage[10].Racer2);
            // The main bracket is played out but the repassage is not, so the draw is not finished
            // yet.
            Assert.NotEqual(SortitionStatusEnum.Finshed, draw.Status);

            // The repassage bracket is played on its own, its round-one winners meeting the semifinal losers.
            var correction = draw.CorrectionSortition;
            foreach (var fight in correction.Rounds[0].Fights)
                correction.AddResult(Result(fight));
            // As in PlayBracket, the test moves the winners of fights 7 and 8 into slot 1 of
            // fights 9 and 10 itself, matching keys 7 and 8 of the mapper.
            repassage[9].Racer1 = repassage[7].FightResult.Winner;
            repassage[10].Racer1 = repassage[8].FightResult.Winner;
            foreach (var fight in correction.Rounds[1].Fights)
                correction.AddResult(Result(fight));

            Assert.Equal(SortitionStatusEnum.Finshed, draw.Status);
            var thirdPlaces = correction.Rounds[0].Fights.Select(f => f.FightResult.Winner.Id);
            Assert.All(thirdPlaces, id => Assert.Contains(draw.Winners, w => w.Racer.Id == id));
        }

        [Fact]
        public void RoundRobin_StandingsFollowWins()
        {
            var draw = (RoundRobinSortition)Factory().CreateSortitionByType(Racers(4), SortitionType.RoundRobin, new Dictionary<string, object>());
            NumberFights(draw);
            // Four racers meet each other once: 4 × 3 / 2 = 6 fights.
            Assert.Equal(6, draw.Fights.Count);
            foreach (var fight in draw.Fights)
                draw.AddResult(Result(fight));

            Assert.Equal(SortitionStatusEnum.Finshed, draw.Status);
            // With the lower id winning every fight, racer n ends with 4 − n wins and place n.
            Assert.Equal(new[] { 1, 2, 3, 4 }, draw.Winners.OrderBy(w => w.Order).Select(w => w.Racer.Id));
            Assert.Equal(new[] { 1, 2, 3, 4 }, draw.Winners.OrderBy(w => w.Racer.Id).Select(w => w.Order));
        }

        [Fact]
        public void RoundRobin_ThreeWayTieSharesPlaceAndAsksForManualOrder()
        {
            var draw = (RoundRobinSortition)Factory().CreateSortitionByType(Racers(4), SortitionType.RoundRobin, new Dictionary<string, object>());
            NumberFights(draw);
            foreach (var fight in draw.Fights)
            {
                var ids = new[] { fight.Racer1.Id, fight.Racer2.Id }.OrderBy(i => i).ToArray();
                // 1 beats 2, 2 beats 3, 3 beats 1; all beat 4.
                var result = Result(fight);
                // Only the fight between 1 and 3 is reversed, so racers 1, 2 and 3 each end with
                // two wins and racer 4 with none.
                if (ids[0] == 1 && ids[1] == 3)
                    (result.Winner, result.Loser) = (result.Loser, result.Winner);
                draw.AddResult(result);
            }

            Assert.Equal(SortitionStatusEnum.ManualResultCorrectionNecessary, draw.Status);
            var winners = draw.Winners;
            // The three tied racers share order 1 and are flagged for manual ordering. Racer 4
            // gets order 4, not 2.
            Assert.All(winners.Where(w => w.Racer.Id != 4), w => { Assert.Equal(1, w.Order); Assert.True(w.NeedsManualOrdering); });
            Assert.Equal(4, winners.Single(w => w.Racer.Id == 4).Order);
        }

        [Fact]
        public void Combined_QualifiedRacersFillTheFinal()
        {
            var factory = Factory(EightInTwoGroups());
            var draw = (CombinedSortition)factory.CreateSortitionByType(Racers(8), SortitionType.Combined,
                new Dictionary<string, object> { { "EXTERNAL_ID", 7 } });

            Assert.Equal(new[] { "A", "B" }, draw.QualificationSortitions.Keys.OrderBy(k => k));
            Assert.All(draw.QualificationSortitions.Values, g => Assert.Equal(4, g.Racers.Count));
            // Before any group is played, the first slot of every final fight holds a racer with
            // id -100.
            Assert.All(draw.FinalSortition.Rounds[0].Fights, f => Assert.Equal(-100, f.Racer1.Id));
            Assert.Equal(SortitionStatusEnum.ReadyForRace, draw.Status);

            // Group fights are numbered from 1 across both groups, so no two share an id.
            int id = 0;
            foreach (var group in draw.QualificationSortitions.Values)
                foreach (var fight in group.Fights)
                    fight.Id = ++id;
            foreach (var group in draw.QualificationSortitions.Values)
                foreach (var fight in group.Fights)
                    group.AddResult(Result(fight));

            Assert.True(draw.QualificationFinished);
            var a = draw.QualificationSortitions["A"].Winners.OrderBy(w => w.Order).ToList();
            var b = draw.QualificationSortitions["B"].Winners.OrderBy(w => w.Order).ToList();
            var final = draw.FinalSortition.Rounds[0].Fights;
            // Final fight 1 is A's first against B's second, and fight 2 is B's first against A's
            // second, following the four playing entries.
            Assert.Same(a[0].Racer, final[0].Racer1);
            Assert.Same(b[1].Racer, final[0].Racer2);
            Assert.Same(b[0].Racer, final[1].Racer1);
            Assert.Same(a[1].Racer, final[1].Racer2);
            Assert.Equal(SortitionStatusEnum.Running, draw.Status);

            PlayBracket(draw.FinalSortition);
            Assert.Equal(SortitionStatusEnum.Finshed, draw.Status);
            // The final goes to the lower id of the two group winners, by Result's rule.
            Assert.Equal(Math.Min(a[0].Racer.Id, b[0].Racer.Id), draw.Winners.Single(w => w.Order == 1).Racer.Id);
        }

        [Fact]
        public void Combined_RacerCountWithoutSystemIsRejected()
        {
            var factory = Factory(EightInTwoGroups());
            // Nine racers have no combined system and give BadSortitionConfigurationException.
            // Five racers give InvalidOperationException instead.
            Assert.Throws<BadSortitionConfigurationException>(() =>
                factory.CreateSortitionByType(Racers(9), SortitionType.Combined, new Dictionary<string, object> { { "EXTERNAL_ID", null } }));
            Assert.Throws<InvalidOperationException>(() =>
                factory.CreateSortitionByType(Racers(5), SortitionType.Combined, new Dictionary<string, object> { { "EXTERNAL_ID", null } }));
        }

        [Fact]
        public void Match_FirstToTwoWinsAndSecondRacerIsRunnerUp()
        {
            var racers = Racers(2);
            var draw = (MatchSortition)Factory().CreateSortitionByType(racers, SortitionType.Match, new Dictionary<string, object>());
            NumberFights(draw);
            Assert.Equal(2, draw.Fights.Count);

            // Racer 2 wins the first bout, racer 1 the second: a third bout is added.
            var first = Result(draw.Fights[0]);
            (first.Winner, first.Loser) = (first.Loser, first.Winner);
            draw.AddResult(first);
            draw.AddResult(Result(draw.Fights[1]));
            Assert.Equal(3, draw.Fights.Count);
            Assert.Equal(SortitionStatusEnum.Running, draw.Status);

            var third = draw.Fights[2];
            // The added bout got no id from NumberFights, so it is given one that no other fight
            // uses.
            third.Id = 5000;
            draw.AddResult(Result(third));
            Assert.Equal(SortitionStatusEnum.Finshed, draw.Status);
            Assert.Equal(1, draw.Winners.Single(w => w.Order == 1).Racer.Id);
            // Places are also written into the racer objects passed to the factory, read here from
            // the caller's list.
            Assert.Equal(1, racers.Single(r => r.Id == 1).Order);
            Assert.Equal(2, racers.Single(r => r.Id == 2).Order);
        }

        [Fact]
        public void RoundRobinWithTwoRacersBecomesAMatch()
        {
            var draw = Factory().CreateSortitionByType(Racers(2), SortitionType.RoundRobin, new Dictionary<string, object>());
            Assert.IsType<MatchSortition>(draw);
        }

        [Fact]
        public void RoundRobin_DrawsTheRacersInRandomOrder()
        {
            var firstPairs = new HashSet<string>();
            // Thirty draws of four racers are made. Each first pair is written lowest id first, so
            // 3-1 and 1-3 count as one pair.
            for (int attempt = 0; attempt < 30; attempt++)
            {
                var first = Factory().CreateSortitionByType(Racers(4), SortitionType.RoundRobin, new Dictionary<string, object>()).Fights[0];
                firstPairs.Add(string.Join("-", new[] { first.Racer1.Id, first.Racer2.Id }.OrderBy(id => id)));
            }
            Assert.True(firstPairs.Count > 1);
        }

        [Fact]
        public void GetPossibleSortitions_ChoosesByRacerCount()
        {
            var factory = Factory();
            // Choices follow the ranges in Factory. Four racers fit round robin and single
            // elimination; twenty fit single elimination and combined.
            Assert.Equal(new[] { SortitionType.Match }, factory.GetPossibleSortitions(Racers(2)).Select(c => c.SortitionType));
            Assert.Equal(new[] { SortitionType.RoundRobin, SortitionType.SingleElimination }, factory.GetPossibleSortitions(Racers(4)).Select(c => c.SortitionType));
            Assert.Equal(new[] { SortitionType.SingleElimination, SortitionType.Combined }, factory.GetPossibleSortitions(Racers(20)).Select(c => c.SortitionType));
            // Nothing fits 65 racers: every round robin is offered.
            Assert.Equal(new[] { SortitionType.RoundRobin }, factory.GetPossibleSortitions(Racers(65)).Select(c => c.SortitionType));
            Assert.Throws<ArgumentException>(() => factory.GetPossibleSortitions(new List<UserDto>()));
        }

        [Fact]
        public void GetCombinedSortitionsConfigurations_OneVariantPerSystemOfThatSize()
        {
            var other = new CombinedSortitionSystem { Id = 9, Racers = 8, SortitionSystemEncoded = "A/3, B/5", PlayingSystemEncoded = "{A:1-1:1}" };
            var factory = Factory(EightInTwoGroups(), other);
            var combined = factory.GetPossibleSortitions(Racers(8)).Single(c => c.SortitionType == SortitionType.Combined);

            var variants = factory.GetCombinedSortitionsConfigurations(8, combined);
            // There is one variant per eight-racer system, in the order the systems were given,
            // named after the base configuration and the groups text. The base entry keeps a null
            // ExternalId, and 12 racers, for whom no system exists, give no variants.
            Assert.Equal(new int?[] { 7, 9 }, variants.Select(v => v.ExternalId));
            Assert.Equal("Combined (A/3, B/5)", variants[1].Name);
            Assert.Null(combined.ExternalId);
            Assert.Empty(factory.GetCombinedSortitionsConfigurations(12, combined));
        }

        [Theory]
        [InlineData(4, "SIN04")]
        [InlineData(5, "SIN08")]
        [InlineData(12, "SIN16")]
        [InlineData(17, "SIN32")]
        [InlineData(33, "SIN64")]
        public void SingleElimination_EveryRacerPlacedOnceAndByesWonAtOnce(int count, string code)
        {
            var draw = (SingleEliminationSortition)Factory().CreateSortitionByType(Racers(count, 5), SortitionType.SingleElimination, new Dictionary<string, object>());

            // Each count maps to the smallest bracket that holds it: 5 racers to 8 slots, 12 to
            // 16, 17 to 32 and 33 to 64.
            Assert.Equal(code, draw.SortitionTypeCode);
            var placed = FirstRound(draw).Where(r => !(r is NullRacer)).Select(r => r.Id).OrderBy(i => i);
            Assert.Equal(Enumerable.Range(1, count), placed);
            // Every bye fight has exactly one empty slot and already has a result with the empty
            // slot as loser.
            foreach (var fight in draw.Rounds[0].Fights.Where(f => f.Racer1 is NullRacer || f.Racer2 is NullRacer))
            {
                Assert.False(fight.Racer1 is NullRacer && fight.Racer2 is NullRacer);
                Assert.NotNull(fight.FightResult);
                Assert.IsType<NullRacer>(fight.FightResult.Loser);
            }
            Assert.Equal(SortitionStatusEnum.ReadyForRace, draw.Status);
        }

        [Fact]
        public void SingleElimination_UnsupportedSizesAreRejected()
        {
            // 65 racers exceed the 64-slot bracket, and 4 racers are refused when repassage is
            // asked for.
            Assert.Throws<BadSortitionConfigurationException>(() =>
                Factory().CreateSortitionByType(Racers(65), SortitionType.SingleElimination, new Dictionary<string, object>()));
            Assert.Throws<BadSortitionConfigurationException>(() =>
                Factory().CreateSortitionByType(Racers(4), SortitionType.SingleElimination,
                    new Dictionary<string, object> { { "PARAMETER_REPASSAGE_TYPE", SingleEliminationRepasage.Repasage } }));
        }

        [Fact]
        public void SingleElimination_SeededRacersOneAndTwoOnlyMeetInTheFinal()
        {
            for (int attempt = 0; attempt < 10; attempt++)
            {
                var racers = Racers(16);
                // The seeds are racers 7 and 12, at list indexes 6 and 11. Ten draws are checked
                // because placement is random.
                racers[6].SortitionNumber = 1;
                racers[11].SortitionNumber = 2;
                var draw = (SingleEliminationSortition)Factory().CreateSortitionByType(racers, SortitionType.SingleElimination, new Dictionary<string, object>());

                var slots = FirstRound(draw).ToList();
                int first = slots.FindIndex(r => r.Id == 7), second = slots.FindIndex(r => r.Id == 12);
                Assert.True(first >= 0 && second >= 0);
                // Seeds 1 and 2 must sit in opposite halves of the slot list, so they can meet
                // only in the final.
                Assert.NotEqual(first < slots.Count / 2, second < slots.Count / 2);
            }
        }

        [Theory]
        [InlineData(4, 1)]
        [InlineData(32, 4)]
        [InlineData(64, 4)]
        public void SingleElimination_SeededRacersArePlacedEachInItsOwnQuarter(int count, int seeds)
        {
            for (int attempt = 0; attempt < 50; attempt++)
            {
                var racers = Racers(count);
                // The last seeds racers get numbers 1 to seeds. With 32 racers and 4 seeds, racers
                // 32, 31, 30 and 29 are seeded.
                for (int seed = 1; seed <= seeds; seed++)
                    racers[count - seed].SortitionNumber = seed;
                var draw = (SingleEliminationSortition)Factory().CreateSortitionByType(racers, SortitionType.SingleElimination, new Dictionary<string, object>());

                Assert.Equal(Enumerable.Range(1, count), FirstRound(draw).Select(r => r.Id).OrderBy(i => i));
                var fights = draw.Rounds[0].Fights;
                // A fight's quarter is its index × 4 / fight count, so with 16 fights fight 5 is
                // in quarter 5 × 4 / 16 = 1. As many distinct quarters as seeds means no two seeds
                // share one. With 4 racers and one seed, the check only shows the seed is placed.
                var quarters = fights.Where(f => f.Racer1.SortitionNumber > 0 || f.Racer2.SortitionNumber > 0).Select(f => fights.IndexOf(f) * 4 / fights.Count);
                Assert.Equal(seeds, quarters.Distinct().Count());
            }
        }

        [Fact]
        public void SingleElimination_EightSeedsInEightPlaces_MeetTheirMirrorSeedInRoundOne()
        {
            var racers = Racers(8);
            for (int seed = 1; seed <= 8; seed++)
                racers[seed - 1].SortitionNumber = seed;
            var draw = (SingleEliminationSortition)Factory().CreateSortitionByType(racers, SortitionType.SingleElimination, new Dictionary<string, object>());

            // Seeds 1 to 8 fill all eight slots, and each fight must pair seeds adding up to 9:
            // 1–8, 2–7, 3–6, 4–5.
            Assert.All(draw.Rounds[0].Fights, f => Assert.Equal(9, f.Racer1.SortitionNumber + f.Racer2.SortitionNumber));
        }

        [Fact]
        public void SingleElimination_NotSeededClubmatesAreKeptApartInRoundOne()
        {
            for (int attempt = 0; attempt < 10; attempt++)
            {
                // Clubs 1, 2, 3 and 0 have two racers each. No first-round fight may pair
                // clubmates, checked over ten random draws.
                var draw = (SingleEliminationSortition)Factory().CreateSortitionByType(Racers(8, 4), SortitionType.SingleElimination, new Dictionary<string, object>());
                Assert.All(draw.Rounds[0].Fights, f => Assert.NotEqual(f.Racer1.ClubId, f.Racer2.ClubId));
            }
        }

        [Fact]
        public void SortitionConfiguration_TypeCodes()
        {
            // Type codes are single letters, and anything else, such as x, is NotDefined.
            Assert.Equal(SortitionType.Combined, SortitionConfiguration.FromString("C"));
            Assert.Equal(SortitionType.SingleElimination, SortitionConfiguration.FromString("S"));
            Assert.Equal(SortitionType.RoundRobin, SortitionConfiguration.FromString("R"));
            Assert.Equal(SortitionType.Match, SortitionConfiguration.FromString("M"));
            Assert.Equal(SortitionType.NotDefined, SortitionConfiguration.FromString("x"));
        }

        [Fact]
        public void CombinedSystemRules_ParseAndRejectMalformed()
        {
            var system = EightInTwoGroups();
            // B/4 gives group B four racers, and the second playing entry parses to (B, 2, 1, 2).
            // An empty playing text throws InvalidOperationException, and a non-numeric group size
            // throws FormatException.
            Assert.Equal(4, system.SortitionRules["B"]);
            Assert.Equal(Tuple.Create("B", 2, 1, 2), system.QualificationRules[1]);
            Assert.Throws<InvalidOperationException>(() => new CombinedSortitionSystem { PlayingSystemEncoded = "" });
            Assert.Throws<FormatException>(() => new CombinedSortitionSystem { SortitionSystemEncoded = "A/x" });
        }

        [Fact]
        public void ResultHelper_PointsByResultType()
        {
            // With no winner type, a loser's HansokuMakePrime also counts 100.
            Assert.Equal(100m, VelneTra.Helpers.SortitionResultHelper.CountWinnerPoints(FightResultType.Ippon, null));
            Assert.Equal(1m, VelneTra.Helpers.SortitionResultHelper.CountWinnerPoints(FightResultType.Yuko, null));
            Assert.Equal(0.5m, VelneTra.Helpers.SortitionResultHelper.CountWinnerPoints(FightResultType.Hantei, null));
            Assert.Equal(100m, VelneTra.Helpers.SortitionResultHelper.CountWinnerPoints(null, FightLoserResultType.HansokuMakePrime));
        }

        [Fact]
        public void ResultHelper_DirectHansokuMakeLosesTheRacersOpenFights()
        {
            var draw = (RoundRobinSortition)Factory().CreateSortitionByType(Racers(4), SortitionType.RoundRobin, new Dictionary<string, object>());
            NumberFights(draw);
            // A fight without racer 4 is played first, so the helper must leave it, and every
            // other fight without racer 4, alone.
            var played = draw.Fights.First(f => f.Racer1.Id != 4 && f.Racer2.Id != 4);
            draw.AddResult(Result(played));

            VelneTra.Helpers.SortitionResultHelper.SetHansokuMakePrimeToNextFight(draw, 4);

            var withFour = draw.Fights.Where(f => f.Racer1.Id == 4 || f.Racer2.Id == 4).ToList();
            // Racer 4 has three fights among four racers, and all of them get racer 4 as loser by
            // HansokuMakePrime.
            Assert.Equal(3, withFour.Count);
            Assert.All(withFour, f => { Assert.Equal(4, f.FightResult.Loser.Id); Assert.Equal(FightLoserResultType.HansokuMakePrime, f.FightResult.ResultLoserType); });
            // Result is recomputed to show that the played fight keeps its winner.
            Assert.Equal(Result(played).Winner, played.FightResult.Winner);
            Assert.All(draw.Fights.Where(f => !withFour.Contains(f) && f != played), f => Assert.Null(f.FightResult));
        }
    }
}
