/*
 * Holds the fixed text and display options of one alert. It also names index positions for the
 * fields of several kinds of user message, each group ending in a DataSize count.
 */
namespace Torritix.CommandPowerManager.GUI.Alerts
{
    /// <summary>
    /// Cannot be changed after construction, since all setters are private.
    /// </summary>
    public sealed class AlertsContent
    {
        public string Title { get; private set; }
        public string Message { get; private set; }
        public string MoreInfoLink { get; private set; }
        /// <summary>
        /// Worked out on each read. A null, empty or whitespace-only link means there is no
        /// more-info link, which is the constructor's default.
        /// </summary>
        public bool HasMoreInfo { get { return !string.IsNullOrWhiteSpace(MoreInfoLink); } }
        public bool EnableOKButton { get; private set; }
        public bool SupportHideMessage { get; private set; }
        public int Duration { get; private set; }

        /// <summary>
        /// Only title and message are required. By default the OK button is enabled, hiding is not
        /// offered and Duration is 0.
        /// </summary>
        public AlertsContent(string title, string message, string moreinfo = "", bool enableOKButton = true, bool supportHideMessage = false, int duration = 0)
        {
            Title = title;
            Message = message;
            MoreInfoLink = moreinfo;
            EnableOKButton = enableOKButton;
            SupportHideMessage = supportHideMessage;
            Duration = duration;
        }
    }

    public static class UserMessageDataLayout
    {
        /// <summary>
        /// In every layout the indexes run consecutively from 0, with Category first.
        /// </summary>
        public static readonly int Category = 0;
        public static readonly int Info1 = 1;
        public static readonly int Cause = 2;
        public static readonly int Impact = 3;
        public static readonly int Info2 = 4;
        public static readonly int Remedy = 5;
        /// <summary>
        /// One past the last index, so it equals the number of slots: 6 here, 4 for the UsbC layout
        /// and 2 for each two-field layout below.
        /// </summary>
        public static readonly int DataSize = Remedy + 1;
    }

    public static class UsbCUserMessageDataLayout
    {
        public static readonly int Category = 0;
        public static readonly int BillboardError = 1;
        public static readonly int TorritixPowerError = 2;
        public static readonly int TorritixDockError = 3;
        public static readonly int DataSize = TorritixDockError + 1;
    }

    public static class FanFailureUserMessageDataLayout
    {
        public static readonly int Category = 0;
        public static readonly int Cause = 1;
        public static readonly int DataSize = Cause + 1;
    }

    public static class WirelessChargingUserMessageDataLayout
    {
        public static readonly int Category = 0;
        public static readonly int Cause = 1;
        public static readonly int DataSize = Cause + 1;
    }

    public static class PrivacyScreenUserMessageDataLayout
    {
        public static readonly int Category = 0;
        public static readonly int Cause = 1;
        public static readonly int DataSize = Cause + 1;
    }

    public static class USTTModeChangeUserMessageDataLayout
    {
        public static readonly int Category = 0;
        public static readonly int Cause = 1;
        public static readonly int DataSize = Cause + 1;
    }
}
