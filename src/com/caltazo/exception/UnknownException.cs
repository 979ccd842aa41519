using System;

namespace com.caltazo.exception
{
    // A failure while reading the gateway's reply; the original is the inner exception.
    public class UnknownException : Exception
    {
        public UnknownException(string message, Exception inner) : base(message, inner)
        {
        }
    }
}
