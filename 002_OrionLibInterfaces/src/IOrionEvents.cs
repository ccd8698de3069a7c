using System.Runtime.InteropServices;

namespace OrionLib.Interfaces
{
    /// <summary>
    /// Source interface named by OrionLicensingCOM; it has no events, since nothing raises one.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [GuidAttribute("1268006D-6CB4-48D4-B57C-CFE2154E68ED")]
    public interface IOrionEvents
    {
    }
}
