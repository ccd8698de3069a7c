/*
 * An exception with a message and optional cause that only code in this assembly can construct.
 */
using System;

namespace Solvera.Licensing.Client.Exceptions
{
    public class ActivationException : Exception
    {
        internal ActivationException(string message) : base(message)
        {
        }

        /// <summary>
        /// Keeps the triggering exception as InnerException.
        /// </summary>
        internal ActivationException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
