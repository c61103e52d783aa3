namespace VALLEVEX.IO.NR_Recorder.Record.Section0
{
    using System;

    using VALLEVEX.IO.NR_Recorder.Record.Section0.Descriptor;
    using VALLEVEX.IO.NR_Recorder.Record.Section0.Versions;

    /// <summary>
    /// Parses section 0 of a record from one byte array that all section readers share. The
    /// properties stay null until ParseSections has run.
    /// </summary>
    public class Section0Manager
    {
        private byte[] recordHeaderData;

        private uint recordHeaderSize;

        private Encryption encryptionSection0;

        private SettingsDescriptors settings;

        private RecordStart recordStartDateTime;

        #region Свойства

        /// <summary>
        ///     Габаритный размер 0 секции.
        /// </summary>
        public uint SectionSize
        {
            get
            {
                return this.recordHeaderSize;
            }

            private set
            {
                this.recordHeaderSize = value;
            }
        }

        /// <summary>
        ///     Размер поля аутентификации. Переменная непрерывности.
        /// </summary>
        public Encryption EncryptionSection0
        {
            get
            {
                return this.encryptionSection0;
            }

            private set
            {
                this.encryptionSection0 = value;
            }
        }

        /// <summary>
        ///     типовые атрибуты записи, выполняемой оборудованием в полях и подполях, типовые 
        ///     атрибуты записи отдельных каналов и превентивная запись внутри полей и подполей добавляются в виде списка, 
        ///     который определяется выбранным типом обработки, описывается структурой закодированного синтаксиса вариантных полей. 
        /// </summary>
        public SettingsDescriptors Settings
        {
            get
            {
                return this.settings;
            }

            private set
            {
                this.settings = value;
            }
        }

        /// <summary>
        ///     Дата и время начала записи.
        /// </summary>
        public RecordStart RecordStartDateTime
        {
            get
            {
                return this.recordStartDateTime;
            }

            private set
            {
                this.recordStartDateTime = value;
            }
        }
        #endregion

        /// <summary>
        ///     Конструктор секции 0
        /// </summary>
        /// <param name="recordHeaderData">Входной массив данных секции 0.</param>
        public Section0Manager(byte[] recordHeaderData)
        {
            // The array is kept by reference. Later changes to it by the caller are seen when
            // ParseSections runs.
            this.recordHeaderData = recordHeaderData;
        }

        /// <summary>
        ///     Чтение габаритного размера 0 секции и проверка на корректность.
        /// </summary>
        internal void ParseSections()
        {
            // The size must be read and checked first, so a header that is too short is rejected
            // before the other readers use the data.
            HeaderSizing headerSizing = new HeaderSizing(recordHeaderData);
            headerSizing.ReadHeaderSizing();

            this.SectionSize = headerSizing.HeaderSectionSize;
            // Any size below 20 is treated as a corrupt section, and parsing stops before any
            // later field is read.
            if (this.SectionSize < 20)
            {
                throw new Exception("Wrong section0 size.");
            }

            // The version readers run in a fixed order after the size check. Each one gets the
            // whole array, not a slice of it.
            FileFormatVersion fileFormatVersion = new FileFormatVersion(recordHeaderData);
            fileFormatVersion.ParseVersionFields();

            RecorderBootFirmwareVersion recorderBootFirmwareVersion = new RecorderBootFirmwareVersion(recordHeaderData);
            recorderBootFirmwareVersion.ParseVersionFields();

            RecorderApplicationFirmwareVersion recorderApplicationFirmwareVersion = new RecorderApplicationFirmwareVersion(recordHeaderData);
            recorderApplicationFirmwareVersion.ParseVersionFields();

            // Encryption, start time and settings are kept in properties for callers. Each is
            // assigned before its own parse call, so an exception leaves that property holding a
            // partly parsed object.
            EncryptionSection0 = new Encryption(recordHeaderData);
            EncryptionSection0.LoadKeyMaterial();

            RecordStartDateTime = new RecordStart(recordHeaderData);
            RecordStartDateTime.ParseStartDateTime();

            this.Settings = new SettingsDescriptors(recordHeaderData);
            this.Settings.ParseDescriptors();
        }
    }
}
