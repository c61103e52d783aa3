namespace VALLEVEX.IO.NR_Recorder.Record.Section0.Versions
{
    using VALLEVEX.IO.NR_Recorder.Record.Section0;

    /// <summary>
    ///     Информация обо всех изменениях установки загрузчика (списке изменений) предназначенный для использования Рекордером.
    /// </summary>
    public class RecorderBootFirmwareVersion : VersionBase
    {
        /// <summary>
        /// Holds the boot loader firmware version of the recorder. Parsing comes from VersionBase
        /// using the full section 0 array.
        /// </summary>
        public RecorderBootFirmwareVersion(byte[] recordHeaderData)
            : base(recordHeaderData, 36)
        {
        }
    }
}
