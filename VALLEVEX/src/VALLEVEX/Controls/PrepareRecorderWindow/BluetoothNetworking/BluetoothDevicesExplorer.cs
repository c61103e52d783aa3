/*
 * Asks the local Bluetooth radio for devices and returns them as found.
 */
using InTheHand.Net.Sockets;

namespace VALLEVEX.Controls.PrepareRecorderWindow.BluetoothNetworking
{
    public class BluetoothDevicesExplorer
    {
        public InTheHand.Net.Sockets.BluetoothDeviceInfo[] GetBlueToothDeviceNames()
        {
            BluetoothClient localClient = new BluetoothClient();
            // The arguments request at most 1000 devices and include remembered ones but not
            // unknown ones.
            InTheHand.Net.Sockets.BluetoothDeviceInfo[] peers = localClient.DiscoverDevices(1000, false, true, false, false);

            return peers;
        }
    }
}
