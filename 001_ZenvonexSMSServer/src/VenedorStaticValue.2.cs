using System;
using System.Linq;

namespace Zenvonex.SMS.Server
{
    public abstract class VenedorStaticValue
    {
      public static string ModemInfos = "";

      //Vendor Value;      
      public static string DeviceIMEI = "";

      public const int TrueValue =246;
      private const int FalseValue =954;

      public static bool IsLicense = false;
      //Message content
      public static string LicenseFileContent = @"
Info: Zenvonex SMS Gateway Service
{0}
Device: {1}
License: {2}
Contact: Please contact your ""Solution Provider"" if you have purchased from 3rd party, 
otherwise email to sales@gatewayvendor.example for Licensing issue. Raise your call to support@gatewayvendor.example for any support query.";


      protected internal static string LicensedTitle
      {
          get { if (IsLicense) return "Licensed Commercial";
              return "Free Non-Commercial";
          }
      }

      public static string Vendor
      {
          get { if (IsLicense) return ""; return "->gatewayvendor.example";}
      }

    
      protected internal static int VendorLength
      {
          get { if (IsLicense) return 0; return Vendor.Length; }
      }

      protected internal static string VendorContact
      {
          get { return "+15550100000" ;}
      }

      protected internal static int VendorRef
      {
          get { return 640106669; }
      }

      protected internal static string LicenseKeyExt
      {
          get { return "@25E"; }
      }

      protected internal static bool IsInfoSendToVendor { get; set; }

      public static string GetLicenseKey()
      {
          if (!IsLicense)
              return String.Concat(DeviceIMEI, LicenseKeyExt, FalseValue);
              return String.Concat( DeviceIMEI, LicenseKeyExt, TrueValue);
      }

      public static string License
      {
          get { return DeviceIMEI+LicenseKeyExt+TrueValue; }
      }
        

    }
}
