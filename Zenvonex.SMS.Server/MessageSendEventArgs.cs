using System;

namespace Zenvonex.SMS.Server
{ /// <summary>An implemenation of EventArgs that holds a Destination and a Message.</summary>
    /// <summary>
    /// Values are set only by the constructors and exposed read-only, so handlers cannot change
    /// them.
    /// </summary>
    public class MessageSendEventArgs : System.EventArgs
    {
        private string destination;
        private string message;
        private string userName;

        /// <summary>
        /// UserName becomes an empty string rather than null when no user name is given.
        /// </summary>
        public MessageSendEventArgs(string message, string destination)
        {
            this.message = message;
            this.destination = destination;
            this.userName = string.Empty;
        }

        /// <summary>Create a new instance of MessageSendEventArgs.</summary>
        /// <param name="message">The message that is / was sent.</param>
        /// <param name="destination">The destination of the message.</param>
        public MessageSendEventArgs(string message, string destination, string userName)
        {
            this.message = message;
            this.destination = destination;
            // Stored as given, so UserName can be null through this constructor.
            this.userName = userName;
        }

        /// <summary>The destination to wich this message will be send / was send.</summary>
        public string Destination
        {
            get
            {
                return this.destination;
            }
        }

        /// <summary>The message that will send / was send.</summary>
        public string Message
        {
            get
            {
                return this.message;
            }
        }

        public string UserName
        {
            get
            {
                return userName;
            }
        }
    }
}
