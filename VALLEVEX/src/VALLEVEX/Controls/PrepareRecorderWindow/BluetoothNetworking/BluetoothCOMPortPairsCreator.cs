/*
 * Finds Bluetooth recorders that can be reached as serial ports. It discovers devices and keeps
 * those whose name is an allowed model name plus digits. It then reads the serial ports from WMI
 * and pairs each kept device with the first port whose PnP device ID contains its address. Results
 * follow discovery order, and a device with no matching port is left out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using InTheHand.Net.Sockets;

namespace VALLEVEX.Controls.PrepareRecorderWindow.BluetoothNetworking
{
    public class BluetoothCOMPortPairsCreator
    {
        /// <summary>
        /// Models are tried in array order, and the first one that fits a name keeps the device.
        /// </summary>
        DeviceModelsFirmware[] allowableDeviceModels;

        /// <summary>
        /// Private, so callers must go through the constructor that supplies the model list.
        /// </summary>
        private BluetoothCOMPortPairsCreator()
        {
            
        }

        public BluetoothCOMPortPairsCreator(DeviceModelsFirmware[] allowableDeviceModels)
        {
            this.allowableDeviceModels = allowableDeviceModels;
        }

        public List<BluetoothNameCOMPortPair> Create()
        {
            List<BluetoothNameCOMPortPair> result = new List<BluetoothNameCOMPortPair>();

            // Получить имена BlueTooth-устройств
            BluetoothDevicesExplorer bluetoothDevicesExplorer = new BluetoothDevicesExplorer();
            BluetoothDeviceInfo[] bluetoothNames = bluetoothDevicesExplorer.GetBlueToothDeviceNames();

            // Оставим только соответствующие заданным моделям рекордеров
            List<BluetoothDeviceInfo> allowableBluetoothNames = new List<BluetoothDeviceInfo>();
            foreach (BluetoothDeviceInfo deviceInfo in bluetoothNames)
            {
                string deviceName = deviceInfo.DeviceName;
                // A name is kept when a model's name is followed by digits only. "NR-1207-3" also
                // starts with "NR-1207", but what that shorter prefix leaves is not all digits, so
                // the longer model is tried next.
                foreach (DeviceModelsFirmware deviceModelFirmware in allowableDeviceModels)
                {
                    if (!deviceName.StartsWith(deviceModelFirmware.DeviceModel()))
                    {
                        continue;
                    }
                    // Replace strips every occurrence of the model text, so what remains must be
                    // the numeric suffix.
                    string bluetoothDeviceName = deviceName.Replace(deviceModelFirmware.DeviceModel(), "");
                    // The pattern needs at least one digit, so a name equal to the model, such as
                    // "NR-1207", leaves "" and is rejected.
                    Regex regex = new Regex(@"^[0-9]+$");
                    Match match = regex.Match(bluetoothDeviceName); 
                    if (match.Success)
                    {
                        allowableBluetoothNames.Add(deviceInfo);
                        // Stops after the first fitting model, so a device is added only once.
                        break;
                    }
                }
            }

            // Получить пары COM-порт - БлютузУстройствоID
            COMPortsExplorer comPortsExplorer = new COMPortsExplorer();
            List<PortPNPDeviceIDPair> bluetoothComports = comPortsExplorer.GetBlueToothCOMPorts();

            foreach (BluetoothDeviceInfo bluetoothDeviceInfo in allowableBluetoothNames)
            {
                // If several ports contain the address text, the one WMI listed first is taken; if
                // none does, the result is null.
                PortPNPDeviceIDPair resultCOM = bluetoothComports.Where(p => p.PNPDeviceID.Contains(bluetoothDeviceInfo.DeviceAddress.ToString())).FirstOrDefault();
                if (resultCOM != null)
                {
                    result.Add(new BluetoothNameCOMPortPair(resultCOM.Port, bluetoothDeviceInfo.DeviceName));
                }
            } 

            return result;
        }
    }
}
