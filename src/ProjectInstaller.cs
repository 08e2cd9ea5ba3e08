/*
 * Registers the service to run as LocalSystem with automatic start, taking its names from
 * SmartPinService, then starts it once installation commits.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.ServiceProcess;

namespace Intel.SmartPin
{
    [RunInstaller(true)]
    public partial class ProjectInstaller : System.Configuration.Install.Installer
    {
        public ProjectInstaller()
        {
            // Creates the installers and the controller that Commit later uses to start the
            // service.
            InitializeComponent();
        }

        #region Public Methods

        public override void Commit(System.Collections.IDictionary savedState)
        {
            // Base commit runs first, so the service is registered before Start is attempted.
            base.Commit(savedState);

            try 
            {
                serviceController.Start();
            } 
            catch (System.Exception ex) 
            {
                // A failed start is only traced and never rethrown, so Commit itself still
                // completes.
                Intel.DebugTrace.DebugTraces.Print(Intel.DebugTrace.DEBUG_PRINT_LEVEL.DEBUG_PRINT_LEVEL_ERROR,
                                                   string.Format("[SmartPinService] Exception: {0} (type {1})", ex.Message, ex.GetType().ToString()));
            }
        }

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
    }
}
