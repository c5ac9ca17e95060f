// Stand-in for the maker's Gartetix.GartetixX.Coop: the one instance and the default database connection.
using Gartetix.GartetixX.Data;
using Gartetix.GartetixX.Tools;
using Microsoft.Data.Sqlite;

namespace Gartetix.GartetixX.Coop
{
    public class Coop
    {
        public static Coop Instance { get; private set; } = null!;

        public string LoggingPath => Path.Combine(IniTools.IniPath!, "Logs");

        /// <summary>
        /// Makes the one instance; true when made.
        /// </summary>
        public static bool InitializeInstance()
        {
            if (Instance != null)
            {
                return false;
            }

            Instance = new Coop();
            return true;
        }

        /// <summary>
        /// Points the default connection at the SQLite file that Database in Settings.ini names,
        /// relative to the ini folder, and creates its tables when they are missing. False when the
        /// type is not SQLite or the file can't be opened.
        /// </summary>
        public static bool SetUpDefaultDatabaseConnection(int databaseType, bool offlineMode, string? serverVersion)
        {
            if (databaseType != (int)DatabaseType.SQLite)
            {
                return false;
            }

            string _file = Path.GetFullPath(Path.Combine(IniTools.IniPath!, IniTools.ReadSetting("Database")));
            CurrentState.DefaultConnectionString = new SqliteConnectionStringBuilder { DataSource = _file }.ToString();
            try
            {
                using (Entities _entities = CurrentState.GetDefaultEntities(false))
                {
                    _entities.Database.EnsureCreated();
                }

                return true;
            }
            catch (SqliteException)
            {
                return false;
            }
        }
    }
}
