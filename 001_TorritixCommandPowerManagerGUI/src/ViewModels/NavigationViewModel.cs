using System;
using System.Collections.Generic;
using System.Linq;

using Torritix.Clarity.MVVM;

using Torritix.CommandPowerManager.GUI.Utility;

namespace Torritix.CommandPowerManager.GUI.ViewModels
{
    /// <summary>
    /// Navigation menu data abstraction
    /// </summary>
    public class NavigationViewModel : ViewModel
    {
        /// <summary>
        /// Navigation items list
        /// </summary>
        private List<NavigationItemType> _items;

        /// <summary>
        /// No navigation item is current
        /// </summary>
        private const NavigationItemType NONE = (NavigationItemType)(-1);

        /// <summary>
        /// Listing of NavigationItemType enum items that are available
        /// </summary>
        private NavigationItemType _availableItems = NONE;

        /// <summary>
        /// Currently selected item type
        /// </summary>
        private NavigationItemType _selectedItem = NONE;

        /// <summary>
        /// CTOR
        /// </summary>
        /// <param name="items">List of navigation items to setup</param>
        public NavigationViewModel(List<NavigationItemType> items)
        {
            if (items == null)
                throw new ArgumentNullException("items", "NavigationViewModel cannot be constructed with a null items list.");

            _items = items;
            if (items.Count > 0)
            {
                AvailableItems = (NavigationItemType)items.Sum(item => (int)item);
            }
            else
            {
                AvailableItems = NONE;
                SelectedItem = NONE;
            }
        }

        /// <summary>
        /// Gets the listing of items that are available
        /// </summary>
        public NavigationItemType AvailableItems
        {
            get { return _availableItems; }
            set
            {
                _availableItems = value;
                RaisePropertyChanged(() => AvailableItems );

                // if selected item is no longer available, switch to 1st available item
                if (!_availableItems.HasFlag(_selectedItem))
                {
                    for (int i = 0; i < _items.Count; i++)
                    {
                        if (_availableItems.HasFlag(_items[i]))
                        {
                            SelectedItem = _items[i];
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the currently selected item
        /// </summary> 
        public NavigationItemType SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                if (_availableItems.HasFlag(value))
                {
                    NavigationItemType prev = _selectedItem;
                    _selectedItem = value;
                    RaisePropertyChanged(() => SelectedItem );
                    
                    // only notify of page navigation if not being set due to construction sequence
                    if ((prev != NONE) && (App.OnPageNavigation != null))
                        App.OnPageNavigation(null, new Torritix.CommandPowerManager.GUI.Utility.EventArgs<NavigationItemType>() { Data = _selectedItem });
                }
            }
        }

        /// <summary>
        /// Gets the currently selected page view
        /// </summary>
        public string SelectedPage
        {
            get
            {
                string page = string.Empty;

                switch (SelectedItem)
                {
                    case NavigationItemType.BatteryInformation:
                        page = "BatteryInfoMainView";
                        break;

                    case NavigationItemType.AdvancedCharge:
                        page = "AdvancedChargeMainView";
                        break;

                    case NavigationItemType.PeakShift:
                        page = "PeakShiftMainView";
                        break;

                    case NavigationItemType.ThermalManagement:
                        page = "ThermalManagementView";
                        break;

                    case NavigationItemType.BatteryExtender:
                        page = "BatteryExtenderView";
                        break;

                    case NavigationItemType.Alerts:
                        page = "AlertsView";
                        break;
                }

                return page;
            }
        }
    }
}
