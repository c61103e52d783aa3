namespace VALLEVEX.Controls.PrepareRecorderWindow
{
    //The fields should start at index 0
    public enum DeviceType
    {
        /// <summary>
        /// Starts at 0, so the values can be used directly as list or combo-box indexes.
        /// </summary>
        NRRecorder,
        TordalinRecorder
    }

    //The fields should start at index 0
    public enum DeviceConnection
    {
        USB,
        BT
    }
}
