/*
 * Builds one ModemRouting for each active port in the modem configuration and then drives those
 * modems. InitiateModem has to run first, because every other method loops over the CommList it
 * fills. StartService runs a send pass and then a read pass on each modem while holding a lock on
 * that modem object. It catches and logs each pass separately. LicenseChecking reports the shared
 * license flag and, when the registry check fails, sends device details by SMS to the vendor
 * contact.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zenvonex.SMS.Server;
using Zenvonex.Utility;
using Zenvonex.COMM;
using Zenvonex.COMM.Model;

namespace Zenvonex.SMS.Server.Service
{
	public class COMMManager
	{
        /// <summary>
        /// Filled only by InitiateModem and empty until then, so the loops in the other methods do
        /// nothing before it runs.
        /// </summary>
        List<ModemRouting> CommList;

        string venMessages = "";

        public COMMManager()
        {            
            CommList = new List<ModemRouting>();
        }

        public void InitiateModem()
        {
            ModemConfigs commSetting = CommPortSettings.GetModemConfig();

            string modemInfos = "";
            if (commSetting != null)
            {                
                foreach (var com in commSetting.ComPort)
                {
                    // If building a routing throws, that port is logged and skipped, so later
                    // ports in the configuration are still tried.
                    try
                    {
                        if (com.IsActive)
                        {
                            ModemRouting commRouting = new ModemRouting(com.PortName, com.BaudRate, com.ReadTimeout, com.SimNumber);
                            // modemInfos collects "Port:Sim " for each active port, and the shared
                            // value is overwritten with the running list; e.g. COM3 with SIM 111
                            // then COM4 with SIM 222 leaves "COM3:111 COM4:222 ".
                            modemInfos += string.Format("{0}:{1} ", com.PortName, com.SimNumber);
                            VenedorStaticValue.ModemInfos = modemInfos;
                            CommList.Add(commRouting);
                        }
                    }
                    catch (Exception ex)
                    {
                        LogWriter.WriteLog(ex.Message);
                    }
                }
            }
        }

        public void LicenseChecking(ref bool isLicensed)
        {
            // Only modems whose IsActive is true take part; with none active, the method just
            // reports the flag.
            var v = CommList.Where(a => a.IsActive == true).ToList();

            if (v.Count > 0) 
            {
                foreach (var item in v)
                {
                    // Every active modem repeats this check, so the flags are read again on each
                    // iteration. When an IMEI is known, the info is not yet marked as sent and the
                    // registry check returns false, device and license details go to the vendor
                    // contact.
                    if (!string.IsNullOrEmpty(VenedorStaticValue.DeviceIMEI) && !VenedorStaticValue.IsInfoSendToVendor)
                    {
                        var t = License.ValidRegistry();
                        if (!t)
                        {
                            item.InitiatSMS_SentToVendor(VenedorStaticValue.ModemInfos + string.Format("Device:{0}, License:{1}.", VenedorStaticValue.DeviceIMEI, VenedorStaticValue.LicensedTitle), VenedorStaticValue.VendorContact);
                        }
                    }
                }
            }
            
            // The result comes from the shared flag and not from the registry check above, and it
            // is set even when no modem is active.
            isLicensed = VenedorStaticValue.IsLicense;
        }      

        private void InitialOperator()
        {
            foreach (ModemRouting item in CommList)
            {
                // Takes the same per-modem lock as StartService and PartSMSSendTest, so these
                // calls on one modem do not interleave.
                lock(item)
                  item.InitialOperator();
            }
        }

        public void StartService()
        {
            foreach (ModemRouting item in CommList)
            {
                lock (item)
                {
                    try
                    {

                        // Send and read are wrapped separately, so an exception while sending
                        // still lets the read pass run for this modem.
                        item.SendSMSProcessing();
                    }
                    catch (Exception ex)
                    {
                        LogWriter.WriteLog(ex.Message);
                    }

                    try
                    {
                        item.ReadSMSProcessing();
                    }
                    catch (Exception ex)
                    {
                        LogWriter.WriteLog(ex.Message);
                    }
                }
            }
        }


        public void PartSMSSendTest()
        {
            foreach (ModemRouting item in CommList)
            {
                // Holds the modem's lock while its test runs, in the same way as the other loops.
                lock (item)
                  item.PartSMSSendTest();
            }
        }
    }
}
