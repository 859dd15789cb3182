// Stand-in for the RalveZa Windows service: RalveZa.Service.exe installed as the service "RalveZa" (sc.exe create) runs so
// that the program's service checks find the service running (and stopping it shows the program's stopped overlay). At start
// it writes the performance feed log from the seed when there is none. The service state itself lives in-process (ServiceState).
namespace RalveZa.Client
{
    using System.IO;
    using System.ServiceProcess;
    using System.Xml.Linq;

    internal class WindowsService : ServiceBase
    {
        public WindowsService()
        {
            ServiceName = "RalveZa";
        }

        protected override void OnStart(string[] args)
        {
            if (File.Exists(ServiceState.SeedPath))
            {
                ServiceState.WritePerformanceFeed(XDocument.Load(ServiceState.SeedPath).Root.Element("PerformanceFeed"));
            }
        }

        private static void Main()
        {
            Run(new WindowsService());
        }
    }
}
