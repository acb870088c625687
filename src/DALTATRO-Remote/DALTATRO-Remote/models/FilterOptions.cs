namespace App
{
    // A server's status: Keyword server, IsEnabled online, MaxResults build, PageSize sessions, MinScore disk used %.
    internal class FilterOptions
    {
        public string Keyword { get; set; }
        public bool IsEnabled { get; set; }
        public int? MaxResults { get; set; }
        public int PageSize { get; set; }
        public double? MinScore { get; set; }
    }
}
