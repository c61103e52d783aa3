/*
 * Holds one serial port number with the Plug and Play device ID that WMI reported for it; the
 * creator searches that ID for a Bluetooth address.
 */
namespace VALLEVEX.Controls.PrepareRecorderWindow.BluetoothNetworking
{
    public class PortPNPDeviceIDPair
    {
        public int Port { get; private set; }
        public string PNPDeviceID { get; private set; }

        public PortPNPDeviceIDPair(int port, string pnpDeviceID)
        {
            Port = port;
            PNPDeviceID = pnpDeviceID;
        }
    }
}
