using System;
using System.ComponentModel.DataAnnotations;

namespace Solvera.Licensing.Client.Models
{
    /// <summary>
    /// Request token data that is signed and encrypted 
    /// before sending to the client by the tenant digital signature
    /// and SDK using SDK's private key
    /// </summary>
    internal sealed class OfflineDeactivationRequestTokenPayload
    {
        /// <summary>
        /// The identifier of the beneficiary of a license.
        /// </summary>
        [Required]
        public string ActivationId { get; set; }
        /// <summary>
        /// The date when this offline token was created by the tenant
        /// </summary>
        [Required]
        public DateTime? TokenIssueDate { get; set; }
    }
}
