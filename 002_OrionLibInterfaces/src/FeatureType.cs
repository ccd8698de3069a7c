/*
 * Classifies an ActivationFeature; Bool is 0, so an unset Type field reads as Bool.
 */
using System;
using System.Runtime.InteropServices;

namespace OrionLib.Interfaces
{
    [ComVisible(true)]
    [GuidAttribute("7351A6CC-6855-4C02-BA9B-C68A39036D10")]
    [FlagsAttribute]
    public enum FeatureType
    {
        Bool = 0,
        Consumption = 1,
        ElementPool = 2,
        Floating = 3
    }
}
