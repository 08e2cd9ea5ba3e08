using Microsoft.Win32;

namespace Intel.SmartPinLib.Reg
{
    public static class SmartPinRegistry
    {
        /// <summary>
        /// The SmartPin key, under HKEY_LOCAL_MACHINE.
        /// </summary>
        public const string SMARTPIN_KEY = @"SOFTWARE\Intel\SmartPin";
        public const string LAST_UPDATE_TIME_VALUE_KEY = "LastUpdateTime";
        public const string START_UP_VALUE_KEY = "StartUp";

        /// <summary>
        /// Opens the SmartPin key; a writable one is created when it is missing.
        /// </summary>
        public static RegistryKey GetSmartPinKey(bool writable)
        {
            if (writable)
            {
                return Registry.LocalMachine.CreateSubKey(SMARTPIN_KEY);
            }
            return Registry.LocalMachine.OpenSubKey(SMARTPIN_KEY);
        }

        public static void SetBoolValue(RegistryKey key, string valueKeyName, bool value)
        {
            key.SetValue(valueKeyName, value ? 1 : 0, RegistryValueKind.DWord);
        }
    }
}
