namespace Solvera.Licensing.Client.Options
{
    public sealed class OfflineActivationOptionsBuilder
    {
        private string _tenantRsaKeyModulus;

        /// <summary>
        /// Passes public RSA key to be used by the client to verify client-specific payloads.
        ///
        /// 1. When using activations set only requests to the server are signed
        /// 2. When using non-set based activation (ActivationOptions) both requests and responses are signed and checked
        /// 3. When not using activation (ActivationFlow class) public key is not needed
        /// </summary>
        /// <param name="tenantRsaKeyModulus">Rsa public key in PEM format.</param>
        /// <returns></returns>
        public OfflineActivationOptionsBuilder UseTenantRsaKeyModulus(string tenantRsaKeyModulus)
        {
            _tenantRsaKeyModulus = tenantRsaKeyModulus; 
            return this;
        }

        /// <summary>
        /// Constructor internal to prevent from instantiating them directly if not need
        /// </summary>
        internal OfflineActivationOptionsBuilder()
        {
            
        }

        /// <summary>
        /// Constructs offline activation options from the passed parameters
        /// </summary>        
        internal OfflineActivationOptions Build()
        {
            // Throws ArgumentNullException when UseTenantRsaKeyModulus was not called or received
            // null. A missing key therefore fails while the options are being built.
            return new OfflineActivationOptions(_tenantRsaKeyModulus);
        }
    }
}
