using System;
using System.ComponentModel.DataAnnotations;

namespace Solvera.Licensing.Client.Models
{
    /// <summary>
    /// Request token data that is signed and encrypted 
    /// before sending to the client by the tenant digital signature
    /// and SDK using SDK's private key
    /// </summary>
    internal sealed class OfflineActivationRequestTokenPayload
    {
        /// <summary>
        /// Gets or sets the product identifier as taken from tenant settings.
        /// </summary>
        /// <value>
        /// The product identifier.
        /// </value>
        [Required]
        public string ProductId { get; set; }
        /// <summary>
        /// The activation code.
        /// </summary>
        [Required, MaxLength(50)]
        public string ActivationCode { get; set; }
        /// <summary>
        /// The client-specific scope of the seat in the licensing server.
        /// </summary>
        [Required, MaxLength(50)]
        public string SeatId { get; set; }
        /// <summary>
        /// The date when this offline token was created by the tenant
        /// </summary>
        [Required]
        public DateTime? TokenIssueDate { get; set; }

        /// <summary>
        /// The nonce
        /// </summary>
        [Required]
        public string RequestId { get; set; }

        /// <summary>
        /// Optional
        /// </summary>
        public string SeatName { get; set; }

        /// <summary>
        /// Optional
        /// </summary>    
        public string AppStateMetadata { get; set; } = string.Empty;
    }
}
