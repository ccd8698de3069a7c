using System.ComponentModel.DataAnnotations;
using Solvera.Licensing.Client.Api;

namespace Solvera.Licensing.Client.Models
{
    /// <summary>
    /// Response token data that is signed 
    /// before sending to the client by the tenant digital signature
    /// </summary>
    internal sealed class OfflineRefreshResponseTokenPayload
    {
        /// <summary>
        /// Only the activation state is required; a token may leave the entitlement out.
        /// </summary>
        [Required]
        public ActivationStateModel ActivationState { get; set; }

        public ActivationEntitlementModel ActivationEntitlement { get; set; }
    }
}
