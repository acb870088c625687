// Stand-in for System.Diagnostics.Eventing.Reader (the members the app calls), which Mono's System.Core does not have.
// A host's log is the file <STANDIN_HOSTS>/<host>/<log name, '/' as %4>.xml holding its events, oldest first,
// as `wevtutil qe <log> /f:RenderedXml` prints them. The query's XPath is applied to each event, namespaces aside.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using System.Xml.XPath;

namespace System.Diagnostics.Eventing.Reader
{
    public enum PathType
    {
        LogName = 1,
    }

    public class EventLogSession
    {
        public EventLogSession(string server) => Server = server;

        internal string Server { get; }
    }

    public class EventLogQuery
    {
        /// <summary>
        /// pathType is ignored; every path is read as a log name.
        /// </summary>
        public EventLogQuery(string path, PathType pathType, string query)
        {
            Path = path;
            Query = query;
        }

        internal string Path { get; }

        internal string Query { get; }

        public bool ReverseDirection { get; set; }

        public EventLogSession Session { get; set; }
    }

    public class EventLogReader : IDisposable
    {
        private readonly Queue<EventRecord> events;

        public EventLogReader(EventLogQuery eventQuery)
        {
            string text = File.ReadAllText(IO.Path.Combine(Environment.GetEnvironmentVariable("STANDIN_HOSTS"),
                eventQuery.Session.Server, eventQuery.Path.Replace("/", "%4") + ".xml"));
            List<XElement> raw = XElement.Parse("<Events>" + text + "</Events>").Elements().ToList();
            XElement bare = XElement.Parse("<Events>" + Regex.Replace(text, @"\sxmlns=('[^']*'|""[^""]*"")", "") + "</Events>");
            var matched = new HashSet<XElement>(bare.XPathSelectElements(eventQuery.Query));
            IEnumerable<EventRecord> records = bare.Elements().Select((e, i) => matched.Contains(e) ? new EventRecord(raw[i]) : null)
                .Where(r => r != null);
            events = new Queue<EventRecord>(eventQuery.ReverseDirection ? records.Reverse() : records);
        }

        public EventRecord ReadEvent() => events.Count > 0 ? events.Dequeue() : null;

        public void Dispose() { }
    }

    public class EventRecord
    {
        private readonly XElement xml;

        internal EventRecord(XElement xml) => this.xml = xml;

        public DateTime? TimeCreated => DateTime.Parse(
            xml.Descendants().First(e => e.Name.LocalName == "TimeCreated").Attribute("SystemTime").Value, CultureInfo.InvariantCulture);

        public string ToXml() => xml.ToString(SaveOptions.DisableFormatting);

        /// <summary>
        /// Reads the rendered Message element, where the real method formats the description from
        /// the publisher's metadata.
        /// </summary>
        public string FormatDescription() => xml.Descendants().FirstOrDefault(e => e.Name.LocalName == "Message")?.Value;
    }
}
