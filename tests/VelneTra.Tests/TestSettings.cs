/*
 * Temporarily rewrites appSettings entries in the test host's configuration file and writes the
 * earlier values back on dispose. It also finds a free loopback port for replacement servers.
 */
using System;
using System.Configuration;
using System.Linq;
using System.Net;
using System.Net.Sockets;

namespace VelneTra.Tests
{
    /// <summary>Sets app settings of the test host's configuration file until disposed.</summary>
    internal sealed class TestSettings : IDisposable
    {
        private readonly Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
        private readonly Tuple<string, string>[] saved;

        internal TestSettings(params Tuple<string, string>[] settings)
        {
            // Earlier values are read before any change so Dispose can restore them; each key must
            // already exist in appSettings.
            saved = settings.Select(s => Tuple.Create(s.Item1, config.AppSettings.Settings[s.Item1].Value)).ToArray();
            Apply(settings);
        }

        public void Dispose()
        {
            Apply(saved);
        }

        private void Apply(Tuple<string, string>[] settings)
        {
            foreach (var setting in settings)
                config.AppSettings.Settings[setting.Item1].Value = setting.Item2;
            config.Save();
            // Save writes the file, and refreshing the section makes the next ConfigurationManager
            // read see the new values.
            ConfigurationManager.RefreshSection("appSettings");
        }

        internal static int FreePort()
        {
            // Port 0 lets the system pick an unused port, which is released again for the caller.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }
    }
}
