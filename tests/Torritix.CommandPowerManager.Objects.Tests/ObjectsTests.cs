namespace Torritix.CommandPowerManager.Objects.Tests
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Net.Sockets;
    using System.Threading;
    using System.Threading.Tasks;
    using Microsoft.Win32;
    using PowerManager;
    using Torritix.CommandPowerManager.Common;
    using Xunit;

    /// <summary>
    /// The providers as the GUI reaches them through MainProvider, over the service stand-in whose
    /// data file is a copy in a temp folder.
    /// </summary>
    public class ObjectsTests
    {
        /// <summary>
        /// The folder name is fixed rather than random, and File.Copy overwrites, so a copy left
        /// over from an earlier run is replaced.
        /// </summary>
        private static readonly string DataFile = Path.Combine(Path.GetTempPath(), "TorritixObjectsTests", "PowerManagerService.ini");

        /// <summary>
        /// The static constructor runs before the first test, so the variable is in place before
        /// any provider is created.
        /// </summary>
        static ObjectsTests()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(DataFile));
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PowerManagerService.ini"), DataFile, true);
            Environment.SetEnvironmentVariable(PowerManagerService.DataFileVariable, DataFile);
        }

        private static void Set(string key, string value)
        {
            PowerManagerService.Instance.Set(new Dictionary<string, string> { { key, value } });
        }

        /// <summary>Edits the data file the way a user does, replacing one line.</summary>
        private static void EditFile(string from, string to)
        {
            // The edited text goes to a side file first, and File.Replace then swaps it in, so the
            // data file changes by replacing the whole file rather than by writing into it. The
            // null argument means no backup copy is kept. If the text to replace is absent, the
            // content is written back unchanged.
            string temp = DataFile + ".new";
            File.WriteAllText(temp, File.ReadAllText(DataFile).Replace(from, to));
            File.Replace(temp, DataFile, null);
        }

        [Fact]
        public void BatteriesAndSystemStateComeFromTheDataFileAndFollowItsEdits()
        {
            var provider = MainProvider.GetBatteryInfoProvider();
            // Simulation mode confirms that the values below come from the data file and not from
            // hardware.
            Assert.True(MainProvider.IsSimulationMode());
            Assert.Equal(new[] { 80, 60 }, provider.BatteryInformation.Select(b => b.ChargeLevel));
            Assert.Equal(70, provider.SystemChargeLevel);
            Assert.True(provider.IsSystemPluggedIn && provider.IsSystemCharging && provider.IsBatteryConnected);
            var second = provider.BatteryInformation[1];
            Assert.Equal(new object[] { 2, BatteryHealthState.Good, BatteryType.Extended, BatteryConnection.Slice, "TX-0002-B" },
                new object[] { second.BiosId, second.Health, second.Type, second.Connection, second.SerialNumber });
            // HasFlag with two combined flags is true only when both Health and PiecePartId are
            // available.
            Assert.True(provider.AvailableBatteryInformationFeatures.HasFlag(BatteryInformationFeatures.Health | BatteryInformationFeatures.PiecePartId));

            // Each event's handler sets an event object, and Wait with 5 seconds bounds how long
            // the test waits for the provider to notice the file change.
            var removed = new ManualResetEventSlim();
            var added = new ManualResetEventSlim();
            provider.BatteryRemoved += removed.Set;
            provider.BatteryAdded += added.Set;
            EditFile("Battery2.Present=true", "Battery2.Present=false");
            Assert.True(removed.Wait(5000));
            Assert.Equal(1, provider.BatteryCount);
            // The edit is undone, so the data file is back to its starting lines for the other
            // tests.
            EditFile("Battery2.Present=false", "Battery2.Present=true");
            Assert.True(added.Wait(5000));
            Assert.Equal(2, provider.BatteryCount);
            provider.Dispose();
        }

        [Fact]
        public void ChargeModeChangeIsSavedAndReadBackWithinTheRules()
        {
            var battery = MainProvider.GetBatteryInfoProvider().BatteryInformation[0];
            battery.SaveBatteryChargeMode(battery.ChargeModeOptions.First(o => o.Value == BatteryChargeMode.Express), true);
            Assert.Equal(BatteryChargeMode.Express, battery.ChargeMode.Value);

            // Single also checks that exactly one Custom option is offered.
            var custom = (CustomChargeModeOption)battery.ChargeModeOptions.Single(o => o.Value == BatteryChargeMode.Custom);
            custom.Stop = 95;
            custom.Start = 60;
            // A Start of 91 is refused while 60 was taken with the same Stop of 95, and the
            // refusal leaves 60 in place, as the saved values below show.
            Assert.Throws<ArgumentOutOfRangeException>(() => custom.Start = 91);
            battery.SaveBatteryChargeMode(custom, true);
            // The mode is read again through a new call to MainProvider, and the data file is
            // checked for the saved start value, so the save reaches the service's file.
            var saved = (CustomChargeModeOption)MainProvider.GetBatteryInfoProvider().BatteryInformation[0].ChargeMode;
            Assert.Equal(new short[] { 60, 95 }, new[] { saved.Start, saved.Stop });
            Assert.Contains("Battery1.CustomStart=60", File.ReadAllText(DataFile));

            Set("ChargeMode.PolicyLocked", "true");
            // With the policy lock set, the battery reports PolicyLocked and saving any mode
            // throws InvalidOperationException; the lock is cleared right after.
            Assert.Equal(BatteryChargeModeModifyFlag.PolicyLocked, battery.ChargeModeModifyState);
            Assert.Throws<InvalidOperationException>(() => battery.SaveBatteryChargeMode(battery.ChargeModeOptions[0], true));
            Set("ChargeMode.PolicyLocked", "false");

            Set("AdvancedCharge.Active", "true");
            // The reported mode is derived, not just the saved one: Advanced while advanced charge
            // is active, Warranty when the battery type is ThreeYearWarranty even with advanced
            // charge still active, and the saved Custom again once both are reset.
            Assert.Equal(BatteryChargeMode.Advanced, battery.ChargeMode.Value);
            Set("Battery1.Type", "ThreeYearWarranty");
            Assert.Equal(BatteryChargeMode.Warranty, battery.ChargeMode.Value);
            Set("Battery1.Type", "Standard");
            Set("AdvancedCharge.Active", "false");
            Assert.Equal(BatteryChargeMode.Custom, battery.ChargeMode.Value);
        }

        [Fact]
        public void AdvancedChargeAndPeakShiftDayChangesAreSavedAndReadBack()
        {
            var advanced = MainProvider.GetAdvancedChargeProvider(true);
            var monday = advanced.Monday;
            // 6.5 hours from midnight is 06:30, read back as TimeSpan(6, 30, 0).
            monday.StartOfDayTime = DateTime.Today.AddHours(6.5);
            monday.IsEnabled = false;
            // Only Monday is passed, so ChangeSettings can be given just the days that changed.
            advanced.ChangeSettings(new List<AdvancedChargeSetting> { monday });
            Assert.Equal(new object[] { DayOfWeek.Monday, false, new TimeSpan(6, 30, 0) },
                new object[] { advanced.Monday.Day, advanced.Monday.IsEnabled, advanced.Monday.StartOfDayTime.TimeOfDay });
            var tuesday = advanced.Tuesday;
            tuesday.EndOfDayTime = tuesday.StartOfDayTime;
            // Tuesday with its end set equal to its start is refused with ArgumentException.
            Assert.Throws<ArgumentException>(() => advanced.ChangeSettings(new List<AdvancedChargeSetting> { tuesday }));

            var peakShift = MainProvider.GetPeakShiftProvider(true);
            var friday = peakShift.Friday;
            friday.OnBatteryTime = DateTime.Today.AddHours(22);
            friday.OnPowerNoChargeTime = DateTime.Today.AddHours(1);
            friday.OnPowerWithChargeTime = DateTime.Today.AddHours(3);
            // 22:00, 01:00 and 03:00 are accepted although the later times are smaller numbers,
            // because the order runs on past midnight.
            peakShift.ChangeSettings(new List<PeakShiftSetting> { friday });
            Assert.Equal(new[] { 22, 1, 3 }, new[] { peakShift.Friday.OnBatteryTime.Hour, peakShift.Friday.OnPowerNoChargeTime.Hour, peakShift.Friday.OnPowerWithChargeTime.Hour });
            // Moving the no-charge time to 04:00 puts it after the 03:00 charge time, which is
            // refused.
            friday.OnPowerNoChargeTime = DateTime.Today.AddHours(4);
            Assert.Throws<ArgumentException>(() => peakShift.ChangeSettings(new List<PeakShiftSetting> { friday }));

            Set("AdvancedCharge.ReadOnly", "true");
            // With advanced charge read-only, setting IsActive throws InvalidOperationException;
            // the flag is cleared again afterwards.
            Assert.Throws<InvalidOperationException>(() => advanced.IsActive = true);
            Set("AdvancedCharge.ReadOnly", "false");
        }

        [Fact]
        public void PeakShiftThresholdOutsideItsLimitsIsRefused()
        {
            var peakShift = MainProvider.GetPeakShiftProvider(true);
            // 40 is accepted, one below the minimum and one above the maximum are refused, and the
            // refusals leave 40 in place. The limits are cast to int because they are of another
            // type.
            peakShift.RestorePowerThreshold = 40;
            Assert.Throws<ArgumentOutOfRangeException>(() => peakShift.RestorePowerThreshold = (int)peakShift.RestorePowerThresholdLimitMin - 1);
            Assert.Throws<ArgumentOutOfRangeException>(() => peakShift.RestorePowerThreshold = (int)peakShift.RestorePowerThresholdLimitMax + 1);
            Assert.Equal(40, peakShift.RestorePowerThreshold);
        }

        [Fact]
        public void ThermalModeIsSetUnlessPolicyFixesItAndPowerPlanChangesArePassedOn()
        {
            var thermal = MainProvider.GetThermalManagementProvider(true);
            thermal.SetThermalMode(ThermalModes.Cool);
            Assert.Equal(ThermalModes.Cool, thermal.CurrentThermalMode);
            Set("Thermal.ReadOnly", "true");
            // With thermal read-only, SetThermalMode does not throw; the call is ignored and the
            // mode stays Cool.
            thermal.SetThermalMode(ThermalModes.Quiet);
            Assert.Equal(ThermalModes.Cool, thermal.CurrentThermalMode);
            Set("Thermal.ReadOnly", "false");

            string plan = null;
            thermal.PowerSettingChanged += name => plan = name;
            thermal.StartPowerSettingChangeEvents();
            // The plan is changed while events are started, and the handler has received its name
            // by the time the assert runs, after events are stopped.
            Set("PowerPlan", "Power saver");
            thermal.StopPowerSettingChangeEvents();
            Assert.Equal("Power saver", plan);
        }

        [Fact]
        public void BatteryExtenderTurnsOnAndOffAndSavesItsSettings()
        {
            var extender = MainProvider.GetBatteryExtenderProvider(true);
            // With the adapter plugged in, as the data file starts, turning the extender on gives
            // NotAllowed; after unplugging, the same call succeeds.
            Assert.Equal(BatteryExtenderStatusCode.NotAllowed, extender.TurnOnOrOffBatteryExtenderMode(BatteryExtenderActionType.TurnOn, true, true));
            int changes = 0;
            extender.OnPowerStatusChanged += (s, e) => changes++;
            extender.StartPowerStatusWatch(true);
            Set("Adapter.Plugged", "false");
            Assert.Equal(BatteryExtenderStatusCode.Success, extender.TurnOnOrOffBatteryExtenderMode(BatteryExtenderActionType.TurnOn, true, true));
            Assert.True(extender.IsActive);
            Assert.Equal(BatteryExtenderStatusCode.Success, extender.TurnOnOrOffBatteryExtenderMode(BatteryExtenderActionType.TurnOffBatteryExtender, false, false));
            Assert.False(extender.IsActive);
            extender.StopPowerStatusWatch();
            Set("Adapter.Plugged", "true");
            // The count of three is checked after the watch is stopped and the adapter plugged
            // back in.
            Assert.Equal(3, changes);

            var brightness = extender.ScreenBrightnessSetting;
            Assert.Equal(BatteryExtenderStatusCode.Success, brightness.SetBatteryExtenderSetting(false, 40));
            // Saving false and 40 stores both, while DefaultUserValue stays at 30.
            Assert.Equal(new object[] { false, 40, 30 }, new object[] { brightness.IsSelected, brightness.UserValue, brightness.DefaultUserValue });
            // 101 is refused with NotAllowed, a status code rather than an exception.
            Assert.Equal(BatteryExtenderStatusCode.NotAllowed, brightness.SetBatteryExtenderSetting(true, 101));
            Assert.Equal(BatteryExtenderStatusCode.NotSupported, extender.DisableWwanSetting.SetBatteryExtenderSetting(true, true));

            // The second call runs only if the first returned true, so this checks that the
            // working flag is taken once and a second take fails until FreeIsWorkingFlag.
            Assert.True(extender.AcquireWorkingFlag() && !extender.AcquireWorkingFlag());
            Assert.Equal(BatteryExtenderStatusCode.Success, extender.AcquireBatteryExtenderMutex(0));
            // A second acquire with a zero wait times out, even from the same test thread that
            // holds the mutex.
            Assert.Equal(BatteryExtenderStatusCode.MutexTimeout, extender.AcquireBatteryExtenderMutex(0));
            // Mutex and flag are both released, so other tests can take them.
            extender.ReleaseBatteryExtenderMutex();
            extender.FreeIsWorkingFlag();
        }

        [Fact]
        public void AlertChoiceIsKeptInTheRegistryReadOnlyUnderPolicyAndRestored()
        {
            var alerts = MainProvider.GetAlertsProvider(true);
            // The policy path is the policy format filled in with the alert type's name.
            string policy = string.Format(RegistryPath.Alerts.PolicyFormat, AlertType.UndersizeAdapter);
            Assert.True(alerts.IsAlertOn(AlertType.AdapterUnknown));
            alerts.SetAlertUserSetting(AlertType.AdapterUnknown, false);
            // Turning AdapterUnknown off also makes NotebookAdapterUnknown read as off, so the two
            // share one setting.
            Assert.False(alerts.IsAlertOn(AlertType.NotebookAdapterUnknown));
            // The stored user choice reads false although the default passed is true, so the value
            // was written to the registry.
            Assert.False(RegistryEx.ReadValue(string.Format(RegistryPath.Alerts.UserSettingFormat, AlertType.AdapterUnknown), true));
            Assert.True(alerts.RestoreDefaultAlertSetting(AlertType.AdapterUnknown, true));

            RegistryEx.SaveValue(policy, false);
            // A policy value of false makes the alert read-only and off, and changing it then
            // throws InvalidOperationException.
            Assert.True(alerts.IsAlertReadOnly(AlertType.UndersizeAdapter) && !alerts.IsAlertOn(AlertType.UndersizeAdapter));
            Assert.Throws<InvalidOperationException>(() => alerts.SetAlertUserSetting(AlertType.UndersizeAdapter, true));
            // Removing the policy key with its values ends the read-only state.
            RegistryEx.RemoveKey(RegistryPath.PolicyRoot + @"Alerts\", true);
            Assert.False(alerts.IsAlertReadOnly(AlertType.UndersizeAdapter));
        }

        [Fact]
        public void RegistryValuesOfEveryKindAndPathForm()
        {
            // The last segment of a path names the value. A doubled separator is read as one, so
            // Sub\\Path is value Path under key Sub, and a path ending in a separator names the
            // key's default value.
            const string key = @"HKCU\Software\TorritixObjectsTests\";
            RegistryEx.SaveValue(key + "Flag", true);
            RegistryEx.SaveValue(key + "Count", 7, true);
            RegistryEx.SaveValue(key + "Width", 1060.5);
            RegistryEx.SaveValue(key + "Name", "Power");
            RegistryEx.SaveValue(key + "Kind", DayOfWeek.Friday);
            RegistryEx.SaveValue(key + @"Sub\\", "default", RegistryValueKind.String);
            RegistryEx.SaveValue(key + @"Sub\\Path", "%TEMP%", RegistryValueKind.ExpandString);
            // Each stored type comes back as written: bool, int, double, string and an enum, the
            // enum through the overload that infers the type from its default.
            Assert.True(RegistryEx.ReadValue<bool>(key + "Flag"));
            Assert.Equal(7, RegistryEx.ReadValue<int>(key + "Count"));
            Assert.Equal(1060.5, RegistryEx.ReadValue<double>(key + "Width"));
            Assert.Equal("Power", RegistryEx.ReadValue<string>(key + "Name"));
            Assert.Equal(DayOfWeek.Friday, RegistryEx.ReadValue(key + "Kind", DayOfWeek.Monday));
            Assert.Equal("default", RegistryEx.ReadValue<string>(key + @"Sub\"));
            // The kind is read through Registry directly to check that ExpandString is kept.
            Assert.Equal(RegistryValueKind.ExpandString, Registry.CurrentUser.OpenSubKey(@"Software\TorritixObjectsTests\Sub").GetValueKind("Path"));
            // A missing value gives the default passed in.
            Assert.Equal(5, RegistryEx.ReadValue(key + "Missing", 5));
            RegistryEx.RemoveKey(key, true);
            // After RemoveKey a read gives null, so the key's values went with it.
            Assert.Null(RegistryEx.ReadValue<string>(key + "Name"));
            // An unknown hive prefix throws ArgumentException.
            Assert.Throws<ArgumentException>(() => RegistryEx.ReadValue<string>(@"HKXX\Software\Name"));

            RegistryEx.SaveValue(@"HKLM\Software\TorritixObjectsTests\Machine", "m", RegistryValueKind.String);
            RegistryEx.SaveValue(@"HKCR\TorritixObjectsTests\\", "c", RegistryValueKind.String);
            // The HKLM and HKCR prefixes map to those hives; the HKCR value is the key's default
            // value.
            Assert.Equal("mc", RegistryEx.ReadValue<string>(@"HKLM\Software\TorritixObjectsTests\Machine") + RegistryEx.ReadValue<string>(@"HKCR\TorritixObjectsTests\"));
            RegistryEx.RemoveKey(@"HKLM\Software\TorritixObjectsTests\", true);
            RegistryEx.RemoveKey(@"HKCR\TorritixObjectsTests\", true);
        }

        [Fact]
        public void FeedbackUrlIsBuiltFromTitleAndLanguage()
        {
            var links = MainProvider.GetLinksProvider();
            Assert.True(links.IsProductFeedbackLinkVisible);
            // The space in the title is escaped as %20, and the language is passed as its numeric
            // LCID.
            Assert.Equal("http://127.0.0.1/feedback?title=Command%20Power%20Manager&lang=1033", links.GetFeedbackWebUrl("Command Power Manager", 1033));
        }

        [Fact]
        public void ServiceVersionIsCheckedAgainstTheClientsMinimum()
        {
            Set("Service.Version", "0.9.5");
            // 0.9.5 fails the check and 1.0.0 passes, so the client's minimum lies above 0.9.5 and
            // at most at 1.0.0.
            Assert.False(ServiceUpdateProvider.Instance.CheckServiceVersion());
            Set("Service.Version", "1.0.0");
            Assert.True(ServiceUpdateProvider.Instance.CheckServiceVersion());
        }

        [Fact]
        public void UpdateDownloadReportsProgressAndStopsWhenCancelled()
        {
            // Binding to port 0 picks a free port, which is released for HttpListener to use.
            var port = new TcpListener(IPAddress.Loopback, 0);
            port.Start();
            string prefix = "http://127.0.0.1:" + ((IPEndPoint)port.LocalEndpoint).Port + "/";
            port.Stop();
            var listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            // 262144 bytes are sent in four 65536-byte chunks with 100 ms pauses, so the client
            // reports several progress steps before 100.
            var payload = Enumerable.Range(0, 4 * 65536).Select(i => (byte)i).ToArray();
            var release = new ManualResetEventSlim();
            Task.Run(() =>
            {
                while (listener.IsListening)
                {
                    var context = listener.GetContext();
                    context.Response.ContentLength64 = payload.Length;
                    for (int offset = 0; offset < payload.Length; offset += 65536)
                    {
                        // For /slow the server sends the first chunk and then blocks up to 10
                        // seconds until release is set, keeping the download open while it is
                        // canceled.
                        if (context.Request.Url.AbsolutePath == "/slow" && offset > 0)
                            release.Wait(10000);
                        context.Response.OutputStream.Write(payload, offset, 65536);
                        context.Response.OutputStream.Flush();
                        Thread.Sleep(100);
                    }
                    context.Response.Close();
                }
            });

            var progress = new List<int>();
            ServiceUpdateProvider.Instance.Download(new Uri(prefix + "setup"), CancellationToken.None, progress.Add);
            Assert.True(progress.Count > 1 && progress.Last() == 100);
            // The download goes to this fixed file name in the temp folder, not to a name taken
            // from the URL.
            Assert.Equal(payload, File.ReadAllBytes(Path.Combine(Path.GetTempPath(), "TorritixPowerManagerServiceSetup.exe")));

            var cancel = new CancellationTokenSource();
            // The token is canceled from the first progress report, and Download throws
            // OperationCanceledException instead of returning.
            Assert.Throws<OperationCanceledException>(() => ServiceUpdateProvider.Instance.Download(new Uri(prefix + "slow"), cancel.Token, p => cancel.Cancel()));
            // Release lets the blocked server task finish before the listener is closed.
            release.Set();
            listener.Close();
        }
    }
}
