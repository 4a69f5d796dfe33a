/*
 * Exception thrown without a message text by the reply classes here when an OptiBus reply has the
 * wrong length.
 */
using System;

namespace WelriVik.optibus
{
    public class BadOptiBusMessageException : Exception
    {
        public BadOptiBusMessageException(string message) : base(message)
        {
        }

        public BadOptiBusMessageException()
        {
        }
    }
}
