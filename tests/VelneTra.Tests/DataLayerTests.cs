/*
 * Tests the local database through AppContext's facade, using data the static constructor loads
 * once before the first test. The constructor creates the database and fills the reference tables
 * through one synchronization run. The seed is one event, one age category linked to two weight
 * categories, one club and 60 users. All tests share that database and the AppContext singleton,
 * and each test that adds a row deletes it again. Registration builds a seeded user ready to
 * register in the seeded categories.
 */
using System;
using System.Data;
using System.Data.SqlServerCe;
using System.Linq;
using EvidenceTranserObjects;
using VelneTra.Dao;
using VelneTra.Exceptions;
using Xunit;
using AppContext = VelneTra.Context.AppContext;

namespace VelneTra.Tests
{
    /// <summary>The local database through AppContext's facade, as the screens use it.</summary>
    public class DataLayerTests
    {
        /// <summary>
        /// These are the ids of the seeded event, the Juniors age category and its two weight
        /// categories: -60 kg spans 0 to 60, and +60 kg spans 60 to 200.
        /// </summary>
        internal const int EventId = 1, JuniorsId = 10, LightId = 100, HeavyId = 101;

        static DataLayerTests()
        {
            Database.Ensure();
            // Reference tables are filled as synchronization fills them.
            var dao = new SynchronizationDao();
            // PrepareSynchronization returns an id that FinishSynchronization takes to close the
            // run, so every batch insert has to come between these two calls.
            int syncId = dao.PrepareSynchronization();
            dao.InsertEventBatch(new[] { new EventDto { Id = EventId, Name = "Spring cup", DateFrom = new DateTime(2026, 4, 1), DateTo = new DateTime(2026, 4, 2), ContactMail = "cup@example.org" } });
            dao.InsertAgeCategoryBatch(new[] { new AgeCategoryDto { Id = JuniorsId, Name = "Juniors", Description = "Juniors", AgeFrom = 15, AgeTo = 17, Gender = "M" } });
            dao.InsertWeightCategoryBatch(new[]
            {
                new WeightCategoryDto { Id = LightId, Name = "-60 kg", Description = "-60 kg", WeightFrom = 0, WeightTo = 60 },
                new WeightCategoryDto { Id = HeavyId, Name = "+60 kg", Description = "+60 kg", WeightFrom = 60, WeightTo = 200 }
            });
            // The two link tables tie Juniors to the event and both weight categories to Juniors.
            // The event query in the first test reads its categories through these links.
            dao.InsertCalendarCategoryBatch(new[] { new CalendarCategoryDto { Id = 1, CalendarId = EventId, CategoryId = JuniorsId } });
            dao.InsertCategoryWeightCategoryBatch(new[]
            {
                new AgeCategoryWeightCategoryDto { Id = 1, AgeCategoryId = JuniorsId, WeightCategoryId = LightId },
                new AgeCategoryWeightCategoryDto { Id = 2, AgeCategoryId = JuniorsId, WeightCategoryId = HeavyId }
            });
            dao.InsertClubBatch(new[] { new ClubDto { Id = 5, Name = "Sokol" } });
            // Users 1 to 60 are born one day apart, starting on 2 March 2010. User 3 is born on 4
            // March and user 60 on 30 April, so every user's year of birth is 2010.
            dao.InsertUserBatch(Enumerable.Range(1, 60).Select(i => new UserDto { Id = i, FirstName = "F" + i, LastName = "L" + i, DateOfBirth = new DateTime(2010, 3, 1).AddDays(i), Gender = "M", ClubId = 5 }).ToList());
            dao.FinishSynchronization(syncId, "F");
            // The singleton's current event is set once, from the stored row read back through the
            // facade, for every test to share.
            Context.CurrentEvent = Context.EvidenceFacade.GetEvent(EventId);
        }

        internal static AppContext Context
        {
            get { return AppContext.GetInstance(); }
        }

        /// <summary>
        /// Loads a seeded user and fills the event fields a registration needs: club 5, Juniors,
        /// the given weight category with its stored name, and a weight of 55.5. Two calls with the
        /// same ids give equal registrations, which the duplicate check below relies on.
        /// </summary>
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
            // Single fails unless the event has exactly one age category, the one linked by the
            // seed.
            var juniors = cup.AgeCategories.Single();
            Assert.Equal("Juniors", juniors.Name);
            Assert.Contains(juniors.WeightCategories, w => w.Name == "-60 kg");
            Assert.Contains(juniors.WeightCategories, w => w.Name == "+60 kg");
            Assert.Equal(60, Context.EvidenceFacade.GetWeightCategory(LightId).WeightTo);
        }

        [Fact]
        public void Users_FoundByNameAndYearOfBirth()
        {
            // If L3 is taken as a prefix, L30 to L39 can match as well. For that reason the test
            // checks that user 3 is in the list and that every name starts with L3, rather than
            // expecting one result. The search for 2011 is empty because every user is born in
            // 2010.
            var found = Context.EvidenceFacade.GetUsers("L3", "F", 2010);
            Assert.Contains(found, u => u.Id == 3);
            Assert.All(found, u => Assert.StartsWith("L3", u.LastName));
            Assert.Empty(Context.EvidenceFacade.GetUsers("L3", "F", 2011));
            // The club name Sokol was never set on the user, only ClubId 5, so the facade has to
            // supply it from the club table.
            Assert.Equal("Sokol", Context.EvidenceFacade.GetUser(4).Club);
        }

        [Fact]
        public void Registration_SavedUpdatedAndDeleted()
        {
            var facade = Context.EvidenceFacade;
            // User 7 goes into the heavy category despite a weight of 55.5. The test checks only
            // that the stored values come back, not whether the weight fits the category.
            facade.SaveUser(EventId, Registration(7, HeavyId));
            var saved = facade.GetAllRegistered(EventId).Single(u => u.Id == 7);
            Assert.Equal(HeavyId, saved.EventWeightCategoryId);
            Assert.Equal(55.5, saved.Weight);
            Assert.True(facade.IsUserRegistered(EventId, saved));

            saved.Weight = 61;
            saved.FirstName = "Renamed";
            // After the update only the first name is checked, read back through the query by age
            // and weight category.
            facade.UpdateUser(saved);
            Assert.Equal("Renamed", facade.GetRegistered(EventId, JuniorsId, HeavyId).Single(u => u.Id == 7).FirstName);

            // The same racer in the same categories again: SQL Server Compact's duplicate-key error.
            var duplicate = Assert.Throws<SqlCeException>(() => facade.SaveUser(EventId, Registration(7, HeavyId)));
            Assert.Equal(25016, duplicate.NativeError);

            // Deletion uses the registration row's id, not the user id 7, and it removes the row
            // this test added.
            facade.DeleteUser(saved.UsersRegistrationId);
            Assert.DoesNotContain(facade.GetAllRegistered(EventId), u => u.Id == 7);
        }

        [Fact]
        public void ReadFailure_IsWrappedInDataLayerException()
        {
            // The test expects GetCombinedSortitionSystems to fail on this row (id 99, 99 racers,
            // rules text "no rules"). The finally block deletes it by its Racers value, so a
            // failed assertion does not leave it behind for other tests.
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
            // ExtractUserId takes the number before the hyphen, so "123-abc" gives 123.
            Assert.Equal(123, VelneTra.Helpers.QrCodeHelper.ExtractUserId(typed));
            // Text with no hyphen, or with a non-numeric part before it, throws
            // InvalidOperationException.
            Assert.Throws<InvalidOperationException>(() => VelneTra.Helpers.QrCodeHelper.ExtractUserId("123"));
            Assert.Throws<InvalidOperationException>(() => VelneTra.Helpers.QrCodeHelper.ExtractUserId("x-abc"));
        }
    }
}
