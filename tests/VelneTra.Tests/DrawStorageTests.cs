/*
 * Checks that draws built by the factory, saved to the local test database and then played keep
 * their type, status, bracket, results and places when read back. Category registers a fresh
 * Juniors weight category with new racers. Create picks a configuration of the wanted type and
 * saves the draw. Play adds one result and stores it. Load reads the draw back by event, age and
 * weight category. The helpers go through DataLayerTests.Context, and the static counters give
 * each test its own category and racer ids, with test parallelization turned off for the assembly.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Sortition;
using Sortition.Implementation.Combined;
using Sortition.Implementation.Match;
using Sortition.Implementation.RoundRobin;
using Sortition.Implementation.SingleElimination;
using Sortition.Model;
using VelneTra.Dao;
using VelneTra.Dto;
using VelneTra.Sortition.Model;
using Xunit;
using ZaldaRel.Sortition.Implementation.SingleElimination;
using ZaldaRel.Sortition.Model;

namespace VelneTra.Tests
{
    /// <summary>Draws created as createsortition does, saved, played as the organisation screen saves results, and loaded back.</summary>
    public class DrawStorageTests
    {
        /// <summary>
        /// Database.Ensure runs Database's static constructor, which creates the temp folder and
        /// the database. RunClassConstructor then runs DataLayerTests' type initializer, so
        /// whatever it prepares is in place before the helpers here read DataLayerTests.
        /// </summary>
        static DrawStorageTests()
        {
            Database.Ensure();
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(DataLayerTests).TypeHandle);
        }

        /// <summary>
        /// categories numbers the category names ("draw 1", "draw 2", ...). lastUser is the highest
        /// racer id handed out, so the first Category(3) registers ids 11 to 13 and the next one 14
        /// to 16.
        /// </summary>
        private static int categories, lastUser = 10;

        /// <summary>A new weight category of Juniors with that many racers, not registered elsewhere.</summary>
        internal static SortitionInfo Category(int racers)
        {
            var facade = DataLayerTests.Context.EvidenceFacade;
            int id = facade.SaveWeightCategory("draw " + (++categories), DataLayerTests.JuniorsId, DataLayerTests.EventId);
            // Racer ids are consecutive, which the tie test below relies on.
            foreach (int userId in Enumerable.Range(lastUser + 1, racers))
                facade.SaveUser(DataLayerTests.EventId, DataLayerTests.Registration(userId, id));
            lastUser += racers;
            return new SortitionInfo(facade.GetAgeCategory(DataLayerTests.JuniorsId), facade.GetWeightCategory(id));
        }

        /// <summary>Creates and saves the draw as createsortition's CreateAndSaveSortition does.</summary>
        internal static ISortition Create(SortitionInfo info, SortitionType type, SingleEliminationRepasage repassage = SingleEliminationRepasage.NoRepasage)
        {
            var context = DataLayerTests.Context;
            // A Combined entry is swapped for one variant per combined system of this size. Each
            // variant carries its system id in ExternalId, while the base entry has none.
            var possible = context.SortitionFactory.GetPossibleSortitions(info.LoggedInUsers).ToList();
            var combined = possible.FirstOrDefault(c => c.SortitionType == SortitionType.Combined);
            if (combined != null)
            {
                possible.Remove(combined);
                possible.AddRange(context.SortitionFactory.GetCombinedSortitionsConfigurations(info.LoggedInUsers.Count, combined));
            }
            // First throws if the type is not offered for this racer count. For Combined it takes
            // the first system variant.
            var configuration = possible.First(c => c.SortitionType == type);
            var parameters = new Dictionary<string, object>();
            // Only single elimination gets the repassage parameter. EXTERNAL_ID goes with every
            // type; for a Combined variant it names the system to build.
            if (type == SortitionType.SingleElimination)
                parameters.Add("PARAMETER_REPASSAGE_TYPE", repassage);
            parameters.Add("EXTERNAL_ID", configuration.ExternalId);
            info.Sortition = context.SortitionFactory.CreateSortitionByType(info.LoggedInUsers, configuration.SortitionType, parameters);
            // These are set on the draw, and the draw on info, before SaveSortition, which is
            // given info rather than the draw.
            info.Sortition.AgeCategory = info.ParentAgeCategory;
            info.Sortition.WeightCategory = info.WeightCategory;
            info.Sortition.Event = context.CurrentEvent;
            context.EvidenceFacade.SaveSortition(info);
            return info.Sortition;
        }

        /// <summary>Adds a result and stores it as the organisation screen's result handler does.</summary>
        private static void Play(ISortition sortition, Fight fight)
        {
            var result = DrawTests.Result(fight);
            sortition.AddResult(result);
            // A bracket result is saved by updating the whole draw. For a repassage bracket that
            // is its parent, the main draw. Other draws store only the new fight under the draw's
            // id.
            var single = sortition as SingleEliminationSortition;
            if (single != null)
                DataLayerTests.Context.EvidenceFacade.UpdateSortition(single.CorrectionSortitionParent ?? single);
            else
                DataLayerTests.Context.EvidenceFacade.SaveSortitionFight(sortition.Id, result);
        }

        private static ISortition Load(SortitionInfo info)
        {
            // Each category made by Category holds one draw, so event, Juniors and the weight
            // category id find it.
            return DataLayerTests.Context.EvidenceFacade.GetSortition(DataLayerTests.EventId, DataLayerTests.JuniorsId, info.WeightCategory.Id);
        }

        [Fact]
        public void RoundRobin_StatusFollowsResultsAndSurvivesReload()
        {
            var info = Category(3);
            var draw = Create(info, SortitionType.RoundRobin);
            Assert.Equal(SortitionStatusEnum.ReadyForRace, Load(info).Status);

            // One result out of three makes the reloaded draw running. After all fights it must be
            // finished, with the same winner per fight and the same places.
            Play(draw, draw.Fights[0]);
            var loaded = Load(info);
            Assert.IsType<RoundRobinSortition>(loaded);
            Assert.Equal(SortitionStatusEnum.Running, loaded.Status);

            foreach (var fight in draw.Fights.Skip(1))
                Play(draw, fight);
            loaded = Load(info);
            Assert.Equal(SortitionStatusEnum.Finshed, loaded.Status);
            Assert.Equal(draw.Fights.Select(f => f.FightResult.Winner.Id), loaded.Fights.Select(f => f.FightResult.Winner.Id));
            Assert.Equal(draw.Winners.Select(w => w.Racer.Id), loaded.Winners.Select(w => w.Racer.Id));
        }

        [Fact]
        public void RoundRobin_TieOrderedByHand_KeepsThosePlacesAfterReload()
        {
            var info = Category(3);
            var draw = Create(info, SortitionType.RoundRobin);
            var facade = DataLayerTests.Context.EvidenceFacade;
            foreach (var fight in draw.Fights)
            {
                // The lower id wins, but the last racer beats the first: all three tie.
                var result = DrawTests.Result(fight);
                // Ids are consecutive, say 14, 15 and 16. Only the fight of 14 against 16 has a
                // gap of 2, so swapping it makes each racer win once and all three tie.
                if (result.Loser.Id - result.Winner.Id == 2)
                {
                    var first = result.Winner;
                    result.Winner = result.Loser;
                    result.Loser = first;
                }
                draw.AddResult(result);
                facade.SaveSortitionFight(draw.Id, result);
            }
            Assert.Equal(SortitionStatusEnum.ManualResultCorrectionNecessary, draw.Status);
            // The organiser types the places into the table, as drawingTable_OrderChanged saves them.
            int place = 3;
            // Racers by rising id get places 3, 2 and 1, so with ids 14 to 16 racer 16 is first.
            // UpdateUserOrder stores each place.
            foreach (var racer in draw.Racers.OrderBy(r => r.Id))
            {
                racer.Order = place--;
                facade.UpdateUserOrder(racer);
            }

            var loaded = Load(info);
            // The reloaded winners must follow the hand-set places, highest id first, with orders
            // 1 to 3.
            Assert.Equal(draw.Racers.Select(r => r.Id).OrderByDescending(i => i), loaded.Winners.Select(w => w.Racer.Id));
            Assert.Equal(new[] { 1, 2, 3 }, loaded.Winners.Select(w => w.Order));
        }

        [Fact]
        public void RoundRobin_OfARacerInTwoCategories_LoadsWholeWithHisRegistrationInIt()
        {
            // Registers in the Heavy category the id that Category is about to use for its first
            // racer, so that racer has two registrations at the event.
            DataLayerTests.Context.EvidenceFacade.SaveUser(DataLayerTests.EventId, DataLayerTests.Registration(lastUser + 1, DataLayerTests.HeavyId));
            var info = Category(3);
            var draw = Create(info, SortitionType.RoundRobin);
            Play(draw, draw.Fights[0]);

            var loaded = Load(info);
            Assert.Equal(draw.Fights.Select(f => f.Racer1.Id), loaded.Fights.Select(f => f.Racer1.Id));
            // Every reloaded racer must carry this draw's category registration, not his Heavy
            // one.
            Assert.All(loaded.Racers, r => Assert.Equal(info.WeightCategory.Id, r.EventWeightCategoryId));
        }

        [Fact]
        public void Match_SavedAndLoadedWithItsResult()
        {
            var info = Category(2);
            var draw = Create(info, SortitionType.Match);
            Play(draw, draw.Fights[0]);

            var loaded = Load(info);
            Assert.IsType<MatchSortition>(loaded);
            Assert.Equal("MATCH", loaded.SortitionTypeCode);
            Assert.Equal(SortitionStatusEnum.Running, loaded.Status);
            Assert.Equal(draw.Fights[0].FightResult.Winner.Id, loaded.Fights[0].FightResult.Winner.Id);
        }

        [Fact]
        public void SingleElimination_BracketAndResultsSurviveReload()
        {
            // Six racers fill an eight-slot bracket (SIN08) with two byes. Bye fights already have
            // a result, so filtering on a missing result leaves only the fights still to be
            // fought.
            var info = Category(6);
            var draw = (SingleEliminationSortition)Create(info, SortitionType.SingleElimination);
            var firstRound = draw.Rounds[0].Fights.Where(f => f.FightResult == null).ToList();
            Play(draw, firstRound[0]);

            var loaded = (SingleEliminationSortition)Load(info);
            Assert.Equal("SIN08", loaded.SortitionTypeCode);
            Assert.Equal(SortitionStatusEnum.ReadyForRace, loaded.Status);
            // The first-round slots, byes included, must come back in the same order.
            Assert.Equal(DrawTests.FirstRound(draw).Select(r => r.Id), DrawTests.FirstRound(loaded).Select(r => r.Id));
            // The played fight is found by Sequence, since bracket fights are saved with their
            // sequence as id.
            Assert.Equal(firstRound[0].FightResult.Winner.Id, loaded.Fights.Single(f => f.Sequence == firstRound[0].Sequence).FightResult.Winner.Id);
        }

        [Fact]
        public void SingleElimination_WithRepassage_KeepsItsRepassageFights()
        {
            var info = Category(8);
            var draw = (SingleEliminationSortition)Create(info, SortitionType.SingleElimination, SingleEliminationRepasage.Repasage);
            foreach (var fight in draw.Rounds[0].Fights)
                Play(draw, fight);

            var loaded = (SingleEliminationSortition)Load(info);
            Assert.Equal(SingleEliminationRepasage.Repasage, loaded.RepassageType);
            Assert.NotNull(loaded.CorrectionSortition);
            // The repassage racers placed by the first-round results must come back; empty slots
            // are compared as 0.
            Assert.Equal(draw.CorrectionSortition.Fights.Select(f => f.Racer1 == null ? 0 : f.Racer1.Id),
                         loaded.CorrectionSortition.Fights.Select(f => f.Racer1 == null ? 0 : f.Racer1.Id));
            Assert.Equal(SortitionStatusEnum.ReadyForRace, loaded.Status);
        }

        [Fact]
        public void Combined_GroupsAndFinalSurviveReload()
        {
            var info = Category(8);
            var draw = (CombinedSortition)Create(info, SortitionType.Combined);
            var group = draw.QualificationSortitions["A"];
            // Only one fight in group A has a result, which is enough for the reloaded draw to be
            // running.
            Play(group, group.Fights[0]);

            var loaded = (CombinedSortition)Load(info);
            Assert.Equal(new[] { "A", "B" }, loaded.QualificationSortitions.Keys.OrderBy(k => k));
            Assert.NotNull(loaded.FinalSortition);
            Assert.Equal(SortitionStatusEnum.Running, loaded.Status);
            Assert.NotNull(loaded.QualificationSortitions["A"].Fights.Single(f => f.Id == group.Fights[0].Id).FightResult);
        }

        [Fact]
        public void Combined_PlayedToTheEndAfterReload_KeepsOneRowPerGroupAndFinalAndEveryClose()
        {
            var info = Category(8);
            // COMRR rows left by other tests are counted first, so the check below sees only this
            // draw's rows.
            int groupRows = (int)SqlCeHelper.ExecuteScalar(Database.ConnectionString, CommandType.Text, "SELECT COUNT(*) FROM Sortition WHERE Type = 'COMRR'", null);
            Create(info, SortitionType.Combined);
            var facade = DataLayerTests.Context.EvidenceFacade;
            // The draw is played as read back from the database. info.Sortition points at it so
            // the handler saves this instance when the final is filled.
            var draw = (CombinedSortition)Load(info);
            info.Sortition = draw;
            draw.SortitionFinalFilled += (s, e) => facade.SaveSortition(info);
            foreach (var group in draw.QualificationSortitions.Values)
            {
                foreach (var fight in group.Fights)
                    Play(group, fight);
                facade.SaveSortitionClosed(group.Id);
            }

            var loaded = (CombinedSortition)Load(info);
            // Saving again when the final is filled must add no further group rows: exactly two
            // new COMRR rows and one other row whose parent is this draw.
            Assert.Equal(2, (int)SqlCeHelper.ExecuteScalar(Database.ConnectionString, CommandType.Text,
                "SELECT COUNT(*) FROM Sortition WHERE Type = 'COMRR'", null) - groupRows);
            Assert.Equal(1, (int)SqlCeHelper.ExecuteScalar(Database.ConnectionString, CommandType.Text,
                "SELECT COUNT(*) FROM Sortition WHERE Type <> 'COMRR' AND ParentId = @Id", new System.Data.SqlServerCe.SqlCeParameter("@Id", SqlDbType.Int) { Value = draw.Id }));
            Assert.All(loaded.QualificationSortitions.Values, g => Assert.NotNull(g.Closed));
            Assert.Equal(SortitionStatusEnum.Finshed, loaded.QualificationSortitions["A"].Status);
        }
    }
}
