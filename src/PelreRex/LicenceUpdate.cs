/*
 * Schedules one licence re-check three minutes after construction on a thread-pool task, and ends
 * the whole process when that check fails or throws. The check opens its own entities context and
 * asks LicenceStaticTools.UpdateLicence to refresh the licence held in
 * RightsManager.UserEnvironment. A failure counter records the outcome, and that counter alone
 * decides whether Environment.Exit is called.
 */
using Gartetix.GartetixX.Data;
using Gartetix.GartetixX.Log;
using Gartetix.GartetixX.LicenceX;

namespace PelreRex
{
    internal class LicenceUpdate
    {
        bool _licenceUpdateInProgress = false;
        /// <summary>
        /// Starts at 3, the exit threshold, so a single failed or throwing check already leads to
        /// exit, while a success resets it to 0.
        /// </summary>
        int _unsuccessfullLicenceUpdates = 3;


        internal LicenceUpdate() {
            // The task is neither awaited nor stored, so construction returns at once and the
            // delay runs in the background.
            Task.Run(LicenceUpdaterAsync);
        }
        private async void LicenceUpdaterAsync() {
            await Task.Delay(180000);//wait 3 minutes
            Console.WriteLine("Verifying Licence");
            try
            {
                if (!_licenceUpdateInProgress)
                {
                    _licenceUpdateInProgress = true;
                    using (Entities _aEntities = CurrentState.GetDefaultEntities(false))
                    {

                        if (LicenceStaticTools.UpdateLicence(RightsManager.UserEnvironment, _aEntities))
                        {
                            _unsuccessfullLicenceUpdates = 0;
                        }
                        else
                        {
                            _unsuccessfullLicenceUpdates++;
                            Console.WriteLine("Verifying Licence failed " + _unsuccessfullLicenceUpdates + " times");
                        }
                    }
                    _licenceUpdateInProgress = false;
                }
            }
            catch (Exception _exception)
            {


                Console.WriteLine("Error verifying Licence " + _unsuccessfullLicenceUpdates + " times. " + _exception);
                ErrorLogger.StaticLogger.Log(logLevel: ErrorLogLevel.ERROR, logMessage: "Error updating Licence", source: this, exception: _exception);
                _unsuccessfullLicenceUpdates++;
            }

            // This is reached after an exception too, since the catch also increments the counter;
            // Environment.Exit(0) ends the process with code 0 even while Main is still running
            // jobs.
            if (_unsuccessfullLicenceUpdates >= 3)
            {
                Console.WriteLine("Licence can't be verified, closing process");
                ErrorLogger.StaticLogger.Log(logLevel: ErrorLogLevel.ERROR, logMessage: "Licence can't be verified, closing process", source: this);
                Environment.Exit(0);
            }
        }
    }
}
