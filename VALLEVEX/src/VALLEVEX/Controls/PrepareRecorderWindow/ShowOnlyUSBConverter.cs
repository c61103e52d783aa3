using System;
using System.Globalization;
using System.Windows.Data;
using System.Collections.ObjectModel;
using System.Windows.Controls;

namespace VALLEVEX.Controls.PrepareRecorderWindow
{
    // Converter to show only non-Bluetooth devices in ComboBox
    public class ShowOnlyUSBConverter : IValueConverter
    {
        // The input collection filtered into a new output collection.
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) //send the bindable part as the value
        {
            // Get collection of devices
            ObservableCollection<DeviceToBeConnected> dtbc_coll = (ObservableCollection<DeviceToBeConnected>)value;

            // Create collection of non-BT devices
            ObservableCollection<DeviceToBeConnected> dtbc_coll_bt = new ObservableCollection<DeviceToBeConnected>();

            // For each device in collection, check if it's a BT device
            foreach (DeviceToBeConnected item in dtbc_coll)
            {
                // This is the exact complement of the Bluetooth filter, so each device appears in
                // exactly one view. Null entries fail the type test and land here. A null or
                // wrongly typed value throws before filtering.
                if (!(item is BluetoothDeviceToBeConnected))
                {
                    // If not a BT device, add to list
                    dtbc_coll_bt.Add(item);
                }
            }

            // Return collection
            return dtbc_coll_bt;            

        }

        // Not used
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) //we don't use this
        {
            // Only a one-way binding should use this converter, because the removed Bluetooth
            // devices cannot be restored from this list.
            return null;
        }
    }
}
