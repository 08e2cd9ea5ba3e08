/*
 * Tests SmartPinService through a subclass that calls its protected start, custom-command and stop
 * handlers, and observe it by registering the test class itself as a Trace listener that records
 * every traced line. xUnit builds a fresh instance per test. The constructor makes a unique temp
 * folder and clears the SmartPin registry key, and Dispose stops the service, detaches the
 * listener and removes the folder and key. Parallel runs are disabled because every test shares
 * that HKEY_LOCAL_MACHINE key and the global listener list. Update tests wait up to 6 s on
 * updateComplete, which is set by the trace ending in "Update process complete.".
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using Microsoft.Win32;
using Xunit;

using Intel.SmartPinLib.Reg;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Intel.SmartPin.Tests
{
    public class SmartPinServiceTests : TraceListener, IDisposable
    {
        /// <summary>
        /// The service, driven by the calls that the service control manager makes.
        /// </summary>
        private class TestService : SmartPinService
        {
            public void StartService() { OnStart(null); }
            public void Command(int command) { OnCustomCommand(command); }
            public void StopService() { OnStop(); }

            public double Interval
            {
                // Reads the private updateTimer field by reflection and returns its Interval in
                // milliseconds. If that field is renamed or changes type, this throws.
                get { return ((System.Timers.Timer)typeof(SmartPinService).GetField("updateTimer", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(this)).Interval; }
            }
        }

        private readonly TestService service = new TestService();
        private readonly List<string> traces = new List<string>();
        private readonly ManualResetEvent updateComplete = new ManualResetEvent(false);
        private readonly string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        private Action<string> onTrace;

        public SmartPinServiceTests()
        {
            Directory.CreateDirectory(folder);
            // With false, no exception is thrown when the key is absent, so each test starts from
            // no SmartPin key at all.
            Registry.LocalMachine.DeleteSubKeyTree(SmartPinRegistry.SMARTPIN_KEY, false);
            Trace.Listeners.Add(this);
        }

        /// <summary>
        /// TraceListener turns Trace.WriteLine(message, category) into WriteLine(category + ": " +
        /// message), giving lines such as "DEBUG_PRINT_LEVEL_INFO: [ProfileItem.Update] Pinned …"
        /// that the asserts match. Write has to be overridden, but its output is not recorded.
        /// </summary>
        public override void Write(string message)
        {
        }

        // Runs on the thread that traced, so a test can act while the update runs.
        public override void WriteLine(string message)
        {
            // Lines arrive from both the test thread and the update thread, hence the lock.
            lock (traces) traces.Add(message);
            if (onTrace != null) onTrace(message);
            if (message.EndsWith("Update process complete.")) updateComplete.Set();
        }

        // With no current profile, the files are stored for the service's temporary profile.
        private string[] StoreCurrentProfile(string profileName, params string[] names)
        {
            string[] fileNames = Array.ConvertAll(names, name => Path.Combine(folder, name));
            RegistryKey smartPinKey = SmartPinRegistry.GetSmartPinKey(true);
            if (profileName != null) smartPinKey.SetValue("CurrentProfile", profileName);
            // Stored as a multi-string so it reads back as a string array of full paths under the
            // temp folder.
            smartPinKey.CreateSubKey("Profiles").SetValue(profileName ?? "Update Service Profile", fileNames, RegistryValueKind.MultiString);
            smartPinKey.Close();
            return fileNames;
        }

        private object GetValue(string valueKeyName)
        {
            // Returns null when the value is absent.
            return Registry.GetValue(@"HKEY_LOCAL_MACHINE\" + SmartPinRegistry.SMARTPIN_KEY, valueKeyName, null);
        }

        [Fact]
        public void UpdateNowPinsTheCurrentProfile()
        {
            string[] fileNames = StoreCurrentProfile("Work", "exists.txt", "missing.txt");
            // Only the first file is created, so one pin succeeds and the other fails.
            File.WriteAllText(fileNames[0], "");

            service.StartService();
            service.Command(SmartPinService.UPDATENOW);

            Assert.True(updateComplete.WaitOne(6000));
            Assert.Contains("DEBUG_PRINT_LEVEL_INFO: [ProfileItem.Update] Pinned " + fileNames[0] + ".", traces);
            Assert.Contains("DEBUG_PRINT_LEVEL_ERROR: [ProfileItem.Update] Could not pin " + fileNames[1] + ".", traces);
            Assert.InRange(DateTime.Parse((string)GetValue(SmartPinRegistry.LAST_UPDATE_TIME_VALUE_KEY)), DateTime.Now.AddSeconds(-10), DateTime.Now);
            // A DWORD reads back as a boxed int, so it is compared with the int 0.
            Assert.Equal(0, GetValue(SmartPinRegistry.START_UP_VALUE_KEY));
        }

        [Fact]
        public void UpdateWithoutCurrentProfileUsesTheTemporaryOne()
        {
            service.StartService();
            service.Command(SmartPinService.UPDATENOW);

            Assert.True(updateComplete.WaitOne(6000));
            Assert.Contains("DEBUG_PRINT_LEVEL_INFO: [SmartPinService.OnUpdateCompleteEventHandler] Using temporary profile.", traces);
        }

        [Theory]
        [InlineData(true, "Work")]
        [InlineData(false, "Work")]
        [InlineData(true, null)]    // the temporary profile
        [InlineData(false, null)]
        public void FinishOrStopEndsTheRunningUpdate(bool finishCommand, string profileName)
        {
            string[] fileNames = StoreCurrentProfile(profileName, "first.txt", "last.txt");
            File.WriteAllText(fileNames[0], "");
            File.WriteAllText(fileNames[1], "");
            Exception stopException = null;
            onTrace = message =>
            {
                // Acts only on the trace for the first file, which runs synchronously on the
                // update thread, so the stop lands before the second file. An exception here would
                // surface on that thread rather than in the test, so it is kept and asserted null.
                if (!message.EndsWith(fileNames[0] + ".")) return;
                try
                {
                    if (finishCommand) service.Command(SmartPinService.FINISHNOW);
                    else service.StopService();
                }
                catch (Exception ex) { stopException = ex; }
            };

            service.StartService();
            service.Command(SmartPinService.UPDATENOW);

            Assert.True(updateComplete.WaitOne(6000));
            Assert.Null(stopException);
            // No trace for the last file means the loop ended before reaching it.
            Assert.DoesNotContain(traces, message => message.EndsWith(fileNames[1] + "."));
        }

        [Theory]
        [InlineData(0, -1.0, 10000)]           // ScheduleOption 0: first update after 10 s
        [InlineData(1, double.NaN, 86400000)]   // no LastUpdateTime: it is recorded, one day to wait
        [InlineData(1, -48.0, 600000)]          // overdue: 10 minutes
        [InlineData(1, -1.0, 82800000)]         // the time left of the day
        public void StartSchedulesTheUpdate(int scheduleOption, double lastUpdateHours, double interval)
        {
            RegistryKey smartPinKey = SmartPinRegistry.GetSmartPinKey(true);
            smartPinKey.SetValue("ScheduleOption", scheduleOption, RegistryValueKind.DWord);
            // NaN leaves LastUpdateTime unset. With -1.0 the last update was an hour ago, so
            // 86400000 - 3600000 = 82800000 ms is expected.
            if (!double.IsNaN(lastUpdateHours))
                smartPinKey.SetValue(SmartPinRegistry.LAST_UPDATE_TIME_VALUE_KEY, DateTime.Now.AddHours(lastUpdateHours).ToString());
            smartPinKey.Close();

            service.StartService();

            // The 5 s lower slack covers time spent between writing the registry and starting the
            // service.
            Assert.InRange(service.Interval, interval - 5000, interval);
            // LastUpdateTime must exist after start in every case, including when the test never
            // wrote it.
            Assert.NotNull(GetValue(SmartPinRegistry.LAST_UPDATE_TIME_VALUE_KEY));
        }

        [Fact]
        public void InstallerStringsResolveFromTheResources()
        {
            Assert.Equal("SmartPin Service", SmartPinService.DiaplayName);
            Assert.StartsWith("Records the last update time", SmartPinService.Description);
        }

        void IDisposable.Dispose()
        {
            // This also runs after FinishOrStopEndsTheRunningUpdate has already stopped the
            // service, so a second stop must not throw.
            service.StopService();
            service.Dispose();
            Trace.Listeners.Remove(this);
            Directory.Delete(folder, true);
            Registry.LocalMachine.DeleteSubKeyTree(SmartPinRegistry.SMARTPIN_KEY, false);
            RegistryKey intelKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Intel");
            // The parent Intel key is removed only when it is left with no subkeys and no values.
            if (intelKey != null && intelKey.SubKeyCount + intelKey.ValueCount == 0)
                Registry.LocalMachine.DeleteSubKey(@"SOFTWARE\Intel");
            if (intelKey != null) intelKey.Close();
        }
    }
}
