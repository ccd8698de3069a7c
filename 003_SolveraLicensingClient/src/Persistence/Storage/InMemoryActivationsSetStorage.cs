/*
 * Keeps the set of activation entries in a list in memory, optionally seeded from the constructor.
 * Create pairs the given config with a new in-memory storage and appends the pair to the list.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Solvera.Licensing.Client.Persistence.Storage
{
    public class InMemoryActivationsSetStorage : IActivationsSetStorage
    {
        private readonly List<ActivationsSetStorageItem> _storage = new List<ActivationsSetStorageItem>();

        public InMemoryActivationsSetStorage(IEnumerable<ActivationsSetStorageItem> initialItems = null)
        {
            if (initialItems != null)
            {
                _storage.AddRange(initialItems);
            }
        }

        public Task<IEnumerable<ActivationsSetStorageItem>> GetAll()
        {
            // Returns the live list itself, so later Create or Delete calls show through an
            // earlier result, and enumerating it while one of them runs throws.
            return Task.FromResult<IEnumerable<ActivationsSetStorageItem>>(_storage);
        }

        public Task<ActivationsSetStorageItem> Create(ActivationConfig config)
        {
            var item = new ActivationsSetStorageItem(config, new InMemoryActivationStorage());

            _storage.Add(item);

            return Task.FromResult(item);
        }

        public Task Delete(string storageId)
        {
            // Removes every entry whose storage id matches; an unknown id removes nothing and does
            // not throw.
            _storage.RemoveAll(item => item.Storage.StorageId == storageId);

            return Task.FromResult(0);
        }
    }
}
