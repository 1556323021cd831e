/*
 * Exception type for input in an unexpected format, with an optional message.
 */
using System;

namespace branelor.Exceptions
{
    public class UnexpectedFormatException : ApplicationException
    {
        public UnexpectedFormatException() : base() { }
        public UnexpectedFormatException(string message) : base(message) { }
    }
}
