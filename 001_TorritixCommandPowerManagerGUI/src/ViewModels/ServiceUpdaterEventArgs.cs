using System;

namespace Torritix.CommandPowerManager.GUI.ViewModels
{
    public class ServiceUpdaterEventArgs
    {
        /// <summary>
        /// Gets or sets the update status
        /// </summary>
        public ServiceUpdaterStatus Status { get; set; }

        /// <summary>
        /// Gets or sets the updater progress value.
        /// </summary>
        public int Progress { get; set; }
    }
}
