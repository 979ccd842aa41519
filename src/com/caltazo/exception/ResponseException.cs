using System;

namespace com.caltazo.exception
{
    // The gateway's reply could not be used; the message is its text.
    public class ResponseException : Exception
    {
        public ResponseException(string message) : base(message)
        {
        }
    }
}
