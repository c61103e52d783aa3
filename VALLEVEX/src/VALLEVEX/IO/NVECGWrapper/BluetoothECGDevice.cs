using VALLEVEX.Data.Tools;
using System.Threading;

namespace VALLEVEX.IO.NVECGWrapper
{
    public class BluetoothECGDevice : AbstractECGDevice
    {
        public BluetoothECGDevice(SampleRate sampleRate, int COMPortNumber) : base(sampleRate, COMPortNumber)
        {
        }

        /// <summary>
        /// Up to four tries with a five-second pause after each failure; a failure on the fourth
        /// try is rethrown with the same code.
        /// </summary>
        protected override void Init()
        {
            for (int attempt = 0; attempt <= 3; attempt++) 
            {
                
                double lead1;
                try
                {
                    NativeMethodsWrapper.Instance.InitDevice(ChannelsAmount, SampleRate, out lead1, _mode);
                    break;
                }
                catch (DeviceException e)
                {
                    // The device is stopped before waiting so the next try starts from a stopped
                    // state.
                    NativeMethodsWrapper.Instance.StopECGDevice();
                    Thread.Sleep(5000);
                    // Device not found (0xC0001002) is final: the remaining tries are skipped and
                    // the error is rethrown with the same code.
                    if (e.HWResultCode == 3221229570 || attempt == 3)
                    {
                        throw new DeviceException(e.HWResultCode);
                    }
                }
            }
        }
    }
}
