/*
 * Tells whether an activation runs online or offline; Online is implicitly 0 and Offline 1.
 */
using System;
using System.Runtime.InteropServices;

namespace OrionLib.Interfaces
{
    [ComVisible(true)]
    [GuidAttribute("6660E386-4C36-4589-9751-9AAB53495C5A")]
    [FlagsAttribute]
    public enum ActivationMode
    {
        Online,
        Offline
    }
}
