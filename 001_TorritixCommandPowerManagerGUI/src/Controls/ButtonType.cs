namespace Torritix.CommandPowerManager.GUI.Controls
{
    /// <summary>
    /// Defines the GUI Button Type. Depending on value, different buttons will be shown in
    /// the GUI.
    /// </summary>
    public enum ButtonType
    {
        /// <summary>
        /// Yes
        /// </summary>
        Yes,

        /// <summary>
        /// Yes, Cancel
        /// </summary>
        YesCancel,

        /// <summary>
        /// OK
        /// </summary>
        OK,

        //Yes, No
        YesNo
    }
   
}
