using System;
using System.Collections.Generic;
using System.Text;

namespace PDUConverter.Pdu
{
    /// <summary>A GSM 03.40 SMS-SUBMIT without validity period, in the default alphabet or, with data coding scheme 0x08, in UCS2.</summary>
    public class SmsSubmitPdu
    {
        string text;
        string destination;
        string smsc;
        byte dataCodingScheme;

        /// <summary>The row this message is sent for.</summary>
        public int RefId { get; set; }
        /// <summary>The message reference the modem answered with.</summary>
        public int CarriarReference { get; set; }

        public SmsSubmitPdu()
        {
        }

        public SmsSubmitPdu(string text, string destination, string smsc, byte dataCodingScheme = 0)
        {
            this.text = text;
            this.destination = destination;
            this.smsc = smsc;
            this.dataCodingScheme = dataCodingScheme;
        }

        protected virtual byte[] Header()
        {
            return new byte[0];
        }

        /// <summary>The PDU in hex, service centre first; length counts the octets after the service centre, as AT+CMGS takes it.</summary>
        public string ToHex(out int length)
        {
            byte[] header = Header();
            List<byte> pdu = new List<byte>(Address(smsc, true));
            int smscLength = pdu.Count;
            pdu.Add((byte)(header.Length > 0 ? 0x41 : 0x01));
            pdu.Add(0);
            pdu.AddRange(Address(destination, false));
            pdu.Add(0);
            pdu.Add(dataCodingScheme);
            int udl;
            byte[] userData;
            if ((dataCodingScheme & 0x0C) == 0x08)
            {
                byte[] body = Encoding.BigEndianUnicode.GetBytes(text);
                userData = new byte[header.Length + body.Length];
                header.CopyTo(userData, 0);
                body.CopyTo(userData, header.Length);
                udl = userData.Length;
            }
            else
            {
                userData = GsmAlphabet.Pack(header, GsmAlphabet.ToSeptets(text), out udl);
            }
            pdu.Add((byte)udl);
            pdu.AddRange(userData);
            length = pdu.Count - smscLength;
            return BitConverter.ToString(pdu.ToArray()).Replace("-", "");
        }

        /// <summary>An address in semi-octets, international (0x91) when it starts with '+'; a service centre's length counts octets, a destination's digits.</summary>
        static byte[] Address(string number, bool isSmsc)
        {
            string digits = (number ?? "").TrimStart('+');
            if (isSmsc && digits.Length == 0)
            {
                return new byte[] { 0 };
            }
            List<byte> address = new List<byte>();
            address.Add((byte)(isSmsc ? 1 + (digits.Length + 1) / 2 : digits.Length));
            address.Add((byte)(number.StartsWith("+") ? 0x91 : 0x81));
            string padded = digits.Length % 2 == 0 ? digits : digits + "F";
            for (int i = 0; i < padded.Length; i += 2)
            {
                address.Add(Convert.ToByte(padded.Substring(i + 1, 1) + padded.Substring(i, 1), 16));
            }
            return address.ToArray();
        }
    }

    /// <summary>One part of a multi-part message; smsText and actualLen carry a PDU made beforehand, in hex, and its length.</summary>
    public class SmsPartSubmitPdu : SmsSubmitPdu
    {
        public bool UserDataHeaderPresent { get; set; }
        public UserDataHeader SendUserDataHeader { get; } = new UserDataHeader();
        public string smsText { get; set; }
        public int actualLen { get; set; }

        public SmsPartSubmitPdu()
        {
        }

        public SmsPartSubmitPdu(string text, string destination, string smsc, byte dataCodingScheme = 0)
            : base(text, destination, smsc, dataCodingScheme)
        {
        }

        protected override byte[] Header()
        {
            return UserDataHeaderPresent ? SendUserDataHeader.ToBytes() : base.Header();
        }
    }

    /// <summary>The concatenation header of a part: 8-bit reference, total parts, part number.</summary>
    public class UserDataHeader
    {
        public bool IsUDL { get; set; }
        public byte PartNo { get; set; }
        public byte TotalPart { get; set; }
        public byte RefNumber { get; set; }

        internal byte[] ToBytes()
        {
            return new byte[] { 5, 0, 3, RefNumber, TotalPart, PartNo };
        }
    }
}
