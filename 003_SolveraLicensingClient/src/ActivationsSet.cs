using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Solvera.Licensing.Client.Exceptions;
using Solvera.Licensing.Client.Options;

namespace Solvera.Licensing.Client
{
    /// <summary>
    /// Activations of several products that share one tenant, seat and set storage; each
    /// activation keeps its state in the storage the set storage made for it.
    /// </summary>
    public sealed class ActivationsSet : IActivationsSet
    {
        private readonly ActivationsSetOptions _options;
        /// <summary>
        /// Activations are kept in the order they were loaded or created.
        /// </summary>
        private readonly List<IActivation> _activations = new List<IActivation>();

        public ActivationsSet(Action<ActivationsSetOptionsBuilder> configure)
        {
            var builder = new ActivationsSetOptionsBuilder();
            configure(builder);
            _options = builder.Build();
        }

        /// <summary>
        /// Replaces the activations in memory with one initialized activation per stored item.
        /// </summary>
        public async Task Initialize()
        {
            // Old activations are disposed before reloading, so calling Initialize twice never
            // leaves two live activations for one stored item.
            _activations.ForEach(a => a.Dispose());
            _activations.Clear();

            foreach (var item in await _options.ActivationsSetStorage.GetAll())
            {
                // Items are initialized one at a time. If one throws, the exception propagates and
                // the list keeps only the activations before it.
                _activations.Add(await CreateInitializedActivation(item.Config, item.Storage));
            }
        }

        public async Task<IActivation> CreateActivation(string productId)
        {
            // The storage item is created before initialization. If initialization throws, the
            // item stays in storage but is not added to the list.
            var item = await _options.ActivationsSetStorage.Create(new ActivationConfig { ProductId = productId });
            var activation = await CreateInitializedActivation(item.Config, item.Storage);
            _activations.Add(activation);
            return activation;
        }

        public async Task RemoveActivation(IActivation activation)
        {
            if (!_activations.Contains(activation))
            {
                throw new IllegalActivationsSetOperationException("The activation does not belong to this activations set");
            }

            // Storage is deleted before the activation leaves the list. If Delete throws, the
            // activation stays in the list and is not disposed.
            await _options.ActivationsSetStorage.Delete(activation.Info.LocalStorageId);
            _activations.Remove(activation);
            activation.Dispose();
        }

        private async Task<IActivation> CreateInitializedActivation(ActivationConfig config,
            Persistence.Storage.IActivationStorage storage)
        {
            var activation = new Activation(_options.GetOptionsForActivation(config.ProductId, storage));
            await activation.Initialize();
            return activation;
        }

        /// <summary>
        /// Enumeration walks a copy, so the set can change while a caller iterates.
        /// </summary>
        public IEnumerator<IActivation> GetEnumerator() => _activations.ToList().GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
