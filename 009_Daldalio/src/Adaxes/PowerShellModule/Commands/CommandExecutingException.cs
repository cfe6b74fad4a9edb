/*
 * Exception type with the three standard constructors that forward the message and inner exception
 * to System.Exception.
 */
namespace Daldalio.Adaxes.PowerShellModule.Commands
{
    using System;

    public class CommandExecutingException : Exception
    {
        public CommandExecutingException()
        {
        }

        public CommandExecutingException(string message)
            : base(message)
        {
        }

        public CommandExecutingException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
