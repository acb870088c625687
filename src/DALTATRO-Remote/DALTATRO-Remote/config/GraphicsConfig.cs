namespace App
{
    /// <summary>
    /// Display text and the directory, quser, event log, registry and WMI strings.
    /// </summary>
    internal static class GraphicsConfig
    {
        /// <summary>
        /// Value for any missing text; tests compare against it.
        /// </summary>
        public const string EMPTY = "";
        public const string FONT_FAMILY = "Segoe UI";
        /// <summary>
        /// Error text is this prefix followed by the reason.
        /// </summary>
        public const string DC_ERROR_PREFIX = "Domain controller unreachable: ";

        public const string PEOPLE_CONTACT_PROPERTY_SAM = "sAMAccountName";
        public const string PEOPLE_CONTACT_PROPERTY_DISPLAY = "displayName";
        public const string PEOPLE_CONTACT_PROPERTY_GIVEN = "givenName";
        public const string PEOPLE_CONTACT_PROPERTY_MIDDLE = "middleName";
        public const string PEOPLE_CONTACT_PROPERTY_SURNAME = "sn";
        public const string PEOPLE_CONTACT_PROPERTY_MACHINE = "userWorkstations";
        public const string PEOPLE_CONTACT_PROPERTY_DEPARTMENT = "department";
        public const string PEOPLE_CONTACT_PROPERTY_TITLE = "title";
        public const string PEOPLE_CONTACT_PROPERTY_MAIL = "mail";
        public const string PEOPLE_CONTACT_PROPERTY_MANAGER = "manager";
        /// <summary>
        /// The account goes between this and PEOPLE_CONTACT_FILTER_CLOSE; lookups match the whole
        /// account only.
        /// </summary>
        public const string PEOPLE_CONTACT_FILTER_SAM = "(&(sAMAccountType=805306368)(sAMAccountName=";
        public const string PEOPLE_CONTACT_FILTER_CLOSE = "))";

        /// <summary>
        /// Labels used both for display and as keys of the user attribute dictionary.
        /// </summary>
        public const string FIELD_SAM = "Account";
        public const string FIELD_DISPLAY = "Display name";
        public const string FIELD_FIRST = "First name";
        public const string FIELD_MIDDLE = "Middle name";
        public const string FIELD_LAST = "Last name";
        public const string FIELD_MACHINE = "Machine";
        public const string FIELD_DEPT = "Department";
        public const string FIELD_TITLE = "Title";
        public const string FIELD_EMAIL = "E-mail";
        public const string FIELD_MANAGER = "Manager";

        /// <summary>
        /// Used as prefix + OU name + DIRECTORY_COMPUTERS_FILTER_CLOSE; the OU is matched against
        /// the ou part of each entry's DN.
        /// </summary>
        public const string DIRECTORY_COMPUTERS_FILTER_ACTIVE = "(&(objectClass=computer)(!(userAccountControl:1.2.840.113556.1.4.803:=2))(ou:dn:=";
        public const string DIRECTORY_COMPUTERS_FILTER_CLOSE = "))";
        public const string DIRECTORY_COMPUTERS_PROPERTY_CN = "cn";
        public const string DIRECTORY_COMPUTERS_PROPERTY_DNSHOST = "dNSHostName";
        /// <summary>
        /// Each value is followed by "*", so "bjo" matches any account, display name or mail that
        /// starts with "bjo".
        /// </summary>
        public const string DIRECTORY_PEOPLE_FILTER_PREFIX = "(&(sAMAccountType=805306368)(|(sAMAccountName=";
        public const string DIRECTORY_PEOPLE_FILTER_SECOND = "*)(displayName=";
        public const string DIRECTORY_PEOPLE_FILTER_THIRD = "*)(mail=";
        public const string DIRECTORY_PEOPLE_FILTER_CLOSE = "*)))";
        public const string DIRECTORY_SOURCE_LABEL = "Active Directory";
        public const string DIRECTORY_COMPUTER_LABEL = "Computer";

        /// <summary>
        /// Run as "quser.exe /server:HOST".
        /// </summary>
        public const string QUSER_PATH = "quser.exe";
        public const string QUSER_COMMAND_PREFIX = "/server:";
        /// <summary>
        /// "^." skips the first column ('&gt;' for the current session, else a space). Groups:
        /// user, session name (may be empty), ID, state, idle.
        /// </summary>
        public const string QUSER_SESSION_REGEX = @"^.(\S+)\s+(\S*)\s+(\d+)\s+(\S+)\s+(\S+)";
        /// <summary>
        /// Idle forms "D+H:MM", "H:MM" and plain minutes; anything else counts as zero.
        /// </summary>
        public const string IDLE_TIME_PLUS_PATTERN = @"^\d+\+\d+:\d+$";
        public const string IDLE_TIME_PLUS_SPLIT = @"^(\d+)\+(\d+):(\d+)$";
        public const string IDLE_TIME_COLON_PATTERN = @"^\d+:\d+$";
        public const string IDLE_TIME_COLON_SPLIT = @"^(\d+):(\d+)$";
        public const string IDLE_TIME_MINUTES_PATTERN = @"^\d+$";
        public const string IDLE_TIME_SEPARATOR = ":";
        /// <summary>
        /// Minutes padded to two digits: 65 gives "1:05".
        /// </summary>
        public const string IDLE_MINUTES_FORMAT = "00";
        /// <summary>
        /// Shown for no idle time and for more than a day.
        /// </summary>
        public const string IDLE_NONE_TEXT = ".";

        public const string SESSION_HOST_LOG = "Microsoft-Windows-TerminalServices-LocalSessionManager/Operational";
        /// <summary>
        /// Only events 21 and 25 are read.
        /// </summary>
        public const string SESSION_HOST_QUERY = "*[System[(EventID=21 or EventID=25)]]";
        public const string SESSION_HOST_DATA_FQDN = @"<User>([^<\\]+\\[^<]+)</User>";
        public const string SESSION_HOST_DATA_SAM = @"<User>([^<]+)</User>";
        /// <summary>
        /// IPv4 first; the client pattern takes any Address text otherwise.
        /// </summary>
        public const string SESSION_HOST_DATA_IP = @"<Address>(\d+\.\d+\.\d+\.\d+)</Address>";
        public const string SESSION_HOST_DATA_CLIENT_IP = @"<Address>([^<]+)</Address>";
        public const string GATEWAY_LOG = "Microsoft-Windows-TerminalServices-Gateway/Operational";
        /// <summary>
        /// Only event 302 is read.
        /// </summary>
        public const string GATEWAY_QUERY = "*[System[EventID=302]]";
        public const string GATEWAY_USER_FQDN_PATTERN = @"The user ""([^""\\]+\\[^""]+)""";
        public const string GATEWAY_USER_SAM_PATTERN = @"The user ""([^""]+)""";
        public const string GATEWAY_IP_PATTERN = @"client computer ""([^""]+)""";
        /// <summary>
        /// An identity matches an account when it ends with this separator followed by the account.
        /// </summary>
        public const string IDENTITY_FQDN_SEPARATOR = @"\";

        /// <summary>
        /// This value is shown as the Build column.
        /// </summary>
        public const string REGISTRY_VERSION_PATH = @"SOFTWARE\Microsoft\Windows NT\CurrentVersion";
        public const string REGISTRY_BUILD_NUM = "UBR";
        /// <summary>
        /// Combined as "\\HOST\root\cimv2".
        /// </summary>
        public const string WMI_PATH_PREFIX = @"\\";
        public const string WMI_DISK_SCOPE = @"\root\cimv2";
        /// <summary>
        /// Only C: is measured.
        /// </summary>
        public const string WMI_DISK_QUERY = "SELECT Size, FreeSpace FROM Win32_LogicalDisk WHERE DeviceID = 'C:'";

        public const string WINDOW_TITLE = "DALTATRO-Remote";
        public const string REFRESH_TEXT = "Refresh";
        public const string DC_CONNECTED_TEXT = "Domain controller connected";
        public const string ONLINE_TEXT = "Online";
        public const string OFFLINE_TEXT = "Offline";
        public const string COLUMN_USER = "User";
        public const string COLUMN_NAME = "Name";
        public const string COLUMN_HOST = "Host";
        public const string COLUMN_STATE = "State";
        public const string COLUMN_CLIENT = "Client";
        public const string COLUMN_IDLE = "Idle";
        public const string COLUMN_LOGON = "Logon time";
        public const string COLUMN_ID = "ID";
        public const string COLUMN_SERVER = "Server";
        public const string COLUMN_ADDRESS = "Address";
        public const string COLUMN_ONLINE = "Status";
        public const string COLUMN_BUILD = "Build";
        public const string COLUMN_SESSIONS = "Sessions";
        public const string COLUMN_DISK = "Disk used %";
        public const string COLUMN_FIELD = "Field";
        public const string COLUMN_VALUE = "Value";
    }
}
