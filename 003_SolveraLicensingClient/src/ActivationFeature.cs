using Solvera.Licensing.Client.Api;
using Solvera.Licensing.Client.Persistence.Models;

namespace Solvera.Licensing.Client
{
    /// <summary>
    /// Read-only view of one persisted feature. The counts stay null where the server reported
    /// none.
    /// </summary>
    public sealed class ActivationFeature
    {
        internal ActivationFeature(FeatureStateData feature)
        {
            Key = feature.Key;
            Type = feature.Type;
            Active = feature.Active;
            Available = feature.Available;
            Total = feature.Total;
        }

        public string Key { get; }
        public FeatureType Type { get; }
        public long? Active { get; }
        public long? Available { get; }
        public long? Total { get; }

        public override string ToString() => $"{Key} ({Type}): active {Active}, available {Available}, total {Total}";
    }
}
