namespace VALLEVEX.Controls.PrepareRecorderWindow
{
    //The fields should start at index 0
    public enum DeviceType
    {
        /// <summary>
        /// Starts at 0, so the values can be used directly as list or combo-box indexes.
        /// </summary>
        NRRecorder,
        TordalinRecorder,

        /// <summary>
        /// The NR recorder under the model names the preparation pages test: NR301 for writing
        /// its setup, NV51C for its live ECG check over Bluetooth.
        /// </summary>
        NR301 = NRRecorder,
        NV51C = NRRecorder
    }

    //The fields should start at index 0
    public enum DeviceConnection
    {
        USB,
        BT
    }
}
