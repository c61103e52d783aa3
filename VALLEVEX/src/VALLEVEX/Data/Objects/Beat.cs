using System;
using System.Collections.Generic;

namespace VALLEVEX.Data.Objects
{
    /// <summary>
    /// One detected heart beat: its reference (R) sample, label, the segment of the signal it owns
    /// (refStartSample and lenght, set by BeatCollection.InitBeat) and its measurements.
    /// </summary>
    [Serializable]
    public class Beat : IComparable<Beat>, ICloneable
    {
        public long refSample;
        public Annotation annotation;

        /// <summary>Distance to the previous beat in samples; rrINmS is the same in milliseconds.</summary>
        public long rr;
        public long rrINmS;

        public long refStartSample;
        public long lenght;

        /// <summary>Shift of the reference point inside the template, in samples.</summary>
        public long refShift;
        public int qt;

        /// <summary>Per channel: vertical shift and ST level.</summary>
        public double[] vShift;
        public double[] st;

        /// <summary>The template whose BEATsList holds this beat.</summary>
        [NonSerialized]
        public Template ParentTemplate;

        public long Sample
        {
            get { return refSample; }
        }

        public Beat(long refSample)
        {
            this.refSample = refSample;
        }

        public Beat(long refSample, long refShift, Annotation annotation, int channels)
        {
            this.refSample = refSample;
            this.refShift = refShift;
            this.annotation = annotation;
            vShift = new double[channels];
            st = new double[channels];
        }

        /// <summary>Beats are ordered by their reference sample.</summary>
        public int CompareTo(Beat other)
        {
            return refSample.CompareTo(other.refSample);
        }

        public object Clone()
        {
            Beat beat = (Beat)MemberwiseClone();
            beat.vShift = vShift == null ? null : (double[])vShift.Clone();
            beat.st = st == null ? null : (double[])st.Clone();
            return beat;
        }
    }

    /// <summary>Orders beats by their reference sample, for the binary searches on beat lists.</summary>
    public class BeatStartComparer : IComparer<Beat>
    {
        public int Compare(Beat x, Beat y)
        {
            return x.refSample.CompareTo(y.refSample);
        }
    }
}
