/*
 * Lists the states of an activation, numbered from 1, so a default value of 0 matches no named
 * member.
 */
using System;
using System.Runtime.InteropServices;

namespace OrionLib.Interfaces
{
    [ComVisible(true)]
    [GuidAttribute("DF3D4B4B-225B-4586-AFAF-65ACE681FC27")]
    [FlagsAttribute]
    public enum ActivationState
    {
        Uninitialized = 1,
        Active = 2,
        LeaseExpired = 3,
        NotActivated = 4,
        EntitlementNotActive = 5
    }
}
