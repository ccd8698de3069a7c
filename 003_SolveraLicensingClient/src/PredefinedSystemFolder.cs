/*
 * System folder choice: per-user data or data shared across users.
 */
namespace Solvera.Licensing.Client
{
    public enum PredefinedSystemFolder
    {
        UserData,
        PublicData
    }
}
