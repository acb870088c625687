using System;
using App;
using Xunit;

namespace DALTATRO_Remote.Tests
{
    // Against the sample directory in stubs/ (stubs/run serves it).
    public class DirectoryTests
    {
        /// <summary>
        /// With the sample directory running, the check succeeds with no error; with no directory
        /// at the configured address, it fails with a readable reason.
        /// </summary>
        [Fact]
        public void DirectoryCheckConnectsOrReportsTheError()
        {
            Assert.Equal((true, null), DirectoryAvailability.TestDirectoryConnection());

            // Saved and restored in finally so later tests still reach the sample directory.
            string server = Environment.GetEnvironmentVariable("DIRECTORY_SERVER");
            // An address where no directory answers, to force the failure path.
            Environment.SetEnvironmentVariable("DIRECTORY_SERVER", "localhost:1");
            try
            {
                (bool connected, string? error) = DirectoryAvailability.TestDirectoryConnection();
                Assert.False(connected);
                // The error is the fixed prefix followed by a non-empty reason.
                Assert.StartsWith(GraphicsConfig.DC_ERROR_PREFIX, error);
                Assert.True(error.Length > GraphicsConfig.DC_ERROR_PREFIX.Length);
            }
            finally { Environment.SetEnvironmentVariable("DIRECTORY_SERVER", server); }
        }

        [Fact]
        public void DisplayNameIsFoundOnlyForAnExactAccount()
        {
            Assert.Equal("Bob Jones", UserDirectory.GetDisplayName("bjones"));
            // A "*" in the account is matched literally, so a partial name finds no one.
            Assert.Equal(GraphicsConfig.EMPTY, UserDirectory.GetDisplayName("bjon*"));
            Assert.Equal(GraphicsConfig.EMPTY, UserDirectory.GetDisplayName("nobody"));
        }

        /// <summary>
        /// Attributes come back as a dictionary keyed by the FIELD_ labels.
        /// </summary>
        [Fact]
        public void UserAttributesGiveEveryDetailOrNothing()
        {
            var details = UserDirectory.GetUserAttributes("bjones");
            Assert.Equal("Bob Jones", details[GraphicsConfig.FIELD_DISPLAY]);
            Assert.Equal("Henry", details[GraphicsConfig.FIELD_MIDDLE]);
            Assert.Equal("PC-BOB", details[GraphicsConfig.FIELD_MACHINE]);
            Assert.Equal("bob.jones@daltatro.test", details[GraphicsConfig.FIELD_EMAIL]);
            Assert.Equal("cn=Ada Lovelace,ou=People,dc=daltatro,dc=test", details[GraphicsConfig.FIELD_MANAGER]);
            // A missing attribute is an empty string under its key, not a missing key.
            Assert.Equal(GraphicsConfig.EMPTY, UserDirectory.GetUserAttributes("alovelace")[GraphicsConfig.FIELD_MANAGER]);
            // A wildcard or unknown account gives an empty dictionary.
            Assert.Empty(UserDirectory.GetUserAttributes("*"));
            Assert.Empty(UserDirectory.GetUserAttributes("nobody"));
        }

        [Fact]
        public void SearchFindsPeopleByTheStartOfAccountNameOrMail()
        {
            // Prefix match on the account; Name holds the mail address and Account the account.
            ItemMetadata bob = Assert.Single(HostQueries.GetPeopleByName("bjo"));
            Assert.Equal(("bob.jones@daltatro.test", "bjones"), (bob.Name, bob.Account));
            // The display name and the mail address also match by prefix.
            Assert.Equal("alovelace", Assert.Single(HostQueries.GetPeopleByName("Ada Lov")).Account);
            Assert.Equal("alovelace", Assert.Single(HostQueries.GetPeopleByName("ada.love")).Account);
            // "*" is escaped, so it matches no one rather than everyone.
            Assert.Empty(HostQueries.GetPeopleByName("*"));
            Assert.Empty(HostQueries.GetPeopleByName("RDSH"));
        }

        [Fact]
        public void SessionHostsAreTheEnabledComputersOfTheOu()
        {
            // Only the computers in the named OU are returned.
            ItemMetadata host = Assert.Single(HostQueries.GetDomainComputers("SessionHosts"));
            Assert.Equal(("RDSH01", "127.0.0.1"), (host.Name, host.Address));
            Assert.Equal("FILE01", Assert.Single(HostQueries.GetDomainComputers("Servers")).Name);
        }
    }
}
