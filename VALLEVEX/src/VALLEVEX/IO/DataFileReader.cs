using System;
using VALLEVEX.Data;
using VALLEVEX.IO.HLT;

namespace VALLEVEX.IO
{
    /// <summary>
    /// Reads a Holter data file (IO/HLT/FileFormatHolter): the patient, recorder, test and report
    /// fields of its header and its samples. The file's reader uncompresses the samples of
    /// records up to 256 Hz into frames of three bytes, one 8-bit sample for each signal.
    /// </summary>
    public class DataFileReader : DataReader
    {
        /// <summary>
        /// Extension of the Holter data files the import takes. A stand-in value: the files of a
        /// real recorder need their own extension here.
        /// </summary>
        public const string FileExtention = ".hlt";

        /// <summary>Bytes of one uncompressed frame: the HLT reader uncompresses three signals.</summary>
        const int FrameSize = 3;

        public string Category { get; set; }

        public string ReportingPersonName { get; set; }

        public DateTime ReportDate { get; set; }

        public int ReportCounter { get; set; }

        public DataFileReader(string fileName, bool addToPatientList)
            : base(fileName)
        {
            FileFormatHolter holter = new FileFormatHolter(fileName);
            holter.readFile();

            // Samples exist only for the records the file's reader uncompresses.
            if (holter.ECGData == null)
            {
                throw new NotSupportedException("Only Holter records up to 256 Hz can be read.");
            }

            Channels = holter.Channels;
            SampleRate = holter.SampleRate;
            ChannelLength = holter.TestSmp;
            BaseDateTime = holter.TestDateTime;
            // 8-bit samples over a 10 mV range with its middle at 0 mV, as the 8-bit data files
            // of DatrixReader.
            Resolution = 8;
            Range_mV = 10;
            Min_mV = -5;
            ADU2mV = Range_mV / (Math.Pow(2, Resolution) - 1);

            // Frame after frame to channel after channel, the layout FileBuffer holds.
            ushort[] buffer = new ushort[Channels * ChannelLength];
            byte[] data = holter.ECGData;
            for (long i = 0; i < ChannelLength; i++)
            {
                for (int c = 0; c < Channels; c++)
                {
                    buffer[c * ChannelLength + i] = data[i * FrameSize + c];
                }
            }
            FBuffer = new FileBuffer(buffer);

            EvdaTix.Patient patient = holter.Patient;
            FirstName = patient.FirstName;
            LastName = patient.LastName;
            ID = patient.IDNumber;
            DOB = patient.BirthDate;
            Weight = (int)patient.Weight;
            Height = (int)patient.Height;
            switch ((EvdaTix.Patient.Gender)patient.Sex)
            {
                case EvdaTix.Patient.Gender.Female:
                    Gender = Genders.Female;
                    break;
                case EvdaTix.Patient.Gender.Male:
                    Gender = Genders.Male;
                    break;
                default:
                    Gender = Genders.Undefined;
                    break;
            }

            Order = holter.Order;
            RecorderModel = DeviceModel = holter.RecorderModel;
            RecorderSerial = holter.RecorderSerial;
            ReferringDepartment = holter.RefDepart;
            ReferringPhysician = holter.RefPhys;

            Category = holter.Category;
            ReportingPersonName = holter.ReportPhys;
            ReportDate = holter.ReportDate;
            ReportCounter = holter.ReportNumber;
        }
    }
}
