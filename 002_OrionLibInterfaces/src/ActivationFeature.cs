/*
 * Reports one feature as a COM-visible struct: its key, its kind, and its active, available and
 * total counts as longs.
 */
using System.Runtime.InteropServices;

namespace OrionLib.Interfaces
{
    [ComVisible(true)]
    [GuidAttribute("893DF0A7-2748-404F-9CE6-35F163C0BB01")]
    public struct ActivationFeature
    {
        public string Key;
        public FeatureType Type;
        public long Active;
        public long Available;
        public long Total;
    }
}
