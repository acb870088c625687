using System;
using System.IO;
using System.Linq;
using App;
using Xunit;

namespace DALTATRO_Remote.Tests
{
    // Against stand-in hosts that each test writes: quser.txt and event logs in STANDIN_HOSTS.
    public class HostQueriesTests : IDisposable
    {
        private const string Gateway = "127.0.0.1";
        /// <summary>
        /// A fresh temp folder per test; xUnit creates one instance of the class per test.
        /// </summary>
        private readonly string hosts = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        /// <summary>
        /// Restored in Dispose so other tests see the earlier setting.
        /// </summary>
        private readonly string previousHosts = Environment.GetEnvironmentVariable("STANDIN_HOSTS");

        public HostQueriesTests()
        {
            Directory.CreateDirectory(hosts);
            Environment.SetEnvironmentVariable("STANDIN_HOSTS", hosts);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("STANDIN_HOSTS", previousHosts);
            Directory.Delete(hosts, true);
        }

        private void Write(string host, string file, params string[] lines)
        {
            Directory.CreateDirectory(Path.Combine(hosts, host));
            File.WriteAllLines(Path.Combine(hosts, host, file), lines);
        }

        /// <summary>
        /// Builds an event in the Windows event XML schema, created the given number of hours ago
        /// (round-trip "o" format).
        /// </summary>
        private static string Event(int id, double hoursAgo, string body) =>
            $"<Event xmlns='http://schemas.microsoft.com/win/2004/08/events/event'><System><EventID>{id}</EventID>" +
            $"<TimeCreated SystemTime='{DateTime.UtcNow.AddHours(-hoursAgo):o}'/></System>{body}</Event>";

        /// <summary>
        /// Default ID 21; other IDs check which events the query reads.
        /// </summary>
        private static string HostLogon(double hoursAgo, string user, string address, int id = 21) => Event(id, hoursAgo,
            $"<UserData><EventXML xmlns='Event_NS'><User>DALTATRO\\{user}</User><SessionID>2</SessionID><Address>{address}</Address></EventXML></UserData>");

        /// <summary>
        /// The message text is what the gateway user and client patterns parse.
        /// </summary>
        private static string GatewayLogon(double hoursAgo, string user, string client, int id = 302) => Event(id, hoursAgo,
            $"<RenderingInfo Culture='en-US'><Message>The user \"DALTATRO\\{user}\", on client computer \"{client}\", " +
            "connected to resource \"RDSH01\". Connection protocol used: \"HTTP\".</Message></RenderingInfo>");

        /// <summary>
        /// Gateway log: a 302 event 30 h old (outside the day), a 302 event 2 h old, and a 303
        /// event that the query skips.
        /// </summary>
        private void WriteGatewayLog() => Write(Gateway, "Microsoft-Windows-TerminalServices-Gateway%4Operational.xml",
            GatewayLogon(30, "cdavis", "203.0.113.9"), GatewayLogon(2, "alovelace", "203.0.113.5"), GatewayLogon(1, "bjones", "203.0.113.6", 303));

        [Fact]
        public void GatewayLogonsOfTheLastDayAreRead()
        {
            WriteGatewayLog();

            // Only the 2 h old event qualifies; the "unknown" host adds nothing.
            var (user, from, time) = Assert.Single(HostQueries.ReadRecentEvents(new[] { Gateway, "unknown" }));
            Assert.Equal((@"DALTATRO\alovelace", "203.0.113.5"), (user, from));
            Assert.InRange(DateTime.Now - time, TimeSpan.FromHours(1.9), TimeSpan.FromHours(2.1));
        }

        [Fact]
        public void SessionsGiveIdleTextClientAndLogonTime()
        {
            WriteGatewayLog();
            // '>' marks the current session; a disconnected session has no session name; idle
            // texts cover ".", H:MM, minutes and D+H:MM.
            Write("RDSH01", "quser.txt",
                " USERNAME              SESSIONNAME        ID  STATE   IDLE TIME  LOGON TIME",
                ">bjones                rdp-tcp#1           2  Active          .  12/10/2026 9:02 AM",
                " alovelace                                 3  Disc         1:05  12/10/2026 8:15 AM",
                " cdavis                rdp-tcp#4           4  Active         42  12/10/2026 8:20 AM",
                " ddavis                rdp-tcp#5           5  Disc      1+02:03  12/09/2026 6:00 AM");
            // The cdavis event is older than a day; alovelace came in through the gateway address;
            // the 1 h bjones event has ID 24 and isn't read.
            Write("RDSH01", "Microsoft-Windows-TerminalServices-LocalSessionManager%4Operational.xml",
                HostLogon(30, "cdavis", "198.51.100.9"), HostLogon(3, "alovelace", Gateway, 25),
                HostLogon(2, "bjones", "198.51.100.7"), HostLogon(1, "bjones", "198.51.100.8", 24));

            var sessions = HostQueries.QueryHostsParallel(new[] { "RDSH01", "unknown" }, new[] { Gateway })
                .ToDictionary(s => s.Name);

            // The unknown host adds no rows.
            Assert.Equal(4, sessions.Count);
            ItemMetadata bob = sessions["bjones"], ada = sessions["alovelace"], carl = sessions["cdavis"], dora = sessions["ddavis"];
            Assert.Equal(("RDSH01", "Active", "2", "198.51.100.7"), (bob.Source, bob.State, bob.SessionId, bob.Address));
            Assert.Equal((".", 0), (bob.IdleText, bob.IdleMinutes));
            // The gateway address is replaced by the client recorded in the gateway log.
            Assert.Equal(("Disc", "3", "203.0.113.5"), (ada.State, ada.SessionId, ada.Address));
            // 1:05 is 65 minutes.
            Assert.Equal(("1:05", 65), (ada.IdleText, ada.IdleMinutes));
            Assert.InRange(DateTime.Now - ada.LogonTime.Value, TimeSpan.FromHours(2.9), TimeSpan.FromHours(3.1));
            // With no event inside the day there is no address and no logon time.
            Assert.Equal(("42", 42, null, null), (carl.IdleText, carl.IdleMinutes, carl.Address, carl.LogonTime));
            // Idle of more than a day (1+02:03 = 1563 minutes) shows "." and stores 0.
            Assert.Equal((".", 0), (dora.IdleText, dora.IdleMinutes));
        }

        [Fact]
        public void ListingLargerThanThePipeBufferGivesEverySession()
        {
            Write("RDSH01", "quser.txt", new[] { " USERNAME              SESSIONNAME        ID  STATE   IDLE TIME  LOGON TIME" }
                .Concat(Enumerable.Range(1, 1000).Select(i => $" user{i}                rdp-tcp#{i}           {i}  Active          .  12/10/2026 9:02 AM")).ToArray());

            // 1000 lines exceed the pipe buffer, so output must be read while quser runs. The
            // empty list skips the gateway read.
            Assert.Equal(1000, HostQueries.QueryHostsParallel(new[] { "RDSH01" }, new string[0], new()).Count);
        }

        [Fact]
        public void ProbeGivesEachServerOneRow()
        {
            // Sorted because rows come back in no set order.
            var probed = HostQueries.ProbeHosts(new[] { "RDSH01", "unknown" }).OrderBy(p => p.Server).ToList();

            Assert.Equal(new[] { "RDSH01", "unknown" }, probed.Select(p => p.Server));
            // Neither host answers the registry or WMI probes, so both rows are offline.
            Assert.All(probed, p => Assert.False(p.IsOnline));
        }
    }
}
