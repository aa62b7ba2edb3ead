namespace Torritix.CommandPowerManager.GUI.Utility
{
    /// <summary>
    /// Enumerates units of angle measurement so the programmer can more effectively
    /// select the interpretation of a value passed into a function.
    /// </summary>
    public enum AngleUnits { Degrees, Radians };
}
