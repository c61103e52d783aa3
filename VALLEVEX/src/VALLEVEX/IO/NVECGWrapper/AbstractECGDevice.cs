/*
 * Wraps the native ECG driver for one device. The constructor checks for the driver library, asks
 * the driver for the cable's wire count and colour coding, derives the channel count and names,
 * sizes the sample and flag buffers, and then calls the subclass's Init. After that, ReadECG pulls
 * each step of samples into those buffers. Every driver call goes through the single
 * NativeMethodsWrapper.Instance.
 */
using System;
using System.IO;
using VALLEVEX.Data.Tools;

namespace VALLEVEX.IO.NVECGWrapper
{
    public abstract partial class AbstractECGDevice
    {
        protected double _mv_in_1_Num;
        protected int _mode;

        /// <summary>
        /// Created from ChannelsAmount in the constructor; ReadECG copies its counters out to the
        /// driver and back.
        /// </summary>
        public AbstractLeadsState LeadsState { get; set; }
        private SampleRate _sampleRate;
        public SampleRate SampleRate { get => _sampleRate; private set => _sampleRate = value; }

        private String[] _channelNames;
        public String[] ChannelNames { get => _channelNames; private set => _channelNames = value; }
        private ChannelsAmount _channelsAmount;
        public ChannelsAmount ChannelsAmount { get => _channelsAmount; private set => _channelsAmount = value; }
        private CableWiresAmount _cableWiresAmount;
        public CableWiresAmount WiresAmount { get => _cableWiresAmount; private set => _cableWiresAmount = value; }
        private LeadColorCoding _colorCoding;//поле ставится после инициализации устройтва
        public LeadColorCoding ColorCoding { get => _colorCoding; private set => _colorCoding = value; }
        /// <summary>
        /// These buffers are static, so every instance shares them and constructing another device
        /// replaces them; ECGData returns the array itself, not a copy.
        /// </summary>
        private static short[] _eCGData;
        public short[] ECGData 
        {
            get
            {
                return _eCGData;
            }
        }
        private static short[] _eCGFlags;
        /// <summary>
        /// This is a scratch copy of LeadsState's counters handed to the native step; it has 12
        /// entries, because the base AbstractLeadsState constructor fixes that length.
        /// </summary>
        private static int[] _leadOffCountersNotSorted;

        /// <summary>
        /// Connects and initialises the device: the COM port (0 for USB) is the mode of every
        /// native call. The driver library must be present before the cable is read, the cable
        /// gives the channels, and the buffers hold ten seconds of each channel one after another
        /// (see OffsetBetweenChannels) before the derived device's Init runs.
        /// </summary>
        public AbstractECGDevice(SampleRate sampleRate, int comPort)
        {
            SampleRate = sampleRate;
            _mode = comPort;
            Initialize();
            // This must run after the library check and before the buffers are sized, because it
            // sets ChannelsAmount; an unsupported wire count throws CableException here.
            InitializeUntilLibrariesExist();
            LeadsState = LeadsStateCreator.Create(ChannelsAmount);
            _eCGData = new short[(int)ChannelsAmount * OffsetBetweenChannels];
            _eCGFlags = new short[(int)ChannelsAmount * OffsetBetweenChannels];
            _leadOffCountersNotSorted = new int[LeadsState._leadOffCountersNotSorted.Length];
            // Init runs last, so the derived class already sees ChannelsAmount, SampleRate and
            // _mode set.
            Init();
        }

        /// <summary>
        /// For example, a rate whose integer value is 500 gives 5000 samples per channel, so
        /// channel 1 starts at index 5000.
        /// </summary>
        public int OffsetBetweenChannels 
        {
            get
            {
                try
                {
                    //Смещение равно произведению 10 сек и текущей СКОРОСТИ ЭСС
                    return 10 * (int)SampleRate;
                }
                catch
                {
                    throw new Exception("Не удалось вычислить смещение между каналами!");
                }
            }
        }

        private void Initialize()
        {
            CheckForLibraries();
        }

        private void CheckForLibraries()
        {
            // The path is relative, so it is resolved against the process's current directory.
            bool librariesExist = File.Exists("NVECG32.dll");
            if (!librariesExist)
            {
                throw new FileNotFoundException(string.Format("Отсутствует библиотека {0}", "NVECG32.dll"));
            }
        }

        protected abstract void Init();

        private void InitializeUntilLibrariesExist()
        {
            NativeMethodsWrapper.Instance.CleanECGState(_mode);
            NativeMethodsWrapper.Instance.GetCableWiresAmount(_mode, out _cableWiresAmount);
            ChannelsAmountConverter amountConverter = new ChannelsAmountConverter();
            NativeMethodsWrapper.Instance.ClearInstance();
            ChannelsAmount = amountConverter.Convert(_cableWiresAmount);
            NativeMethodsWrapper.Instance.GetLeadsColorCoding(_mode, out _colorCoding);
            ChannelNames = (new ChannelNamesGenerator()).GetChannelNames(ChannelsAmount);
        }

        /// <summary>
        /// Copies the lead-off counters out of LeadsState, lets the native step update the copy,
        /// then writes them back; unlike the other native calls, this one is given the wire amount
        /// rather than _mode.
        /// </summary>
        public void ReadECG(out int sampleNumber)
        {
            for (int i = 0; i < LeadsState._leadOffCountersNotSorted.Length; i++)
            {
                _leadOffCountersNotSorted[i] = LeadsState._leadOffCountersNotSorted[i];
            }

            int number = 0;
            NativeMethodsWrapper.Instance.DoECGStep(
                _eCGData, 
                _eCGFlags, 
                _cableWiresAmount, 
                out number, 
                _leadOffCountersNotSorted);
            sampleNumber = number;

            for (int stateIndex = 0; stateIndex < LeadsState._leadOffCountersNotSorted.Length; stateIndex++)
            {
                LeadsState._leadOffCountersNotSorted[stateIndex] = _leadOffCountersNotSorted[stateIndex];
            }
        }

        public void StartDevice()
        {
            NativeMethodsWrapper.Instance.CreateECGDevice();
        }

        public void StopDevice()
        {
            NativeMethodsWrapper.Instance.StopECGDevice();
        }

        public void CloseDevice()
        {
            NativeMethodsWrapper.Instance.DestroyDevice();
        }
    }
}
