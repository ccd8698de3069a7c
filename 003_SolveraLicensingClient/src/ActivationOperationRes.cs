using Solvera.Licensing.Client.Api;

namespace Solvera.Licensing.Client
{
    /// <summary>
    /// Outcome of an online operation the server may refuse; a failure carries the server's error.
    /// Casting to bool gives true on success.
    /// </summary>
    public sealed class ActivationOperationRes
    {
        private ActivationOperationRes(bool isSuccess, ApiError error)
        {
            IsSuccess = isSuccess;
            Error = error;
        }

        public bool IsSuccess { get; }
        public ApiError Error { get; }

        public static ActivationOperationRes Success() => new ActivationOperationRes(true, null);

        public static ActivationOperationRes Failure(ApiError error) => new ActivationOperationRes(false, error);

        public static explicit operator bool(ActivationOperationRes result) => result.IsSuccess;
    }
}
