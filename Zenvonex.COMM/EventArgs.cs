/*
 * Event payloads and handler delegates for the modem class. Send events carry the SmsSubmitPdu
 * being sent, failures add the exception, and log events carry a level and text. The +CMTI event
 * carries no data, so a handler must read the inbox itself.
 */
using System;
using System.Collections.Generic;
using PDUConverter.Pdu;
using Zenvonex.Utility.Model;

namespace Zenvonex.COMM
{
    public class ShortMessageCollection : List<SingleMessage>
    {
    }
}

namespace Zenvonex.COMM.ModemCommunication
{
    public delegate void MessageReceivedEventHandler(object sender, MessageReceivedEventArgs e);
    public delegate void LoglineAddedEventHandler(object sender, LoglineAddedEventArgs e);

    public class MessageEventArgs : EventArgs
    {
        /// <summary>
        /// This is the same object the sender works on, so values it sets before raising an event,
        /// such as CarriarReference, are visible to handlers.
        /// </summary>
        public SmsSubmitPdu Pdu { get; }

        public MessageEventArgs(SmsSubmitPdu pdu)
        {
            Pdu = pdu;
        }
    }

    public class MessageErrorEventArgs : MessageEventArgs
    {
        /// <summary>What went wrong; for an answer of the modem, its final line.</summary>
        public Exception Exception { get; }

        public MessageErrorEventArgs(SmsSubmitPdu pdu, Exception exception)
            : base(pdu)
        {
            Exception = exception;
        }
    }

    /// <summary>The modem announced a new message (+CMTI).</summary>
    public class MessageReceivedEventArgs : EventArgs
    {
    }

    public class LoglineAddedEventArgs : EventArgs
    {
        public string Level { get; }
        public string Text { get; }

        public LoglineAddedEventArgs(string level, string text)
        {
            Level = level;
            Text = text;
        }
    }
}
