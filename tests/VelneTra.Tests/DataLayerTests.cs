using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlServerCe;
using System.Linq;
using EvidenceTranserObjects;
using Sortition.Dto;
using Sortition.Implementation.RoundRobin;
using VelneTra.Dao;
using VelneTra.Dto;
using VelneTra.Exceptions;
using VelneTra.Server;
using VelneTra.Sortition.Model;
using Xunit;
using ZaldaRel.Sortition.Model;
using AppContext = VelneTra.Context.AppContext;

namespace VelneTra.Tests
{
    /// <summary>The local database through AppContext's facade, as the screens use it.</summary>
    public class DataLayerTests
    {
        internal const int EventId = 1, JuniorsId = 10, LightId = 100, HeavyId = 101;

        static DataLayerTests()
        {
            Database.Ensure();
            // Reference tables are filled as synchronization fills them.
            var dao = new SynchronizationDao();
            int syncId = dao.PrepareSynchronization();
            dao.InsertEventBatch(new[] { new EventDto { Id = EventId, Name = "Spring cup", DateFrom = new DateTime(2026, 4, 1), DateTo = new DateTime(2026, 4, 2), ContactMail = "cup@example.org" } });
            dao.InsertAgeCategoryBatch(new[] { new AgeCategoryDto { Id = JuniorsId, Name = "Juniors", Description = "Juniors", AgeFrom = 15, AgeTo = 17, Gender = "M" } });
            dao.InsertWeightCategoryBatch(new[]
            {
                new WeightCategoryDto { Id = LightId, Name = "-60 kg", Description = "-60 kg", WeightFrom = 0, WeightTo = 60 },
                new WeightCategoryDto { Id = HeavyId, Name = "+60 kg", Description = "+60 kg", WeightFrom = 60, WeightTo = 200 }
            });
            dao.InsertCalendarCategoryBatch(new[] { new CalendarCategoryDto { Id = 1, CalendarId = EventId, CategoryId = JuniorsId } });
            dao.InsertCategoryWeightCategoryBatch(new[]
            {
                new AgeCategoryWeightCategoryDto { Id = 1, AgeCategoryId = JuniorsId, WeightCategoryId = LightId },
                new AgeCategoryWeightCategoryDto { Id = 2, AgeCategoryId = JuniorsId, WeightCategoryId = HeavyId }
            });
            dao.InsertClubBatch(new[] { new ClubDto { Id = 5, Name = "Sokol" } });
            dao.InsertUserBatch(Enumerable.Range(1, 60).Select(i => new UserDto { Id = i, FirstName = "F" + i, LastName = "L" + i, DateOfBirth = new DateTime(2010, 3, 1).AddDays(i), Gender = "M", ClubId = 5 }).ToList());
            dao.FinishSynchronization(syncId, "F");
            Context.CurrentEvent = Context.EvidenceFacade.GetEvent(EventId);
        }

        internal static AppContext Context
        {
            get { return AppContext.GetInstance(); }
        }

        internal static UserDto Registration(int userId, int weightCategoryId)
        {
            var user = Context.EvidenceFacade.GetUser(userId);
            user.ClubId = 5;
            user.Club = "Sokol";
            user.EventAgeCategoryId = JuniorsId;
            user.EventAgeCategory = "Juniors";
            user.EventWeightCategoryId = weightCategoryId;
            user.EventWeightCategory = Context.EvidenceFacade.GetWeightCategory(weightCategoryId).Name;
            user.Weight = 55.5;
            return user;
        }

        [Fact]
        public void Events_ListedWithTheirAgeAndWeightCategories()
        {
            var events = Context.EvidenceFacade.GetEvents();
            Assert.Equal("Spring cup", events.Single(e => e.Id == EventId).Name);

            var cup = Context.EvidenceFacade.GetEvent(EventId);
            Assert.Equal(new DateTime(2026, 4, 1), cup.DateFrom);
            var juniors = cup.AgeCategories.Single();
            Assert.Equal("Juniors", juniors.Name);
            Assert.Contains(juniors.WeightCategories, w => w.Name == "-60 kg");
            Assert.Contains(juniors.WeightCategories, w => w.Name == "+60 kg");
            Assert.Equal(60, Context.EvidenceFacade.GetWeightCategory(LightId).WeightTo);
        }

        [Fact]
        public void Users_FoundByNameAndYearOfBirth()
        {
            var found = Context.EvidenceFacade.GetUsers("L3", "F", 2010);
            Assert.Contains(found, u => u.Id == 3);
            Assert.All(found, u => Assert.StartsWith("L3", u.LastName));
            Assert.Empty(Context.EvidenceFacade.GetUsers("L3", "F", 2011));
            Assert.Equal("Sokol", Context.EvidenceFacade.GetUser(4).Club);
        }

        [Fact]
        public void Registration_SavedUpdatedAndDeleted()
        {
            var facade = Context.EvidenceFacade;
            facade.SaveUser(EventId, Registration(7, HeavyId));
            var saved = facade.GetAllRegistered(EventId).Single(u => u.Id == 7);
            Assert.Equal(HeavyId, saved.EventWeightCategoryId);
            Assert.Equal(55.5, saved.Weight);
            Assert.True(facade.IsUserRegistered(EventId, saved));

            saved.Weight = 61;
            saved.FirstName = "Renamed";
            facade.UpdateUser(saved);
            Assert.Equal("Renamed", facade.GetRegistered(EventId, JuniorsId, HeavyId).Single(u => u.Id == 7).FirstName);

            // The same racer in the same categories again: SQL Server Compact's duplicate-key error.
            var duplicate = Assert.Throws<SqlCeException>(() => facade.SaveUser(EventId, Registration(7, HeavyId)));
            Assert.Equal(25016, duplicate.NativeError);

            facade.DeleteUser(saved.UsersRegistrationId);
            Assert.DoesNotContain(facade.GetAllRegistered(EventId), u => u.Id == 7);
        }

        [Fact]
        public void AgeCategoryCodes_SavedAndReadBack()
        {
            var facade = Context.EvidenceFacade;
            facade.DeleteAgeCategoryCodes(EventId);
            facade.SaveAgeCategoryCodes(EventId, new AgeCategoryDto { Id = JuniorsId, CategoryCode = "JUN" });
            Assert.Equal("JUN", facade.GetAgeCategoryCodes(EventId)[JuniorsId]);
        }

        [Fact]
        public void RoundRobin_SavedWithResultAndLoadedBack()
        {
            var facade = Context.EvidenceFacade;
            foreach (int userId in new[] { 1, 2, 3, 4 })
                facade.SaveUser(EventId, Registration(userId, LightId));
            var info = new SortitionInfo(facade.GetAgeCategory(JuniorsId), facade.GetWeightCategory(LightId));
            Assert.Null(info.Sortition);
            var configuration = Context.SortitionFactory.GetPossibleSortitions(info.LoggedInUsers).First(c => c.SortitionType == SortitionType.RoundRobin);
            info.Sortition = Context.SortitionFactory.CreateSortitionByType(info.LoggedInUsers, configuration.SortitionType, new Dictionary<string, object> { { "EXTERNAL_ID", configuration.ExternalId } });
            info.Sortition.Event = Context.CurrentEvent;

            int id = facade.SaveSortition(info);
            var fight = info.Sortition.Fights[0];
            var result = DrawTests.Result(fight);
            info.Sortition.AddResult(result);
            facade.SaveSortitionFight(id, result);

            var loaded = (RoundRobinSortition)facade.GetSortition(EventId, JuniorsId, LightId);
            Assert.Equal(id, loaded.Id);
            Assert.Equal(6, loaded.Fights.Count);
            var loadedFight = loaded.Fights.Single(f => f.Id == fight.Id);
            Assert.Equal(result.Winner.Id, loadedFight.FightResult.Winner.Id);
            Assert.Equal(10m, loadedFight.FightResult.WinnerPoints);
            Assert.Equal(SortitionStatusEnum.Running, loaded.Status);

            facade.DeleteSortition(EventId, JuniorsId, LightId);
            Assert.Null(facade.GetSortition(EventId, JuniorsId, LightId));
            foreach (var user in facade.GetRegistered(EventId, JuniorsId, LightId))
                facade.DeleteUser(user.UsersRegistrationId);
        }

        [Fact]
        public void SynchronizationHistory_KeepsTheFinishedRun()
        {
            var history = Context.EvidenceFacade.GetSynchronizationInfos();
            var run = history.Last();
            Assert.Equal("F", run.Result);
            Assert.NotNull(run.EndDate);
            Assert.True(run.StartDate <= run.EndDate);
        }

        [Fact]
        public void DatabaseVersion_ReadFromVer()
        {
            Assert.Equal("1.0", Context.EvidenceFacade.GetDbVersion());
        }

        [Fact]
        public void Replacement_TranslatesTheTSqlFormsTheProgramUses()
        {
            var now = (DateTime)SqlCeHelper.ExecuteScalar(Database.ConnectionString, CommandType.Text,
                "SELECT Inserted FROM [User] WHERE UserId = 1");
            Assert.True((DateTime.Now - now).TotalMinutes < 10);
            Assert.Equal(2010, SqlCeHelper.ExecuteScalar(Database.ConnectionString, CommandType.Text,
                "SELECT DATEPART(year, BornDate) FROM [User] WHERE UserId = @id", new SqlCeParameter("@id", SqlDbType.Int) { Value = 1 }));
            int first = SqlCeHelper.ExecuteInsertWithIdentity(Database.ConnectionString, CommandType.Text,
                "INSERT INTO Setting (EventId, Code, Value) VALUES (9, 'a', GETDATE())");
            int second = SqlCeHelper.ExecuteInsertWithIdentity(Database.ConnectionString, CommandType.Text,
                "INSERT INTO Setting (EventId, Code, Value) VALUES (9, 'b', 'x')");
            Assert.Equal(first + 1, second);
        }

        [Fact]
        public void ReadFailure_IsWrappedInDataLayerException()
        {
            SqlCeHelper.ExecuteNonQuery(Database.ConnectionString, CommandType.Text,
                "INSERT INTO CombinedSortitionSystem VALUES (99, 99, 'broken', 0, 'no rules', 'A/99')");
            try
            {
                VelneTra.Infrastructure.Caching.ClientCache.Clear();
                Assert.Throws<DataLayerException>(() => Context.EvidenceFacade.GetCombinedSortitionSystems());
            }
            finally
            {
                SqlCeHelper.ExecuteNonQuery(Database.ConnectionString, CommandType.Text, "DELETE FROM CombinedSortitionSystem WHERE Racers = 99");
            }
        }

        [Fact]
        public void QrCode_ReadAsTypedOnACzechKeyboard()
        {
            // A reader typing "123-abc" on a Czech layout sends "+ěš=abc".
            string typed = VelneTra.Helpers.QrCodeHelper.ReplaceIllegalCharacters("+ěš=abc");
            Assert.Equal("123-abc", typed);
            Assert.Equal(123, VelneTra.Helpers.QrCodeHelper.ExtractUserId(typed));
            Assert.Throws<InvalidOperationException>(() => VelneTra.Helpers.QrCodeHelper.ExtractUserId("123"));
            Assert.Throws<InvalidOperationException>(() => VelneTra.Helpers.QrCodeHelper.ExtractUserId("x-abc"));
        }
    }
}
