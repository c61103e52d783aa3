using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using VALLEVEX.IO;
using VALLEVEX.IO.NR_Recorder;

namespace VALLEVEX.Tests.IO
{
    /// <summary>
    /// Writes small recordings of each format into a folder of its own.
    /// </summary>
    internal static class RecordFiles
    {
        static RecordFiles()
        {
            // The sample cache folder is made at program start; the tests make it here.
            Directory.CreateDirectory(FileHelper.GetTempFolderName());
        }

        internal static string NewFolder()
        {
            return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "io5-" + Guid.NewGuid().ToString("N"))).FullName;
        }

        internal static string Write(string folder, string name, byte[] bytes)
        {
            string path = Path.Combine(folder, name);
            File.WriteAllBytes(path, bytes);
            return path;
        }

        internal static byte[] Bytes(Action<BinaryWriter> write)
        {
            using (var ms = new MemoryStream())
            using (var w = new BinaryWriter(ms))
            {
                write(w);
                w.Flush();
                return ms.ToArray();
            }
        }

        static byte[] Text(string text, int length)
        {
            var bytes = new byte[length];
            Encoding.ASCII.GetBytes(text).CopyTo(bytes, 0);
            return bytes;
        }

        // ---- Datrix: the format comes from the file name (the hidden-table stand-in gives the id's digits).

        /// <summary>VX3: 8-bit frames of 3 channels, and a 512-byte header file with rate, resolution and pacer flag.</summary>
        internal static string Vx3(string folder)
        {
            var header = new byte[512];
            BitConverter.GetBytes((short)200).CopyTo(header, 72);
            header[75] = 8;
            header[100] = 1;
            Write(folder, "66378", header);
            return Write(folder, "65978", new byte[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 99 });
        }

        /// <summary>VNL: 21-byte blocks opened by 10, channel 0, 1, 2 in turn; a 9 between blocks marks a symptom.</summary>
        internal static string Vnl(string folder)
        {
            var file = new List<byte>();
            for (int round = 0; round < 2; round++)
            {
                if (round == 1)
                    file.Add(9);
                for (int channel = 0; channel < 3; channel++)
                {
                    file.Add(10);
                    file.AddRange(Enumerable.Range(0, 21).Select(k => (byte)(channel * 50 + round * 21 + k)));
                }
            }
            file.Add(0);
            return Write(folder, "66052", file.ToArray());
        }

        /// <summary>VX3Plus: three 10-bit samples in each 4 bytes, bit 6/7 of the last byte symptom/pacer; a v3 header file.</summary>
        internal static string Vx3Plus(string folder)
        {
            Write(folder, "66398", Bytes(w =>
            {
                w.Write((short)0); w.Write((byte)0);
                w.Write((byte)7); w.Write((byte)14); w.Write((byte)0);        // month, day
                w.Write((short)2023); w.Write((short)0);
                w.Write((byte)9); w.Write((byte)30); w.Write((byte)15);       // 09:30:15
                w.Write(new byte[3]);
                w.Write((short)256); w.Write((short)0);
                w.Write(Text("ANNA", 18)); w.Write(Text("BERG", 18));
                w.Write((byte)10); w.Write((byte)0); w.Write(new byte[2]);
                w.Write(new byte[12]); w.Write(0u);
                w.Write(Text("SN-77", 12));
            }));
            return Write(folder, "66076", Bytes(w =>
            {
                foreach (var f in new[] { new[] { 564, 300, 1000, 64 }, new[] { 1, 2, 3, 128 }, new[] { 1023, 0, 512, 0 } })
                {
                    w.Write((byte)(f[0] & 0xFF));
                    w.Write((byte)((f[0] >> 8) | (f[1] & 0x3F) << 2));
                    w.Write((byte)((f[1] >> 6) | (f[2] & 0xF) << 4));
                    w.Write((byte)((f[2] >> 4) | f[3]));
                }
            }));
        }

        // ---- HLT (EMS Holter), version 1001, two channels: the head as FileFormatHolter.write writes it, then the
        // record offset, the signal words and the samples in the HolterHelper stand-in's plain layout (frames of
        // three signals, whatever the channel count).

        static readonly byte[][] HltFrames = { new byte[] { 10, 100, 200 }, new byte[] { 11, 101, 201 }, new byte[] { 12, 102, 202 }, new byte[] { 13, 103, 203 } };

        internal static string Hlt(string folder, short sampleRate)
        {
            var holter = new VALLEVEX.IO.HLT.FileFormatHolter("")
            {
                FileVer = "EMS1001", Channels = 2, Resolution = 8, SampleRate = sampleRate, TestSmp = HltFrames.Length,
                TestDateTime = new DateTime(2024, 5, 6, 7, 8, 9), RecorderModel = "H3", RecorderSerial = "SN-9"
            };
            holter.Patient.setPatient("P-7", "ANNA", "BERG", new DateTime(1970, 1, 2), (uint)EvdaTix.Patient.Gender.Female, 61);
            return Write(folder, "record" + DataFileReader.FileExtention, Bytes(w =>
            {
                holter.write(w);
                w.Write(0);                                                                         // record offset
                w.Write(1); w.Write(0u);                                                            // one signal word
                foreach (byte[] frame in HltFrames) w.Write(frame);
            }));
        }

        // ---- NR recorder record: sections 0 to 4, the allocation table (section 5), the packets (section 6).

        internal static readonly short[][] NrEcg = Enumerable.Range(0, 3)
            .Select(c => Enumerable.Range(0, 8).Select(k => (short)((c - 1) * 700 + k * 3 - 5)).ToArray())
            .ToArray();

        static byte[] Section(int row, byte[] body)
        {
            return Bytes(w =>
            {
                for (int i = 0; i < 16; i++)
                    w.Write(Lookups.LookupTable.Table[row, i]);
                w.Write((uint)(20 + body.Length));
                w.Write(body);
            });
        }

        static byte[] Packet(byte signalId, uint sampleNumber, int samples, byte[] data)
        {
            return Bytes(w =>
            {
                w.Write(signalId); w.Write((byte)32); w.Write((ushort)samples);
                w.Write(0u); w.Write(sampleNumber); w.Write((ushort)data.Length);
                w.Write((ushort)0); w.Write(0u); w.Write((byte)0); w.Write(new byte[11]);
                w.Write(data);
            });
        }

        static byte[] Pack12(short[] s)
        {
            return Bytes(w =>
            {
                for (int i = 0; i < s.Length; i += 2)
                {
                    w.Write((byte)s[i]); w.Write((byte)s[i + 1]);
                    w.Write((byte)((s[i] >> 8) & 0xF | ((s[i + 1] >> 8) & 0xF) << 4));
                }
            });
        }

        internal static string Nr(string folder)
        {
            byte[] section0 = Section(0, Bytes(w =>
            {
                foreach (uint v in new uint[] { 1, 0, 0, 0, 2, 1, 0, 0, 3, 4, 0, 7 }) w.Write(v);   // versions
                w.Write((byte)0); w.Write(new byte[16]); w.Write(new byte[64]);                     // encryption
                w.Write(new byte[] { 5, 3, 20, 24, 10, 20, 30 });                                   // 2024-03-05 10:20:30
                w.Write((ushort)3);
                w.Write((ushort)2); w.Write((ushort)6); w.Write((ushort)250);                       // sample rate
                w.Write((ushort)21); w.Write((ushort)5); w.Write((byte)3);                          // model NR314
                w.Write((ushort)11); w.Write((ushort)8); w.Write(12345u);                           // serial
            }));
            byte[] section1 = Section(1, Bytes(w =>
            {
                w.Write((ushort)4);
                for (byte id = 1; id <= 4; id++)
                {
                    w.Write((ushort)31); w.Write((byte)(id == 4 ? 4 : 1)); w.Write(id); w.Write((byte)(id == 4 ? 14 : id));
                    w.Write((byte)12); w.Write((ushort)250);
                    w.Write((short)-2048); w.Write((short)2047); w.Write((short)-2048); w.Write((short)2047);
                    w.Write(5); w.Write((sbyte)-3);                                                 // 0.005 mV per LSB
                    w.Write(-1024); w.Write(1023); w.Write((sbyte)-2); w.Write((byte)0);
                }
            }));
            byte[] section2 = Section(2, new byte[2]);
            byte[] section3 = Section(3, new UserDataSerializer().Serialize(new List<UserData>
            {
                new UserData(DataType.OrderID, "A-17"), new UserData(DataType.Sex, "Female")
            }));
            byte[] section4 = Section(4, new byte[0]);

            var packets = new List<Tuple<byte, uint, byte[]>>();
            for (byte c = 0; c < 3; c++)
                for (uint start = 0; start < 8; start += 4)
                    packets.Add(Tuple.Create((byte)(c + 1), start, Packet((byte)(c + 1), start, 4, Pack12(NrEcg[c].Skip((int)start).Take(4).ToArray()))));
            packets.Add(Tuple.Create((byte)4, 0u, Packet(4, 0, 2, Bytes(w =>
            {
                w.Write(3u); w.Write((short)-4); w.Write(new byte[10]);                             // palpitations at 3
                w.Write(6u); w.Write((short)7); w.Write((byte)1); w.Write(new byte[9]);             // lead connected at 6
            }))));

            int headerLength = section0.Length + section1.Length + section2.Length + section3.Length + section4.Length;
            int section5Length = 20 + 4 + (packets.Count + 1) * 16;
            int offset = headerLength + section5Length + 20;
            byte[] section5 = Section(5, Bytes(w =>
            {
                w.Write(0u);
                foreach (var p in packets)
                {
                    w.Write((uint)offset); w.Write((uint)p.Item3.Length); w.Write(p.Item2); w.Write(p.Item1); w.Write(new byte[3]);
                    offset += p.Item3.Length;
                }
                w.Write(2u); w.Write(new byte[12]);                                                 // last block marker
            }));
            byte[] section6 = Section(6, packets.SelectMany(p => p.Item3).ToArray());

            return Write(folder, "record" + VALLEVEX.IO.NR_Recorder.Record.NR_RecorderDataReader.FileExtention,
                new[] { section0, section1, section2, section3, section4, section5, section6 }.SelectMany(b => b).ToArray());
        }

        // ---- Tordalin record in the ECGLib stand-in's plain layout (stubs/ECGLib/ecglib.c).

        internal const int TordalinLength = 5000;

        internal static ushort TordalinSample(int channel, int k)
        {
            return (ushort)(channel * 1000 + k % 977);
        }

        internal static string Tordalin(string folder, string key)
        {
            var annotations = new[] { Tuple.Create(100u, 52, "DTversion.1.0"), Tuple.Create(200u, 50, "ED_Diagnosis.1.0"), Tuple.Create(300u, 1, "ED_Diagnosis.1.0") };
            var profiles = new[] { Tuple.Create("recorder.model", "TX-1"), Tuple.Create("patient.id", "P42"), Tuple.Create("patient.first_name", "Li"), Tuple.Create("patient.date_of_birth", "1980-02-03") };
            return Write(folder, "record.ecg", Bytes(w =>
            {
                w.Write(Text("ECGLIBSI", 8)); w.Write(Text(key, 16)); w.Write(Text("ecg", 16));
                w.Write(3600u); w.Write(250u * 65536); w.Write((byte)12); w.Write((byte)3);
                w.Write((ushort)profiles.Length); w.Write((uint)TordalinLength); w.Write((uint)annotations.Length);
                w.Write(0.0025); w.Write(-5.0);
                for (int k = 0; k < TordalinLength; k++)
                    for (int c = 0; c < 3; c++)
                        w.Write(TordalinSample(c, k));
                foreach (var a in annotations) { w.Write(a.Item1); w.Write((ushort)a.Item2); w.Write(Text(a.Item3, 18)); }
                foreach (var p in profiles) { w.Write(Text("signal.time", 18)); w.Write(Text(p.Item1, 30)); w.Write(Text(p.Item2, 80)); }
            }));
        }
    }
}
