/*
 * Holds the fields of one received SMS, including the part number, total parts and part reference
 * used for multipart messages.
 */
using System;

namespace Zenvonex.SMS.Server
{
    public class SMSRecieved
    {
        public int ID { get; set; }
        public int SMSIndex { get; set; }
        public string SMSText { get; set; }
        public string FromMobileNumber { get; set; }
        public DateTime RecievedDate { get; set; }
        public int Status { get; set; }
        public string SimNumber { get; set; }
        public int PartNo { get; set; }
        public int PartMsgReference { get; set; }
        public int TotalPart { get; set; }
    }
}
