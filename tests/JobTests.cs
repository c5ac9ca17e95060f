/*
 * Runs the built JobStarter as a separate process and checks what it printed and its exit code.
 * Each test gets its own temporary ini folder: xUnit makes a new instance per test, so the field
 * initializer creates the folder and Dispose deletes it along with anything the run wrote.
 * WriteSettings fills Settings.ini before a run when a test needs a database.
 */
using System.Diagnostics;
using Xunit;

namespace JobStarter.Tests
{
    public class JobTests : IDisposable
    {
        readonly string _iniPath = Directory.CreateTempSubdirectory("JobStarter").FullName;

        public void Dispose()
        {
            Directory.Delete(_iniPath, true);
        }

        /// <summary>
        /// Starts the built JobStarter as users do, under script so that it has a terminal and a key
        /// for Console.ReadKey, or with no terminal as a scheduler does, and returns what it printed
        /// and its exit code.
        /// </summary>
        static (string Output, int ExitCode) Run(string arguments, bool withTerminal = true)
        {
            // The path is found by swapping tests/bin for src/bin in the test output folder, so
            // both projects must build to matching configuration and framework subfolders.
            string _dll = Path.Combine(AppContext.BaseDirectory.Replace(Path.Combine("tests", "bin"), Path.Combine("src", "bin")), "JobStarter.dll");
            string _command = "dotnet \"" + _dll + "\" " + arguments;
            // script -qec runs the command on a pseudo terminal with no banner and passes on the
            // child's exit code, and /dev/null throws away its typescript.
            var _startInfo = withTerminal ? new ProcessStartInfo("script", ["-qec", _command, "/dev/null"]) : new ProcessStartInfo("sh", ["-c", _command]);
            _startInfo.RedirectStandardInput = true;
            _startInfo.RedirectStandardOutput = true;
            using (var _process = Process.Start(_startInfo)!)
            {
                // One key, then end of input, so a run waiting on Console.ReadKey can go on.
                _process.StandardInput.WriteLine("x");
                _process.StandardInput.Close();
                // Output is read to its end before WaitForExit, so a full pipe cannot block the
                // child.
                string _output = _process.StandardOutput.ReadToEnd();
                _process.WaitForExit();
                return (_output, _process.ExitCode);
            }
        }

        void WriteSettings(string database)
        {
            File.WriteAllText(Path.Combine(_iniPath, "Settings.ini"), "DatabaseType=SQLite\nDatabase=" + database + "\n");
        }

        [Fact]
        public void NoArgumentsFails()
        {
            var (_output, _exitCode) = Run("");
            Assert.Contains("No arguments", _output);
            Assert.Equal(0, _exitCode);

            // Under a scheduler nobody presses a key: it ends at once with 0, not with a crash.
            Assert.Equal(0, Run("", false).ExitCode);
        }

        [Fact]
        public void MissingIniPathFails()
        {
            var (_output, _exitCode) = Run(Path.Combine(_iniPath, "missing") + " MIGimport");
            Assert.Contains("Ini Path not found", _output);
            Assert.Equal(0, _exitCode);
        }

        [Fact]
        public void NoJobsSucceeds()
        {
            var (_output, _exitCode) = Run(_iniPath);
            Assert.Contains("No Jobs proivded", _output);
            Assert.Equal(1, _exitCode);
        }

        [Fact]
        public void DatabaseThatCannotBeOpenedFails()
        {
            // The subfolder does not exist, so SQLite cannot create the file and the connection
            // set-up returns false.
            WriteSettings("missing/JobStarter.db");
            var (_output, _exitCode) = Run(_iniPath + " MIGimport");
            Assert.Contains("Database Issue detected", _output);
            Assert.Equal(0, _exitCode);
        }

        [Fact]
        public void MissingSettingsFileFails()
        {
            // With no Settings.ini, reading the database type throws.
            var (_output, _exitCode) = Run(_iniPath + " MIGimport");
            Assert.Contains("Unknown exception", _output);
            Assert.Equal(0, _exitCode);
        }

        [Fact]
        public void RefusedLicenceRunsNoJobAndSchedulerUserIsCreatedOnce()
        {
            WriteSettings("JobStarter.db");
            var (_output, _exitCode) = Run(_iniPath + " MIGimport");
            Assert.Contains("SchedulerUser created", _output);
            Assert.Contains("Licence initialization failed: LicenceCheckFailed", _output);
            Assert.DoesNotContain("Task:", _output);
            Assert.Equal(0, _exitCode);

            // The second run uses the same database file, so it finds the user the first run
            // created.
            Assert.DoesNotContain("SchedulerUser not found", Run(_iniPath + " MIGimport").Output);
        }
    }
}
