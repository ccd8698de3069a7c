/*
 * Enumerable set of activations, each created per product identifier and removable after
 * initialization.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Solvera.Licensing.Client.States;

namespace Solvera.Licensing.Client
{
    public interface IActivationsSet : IEnumerable<IActivation>
    {
        Task Initialize();
        Task<IActivation> CreateActivation(string productId);
        Task RemoveActivation(IActivation activation);
    }
}
