/*
 * A sealed exception whose internal constructors mean only this assembly can create and throw it.
 */
namespace Solvera.Licensing.Client
{
    public sealed class Solvera2CoreException : System.Exception
    {
        internal Solvera2CoreException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Keeps the triggering exception as InnerException so callers can inspect the cause.
        /// </summary>
        internal Solvera2CoreException(string message, System.Exception innerException)
            : base(message, innerException)
        {
        }

    }
}
