/*
 * Drives one GSM modem: it opens the port, hooks the modem's events, stores received SMS in the
 * database and sends pending database SMS as PDUs. The constructor opens the port through
 * CreateEvents. When the connect event fires, it stores DeviceIMEI and runs License.ValidRegistry;
 * ReadSMSProcessing and SendSMSProcessing do nothing until DeviceIMEI is set. Each outgoing PDU
 * carries its database ID as RefId, which the send-starting, complete and failed handlers use to
 * update the sent table; a RefId equal to VenedorStaticValue.VendorRef marks a vendor reply
 * instead. Outgoing text gets the Vendor footer appended and is split into multipart PDUs when it
 * exceeds one SMS.
 */
using Zenvonex.COMM;
using Zenvonex.COMM.ModemCommunication;
using Zenvonex.Utility;
using Zenvonex.Utility.Model;
using PDUConverter.Pdu;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Configuration;

namespace Zenvonex.SMS.Server
{
    public class ModemRouting
    {
        /// <summary>
        /// Set by DetectUnicodeSMS for the message being converted and read afterwards by
        /// ConvertToPDU and ConvertToMultiPartPDU; the value stays set until the next message is
        /// examined.
        /// </summary>
        public bool UNICODE = false;
        GsmCommMain modem;
        string SIMNumber;
        /// <summary>
        /// Becomes true only when the modem returned a non-empty IMEI in the constructor. The
        /// disconnect handler clears it and the connect handler does not set it again.
        /// </summary>
        public bool IsActive = false;
        public string IMEI { get; set; }
        Service.DataService dataService = new Service.DataService();
        /// <summary>
        /// Single-part SMS limits in characters: 70 for UCS2 text and 160 for GSM 7-bit text.
        /// </summary>
        int unicodeSmsLen = 70;
        int simpleSmsLen = 160;
        /// <summary>
        /// The constructor overwrites this with the "MemeoryLocation" app setting, which is null if
        /// that key is absent.
        /// </summary>
        string memoryLocation = "SM";
        /// <summary>
        /// Holds the result of the last License.ValidRegistry call made on connect.
        /// </summary>
        bool IsValidLic;
        /// <summary>
        /// Exceptions are caught and logged, so an instance can exist with a null modem or IsActive
        /// false. SIMNumber is assigned before CreateEvents, which copies it onto the modem.
        /// </summary>
        public ModemRouting(string portName, int baudRate,int timeout, string simNumber)
        {
            try
            {
                SIMNumber = simNumber;
                this.modem = new GsmCommMain(portName,baudRate,timeout);
                CreateEvents();
                this.IMEI = this.modem.IMEIumber;
                if (!string.IsNullOrEmpty(IMEI))
                {
                    this.IsActive = true;
                }
                this.modem.SIMNumber = simNumber;
                memoryLocation = ConfigurationManager.AppSettings["MemeoryLocation"];
            }
            catch (Exception ex)
            {
                LogWriter.WriteLog(ex.Message);
            }
        }

        void CreateEvents()
        {
            modem.ConnectionCheckDelay = 300000;
            modem.MessageReceived += new MessageReceivedEventHandler(MessageReceived);
            modem.MessageSendComplete += new GsmCommMain.MessageEventHandler(MessageSentComplete);
            modem.MessageSendFailed += new GsmCommMain.MessageErrorEventHandler(MessageSendFailed);
            modem.MessageSendStarting += new GsmCommMain.MessageEventHandler(MessageSendStarting);
            modem.LoglineAdded += new LoglineAddedEventHandler(LogWriterHandaling);
            modem.PhoneConnected += new System.EventHandler(this.ModemConnected);
            modem.PhoneDisconnected += new System.EventHandler(this.ModemDisConnected);
            modem.SIMNumber = SIMNumber;
            // The handlers are attached before Open is called, so any event raised while opening
            // is already handled.
            if (!modem.IsOpen())
            {
                modem.Open();
            }
            
        }
        void ModemDisConnected(object sender, System.EventArgs e)
        {
            this.IsActive = false;
        }
        /// <summary>
        /// DeviceIMEI enables read and send processing, and it appears in the Vendor footer and the
        /// license key.
        /// </summary>
        void ModemConnected(object sender, System.EventArgs e)
        {
            GsmCommMain sitePort = (GsmCommMain)sender;
            VenedorStaticValue.DeviceIMEI = sitePort.GetModemInfo();
            IsValidLic =  License.ValidRegistry();
        }
        void LogWriterHandaling(object sender, LoglineAddedEventArgs e)
        {
            LogWriter.WriteLog(string.Format("{0}\t{1}.", e.Level, e.Text));
        }
        void MessageSendStarting(object sender, MessageEventArgs e)
        {
            // Marks the row identified by RefId, the database ID set in SendSMSProcessing, as
            // Sending with one try. Vendor replies also pass through this update.
            SentSMS sms = new SentSMS();
            sms.ID = e.Pdu.RefId;
            sms.Status = (int)Service.SentStatus.Sending;
            sms.NoOfTry = 1;
            sms.MessageReference = e.Pdu.CarriarReference;
            this.dataService.UpdateSentTable(sms);
            if (VenedorStaticValue.VendorRef == e.Pdu.RefId)
            {
                LogWriter.WriteLog("SMS is Sending to vendor.");
            }
            
        }
        void MessageSendFailed(object sender, MessageErrorEventArgs e)
        {
            GsmCommMain sitePort = (GsmCommMain)sender;
            lock (sitePort)
            {
                // Only an exception whose message is exactly "ERROR" marks the row Failed; any
                // other failure leaves the status set by MessageSendStarting.
                if (e.Exception.Message == "ERROR")
                {
                    SentSMS sms = new SentSMS();
                    sms.ID = e.Pdu.RefId;
                    sms.Status = (int)Service.SentStatus.Failed;
                    sms.NoOfTry = 1;
                    this.dataService.UpdateSentTable(sms);
                    LogWriter.WriteLog(e.Exception.Message);
                }
                if (VenedorStaticValue.VendorRef == e.Pdu.RefId)
                {
                   LogWriter.WriteLog("SMS is Sending failed to vendor.");
                }
               
            }
            
        }
        
        void MessageSentComplete(object sender, MessageEventArgs e)
        {
            GsmCommMain sitePort = (GsmCommMain)sender;
            lock (sitePort)
            {
                // Vendor replies only set IsInfoSendToVendor and do not touch the table; every
                // other completed PDU marks its row Success with the carrier reference.
                if (VenedorStaticValue.VendorRef == e.Pdu.RefId)
                {
                    VenedorStaticValue.IsInfoSendToVendor = true;
                    if (!VenedorStaticValue.IsLicense)
                    {
                        LogWriter.WriteLog("Please contact your vendor for license.");
                    }
                }
                else
                {
                    SentSMS sms = new SentSMS();
                    sms.ID = e.Pdu.RefId;
                    sms.Status = (int)Service.SentStatus.Success;
                    sms.NoOfTry = 1;
                    sms.MessageReference = e.Pdu.CarriarReference;
                    this.dataService.UpdateSentTable(sms);
                }
            }
        }
        /// <summary>
        /// The body is empty; the inbox is read by polling in ReadSMSProcessing instead.
        /// </summary>
        void MessageReceived(object sender, MessageReceivedEventArgs e)
        {
        }
        public void ReadSMSProcessing()
        {
            // Does nothing until the connect handler has stored DeviceIMEI.
            if (string.IsNullOrEmpty(VenedorStaticValue.DeviceIMEI))
            {
            return;

            }
            ReadSMSProcessing(modem);
        }
        void ReadSMSProcessing(GsmCommMain activePort)
        {
            bool isError = false;
            bool isLicenseMessage = false;
            ShortMessageCollection msgsInSim = activePort.Inbox(memoryLocation,VenedorStaticValue.Vendor);
            // Each outer pass handles either the vendor messages or the ordinary ones, and the
            // loop repeats only when a license pass asks for a restart.
            while (true)
            {
                if (msgsInSim == null || msgsInSim.Count == 0)
                {
                    break;
                }

                List<ReturnValue> rvalueList;

                #region  Apply License

                // The vendor's messages go to License and are removed from msgsInSim, so they are
                // never stored as ordinary SMS.
                List<SingleMessage> LicenseMessVendor = msgsInSim.Where(l => l.Sender == VenedorStaticValue.VendorContact).ToList();
                new License().ApplyLicense(LicenseMessVendor, this, out rvalueList);
                msgsInSim.RemoveAll(l => l.Sender == VenedorStaticValue.VendorContact);

                #endregion

                // With vendor messages present, rvalueList holds License's acknowledgements.
                // Otherwise only complete (non-part) messages are saved here, and rvalueList holds
                // DataService's results.
                if (LicenseMessVendor.Any())
                {
                    isLicenseMessage = true;
                }
                else
                {
                    List<SingleMessage> listmessage = msgsInSim.Where(s => !s.IsPartMessage).ToList();
                    rvalueList = dataService.SaveReadSMS(listmessage, activePort.SIMNumber);
                    isLicenseMessage = false;
                }

                bool isRestart = false;
                // The inner loop makes two passes. The first deletes the messages listed in
                // rvalueList, then joins and saves the multipart messages. Setting isError makes
                // the second pass delete only those results and then exit.
                while (true)
                {
                    if (rvalueList.Count == msgsInSim.Count && msgsInSim.Count>0)
                    {
                        LogWriter.WriteLog(String.Format("Total {0} SMS received by {2}({1}) and stored to database.\t<<==", msgsInSim.Count, activePort.SIMNumber,activePort.PortName));
                    }
                    foreach (var rv in rvalueList)
                    {
                        if (!rv.isSuccess)
                        {
                            if (rv.rValue == "Error")
                            {
                                LogWriter.WriteLog("SMS Processing Stoped for throwing Exception. Error occured at ( " + rvalueList.Count.ToString() + " Out of  " + msgsInSim.Count.ToString() + ")");
                            }
                            LogWriter.WriteLog(rv.ErrorMessage);
                        }
                        // A non-empty index is deleted from modem memory at memoryLocation;
                        // Convert.ToInt32 throws if the index is not numeric.
                        if (rv.indexValue != "")
                        {
                            int indexVal = Convert.ToInt32(rv.indexValue);
                            activePort.DeleteMessage(indexVal, memoryLocation);
                        }

                        // For a license pass, the loop stops after the first ReturnValue and the
                        // outer loop restarts on msgsInSim, which no longer holds vendor messages.
                        // For example, with two vendor and three ordinary messages, the restart
                        // saves the three ordinary ones.
                        if (isLicenseMessage)
                        {
                            isRestart = true;
                            break;
                        }
                    }
                    if (isRestart || isError)
                    {
                        break;
                    }

                    List<SingleMessage> liPartMessage = msgsInSim.Where(s => s.IsPartMessage).ToList();
                    // Groups parts by sender and reference number, so parts from sender "A" with
                    // RefNumber 12 share the key "A:12".
                    List<IGrouping<string, SingleMessage>> liMsgByRef = liPartMessage.GroupBy(g => g.Sender + ":" + g.RefNumber).ToList();
                    List<SingleMessage> liJoinedMsg = new List<SingleMessage>();
                    if (liMsgByRef.Count > 0)
                    {
                        foreach (IGrouping<string, SingleMessage> grpMsg in liMsgByRef)
                        {
                            // Parts are joined in PartNo order. The other fields are overwritten
                            // by each part, so the joined message carries the Index, Date and
                            // PartNo of the last part. TotalPart is copied but not compared with
                            // the number of parts found.
                            var actMsg = grpMsg.OrderBy(o => o.PartNo);
                            SingleMessage sMsg = new SingleMessage();
                            foreach (var grp in actMsg)
                            {
                                sMsg.Index = grp.Index;
                                sMsg.PartNo = grp.PartNo;
                                sMsg.TotalPart = grp.TotalPart;
                                sMsg.Sender = grp.Sender;
                                sMsg.Status = grp.Status;
                                sMsg.RefNumber = grp.RefNumber;
                                sMsg.Date = grp.Date;
                                sMsg.IsPartMessage = grp.IsPartMessage;
                                sMsg.Message = sMsg.Message + grp.Message;
                            }
                            liJoinedMsg.Add(sMsg);
                        }
                    }
                    // Suppose parts at indexes 4, 5 and 6 are joined and saved with index "6". The
                    // next statement adds success entries for 4 and 5, so the second pass deletes
                    // all three.
                    rvalueList = dataService.SaveReadSMS(liJoinedMsg, activePort.SIMNumber);
                    List<string> savedIndexes = rvalueList.Where(rv => rv.indexValue != "").Select(rv => rv.indexValue).ToList();
                    rvalueList.AddRange(liPartMessage.Where(p => !savedIndexes.Contains(p.Index) && liJoinedMsg.Any(f => savedIndexes.Contains(f.Index) && f.RefNumber == p.RefNumber && f.Sender == p.Sender)).Select(p => new ReturnValue { indexValue = p.Index, isSuccess = true }).ToList());

                    // Marks the joined-message pass as the last one, so the inner loop exits after
                    // processing these results.
                    isError = true;
                }

                // The outer loop ends unless a license pass asked for a restart.
                if (!isRestart)
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Send SMS Processing
        /// </summary>
        public void SendSMSProcessing()
        {
            // Sending needs both a stored DeviceIMEI and a connected modem; otherwise the method
            // returns without reading the database.
            if (string.IsNullOrEmpty(VenedorStaticValue.DeviceIMEI))
            {
                return;

            }
            if (!modem.IsConnected())
            {
                return;
            }
            List<SentSMS> unsentSms = dataService.GetUnsentSms(modem.SIMNumber);
            if (unsentSms == null)
            {
                return;
            }

            if (unsentSms.Count > 0)
            {
                List<PDUConverter.Pdu.SmsSubmitPdu> pdu = new List<PDUConverter.Pdu.SmsSubmitPdu>();
                foreach (SentSMS smsItem in unsentSms)
                {
                    try
                    {
                        List<SmsSubmitPdu> list = ConvertToPDU(smsItem.MobileNumber, smsItem.SMSText);
                        if (list != null)
                        {
                            foreach (SmsSubmitPdu p in list)
                            {
                                // Every part of one message carries the same database ID, so each
                                // part's send events update the same row.
                                p.RefId = smsItem.ID;
                                pdu.Add(p);
                            }
                        }
                    }
                    catch(Exception ex)
                    {
                        // A conversion failure is logged, and that message adds no PDUs to the
                        // batch.
                        LogWriter.WriteLog(ex.Message);
                    }
                    
                }
                if (pdu.Count > 0)
                {
                    // All PDUs gathered in this call go to the modem in a single SendMessages
                    // call.
                    modem.SendMessages(pdu.ToArray());
                }
            }
        }
        /// <summary>
        /// Convert to PDU
        /// </summary>
        private List<PDUConverter.Pdu.SmsSubmitPdu> ConvertToPDU(string Mobile, string Message)
        {
            List<PDUConverter.Pdu.SmsSubmitPdu> liPDU = new List<SmsSubmitPdu>();
            // Whitespace-only text returns null rather than an empty list; this also keeps
            // DetectUnicodeSMS from seeing an empty string.
            if (Message.Trim().Length == 0)
            {
                return null;
            }
            try
            {
                DetectUnicodeSMS(Message);
                // The length counts the Vendor footer that is appended below. For example, with a
                // 120-character footer, a 50-character GSM text gives 170, which is over 160 and
                // so goes multipart.
                int msgLen = Message.Length+VenedorStaticValue.VendorLength;
                if (UNICODE)
                {
                    // 0x08 is the GSM data coding scheme for UCS2 text.
                    byte dataCodingScheme = 0x08;
                    if (msgLen > unicodeSmsLen)
                    {

                        // 67 and 153 are the 70 and 160 limits minus the room a concatenation
                        // header takes. For example, 150 UCS2 characters in total split into
                        // ceil(150/67) = 3 parts.
                        int _length = 67;
                        Message = Message +VenedorStaticValue.Vendor;
                        var sList = ConvertToMultiPartPDU(Mobile, Message, _length, dataCodingScheme);
                        liPDU.AddRange(sList);
                    }
                    else
                    {
                        Message = Message + VenedorStaticValue.Vendor;
                        PDUConverter.Pdu.SmsSubmitPdu d = new PDUConverter.Pdu.SmsSubmitPdu(Message, Mobile, "", dataCodingScheme);
                        liPDU.Add(d);
                    }
                }
                else
                {

                    if (msgLen > simpleSmsLen)
                    {
                        int _length = 153;
                        Message = Message +VenedorStaticValue.Vendor;
                        // The 00 is ignored, because ConvertToMultiPartPDU picks the constructor
                        // without a coding scheme when UNICODE is false.
                        var sList = ConvertToMultiPartPDU(Mobile, Message, _length, 00);
                        liPDU.AddRange(sList);
                    }
                    else
                    {
                        Message = Message +VenedorStaticValue.Vendor;
                        PDUConverter.Pdu.SmsSubmitPdu d = new PDUConverter.Pdu.SmsSubmitPdu(Message, Mobile, "");
                        liPDU.Add(d);
                    }
                }
            }
            catch (Exception ex)
            {
                // The list is returned as it stands, which can be empty when the exception came
                // before any PDU was added.
                LogWriter.WriteLog(ex.Message);
            }
            return liPDU;
        }
        /// <summary>
        /// Valid Mobile No
        /// </summary>
        void ValidMobileNo(ref string Mobile)
        {
            // Numbers starting "88" get a leading "+", numbers already starting "+88" are kept,
            // and any other number gets "+88" prepended; for example "01X" becomes "+8801X". Null
            // or empty input is left as is.
            if (!string.IsNullOrEmpty(Mobile))
            {
                if (Mobile.StartsWith("88"))
                {
                    Mobile = "+" + Mobile;
                    return;
                }
                if (!Mobile.StartsWith("+88"))
                {
                    Mobile = "+88" + Mobile;
                }
            }
        }

        /// <summary>
        /// Convert To PDU _With MultiPart SMS
        /// </summary>
        private List<PDUConverter.Pdu.SmsSubmitPdu> ConvertToPDU_WithMultiPartSMS(string mobile, string message)
        {
            // Builds three parts from fixed text as parts 1 to 3 of 3 with reference 0. Only the
            // mobile argument is used.
            List<SmsSubmitPdu> liPDU = new List<SmsSubmitPdu>();
            {
                string smsMsg = "Lorem ipsum dolor sit amet, consectetur adipisicing elit, sed do eiusmod tempor incididunt ut labore et dolore magna aliqua.Ut enim ad minim veniam, quis";
                SmsPartSubmitPdu pdu = new SmsPartSubmitPdu(smsMsg, mobile, "");
                pdu.UserDataHeaderPresent = true;
                pdu.SendUserDataHeader.IsUDL = true;
                pdu.SendUserDataHeader.PartNo = 1;
                pdu.SendUserDataHeader.TotalPart = 3;
                pdu.SendUserDataHeader.RefNumber = 0;
                liPDU.Add(pdu);
            }
            {
                string smsMsg = " nostrud exercitation ullamco laboris nisi ut aliquip ex ea commodo consequat.Duis aute irure dolor in reprehenderit in voluptate velit esse cillum dolor";
                SmsPartSubmitPdu pdu = new SmsPartSubmitPdu(smsMsg, mobile, "");
                pdu.UserDataHeaderPresent = true;
                pdu.SendUserDataHeader.IsUDL = true;
                pdu.SendUserDataHeader.PartNo = 2;
                pdu.SendUserDataHeader.TotalPart = 3;
                pdu.SendUserDataHeader.RefNumber = 0;
                liPDU.Add(pdu);
            }

            {
                string smsMsg = "e eu fugiat nulla pariatur.Excepteur sint occaecat cupidatat non proident, sunt in culpa qui officia deserunt mollit anim id est laborum.";
                SmsPartSubmitPdu pdu = new SmsPartSubmitPdu(smsMsg, mobile, "");
                pdu.UserDataHeaderPresent = true;
                pdu.SendUserDataHeader.IsUDL = true;
                pdu.SendUserDataHeader.PartNo = 3;
                pdu.SendUserDataHeader.TotalPart = 3;
                pdu.SendUserDataHeader.RefNumber = 0;
                liPDU.Add(pdu);
            }
            return liPDU;
        }
        /// <summary>
        /// Convert To Multi Part PDU
        /// </summary>
        private List<PDUConverter.Pdu.SmsSubmitPdu> ConvertToMultiPartPDU(string mobile, string message, int length, byte dataCodingScheme)
        {
            List<SmsSubmitPdu> liPDU = new List<SmsSubmitPdu>();
            // For example, a 320-character text with length 153 gives ceil(320/153) = 3 parts of
            // 153, 153 and 14 characters.
            int TotalPart = (int)Math.Ceiling((double)message.Length / length);
            // All parts share this reference number, cast to a byte, together with the part number
            // and total, so the receiver can reassemble them.
            var refNo = Helper.RandomNumber(0, 225);
            for (int i = 0; i < TotalPart; i++)
            {
                string smsMsg = StringSlice(ref message, length);
                SmsPartSubmitPdu pdu = UNICODE ? new SmsPartSubmitPdu(smsMsg, mobile, "", dataCodingScheme): new SmsPartSubmitPdu(smsMsg, mobile, "");
                pdu.UserDataHeaderPresent = true;
                pdu.SendUserDataHeader.IsUDL = true;
                pdu.SendUserDataHeader.PartNo = (byte)(i + 1);
                pdu.SendUserDataHeader.TotalPart = (byte)TotalPart;
                pdu.SendUserDataHeader.RefNumber = (byte)refNo;
                liPDU.Add(pdu);
            }
            return liPDU;
        }
        /// <summary>
        /// Cuts the first length characters off message, which is passed by ref, and returns them.
        /// When fewer characters remain, it takes all of them.
        /// </summary>
        private string StringSlice(ref string message, int length)
        {
            if (message.Length < length)
            {
                length = message.Length;
            }
            string messageSlice = message.Substring(0, length);
            message = message.Remove(0, length);
            return messageSlice;
        }
        /// <summary>
        /// Unicode SMS detect
        /// </summary>

        void DetectUnicodeSMS(string input)
        {
            // Any character with a code above 127 switches the message to UCS2. Max throws on an
            // empty string, which ConvertToPDU's earlier check rules out.
            char[] smsChar = input.ToCharArray();
            List<int> liIntVal = new List<int>();
            foreach (char _c in smsChar)
            {
                int intVal = Convert.ToInt32(_c);
                liIntVal.Add(intVal);
            }
            this.UNICODE = liIntVal.Max() > 127;
        }

        /// <summary>
        /// Reopens the port only if it is closed.
        /// </summary>
        internal void InitialOperator()
        {
            if (!modem.IsOpen())
            {
                modem.Open();
            }
        }

        public bool CheckConnection()
        {
            return this.modem.CheckConnection();
        }

        public void InitiatSMS_SentToVendor(string message,string vendorMobile)
        {
            // Only the first PDU of the converted reply is sent, using VendorRef as its reference
            // so the send handlers recognise it.
            var pdu = ConvertToPDU(vendorMobile, message).FirstOrDefault();
            if (pdu != null)
            {
                modem.SendMessage(pdu, VenedorStaticValue.VendorRef);
            }
        }

        internal string GetModemInfo()
        {
            return modem.GetModemInfo();
        }

        internal void PartSMSSendTest()
        {
            // Sends three fixed hex PDU strings through SendMessagePartTest, each with its own
            // length value, and does nothing if the modem is not connected.
            if (!modem.IsConnected())
            {
                return;
            }
            else
            {
                List<SmsPartSubmitPdu> liMsg = new List<SmsPartSubmitPdu>();
                SmsPartSubmitPdu tpdu = new SmsPartSubmitPdu()
                {


                    smsText = "0041000B911067040166F60000A0050003000301986F79B90D4AC3E7F53688FC66BFE5A0799A0E0AB7CB741668FC76CFCB637A995E9783C2E4343C3D4F8FD3EE33A8CC4ED359A079990C22BF41E5747DDE7E9341F4721BFE9683D2EE719A9C26D7DD74509D0E6287C56F791954A683C86FF65B5E06B5C36777181466A7E3F5B0AB4A0795DDE936284C06B5D3EE741B642FBBD3E1360B14AFA7E7",
                    actualLen = 153
                };
                liMsg.Add(tpdu);


                SmsPartSubmitPdu tpdu2 = new SmsPartSubmitPdu()
                {

                    smsText = "0041010B911067040166F60000A005000300030240EEF79C2EAF9341657C593E4ED3C3F4F4DB0DAAB3D9E1F6F80D6287C56F797A0E72A7E769509D0E0AB3D3F17A1A0E2AE341E53068FC6EB7DFE43768FC76CFCBF17A98EE22D6D37350B84E2F83D2F2BABC0C22BFD96F3928ED06C9CB7079195D7693CBF2341D947683EC6F761D4E0FD3CB207B999DA683CAF37919344EB3D9F53688FC66BFE5",
                    actualLen = 153
                };
                liMsg.Add(tpdu2);


                SmsPartSubmitPdu tpdu3 = new SmsPartSubmitPdu()
                {

                    smsText = "0041020B911067040166F6000090050003000303CAA0721D64AE9FD3613AC85D67B3C32078589E0ED3EB7257113F2EC3E9E5BA1C344FBBE9A0F7781C2E8FC374D0B80E4F93C3F4301DE47EBB4170F93B4D2EBBE92CD0BCEEA683D26ED0B8CE868741F17A1AF4369BD3E37418442ECFCBF2BA9B0E6ABFD9EC341D1476A7DBA03419549ED341ECB0F82DAFB75D",
                    actualLen = 139
                };
                liMsg.Add(tpdu3);
                foreach (SmsPartSubmitPdu t in liMsg)
                {
                    modem.SendMessagePartTest(t.smsText, t.actualLen);
                }
            }
        }
    }
}
