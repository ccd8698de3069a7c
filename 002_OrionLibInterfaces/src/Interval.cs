/*
 * Describes a length of time as a Count of IntervalType units; for example, Type Month with Count
 * 3 means three months.
 */
using System.Runtime.InteropServices;

namespace OrionLib.Interfaces
{

    [ComVisible(true)]
    [GuidAttribute("62F6E429-1F0D-46A7-878B-9A5D1DFDACC3")]
    public struct Interval
    {
        public IntervalType Type;
        public int Count;
    }
}
