using System;

namespace App
{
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
