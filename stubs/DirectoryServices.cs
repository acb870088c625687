// Stand-in for System.DirectoryServices (the members the app calls), over Mono's Novell.Directory.Ldap.
// Mono's own assembly leaves DirectoryEntry.NativeObject unimplemented and throws on a search without a SearchRoot.
// The server is the setting DIRECTORY_SERVER (host:port); the base DN is the root DSE's first naming context.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Novell.Directory.Ldap;

namespace System.DirectoryServices
{
    public class DirectoryEntry : IDisposable
    {
        private LdapConnection connection;

        public object NativeObject => Connection;

        internal LdapConnection Connection
        {
            get
            {
                if (connection != null) return connection;
                string[] server = (Environment.GetEnvironmentVariable("DIRECTORY_SERVER") ?? "localhost:389").Split(':');
                connection = new LdapConnection();
                connection.Connect(server[0], int.Parse(server[1]));
                // Binds anonymously, where the real class binds with the current Windows
                // credentials.
                connection.Bind(null, null);
                return connection;
            }
        }

        internal string BaseDn => Connection.Read("", new[] { "namingContexts" }).getAttribute("namingContexts").StringValue;

        public void Dispose() => connection?.Disconnect();
    }

    public class DirectorySearcher : IDisposable
    {
        private readonly DirectoryEntry root;
        private readonly bool ownsRoot;
        private readonly string filter;

        public DirectorySearcher(string filter) : this(new DirectoryEntry(), filter) => ownsRoot = true;

        public DirectorySearcher(DirectoryEntry searchRoot, string filter)
        {
            root = searchRoot;
            this.filter = filter;
        }

        public StringCollection PropertiesToLoad { get; } = new StringCollection();

        /// <summary>
        /// PageSize is ignored here; in the real class a nonzero value turns on paged searches.
        /// </summary>
        public int PageSize { get; set; }

        public List<SearchResult> FindAll()
        {
            string[] attributes = PropertiesToLoad.Cast<string>().ToArray();
            LdapSearchResults found = root.Connection.Search(root.BaseDn, LdapConnection.SCOPE_SUB, filter,
                attributes.Length > 0 ? attributes : null, false);
            var results = new List<SearchResult>();
            while (found.hasMore())
                results.Add(new SearchResult(found.next()));
            return results;
        }

        public SearchResult FindOne() => FindAll().FirstOrDefault();

        public void Dispose()
        {
            if (ownsRoot) root.Dispose();
        }
    }

    public class SearchResult
    {
        internal SearchResult(LdapEntry entry)
        {
            foreach (LdapAttribute attribute in entry.getAttributeSet())
                Properties.Values[attribute.Name] = attribute.StringValueArray.Cast<object>().ToList();
        }

        public ResultPropertyCollection Properties { get; } = new ResultPropertyCollection();
    }

    public class ResultPropertyCollection
    {
        internal readonly Dictionary<string, List<object>> Values = new Dictionary<string, List<object>>(StringComparer.OrdinalIgnoreCase);

        public List<object> this[string name] => Values.TryGetValue(name, out List<object> values) ? values : new List<object>();
    }
}
