/*
 * Applies license keys that arrive by SMS from the vendor contact, and checks a stored registry
 * value whenever the modem connects. ModemRouting.ReadSMSProcessing passes the vendor's messages
 * to ApplyLicense. For each non-empty message, ApplyLicense compares an encrypted form of the key
 * with the encrypted License constant. On a match it sets VenedorStaticValue.IsLicense, stores the
 * encrypted value through RegistryEditor and writes the license file. It then replies through the
 * ModemRouting it was given. ValidRegistry is called from the modem's connect handler, and both
 * methods share state only through the static VenedorStaticValue members.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zenvonex.COMM;
using Zenvonex.Utility;
using Zenvonex.Utility.Model;

namespace Zenvonex.SMS.Server
{
    public class License
    {
        /// <summary>
        /// Builds one ReturnValue per input message, each with isSuccess true whatever the license
        /// outcome; the caller uses their indexes to delete messages from modem memory. A null list
        /// leaves rvalueList empty, so the out value is never null.
        /// </summary>
        public void ApplyLicense(List<SingleMessage> liMessage,ModemRouting modem, out List<ReturnValue> rvalueList)
        {
            rvalueList = new List<ReturnValue>();
            if (liMessage != null)
            {
                if (liMessage.Any())
                {
                    foreach (var obj in liMessage)
                    {
                        var text = "";
                        if (!string.IsNullOrEmpty(obj.Message))
                        {
                            // The trimmed text is the key used when the product is already
                            // licensed, and it is what the "V?" and "L?" checks below compare
                            // against.
                            var licensekey = obj.Message.Trim();
                            if (VenedorStaticValue.IsLicense == false)
                            {
                                // Removes every occurrence of the Vendor text, which embeds the
                                // current DeviceIMEI, before the key is compared.
                                licensekey = obj.Message.Replace(VenedorStaticValue.Vendor, "").Trim();
                                // The key with 246 appended is upper-cased and encrypted, and the
                                // License constant is upper-cased and encrypted with the same
                                // helper, so the two are compared as encrypted strings.
                                string licenseStr = EncryptDecryptHelper.Encrypt((licensekey+246).ToUpper());
                                var license = EncryptDecryptHelper.Encrypt(VenedorStaticValue.License.ToUpper());
                                if (licenseStr.Equals(license))
                                {
                                    // Setting the static flag sends later messages in this loop,
                                    // and later calls, into the "already registered" branch.
                                    VenedorStaticValue.IsLicense = true;
                                    RegistryEditor r = new RegistryEditor();
                                    // Stores the same encrypted License value that ValidRegistry
                                    // compares the registry against at the next connection.
                                    r.SetValue(license);
                                    // Passes true, where ValidRegistry's first-run seeding passes
                                    // false.
                                    CreateLicenseFile(true);
                                    text = "License is successfully applied.";
                                    LogWriter.WriteLog(text);
                                }
                                else
                                {
                                    text = "License No. does not match. Please try again.";
                                }
                            }
                            else
                            {
                                text = "This product is already registered.";
                            }

                            // These checks run after the license branch and overwrite its text, so
                            // a "V?" or "L?" message gets the fixed reply instead of the mismatch
                            // or registered text.
                            if (licensekey.ToUpper().Equals(("V?")))
                            {
                                text = "Zenvonex Software & Engineers Ltd.";
                                LogWriter.WriteLog(text);
                            }
                            else if (licensekey.ToUpper().Equals(("L?")))
                            {
                                text = VenedorStaticValue.LicensedTitle;
                                LogWriter.WriteLog(text);
                            }
                            // A reply is sent for every non-empty message. InitiatSMS_SentToVendor
                            // tags it with VendorRef, so the send handlers treat it as a vendor
                            // reply rather than a database row.
                            modem.InitiatSMS_SentToVendor(text, VenedorStaticValue.VendorContact);
                        }
                    }
                }

                // Acknowledgements are built for every message, including empty ones that got no
                // reply.
                foreach (var obj in liMessage)
                {
                    var r = new ReturnValue();
                    r.indexValue = obj.Index;
                    r.isSuccess = true;
                    rvalueList.Add(r);
                }

            }
        }

        /// <summary>
        /// Fills LicenseFileContent's {0}, {1} and {2} with ModemInfos, DeviceIMEI and
        /// LicensedTitle, after trimming the template.
        /// </summary>
        public static void CreateLicenseFile(bool isRemove)
        {
            LogWriter.WriteLicense(String.Format(VenedorStaticValue.LicenseFileContent.Trim(),VenedorStaticValue.ModemInfos,VenedorStaticValue.DeviceIMEI, VenedorStaticValue.LicensedTitle), isRemove);
        }

        /// <summary>
        /// Returns true only when the registry already holds the encrypted License value. On first
        /// run (an empty value), it seeds the registry with the encrypted GetLicenseKey result and
        /// returns false. Any exception is logged and yields false.
        /// </summary>
        public static bool ValidRegistry()
        {
            bool isValid = false;
            try
            {
                RegistryEditor editor = new RegistryEditor();
                if (String.IsNullOrEmpty(editor.GetValue()))
                {
                    var registry = EncryptDecryptHelper.Encrypt(VenedorStaticValue.GetLicenseKey());
                    editor.SetValue(registry);
                    CreateLicenseFile(false);
                }
                else
                {
                    var license = EncryptDecryptHelper.Encrypt(VenedorStaticValue.License);
                    if (editor.GetValue().Equals(license))
                    {
                        VenedorStaticValue.IsLicense = true;
                        isValid = true;
                    }
                }
            }
            catch (Exception ex)
            {
                isValid = false;
                LogWriter.WriteLog(ex.Message);
            }
            return isValid;
        }
    }
}
