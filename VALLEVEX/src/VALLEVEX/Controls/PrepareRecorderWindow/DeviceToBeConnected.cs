using System.IO;

namespace VALLEVEX.Controls.PrepareRecorderWindow
{
    /// <summary>
    /// A recorder offered on the connection page: its type, how it is reached and the name shown
    /// for it.
    /// </summary>
    public abstract class DeviceToBeConnected
    {
        protected DeviceToBeConnected(DeviceType type, DeviceConnection connection, string name)
        {
            Type = type;
            Connection = connection;
            Name = name;
        }

        public DeviceType Type { get; private set; }

        public DeviceConnection Connection { get; private set; }

        public string Name { get; private set; }

        public override string ToString()
        {
            return Name;
        }
    }

    /// <summary>
    /// A recorder paired over Bluetooth and reached through its serial port.
    /// </summary>
    public class BluetoothDeviceToBeConnected : DeviceToBeConnected
    {
        public BluetoothDeviceToBeConnected(DeviceType type, DeviceConnection connection, string name, int comPort)
            : base(type, connection, name)
        {
            COMPort = comPort;
        }

        public int COMPort { get; private set; }
    }

    /// <summary>
    /// A recorder seen as a removable drive.
    /// </summary>
    public class USBDeviceToBeConnected : DeviceToBeConnected
    {
        public USBDeviceToBeConnected(DeviceType type, DeviceConnection connection, string name, DriveInfo drive)
            : base(type, connection, name)
        {
            Drive = drive;
        }

        public DriveInfo Drive { get; private set; }
    }
}
