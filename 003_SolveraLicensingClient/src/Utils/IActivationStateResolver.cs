/*
 * Chooses the state object to use next from newly received state data and the current state, so
 * that activation behavior follows server or persisted changes.
 */
using Solvera.Licensing.Client.Api;
using Solvera.Licensing.Client.Persistence.Models;
using Solvera.Licensing.Client.Services;
using Solvera.Licensing.Client.States;
using Solvera.Licensing.Client.States.Base;

namespace Solvera.Licensing.Client.Utils
{
    internal interface IActivationStateResolver
    {
        IActivationState ResolveNewActivationState(ActivationStateData newState, BaseActivationState currentState);
    }
}
