/*
 * Data model for one row of the SMSSent table, read by DataService.GetUnsentSms and written back
 * by UpdateSentTable, alongside two event-handler delegates for send results.
 */
using System;

namespace Zenvonex.SMS.Server
{
    public class SentSMS
    {
        public int ID { get; set; }
        public string SMSText { get; set; }
        public string MobileNumber { get; set; }
        public DateTime RequestDateTime { get; set; }
        /// <summary>
        /// Stored as an int; GetUnsentSms selects only rows where this is 0, which SentStatus names
        /// Unsent.
        /// </summary>
        public int Status { get; set; }
        public long ReplyFor { get; set; }
        public string SimNumber { get; set; }
        public int NoOfTry { get; set; }
        public int MessageReference { get; set; }
    }

    public delegate void MessageSendErrorEventHandler(object sender, MessageSendErrorEventArgs e);
    public delegate void MessageSendEventHandler(object sender, MessageSendEventArgs e);
    
}
