using System.Runtime.InteropServices;

namespace OrionLib.Interfaces
{
    /// <summary>
    /// Describes a licence plan: its name, whether it is subscription or perpetual, what starts it,
    /// and how long it lasts as an Interval.
    /// </summary>
    [ComVisible(true)]
    [GuidAttribute("3AA7771E-BB46-453C-8C7A-FA9F4D094D24")]
    public struct PlanModel
    {
        public string Name;
        public LicenseType LicenseType;
        public LicenseStartType LicenseStartType;
        public Interval LicenseDuration;
    }
}
