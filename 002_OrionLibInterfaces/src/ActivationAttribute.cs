/*
 * Carries one attribute as a COM-visible key, value and type; Value is always a string, and Type
 * says how to read it.
 */
using System.Runtime.InteropServices;

namespace OrionLib.Interfaces
{
    [ComVisible(true)]
    [GuidAttribute("F03AC059-6437-43DB-AA18-043EFA094045")]
    public struct ActivationAttribute
    {
        public string Key;
        public string Value;
        public AttributeType Type;
    }
}
