using System;
using VALLEVEX.Data;

namespace VALLEVEX.IO
{
    /// <summary>
    /// The base of every recording reader: what a reader found in its file (signal layout,
    /// samples, pacer and symptom marks, patient and recorder fields).
    /// </summary>
    public abstract class DataReader
    {
        protected DataReader(string fileName)
        {
            FileName = fileName;
        }

        public string FileName { get; protected set; }

        public int Channels { get; set; }

        public int SampleRate { get; set; }

        public long ChannelLength { get; set; }

        public DateTime BaseDateTime { get; set; }

        public int Resolution { get; set; }

        public double Range_mV { get; set; }

        public double ADU2mV { get; set; }

        public double Min_mV { get; set; }

        public FileBuffer FBuffer { get; set; }

        public ushort[] Buffer { get; set; }

        public uint[] Pacer { get; set; }

        public uint[] Symptom { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string ID { get; set; }

        public DateTime DOB { get; set; }

        public Genders Gender { get; set; }

        public string Order { get; set; }

        public string RecorderModel { get; set; }

        public string RecorderSerial { get; set; }

        public string DeviceModel { get; set; }

        public int Weight { get; set; }

        public int Height { get; set; }

        public string Address { get; set; }

        public string ReferringDepartment { get; set; }

        public string ReferringPhysician { get; set; }
    }
}
