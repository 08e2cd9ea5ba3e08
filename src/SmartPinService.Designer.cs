using System;
using System.Data;
using System.ComponentModel;
using System.Diagnostics;
using System.Timers;
using System.Text;
using System.Reflection;
using System.Resources;
using System.ServiceProcess;
using Microsoft.Win32;

using Intel.DebugTrace;
using Intel.SmartPinLib.Common;
using Intel.SmartPinLib.ProfileManager;
using Intel.SmartPinLib.Reg;

namespace Intel.SmartPin
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public partial class SmartPinService
    {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Intel.SmartPin.SmartPinService", typeof(SmartPinService).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }
        
        public static string Description
        {
            get
            {
                return ResourceManager.GetString("Description", resourceCulture);
            }
        }
        
        public static string DiaplayName
        {
            get
            {
                return ResourceManager.GetString("DiaplayName", resourceCulture);
            }
        }

        public static bool TrayLargeIcon
        {
            get
            {
                object obj = ResourceManager.GetObject("TrayLargeIcon", resourceCulture);
                return ((bool)(obj));
            }
        }
    }

    public partial class SmartPinService : global::System.ServiceProcess.ServiceBase
    {
        public static string SMART_PIN_SERVICE_NAME = "ITMService";

        public const int UPDATENOW = 128;
        public const int FINISHNOW = 129;

        private System.ComponentModel.IContainer components;
        private System.Diagnostics.EventLog eventLog;
        private System.Timers.Timer updateTimer;
        private double TIMER_INTERVAL;

        private ProfileManager profileManager;

        #region Component Designer generated code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        private void InitializeComponent()
        {
            this.eventLog = new System.Diagnostics.EventLog();
            ((System.ComponentModel.ISupportInitialize)(this.eventLog)).BeginInit();
            // 
            // eventLog
            // 
            this.eventLog.Log = "Application";
            this.eventLog.Source = SMART_PIN_SERVICE_NAME;
            // 
            // SmartPinService
            // 
            this.ServiceName = SMART_PIN_SERVICE_NAME;
            ((System.ComponentModel.ISupportInitialize)(this.eventLog)).EndInit();

        }

        public SmartPinService()
        {
            profileManager = null;
            TIMER_INTERVAL = 86400000; // 1000*60*60*24 (1 day);
            this.updateTimer = new System.Timers.Timer();
            this.InitializeComponent();

            this.updateTimer.AutoReset = true;
            this.updateTimer.Interval = TIMER_INTERVAL;
            this.updateTimer.Elapsed += new System.Timers.ElapsedEventHandler(this.updateTimer_Elapsed);
        }

        #region Run Service

        protected override void OnStart(string[] args)
        {
            uint minutesDelay = 0;
            uint hourStart = 0;
            uint minStart = 0;
            uint ScheduleOption = 0;
            HWInterface.GetPerfData(ref minutesDelay, ref hourStart, ref minStart, ref ScheduleOption);

            try
            {
                ProfileManager g_pmObj = new ProfileManager();

                if (ScheduleOption == 0)
                {
                    updateTimer.Interval = 10000;
                }
                else
                {
                    this.SetUpdateTimerInterval();
                }
            }
            catch (System.ArgumentOutOfRangeException)
            {
                updateTimer.Interval = 600000; // 1000*60*10 (10 minutes)
            }
            finally
            {
                this.updateTimer.Start();
            }
        }

        protected override void OnStop()
        {
            this.updateTimer.Stop();

            if(this.profileManager != null)
            {
                this.profileManager.CurrentProfile.StopUpdate();
            }
        }

        protected override void OnCustomCommand(int command)
        {
            switch (command)
            {
                case UPDATENOW:  //--> 128 : Update Now
                    updateTimer.Interval = 2000;
                    break;
                case FINISHNOW:  //--> 129 : Finish (Update)
                    if (this.profileManager != null)
                    {
                        this.profileManager.CurrentProfile.StopUpdate();
                    }
                    break;
                default:
                    break;
            }
            return;
        }
        #endregion

        private bool SetUpdateTimerInterval()
        {
            bool b_isSuccessful = false;
            this.updateTimer.Interval = this.TIMER_INTERVAL;

            DateTime lastUpdateTime = DateTime.MaxValue;

            RegistryKey smartPinKey = null;

            try
            {
                smartPinKey = Registry.LocalMachine.OpenSubKey(SmartPinRegistry.SMARTPIN_KEY);
                if (smartPinKey != null)
                    lastUpdateTime = DateTime.Parse((string)smartPinKey.GetValue(SmartPinRegistry.LAST_UPDATE_TIME_VALUE_KEY, DateTime.MaxValue.ToString()));
            }
            catch (System.Exception ex)
            {
                DebugTraces.Print(DEBUG_PRINT_LEVEL.DEBUG_PRINT_LEVEL_ERROR,
                                   string.Format("[SmartPinService.SetUpdateTimerInterval] Exception: {0} (type {1})", ex.Message, ex.GetType().ToString()));
            }
            finally
            {
                if (smartPinKey != null) smartPinKey.Close();
                smartPinKey = null;
            }

            if (lastUpdateTime.ToLongDateString() != DateTime.MaxValue.ToLongDateString())
            {
                if (lastUpdateTime.AddMilliseconds(this.TIMER_INTERVAL) <= DateTime.Now)  //<-- service re-start from last update
                {
                    this.updateTimer.Interval = 600000; // 1000*60*10 (10 minutes)
                }
                else //<-- service re-start without last update
                {
                    TimeSpan timeDiff = lastUpdateTime.AddMilliseconds(this.TIMER_INTERVAL) - DateTime.Now;
                    double timerInterval = timeDiff.Ticks / TimeSpan.TicksPerMillisecond;
                    if (timerInterval > this.TIMER_INTERVAL)
                    {
                        timerInterval = 600000; // 1000*60*10 (10 minutes)
                    }
                    this.updateTimer.Interval = timerInterval;
                }
            }
            else //<-- first service start
            {
                try
                {
                    smartPinKey = Registry.LocalMachine.OpenSubKey(SmartPinRegistry.SMARTPIN_KEY, true);
                    if (smartPinKey != null)
                    {
                        smartPinKey.SetValue(SmartPinRegistry.LAST_UPDATE_TIME_VALUE_KEY, DateTime.Now.ToString());
                        b_isSuccessful = true;
                    }
                }
                catch (System.Exception ex)
                {
                    DebugTraces.Print(DEBUG_PRINT_LEVEL.DEBUG_PRINT_LEVEL_ERROR,
                                       string.Format("[SmartPinService.SetUpdateTimerInterval] Exception: {0} (type {1})", ex.Message, ex.GetType().ToString()));
                }
                finally
                {
                    if (smartPinKey != null) smartPinKey.Close();
                    smartPinKey = null;
                }
            }
            return b_isSuccessful;
        }

        private void updateTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                this.updateTimer.Interval = this.TIMER_INTERVAL;

                RegistryKey smartPinKey = null;

                try
                {
                    smartPinKey = Registry.LocalMachine.OpenSubKey(SmartPinRegistry.SMARTPIN_KEY, true);
                    if (smartPinKey != null)
                    {
                        smartPinKey.SetValue(SmartPinRegistry.LAST_UPDATE_TIME_VALUE_KEY, DateTime.Now.ToString());
                    }
                }
                catch (System.Exception ex)
                {
                    DebugTraces.Print(DEBUG_PRINT_LEVEL.DEBUG_PRINT_LEVEL_ERROR,
                                       string.Format("[SmartPinService.updateTimer_Elapsed] Exception: {0} (type {1})", ex.Message, ex.GetType().ToString()));
                }
                finally
                {
                    if (smartPinKey != null) smartPinKey.Close();
                    smartPinKey = null;
                }

            }
            catch (System.Exception ex)
            {
                DebugTraces.Print(DEBUG_PRINT_LEVEL.DEBUG_PRINT_LEVEL_ERROR,
                                   string.Format("[SmartPinService.updateTimer_Elapsed] Exception: {0} (type {1})", ex.Message, ex.GetType().ToString()));
            }

            try {
                if (this.profileManager != null)
                    return;

                RegistryKey smartPinKey = SmartPinRegistry.GetSmartPinKey(true);
                SmartPinRegistry.SetBoolValue(smartPinKey, SmartPinRegistry.START_UP_VALUE_KEY, true);
                smartPinKey.Close();
                this.profileManager = new ProfileManager();
                ProfileItem profileItem = this.profileManager.CurrentProfile;
                if (profileItem == null)
                {
                    DebugTraces.Print(DEBUG_PRINT_LEVEL.DEBUG_PRINT_LEVEL_INFO, "[SmartPinService.OnUpdateCompleteEventHandler] No current profile to update.");
                    DebugTraces.Print(DEBUG_PRINT_LEVEL.DEBUG_PRINT_LEVEL_INFO, "[SmartPinService.OnUpdateCompleteEventHandler] Using temporary profile.");
                    profileItem = new ProfileItem("Update Service Profile");
                    this.profileManager.CurrentProfile = profileItem;
                }

                smartPinKey = SmartPinRegistry.GetSmartPinKey(true);
                SmartPinRegistry.SetBoolValue(smartPinKey, SmartPinRegistry.START_UP_VALUE_KEY, false);
                smartPinKey.Close();

                profileItem.OnUpdateCompleteEvent += new ProfileItem_OnUpdateCompleteEventDelegate(this.OnUpdateCompleteEventHandler);
                profileItem.StartUpdate();
                DebugTraces.Print(DEBUG_PRINT_LEVEL.DEBUG_PRINT_LEVEL_INFO, string.Format("[SmartPinService.OnUpdateCompleteEventHandler] Update process started for profile {0}.", profileItem.ProfileInfo.Name));
                this.eventLog.WriteEntry("Update process started.", EventLogEntryType.Information);
            }
            catch (System.Exception ex) {
                DebugTraces.Print(DEBUG_PRINT_LEVEL.DEBUG_PRINT_LEVEL_ERROR,
                                   string.Format("[SmartPinService.updateTimer_Elapsed] Exception: {0} (type {1})", ex.Message, ex.GetType().ToString()));
                this.eventLog.WriteEntry(string.Format("Exception: {0} (type {1}).", ex.Message, ex.GetType().ToString()), EventLogEntryType.Warning);
                
            }
            return;
        }

        private void OnUpdateCompleteEventHandler(object sender, ProfileItemEventArgs e) {
            DebugTraces.Print(DEBUG_PRINT_LEVEL.DEBUG_PRINT_LEVEL_INFO, "[SmartPinService.OnUpdateCompleteEventHandler] Update process complete.");
            this.eventLog.WriteEntry("Update process completed.", EventLogEntryType.Information);
            this.profileManager = null;
        }
    }
}
