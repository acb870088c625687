namespace App
{
    /// <summary>
    /// One probed server. Offline rows have only Server set; Build and DiskUsed stay null when not
    /// read.
    /// </summary>
    internal class FilterOptions
    {
        public string Server { get; set; }
        public bool IsOnline { get; set; }
        public int? Build { get; set; }
        public int SessionCount { get; set; }
        public double? DiskUsed { get; set; }
    }
}
