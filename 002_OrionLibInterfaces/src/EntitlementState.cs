/*
 * Lists the states an entitlement can be in, numbered 0 to 6; because Active is 0, a
 * default-initialised value reads as Active.
 */
using System;
using System.Runtime.InteropServices;

namespace OrionLib.Interfaces
{
    [ComVisible(true)]
    [GuidAttribute("D6D0256D-82EA-4849-8F61-897498D7B8F7")]
    [FlagsAttribute]
    public enum EntitlementState
    {
        Active = 0,
        GracePeriod = 1,
        Expired = 2,
        Disabled = 3,
        Exported = 4,
        Created = 5,
        CustomerDisabled = 6
    }
}
