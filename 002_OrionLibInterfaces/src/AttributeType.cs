/*
 * Says how the string Value of an ActivationAttribute is to be read: as a number, a date or a
 * string.
 */
using System;
using System.Runtime.InteropServices;

namespace OrionLib.Interfaces
{
    [ComVisible(true)]
    [GuidAttribute("0643BFD3-AEF8-4C0E-A576-A48B873A014D")]
    [FlagsAttribute]
    public enum AttributeType
    {
        Number = 0,
        Date = 1,
        String = 2
    }
}
