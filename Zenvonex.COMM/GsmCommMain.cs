/*
 * Drives a GSM modem over a serial port by writing AT commands and reading the answer byte by byte
 * until an OK or ERROR line. Open must run first, because it turns echo off and PDU mode on, which
 * Inbox and sending rely on. Every exchange runs under a lock on the port, so timer checks, inbox
 * reads and sends are serialised, and steps made of several commands hold the lock across all of
 * them.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Text;
using System.Threading;
using PDUConverter.Pdu;
using Zenvonex.Utility.Model;

namespace Zenvonex.COMM.ModemCommunication
{
    /// <summary>A GSM modem on a serial port, driven by AT commands in PDU mode.</summary>
    public class GsmCommMain
    {
        public delegate void MessageEventHandler(object sender, MessageEventArgs e);
        public delegate void MessageErrorEventHandler(object sender, MessageErrorEventArgs e);

        public event MessageReceivedEventHandler MessageReceived;
        public event MessageEventHandler MessageSendStarting;
        public event MessageEventHandler MessageSendComplete;
        public event MessageErrorEventHandler MessageSendFailed;
        public event LoglineAddedEventHandler LoglineAdded;
        public event EventHandler PhoneConnected;
        public event EventHandler PhoneDisconnected;

        SerialPort port;
        Timer connectionTimer;
        /// <summary>
        /// This holds the last reported state and starts false, so the first successful check
        /// raises PhoneConnected.
        /// </summary>
        bool connected;

        /// <summary>Milliseconds between connection checks after Open.</summary>
        public int ConnectionCheckDelay { get; set; }
        public string SIMNumber { get; set; }
        public string IMEIumber { get; private set; }
        public string PortName => port.PortName;

        public GsmCommMain(string portName, int baudRate, int timeout)
        {
            port = new SerialPort(portName, baudRate);
            port.ReadTimeout = timeout;
            port.WriteTimeout = timeout;
        }

        /// <summary>Opens the port, sets echo off and PDU mode, reads the IMEI and raises PhoneConnected.</summary>
        public void Open()
        {
            port.Open();
            Execute("AT");
            Execute("ATE0");
            // PDU mode makes listings come as hex and makes AT+CMGS take an octet length, as the
            // rest of the class expects.
            Execute("AT+CMGF=0");
            IMEIumber = GetModemInfo();
            // A value of zero or less means no periodic check, and the value must be set before
            // Open to take effect.
            if (ConnectionCheckDelay > 0)
            {
                // Timer callbacks run on pool threads, and the lock in Send keeps their AT from
                // interleaving with other commands.
                connectionTimer = new Timer(state => CheckConnection(), null, ConnectionCheckDelay, ConnectionCheckDelay);
            }
            CheckConnection();
        }

        public bool IsOpen()
        {
            return port.IsOpen;
        }

        public bool IsConnected()
        {
            try
            {
                // Any exception counts as not connected, whether it is a timeout, a closed port or
                // a non-OK answer thrown by Execute.
                return IsOpen() && Execute("AT") != null;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>Asks the modem whether it answers, raising PhoneConnected or PhoneDisconnected when that changed.</summary>
        public bool CheckConnection()
        {
            bool isConnected = IsConnected();
            if (isConnected != connected)
            {
                connected = isConnected;
                (isConnected ? PhoneConnected : PhoneDisconnected)?.Invoke(this, EventArgs.Empty);
            }
            return isConnected;
        }

        /// <summary>The modem's IMEI.</summary>
        public string GetModemInfo()
        {
            return Execute("AT+CGSN").FirstOrDefault();
        }

        /// <summary>Every message in the memory, with the vendor text taken out of each.</summary>
        public ShortMessageCollection Inbox(string memory, string vendor)
        {
            // The lock is held across both commands so no other command can change the selected
            // memory before the listing. Monitor locks are reentrant, so the nested lock in Send
            // does not block.
            lock (port)
            {
                Execute(string.Format("AT+CPMS=\"{0}\"", memory));
                // Stat 4 lists all messages. In PDU mode each comes as a "+CMGL: index,stat,..."
                // line followed by a line of PDU hex.
                List<string> lines = Execute("AT+CMGL=4");
                ShortMessageCollection messages = new ShortMessageCollection();
                // Stopping one line before the end guarantees that the PDU line following a header
                // exists.
                for (int i = 0; i + 1 < lines.Count; i++)
                {
                    if (lines[i].StartsWith("+CMGL:"))
                    {
                        // Dropping the "+CMGL:" prefix from "+CMGL: 3,1,,24" leaves the fields "
                        // 3", "1", "" and "24", which give index 3 and status 1.
                        string[] fields = lines[i].Substring(6).Split(',');
                        SingleMessage message = SmsDeliverPdu.Decode(lines[++i]);
                        message.Index = fields[0].Trim();
                        message.Status = Convert.ToInt32(fields[1]);
                        if (!string.IsNullOrEmpty(vendor))
                        {
                            message.Message = message.Message.Replace(vendor, "");
                        }
                        messages.Add(message);
                    }
                }
                return messages;
            }
        }

        public void DeleteMessage(int index, string memory)
        {
            lock (port)
            {
                Execute(string.Format("AT+CPMS=\"{0}\"", memory));
                Execute("AT+CMGD=" + index);
            }
        }

        public void SendMessages(SmsSubmitPdu[] pdus)
        {
            // Parts are sent one after another. SendMessage reports failures through events, so
            // one failed part does not stop the rest.
            foreach (SmsSubmitPdu pdu in pdus)
            {
                SendMessage(pdu, pdu.RefId);
            }
        }

        /// <summary>Sends one PDU, raising MessageSendStarting, then MessageSendComplete with the modem's reference, or MessageSendFailed with its final line.</summary>
        public void SendMessage(SmsSubmitPdu pdu, int refId)
        {
            pdu.RefId = refId;
            MessageSendStarting?.Invoke(this, new MessageEventArgs(pdu));
            try
            {
                int length;
                // length is the octet count after the service centre, which is what AT+CMGS
                // expects.
                List<string> lines = Transmit(pdu.ToHex(out length), length);
                string final = lines.Last();
                // A missing prompt also lands here, since Transmit then returns the modem's ERROR
                // answer as its final line.
                if (final != "OK")
                {
                    throw new Exception(final);
                }
                string reference = lines.FirstOrDefault(l => l.StartsWith("+CMGS:"));
                pdu.CarriarReference = reference == null ? 0 : Convert.ToInt32(reference.Substring(6).Trim());
                MessageSendComplete?.Invoke(this, new MessageEventArgs(pdu));
            }
            catch (Exception ex)
            {
                // Every exception, including timeouts, is reported here instead of being thrown to
                // the caller.
                MessageSendFailed?.Invoke(this, new MessageErrorEventArgs(pdu, ex));
            }
        }

        /// <summary>Sends a PDU made beforehand, in hex, of the given length.</summary>
        public void SendMessagePartTest(string pduHex, int length)
        {
            Transmit(pduHex, length);
        }

        List<string> Transmit(string pduHex, int length)
        {
            // The lock is held across the prompt and the PDU so nothing else is written between
            // them.
            lock (port)
            {
                List<string> lines = Send("AT+CMGS=" + length, true);
                // Without the "> " prompt the modem has refused the length, and its answer is
                // returned unchanged.
                if (lines.Last() != ">")
                {
                    return lines;
                }
                // Ctrl-Z ends the PDU, and Send writes it without a trailing carriage return.
                return Send(pduHex + "\u001A", false);
            }
        }

        /// <summary>Sends a command and gives back the lines of its answer, the final one last; throws unless it ends in OK.</summary>
        List<string> Execute(string command)
        {
            List<string> lines = Send(command, false);
            if (lines.Last() != "OK")
            {
                throw new InvalidOperationException(command + ": " + lines.Last());
            }
            lines.RemoveAt(lines.Count - 1);
            return lines;
        }

        List<string> Send(string command, bool isPrompt)
        {
            lock (port)
            {
                Log("Send", command);
                port.Write(command.EndsWith("\u001A") ? command : command + "\r");
                List<string> lines = new List<string>();
                StringBuilder line = new StringBuilder();
                while (true)
                {
                    // ReadByte blocks until a byte arrives or the read timeout passes. Each byte
                    // is taken as a single char.
                    char c = (char)port.ReadByte();
                    if (c != '\r' && c != '\n')
                    {
                        line.Append(c);
                        // The prompt has no line ending, so it is recognised on the partial line.
                        if (isPrompt && line.ToString() == "> ")
                        {
                            lines.Add(">");
                            return lines;
                        }
                        continue;
                    }
                    string text = line.ToString();
                    line.Clear();
                    if (text.Length == 0)
                    {
                        continue;
                    }
                    Log("Receive", text);
                    // Unsolicited new-message notices can arrive in the middle of any answer. They
                    // raise the event and are kept out of the result.
                    if (text.StartsWith("+CMTI:"))
                    {
                        MessageReceived?.Invoke(this, new MessageReceivedEventArgs());
                        continue;
                    }
                    lines.Add(text);
                    // Any line containing ERROR ends the answer, so +CMS ERROR and +CME ERROR
                    // lines end it too.
                    if (text == "OK" || text.Contains("ERROR"))
                    {
                        return lines;
                    }
                }
            }
        }

        void Log(string level, string text)
        {
            LoglineAdded?.Invoke(this, new LoglineAddedEventArgs(level, text));
        }
    }
}
