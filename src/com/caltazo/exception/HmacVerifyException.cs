using System;

namespace com.caltazo.exception
{
    // The reply's signature did not verify; the message is the reply.
    public class HmacVerifyException : Exception
    {
        public HmacVerifyException(string message) : base(message)
        {
        }
    }
}
