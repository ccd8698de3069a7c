/*
 * Activation implementation that can hand control to a replacement state through
 * TransitionToNewState.
 */
using System;

namespace Solvera.Licensing.Client.States
{
    internal interface IActivationState : IActivation, IDisposable
    {
        Action<IActivationState> TransitionToNewState { get; }
    }
}
