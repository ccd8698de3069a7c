/*
 * Registry of activation storages: lists all items, creates one from a config and deletes by
 * storage id.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Solvera.Licensing.Client.Utils;

namespace Solvera.Licensing.Client.Persistence.Storage
{
    public interface IActivationsSetStorage
    {
        Task<IEnumerable<ActivationsSetStorageItem>> GetAll();

        Task<ActivationsSetStorageItem> Create(ActivationConfig config);

        Task Delete(string storageId);
    }
}
