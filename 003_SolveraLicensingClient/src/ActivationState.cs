/*
 * Activation lifecycle states; numbering starts at 1, so zero names none.
 */
namespace Solvera.Licensing.Client
{
    public enum ActivationState
    {
        Uninitialized = 1,
        Active = 2,
        LeaseExpired = 3,
        NotActivated = 4,
        EntitlementNotActive = 5
    }
}
