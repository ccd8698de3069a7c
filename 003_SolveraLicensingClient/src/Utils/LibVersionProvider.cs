/*
 * Builds the client version label from the assembly's informational version, or from its assembly
 * version when that attribute is absent.
 */
using System.Reflection;

namespace Solvera.Licensing.Client.Utils
{
    internal static class LibVersionProvider
    {
        private static string GetLibraryVersion()
        {
            var assembly = typeof(IActivation).Assembly;
            var informationalVersionAttribute = assembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>();

            return informationalVersionAttribute is null
                ? $".NET-v{assembly.GetName().Version}"
                : $".NET-v{informationalVersionAttribute.InformationalVersion.Split('+')[0]}";
        }
        
        /// <summary>
        /// Computed once, when the type is first initialized.
        /// </summary>
        public static readonly string Current = GetLibraryVersion();
    }
}
