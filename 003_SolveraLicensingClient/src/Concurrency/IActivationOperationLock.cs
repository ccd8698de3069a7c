/*
 * Async acquire and release pair that serializes activation operations; each acquire needs a
 * matching release.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Solvera.Licensing.Client.Concurrency
{
    public interface IActivationOperationLock
    {
        Task AcquireLock(CancellationToken cancellationToken);
        Task ReleaseLock(CancellationToken cancellationToken);
    }
}
