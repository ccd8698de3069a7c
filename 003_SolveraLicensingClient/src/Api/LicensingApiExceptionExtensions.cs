/*
 * Classifies licensing API errors. Each check requires both the HTTP status and the server error
 * code to match; a different status with the same code does not qualify.
 */
namespace Solvera.Licensing.Client.Api
{
    internal static class LicensingApiExceptionExtensions
    {
        public static bool IsActivationNotFoundError(this LicensingApiException<ApiError> ex)
        {
            return ex.StatusCode == 404 && ex.Result.ErrorCode == ApiErrorCodes.ActivationNotFound;
        }
        
        public static bool IsEntitlementNotActiveError(this LicensingApiException<ApiError> ex)
        {
            // Status 402 is shared, so the error code separates an inactive entitlement (expired
            // or disabled) from an unrefreshable lease.
            return ex.StatusCode == 402 &&
                ( ex.Result.ErrorCode == ApiErrorCodes.EntitlementExpired ||
                  ex.Result.ErrorCode == ApiErrorCodes.EntitlementDisabled );
        }
        
        public static bool IsCannotRefreshActivationError(this LicensingApiException<ApiError> ex)
        {
            return ex.StatusCode == 402 && ex.Result.ErrorCode == ApiErrorCodes.ActivationLeaseCannotBeRefreshed;
        }
    }
}
