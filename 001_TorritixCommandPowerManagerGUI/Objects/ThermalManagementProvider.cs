/*
 * Thermal management: the thermal mode out of those the system offers, active acoustic control
 * (AAC) and the system power plan. A mode is applied only if it is offered, no policy fixes the
 * mode and the fans work; otherwise CurrentThermalMode keeps the old mode. Between
 * StartPowerSettingChangeEvents and StopPowerSettingChangeEvents a change of the power plan is
 * passed on through PowerSettingChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Torritix.Asimov.Execution;

namespace Torritix.CommandPowerManager.Objects
{
    public class ThermalManagementProvider
    {
        public delegate void PowerSettingChangedEventHandler(string name);

        internal ThermalManagementProvider()
        {
        }

        public event PowerSettingChangedEventHandler PowerSettingChanged;

        public IEnumerable<ThermalModes> AvailableThermalModes()
        {
            return Device.GetList("Thermal.Modes").Select(m => (ThermalModes)Enum.Parse(typeof(ThermalModes), m)).ToList();
        }

        public ThermalModes CurrentThermalMode
        {
            get { return Device.GetEnum<ThermalModes>("Thermal.Mode"); }
        }

        public bool IsThermalModeReadOnly
        {
            get { return Device.GetBool("Thermal.ReadOnly"); }
        }

        public bool FailureMode
        {
            get { return Device.GetBool("Thermal.FanFailure"); }
        }

        public void SetThermalMode(ThermalModes mode)
        {
            if (!IsThermalModeReadOnly && !FailureMode && AvailableThermalModes().Contains(mode))
                Device.Set("Thermal.Mode", mode);
        }

        public AACModeOptions AACMode
        {
            get { return Device.GetEnum<AACModeOptions>("Thermal.AAC"); }
            set
            {
                if (IsAACReadOnly || AACMode == AACModeOptions.NA || value == AACModeOptions.NA)
                    throw new InvalidOperationException("Active acoustic control cannot be changed.");
                Device.Set("Thermal.AAC", value);
            }
        }

        public bool IsAACReadOnly
        {
            get { return Device.GetBool("Thermal.AACReadOnly"); }
        }

        public string GetSystemPowerPlan()
        {
            return Device.Get("PowerPlan");
        }

        public void StartPowerSettingChangeEvents()
        {
            Device.Service.Changed += OnServiceChanged;
        }

        public void StopPowerSettingChangeEvents()
        {
            Device.Service.Changed -= OnServiceChanged;
        }

        /// <summary>Opens the power options of the control panel.</summary>
        public void LaunchControlPanelPowerOptions()
        {
            var execution = ExecutionFactory.CreateExecution("control.exe", "powercfg.cpl");
            if (execution == null || execution.StartAsync() == null)
                throw new InvalidOperationException("The power options could not be opened.", execution == null ? null : execution.Exception);
        }

        private void OnServiceChanged(ICollection<string> keys)
        {
            var handler = PowerSettingChanged;
            if (handler != null && keys.Contains("PowerPlan"))
                handler(GetSystemPowerPlan());
        }
    }
}
