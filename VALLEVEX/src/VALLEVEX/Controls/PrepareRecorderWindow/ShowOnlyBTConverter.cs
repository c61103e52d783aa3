using System;
using System.Globalization;
using System.Windows.Data;
using System.Collections.ObjectModel;

namespace VALLEVEX.Controls.PrepareRecorderWindow
{
    // Converter to show only Bluetooth devices in ComboBox
    public class ShowOnlyBTConverter : IValueConverter
    {
        // Convert ObservableCollection of all devices to ObservableCollection of only BT devices
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) //send the bindable part as the value
        {
            // Get collection of devices
            ObservableCollection<DeviceToBeConnected> dtbc_coll = (ObservableCollection<DeviceToBeConnected>)value;

            // Create collection of BT devices
            ObservableCollection<DeviceToBeConnected> dtbc_coll_bt = new ObservableCollection<DeviceToBeConnected>();

            // For each device in collection, check if it's a BT device
            foreach (DeviceToBeConnected item in dtbc_coll)
            {
                // The test also matches subclasses of BluetoothDeviceToBeConnected, and it is
                // false for null entries, so those never show here. The result is a new
                // collection, so later changes to the source list appear only after the binding
                // converts again.
                if (item is BluetoothDeviceToBeConnected)
                {
                    // If BT device, add to list
                    dtbc_coll_bt.Add(item);
                }
            }

            // Return collection of BT devices
            return dtbc_coll_bt;

        }

        // Not used
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) //we don't use this
        {
            // Only a one-way binding should use this converter, because no path rebuilds the full
            // device list from the filtered one.
            return null;
        }
    }
}
