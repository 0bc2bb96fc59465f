/*
 * Checks that the evidence facade reads from a replacement evidence server when the settings turn
 * on the remote check and point the host at it. StartServer writes a small data set to a JSON file
 * and serves it on a port shared by the class. WithRemoteSettings then swaps the settings,
 * rebuilds the facade singleton and hands it to the test. Each test starts the server before the
 * facade is built and stops it when done.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using EvidenceServer;
using EvidenceTranserObjects;
using VelneTra.Exceptions;
using VelneTra.Server;
using Xunit;

namespace VelneTra.Tests
{
    /// <summary>Base reads from the replacement evidence server, with the settings pointed at it.</summary>
    public class RemoteServerTests
    {
        /// <summary>
        /// One port serves the whole class; each test starts and stops its own server on it, which
        /// works because test parallelization is turned off for the assembly.
        /// </summary>
        private static readonly int Port = TestSettings.FreePort();

        private static RemoteEvidenceServer StartServer()
        {
            var data = new EvidenceData();
            data.Events.Add(new EventDto { Id = 40, Name = "Remote cup", AgeCategories = new System.Collections.Generic.List<AgeCategoryDto>() });
            // The two users share a name and differ only in birth year, so a read filtered by 2012
            // must return 42 alone, not 41.
            data.Users.Add(new UserDto { Id = 41, FirstName = "Eva", LastName = "Nova", DateOfBirth = new DateTime(2011, 5, 6) });
            data.Users.Add(new UserDto { Id = 42, FirstName = "Eva", LastName = "Nova", DateOfBirth = new DateTime(2012, 5, 6) });
            data.CombinedSortitionSystems.Add(DrawTests.EightInTwoGroups());
            string file = Path.Combine(Database.Folder, "remote.json");
            File.WriteAllText(file, System.Text.Json.JsonSerializer.Serialize(data));
            var server = new RemoteEvidenceServer(Port, file);
            server.Start();
            return server;
        }

        /// <summary>Builds the facade anew with AutoCheckRemoteServer true and the host at the replacement.</summary>
        private static void WithRemoteSettings(Action<EvidenceFacade> test)
        {
            // The private static singleton field is cleared so GetInstance builds a facade under
            // the changed settings. It is cleared again in finally so later tests do not reuse a
            // facade bound to the replacement server.
            var instance = typeof(EvidenceFacade).GetField("instance", BindingFlags.Static | BindingFlags.NonPublic);
            Database.Ensure();
            using (new TestSettings(Tuple.Create("AutoCheckRemoteServer", "true"), Tuple.Create("RemoteServerHost", string.Format("http://127.0.0.1:{0}/", Port))))
            {
                try
                {
                    instance.SetValue(null, null);
                    test(EvidenceFacade.GetInstance());
                }
                finally
                {
                    instance.SetValue(null, null);
                }
            }
        }

        [Fact]
        public void RunningServer_IsPickedAndAnswersReads()
        {
            var racer = DataLayerTests.Registration(60, DataLayerTests.LightId);
            using (StartServer())
            {
                WithRemoteSettings(facade =>
                {
                    Assert.Equal("Remote cup", facade.GetEvents().Single().Name);
                    Assert.Equal(new[] { 42 }, facade.GetUsers("Nov", "Eva", 2012).Select(u => u.Id));
                    Assert.Equal(0, facade.GetUser(99).ClubId);
                    // A registration made here is kept locally, so the check finds it.
                    facade.SaveUser(DataLayerTests.EventId, racer);
                    Assert.True(facade.IsUserRegistered(DataLayerTests.EventId, racer));
                });
            }
        }

        [Fact]
        public void CombinedSystemOnTheServer_IsReadWithItsRules()
        {
            using (var server = StartServer())
            {
                WithRemoteSettings(facade =>
                {
                    var system = facade.GetCombinedSortitionSystems().Single();
                    Assert.Equal(4, system.SortitionRules["B"]);
                    Assert.Equal(4, system.QualificationRules.Count);
                });
            }
        }

        [Fact]
        public void StoppedServer_ReadGivesRemoteServerException()
        {
            var server = StartServer();
            WithRemoteSettings(facade =>
            {
                // The server stops only after the facade exists, so the failure surfaces on the
                // read itself.
                server.Dispose();
                Assert.Throws<RemoteServerException>(() => facade.GetEvents());
            });
        }
    }
}
