// Stand-in for the maker's Gartetix.GartetixX.Tools: the ini folder and the job names from the command line.
namespace Gartetix.GartetixX.Tools
{
    public static class IniTools
    {
        /// <summary>
        /// The ini folder, the first command-line argument; null without one.
        /// </summary>
        public static string? IniPath => Environment.GetCommandLineArgs().Skip(1).FirstOrDefault();

        /// <summary>
        /// The job names, the arguments after the ini folder.
        /// </summary>
        public static string[] Jobs => Environment.GetCommandLineArgs().Skip(2).ToArray();

        /// <summary>
        /// The value of a key=value line in the ini folder's Settings.ini; throws when the file or
        /// the key is missing.
        /// </summary>
        internal static string ReadSetting(string key)
        {
            return File.ReadLines(Path.Combine(IniPath!, "Settings.ini"))
                .Select(_line => _line.Split('=', 2))
                .First(_pair => _pair.Length == 2 && _pair[0].Trim() == key)[1].Trim();
        }
    }
}
