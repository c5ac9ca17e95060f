/*
 * Console entry point for a scheduler run that needs at least one command-line argument, though
 * the jobs themselves come from IniTools.Jobs and not from args. After Coop and database setup it
 * loads or creates a system user named SchedulerUser, makes it the current user with its rights,
 * checks the licence and starts the delayed LicenceUpdate re-check. It then runs the listed jobs
 * in order, stopping after the first failure, and hands the licence back. The result is 1 for
 * success and 0 for a failure, and a failed interactive run waits for a key before returning.
 */
using PelreRex;
using Gartetix.GartetixX.Coop;
using Gartetix.GartetixX.Data;
using Gartetix.GartetixX.DataIO;
using Gartetix.GartetixX.Log;
using Gartetix.GartetixX.LicenceX;
using Gartetix.GartetixX.Tools;

internal class Program
{
    static async Task<int> Main(string[] args)
    {
        // Starts as success; each failure path sets 0, and a run whose job list is empty keeps 1.
        int _returnCode = 1;
        // Only the number of arguments matters here; their values are never read.
        if (args.Length > 0)
        {
            Console.WriteLine("Starting JobStarter");
            RightsManager.CurrentApplicationFamily = GartetixApplicationFamily.Scheduler; // NOT A GUI!!!! 
            Console.WriteLine("Initializing Coop");
            Coop.InitializeInstance();
            Console.WriteLine("Checking Ini");
            // Requires a non-blank ini path that exists as a directory; otherwise the run ends
            // with 0 without touching the database.
            if (!string.IsNullOrWhiteSpace(IniTools.IniPath) && Directory.Exists(IniTools.IniPath))
            {
                Console.WriteLine("Ini parameter at " + IniTools.IniPath);
                try
                {
                    // With no jobs nothing else is set up, no licence is taken, and the return
                    // code stays 1.
                    if (IniTools.Jobs.Any())
                    {
                        ErrorLogger.StaticLogger.Log(ErrorLogLevel.WARNING, "JobStarter", "Launch: Setting up Default Database Connection");
                        Console.WriteLine("Setting up Database");
                        // The database type is read from the ini file and passed as an int; a
                        // false result ends the run with code 0 before any user or licence work.
                        bool _databaseOK = Coop.SetUpDefaultDatabaseConnection((int)DataStore.GetDatabaseTypeFromIniFile(), RightsManager.IsInOfflineMode, DataStore.ServerVersion);
                        if (!_databaseOK)
                        {
                            Console.WriteLine("Database Issue detected");
                            ErrorLogger.StaticLogger.Log(ErrorLogLevel.WARNING, "JobStarter", "Launch: Database Issue");
                            _returnCode = 0;
                        }
                        else
                        {
                            bool _licenceOK = true;
                            // Placeholder only; the out argument of the licence check overwrites
                            // it.
                            LicenceUsageStatus _licenceUsageStatus = LicenceUsageStatus.LicenceCheckFailed;
                            LicenceCoreData? _data;
                            User? _user;
                            using (var _cEntities = CurrentState.GetDefaultEntities(false))
                            {
                                Console.WriteLine("Getting SchedulerUser");
                                // Matches on the exact name and IsSystemUser together, so a user
                                // with this name that is not a system user does not match and a
                                // new one is created.
                                _user = _cEntities.Users.FirstOrDefault(_existingUser => _existingUser.UserName == "SchedulerUser" && _existingUser.IsSystemUser);
                                if (_user == null)
                                {
                                    Console.WriteLine("SchedulerUser not found");
                                    // The created user gets every rights flag shown set except
                                    // RightsIsCollab, and is saved at once so it is stored before
                                    // its UserID is used below.
                                    _user = new User();
                                    _user.IsDefault = false;
                                    _user.IsSystemUser = true;
                                    _user.IsActive = true;
                                    _user.UserName = "SchedulerUser";
                                    _user.Password = string.Empty;
                                    _user.RightsIsCentralRightsAdmin = true;
                                    _user.RightsCreateProjects = true;
                                    _user.RightsDeleteProjects = true;
                                    _user.RightsModifyLayout = true;
                                    _user.RightsAssignLayout = true;
                                    _user.RightsCentralAddressBook = true;
                                    _user.RightsIsCollab = false;
                                    _cEntities.Users.Add(_user);
                                    _cEntities.SaveChanges();
                                    Console.WriteLine("SchedulerUser created");
                                }

                                Console.WriteLine("SchedulerUser Assigned");
                                RightsManager.UserEnvironment.CurrentUser = _user;
                                Console.WriteLine("Loading Scheduler Rights");
                                RightsManager.LoadCurrentUserRights(RightsManager.UserEnvironment, true,false);//job scheduler should do everything, if user is no admin user hinders job execution
                                // Init runs only after the current user is assigned, since it
                                // takes that user's ID; log calls before this point happen before
                                // Init.
                                ErrorLogger.StaticLogger.Init(loggingPath: Coop.Instance.LoggingPath, userID: RightsManager.UserEnvironment.CurrentUser.UserID, logLevel: ErrorLogLevel.INFO);
                                Console.WriteLine("Initializing Licence");
                                // UserEnvironment is passed by ref, so the check may replace the
                                // environment that the jobs and the logout below read.
                                _licenceOK = LicenceStaticTools.CheckLicenceCoreDataLicence(_cEntities, _user.UserID, out _data, ref RightsManager.UserEnvironment, out _licenceUsageStatus);
                                // Created whether or not the check passed; its constructor starts
                                // the three-minute re-check, which can end the process with
                                // Environment.Exit(0) while jobs are still running.
                                LicenceUpdate _licenceUpdate = new LicenceUpdate();
                            }

                            if (_licenceOK)
                            {
                                Console.WriteLine("Licence initialized");
                                Console.WriteLine("Checking Tasks");
                                foreach (string _job in IniTools.Jobs)
                                {
                                    // Once a job has set the code to 0, the loop breaks instead of
                                    // running later jobs.
                                    if (_returnCode == 1)
                                    {
                                        try
                                        {
                                            Console.WriteLine("Task: " + _job);
                                            // Job names are compared case-sensitively; a name
                                            // matching neither branch runs nothing and leaves the
                                            // code at 1.
                                            if (_job == "MIGimport")
                                            {
                                                Console.WriteLine("Starting MIG Import");
                                                // The import returns nothing checked here, so only
                                                // an exception makes it count as failed.
                                                await Task.Run(() => MIG_Import.PerformSync(RightsManager.UserEnvironment));
                                                Console.WriteLine("MIG Import finished");
                                            }

                                            if (_job == "MIGexport")
                                            {
                                                Console.WriteLine("Starting MIG Export");
                                                using (var _aEntities = CurrentState.GetDefaultEntities(false))
                                                {
                                                    // The export's bool becomes the return code, true as
                                                    // 1 and false as 0; the context stays open until the
                                                    // awaited export completes.
                                                    _returnCode = await Task.Run(() => MIG_Reporting.ExportRohdaten(_aEntities) ? 1 : 0);
                                                }

                                                Console.WriteLine("MIG Export finished");
                                            }
                                        }
                                        catch
                                        {
                                            // Catches any exception from a single job, so that
                                            // failure sets 0 here instead of reaching the outer
                                            // handler.
                                            Console.WriteLine("Error during " + _job);
                                            _returnCode = 0;
                                        }
                                    }
                                    else
                                    {
                                        break;
                                    }
                                }

                                // The logout runs after the loop whether or not a job failed, in a
                                // fresh context since the one used for the licence check was
                                // already disposed.
                                using (var _aEntities = CurrentState.GetDefaultEntities(false))
                                {
                                    Console.WriteLine("Handing back Licence");
                                    LicenceStaticTools.LogoutLicence(RightsManager.UserEnvironment, _aEntities);
                                }
                            }
                            else
                            {
                                // The logout is skipped on this path, and the return code is 0.
                                Console.WriteLine("Licence initialization failed: " + _licenceUsageStatus.ToString());
                                _returnCode = 0;
                            }
                        }
                    }
                    else
                    {
                        Console.WriteLine("No Jobs proivded");
                        ErrorLogger.StaticLogger.Log(ErrorLogLevel.WARNING, "JobStarter", "No Jobs provided");
                    }
                }
                catch (Exception _exception)
                {
                    // Exceptions outside the job loop, such as from database setup, user creation,
                    // the licence check or the logout, end here with code 0.
                    Console.WriteLine("Unknown exception: " + _exception);
                    ErrorLogger.StaticLogger.Log(ErrorLogLevel.WARNING, "JobStarter", "Unknown exception", _exception);
                    _returnCode = 0;
                }
            }
            else
            {
                Console.WriteLine("Ini Path not found");
                ErrorLogger.StaticLogger.Log(ErrorLogLevel.ERROR, "JobStarter", "Launch Error: Ini Path not found");
                _returnCode = 0;
            }
        }
        else
        {
            Console.WriteLine("No arguments");
            _returnCode = 0;
        }

        Console.WriteLine("JobStarter finished");
        // On failure the process waits for a key before it returns, unless nobody can press one
        // (no interactive session or redirected input, as under a scheduler).
        if (_returnCode == 0 && Environment.UserInteractive && !Console.IsInputRedirected)
        {
            Console.ReadKey();
        }

        // Becomes the process exit code: 1 after successful jobs or an empty job list, 0 for every
        // failure path above.
        return _returnCode;
    }
}
