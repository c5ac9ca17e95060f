// Stand-in for the maker's Gartetix.GartetixX.LicenceX. There is no rights system here, and the licence
// server stand-in always refuses: no setting, start, date or test makes it pass.
using Gartetix.GartetixX.Data;

namespace Gartetix.GartetixX.LicenceX
{
    public enum GartetixApplicationFamily
    {
        Scheduler
    }

    public enum LicenceUsageStatus
    {
        LicenceCheckFailed
    }

    public class LicenceCoreData
    {
    }

    public class UserEnvironment
    {
        public User CurrentUser { get; set; } = null!;
    }

    public static class RightsManager
    {
        public static GartetixApplicationFamily CurrentApplicationFamily;
        public static bool IsInOfflineMode;
        public static UserEnvironment UserEnvironment = new UserEnvironment();

        /// <summary>
        /// A plain stand-in: there are no rights to load.
        /// </summary>
        public static void LoadCurrentUserRights(UserEnvironment userEnvironment, bool allRights, bool reload)
        {
        }
    }

    public static class LicenceStaticTools
    {
        public static bool CheckLicenceCoreDataLicence(Entities entities, int userID, out LicenceCoreData? licenceCoreData, ref UserEnvironment userEnvironment, out LicenceUsageStatus licenceUsageStatus)
        {
            licenceCoreData = null;
            licenceUsageStatus = LicenceUsageStatus.LicenceCheckFailed;
            return false;
        }

        public static bool UpdateLicence(UserEnvironment userEnvironment, Entities entities)
        {
            return false;
        }

        /// <summary>
        /// Nothing was handed out, so there is nothing to hand back.
        /// </summary>
        public static void LogoutLicence(UserEnvironment userEnvironment, Entities entities)
        {
        }
    }
}
