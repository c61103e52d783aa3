using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using VALLEVEX.Data;
using VALLEVEX.Data.PatientManager;
using VALLEVEX.IO.Serialization.Events;
using VALLEVEX.IO.Serialization.NoisyRegions;
using VALLEVEX.IO.Serialization.TemplatesAndBeats;

namespace VALLEVEX.IO.Serialization
{
    /// <summary>
    /// An analysed study as the archive (.hl4) stores it: its head (the patient, study and
    /// analysis properties by name and the start time), the templates with their beats, the events
    /// and the noisy regions.
    /// </summary>
    [Serializable]
    [DataContract(Namespace = "NH300V4")]
    public class IOData : IOTestData
    {
        [DataMember]
        public TemplatesAndBeatsSerializableCollection tbc;

        /// <summary>Noisy regions found by the analysis (nrc) and marked before it (nrpac).</summary>
        [DataMember]
        public NoisyRegionsSerializableCollection nrc;

        [DataMember]
        public NoisyRegionsSerializableCollection nrpac;

        /// <summary>The shown events (ec) and the deleted ones (dec).</summary>
        [DataMember]
        public EventsSerializableCollection ec;

        [DataMember]
        public EventsSerializableCollection dec;

        /// <summary>
        /// Templates, beats, events and deleted events of an older archive, one after the other in
        /// their binary form (read by SerializationEngine.PopulateIOData when tbc is missing).
        /// </summary>
        [DataMember]
        public byte[] test;

        /// <summary>When set, the loaded study's events are computed again instead of read.</summary>
        [DataMember]
        public bool ReCalculateEventsFlag;
    }
}
