using System.ComponentModel.DataAnnotations;
using Solvera.Licensing.Client.Api;

namespace Solvera.Licensing.Client.Models
{
    /// <summary>
    /// Response token data that is signed and encrypted 
    /// before sending to the client by the tenant digital signature
    /// and SDK using SDK's private key
    /// </summary>
    internal sealed class OfflineActivationResponseTokenPayload
    {
        /// <summary>
        /// Required, so a token without activation state fails payload validation. Entitlement and
        /// metadata may be absent.
        /// </summary>
        [Required]
        public ActivationStateModel ActivationState { get; set; }
        public ActivationEntitlementModel ActivationEntitlement { get; set; }
        public string AppStateMetadata { get; set; }
    }
}
