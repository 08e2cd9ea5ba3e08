/*
 * Pins every file listed for one named profile, reading the list from a multi-string registry
 * value under HKEY_LOCAL_MACHINE and working through it on a background thread. StartUpdate
 * launches Update, which traces each pin success or failure through DebugTraces and then raises
 * OnUpdateCompleteEvent. StopUpdate sets a flag that Update checks before each file, so a stop
 * skips the remaining files but the completion event is still raised.
 */
using System;
using System.Threading;
using Microsoft.Win32;

using Intel.DebugTrace;
using Intel.SmartPinLib.Common;
using Intel.SmartPinLib.Reg;

namespace Intel.SmartPinLib.ProfileManager
{
    public delegate void ProfileItem_OnUpdateCompleteEventDelegate(object sender, ProfileItemEventArgs e);

    public class ProfileItemEventArgs : EventArgs
    {
    }

    public class ProfileInfo
    {
        public string Name;
    }

    public class ProfileItem
    {
        /// <summary>
        /// Each profile's files are the multi-string value of its name under this key.
        /// </summary>
        private const string PROFILES_KEY = SmartPinRegistry.SMARTPIN_KEY + @"\Profiles";

        private ProfileInfo profileInfo;
        /// <summary>
        /// Volatile so the update thread sees a write made by the thread calling StopUpdate.
        /// Nothing clears it, so once it is set, later updates on this item pin no files.
        /// </summary>
        private volatile bool stopUpdate;

        public event ProfileItem_OnUpdateCompleteEventDelegate OnUpdateCompleteEvent;

        public ProfileItem(string name)
        {
            profileInfo = new ProfileInfo();
            profileInfo.Name = name;
        }

        public ProfileInfo ProfileInfo
        {
            get
            {
                return profileInfo;
            }
        }

        /// <summary>
        /// Pins the profile's files on a background thread, then raises OnUpdateCompleteEvent.
        /// </summary>
        public void StartUpdate()
        {
            Thread updateThread = new Thread(this.Update);
            // As a background thread it does not keep the process alive if the process exits
            // mid-update.
            updateThread.IsBackground = true;
            updateThread.Start();
        }

        /// <summary>
        /// Ends the running update before its next file.
        /// </summary>
        public void StopUpdate()
        {
            stopUpdate = true;
        }

        private void Update()
        {
            string[] fileNames = null;
            RegistryKey profilesKey = Registry.LocalMachine.OpenSubKey(PROFILES_KEY);
            if (profilesKey != null)
            {
                // Gives null when the key or value is missing or is not a multi-string. The loop
                // then runs over an empty array and only the completion event fires.
                fileNames = profilesKey.GetValue(profileInfo.Name) as string[];
                profilesKey.Close();
            }

            foreach (string fileName in fileNames ?? new string[0])
            {
                if (stopUpdate)
                    break;

                if (HWInterface.PinFile(fileName))
                {
                    DebugTraces.Print(DEBUG_PRINT_LEVEL.DEBUG_PRINT_LEVEL_INFO, string.Format("[ProfileItem.Update] Pinned {0}.", fileName));
                }
                else
                {
                    DebugTraces.Print(DEBUG_PRINT_LEVEL.DEBUG_PRINT_LEVEL_ERROR, string.Format("[ProfileItem.Update] Could not pin {0}.", fileName));
                }
            }

            // Runs on the update thread, so handlers do too, after either a finished or a stopped
            // run.
            if (OnUpdateCompleteEvent != null)
            {
                OnUpdateCompleteEvent(this, new ProfileItemEventArgs());
            }
        }
    }
}
