/*
 * Converts text to and from GSM 7-bit septets and packs them into user-data octets. A character is
 * looked up first in the basic table, and one found only in the extension table becomes the escape
 * 0x1B followed by its code. Pack and Unpack agree on the header fill bits through SeptetStart.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace PDUConverter.Pdu
{
    /// <summary>The GSM 03.38 default alphabet and its extension table, and 7-bit packing of user data.</summary>
    internal static class GsmAlphabet
    {
        const string Basic = "@£$¥èéùìòÇ\nØø\rÅåΔ_ΦΓΛΩΠΨΣΘΞ\u001BÆæßÉ !\"#¤%&'()*+,-./0123456789:;<=>?¡ABCDEFGHIJKLMNOPQRSTUVWXYZÄÖÑÜ§¿abcdefghijklmnopqrstuvwxyzäöñüà";
        const string Extension = "\f^{}\\[~]|€";
        /// <summary>
        /// Each entry belongs to the Extension character at the same position.
        /// </summary>
        static readonly byte[] ExtensionCodes = { 0x0A, 0x14, 0x28, 0x29, 0x2F, 0x3C, 0x3D, 0x3E, 0x40, 0x65 };

        internal static List<byte> ToSeptets(string text)
        {
            List<byte> septets = new List<byte>();
            foreach (char c in text)
            {
                int basic = Basic.IndexOf(c);
                int extension = Extension.IndexOf(c);
                if (basic < 0 && extension >= 0)
                {
                    septets.Add(0x1B);
                    septets.Add(ExtensionCodes[extension]);
                }
                else
                {
                    // A character in neither table is sent as the value of '?'.
                    septets.Add((byte)(basic < 0 ? '?' : basic));
                }
            }
            return septets;
        }

        internal static string FromSeptets(List<byte> septets)
        {
            StringBuilder text = new StringBuilder();
            for (int i = 0; i < septets.Count; i++)
            {
                // An escape that is the last septet falls through to the basic table.
                if (septets[i] == 0x1B && i + 1 < septets.Count)
                {
                    int extension = Array.IndexOf(ExtensionCodes, septets[++i]);
                    text.Append(extension < 0 ? ' ' : Extension[extension]);
                }
                else
                {
                    text.Append(Basic[septets[i]]);
                }
            }
            return text.ToString();
        }

        /// <summary>The header octets, fill bits up to a septet boundary, then the septets; udl counts septets.</summary>
        internal static byte[] Pack(byte[] header, List<byte> septets, out int udl)
        {
            int start = SeptetStart(header.Length);
            byte[] userData = new byte[(start + septets.Count * 7 + 7) / 8];
            header.CopyTo(userData, 0);
            for (int i = 0; i < septets.Count; i++)
            {
                int bit = start + i * 7;
                // A septet starting at bit 5, shifted left by 5, can exceed 0xFF. Its high part
                // then goes into the next octet.
                int value = septets[i] << (bit % 8);
                userData[bit / 8] |= (byte)value;
                if (value > 0xFF)
                {
                    userData[bit / 8 + 1] |= (byte)(value >> 8);
                }
            }
            // udl counts the fill as septets too, so the header and its fill count as start / 7.
            udl = start / 7 + septets.Count;
            return userData;
        }

        /// <summary>The septets of packed user data that follow a header of headerLength octets.</summary>
        internal static List<byte> Unpack(byte[] userData, int offset, int udl, int headerLength)
        {
            List<byte> septets = new List<byte>();
            for (int i = SeptetStart(headerLength) / 7; i < udl; i++)
            {
                int at = offset + i * 7 / 8;
                // Two octets are read as a little-endian word so that a septet crossing an octet
                // boundary is read whole.
                int word = userData[at] | (at + 1 < userData.Length ? userData[at + 1] << 8 : 0);
                septets.Add((byte)((word >> (i * 7 % 8)) & 0x7F));
            }
            return septets;
        }

        static int SeptetStart(int headerLength)
        {
            // Rounds the header's bits up to a multiple of 7: 6 octets give 49 bits, and 0 octets
            // give 0.
            return (headerLength * 8 + 6) / 7 * 7;
        }
    }
}
