/*
 * Exception carrying only a message; only code in this assembly can create it.
 */
using System;

namespace Solvera.Licensing.Client.Exceptions
{
    public sealed class IllegalActivationsSetOperationException : Exception
    {
        internal IllegalActivationsSetOperationException(string message)
            : base(message)
        {
        }
    }
}
