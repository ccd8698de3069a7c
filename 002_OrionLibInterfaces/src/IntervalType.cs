/*
 * Names the units an Interval is counted in; None is 0, so a default Interval has no unit.
 */
using System;
using System.Runtime.InteropServices;

namespace OrionLib.Interfaces
{
    [ComVisible(true)]
    [GuidAttribute("0FF053D2-146B-45E5-AD86-0105F81F8A6B")]
    [FlagsAttribute]
    public enum IntervalType
    {
        None = 0,
        Day = 1,
        Week = 2,
        Month = 3,
        Year = 4,
        Hour = 5,
        Minute = 6
    }
}
