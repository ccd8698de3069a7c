/*
 * Holds the tenant RSA key string used for offline activation. A null string is refused with
 * ArgumentNullException when the options are constructed.
 */
using System;

namespace Solvera.Licensing.Client.Options
{
    public sealed class OfflineActivationOptions
    {
        public string TenantRsaKeyModulus { get; set; }

        /// <exception cref="ArgumentNullException">When <paramref name="tenantRsaKeyModulus"/> is null</exception>
        public OfflineActivationOptions(string tenantRsaKeyModulus)
        {
            TenantRsaKeyModulus = tenantRsaKeyModulus ?? throw new ArgumentNullException(nameof(tenantRsaKeyModulus));
        }
    }
}
