/*
 * Says what starts a plan's licence duration; Activation is 0, so it is the value an unset field
 * holds.
 */
using System;
using System.Runtime.InteropServices;

namespace OrionLib.Interfaces
{
    [ComVisible(true)]
    [GuidAttribute("450F9889-2CC2-42B9-AB33-51B18D76528B")]
    [FlagsAttribute]
    public enum LicenseStartType
    {
        Activation = 0,
        EntitlementCreation = 1,
        Custom = 2,
        ManualActivation = 3
    }
}
