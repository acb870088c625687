using System.Collections.Generic;
using System.DirectoryServices;
using System.DirectoryServices.AccountManagement;
using System.Text;

namespace App
{
    /// <summary>
    /// Lookups against the current domain for a single account name.
    /// </summary>
    internal static class UserDirectory
    {
        /// <summary>
        /// Returns the empty value both when no account matches and when the domain lookup fails
        /// for any reason.
        /// </summary>
        public static string GetDisplayName(string sam)
        {
            try
            {
                using var context = new PrincipalContext(ContextType.Domain);
                return UserPrincipal.FindByIdentity(context, sam)?.DisplayName ?? GraphicsConfig.EMPTY;
            }
            catch
            {
                return GraphicsConfig.EMPTY;
            }
        }

        /// <summary>
        /// Returns an empty dictionary when nothing matches or the search fails. A failure partway
        /// through keeps the fields already filled.
        /// </summary>
        public static Dictionary<string, string> GetUserAttributes(string sam)
        {
            var result = new Dictionary<string, string>();
            try
            {
                // The account name is escaped first, so characters such as '*' or ')' are matched
                // literally and cannot widen or break the filter.
                using var searcher = new DirectorySearcher(
                    GraphicsConfig.PEOPLE_CONTACT_FILTER_SAM + EscapeFilterValue(sam) + GraphicsConfig.PEOPLE_CONTACT_FILTER_CLOSE)
                {
                    PropertiesToLoad =
                    {
                        GraphicsConfig.PEOPLE_CONTACT_PROPERTY_SAM, GraphicsConfig.PEOPLE_CONTACT_PROPERTY_DISPLAY,
                        GraphicsConfig.PEOPLE_CONTACT_PROPERTY_GIVEN, GraphicsConfig.PEOPLE_CONTACT_PROPERTY_MIDDLE,
                        GraphicsConfig.PEOPLE_CONTACT_PROPERTY_SURNAME, GraphicsConfig.PEOPLE_CONTACT_PROPERTY_MACHINE,
                        GraphicsConfig.PEOPLE_CONTACT_PROPERTY_DEPARTMENT, GraphicsConfig.PEOPLE_CONTACT_PROPERTY_TITLE,
                        GraphicsConfig.PEOPLE_CONTACT_PROPERTY_MAIL, GraphicsConfig.PEOPLE_CONTACT_PROPERTY_MANAGER
                    }
                };

                SearchResult r = searcher.FindOne();
                if (r == null) return result;

                // A missing attribute gives the empty value. An attribute whose first value is
                // null gives null.
                string GetProp(string key) => r.Properties[key].Count > 0 ? r.Properties[key][0]?.ToString() : GraphicsConfig.EMPTY;

                result[GraphicsConfig.FIELD_SAM] = GetProp(GraphicsConfig.PEOPLE_CONTACT_PROPERTY_SAM);
                result[GraphicsConfig.FIELD_DISPLAY] = GetProp(GraphicsConfig.PEOPLE_CONTACT_PROPERTY_DISPLAY);
                result[GraphicsConfig.FIELD_FIRST] = GetProp(GraphicsConfig.PEOPLE_CONTACT_PROPERTY_GIVEN);
                result[GraphicsConfig.FIELD_MIDDLE] = GetProp(GraphicsConfig.PEOPLE_CONTACT_PROPERTY_MIDDLE);
                result[GraphicsConfig.FIELD_LAST] = GetProp(GraphicsConfig.PEOPLE_CONTACT_PROPERTY_SURNAME);
                result[GraphicsConfig.FIELD_MACHINE] = GetProp(GraphicsConfig.PEOPLE_CONTACT_PROPERTY_MACHINE);
                result[GraphicsConfig.FIELD_DEPT] = GetProp(GraphicsConfig.PEOPLE_CONTACT_PROPERTY_DEPARTMENT);
                result[GraphicsConfig.FIELD_TITLE] = GetProp(GraphicsConfig.PEOPLE_CONTACT_PROPERTY_TITLE);
                result[GraphicsConfig.FIELD_EMAIL] = GetProp(GraphicsConfig.PEOPLE_CONTACT_PROPERTY_MAIL);
                result[GraphicsConfig.FIELD_MANAGER] = GetProp(GraphicsConfig.PEOPLE_CONTACT_PROPERTY_MANAGER);
            }
            catch { }
            return result;
        }

        /// <summary>
        /// Escapes LDAP filter special characters as a backslash plus two hex digits, for example
        /// "a*b" becomes "a\2ab". Null or empty input is returned unchanged.
        /// </summary>
        internal static string EscapeFilterValue(string value)
        {
            if (string.IsNullOrEmpty(value)) return value;
            var sb = new StringBuilder(value.Length);
            foreach (char ch in value)
            {
                switch (ch)
                {
                    case '\\': sb.Append(@"\5c"); break;
                    case '*': sb.Append(@"\2a"); break;
                    case '(': sb.Append(@"\28"); break;
                    case ')': sb.Append(@"\29"); break;
                    case '\0': sb.Append(@"\00"); break;
                    default: sb.Append(ch); break;
                }
            }
            return sb.ToString();
        }
    }
}
