/*
 * Names the two ways an activation can be made; ActivationCode takes the implicit value 0 and
 * OpenIdToken 1.
 */
using System;
using System.Runtime.InteropServices;

namespace OrionLib.Interfaces
{
    [ComVisible(true)]
    [GuidAttribute("CB61916D-72B9-44B3-9CDF-F4ABCE5E2CD5")]
    [FlagsAttribute]
    public enum ActivationMethod
    {
        ActivationCode,
        OpenIdToken
    }
}
