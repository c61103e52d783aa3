// Stand-in for NativeMethodsWrapper, the singleton over the native NV-ECG live-ECG recorder driver
// (NVECG32.dll, NVECGUSB.dll). It talks to no device and simulates no ECG: every call succeeds at
// once with a fixed clean status, i.e. a recorder with a ten-wire cable, AHA colour coding, all
// leads on, no samples yet and no limit on free memory. The real wrapper throws DeviceException
// on a nonzero driver status; this one's status is always 0, so it never throws.
// Only the members VALLEVEX calls, from IO/NVECGWrapper/*ECGDevice.cs and
// Controls/PatientInformationUC.xaml.cs.
// It is compiled into VALLEVEX.exe (VALLEVEX.csproj links this file), not built as a project of its
// own: its members take VALLEVEX's own types (CableWiresAmount, ChannelsAmount, SampleRate,
// LeadColorCoding, ConfigurationFileMode), so a separate assembly would have to reference VALLEVEX.

namespace VALLEVEX.IO.NVECGWrapper
{
    public sealed class NativeMethodsWrapper
    {
        private static NativeMethodsWrapper _instance;

        public static NativeMethodsWrapper Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new NativeMethodsWrapper();
                }
                return _instance;
            }
        }

        /// <summary>
        /// Drops the singleton; the next Instance is a new wrapper.
        /// </summary>
        public void ClearInstance()
        {
            _instance = null;
        }

        /// <summary>
        /// Clears the driver's ECG state for the mode. The stand-in holds no state.
        /// </summary>
        public void CleanECGState(int mode)
        {
        }

        /// <summary>
        /// Always a ten-wire cable.
        /// </summary>
        public void GetCableWiresAmount(int mode, out CableWiresAmount cableWiresAmount)
        {
            cableWiresAmount = CableWiresAmount.Ten;
        }

        /// <summary>
        /// Always AHA.
        /// </summary>
        public void GetLeadsColorCoding(int mode, out LeadColorCoding leadColorCoding)
        {
            leadColorCoding = LeadColorCoding.AHA;
        }

        /// <summary>
        /// Succeeds at once; the scale handed back is 1 microvolt per unit.
        /// </summary>
        public void InitDevice(ChannelsAmount channelsAmount, SampleRate sampleRate, out double mvIn1Num, int mode)
        {
            mvIn1Num = 1d;
        }

        /// <summary>
        /// No samples have arrived: the sample number is 0, and the data, flags and lead-off
        /// counters are left as they are (all leads on while the counters stay 0).
        /// </summary>
        public void DoECGStep(short[] ecgData, short[] ecgFlags, CableWiresAmount cableWiresAmount, out int sampleNumber, int[] leadOffCounters)
        {
            sampleNumber = 0;
        }

        public void CreateECGDevice()
        {
        }

        public void StopECGDevice()
        {
        }

        public void DestroyDevice()
        {
        }

        /// <summary>
        /// Releases the connection to the recorder.
        /// </summary>
        public void ReleaseConnection()
        {
        }

        /// <summary>
        /// Opens the connection to the recorder on the COM port.
        /// </summary>
        public void OpenConnection(int comPort)
        {
        }

        /// <summary>
        /// The cable's wire count read over the COM port: always ten, as GetCableWiresAmount.
        /// </summary>
        public void ReadCableWiresAmount(int comPort, out CableWiresAmount cableWiresAmount)
        {
            cableWiresAmount = CableWiresAmount.Ten;
        }

        /// <summary>
        /// Closes the connection opened by OpenConnection.
        /// </summary>
        public void CloseConnection()
        {
        }

        /// <summary>
        /// Free memory on the recorder in bytes: long.MaxValue, so no recording is too large.
        /// </summary>
        public long GetFreeMemory(int comPort)
        {
            return long.MaxValue;
        }

        /// <summary>
        /// Uploads a configuration file to the recorder on the COM port; the stand-in keeps nothing.
        /// </summary>
        public void UploadConfigurationFile(string fileName, int comPort, ConfigurationFileMode configurationFileMode)
        {
        }
    }
}
