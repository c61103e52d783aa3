/*
 * Gives each supported recorder model the name prefix that the creator removes from a paired
 * device's name. A device is kept only when what remains is all digits.
 */
namespace VALLEVEX.Controls.PrepareRecorderWindow.BluetoothNetworking
{
    /// <summary>
    /// Each model supplies the name prefix that a recorder's Bluetooth name must start with.
    /// </summary>
    public abstract class DeviceModelsFirmware
    {
        /// <summary>
        /// The creator passes this value to String.Replace, which throws on an empty or null
        /// string.
        /// </summary>
        public abstract string DeviceModel();
    }

    public class DeviceModel_NR302 : DeviceModelsFirmware
    {
        public override string DeviceModel()
        {
            return "NR-302";
        }
    }

    public class DeviceModel_NR314 : DeviceModelsFirmware
    {
        public override string DeviceModel()
        {
            return "NR-314";
        }
    }

    public class DeviceModel_NR1207 : DeviceModelsFirmware
    {
        public override string DeviceModel()
        {
            return "NR-1207";
        }
    }

    public class DeviceModel_NR1207_3 : DeviceModelsFirmware
    {
        public override string DeviceModel()
        {
            // "NR-1207-312" leaves "12" here and is kept. Under "NR-1207" it leaves "-312" and is
            // skipped.
            return "NR-1207-3";
        }
    }

    public class DeviceModel_NR1207_E : DeviceModelsFirmware
    {
        public override string DeviceModel()
        {
            return "NR-1207-E";
        }
    }

    public class DeviceModel_NR314_T : DeviceModelsFirmware
    {
        public override string DeviceModel()
        {
            // "NR-314-T5" leaves "5" here, but "-T5" under "NR-314".
            return "NR-314-T";
        }
    }
}
