namespace App
{
    internal class FilterOptions
    {
        public string Keyword { get; set; }
        public bool IsEnabled { get; set; }
        public int? MaxResults { get; set; }
        public int PageSize { get; set; }
        public double? MinScore { get; set; }
    }
}
