// Stand-in for the maker's Gartetix.GartetixX.Data: the Users table of the default database, handed on
// to EF Core on SQLite.
using Gartetix.GartetixX.Tools;
using Microsoft.EntityFrameworkCore;

namespace Gartetix.GartetixX.Data
{
    public enum DatabaseType
    {
        SQLite
    }

    public class User
    {
        public int UserID { get; set; }
        public string UserName { get; set; } = string.Empty;
        public string Password { get; set; } = string.Empty;
        public bool IsDefault { get; set; }
        public bool IsSystemUser { get; set; }
        public bool IsActive { get; set; }
        public bool RightsIsCentralRightsAdmin { get; set; }
        public bool RightsCreateProjects { get; set; }
        public bool RightsDeleteProjects { get; set; }
        public bool RightsModifyLayout { get; set; }
        public bool RightsAssignLayout { get; set; }
        public bool RightsCentralAddressBook { get; set; }
        public bool RightsIsCollab { get; set; }
    }

    public class Entities : DbContext
    {
        public DbSet<User> Users => Set<User>();

        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        {
            optionsBuilder.UseSqlite(CurrentState.DefaultConnectionString);
        }
    }

    public static class CurrentState
    {
        /// <summary>
        /// Set by Coop.SetUpDefaultDatabaseConnection.
        /// </summary>
        internal static string? DefaultConnectionString;

        /// <summary>
        /// A new Entities on the default connection; the stand-in has no use for the flag.
        /// </summary>
        public static Entities GetDefaultEntities(bool option)
        {
            return new Entities();
        }
    }

    public static class DataStore
    {
        /// <summary>
        /// The server version of the default database; SQLite needs none.
        /// </summary>
        public static string? ServerVersion;

        /// <summary>
        /// DatabaseType in the ini folder's Settings.ini; throws when the file is missing or the type
        /// is unknown.
        /// </summary>
        public static DatabaseType GetDatabaseTypeFromIniFile()
        {
            return Enum.Parse<DatabaseType>(IniTools.ReadSetting("DatabaseType"));
        }
    }
}
