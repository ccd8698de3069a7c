/*
 * Separates subscription from perpetual plans; Subscription is 0, so an unset LicenseType reads as
 * Subscription.
 */
using System;
using System.Runtime.InteropServices;

namespace OrionLib.Interfaces
{
    [ComVisible(true)]
    [GuidAttribute("C176351A-EC54-419F-957A-39ED97004C1C")]
    [FlagsAttribute]
    public enum LicenseType
    {
        Subscription = 0,
        Perpetual = 1
    }
}
