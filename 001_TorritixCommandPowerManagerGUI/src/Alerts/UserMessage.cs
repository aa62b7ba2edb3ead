/*
 * Turns a hex-encoded status string into alert content for the UI, or records the user setting for
 * the alerts that string names. The input is matched against three fixed-length hex patterns, cut
 * into 16-bit words, and the category word routes it to a per-category handler. Each category has
 * a Process method and a SetUserSetting method that share one alert-type selector, so both paths
 * agree on which alerts a message means. The selectors consult the alerts provider's IsAlertOn, so
 * a switched-off alert yields AlertType.Default or is left out of the list. Text comes from
 * Application resources looked up by key.
 */
using System;

using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;

using Torritix.CommandPowerManager.Common;
using Torritix.CommandPowerManager.Objects;
using Torritix.CommandPowerManager.Utilities;

namespace Torritix.CommandPowerManager.GUI.Alerts
{
  /// <summary>
  /// A class for parsing the user message and returning the structured information as an AlertsContent for the UI to display
  /// </summary>
  public class UserMessage
  {
    /// <summary>
    /// The main App class of the GUI for getting back to the main thread and referencing the main provider
    /// </summary>
    Application _app;
    /// <summary>
    /// Obtained once in the constructor and shared by every handler: selectors ask it whether an
    /// alert is on, GetAlertContent asks whether an alert is read-only, and SetAlertSetting tells
    /// it to record a user setting.
    /// </summary>
    AlertsProvider _provider;

    /// <summary>
    /// Passed unchanged to MainProvider.GetAlertsProvider when the provider is fetched.
    /// </summary>
    const bool _interop = true;

    /// <summary>
    /// The default alert time to stay on snackbar in Alert
    /// </summary>
    const int DEFAULT_ALERTS_EXPIRATION       = 10;
    /// <summary>
    /// Used only by the privacy screen path. GetAlertContent applies it only when the registry
    /// timeout reads as 0, in place of DEFAULT_ALERTS_EXPIRATION.
    /// </summary>
    const int DEFAULT_ALERTS_SHORT_EXPIRATION = 3;

    /// <summary>
    /// Regex along with the unint16 values for each digit in the input represented as 4 hexadecimal values
    /// </summary>
    readonly string RegexUserMessageData           = "^[0-9a-fA-F]{" + (UserMessageDataLayout.DataSize * 4) + "}$";
    /// <summary>
    /// Each data word takes four hex digits, so a layout whose DataSize is N needs exactly 4N
    /// characters. For example, a DataSize of 5 needs 20 characters. The ^ and $ anchors reject any
    /// extra or missing character. If two layouts have the same DataSize, the first matching check
    /// in ValidateAndParseInput wins, but the parsed word count is the same either way.
    /// </summary>
    readonly string RegexUserUsbCtypeMessageData   = "^[0-9a-fA-F]{" + (UsbCUserMessageDataLayout.DataSize * 4) + "}$";
    /// <summary>
    /// Third accepted length; it is checked last, after the general and USB-C patterns.
    /// </summary>
    readonly string RegexFanFailureUserMessageData = "^[0-9a-fA-F]{" + (FanFailureUserMessageDataLayout.DataSize * 4) + "}$";

    /// <summary>
    /// Creates a new UserMessage class with the App
    /// </summary>
    public UserMessage(Application app)
    {
      // Kept so resource lookups can go through Application.TryFindResource.
      _app      = app;
      // The provider is fetched once here and reused for every message this instance handles.
      _provider = MainProvider.GetAlertsProvider(_interop);
    }

    /// <summary>
    /// Parses the input string for an QtoG message.
    /// If a valid message is recognized the AlertsContent structure will have valid information.
    /// Otherwise a null value will be returned for invalid messages.
    /// </summary>
    public AlertsContent ParseAlerts(string input)
    {
      // A null result means the string matched none of the three lengths; the rejection has
      // already been logged.
      ushort[] data = ValidateAndParseInput(input);
      if (data == null)
        return null;

      // The layout is only known from the length, so ParseData still decides from the category
      // word whether an alert is shown; it can also return null.
      return ParseData(data);
    }

    /// <summary>
    /// Sets UserSettings for the flags
    /// </summary>
    public void SetAlertsUserSetting(string input)
    {
      // Invalid input is dropped after being logged, and nothing is changed. A valid string goes
      // through the same category dispatch as ParseAlerts but records settings instead of building
      // content.
      ushort[] data = ValidateAndParseInput(input);
      if (data != null)
        SetUserSetting(data);
    }

    /// <summary>
    /// Validates the input string and returns parsed user message data
    /// </summary>
    ushort[] ValidateAndParseInput(string input)
    {
      // The patterns are tried in a fixed order: general, then USB-C, then fan failure.
      // Regex.IsMatch throws on a null input, so callers must pass a string.
      if (Regex.IsMatch(input, RegexUserMessageData))
        return ParseInputString(input, UserMessageDataLayout.DataSize);

      if (Regex.IsMatch(input, RegexUserUsbCtypeMessageData))
        return ParseInputString(input, UsbCUserMessageDataLayout.DataSize);

      if (Regex.IsMatch(input, RegexFanFailureUserMessageData))
        return ParseInputString(input, FanFailureUserMessageDataLayout.DataSize);

      // This is the only failure report for malformed input; both public entry points then get
      // null and do nothing further.
      Logger.TryWriteLogText(string.Format("Invalid User Message Data: {0}", input), EventLogEntryType.Error, "GUI-RE1");
      return null;
    }

    /// <summary>
    /// Converts input string and returns parsed user message data
    /// </summary>
    ushort[] ParseInputString(string input, int size)
    {
      // The array length comes from the layout whose pattern matched, so the input is exactly four
      // times as many characters as the array has words.
      var data = new ushort[size];
      for (int i = 0; i < size; i++)
      {
        // Word i comes from characters 4i through 4i+3, read as unsigned hex. For example, "00A1"
        // becomes 0x00A1, which is 161. The regex already guarantees four hex digits per word, so
        // Parse cannot overflow here.
        data[i] = UInt16.Parse(input.Substring(i * 4, 4), System.Globalization.NumberStyles.HexNumber);
      }
      return data;
    }

    AlertsContent ParseData(ushort[] data)
    {
      // The category is read at the UserMessageDataLayout position whichever of the three lengths
      // matched. A value outside UserMessageCategory returns null before the cast, so an unknown
      // category produces no alert.
      if (!Enum.IsDefined(typeof(UserMessageCategory), data[UserMessageDataLayout.Category]))
        return null;

      var category = (UserMessageCategory)data[UserMessageDataLayout.Category];
      // Each category goes to its own Process handler. Adapter and battery handlers take the
      // category as an argument because it changes the wording, not the selection.
      switch (category)
      {
        // Notebook and dock adapter messages share one handler. The category only selects the
        // "system" or "docking station" label placed in the cause text.
        case UserMessageCategory.NotebookAdapter:
          return ProcessSingleAdapterMessage(UserMessageCategory.NotebookAdapter, data);
        case UserMessageCategory.DockAdapter:
          return ProcessSingleAdapterMessage(UserMessageCategory.DockAdapter, data);
        case UserMessageCategory.DualAdapter:
          return ProcessDualAdapterMessage(data);
        // All three battery categories share one selector. The category matters only for the
        // unknown-battery wording in ProcessBatteryCause.
        case UserMessageCategory.NotebookBattery:
          return ProcessBatteryMessage(UserMessageCategory.NotebookBattery, data);
        case UserMessageCategory.SliceBattery:
          return ProcessBatteryMessage(UserMessageCategory.SliceBattery, data);
        case UserMessageCategory.DualBattery:
          return ProcessBatteryMessage(UserMessageCategory.DualBattery, data);
        case UserMessageCategory.Dock:
          return ProcessDockMessage(data);
        case UserMessageCategory.UsbCtypeStatus:
          return ProcessUsbCtypeMessage(data);
        case UserMessageCategory.FanFailure:
          return ProcessFanFailureMessage(data);
        case UserMessageCategory.DockPower:
          return ProcessDockPowerMessage(data);
        case UserMessageCategory.WirelessCharging:
          return ProcessWirelessChargingMessage(data);
        case UserMessageCategory.PrivacyScreen:
          return ProcessPrivacyScreenMessage(data);
        case UserMessageCategory.USTTModeChange:
          return ProcessUSTTModeChangeMessage(data);
        // A category that is defined in the enum but has no case here yields no alert.
        default:
          return null;
      }
    }

    /// <summary>
    /// Mirrors ParseData case by case, so the same message selects the same alert types on both
    /// paths. Undefined categories return silently.
    /// </summary>
    void SetUserSetting(ushort[] data)
    {
      if (!Enum.IsDefined(typeof(UserMessageCategory), data[UserMessageDataLayout.Category]))
        return;

      var category = (UserMessageCategory)data[UserMessageDataLayout.Category];
      switch (category)
      {
        case UserMessageCategory.NotebookAdapter:
          SetUserSettingSingleAdapterMessage(UserMessageCategory.NotebookAdapter, data);
          break;
        case UserMessageCategory.DockAdapter:
          SetUserSettingSingleAdapterMessage(UserMessageCategory.DockAdapter, data);
          break;
        case UserMessageCategory.DualAdapter:
          SetUserSettingDualAdapterMessage(data);
          break;
        case UserMessageCategory.NotebookBattery:
          // Battery settings do not depend on the category, because ProcessBatteryAlertType reads
          // only the cause word.
          SetUserSettingBatteryMessage(data);
          break;
        case UserMessageCategory.SliceBattery:
          SetUserSettingBatteryMessage(data);
          break;
        case UserMessageCategory.DualBattery:
          SetUserSettingBatteryMessage(data);
          break;
        case UserMessageCategory.Dock:
          SetUserSettingDockMessage(data);
          break;
        case UserMessageCategory.UsbCtypeStatus:
          SetUserSettingUsbCtypeMessage(data);
          break;
        case UserMessageCategory.FanFailure:
          SetUserSettingFanFailureMessage(data);
          break;
        case UserMessageCategory.DockPower:
          SetUserSettingDockPowerMessage(data);
          break;
        case UserMessageCategory.WirelessCharging:
          SetUserSettingWirelessChargingMessage(data);
          break;
        case UserMessageCategory.PrivacyScreen:
          SetUserSettingPrivacyScreenMessage(data);
          break;
        case UserMessageCategory.USTTModeChange:
          SetUserSettingUSTTModeChangeMessage(data);
          break;
        // Categories without a case change no setting.
        default:
          break;
      }
    }

    #region Alert Content Helper Methods

    /// <summary>
    /// The key is "local" followed by the enum member's name. For example,
    /// AdapterCause.BelowSystemMinimum becomes "localBelowSystemMinimum". A missing resource, an
    /// empty one, or one that is not a string all give string.Empty, and GetAlertContent treats
    /// that as no alert.
    /// </summary>
    string FindStringResource(Enum name)
    {
      string value = string.Empty;
      
      // The type pattern treats a resource of any other type the same as a missing one.
      if (_app.TryFindResource(string.Format("local{0}", name)) is string rc && !string.IsNullOrEmpty(rc))
      {
        value = rc;
      }
      
      return value;
    }

    /// <summary>
    /// Same lookup as the Enum overload, but the caller supplies the full key including any "local"
    /// prefix.
    /// </summary>
    string FindStringResource(string name)
    {
      string value = string.Empty;
      
      if (_app.TryFindResource(name) is string rc && !string.IsNullOrEmpty(rc))
      {
        value = rc;
      }
      
      return value;
    }

    /// <summary>
    /// The key is "localUrl" followed by the enum member's name. A missing or empty entry gives
    /// string.Empty, not null, so the content can carry an empty url.
    /// </summary>
    string FindUrlResource(Enum name)
    {
      string value = string.Empty;
      
      if (_app.TryFindResource(string.Format("localUrl{0}", name)) is string rc && !String.IsNullOrEmpty(rc))
      {
        value = rc;
      }
      
      return value;
    }

    /// <summary>
    /// NotebookAdapter and NotebookBattery map to "localSystem", DockAdapter and Dock map to
    /// "localDockingStation", and every other category maps to "localUnknown". Each result is
    /// substituted into the {0} slot of the adapter cause templates.
    /// </summary>
    string CategoryToString(UserMessageCategory category)
    {
      string value = string.Empty;
      switch (category)
      {
        case UserMessageCategory.NotebookAdapter:
        case UserMessageCategory.NotebookBattery:
          value = FindStringResource("localSystem");
          break;
        case UserMessageCategory.DockAdapter:
        case UserMessageCategory.Dock:
          value = FindStringResource("localDockingStation");
          break;
        default:
          value = FindStringResource("localUnknown");
          break;
      }
      return value;
    }

    /// <summary>
    /// Checks whether AlertType has OK Button
    /// </summary>
    bool IsOKButton(AlertType type)
    {
      switch (type)
      {
        case AlertType.PrivacyScreenIsOff:
        case AlertType.PrivacyScreenIsOn:
        case AlertType.TurboModeIsOff:
        case AlertType.TurboModeIsOn:
          return false;
        default:
          return true;
      }
    }

    /// <summary>
    /// Builds the alert content for a single AlertType
    /// </summary>
    AlertsContent GetAlertContent(string message, AlertType type, int duration = 0, string url = null)
    {
      // Wraps the type in a one-element list so the single-type paths share the list logic,
      // including the empty-message rejection and the timeout rules.
      return GetAlertContent(message, new List<AlertType> { type }, duration, url); 
    }

    /// <summary>
    /// Sets AlertType per User Settings
    /// </summary>
    void SetAlertSetting(AlertType type)
    {
      // Besides the provider setting, an unknown-battery setting also stores the current local
      // time in the registry as text in the current culture's format. The list overload skips this
      // step, but only adapter paths use that overload, and they never produce UnknownBattery.
      _provider.SetAlertUserSetting(type);
      if (type == AlertType.UnknownBattery)
        RegistryEx.SaveValue<string>(RegistryPath.Alerts.UnknownBatteryAlertLastDisplayed, DateTime.Now.ToString(), true);
    }

    /// <summary>
    /// Builds the alert content for a list of AlertTypes
    /// </summary>
    AlertsContent GetAlertContent(string message, List<AlertType> types, int duration = 0, string url = null)
    {
      // An empty message means the cause resource was missing or empty, or the type had no
      // wording. Returning null makes ParseAlerts report no alert even though an alert type was
      // selected and is switched on.
      if (string.IsNullOrEmpty(message))
        return null;

      // The alert can be dismissed if at least one type is not read-only. For example, with one
      // read-only type and one editable type, cancelable is true.
      bool cancelable = types.Any(alert => !_provider.IsAlertReadOnly(alert));
      bool hasOkay = types.Any(alert => IsOKButton(alert));
      // A nonzero registry timeout overrides everything. When it reads 0, a positive duration from
      // the caller is used, otherwise the default. For example: registry 0 and privacy's duration
      // of 3 gives 3; registry 0 and duration 0 gives 10; registry 7 gives 7 whatever the caller
      // passed.
      var time = RegistryEx.ReadValue<int>(RegistryPath.Alerts.Timeout);
      if (time == 0)
        time = duration > 0 ? duration : DEFAULT_ALERTS_EXPIRATION;
      
      // The title depends on cancelable: the header title resource when the alert can be
      // dismissed, the brand resource when every type is read-only.
      return new AlertsContent(cancelable ? FindStringResource("localHeaderTitle") : FindStringResource("localBrand"), message, url, hasOkay, cancelable, time);
    }

    /// <summary>
    /// Sets AlertType per User Settings
    /// </summary>
    void SetAlertSetting(List<AlertType> types)
    {
      // Applies each type in order with no per-type side effects, unlike the single-type overload.
      types.ForEach(alert => _provider.SetAlertUserSetting(alert));
    }

    #endregion

    #region Single Adapter Processing Methods

    /// <summary>
    /// Returns null when no enabled adapter alert applies. Otherwise the cause text and the remedy
    /// text are joined with a space. If the cause text is empty, the message stays empty and
    /// GetAlertContent returns null.
    /// </summary>
    AlertsContent ProcessSingleAdapterMessage(UserMessageCategory category, ushort[] data)
    {
      var types = ProcessSingleAdapterAlertTypes(data);
      if (types.Count > 0)
      {
        var msgCause = string.Empty;

        var cause = ProcessSingleAdapterCause(category, types);
        if (!String.IsNullOrEmpty(cause))
        {
          var remedy = ProcessAdapterRemedy(data);
          // When no remedy flag is set the remedy is empty, so the message is the cause followed
          // by a trailing space.
          msgCause = string.Format("{0} {1}", cause, remedy);
        }

        return GetAlertContent(msgCause, types);
      }

      return null;
    }

    List<AlertType> ProcessSingleAdapterAlertTypes(ushort[] data)
    {
      var types = new List<AlertType>();
      // Each cause flag is tested on its own, so one message can yield up to three types. A flag
      // adds its type only when that alert is switched on. The Notebook-prefixed types are used
      // for dock adapter messages too; only the wording differs.
      var cause = (AdapterCause)data[UserMessageDataLayout.Cause];
      if (cause.HasFlag(AdapterCause.BelowMinimumForExpressCharge) && _provider.IsAlertOn(AlertType.NotebookAdapterBelowMinimumForExpressCharge))
      {
        types.Add(AlertType.NotebookAdapterBelowMinimumForExpressCharge);
      };
      if (cause.HasFlag(AdapterCause.BelowSystemMinimum) && _provider.IsAlertOn(AlertType.NotebookAdapterBelowSystemMinimum))
      {
        types.Add(AlertType.NotebookAdapterBelowSystemMinimum);
      };
      if (cause.HasFlag(AdapterCause.AdapterUnknown) && _provider.IsAlertOn(AlertType.NotebookAdapterUnknown))
      {
        types.Add(AlertType.NotebookAdapterUnknown);
      };
      return types;
    }

    string ProcessSingleAdapterCause(UserMessageCategory category, List<AlertType> types)
    {
      var msgCause = string.Empty;
      var categoryValue = CategoryToString(category);
      if (!types.Contains(AlertType.NotebookAdapterNotSupported))
      {
        // For the text, the first matching rule wins: both minimum flags give the combined
        // template, then express charge alone, then system minimum alone, then unknown adapter.
        // For example, types {ExpressCharge, SystemMinimum, Unknown} give the combined text; the
        // unknown type gets no text but still counts toward cancelable and the OK button.
        if (types.Contains(AlertType.NotebookAdapterBelowSystemMinimum) && types.Contains(AlertType.NotebookAdapterBelowMinimumForExpressCharge))
          msgCause = string.Format(FindStringResource("localBelowMinimumForSystemAndExpressCharge"), categoryValue);
        else if (types.Contains(AlertType.NotebookAdapterBelowMinimumForExpressCharge))
          msgCause = string.Format(FindStringResource(AdapterCause.BelowMinimumForExpressCharge), categoryValue);
        else if (types.Contains(AlertType.NotebookAdapterBelowSystemMinimum))
          msgCause = string.Format(FindStringResource(AdapterCause.BelowSystemMinimum), categoryValue);
        else if (types.Contains(AlertType.NotebookAdapterUnknown))
          msgCause = string.Format(FindStringResource(AdapterCause.AdapterUnknown), categoryValue);
      }

      // Empty when no rule matched, which leaves the whole alert out.
      return msgCause;
    }

    string ProcessAdapterRemedy(ushort[] data)
    {
      var message = string.Empty;
      // The remedy word is read as AdapterRemedy flags. Only AttachCorrectWattageAdapter produces
      // text, with the Info2 word formatted as a decimal number into {0}. For example, Info2
      // 0x0041 is shown as 65.
      var remedy = (AdapterRemedy)data[UserMessageDataLayout.Remedy];
      if (remedy.HasFlag(AdapterRemedy.AttachCorrectWattageAdapter))
      {
        message = string.Format(FindStringResource(AdapterRemedy.AttachCorrectWattageAdapter), data[UserMessageDataLayout.Info2]);
      }
      return message;
    }

    void SetUserSettingSingleAdapterMessage(UserMessageCategory category, ushort[] data)
    {
      // Uses the same selector as ProcessSingleAdapterMessage, so only switched-on alerts named by
      // the cause flags are recorded.
      var types = ProcessSingleAdapterAlertTypes(data);
      if (types.Count > 0)
      {
        SetAlertSetting(types); 
      }
    }

    #endregion

    #region Dual Adapter Processing Methods

    /// <summary>
    /// Same shape as the single adapter path, except the raw cause flags are also passed on so the
    /// text can say whether the dock or the notebook adapter is at fault.
    /// </summary>
    AlertsContent ProcessDualAdapterMessage(ushort[] data)
    {
      var types = ProcessDualAdapterAlertTypes(data);
      if (types.Count > 0)
      {
        var msgCause = string.Empty;

        // The cause word is cast twice, once in the selector and once here, because
        // ProcessDualAdapterCause needs the dock-versus-notebook bits that the type list drops.
        var cause = ProcessDualAdapterCause(types, (DualAdapterCause)data[UserMessageDataLayout.Cause]);
        if (!String.IsNullOrEmpty(cause))
        {
          var remedy = ProcessAdapterRemedy(data);
          msgCause = string.Format("{0} {1}", cause, remedy);
        }

        return GetAlertContent(msgCause, types);
      }

      return null;
    }

    List<AlertType> ProcessDualAdapterAlertTypes(ushort[] data)
    {
      var types = new List<AlertType>();
      // The dock and notebook variants of each fault map to the same alert type, so a dual message
      // gives at most three types. Each type is added once, even when both adapters report that
      // fault.
      var cause = (DualAdapterCause)data[UserMessageDataLayout.Cause];
      if (cause.HasFlag(DualAdapterCause.DockAdapterUnknown) || cause.HasFlag(DualAdapterCause.NotebookAdapterUnknown))
      {
        if (_provider.IsAlertOn(AlertType.NotebookAdapterUnknown))
        {
          types.Add(AlertType.NotebookAdapterUnknown);
        };
      }
      if (cause.HasFlag(DualAdapterCause.DockAdapterBelowMinimumForExpressCharge) || cause.HasFlag(DualAdapterCause.NotebookAdapterBelowMinimumForExpressCharge))
      {
        if (_provider.IsAlertOn(AlertType.NotebookAdapterBelowMinimumForExpressCharge))
        {
          types.Add(AlertType.NotebookAdapterBelowMinimumForExpressCharge);
        };
      }
      if (cause.HasFlag(DualAdapterCause.DockAdapterBelowSystemMinimum) || cause.HasFlag(DualAdapterCause.NotebookAdapterBelowSystemMinimum))
      {
        if (_provider.IsAlertOn(AlertType.NotebookAdapterBelowSystemMinimum))
        {
          types.Add(AlertType.NotebookAdapterBelowSystemMinimum);
        };
      }
      return types;
    }

    string ProcessDualAdapterCause(List<AlertType> types, DualAdapterCause cause)
    {
      var msgCause = string.Empty;
      // The branches run from most to least specific and each returns at once, so only one
      // sentence is produced. Here the label follows the dock express-charge bit alone. For
      // example, NotebookBelowSystemMinimum with DockBelowMinimumForExpressCharge gives the
      // combined text with the docking station label.
      if (types.Contains(AlertType.NotebookAdapterBelowMinimumForExpressCharge) && types.Contains(AlertType.NotebookAdapterBelowSystemMinimum))
      {
        var category = cause.HasFlag(DualAdapterCause.DockAdapterBelowMinimumForExpressCharge) ? CategoryToString(UserMessageCategory.DockAdapter) : CategoryToString(UserMessageCategory.NotebookAdapter);
        msgCause = String.Format(FindStringResource("localBelowMinimumForSystemAndExpressCharge"), category);
        return msgCause;
      }
      // Reached only when the system minimum type is absent; the label again follows the dock
      // express-charge bit.
      if (types.Contains(AlertType.NotebookAdapterBelowMinimumForExpressCharge))
      {
        var category = cause.HasFlag(DualAdapterCause.DockAdapterBelowMinimumForExpressCharge) ? CategoryToString(UserMessageCategory.DockAdapter) : CategoryToString(UserMessageCategory.NotebookAdapter);
        msgCause = String.Format(FindStringResource(AdapterCause.BelowMinimumForExpressCharge), category);
        return msgCause;
      }
      // For a system-minimum-only fault the label follows the dock system-minimum bit instead.
      if (types.Contains(AlertType.NotebookAdapterBelowSystemMinimum))
      {
        var category = cause.HasFlag(DualAdapterCause.DockAdapterBelowSystemMinimum) ? CategoryToString(UserMessageCategory.DockAdapter) : CategoryToString(UserMessageCategory.NotebookAdapter);
        msgCause = String.Format(FindStringResource(AdapterCause.BelowSystemMinimum), category);
        return msgCause;
      }
      // Lowest priority. An unknown adapter gets text only when neither minimum type was selected.
      if (types.Contains(AlertType.NotebookAdapterUnknown))
      {
        var category = cause.HasFlag(DualAdapterCause.DockAdapterUnknown) ? CategoryToString(UserMessageCategory.DockAdapter) : CategoryToString(UserMessageCategory.NotebookAdapter);
        msgCause = String.Format(FindStringResource(AdapterCause.AdapterUnknown), category);
        return msgCause;
      }
      // An empty result makes GetAlertContent return null for the whole alert.
      return msgCause;
    }

    void SetUserSettingDualAdapterMessage(ushort[] data)
    {
      // Records the same types that ProcessDualAdapterMessage would show.
      var types = ProcessDualAdapterAlertTypes(data);
      if (types.Count > 0)
      {
        SetAlertSetting(types);
      }
    }

    #endregion

    #region Battery Processing Methods

    /// <summary>
    /// Battery messages select one type, not a list. Only the unknown-battery type carries a link;
    /// every other type passes a null url.
    /// </summary>
    AlertsContent ProcessBatteryMessage(UserMessageCategory category, ushort[] data)
    {
      var type = ProcessBatteryAlertType(data);
      if (type != AlertType.Default)
      {
        var msgCause = ProcessBatteryCause(category, type);
        var url = ProcessBatteryTypeUrl(type);
        return GetAlertContent(msgCause, type, 0, url);
      }

      return null;
    }

    /// <summary>
    /// The link for an unknown battery comes from a plain "local" string key, not FindUrlResource,
    /// so a missing entry gives string.Empty rather than null.
    /// </summary>
    string ProcessBatteryTypeUrl(AlertType type)
    {
      string url = null;
      if (type == AlertType.UnknownBattery)
        url = FindStringResource("localBatteryURLInformation");

      return url;
    }

    AlertType ProcessBatteryAlertType(ushort[] data)
    {
      // The first set flag in this order decides the result. If that alert is switched off, the
      // result is Default and lower flags are not checked. For example, BatteryUnknown plus
      // HealthPoor_Replace with the unknown-battery alert off gives no alert at all.
      var cause = (BatteryCause)data[UserMessageDataLayout.Cause];
      if (cause.HasFlag(BatteryCause.BatteryUnknown))
      {
        return !_provider.IsAlertOn(AlertType.UnknownBattery) ? AlertType.Default : AlertType.UnknownBattery;
      }
      else if (cause.HasFlag(BatteryCause.CommunicationIssue))
      {
        return !_provider.IsAlertOn(AlertType.CommunicationIssue) ? AlertType.Default : AlertType.CommunicationIssue;
      }
      else if (cause.HasFlag(BatteryCause.HealthError_PermFail))
      {
        return !_provider.IsAlertOn(AlertType.HealthError_PermFail) ? AlertType.Default : AlertType.HealthError_PermFail;
      }
      else if (cause.HasFlag(BatteryCause.HealthFair_Caution2))
      {
        return !_provider.IsAlertOn(AlertType.HealthFair_Caution2) ? AlertType.Default : AlertType.HealthFair_Caution2;
      }
      else if (cause.HasFlag(BatteryCause.HealthGood_Caution1))
      {
        return !_provider.IsAlertOn(AlertType.HealthGood_Caution1) ? AlertType.Default : AlertType.HealthGood_Caution1;
      }
      else if (cause.HasFlag(BatteryCause.HealthPoor_Replace))
      {
        return !_provider.IsAlertOn(AlertType.HealthPoor_Replace) ? AlertType.Default : AlertType.HealthPoor_Replace;
      }
      else if (cause.HasFlag(BatteryCause.ReserveBatteryInsufficiantPower))
      {
        return !_provider.IsAlertOn(AlertType.ReserveBatteryInsufficiantPower) ? AlertType.Default : AlertType.ReserveBatteryInsufficiantPower;
      }
      else if (cause.HasFlag(BatteryCause.UnsupportedBatterySlice))
      {
        return !_provider.IsAlertOn(AlertType.UnsupportedBatterySlice) ? AlertType.Default : AlertType.UnsupportedBatterySlice;
      }

      return AlertType.Default;
    }

    string ProcessBatteryCause(UserMessageCategory category, AlertType type)
    {
      string message = string.Empty;
      // Only the unknown-battery text depends on the category. Any other category leaves the
      // message empty, and GetAlertContent then returns null.
      if (type == AlertType.UnknownBattery)
      {
        switch (category)
        {
          case UserMessageCategory.NotebookBattery:
            message = FindStringResource("localNotebookBatteryUnknown");
            break;
          case UserMessageCategory.SliceBattery:
            message = FindStringResource("localSliceBatteryUnknown");
            break;
          case UserMessageCategory.DualBattery:
            message = FindStringResource("localDualBatteryUnknown");
            break;
          default:
            break;
        }
      }
      else if (type == AlertType.CommunicationIssue)
      {
        // Every other type's key comes from the BatteryCause member of the same name, prefixed
        // with "local".
        message = FindStringResource(BatteryCause.CommunicationIssue);
      }
      else if (type == AlertType.HealthGood_Caution1)
      {
        message = FindStringResource(BatteryCause.HealthGood_Caution1);
      }
      else if (type == AlertType.HealthFair_Caution2)
      {
        message = FindStringResource(BatteryCause.HealthFair_Caution2);
      }
      else if (type == AlertType.HealthPoor_Replace)
      {
        message = FindStringResource(BatteryCause.HealthPoor_Replace);
      }
      else if (type == AlertType.HealthError_PermFail)
      {
        message = FindStringResource(BatteryCause.HealthError_PermFail);
      }
      else if (type == AlertType.ReserveBatteryInsufficiantPower)
      {
        message = FindStringResource(BatteryCause.ReserveBatteryInsufficiantPower);
      }
      else if (type == AlertType.UnsupportedBatterySlice)
      {
        message = FindStringResource(BatteryCause.UnsupportedBatterySlice);
      }
      // Empty for Default or any type not listed, which prevents display.
      return message;
    }

    void SetUserSettingBatteryMessage(ushort[] data)
    {
      // The single-type SetAlertSetting is used here, so an UnknownBattery setting also stamps the
      // registry time.
      var type = ProcessBatteryAlertType(data);
      if (type != AlertType.Default)
      {
        SetAlertSetting(type);
      }
    }

    #endregion

    #region Dock Processing Methods

    /// <summary>
    /// The cause and remedy are joined as in the adapter paths: an empty cause gives an empty
    /// message and no alert.
    /// </summary>
    AlertsContent ProcessDockMessage(ushort[] data)
    {
      var type = ProcessDockAlertType(data);
      if (type != AlertType.Default)
      {
        var msgCause = string.Empty;

        var cause = ProcessDockCause(type);
        if (!String.IsNullOrEmpty(cause))
        {
          var remedy = ProcessDockRemedy(data);
          msgCause = string.Format("{0} {1}", cause, remedy);
        }

        return GetAlertContent(msgCause, type);
      }

      return null;
    }

    AlertType ProcessDockAlertType(ushort[] data)
    {
      // Only the battery-cannot-power-dock flag is recognised; any other dock cause bit gives
      // Default.
      var cause = (DockCause)data[UserMessageDataLayout.Cause];
      if (cause.HasFlag(DockCause.BatteryCannotPowerDockingStation))
      {
        return !_provider.IsAlertOn(AlertType.NotebookBatteryCannotPowerDockingStation) ? AlertType.Default : AlertType.NotebookBatteryCannotPowerDockingStation;
      }

      return AlertType.Default;
    }

    string ProcessDockCause(AlertType type)
    {
      var message = string.Empty;
      if (type == AlertType.NotebookBatteryCannotPowerDockingStation)
      {
        // The key is "localBatteryCannotPowerDockingStation", built from the enum name.
        message = FindStringResource(DockCause.BatteryCannotPowerDockingStation);
      }
      return message;
    }

    string ProcessDockRemedy(ushort[] data)
    {
      var message = string.Empty;
      // The remedy sentence has no numeric placeholder, unlike the adapter remedy.
      var remedy = (DockRemedy)data[UserMessageDataLayout.Remedy];
      if (remedy.HasFlag(DockRemedy.AttachPowerAdapterToDockingStation))
      {
        message = FindStringResource(DockRemedy.AttachPowerAdapterToDockingStation);
      }
      return message;
    }

    void SetUserSettingDockMessage(ushort[] data)
    {
      // Records the setting only when the selector found an enabled dock alert.
      var type = ProcessDockAlertType(data);
      if (type != AlertType.Default)
      {
        SetAlertSetting(type);
      }
    }

    #endregion

    #region USB-C Process Methods

    /// <summary>
    /// USB-C messages select one type. The link depends on the type and is only filled in for the
    /// few types ProcessUsbCtypeUrl lists.
    /// </summary>
    AlertsContent ProcessUsbCtypeMessage(ushort[] data)
    {
      var type = ProcessUsbCtypeAlertType(data);
      if (type != AlertType.Default)
      {
        var msgCause = ProcessUsbCtypeCause(type);
        var url = ProcessUsbCtypeUrl(type);
        return GetAlertContent(msgCause, type, 0, url);
      }

      return null;
    }

    AlertType ProcessUsbCtypeAlertType(ushort[] data)
    {
      // Three words are checked in sequence: billboard, then power, then dock. Within a word, the
      // first set flag in this order decides. A matched flag whose alert is off returns Default at
      // once rather than moving on to later flags or words. Some types call IsAlertOn with an
      // extra false argument, passed as is.
      var usbCtypeBillboardCause = (UsbCtypeBillboardCause)data[UsbCUserMessageDataLayout.BillboardError];
      if (usbCtypeBillboardCause.HasFlag(UsbCtypeBillboardCause.UsbDeviceNotRecognized))
      {
        return !_provider.IsAlertOn(AlertType.UsbDeviceNotRecognized) ? AlertType.Default : AlertType.UsbDeviceNotRecognized;
      }
      else if (usbCtypeBillboardCause.HasFlag(UsbCtypeBillboardCause.UsbPortIncompatibility))
      {
        return !_provider.IsAlertOn(AlertType.UsbPortIncompatibility) ? AlertType.Default : AlertType.UsbPortIncompatibility;
      }
      else if (usbCtypeBillboardCause.HasFlag(UsbCtypeBillboardCause.DisplayPortIncompatibility))
      {
        return !_provider.IsAlertOn(AlertType.DisplayPortIncompatibility) ? AlertType.Default : AlertType.DisplayPortIncompatibility;
      }
      else if (usbCtypeBillboardCause.HasFlag(UsbCtypeBillboardCause.PowerPortIncompatibility))
      {
        return !_provider.IsAlertOn(AlertType.PowerPortIncompatibility) ? AlertType.Default : AlertType.PowerPortIncompatibility;
      }
      else if (usbCtypeBillboardCause.HasFlag(UsbCtypeBillboardCause.DockPortDeviceIncompatibility))
      {
        return !_provider.IsAlertOn(AlertType.DockPortDeviceIncompatibility) ? AlertType.Default : AlertType.DockPortDeviceIncompatibility;
      }
      else if (usbCtypeBillboardCause.HasFlag(UsbCtypeBillboardCause.DockFirmwareUpdateRequiresReboot))
      {
        return !_provider.IsAlertOn(AlertType.DockFirmwareUpdateRequiresReboot) ? AlertType.Default : AlertType.DockFirmwareUpdateRequiresReboot;
      }
      else if (usbCtypeBillboardCause.HasFlag(UsbCtypeBillboardCause.NewDockConnectedFirmwareUpdateRequired))
      {
        return !_provider.IsAlertOn(AlertType.NewDockConnectedFirmwareUpdateRequired, false) ? AlertType.Default : AlertType.NewDockConnectedFirmwareUpdateRequired;
      }
      else if (usbCtypeBillboardCause.HasFlag(UsbCtypeBillboardCause.NewModuleChangeFirmwareUpdateRequired))
      {
        return !_provider.IsAlertOn(AlertType.NewModuleChangeFirmwareUpdateRequired, false) ? AlertType.Default : AlertType.NewModuleChangeFirmwareUpdateRequired;
      }
      else if (usbCtypeBillboardCause.HasFlag(UsbCtypeBillboardCause.DockTbtPortNotSupported))
      {
        return !_provider.IsAlertOn(AlertType.DockTbtPortNotSupported, false) ? AlertType.Default : AlertType.DockTbtPortNotSupported;
      }
      else if (usbCtypeBillboardCause.HasFlag(UsbCtypeBillboardCause.UsbCDisplayPortHasVideoPriority))
      {
        return !_provider.IsAlertOn(AlertType.UsbCDisplayPortHasVideoPriority, false) ? AlertType.Default : AlertType.UsbCDisplayPortHasVideoPriority;
      }

      // Reached only when no billboard flag listed above is set.
      var torritixPowerError = (UsbCtypePowerCause)data[UsbCUserMessageDataLayout.TorritixPowerError];
      if (torritixPowerError.HasFlag(UsbCtypePowerCause.PowerAdapterConnectedToNonPowerInput))
      {
        return !_provider.IsAlertOn(AlertType.PowerAdapterConnectedToNonPowerInput) ? AlertType.Default : AlertType.PowerAdapterConnectedToNonPowerInput;
      }
      else if (torritixPowerError.HasFlag(UsbCtypePowerCause.PortPowerCapabilityBelowDeviceRequirement))
      {
        return !_provider.IsAlertOn(AlertType.PortPowerCapabilityBelowDeviceRequirement) ? AlertType.Default : AlertType.PortPowerCapabilityBelowDeviceRequirement;
      }
      else if (torritixPowerError.HasFlag(UsbCtypePowerCause.DockConnectedToNonPowerInput))
      {
        return !_provider.IsAlertOn(AlertType.DockConnectedToNonPowerInput) ? AlertType.Default : AlertType.DockConnectedToNonPowerInput;
      }
      else if (torritixPowerError.HasFlag(UsbCtypePowerCause.DockCurrentImbalance))
      {
        return !_provider.IsAlertOn(AlertType.DockCurrentImbalance, false) ? AlertType.Default : AlertType.DockCurrentImbalance;
      }

      // Reached only when neither the billboard word nor the power word had a listed flag set.
      var torritixDockError = (UsbCtypeDockCause)data[UsbCUserMessageDataLayout.TorritixDockError];
      if (torritixDockError.HasFlag(UsbCtypeDockCause.DockAttachmentDisabledSystemPort))
      {
        return !_provider.IsAlertOn(AlertType.DockAttachmentDisabledSystemPort) ? AlertType.Default : AlertType.DockAttachmentDisabledSystemPort;
      }
      else if (torritixDockError.HasFlag(UsbCtypeDockCause.MultipleDocksNotSupported))
      {
        return !_provider.IsAlertOn(AlertType.MultipleDocksNotSupported) ? AlertType.Default : AlertType.MultipleDocksNotSupported;
      }
      else if (torritixDockError.HasFlag(UsbCtypeDockCause.UsbCPowerAdapterNotSupported))
      {
        return !_provider.IsAlertOn(AlertType.UsbCPowerAdapterNotSupported) ? AlertType.Default : AlertType.UsbCPowerAdapterNotSupported;
      }
      else if (torritixDockError.HasFlag(UsbCtypeDockCause.UsbCCableCapabilityBelowDockRequirement))
      {
        return !_provider.IsAlertOn(AlertType.UsbCCableCapabilityBelowDockRequirement) ? AlertType.Default : AlertType.UsbCCableCapabilityBelowDockRequirement;
      }
      else if (torritixDockError.HasFlag(UsbCtypeDockCause.UsbCPortCapabilityBelowDockRequirement))
      {
        return !_provider.IsAlertOn(AlertType.UsbCPortCapabilityBelowDockRequirement) ? AlertType.Default : AlertType.UsbCPortCapabilityBelowDockRequirement;
      }
      else if (torritixDockError.HasFlag(UsbCtypeDockCause.UsbCCableIncompatibleWithPort))
      {
        return !_provider.IsAlertOn(AlertType.UsbCCableIncompatibleWithPort) ? AlertType.Default : AlertType.UsbCCableIncompatibleWithPort;
      }
      else if (torritixDockError.HasFlag(UsbCtypeDockCause.UsbCPortPartialFuncitonalitySinglePortOnly))
      {
        return !_provider.IsAlertOn(AlertType.UsbCPortPartialFuncitonalitySinglePortOnly) ? AlertType.Default : AlertType.UsbCPortPartialFuncitonalitySinglePortOnly;
      }
      else if (torritixDockError.HasFlag(UsbCtypeDockCause.UsbCPortPartialFuncitonalityAlternatePortAvailable))
      {
        return !_provider.IsAlertOn(AlertType.UsbCPortPartialFuncitonalityAlternatePortAvailable) ? AlertType.Default : AlertType.UsbCPortPartialFuncitonalityAlternatePortAvailable;
      }
      else if (torritixDockError.HasFlag(UsbCtypeDockCause.UsbCPortSinglePortVideoDataOnly))
      {
        return !_provider.IsAlertOn(AlertType.UsbCPortSinglePortVideoDataOnly) ? AlertType.Default : AlertType.UsbCPortSinglePortVideoDataOnly;
      }
      else if (torritixDockError.HasFlag(UsbCtypeDockCause.UsbCDualCCableIsNotSupported))
      {
        return !_provider.IsAlertOn(AlertType.UsbCDualCCableIsNotSupported) ? AlertType.Default : AlertType.UsbCDualCCableIsNotSupported;
      }
      else if (torritixDockError.HasFlag(UsbCtypeDockCause.UsbCDualCCableIsOnlySupported))
      {
        return !_provider.IsAlertOn(AlertType.UsbCDualCCableIsOnlySupported) ? AlertType.Default : AlertType.UsbCDualCCableIsOnlySupported;
      }
      else if (torritixDockError.HasFlag(UsbCtypeDockCause.UsbCDualCDockIsNotCompatible))
      {
        return !_provider.IsAlertOn(AlertType.UsbCDualCDockIsNotCompatible) ? AlertType.Default : AlertType.UsbCDualCDockIsNotCompatible;
      }
      else if (torritixDockError.HasFlag(UsbCtypeDockCause.UsbCDualCDockNotFirmlyConnected))
      {
        return !_provider.IsAlertOn(AlertType.UsbCDualCDockNotFirmlyConnected, false) ? AlertType.Default : AlertType.UsbCDualCDockNotFirmlyConnected;
      }
      else if (torritixDockError.HasFlag(UsbCtypeDockCause.UsbCDualCDockConnectionLimitation))
      {
        return !_provider.IsAlertOn(AlertType.UsbCDualCDockConnectionLimitation, false) ? AlertType.Default : AlertType.UsbCDualCDockConnectionLimitation;
      }
      else if (torritixDockError.HasFlag(UsbCtypeDockCause.UsbCDockFanFailure))
      {
        return (!_provider.IsAlertOn(AlertType.UsbCDockFanFailure, false)) ? AlertType.Default : AlertType.UsbCDockFanFailure;
      }

      // No listed flag in any of the three words means no alert.
      return AlertType.Default;
    }

    string ProcessUsbCtypeCause(AlertType type)
    {
      var message = string.Empty;
      // Each type's text key is built from the cause enum member of the same name in the word it
      // came from, e.g. "localDockCurrentImbalance". An empty result stops the alert in
      // GetAlertContent.
      switch (type)
      {
        case AlertType.UsbDeviceNotRecognized:
          message = FindStringResource(UsbCtypeBillboardCause.UsbDeviceNotRecognized);
          break;
        case AlertType.UsbPortIncompatibility:
          message = FindStringResource(UsbCtypeBillboardCause.UsbPortIncompatibility);
          break;
        case AlertType.DisplayPortIncompatibility:
          message = FindStringResource(UsbCtypeBillboardCause.DisplayPortIncompatibility);
          break;
        case AlertType.PowerPortIncompatibility:
          message = FindStringResource(UsbCtypeBillboardCause.PowerPortIncompatibility);
          break;
        case AlertType.DockPortDeviceIncompatibility:
          message = FindStringResource(UsbCtypeBillboardCause.DockPortDeviceIncompatibility);
          break;
        case AlertType.DockFirmwareUpdateRequiresReboot:
          message = FindStringResource(UsbCtypeBillboardCause.DockFirmwareUpdateRequiresReboot);
          break;
        case AlertType.NewDockConnectedFirmwareUpdateRequired:
          message = FindStringResource(UsbCtypeBillboardCause.NewDockConnectedFirmwareUpdateRequired);
          break;
        case AlertType.NewModuleChangeFirmwareUpdateRequired:
          message = FindStringResource(UsbCtypeBillboardCause.NewModuleChangeFirmwareUpdateRequired);
          break;
        case AlertType.DockTbtPortNotSupported:
          message = FindStringResource(UsbCtypeBillboardCause.DockTbtPortNotSupported);
          break;
        case AlertType.UsbCDisplayPortHasVideoPriority:
          message = FindStringResource(UsbCtypeBillboardCause.UsbCDisplayPortHasVideoPriority);
          break;
        case AlertType.PowerAdapterConnectedToNonPowerInput:
          message = FindStringResource(UsbCtypePowerCause.PowerAdapterConnectedToNonPowerInput);
          break;
        case AlertType.PortPowerCapabilityBelowDeviceRequirement:
          message = FindStringResource(UsbCtypePowerCause.PortPowerCapabilityBelowDeviceRequirement);
          break;
        case AlertType.DockConnectedToNonPowerInput:
          message = FindStringResource(UsbCtypePowerCause.DockConnectedToNonPowerInput);
          break;
        case AlertType.DockCurrentImbalance:
          message = FindStringResource(UsbCtypePowerCause.DockCurrentImbalance);
          break;
        case AlertType.DockAttachmentDisabledSystemPort:
          message = FindStringResource(UsbCtypeDockCause.DockAttachmentDisabledSystemPort);
          break;
        case AlertType.MultipleDocksNotSupported:
          message = FindStringResource(UsbCtypeDockCause.MultipleDocksNotSupported);
          break;
        case AlertType.UsbCPowerAdapterNotSupported:
          message = FindStringResource(UsbCtypeDockCause.UsbCPowerAdapterNotSupported);
          break;
        case AlertType.UsbCCableCapabilityBelowDockRequirement:
          message = FindStringResource(UsbCtypeDockCause.UsbCCableCapabilityBelowDockRequirement);
          break;
        case AlertType.UsbCPortCapabilityBelowDockRequirement:
          message = FindStringResource(UsbCtypeDockCause.UsbCPortCapabilityBelowDockRequirement);
          break;
        case AlertType.UsbCCableIncompatibleWithPort:
          message = FindStringResource(UsbCtypeDockCause.UsbCCableIncompatibleWithPort);
          break;
        case AlertType.UsbCPortPartialFuncitonalitySinglePortOnly:
          message = FindStringResource(UsbCtypeDockCause.UsbCPortPartialFuncitonalitySinglePortOnly);
          break;
        case AlertType.UsbCPortPartialFuncitonalityAlternatePortAvailable:
          message = FindStringResource(UsbCtypeDockCause.UsbCPortPartialFuncitonalityAlternatePortAvailable);
          break;
        // This type maps to empty text, which GetAlertContent turns into a null result.
        case AlertType.UsbCCpAlternateModeInitialization:
          message = string.Empty;
          break;
        case AlertType.UsbCPortSinglePortVideoDataOnly:
          message = FindStringResource(UsbCtypeDockCause.UsbCPortSinglePortVideoDataOnly);
          break;
        case AlertType.UsbCDualCCableIsNotSupported:
          message = FindStringResource(UsbCtypeDockCause.UsbCDualCCableIsNotSupported);
          break;
        case AlertType.UsbCDualCCableIsOnlySupported:
          message = FindStringResource(UsbCtypeDockCause.UsbCDualCCableIsOnlySupported);
          break;
        case AlertType.UsbCDualCDockIsNotCompatible:
          message = FindStringResource(UsbCtypeDockCause.UsbCDualCDockIsNotCompatible);
          break;
        case AlertType.UsbCDualCDockNotFirmlyConnected:
          message = FindStringResource(UsbCtypeDockCause.UsbCDualCDockNotFirmlyConnected);
          break;
        case AlertType.UsbCDualCDockConnectionLimitation:
          message = FindStringResource(UsbCtypeDockCause.UsbCDualCDockConnectionLimitation);
          break;
        case AlertType.UsbCDockFanFailure:
          message = FindStringResource(UsbCtypeDockCause.UsbCDockFanFailure);
          break;
        default:
          break;
      }
      return message;
    }

    string ProcessUsbCtypeUrl(AlertType type)
    {
      string url = null;
      // Five types get a link keyed "localUrl" plus the member name. All other types keep null, so
      // their alert carries no link.
      switch (type)
      {
        case AlertType.NewDockConnectedFirmwareUpdateRequired:
          url = FindUrlResource(UsbCtypeBillboardCause.NewDockConnectedFirmwareUpdateRequired);
          break;
        case AlertType.NewModuleChangeFirmwareUpdateRequired:
          url = FindUrlResource(UsbCtypeBillboardCause.NewModuleChangeFirmwareUpdateRequired);
          break;
        case AlertType.DockPortDeviceIncompatibility:
          url = FindUrlResource(UsbCtypeBillboardCause.DockPortDeviceIncompatibility);
          break;
        case AlertType.UsbCCableCapabilityBelowDockRequirement:
          url = FindUrlResource(UsbCtypeDockCause.UsbCCableCapabilityBelowDockRequirement);
          break;
        case AlertType.UsbCPortCapabilityBelowDockRequirement:
          url = FindUrlResource(UsbCtypeDockCause.UsbCPortCapabilityBelowDockRequirement);
          break;
        case AlertType.UsbCCpAlternateModeInitialization:
          url = null;
          break;
        default:
          break;
      }
      return url;
    }

    void SetUserSettingUsbCtypeMessage(ushort[] data)
    {
      // Records the setting for the first matching flag only, following the same priority as the
      // display path.
      AlertType type = ProcessUsbCtypeAlertType(data);

      if (type != AlertType.Default)
      {
        SetAlertSetting(type);
      }
    }

    #endregion

    #region Fan Failure Processing Methods

    /// <summary>
    /// Fan failures select one type and never carry a link.
    /// </summary>
    AlertsContent ProcessFanFailureMessage(ushort[] data)
    {
      var type = ProcessFanFailureType(data);
      if (type != AlertType.Default)
      {
        var msgCause = ProcessFanFailureCause(type);
        return GetAlertContent(msgCause, type, 0, null);
      }

      return null;
    }

    AlertType ProcessFanFailureType(ushort[] data)
    {
      // Catastrophic is checked first, then GPU, then CPU, so when both minimal flags are set only
      // the GPU alert is considered.
      var cause = (FanFailureCause)data[FanFailureUserMessageDataLayout.Cause];
      if (cause.HasFlag(FanFailureCause.CatastrophicFanFailure))
      {
        return !_provider.IsAlertOn(AlertType.CatastrophicFanFailure) ? AlertType.Default : AlertType.CatastrophicFanFailure;
      }
      else if (cause.HasFlag(FanFailureCause.MinimalGpuFanFailure))
      {
        return !_provider.IsAlertOn(AlertType.MinimalGpuFanFailure) ? AlertType.Default : AlertType.MinimalGpuFanFailure;
      }
      else if (cause.HasFlag(FanFailureCause.MinimalCpuFanFailure))
      {
        return !_provider.IsAlertOn(AlertType.MinimalCpuFanFailure) ? AlertType.Default : AlertType.MinimalCpuFanFailure;
      }
      return AlertType.Default;
    }

    string ProcessFanFailureCause(AlertType type)
    {
      string message = string.Empty;
      // The catastrophic failure has its own sentence, while the two minimal failures share one
      // template.
      if (type == AlertType.CatastrophicFanFailure)
      {
        message = FindStringResource(FanFailureCause.CatastrophicFanFailure);
      }
      else if (type == AlertType.MinimalCpuFanFailure)
      {
        // The CPU and GPU cases differ only in the fan name placed into {0} of the shared
        // template.
        var messageTemplate = FindStringResource("localMinimalFanFailure");
        var fanType = FindStringResource("localCpu");
        message = string.Format(messageTemplate, fanType);
      }
      else if (type == AlertType.MinimalGpuFanFailure)
      {
        var messageTemplate = FindStringResource("localMinimalFanFailure");
        var fanType = FindStringResource("localGpu");
        message = string.Format(messageTemplate, fanType);
      }
      return message;
    }

    void SetUserSettingFanFailureMessage(ushort[] data)
    {
      // Same priority as the display path, so only one fan alert setting is recorded per message.
      var type = ProcessFanFailureType(data);
      if (type != AlertType.Default)
      {
        SetAlertSetting(type);
      }
    }

    #endregion

    #region Dock Power Processing Methods

    /// <summary>
    /// Built like the adapter paths: cause plus a space plus remedy, with no alert when the cause
    /// text is empty.
    /// </summary>
    AlertsContent ProcessDockPowerMessage(ushort[] data)
    {
      var type = ProcessDockPowerType(data);
      if (type != AlertType.Default)
      {
        var msgCause = String.Empty;

        var cause = ProcessDockPowerCause(type);
        if (!String.IsNullOrEmpty(cause))
        {
          var remedy = ProcessDockPowerRemedy(data);
          msgCause = string.Format("{0} {1}", cause, remedy);
        }

        return GetAlertContent(msgCause, type);
      }

      return null;
    }

    AlertType ProcessDockPowerType(ushort[] data)
    {
      // The cause word is read as AdapterCause flags, and only BelowSystemMinimum counts. It maps
      // to the dock-specific alert type rather than the notebook one used by the adapter
      // categories.
      var cause = (AdapterCause)data[UserMessageDataLayout.Cause];
      if (cause.HasFlag(AdapterCause.BelowSystemMinimum))
      {
        return !_provider.IsAlertOn(AlertType.DockAdapterBelowSystemMinimum) ? AlertType.Default : AlertType.DockAdapterBelowSystemMinimum;
      };
      return AlertType.Default;
    }

    string ProcessDockPowerCause(AlertType type)
    {
      string message = string.Empty;
      if (type == AlertType.DockAdapterBelowSystemMinimum)
      {
        // The key comes from the AlertType name, giving "localDockAdapterBelowSystemMinimum",
        // unlike the other paths, which key by cause enum names.
        message = FindStringResource(AlertType.DockAdapterBelowSystemMinimum);
      }
      return message;
    }

    string ProcessDockPowerRemedy(ushort[] data)
    {
      var message = string.Empty;
      var remedy = (AdapterRemedy)data[UserMessageDataLayout.Remedy];
      if (remedy.HasFlag(AdapterRemedy.AttachCorrectWattageAdapter))
      {
        // Same flag and Info2 value as ProcessAdapterRemedy but a different template, so dock
        // power alerts ask for an additional adapter rather than a replacement.
        message = string.Format(FindStringResource("localAttachAdditionalPowerAdapterToSystem"), data[UserMessageDataLayout.Info2]);
      }
      return message;
    }

    void SetUserSettingDockPowerMessage(ushort[] data)
    {
      // Records the dock adapter alert setting under the same single-flag rule as display.
      var type = ProcessDockPowerType(data);
      if (type != AlertType.Default)
      {
        SetAlertSetting(type); 
      }
    }

    #endregion

    #region Wireless Charging Processing Methods

    AlertsContent ProcessWirelessChargingMessage(ushort[] data)
    {
      // Wireless charging alerts use the default expiration and no link.
      var type = ProcessWirelessChargingAlertType(data);
      if (type != AlertType.Default)
      {
        var msgCause = ProcessWirelessChargingCause(type);
        return GetAlertContent(msgCause, type, 0, null);
      }

      return null;
    }

    AlertType ProcessWirelessChargingAlertType(ushort[] data)
    {
      // The thermal issue is checked before coil offset, so when both bits are set only the
      // thermal alert is considered.
      var cause = (WirelessChargingCause)data[WirelessChargingUserMessageDataLayout.Cause];
      if (cause.HasFlag(WirelessChargingCause.WirelessChargingThermalIssue))
      {
        return !_provider.IsAlertOn(AlertType.WirelessChargingThermalIssue) ? AlertType.Default : AlertType.WirelessChargingThermalIssue;
      }
      else if (cause.HasFlag(WirelessChargingCause.WirelessChargingCoilOffset))
      {
        return !_provider.IsAlertOn(AlertType.WirelessChargingCoilOffset) ? AlertType.Default : AlertType.WirelessChargingCoilOffset;
      }
      return AlertType.Default;
    }

    string ProcessWirelessChargingCause(AlertType type)
    {
      string message = string.Empty;
      // Any other type leaves the text empty and suppresses the alert.
      switch (type)
      {
        case AlertType.WirelessChargingThermalIssue:
          message = FindStringResource(WirelessChargingCause.WirelessChargingThermalIssue);
          break;
        case AlertType.WirelessChargingCoilOffset:
          message = FindStringResource(WirelessChargingCause.WirelessChargingCoilOffset);
          break;
        default:
          break;
      }
      return message;
    }

    void SetUserSettingWirelessChargingMessage(ushort[] data)
    {
      // Records the setting for the selected wireless charging alert only.
      var type = ProcessWirelessChargingAlertType(data);
      if (type != AlertType.Default)
      {
        SetAlertSetting(type);
      }
    }

    #endregion

    #region Privacy Screen Processing Methods

    AlertsContent ProcessPrivacyScreenMessage(ushort[] data)
    {
      // These state-change notices pass the short duration, so with no registry timeout they stay
      // for 3 instead of 10. IsOKButton also gives them no OK button.
      var type = ProcessPrivacyScreenAlertType(data);
      if (type != AlertType.Default)
      {
        var msgCause = ProcessPrivacyScreenCause(type);
        return GetAlertContent(msgCause, type, DEFAULT_ALERTS_SHORT_EXPIRATION, null);
      }

      return null;
    }

    AlertType ProcessPrivacyScreenAlertType(ushort[] data)
    {
      // The off state is checked before the on state; if both bits are set, the off alert decides.
      var cause = (PrivacyScreenCause)data[PrivacyScreenUserMessageDataLayout.Cause];
      if (cause.HasFlag(PrivacyScreenCause.PrivacyScreenIsOff))
      {
        return !_provider.IsAlertOn(AlertType.PrivacyScreenIsOff) ? AlertType.Default : AlertType.PrivacyScreenIsOff;
      }
      else if (cause.HasFlag(PrivacyScreenCause.PrivacyScreenIsOn))
      {
        return !_provider.IsAlertOn(AlertType.PrivacyScreenIsOn) ? AlertType.Default : AlertType.PrivacyScreenIsOn;
      }
      return AlertType.Default;
    }

    string ProcessPrivacyScreenCause(AlertType type)
    {
      string message = string.Empty;
      // Keys come from the PrivacyScreenCause member names with the "local" prefix.
      switch (type)
      {
        case AlertType.PrivacyScreenIsOff:
          message = FindStringResource(PrivacyScreenCause.PrivacyScreenIsOff);
          break;
        case AlertType.PrivacyScreenIsOn:
          message = FindStringResource(PrivacyScreenCause.PrivacyScreenIsOn);
          break;
        default:
          break;
      }
      return message;
    }

    void SetUserSettingPrivacyScreenMessage(ushort[] data)
    {
      // Records the setting for the single privacy state alert selected.
      var type = ProcessPrivacyScreenAlertType(data);
      if (type != AlertType.Default)
      {
        SetAlertSetting(type);
      }
    }

    #endregion

    #region Ultimate Thermal Tool Processing Methods

    AlertsContent ProcessUSTTModeChangeMessage(ushort[] data)
    {
      // Turbo mode notices use the default duration. Like the privacy screen notices, they get no
      // OK button.
      var type = ProcessUSTTModeChangeAlertType(data);
      if (type != AlertType.Default)
      {
        var msgCause = ProcessUSTTModeChangeCause(type);
        return GetAlertContent(msgCause, type, 0, null);
      }

      return null;
    }

    AlertType ProcessUSTTModeChangeAlertType(ushort[] data)
    {
      // Off is checked before on, and a switched-off alert for the matched state gives Default
      // without testing the other bit.
      var cause = (USTTModeCause)data[USTTModeChangeUserMessageDataLayout.Cause];
      if (cause.HasFlag(USTTModeCause.TurboModeIsOff))
      {
        return !_provider.IsAlertOn(AlertType.TurboModeIsOff) ? AlertType.Default : AlertType.TurboModeIsOff;
      }
      else if (cause.HasFlag(USTTModeCause.TurboModeIsOn))
      {
        return !_provider.IsAlertOn(AlertType.TurboModeIsOn) ? AlertType.Default : AlertType.TurboModeIsOn;
      }
      return AlertType.Default;
    }

    string ProcessUSTTModeChangeCause(AlertType type)
    {
      string message = string.Empty;
      // With no default case, any other type falls through with empty text, which suppresses the
      // alert.
      switch (type)
      {
        case AlertType.TurboModeIsOff:
          message = FindStringResource(USTTModeCause.TurboModeIsOff);
          break;
        case AlertType.TurboModeIsOn:
          message = FindStringResource(USTTModeCause.TurboModeIsOn);
          break;
      }
      return message;
    }

    void SetUserSettingUSTTModeChangeMessage(ushort[] data)
    {
      // Records the setting for the turbo mode state alert selected by the same rule.
      var type = ProcessUSTTModeChangeAlertType(data);
      if (type != AlertType.Default)
      {
        SetAlertSetting(type);
      }
    }

    #endregion

  }
}
