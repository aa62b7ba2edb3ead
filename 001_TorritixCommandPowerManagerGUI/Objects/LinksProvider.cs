/*
 * Web links of the main window. The base addresses are machine settings under
 * RegistryPath.Links; without them they point at this machine. No feedback address means no
 * feedback link.
 */
using System;
using Torritix.CommandPowerManager.Common;

namespace Torritix.CommandPowerManager.Objects
{
    public class LinksProvider
    {
        internal LinksProvider()
        {
        }

        public bool IsProductFeedbackLinkVisible
        {
            get { return !string.IsNullOrEmpty(FeedbackUrl); }
        }

        public string OrderBatteryUrl
        {
            get { return RegistryEx.ReadValue(RegistryPath.Links.OrderBatteryUrl, "http://127.0.0.1/order-battery"); }
        }

        /// <summary>The feedback page for the product of the given title, in the given language.</summary>
        public string GetFeedbackWebUrl(string title, int languageId)
        {
            string url = FeedbackUrl;
            return string.Format("{0}{1}title={2}&lang={3}", url, url.Contains("?") ? "&" : "?", Uri.EscapeDataString(title), languageId);
        }

        private static string FeedbackUrl
        {
            get { return RegistryEx.ReadValue(RegistryPath.Links.FeedbackUrl, "http://127.0.0.1/feedback"); }
        }
    }
}
