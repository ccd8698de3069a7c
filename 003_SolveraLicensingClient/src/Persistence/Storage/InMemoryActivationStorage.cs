/*
 * Keeps one activation's data in memory and copies it through a JSON round trip on both save and
 * load, so callers never share an object with the store. StorageId holds a new GUID, so it differs
 * for each instance.
 */
using System;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Solvera.Licensing.Client.Persistence.Storage
{
    public sealed class InMemoryActivationStorage : IActivationStorage
    {
        private PersistentData _persistentData;

        public InMemoryActivationStorage()
        {
            StorageId = $"in_mem_{Guid.NewGuid():N}";
        }

        public string StorageId { get; }

        public Task<PersistentData> Load()
        {
            // With nothing saved, or after Clear, Load returns a fresh empty object.
            return Task.FromResult(_persistentData == null ? PersistentData.Empty() : Clone(_persistentData));
        }

        public Task Save(PersistentData persistentData)
        {
            _persistentData = Clone(persistentData);

            return Task.FromResult(true);
        }

        public Task Clear()
        {
            _persistentData = null;

            return Task.FromResult(true);
        }

        private static PersistentData Clone(PersistentData data)
        {
            return JsonConvert.DeserializeObject<PersistentData>(JsonConvert.SerializeObject(data));
        }
    }
}
