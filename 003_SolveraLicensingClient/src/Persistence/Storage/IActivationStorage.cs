/*
 * Loads, saves and clears one activation's persistent data, identified by StorageId.
 */
using System.Threading.Tasks;

namespace Solvera.Licensing.Client.Persistence.Storage
{
    public interface IActivationStorage
    {
        string StorageId { get; }

        Task<PersistentData> Load();

        Task Save(PersistentData persistentData);

        Task Clear();
    }
}
