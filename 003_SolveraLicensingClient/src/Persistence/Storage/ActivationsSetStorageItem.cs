/*
 * Pairs an activation's configuration with the storage that holds its data; the activation set
 * storages return these from GetAll and Create.
 */
namespace Solvera.Licensing.Client.Persistence.Storage
{
    public sealed class ActivationsSetStorageItem
    {
        public ActivationConfig Config { get; }
        public IActivationStorage Storage { get; }

        public ActivationsSetStorageItem(ActivationConfig config, IActivationStorage storage)
        {
            Config = config;
            Storage = storage;
        }
    }
}
