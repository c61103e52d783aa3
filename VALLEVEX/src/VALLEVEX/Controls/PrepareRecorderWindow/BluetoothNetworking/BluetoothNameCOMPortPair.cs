/*
 * Holds a COM port number with the Bluetooth device name it was matched to; both are fixed once
 * constructed.
 */
namespace VALLEVEX.Controls.PrepareRecorderWindow.BluetoothNetworking
{
    public class BluetoothNameCOMPortPair
    {
        public int Port { get; private set; }
        public string BluetoothName { get; private set; }

        public BluetoothNameCOMPortPair(int port, string bluetoothName)
        {
            Port = port;
            BluetoothName = bluetoothName;
        }
    }
}
