using System;

namespace App
{
    /// <summary>
    /// One row for a session, a computer or a person; which fields are set depends on the source.
    /// IdleMinutes stays within 0..1440; LogonTime is null without a matching event.
    /// </summary>
    internal class ItemMetadata
    {
        public string Name { get; set; }
        public string Source { get; set; }
        public string State { get; set; }
        public string Address { get; set; }
        public string IdleText { get; set; }
        public string SessionId { get; set; }
        public string Account { get; set; }
        public int IdleMinutes { get; set; }
        public DateTime? LogonTime { get; set; }
    }
}
