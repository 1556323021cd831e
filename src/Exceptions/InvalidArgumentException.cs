using System;

namespace branelor.Exceptions
{
    /// <summary>
    /// Raised when an argument's value is not one the method can work with.
    /// </summary>
    public class InvalidArgumentException : ArgumentException
    {
        public InvalidArgumentException(string message) : base(message) { }
    }
}
