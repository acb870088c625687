namespace App
{
    /// <summary>
    /// Win32_LogicalDisk property names; they must match the columns selected by WMI_DISK_QUERY.
    /// </summary>
    internal static class DiskConfig
    {
        public const string SIZE_FIELD = "Size";
        public const string FREE_SPACE_FIELD = "FreeSpace";
    }
}
