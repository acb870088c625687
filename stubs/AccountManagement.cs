// Stand-in for System.DirectoryServices.AccountManagement (the members the app calls), which Mono does not have.
// It searches through the System.DirectoryServices stand-in and matches the identity literally to an account name.
using System.Linq;

namespace System.DirectoryServices.AccountManagement
{
    public enum ContextType
    {
        Domain = 1,
    }

    public class PrincipalContext : IDisposable
    {
        public PrincipalContext(ContextType contextType) { }

        public void Dispose() { }
    }

    public class UserPrincipal
    {
        public string DisplayName { get; private set; }

        public static UserPrincipal FindByIdentity(PrincipalContext context, string identityValue)
        {
            using var searcher = new DirectorySearcher("(objectClass=user)") { PropertiesToLoad = { "sAMAccountName", "displayName" } };
            // Several matches give the first here; the real method throws
            // MultipleMatchesException.
            SearchResult user = searcher.FindAll().FirstOrDefault(r =>
                string.Equals(r.Properties["sAMAccountName"].FirstOrDefault() as string, identityValue, StringComparison.OrdinalIgnoreCase));
            return user == null ? null : new UserPrincipal { DisplayName = user.Properties["displayName"].FirstOrDefault() as string };
        }
    }
}
