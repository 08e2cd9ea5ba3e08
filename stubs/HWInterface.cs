// Stand-in for the interface to the cache device, which is not rebuilt here. The schedule is read
// from DWORD values under the SmartPin key (missing ones are 0), and a file is "pinned" when it exists.
using System.IO;
using Microsoft.Win32;

using Intel.SmartPinLib.Reg;

namespace Intel.SmartPinLib.Common
{
    public static class HWInterface
    {
        public static void GetPerfData(ref uint minutesDelay, ref uint hourStart, ref uint minStart, ref uint scheduleOption)
        {
            RegistryKey smartPinKey = SmartPinRegistry.GetSmartPinKey(false);
            minutesDelay = GetDWordValue(smartPinKey, "MinutesDelay");
            hourStart = GetDWordValue(smartPinKey, "HourStart");
            minStart = GetDWordValue(smartPinKey, "MinStart");
            scheduleOption = GetDWordValue(smartPinKey, "ScheduleOption");
            if (smartPinKey != null) smartPinKey.Close();
        }

        public static bool PinFile(string fileName)
        {
            return File.Exists(fileName);
        }

        private static uint GetDWordValue(RegistryKey key, string valueKeyName)
        {
            return key == null ? 0 : (uint)(int)key.GetValue(valueKeyName, 0);
        }
    }
}
