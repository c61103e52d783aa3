/*
 * Reads every port WMI lists in Win32_SerialPort and returns its number with its PnP device ID. No
 * Bluetooth filtering happens here; the caller matches addresses against the ID.
 */
using System;
using System.Collections.Generic;
using System.Management;

namespace VALLEVEX.Controls.PrepareRecorderWindow.BluetoothNetworking
{
    public class COMPortsExplorer
    {
        public List<PortPNPDeviceIDPair> GetBlueToothCOMPorts()
        {
            List<PortPNPDeviceIDPair> bluetoothCOMPorts = new List<PortPNPDeviceIDPair>();

            string wmiQuery = "SELECT * FROM Win32_SerialPort";
            SelectQuery wmiSelect = new SelectQuery(wmiQuery);
            ManagementObjectSearcher wmiSearcher = new ManagementObjectSearcher(wmiSelect);
            if (wmiSearcher != null)
            {
                foreach (ManagementObject wmiObj in wmiSearcher.Get())
                {
                    string deviceId = wmiObj.GetPropertyValue("DeviceID").ToString();
                    // Splitting "COM12" on "COM" gives "" and "12", so index 1 is the number.
                    string portNumberString = deviceId.Split(new string[] { "COM", "LPT" }, StringSplitOptions.None)[1];
                    string pnpDeviceId = wmiObj.GetPropertyValue("PNPDeviceID").ToString();
                    // Int32.Parse throws if that remainder is not an integer, which ends the whole
                    // scan.
                    bluetoothCOMPorts.Add(new PortPNPDeviceIDPair(Int32.Parse(portNumberString), pnpDeviceId));
                }
            }

            return bluetoothCOMPorts;
        }
    }
}
