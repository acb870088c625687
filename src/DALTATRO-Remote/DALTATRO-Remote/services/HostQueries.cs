using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.Eventing.Reader;
using System.DirectoryServices;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace App
{
    /// <summary>
    /// Sessions, computers, people and server health from remote hosts and the directory. Failures
    /// are caught per host or per query, so an unreachable source gives fewer rows, not an
    /// exception.
    /// </summary>
    internal static class HostQueries
    {
        /// <summary>
        /// Gateway connections of the last 24 hours as (user, client, time). Null hosts give an
        /// empty list; a host whose log can't be read adds nothing.
        /// </summary>
        public static List<(string user, string from, DateTime time)> ReadRecentEvents(IEnumerable<string> hosts)
        {
            var result = new List<(string, string, DateTime)>();
            var hostList = hosts?.ToList() ?? new List<string>();

            foreach (string h in hostList)
            {
                try
                {
                    var query = new EventLogQuery(GraphicsConfig.GATEWAY_LOG, PathType.LogName,
                        GraphicsConfig.GATEWAY_QUERY);
                    // Newest first: the age check below ends the read at the first event older
                    // than a day, which is only right in this order.
                    query.ReverseDirection = true;
                    query.Session = new EventLogSession(h);
                    using var reader = new EventLogReader(query);
                    EventRecord? rec;
                    while ((rec = reader.ReadEvent()) != null)
                    {
                        // An event without a creation time counts as very old and also ends the
                        // read.
                        if (DateTime.Now - rec.TimeCreated.GetValueOrDefault() > TimeSpan.FromHours(24)) break;
                        try
                        {
                            string desc = rec.FormatDescription() ?? GraphicsConfig.EMPTY;
                            string user = Regex.Match(desc, GraphicsConfig.GATEWAY_USER_FQDN_PATTERN).Groups[1].Value;
                            if (string.IsNullOrEmpty(user))
                                user = Regex.Match(desc, GraphicsConfig.GATEWAY_USER_SAM_PATTERN).Groups[1].Value;
                            string ip = Regex.Match(desc, GraphicsConfig.GATEWAY_IP_PATTERN).Groups[1].Value;
                            // Events missing either the user or the client address are dropped.
                            if (!string.IsNullOrEmpty(user) && !string.IsNullOrEmpty(ip))
                                result.Add((user, ip, rec.TimeCreated.GetValueOrDefault()));
                        }
                        catch { }
                    }
                }
                catch { }
            }
            return result;
        }

        /// <summary>
        /// One task per host runs quser and reads that host's session-manager log, then joins them
        /// by user. Rows come in no set order. Null gatewayEvents reads the gateways here; a list,
        /// even empty, is used as given.
        /// </summary>
        public static List<ItemMetadata> QueryHostsParallel(
            IEnumerable<string> hostnames,
            IEnumerable<string> gateways,
            List<(string user, string from, DateTime time)> gatewayEvents = null)
        {
            var bag = new ConcurrentBag<ItemMetadata>();
            var gatewayList = gateways?.ToList() ?? new List<string>();
            // Read once before the tasks start and only read by them afterwards.
            if (gatewayEvents == null)
                gatewayEvents = ReadRecentEvents(gatewayList);
            Task.WaitAll(hostnames.Select(h => Task.Run(() =>
            {
                try
                {
                    var psi = new ProcessStartInfo(GraphicsConfig.QUSER_PATH,
                        GraphicsConfig.QUSER_COMMAND_PREFIX + h)
                    {
                        RedirectStandardOutput = true, UseShellExecute = false, CreateNoWindow = true
                    };
                    using var proc = Process.Start(psi);
                    // Reading starts before the wait; otherwise a listing larger than the pipe
                    // buffer blocks quser until the timeout.
                    var output = proc.StandardOutput.ReadToEndAsync();
                    // After 6 s the process is killed and the host adds no rows.
                    if (!proc.WaitForExit(6000)) { try { proc.Kill(); } catch { } return; }
                    // Skip(1) drops the header. A trailing '\r' left by the split is harmless
                    // because the session regex stops before it.
                    var sessions = output.Result
                        .Split('\n').Skip(1)
                        .Where(l => !string.IsNullOrWhiteSpace(l)).ToList();

                    var hostEvents = new List<(string user, string from, DateTime time)>();
                    try
                    {
                        // Same newest-first read with a one-day cutoff. If the log fails, sessions
                        // are still listed, only without address and logon time.
                        var cutoff = DateTime.Now.AddHours(-24);
                        var reader = new EventLogReader(new EventLogQuery(
                            GraphicsConfig.SESSION_HOST_LOG, PathType.LogName,
                            GraphicsConfig.SESSION_HOST_QUERY)
                        { ReverseDirection = true, Session = new EventLogSession(h) });
                        using (reader)
                        {
                            EventRecord? rec;
                            while ((rec = reader.ReadEvent()) != null)
                            {
                                if (rec.TimeCreated.GetValueOrDefault() < cutoff) break;
                                try
                                {
                                    string xml = rec.ToXml();
                                    string user = Regex.Match(xml, GraphicsConfig.SESSION_HOST_DATA_FQDN).Groups[1].Value;
                                    if (string.IsNullOrEmpty(user))
                                        user = Regex.Match(xml, GraphicsConfig.SESSION_HOST_DATA_SAM).Groups[1].Value;
                                    string addr = Regex.Match(xml, GraphicsConfig.SESSION_HOST_DATA_IP).Groups[1].Value;
                                    if (string.IsNullOrEmpty(addr))
                                        addr = Regex.Match(xml, GraphicsConfig.SESSION_HOST_DATA_CLIENT_IP).Groups[1].Value;
                                    // Events without a user are ignored.
                                    if (!string.IsNullOrEmpty(user))
                                        hostEvents.Add((user, addr, rec.TimeCreated.GetValueOrDefault()));
                                }
                                catch { }
                            }
                        }
                    }
                    catch { }

                    foreach (string line in sessions)
                    {
                        var m = Regex.Match(line, GraphicsConfig.QUSER_SESSION_REGEX);
                        // Lines outside the expected column layout are skipped.
                        if (!m.Success) continue;

                        string user = m.Groups[1].Value;
                        string session = m.Groups[3].Value;
                        string state = m.Groups[4].Value;
                        string idle = m.Groups[5].Value;

                        TimeSpan idleSpan = TimeSpan.Zero;
                        string idleText;
                        // Idle text to minutes: "1+02:03" is 1563, "1:05" is 65, "42" is 42; "."
                        // or anything else is 0.
                        if (Regex.IsMatch(idle, GraphicsConfig.IDLE_TIME_PLUS_PATTERN))
                        {
                            var parts = Regex.Match(idle, GraphicsConfig.IDLE_TIME_PLUS_SPLIT);
                            idleSpan = new TimeSpan(int.Parse(parts.Groups[1].Value), int.Parse(parts.Groups[2].Value), int.Parse(parts.Groups[3].Value), 0);
                        }
                        else if (Regex.IsMatch(idle, GraphicsConfig.IDLE_TIME_COLON_PATTERN))
                        {
                            var parts = Regex.Match(idle, GraphicsConfig.IDLE_TIME_COLON_SPLIT);
                            idleSpan = new TimeSpan(int.Parse(parts.Groups[1].Value), int.Parse(parts.Groups[2].Value), 0);
                        }
                        else if (Regex.IsMatch(idle, GraphicsConfig.IDLE_TIME_MINUTES_PATTERN))
                        {
                            idleSpan = TimeSpan.FromMinutes(int.Parse(idle));
                        }

                        int minutes = (int)idleSpan.TotalMinutes;

                        // Text is shown only for 1 to 1440 minutes: 42 gives "42", 65 gives
                        // "1:05".
                        if (minutes > 0 && minutes <= 1440)
                        {
                            if (minutes < 60)
                                idleText = minutes.ToString();
                            else
                                idleText = $"{minutes / 60}{GraphicsConfig.IDLE_TIME_SEPARATOR}{(minutes % 60).ToString(GraphicsConfig.IDLE_MINUTES_FORMAT)}";
                        }
                        else
                            idleText = GraphicsConfig.IDLE_NONE_TEXT;

                        // Stored minutes are kept within 0..1440, like the text.
                        if (minutes < 0 || minutes > 1440) minutes = 0;

                        // Matches the exact account or DOMAIN\account, ignoring case; the newest
                        // event wins. With no match the default tuple gives a null address and no
                        // logon time.
                        var hostMatch = hostEvents
                            .Where(e => string.Equals(e.user, user, StringComparison.OrdinalIgnoreCase) || e.user.EndsWith(GraphicsConfig.IDENTITY_FQDN_SEPARATOR + user, StringComparison.OrdinalIgnoreCase))
                            .OrderByDescending(e => e.time).FirstOrDefault();

                        string clientIp = hostMatch.from;
                        DateTime? loginTime = hostMatch.time != default ? hostMatch.time : null;

                        // A session coming from a gateway address takes the client from that
                        // user's newest gateway event; without one the gateway address stays.
                        if (!string.IsNullOrEmpty(clientIp) && gatewayList.Contains(clientIp))
                        {
                            var gatewayMatch = gatewayEvents
                                .Where(e => string.Equals(e.user, user, StringComparison.OrdinalIgnoreCase) || e.user.EndsWith(GraphicsConfig.IDENTITY_FQDN_SEPARATOR + user, StringComparison.OrdinalIgnoreCase))
                                .OrderByDescending(e => e.time).FirstOrDefault();
                            if (!string.IsNullOrEmpty(gatewayMatch.from))
                                clientIp = gatewayMatch.from;
                        }

                        // Logon time always comes from the host event, even when the address was
                        // replaced.
                        bag.Add(new ItemMetadata
                        {
                            Name = user,
                            Source = h,
                            State = state,
                            Address = clientIp,
                            IdleText = idleText,
                            IdleMinutes = minutes,
                            LogonTime = loginTime,
                            SessionId = session,
                        });
                    }
                }
                catch { }
            })).ToArray());
            return bag.ToList();
        }

        /// <summary>
        /// Computers under the given OU, each with its first IPv4 address. Any directory failure
        /// gives an empty list.
        /// </summary>
        public static List<ItemMetadata> GetDomainComputers(string ou)
        {
            var result = new List<ItemMetadata>();
            try
            {
                using var searcher = new DirectorySearcher(new DirectoryEntry(), GraphicsConfig.DIRECTORY_COMPUTERS_FILTER_ACTIVE + ou + GraphicsConfig.DIRECTORY_COMPUTERS_FILTER_CLOSE);
                searcher.PropertiesToLoad.AddRange(new[] { GraphicsConfig.DIRECTORY_COMPUTERS_PROPERTY_CN, GraphicsConfig.DIRECTORY_COMPUTERS_PROPERTY_DNSHOST });
                // A nonzero page size turns on paged search, so results beyond the server's size
                // limit still arrive.
                searcher.PageSize = 500;

                foreach (SearchResult entry in searcher.FindAll())
                {
                    string? machineName = entry.Properties[GraphicsConfig.DIRECTORY_COMPUTERS_PROPERTY_CN].Count > 0
                        ? entry.Properties[GraphicsConfig.DIRECTORY_COMPUTERS_PROPERTY_CN][0]?.ToString()
                        : GraphicsConfig.EMPTY;

                    string? dnsHost = entry.Properties[GraphicsConfig.DIRECTORY_COMPUTERS_PROPERTY_DNSHOST].Count > 0
                        ? entry.Properties[GraphicsConfig.DIRECTORY_COMPUTERS_PROPERTY_DNSHOST][0]?.ToString()
                        : GraphicsConfig.EMPTY;

                    string ip = GraphicsConfig.EMPTY;
                    // Without a DNS host name, or if the lookup fails, the address stays empty and
                    // the computer is still listed.
                    if (!string.IsNullOrEmpty(dnsHost))
                    {
                        try
                        {
                            ip = System.Net.Dns.GetHostEntry(dnsHost!).AddressList
                                .FirstOrDefault(a =>
                                    a.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)?.ToString()
                                 ?? GraphicsConfig.EMPTY;
                        }
                        catch { }
                    }

                    result.Add(new ItemMetadata
                    {
                        Name = machineName,
                        Source = GraphicsConfig.DIRECTORY_SOURCE_LABEL,
                        State = GraphicsConfig.DIRECTORY_COMPUTER_LABEL,
                        Address = ip,
                        IdleText = GraphicsConfig.EMPTY,
                        SessionId = GraphicsConfig.EMPTY,
                    });
                }
            }
            catch { }
            return result;
        }

        /// <summary>
        /// People whose account, display name or mail starts with name. The value is escaped, so
        /// "*" matches literally. Entries without mail are skipped; Name holds the mail address.
        /// </summary>
        public static List<ItemMetadata> GetPeopleByName(string name)
        {
            var result = new List<ItemMetadata>();
            try
            {
                string filterValue = UserDirectory.EscapeFilterValue(name);
                using var searcher = new DirectorySearcher(new DirectoryEntry(),
                    GraphicsConfig.DIRECTORY_PEOPLE_FILTER_PREFIX + filterValue +
                    GraphicsConfig.DIRECTORY_PEOPLE_FILTER_SECOND + filterValue +
                    GraphicsConfig.DIRECTORY_PEOPLE_FILTER_THIRD + filterValue +
                    GraphicsConfig.DIRECTORY_PEOPLE_FILTER_CLOSE);
                searcher.PropertiesToLoad.AddRange(new[] { GraphicsConfig.PEOPLE_CONTACT_PROPERTY_MAIL, GraphicsConfig.PEOPLE_CONTACT_PROPERTY_SAM });
                searcher.PageSize = 500;

                foreach (SearchResult entry in searcher.FindAll())
                {
                    string? mail = entry.Properties[GraphicsConfig.PEOPLE_CONTACT_PROPERTY_MAIL].Count > 0
                        ? entry.Properties[GraphicsConfig.PEOPLE_CONTACT_PROPERTY_MAIL][0]?.ToString()
                        : GraphicsConfig.EMPTY;
                    string? account = entry.Properties[GraphicsConfig.PEOPLE_CONTACT_PROPERTY_SAM].Count > 0
                        ? entry.Properties[GraphicsConfig.PEOPLE_CONTACT_PROPERTY_SAM][0]?.ToString()
                        : GraphicsConfig.EMPTY;
                    if (!string.IsNullOrEmpty(mail))
                        result.Add(new ItemMetadata
                        {
                            Name = mail,
                            Account = account,
                            Source = GraphicsConfig.DIRECTORY_SOURCE_LABEL,
                            State = GraphicsConfig.FIELD_EMAIL,
                            IdleText = GraphicsConfig.EMPTY,
                            SessionId = GraphicsConfig.EMPTY,
                        });
                }
            }
            catch { }
            return result;
        }

        /// <summary>
        /// Exactly one row per server. A failed registry or WMI step gives an offline row; a quser
        /// timeout alone leaves the server online with SessionCount 0.
        /// </summary>
        public static List<FilterOptions> ProbeHosts(IEnumerable<string> servers)
        {
            var bag = new ConcurrentBag<FilterOptions>();
            Task.WaitAll(servers.Select(s => Task.Run(() =>
            {
                try
                {
                    // A missing key or value gives a null build.
                    int? build = (int?)Microsoft.Win32.RegistryKey
                        .OpenRemoteBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, s)
                        .OpenSubKey(GraphicsConfig.REGISTRY_VERSION_PATH)?
                        .GetValue(GraphicsConfig.REGISTRY_BUILD_NUM);

                    var psi = new ProcessStartInfo(GraphicsConfig.QUSER_PATH,
                        GraphicsConfig.QUSER_COMMAND_PREFIX + s)
                    { RedirectStandardOutput = true, UseShellExecute = false, CreateNoWindow = true };
                    using var proc = Process.Start(psi);
                    // Read before waiting, for the same pipe-buffer reason as in
                    // QueryHostsParallel.
                    var output = proc.StandardOutput.ReadToEndAsync();
                    bool exited = proc.WaitForExit(6000);
                    int sessionCount = 0;
                    if (exited)
                    {
                        // One non-blank line per session after the header.
                        sessionCount = output.Result.Split('\n')
                            .Skip(1).Count(
                                l => !string.IsNullOrWhiteSpace(l));
                    }
                    else { try { proc.Kill(); } catch { } }

                    double? diskUsed = null;
                    var scope = new System.Management.ManagementScope(GraphicsConfig.WMI_PATH_PREFIX + s + GraphicsConfig.WMI_DISK_SCOPE);
                    // Limits the WMI connection to 6 s.
                    scope.Options.Timeout = TimeSpan.FromSeconds(6);
                    scope.Connect();
                    using var searcher = new System.Management.ManagementObjectSearcher(
                        scope,
                        new System.Management.ObjectQuery(GraphicsConfig.WMI_DISK_QUERY));
                    foreach (System.Management.ManagementObject drive in searcher.Get())
                    {
                        ulong size = (ulong)drive[DiskConfig.SIZE_FIELD];
                        ulong free = (ulong)drive[DiskConfig.FREE_SPACE_FIELD];
                        // Percent used to one decimal: size 200 and free 50 give 75.0.
                        diskUsed = Math.Round((double)(size - free) / size * 100.0, 1);
                    }
                    bag.Add(new FilterOptions { Server = s, IsOnline = true, Build = build, SessionCount = sessionCount, DiskUsed = diskUsed });
                }
                catch { bag.Add(new FilterOptions { Server = s, IsOnline = false }); }
            })).ToArray());
            return bag.ToList();
        }
    }
}
