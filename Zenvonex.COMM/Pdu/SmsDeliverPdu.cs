/*
 * Decodes the PDU hex of one listed message into a SingleMessage: sender, time stamp,
 * concatenation fields and body. It walks the octets with a running offset p, so each field's
 * position depends on the lengths read before it.
 */
using System;
using System.Linq;
using System.Text;
using Zenvonex.Utility.Model;

namespace PDUConverter.Pdu
{
    /// <summary>Reads a GSM 03.40 SMS-DELIVER, as a modem lists it in PDU mode.</summary>
    internal static class SmsDeliverPdu
    {
        internal static SingleMessage Decode(string hex)
        {
            byte[] pdu = Enumerable.Range(0, hex.Length / 2).Select(i => Convert.ToByte(hex.Substring(i * 2, 2), 16)).ToArray();
            SingleMessage message = new SingleMessage();
            // Skips the service-centre address, whose first octet is its own length.
            int p = pdu[0] + 1;
            byte firstOctet = pdu[p++];
            int digits = pdu[p++];
            byte type = pdu[p++];
            int addressLength = (digits + 1) / 2;
            if ((type & 0x70) == 0x50)
            {
                // For an alphanumeric sender, 14 semi-octets hold 56 bits, which 14 * 4 / 7 turns
                // into 8 septets.
                message.Sender = GsmAlphabet.FromSeptets(GsmAlphabet.Unpack(pdu, p, digits * 4 / 7, 0));
            }
            else
            {
                message.Sender = (type == 0x91 ? "+" : "") + SemiOctets(pdu, p, addressLength).TrimEnd('F');
            }
            p += addressLength + 1;
            byte dataCodingScheme = pdu[p++];
            string stamp = SemiOctets(pdu, p, 6);
            message.Date = string.Format("20{0}-{1}-{2} {3}:{4}:{5}", stamp.Substring(0, 2), stamp.Substring(2, 2), stamp.Substring(4, 2), stamp.Substring(6, 2), stamp.Substring(8, 2), stamp.Substring(10, 2));
            // Seven octets are skipped: six date and time fields plus the time zone, which is not
            // read.
            p += 7;
            int udl = pdu[p++];
            // When the header flag is set, the header length includes its own length octet.
            int headerLength = (firstOctet & 0x40) != 0 ? pdu[p] + 1 : 0;
            // Each element is identifier, length and data, so the step is the data length plus 2.
            for (int i = p + 1; i < p + headerLength; i += pdu[i + 1] + 2)
            {
                if (pdu[i] == 0x00 || pdu[i] == 0x08)
                {
                    // Points at the last three data octets: the reference (its low octet in the
                    // 16-bit form), the total and the part number.
                    int at = i + 2 + pdu[i + 1] - 3;
                    message.IsPartMessage = true;
                    message.RefNumber = pdu[i] == 0x00 ? pdu[at] : pdu[at - 1] << 8 | pdu[at];
                    message.TotalPart = pdu[at + 1];
                    message.PartNo = pdu[at + 2];
                }
            }
            if ((dataCodingScheme & 0x0C) == 0x08)
            {
                message.Message = Encoding.BigEndianUnicode.GetString(pdu, p + headerLength, udl - headerLength);
            }
            else
            {
                message.Message = GsmAlphabet.FromSeptets(GsmAlphabet.Unpack(pdu, p, udl, headerLength));
            }
            return message;
        }

        static string SemiOctets(byte[] pdu, int start, int count)
        {
            StringBuilder text = new StringBuilder();
            for (int i = start; i < start + count; i++)
            {
                text.Append(pdu[i].ToString("X2").Reverse().ToArray());
            }
            return text.ToString();
        }
    }
}
