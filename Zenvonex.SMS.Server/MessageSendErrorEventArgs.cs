using System;

namespace Zenvonex.SMS.Server
{ /// <summary>An implemenation of MessageSendEventArgs that also holds the exception that occurred.</summary>
    /// <summary>
    /// Raised when sending fails, carrying the exception alongside the message, destination and
    /// user name.
    /// </summary>
    public class MessageSendErrorEventArgs : MessageSendEventArgs
    {
        private Exception exception;

        /// <summary>
        /// The base sets UserName to an empty string here.
        /// </summary>
        public MessageSendErrorEventArgs(string message, string destination, Exception exception)
            : base(message, destination)
        {
            this.exception = exception;
        }

        public MessageSendErrorEventArgs(string message, string destination, Exception exception, string userName)
            : base(message, destination, userName)
        {
            this.exception = exception;
        }

        /// <summary>The exception that occurred while sending the message.</summary>
        public Exception Exception
        {
            get
            {
                return this.exception;
            }
        }
    }
}
