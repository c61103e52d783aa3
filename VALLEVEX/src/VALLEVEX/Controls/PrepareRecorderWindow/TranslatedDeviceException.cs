using System;
using VALLEVEX.IO.NVECGWrapper;

namespace VALLEVEX.Controls.PrepareRecorderWindow
{
    /// <summary>
    /// A recorder driver error told to the user together with the name of the recorder it came
    /// from.
    /// </summary>
    public class TranslatedDeviceException : Exception
    {
        public TranslatedDeviceException(DeviceException deviceException, string deviceName)
            : base(deviceName + ": " + deviceException.Message, deviceException)
        {
            DeviceName = deviceName;
        }

        public string DeviceName { get; private set; }
    }
}
