namespace VALLEVEX.IO.NR_Recorder.Record.Section0.Versions
{
    using VALLEVEX.IO.NR_Recorder.Record.Section0;

    /// <summary>
    ///     Информация обо всех изменениях прикладной установки (списке изменений). Информация об уровне версии программного обеспечения устройства для записи.
    /// </summary>
    public class RecorderApplicationFirmwareVersion : VersionBase
    {
        /// <summary>
        /// Holds the application firmware version of the recorder. All reading is done by
        /// VersionBase on the full section 0 array.
        /// </summary>
        public RecorderApplicationFirmwareVersion(byte[] recordHeaderData)
            : base(recordHeaderData, 52)
        {
        }
    }
}
