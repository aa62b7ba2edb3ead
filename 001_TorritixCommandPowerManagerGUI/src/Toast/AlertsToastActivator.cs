/*
 * Shows alert toasts and handles clicks on them. ShowToast parses the alert string and fills a
 * toast XML template from the application's resources. It then adds a more-info line, a
 * display-again choice and the OK button as the alert asks, and shows the toast under one shared
 * tag after removing the previous one. On a click, Windows calls OnActivated with the toast
 * arguments. An apply argument with choice 2 stores the hide setting, and a launch argument opens
 * the alert's web link. The application shuts down if it has no windows.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using Torritix.CommandPowerManager.GUI.Alerts;
using Torritix.CommandPowerManager.Utilities;
using Windows.Data.Xml.Dom;
using Windows.UI.Notifications;
using Application = System.Windows.Application;

namespace Torritix.CommandPowerManager.GUI.Toast
{
    /// <summary>
    /// COM-visible with a fixed GUID, which the desktop manager writes under the CLSID registry key
    /// so that Windows can start the program and reach this class on a click.
    /// </summary>
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    [System.Runtime.InteropServices.ComSourceInterfaces(typeof(ToastNotificationActivator.INotificationActivationCallback))]
    [System.Runtime.InteropServices.Guid("8C8207F8-EF0E-4552-96AA-4E84A744B742")]
    [System.Runtime.InteropServices.ComVisible(true)]
    public class AlertsToastActivator : ToastNotificationActivator
    {
        /// <summary>
        /// Every alert toast carries this tag, so removing the tag from the history before showing
        /// a toast clears the previous alert.
        /// </summary>
        private const string NOTIFICATION_TAG = "Torritix.PowerManger.Alerts";

        public override void OnActivated(string arguments, ToastNotificationUserInput userInput, string appUserModelId)
        {
            // Activation arrives on a COM thread, so Dispatcher.Invoke runs the handling
            // synchronously on the WPF UI thread, where Application.Current.Windows may be read.
            Application.Current.Dispatcher.Invoke(() =>
            {
                NameValueCollection query = HttpUtility.ParseQueryString(arguments);
                var alertapply = query.GetValues("apply");
                // The apply argument is set only on the OK button built when hiding is supported,
                // and that same step adds the displayAgain input. The argument checks run first
                // because the indexer throws for a missing key.
                if (alertapply != null && alertapply.Length == 1 &&
                    userInput["displayAgain"] == "2")
                {
                    var alertinfo = alertapply.First();
                    UserMessage alertUserMessage = new UserMessage(System.Windows.Application.Current);
                    alertUserMessage.SetAlertsUserSetting(alertinfo);
                }

                var args = query.GetValues("launch");
                // A launch argument holding exactly one alert string opens that alert's more-info
                // link, but only when the link passes IsWebLink.
                if (args != null && args.Length == 1)
                {
                    var alertinfo = args.First();
                    UserMessage alertUserMessage = new UserMessage(System.Windows.Application.Current);
                    AlertsContent alert = alertUserMessage.ParseAlerts(alertinfo);

                    if (alert != null && alert.HasMoreInfo && IsWebLink(alert.MoreInfoLink))
                    {
                        Process.Start(alert.MoreInfoLink);
                    }
                }
                if (Application.Current.Windows.Count == 0)
                {
                    App.Current.Shutdown();
                }
            });
        }

        /// <summary>
        /// Accepts only absolute URIs with the http or https scheme; relative paths, files and
        /// other schemes return false.
        /// </summary>
        private static bool IsWebLink(string link)
        {
            Uri uri;
            return Uri.TryCreate(link, UriKind.Absolute, out uri) &&
                   (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
        }

        public static void ShowToast(string alertinfo)
        {
            try
            {
                UserMessage alertUserMessage = new UserMessage(System.Windows.Application.Current);
                AlertsContent alert = alertUserMessage.ParseAlerts(alertinfo);
                if(alert == null) {
                    Logger.TryWriteLogText("Invalid alert info: " + alertinfo, EventLogEntryType.Error, "GUI-ATA02");
                    return;
                }

                var xmlToast = LoadToastXML(alertinfo, alert);
                LoadControlsToastXML(ref xmlToast, alertinfo, alert);
				var notification = new ToastNotification(xmlToast)
				{
					Tag = NOTIFICATION_TAG
				};
				// Duration is in seconds, and zero or less leaves no expiration time. For example,
				// 30 makes the toast expire 30 seconds from now.
				if(alert.Duration > 0) {
                    notification.ExpirationTime = DateTime.Now.AddSeconds(alert.Duration);
				}
				//	Remove alerts already showed
				ToastNotificationDesktopManager.History.Remove(NOTIFICATION_TAG);
				// CreateToastNotifier and History throw unless Register was called first, and that
				// exception is logged below.
				ToastNotificationDesktopManager.CreateToastNotifier().Show(notification);
            }
            catch (Exception ex)
            {
                Logger.TryWriteLogText("Failed to show toast alert.", ex, "GUI-ATA03", EventLogEntryType.Error);
            }
        }

		/// <summary>
		/// Returns an empty document when the alert string is blank or the alert is null. Otherwise
		/// it reads Resources/Toast/Default.xml from the application assembly and loads it with its
		/// placeholders filled.
		/// </summary>
		private static XmlDocument LoadToastXML(string alertinfo, AlertsContent alert)
        {
            var toastXml = new XmlDocument();
            if (!String.IsNullOrWhiteSpace(alertinfo) && alert != null)
            {
                string xmlcontents;
                using (Stream stream = Application.GetResourceStream(new Uri(Application.Current.GetType().Assembly.GetName().Name + ";component/Resources/Toast/Default.xml", UriKind.Relative)).Stream)
                using (StreamReader reader = new StreamReader(stream))
                {
                    xmlcontents = reader.ReadToEnd();
                }

                toastXml.LoadXml(ApplyFormat(xmlcontents, alert.Title, alert.Message, alertinfo));
            }
            return toastXml;
        }

        /// <summary>
        /// Changes the template in place. A missing node makes a call throw, which is logged; the
        /// steps after it are skipped, but the toast is still shown.
        /// </summary>
        private static void LoadControlsToastXML(ref XmlDocument toastXml, String alertinfo, AlertsContent alert)
        {
            try
            {
                if (alert.HasMoreInfo)
                {
                    var infoTextNode = toastXml.CreateElement("text");
                    infoTextNode.SetAttribute("placement", "attribution");
                    infoTextNode.InnerText = App.LoadResource<string>("localClickForMoreInfo");
                    toastXml.SelectSingleNode("/toast/visual/binding/group/subgroup").AppendChild(infoTextNode);
                }

                if (alert.SupportHideMessage)
                {
                    var inputNode = toastXml.CreateElement("input");
                    inputNode.SetAttribute("id", "displayAgain");
                    inputNode.SetAttribute("type", "selection");
                    // Choice 1, continue to display, is preselected; choice 2 is the value
                    // OnActivated checks.
                    inputNode.SetAttribute("defaultInput", "1");

                    var selectionDisplayMessageNode = toastXml.CreateElement("selection");
                    selectionDisplayMessageNode.SetAttribute("id", "1");
                    selectionDisplayMessageNode.SetAttribute("content", App.LoadResource<string>("localContinueToDisplayMessage"));
                    inputNode.AppendChild(selectionDisplayMessageNode);

                    var selectionNotDisplayMessageNode = toastXml.CreateElement("selection");
                    selectionNotDisplayMessageNode.SetAttribute("id", "2");
                    selectionNotDisplayMessageNode.SetAttribute("content", App.LoadResource<string>("localDoNotDisplayMessageAgain"));
                    inputNode.AppendChild(selectionNotDisplayMessageNode);

                    var actionNode = toastXml.SelectSingleNode("/toast/actions");
                    // The input is placed first under actions, ahead of the buttons, because the
                    // toast schema lists inputs before actions.
                    actionNode.InsertBefore(inputNode, actionNode.FirstChild);

                    //	Modified toast action button
                    var toastActionNode = toastXml.SelectSingleNode("/toast/actions/action");
                    // The first action becomes the OK button: arguments carry apply plus the alert
                    // string for OnActivated, and hint-inputId ties the selection box to this
                    // button.
                    if (toastActionNode != null && toastActionNode is XmlElement)
                    {
                        (toastActionNode as XmlElement).RemoveAttribute("activationType");
                        (toastActionNode as XmlElement).SetAttribute("arguments", "apply=" + alertinfo);
                        (toastActionNode as XmlElement).SetAttribute("hint-inputId", "displayAgain");
                        (toastActionNode as XmlElement).SetAttribute("content", App.LoadResource<string>("localOK"));
                    }
                }
                // When OK is disabled, the first action element is removed. If the template has
                // none, the null access throws and is logged.
                if (!alert.EnableOKButton)
                {
                    IXmlNode toastActionNode = toastXml.SelectSingleNode("/toast/actions/action");
                    toastActionNode.ParentNode.RemoveChild(toastActionNode);
                }
            }
            catch (Exception ex)
            {
                Logger.TryWriteLogText("Failed to enable elements on alert toast.", ex, "GUI-ATA04", EventLogEntryType.Error);
            }
        }

        private static string ApplyFormat(string templateContents, string title, string content, string alertinfo)
        {
            try
            {
                // Template placeholders are written as ${name}; the title fills localManufacturer
                // and the message fills localContent.
                return ToastFormat(templateContents, new Dictionary<string, object>
                {
                    {"localAlertinfo", alertinfo},
                    {"localManufacturer", title},
                    {"LogoImage", "ms-appx:///Assets/productDPM.ico"},
                    {"localContent", content}

                });
            }
            catch (Exception ex)
            {
                Logger.TryWriteLogText("Failed to apply toast XML format.", ex, "GUI-ATA01", EventLogEntryType.Error);
                return string.Empty;
            }
        }

        private static string ToastFormat(string format, Dictionary<string, object> args)
        {
            var argRegex = new Regex(@"\$\{(?<ArgName>\w+?)\}", RegexOptions.Compiled);
            // Each match is replaced by its value's text, XML-escaped so the markup stays valid,
            // and a null value becomes the text null. For example, content "A & B" fills
            // ${localContent} as "A &amp; B". A name missing from the dictionary throws, and
            // ApplyFormat then returns an empty string.
            return argRegex.Replace(format, match => System.Security.SecurityElement.Escape(args?[match.Groups["ArgName"].Value]?.ToString()) ?? "null");
        }
    }
}
