/*
 * Returns the runtime's shared, cached empty array for any element type.
 */
using System;

namespace Solvera.Licensing.Client.Utils
{
    internal static class ArrayHelper
    {
        public static TType[] Empty<TType>() => Array.Empty<TType>();
    }
}
