/*
 * Exception whose message names the activation state, and the activation mode when one is given,
 * in which the called method is not allowed.
 */
using Solvera.Licensing.Client.Api;

namespace Solvera.Licensing.Client.Exceptions
{
    public sealed class IllegalActivationOperationException : ActivationException
    {
        internal IllegalActivationOperationException(ActivationState state, ActivationMode? mode = null)
            : base($"Illegal method call. Method not allowed in '{state}' state{(mode.HasValue ? $" with '{mode}' activation mode" : string.Empty)}")
        {
        }
    }
}
