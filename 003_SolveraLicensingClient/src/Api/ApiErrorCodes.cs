/*
 * Server error-code strings, paired with HTTP status codes by LicensingApiExceptionExtensions to
 * classify failed licensing calls.
 */
namespace Solvera.Licensing.Client.Api
{
    public static class ApiErrorCodes
    {
        public const string ActivationNotFound = "activation.not.found";
        public const string ActivationLeaseCannotBeRefreshed = "activation.lease.cannot.refresh";
        public const string EntitlementExpired = "entitlement.expired";
        public const string EntitlementDisabled = "entitlement.disabled";
    }
}
