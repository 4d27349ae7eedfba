// Stand-in for a GSM modem (a device): run by socat on the far end of a pty, it answers on standard input and
// output the AT commands the gateway sends in PDU mode. The SIM's messages are the PDU hex lines of a file (line n
// is index n, a deleted message leaves its line empty, a tester appends lines); every PDU it is asked to send is
// appended to an outbox file and answered with a rising message reference.
//   socat pty,link=/tmp/zenvonex-modem,raw,echo=0 EXEC:"mono ModemStandIn.exe <IMEI> <sim file> <outbox file>"
using System;
using System.IO;
using System.Linq;
using System.Text;

namespace ModemStandIn
{
    public class Program
    {
        static Stream input = Console.OpenStandardInput();
        static Stream output = Console.OpenStandardOutput();
        static string imei, simFile, outboxFile;
        static bool echo = true;
        static int reference;
        static int announced;

        public static void Main(string[] args)
        {
            imei = args[0];
            simFile = args[1];
            outboxFile = args[2];
            announced = Sim().Length;
            string command;
            while ((command = ReadUntil('\r')) != null)
            {
                command = command.Trim();
                if (command.Length == 0)
                {
                    continue;
                }
                if (echo)
                {
                    Write(command + "\r");
                }
                string[] sim = Sim();
                Announce(sim);
                Write(Answer(command.ToUpperInvariant(), sim));
            }
        }

        static string Answer(string command, string[] sim)
        {
            if (command == "AT" || command == "AT+CMGF=0" || command.StartsWith("AT+CPMS="))
            {
                int used = sim.Count(l => l.Length > 0);
                return command.StartsWith("AT+CPMS=") ? string.Format("\r\n+CPMS: {0},30,{0},30,{0},30\r\n\r\nOK\r\n", used) : "\r\nOK\r\n";
            }
            if (command == "ATE0" || command == "ATE1")
            {
                echo = command == "ATE1";
                return "\r\nOK\r\n";
            }
            if (command == "AT+CGSN")
            {
                return "\r\n" + imei + "\r\n\r\nOK\r\n";
            }
            if (command.StartsWith("AT+CMGL="))
            {
                StringBuilder list = new StringBuilder();
                for (int i = 0; i < sim.Length; i++)
                {
                    if (sim[i].Length > 0)
                    {
                        list.AppendFormat("\r\n+CMGL: {0},1,,{1}\r\n{2}", i + 1, sim[i].Length / 2 - 1 - Convert.ToInt32(sim[i].Substring(0, 2), 16), sim[i]);
                    }
                }
                return list + "\r\n\r\nOK\r\n";
            }
            if (command.StartsWith("AT+CMGD="))
            {
                int index = Convert.ToInt32(command.Substring(8).Split(',')[0]);
                if (index < 1 || index > sim.Length)
                {
                    return "\r\nERROR\r\n";
                }
                sim[index - 1] = "";
                File.WriteAllLines(simFile, sim);
                return "\r\nOK\r\n";
            }
            if (command.StartsWith("AT+CMGS="))
            {
                Write("\r\n> ");
                string pdu = ReadUntil('\u001A');
                return IsValid(pdu, Convert.ToInt32(command.Substring(8))) ? Sent(pdu) : "\r\nERROR\r\n";
            }
            return "\r\nERROR\r\n";
        }

        /// <summary>A PDU in hex whose length after the service centre is the announced one and whose destination has at most 20 digits.</summary>
        static bool IsValid(string pdu, int length)
        {
            try
            {
                byte[] octets = Enumerable.Range(0, pdu.Length / 2).Select(i => Convert.ToByte(pdu.Substring(i * 2, 2), 16)).ToArray();
                return pdu.Length % 2 == 0 && octets.Length - 1 - octets[0] == length && octets[octets[0] + 3] <= 20;
            }
            catch (Exception)
            {
                return false;
            }
        }

        static string Sent(string pdu)
        {
            File.AppendAllText(outboxFile, pdu + "\n");
            reference = (reference + 1) % 256;
            return string.Format("\r\n+CMGS: {0}\r\n\r\nOK\r\n", reference);
        }

        /// <summary>Tells of messages added to the SIM file since it last looked (+CMTI).</summary>
        static void Announce(string[] sim)
        {
            for (; announced < sim.Length; announced++)
            {
                Write(string.Format("\r\n+CMTI: \"SM\",{0}\r\n", announced + 1));
            }
        }

        static string[] Sim()
        {
            return File.Exists(simFile) ? File.ReadAllLines(simFile).Select(l => l.Trim()).ToArray() : new string[0];
        }

        static string ReadUntil(char end)
        {
            StringBuilder text = new StringBuilder();
            int b;
            while ((b = input.ReadByte()) >= 0)
            {
                if (b == end)
                {
                    return text.ToString();
                }
                if (b != '\n')
                {
                    text.Append((char)b);
                }
            }
            return null;
        }

        static void Write(string text)
        {
            byte[] bytes = Encoding.ASCII.GetBytes(text);
            output.Write(bytes, 0, bytes.Length);
            output.Flush();
        }
    }
}
