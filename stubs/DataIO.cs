// Stand-in for the maker's Gartetix.GartetixX.DataIO, the interface to the MIG system, which is not here.
using Gartetix.GartetixX.Data;
using Gartetix.GartetixX.LicenceX;
using Gartetix.GartetixX.Log;
using Gartetix.GartetixX.Tools;

namespace Gartetix.GartetixX.DataIO
{
    public static class MIG_Import
    {
        /// <summary>
        /// There is no MIG system to sync with, so this only logs who asked.
        /// </summary>
        public static void PerformSync(UserEnvironment userEnvironment)
        {
            ErrorLogger.StaticLogger.Log(ErrorLogLevel.INFO, "MIG_Import", "PerformSync for " + userEnvironment.CurrentUser.UserName);
        }
    }

    public static class MIG_Reporting
    {
        /// <summary>
        /// Writes the Users rows as raw data to Rohdaten.csv in the ini folder; true when written.
        /// </summary>
        public static bool ExportRohdaten(Entities entities)
        {
            var _columns = typeof(User).GetProperties();
            var _lines = entities.Users.AsEnumerable()
                .Select(_user => string.Join(",", _columns.Select(_column => "\"" + Convert.ToString(_column.GetValue(_user))?.Replace("\"", "\"\"") + "\"")))
                .Prepend(string.Join(",", _columns.Select(_column => _column.Name)));
            try
            {
                File.WriteAllLines(Path.Combine(IniTools.IniPath!, "Rohdaten.csv"), _lines);
                return true;
            }
            catch (IOException)
            {
                return false;
            }
        }
    }
}
