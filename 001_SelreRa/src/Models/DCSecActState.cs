/*
 * Activation states start at 1, so zero matches no defined member.
 */
namespace SelreRa.Models
{
    public enum DCSecActState
    {
        Uninitialized = 1,
        Active,
        Expired,
        Not_Active,
        Offline_Activated
    }
}
