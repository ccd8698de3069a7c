/*
 * Serializes activation operations within one process: a single-slot semaphore admits one caller
 * at a time until that caller calls ReleaseLock.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Solvera.Licensing.Client.Concurrency
{
	public sealed class DefaultActivationOperationLock : IActivationOperationLock
	{
		private readonly SemaphoreSlim _mutex = new SemaphoreSlim(1, 1);

		public async Task AcquireLock(CancellationToken cancellationToken)
		{
			await _mutex.WaitAsync(cancellationToken);
		}

		public Task ReleaseLock(CancellationToken cancellationToken)
		{
			_mutex.Release();
			return Task.FromResult(true);
		}
	}
}
