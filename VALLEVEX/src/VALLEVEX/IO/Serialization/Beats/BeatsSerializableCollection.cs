using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using VALLEVEX.Data.Objects;

namespace VALLEVEX.IO.Serialization.Beats
{
    /// <summary>
    /// The beats of one template as parallel arrays: index k in each array describes beat k. The
    /// label is kept with the template, and rr and lenght are worked out again after loading.
    /// </summary>
    [Serializable]
    [DataContract(Namespace = "NH300V4")]
    public class BeatsSerializableCollection
    {
        [DataMember]
        public int cnt;
        [DataMember]
        public long[] refSamples;
        [DataMember]
        public int[] qts;
        [DataMember]
        public long[] refShifts;
        [DataMember]
        public long[] refStartSamples;
        /// <summary>Per beat, one value per channel.</summary>
        [DataMember]
        public double[][] vShifts;
        [DataMember]
        public double[][] sts;

        public BeatsSerializableCollection()
        {
        }

        public BeatsSerializableCollection(List<Beat> beats)
        {
            cnt = beats.Count;
            refSamples = new long[cnt];
            qts = new int[cnt];
            refShifts = new long[cnt];
            refStartSamples = new long[cnt];
            vShifts = new double[cnt][];
            sts = new double[cnt][];
            for (int k = 0; k < cnt; k++)
            {
                Beat beat = beats[k];
                refSamples[k] = beat.refSample;
                qts[k] = beat.qt;
                refShifts[k] = beat.refShift;
                refStartSamples[k] = beat.refStartSample;
                vShifts[k] = beat.vShift;
                sts[k] = beat.st;
            }
        }

        /// <summary>
        /// Layout: count, then per beat its sample, QT, shift, start sample, and its vertical
        /// shifts and ST levels (one per channel). ReadFromStream reads the same order.
        /// </summary>
        public static void WriteToStream(BeatsSerializableCollection toWrite, BinaryWriter writer)
        {
            writer.Write(toWrite.cnt);
            for (int k = 0; k < toWrite.cnt; k++)
            {
                writer.Write(toWrite.refSamples[k]);
                writer.Write(toWrite.qts[k]);
                writer.Write(toWrite.refShifts[k]);
                writer.Write(toWrite.refStartSamples[k]);
                foreach (double value in toWrite.vShifts[k])
                    writer.Write(value);
                foreach (double value in toWrite.sts[k])
                    writer.Write(value);
            }
        }

        /// <summary>Reads what WriteToStream wrote; channels is the number of values per beat in each of the last two fields.</summary>
        public static BeatsSerializableCollection ReadFromStream(BinaryReader reader, int channels)
        {
            BeatsSerializableCollection toRead = new BeatsSerializableCollection();
            toRead.cnt = reader.ReadInt32();
            toRead.refSamples = new long[toRead.cnt];
            toRead.qts = new int[toRead.cnt];
            toRead.refShifts = new long[toRead.cnt];
            toRead.refStartSamples = new long[toRead.cnt];
            toRead.vShifts = new double[toRead.cnt][];
            toRead.sts = new double[toRead.cnt][];
            for (int k = 0; k < toRead.cnt; k++)
            {
                toRead.refSamples[k] = reader.ReadInt64();
                toRead.qts[k] = reader.ReadInt32();
                toRead.refShifts[k] = reader.ReadInt64();
                toRead.refStartSamples[k] = reader.ReadInt64();
                toRead.vShifts[k] = new double[channels];
                for (int c = 0; c < channels; c++)
                    toRead.vShifts[k][c] = reader.ReadDouble();
                toRead.sts[k] = new double[channels];
                for (int c = 0; c < channels; c++)
                    toRead.sts[k][c] = reader.ReadDouble();
            }
            return toRead;
        }
    }
}
