using System.ServiceProcess;

namespace Intel.SmartPin
{
    internal static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        private static void Main()
        {
            ServiceBase[] ServicesToRun;
            ServicesToRun = new ServiceBase[] 
			{ 
				new SmartPinService()
			};
            // Blocks until the service stops; this process hosts only SmartPinService.
            ServiceBase.Run(ServicesToRun);
        }
    }
}
