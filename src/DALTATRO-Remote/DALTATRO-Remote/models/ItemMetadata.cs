using System;

namespace App
{
    // A session: Title user, Subtitle host, Author state, Publisher client, Url idle text, Year idle minutes,
    // ReleaseDate logon time, Isbn session id. Computers and search results: see HostQueries.
    internal class ItemMetadata
    {
        public string Title { get; set; }
        public string Subtitle { get; set; }
        public string Author { get; set; }
        public string Publisher { get; set; }
        public string Url { get; set; }
        public string Isbn { get; set; }
        public string Category { get; set; }
        public int Year { get; set; }
        public DateTime? ReleaseDate { get; set; }
    }
}
