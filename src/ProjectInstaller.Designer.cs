using System.ComponentModel;
using System.ServiceProcess;

namespace Intel.SmartPin
{
    partial class ProjectInstaller
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.ServiceProcess.ServiceProcessInstaller serviceProcessInstaller;
        private System.ServiceProcess.ServiceInstaller serviceInstaller;
        private System.ServiceProcess.ServiceController serviceController;

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.serviceProcessInstaller = new System.ServiceProcess.ServiceProcessInstaller();
            this.serviceInstaller = new System.ServiceProcess.ServiceInstaller();
            this.serviceController = new System.ServiceProcess.ServiceController();

            // 
            // serviceProcessInstaller
            // 
            this.serviceProcessInstaller.Account = System.ServiceProcess.ServiceAccount.LocalSystem;

            this.serviceProcessInstaller.Installers.AddRange(new System.Configuration.Install.Installer[] {
            this.serviceInstaller});
            this.serviceProcessInstaller.Password = null;
            this.serviceProcessInstaller.Username = null;
            // 
            // serviceInstaller
            // 
            this.serviceInstaller.Description = SmartPinService.Description;
            this.serviceInstaller.DisplayName = SmartPinService.DiaplayName;
            this.serviceInstaller.ServiceName = SmartPinService.SMART_PIN_SERVICE_NAME;
            this.serviceInstaller.StartType = System.ServiceProcess.ServiceStartMode.Automatic;
            // 
            // serviceController
            // 
            this.serviceController.ServiceName = SmartPinService.SMART_PIN_SERVICE_NAME;
            // 
            // ProjectInstaller
            // 
            this.Installers.AddRange(new System.Configuration.Install.Installer[] {
            this.serviceProcessInstaller});

        }

        #endregion
    }
}
