/*
 * Merges one feature's counters into a persisted activation state. A feature whose key is not yet
 * in the list is appended as given; otherwise its Active, Available and Total values are
 * overwritten in place.
 */
using Solvera.Licensing.Client.Persistence.Models;
using System.Collections.Generic;
using System.Linq;

namespace Solvera.Licensing.Client.Persistence
{
    internal static class ActivationStateModelExtensions
    {
        public static void UpdateActivationStateFromFeatureState(this ActivationStateData stateModel,
            FeatureStateData featureStateModel)
        {
            // A missing list is created first, so the first feature always lands in a new list.
            stateModel.Features ??= new List<FeatureStateData>();
            // SingleOrDefault throws if two stored features already share this key.
            var existing =
                stateModel.Features.SingleOrDefault(f => f.Key == featureStateModel.Key);

            if (existing == null)
            {
                stateModel.Features.Add(featureStateModel);
                return;
            }

            existing.Active = featureStateModel.Active;
            existing.Available = featureStateModel.Available;
            existing.Total = featureStateModel.Total;
        }
    }
}
