/*
 * Holds process-wide static values shared by License and ModemRouting. These are the footer and
 * license texts, the device IMEI and modem info, the vendor contact and reference, and the license
 * and vendor-notice flags. Nothing here is synchronised.
 */
using System;
using Zenvonex.Utility;

namespace Zenvonex.SMS.Server
{
    public static class VenedorStaticValue
    {
        /// <summary>
        /// Rebuilt on every read from DeviceIMEI, so its text and VendorLength change once the
        /// connect handler sets the IMEI; before that, the {0} slot is empty.
        /// </summary>
        public static string Vendor => String.Format("Software by Example Ltd. Cont:01700000001 IMEI:{0}", DeviceIMEI);
        public static string LicensedTitle => String.Format("This product is Licensed to.\r\nExample Group,\r\n1 Example Road,\r\nExample City.\r\nPh:01700-000004\r\nZENVONEX", VendorContact);
        /// <summary>
        /// CreateLicenseFile trims this template and fills {0}, {1} and {2} with ModemInfos,
        /// DeviceIMEI and LicensedTitle.
        /// </summary>
        public static string LicenseFileContent => @"

            You can not use this software without License.
            This Product is under license, License is no transferable to other party. You can use it only Type of SMS sending you did not permitted to extend or stop the service to others. it cannot use the source code for other party. If need to use the same code for other party, kindly contact with the vendor.

             Vendor    : Zenvonex Software & Engineers Ltd., Dhaka, Bangladesh.
             Contact   : 01700000003
             IMEI      : {0}_{1}
             Licensed to: {2} 

                        ";
        public static string VendorContact = "01700000002";
        /// <summary>
        /// The send handlers compare this with a PDU's RefId to tell the reply sent by
        /// InitiatSMS_SentToVendor apart from database messages.
        /// </summary>
        public static int VendorRef;
        /// <summary>
        /// Added to the message length in ConvertToPDU, so the footer counts toward the single-part
        /// limit.
        /// </summary>
        public static int VendorLength => Vendor.Length;
        private static string _imei;
        public static string DeviceIMEI
        {
            get
            {
                return _imei;
            }
            set
            {
                _imei = value;
            }
        }
        private static string _modemInfos;
        public static string ModemInfos {
            get
            {
                return _modemInfos;
            }
            set
            {
                _modemInfos = value;
            }
        }

        /// <summary>
        /// License sets this flag, and ApplyLicense and MessageSentComplete read it.
        /// </summary>
        private static bool _isLicense;
        public static bool IsLicense {
            get
            {
                return _isLicense;
            }
            set
            {
                _isLicense = value;
            }
        }
        /// <summary>
        /// Set when a send with VendorRef completes.
        /// </summary>
        private static bool _isInfoSendToVendor;
        public static bool IsInfoSendToVendor {
            get
            {
                return _isInfoSendToVendor;
            }
            set
            {
                _isInfoSendToVendor = value;
            }
        }

        private static string _licenseKey = "Zenvonex Software & Engineers Ltd.";
        public static string License => "F19D1E5A5D011588A4CEC6DB0CCC4DCD";
        /// <summary>
        /// Encrypts the IMEI, the length of _licenseKey and 246 concatenated as text, then
        /// upper-cases the encrypted result. A null IMEI contributes nothing to the concatenation.
        /// </summary>
        public static string GetLicenseKey()
        {
            return EncryptDecryptHelper.Encrypt(_imei+_licenseKey.Length+246).ToUpper();
        }
    }
}
