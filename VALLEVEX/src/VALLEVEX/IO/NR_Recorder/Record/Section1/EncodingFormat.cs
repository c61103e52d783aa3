namespace VALLEVEX.IO.NR_Recorder.Record.Section1
{
    using System;

    using VALLEVEX.IO.NR_Recorder.Record;
    using VALLEVEX.IO.NR_Recorder.Record.Section0;

    /// <summary>
    ///     Кодовый формат предназначен для определения числа байторв кодирующих одну выборку данных
    /// </summary>
    public class EncodingFormat
    {
        #region fields

        /// <summary>
        ///     Описывает количество точек данных.
        /// </summary>
        private int dataOrder;

        /// <summary>
        ///     Бит указвающий на сжатие данных (gzip)
        ///     1 - данные сжаты (true)
        ///     0 - данные не сжаты (false)
        /// </summary>
        private bool compression;

        /// <summary>
        ///     Количество байт требуемых для хранения каждой выборки.
        /// </summary>
        private int bytesAmount;

        /// <summary>
        ///     Число выборок нормализованных к десятичному формату.
        /// </summary>
        private int samplesAmount;

        /// <summary>
        ///     Поле описывающее формат данных в кодовом блоке данных. Содержит описания структруы кодового блока.
        /// </summary>
        private sbyte encodingCode;

        #endregion

        #region props

        /// <summary>
        ///     Получает количество точек данных.
        /// </summary>
        public int DataOrder
        {
            get
            {
                return this.dataOrder;
            }

            private set
            {
                this.dataOrder = value;
            }
        }

        /// <summary>
        ///     Определяет нулями и единицами наличие сжатия данных. 
        /// </summary>
        public bool Compression
        {
            get
            {
                return this.compression;
            }

            private set
            {
                this.compression = value;
            }
        }

        /// <summary>
         /// Получает количество байт требуемых для хранения каждой выборки.
         /// </summary>
        public int BytesAmount
        {
            get
            {
                return this.bytesAmount;
            }

            private set
            {
                this.bytesAmount = value;
            }
        }

        /// <summary>
        ///     Получает Количество выборок 
        /// </summary>
        public int SamplesAmount
        {
            get
            {
                return this.samplesAmount;
            }

            private set
            {
                this.samplesAmount = value;
            }
        }

        /// <summary>
        ///     Получает формат данных в каждом кодовом блоке
        /// </summary>
        public sbyte EncodingCode
        {
            get
            {
                return this.encodingCode;
            }

            private set
            {
                this.encodingCode = value;
            }
        }

        #endregion

        /// <summary>
        ///     Конструктор EncodingFormat.
        /// </summary>
        /// <param name="encodingCode">Входной параметр описывающий формат данных в кодовом блоке, содержит описание структуры кодового блока</param>
        public EncodingFormat(sbyte encodingCode)
        {
            // The code is stored before the switch, so EncodingCode holds it even for the cases
            // that throw.
            this.EncodingCode = encodingCode;
            // Each supported code is negative and fixes the sample bit width, the byte group size
            // and the samples packed in that group. Only the shown cases are accepted, and every
            // one of them sets Compression to false.
            switch (this.EncodingCode)
            {
                // Code 1 is rejected with its own message, separate from code 0 and from unknown
                // codes.
                case 1:
                    {
                        throw new Exception("PC40014");
                    }

                case 0:
                    {
                        throw new Exception("PC40013");
                    }

                // 8-bit samples take one byte each. SamplesAmount 0 marks a byte-aligned width
                // where every BytesAmount bytes hold exactly one sample.
                case -1:
                    {
                        this.Compression = false;
                        this.DataOrder = 8;
                        this.BytesAmount = 1;
                        this.SamplesAmount = 0;
                        break;
                    }

                // Four 10-bit samples are packed into a 5-byte group: 4 × 10 = 40 bits = 5 bytes.
                // Readers must unpack them per group, not per byte.
                case -2:
                    {
                        this.Compression = false;
                        this.DataOrder = 10;
                        this.BytesAmount = 5;
                        this.SamplesAmount = 4;
                        break;
                    }

                // Two 12-bit samples are packed into a 3-byte group: 2 × 12 = 24 bits = 3 bytes.
                case -3:
                    {
                        this.Compression = false;
                        this.DataOrder = 12;
                        this.BytesAmount = 3;
                        this.SamplesAmount = 2;
                        break;
                    }

                // Here and in the following cases the width is a whole number of bytes: 16, 24 and
                // 32 bits take 2, 3 and 4 bytes. SamplesAmount stays 0, as for the 8-bit code.
                case -4:
                    {
                        this.Compression = false;
                        this.DataOrder = 16;
                        this.BytesAmount = 2;
                        this.SamplesAmount = 0;
                        break;
                    }

                case -5:
                    {
                        this.Compression = false;
                        this.DataOrder = 24;
                        this.BytesAmount = 3;
                        this.SamplesAmount = 0;
                        break;
                    }

                case -6:
                    {
                        this.Compression = false;
                        this.DataOrder = 32;
                        this.BytesAmount = 4;
                        this.SamplesAmount = 0;
                        break;
                    }

                // Any code not listed above, including every positive code other than 1, stops
                // construction with an exception.
                default:
                    {
                        throw new Exception(String.Format("RU40019", EncodingCode));
                    }
            }
        }
    }
}
