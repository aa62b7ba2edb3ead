namespace Torritix.CommandPowerManager.GUI
{
    /// <summary>
    /// Type of error for our Error and Warning pages
    /// </summary>
    public enum AppErrorType
    {
        /// <summary>
        /// General warning with information about an error or important situation
        /// </summary>
        Error,

        /// <summary>
        /// A fatal error has occurred that may impair the further functioning of the application
        /// </summary>
        FatalError,

        /// <summary>
        /// A fatal error has occured at startup that may impair the further functioning of the application
        /// </summary>
        StartupFatalError
    };
}
