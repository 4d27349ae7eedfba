using System.Threading;
using Zenvonex.SMS.Server.Service;

namespace Zenvonex.SMS.Server
{
    public class Program
    {
        /// <summary>Opens the modems, then every few seconds checks the licence and sends and reads SMS; "parttest" sends the three test parts once instead.</summary>
        public static void Main(string[] args)
        {
            COMMManager manager = new COMMManager();
            manager.InitiateModem();
            if (args.Length > 0 && args[0] == "parttest")
            {
                manager.PartSMSSendTest();
                return;
            }
            bool isLicensed = false;
            while (true)
            {
                manager.LicenseChecking(ref isLicensed);
                manager.StartService();
                Thread.Sleep(5000);
            }
        }
    }
}
