using System;
using System.DirectoryServices;
using System.DirectoryServices.AccountManagement;

namespace App
{
    internal static class DirectoryAvailability
    {
        public static (bool Connected, string? Error) TestDirectoryConnection()
        {
            try
            {
                using DirectoryEntry root = new DirectoryEntry();
                // Reading NativeObject forces a bind to the default domain root. Creating the
                // entry alone does not contact the server.
                _ = root.NativeObject;
                return (true, null);
            }
            catch (Exception ex)
            {
                return (false, GraphicsConfig.DC_ERROR_PREFIX + ex.Message);
            }
        }
    }
}
