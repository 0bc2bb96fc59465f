/*
 * Exercises three outbound paths: writing registered racers to a semicolon-separated file, sending
 * a draw's results as XML to the export service, and loading the synchronization service's tables
 * into a fresh local database. The two service tests start a replacement server on a free port and
 * point both service addresses at it through TestSettings, which restores them on dispose. They
 * lean on fixtures and ids from DataLayerTests, DrawStorageTests and DrawTests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using EvidenceServer;
using EvidenceTranserObjects;
using VelneTra.Dao;
using VelneTra.Exceptions;
using VelneTra.Helpers;
using VelneTra.Infrastructure.Caching;
using VelneTra.SynchronizationService;
using VelneTra.Sortition.Model;
using Xunit;

namespace VelneTra.Tests
{
    /// <summary>CSV export, result export to the export service and synchronization from the synchronization service.</summary>
    public class ServicesTests
    {
        static ServicesTests()
        {
            // Runs DataLayerTests' static constructor before any test in this class uses its
            // fixtures.
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(DataLayerTests).TypeHandle);
        }

        private static RemoteEvidenceServer StartServer(int port, EvidenceData data)
        {
            // The port is part of the file name, so each server gets its own data file in the
            // shared test folder.
            string file = Path.Combine(Database.Folder, "services-" + port + ".json");
            File.WriteAllText(file, System.Text.Json.JsonSerializer.Serialize(data));
            var server = new RemoteEvidenceServer(port, file);
            server.Start();
            return server;
        }

        private static TestSettings ServicesAt(int port)
        {
            string address = string.Format("http://127.0.0.1:{0}/", port);
            // Both services are answered by the same replacement server, under different paths of
            // one address.
            return new TestSettings(Tuple.Create("SynchronizationServiceAddress", address + "SynchronizationService.svc"),
                                    Tuple.Create("ExportResultsServiceAddress", address + "ExportResultsService.svc"));
        }

        [Fact]
        public void CsvRaceWriter_WritesOneLinePerRacerWithTheCategoryCode()
        {
            var facade = DataLayerTests.Context.EvidenceFacade;
            // Clearing the codes first leaves JUN as the only code for the juniors category,
            // whatever earlier tests stored.
            facade.DeleteAgeCategoryCodes(DataLayerTests.EventId);
            facade.SaveAgeCategoryCodes(DataLayerTests.EventId, new AgeCategoryDto { Id = DataLayerTests.JuniorsId, CategoryCode = "JUN" });
            var racers = new List<UserDto> { DataLayerTests.Registration(1, DataLayerTests.LightId), DataLayerTests.Registration(2, DataLayerTests.HeavyId) };
            string file = Path.Combine(Database.Folder, "racers.csv");

            CsvRaceWriter.Export(racers, file);

            var lines = File.ReadAllLines(file);
            // Two racers give exactly two lines, so the file has no header row and lines[1] is the
            // second racer.
            Assert.Equal(2, lines.Length);
            var fields = lines[1].Split(';');
            Assert.Equal("2", fields[0]);
            Assert.Equal("L2", fields[4]);
            Assert.Equal("F2", fields[6]);
            Assert.Equal("JUN", fields[11]);
            Assert.Equal("+60 kg", fields[12]);
            // A target folder that does not exist makes the export fail with ExportException
            // rather than create the folder.
            Assert.Throws<ExportException>(() => CsvRaceWriter.Export(racers, Path.Combine(Database.Folder, "missing", "racers.csv")));
        }

        [Fact]
        public void ResultExporter_SendsTheDrawsResultsToTheExportService()
        {
            // Three racers in a round robin meet each other once, giving 3 × 2 / 2 = 3 fights.
            // Every fight gets a result, so the export must show three winners.
            var info = DrawStorageTests.Category(3);
            var draw = DrawStorageTests.Create(info, SortitionType.RoundRobin);
            foreach (var fight in draw.Fights)
                draw.AddResult(DrawTests.Result(fight));
            // Giving the first racer a club makes Slavia appear in the exported club list next to
            // Sokol.
            info.LoggedInUsers[0].ClubId = 6;
            info.LoggedInUsers[0].Club = "Slavia";
            int port = TestSettings.FreePort();
            string message;
            using (ServicesAt(port))
            {
                using (var server = StartServer(port, new EvidenceData()))
                {
                    Assert.True(ResultExporter.Export(info, out message));
                    // Single also checks that the server received exactly one export.
                    var document = System.Xml.Linq.XDocument.Parse(server.ExportedResults.Single());
                    Assert.Equal(draw.Id.ToString(), document.Root.Element("sortition").Element("id").Value);
                    Assert.Equal(new[] { "Slavia", "Sokol" }, document.Root.Element("clubs").Elements("club").Select(c => c.Element("name").Value));
                    Assert.Equal(3, document.Root.Element("fights").Elements("fight").Count(f => f.Element("winner") != null));
                }
                // No service answers any more.
                Assert.False(ResultExporter.Export(info, out message));
                // Without a server, Export reports failure through its return value and a message
                // starting with the generic-error text rather than throwing.
                Assert.StartsWith("Vyskytla se obecná chyba", message);
            }
        }

        [Fact]
        public void Synchronization_StoresTheServicesTablesLocally()
        {
            var data = new EvidenceData();
            data.Events.Add(new EventDto { Id = 70, Name = "Synced cup", DateFrom = new DateTime(2026, 6, 1) });
            data.AgeCategories.Add(new AgeCategoryDto { Id = 71, Name = "Seniors", Description = null, AgeFrom = 18, AgeTo = 99, Gender = "F" });
            data.WeightCategories.Add(new WeightCategoryDto { Id = 72, Name = "-70 kg", Description = null, WeightFrom = 0, WeightTo = 70 });
            data.CalendarCategories.Add(new CalendarCategoryDto { Id = 73, CalendarId = 70, CategoryId = 71 });
            data.CategoryWeightCategories.Add(new AgeCategoryWeightCategoryDto { Id = 74, AgeCategoryId = 71, WeightCategoryId = 72 });
            data.Clubs.Add(new ClubDto { Id = 75, Name = "Slavia" });
            data.Locations.Add(new LocationDto { Id = 76, Name = "Praha" });
            data.Users.Add(new UserDto { Id = 77, FirstName = "Jana", LastName = "Mala", DateOfBirth = new DateTime(1990, 7, 8), Gender = "F", ClubId = 75 });
            data.Users.Add(new UserDto { Id = 78, FirstName = "Petra", LastName = "Nova", Gender = "F", ClubId = 75 });

            int port = TestSettings.FreePort();
            // The current data directory is kept so finally can point the main database back at
            // it.
            string folder = (string)AppDomain.CurrentDomain.GetData("DataDirectory");
            string syncFolder = Path.Combine(Database.Folder, "sync");
            Directory.CreateDirectory(syncFolder);
            using (ServicesAt(port))
            using (StartServer(port, data))
            {
                try
                {
                    // Switching the data directory and creating the schema there gives the
                    // synchronization an empty database and leaves the shared one untouched. The
                    // cache is cleared so no reads from the old database are served.
                    AppDomain.CurrentDomain.SetData("DataDirectory", syncFolder);
                    SqlCeHelper.CreateDatabaseIfMissing(Database.ConnectionString, Path.Combine(AppContext.BaseDirectory, "Database", "VelneTra.sql"));
                    ClientCache.Clear();

                    // The order of SynchronizationProgress.
                    var dao = new SynchronizationDao();
                    // PrepareSynchronization returns the id that FinishSynchronization later
                    // closes with result F, which GetSynchronizationInfos then reports.
                    int syncId = dao.PrepareSynchronization();
                    var service = new SynchronizationServiceClient();
                    dao.InsertEventBatch(service.GetTableCalendar());
                    dao.InsertCalendarCategoryBatch(service.GetTableCalendarCategory());
                    dao.InsertAgeCategoryBatch(service.GetTableCategory());
                    dao.InsertCategoryWeightCategoryBatch(service.GetTableCategoryWeightCategory());
                    dao.InsertClubBatch(service.GetTableClub());
                    dao.InsertLocationBatch(service.GetTableLocation());
                    dao.InsertUserBatch(service.GetTableUser());
                    dao.InsertWeightCategoryBatch(service.GetTableWeightCategory());
                    dao.FinishSynchronization(syncId, "F");

                    var facade = DataLayerTests.Context.EvidenceFacade;
                    var cup = facade.GetEvent(70);
                    Assert.Equal("Synced cup", cup.Name);
                    // Event 70 reaches weight category 72 through calendar category 73 and the
                    // age-to-weight link 74.
                    Assert.Equal("-70 kg", cup.AgeCategories.Single().WeightCategories.Single().Name);
                    var user = facade.GetUser(77);
                    Assert.Equal("Slavia", user.Club);
                    // A birth date of 1990-07-08 comes back as 1990-01-01, so only the year is
                    // kept locally; user 78 had none and stays null.
                    Assert.Equal(new DateTime(1990, 1, 1), user.DateOfBirth);
                    Assert.Null(facade.GetUser(78).DateOfBirth);
                    Assert.Equal("F", facade.GetSynchronizationInfos().Single().Result);
                }
                finally
                {
                    // Restores the main database and clears the cache again so later tests do not
                    // see the synchronized data.
                    AppDomain.CurrentDomain.SetData("DataDirectory", folder);
                    ClientCache.Clear();
                }
            }
        }
    }
}
