using Microsoft.Win32;
using Intel.SmartPinLib.Reg;

namespace Intel.SmartPinLib.ProfileManager
{
    public class ProfileManager
    {
        private const string CURRENT_PROFILE_VALUE_KEY = "CurrentProfile";

        private ProfileItem currentProfile;

        /// <summary>
        /// Reads the name of the current profile under the SmartPin key; none is set when the name is missing.
        /// </summary>
        public ProfileManager()
        {
            RegistryKey smartPinKey = SmartPinRegistry.GetSmartPinKey(false);
            if (smartPinKey != null)
            {
                string profileName = smartPinKey.GetValue(CURRENT_PROFILE_VALUE_KEY) as string;
                smartPinKey.Close();
                if (!string.IsNullOrEmpty(profileName))
                {
                    currentProfile = new ProfileItem(profileName);
                }
            }
        }

        public ProfileItem CurrentProfile
        {
            get
            {
                return currentProfile;
            }
            set
            {
                currentProfile = value;
            }
        }
    }
}
