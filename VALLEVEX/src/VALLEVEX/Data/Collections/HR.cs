/*
 * Holds one rate reading with its sample position and source; instances order by the rate value
 * alone, so sorting a list of HR ranks readings by hr and ignores sample.
 */
using System;
using System.Runtime.Serialization;
using VALLEVEX.Data.Objects;

namespace VALLEVEX.Data.Collections
{
    [Serializable]
    [DataContract(Namespace = "NH300V4")]
    public class HR : IComparable<HR>
    {
        /// <summary>
        /// ЧСС
        /// </summary>
        [DataMember]
        public double hr;

        [DataMember]
        public long sample;

        /// <summary>
        /// Not marked DataMember, so data contract serialization leaves it out.
        /// </summary>
        public EventSources source;


        public int CompareTo(HR other)
        {
            if (this.hr > other.hr) return 1;
            else if (this.hr < other.hr) return -1;
            else return 0;
        }
    }
}
