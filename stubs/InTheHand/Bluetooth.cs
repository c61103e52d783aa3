// Stand-in for the InTheHand Bluetooth library (InTheHand.Net.Personal): only the members VALLEVEX
// calls (BluetoothClient.DiscoverDevices, BluetoothDeviceInfo.DeviceName/DeviceAddress). It
// reaches no Bluetooth stack: creating a BluetoothClient throws PlatformNotSupportedException,
// as the library does on a machine without a supported stack, so callers list no Bluetooth
// recorder.
using System;

namespace InTheHand.Net
{
    /// <summary>
    /// A 48-bit Bluetooth device address, written as 12 hexadecimal digits.
    /// </summary>
    public sealed class BluetoothAddress
    {
        private readonly long address;

        public BluetoothAddress(long address)
        {
            this.address = address & 0xFFFFFFFFFFFFL;
        }

        public override string ToString()
        {
            return address.ToString("X12");
        }
    }
}

namespace InTheHand.Net.Sockets
{
    /// <summary>
    /// A remote device known to the local stack.
    /// </summary>
    public class BluetoothDeviceInfo
    {
        public BluetoothDeviceInfo(BluetoothAddress address, string deviceName)
        {
            DeviceAddress = address;
            DeviceName = deviceName;
        }

        public BluetoothAddress DeviceAddress { get; private set; }

        public string DeviceName { get; private set; }
    }

    /// <summary>
    /// The local Bluetooth client.
    /// </summary>
    public class BluetoothClient
    {
        /// <summary>
        /// Throws PlatformNotSupportedException: the stand-in has no Bluetooth stack to use.
        /// </summary>
        public BluetoothClient()
        {
            throw new PlatformNotSupportedException("No supported Bluetooth protocol stack found.");
        }

        /// <summary>
        /// Devices known to the stack: at most maxDevices, filtered by authenticated, remembered
        /// and unknown; discoverableOnly limits an inquiry to devices in discoverable mode.
        /// </summary>
        public BluetoothDeviceInfo[] DiscoverDevices(int maxDevices, bool authenticated, bool remembered, bool unknown, bool discoverableOnly)
        {
            throw new PlatformNotSupportedException("No supported Bluetooth protocol stack found.");
        }
    }
}
