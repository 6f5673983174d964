/*
 * Exception carrying only a message, passed unchanged to Exception's constructor.
 */
namespace GarlaVik
{
    using System;

    public class DITesterUserException : Exception
    {
        public DITesterUserException(string message)
            : base(message)
        { }
    }
}
