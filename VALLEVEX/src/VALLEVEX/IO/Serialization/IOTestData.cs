using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using VALLEVEX.Data;
using VALLEVEX.Data.PatientManager;

namespace VALLEVEX.IO.Serialization
{
    /// <summary>
    /// The head of an archive: only the patient, study and analysis properties and the start
    /// time, so the records list can read them without the beats and events.
    /// </summary>
    [Serializable]
    [DataContract(Namespace = "NH300V4")]
    [KnownType(typeof(List<bool>))]
    [KnownType(typeof(Genders))]
    [KnownType(typeof(StudyStatus))]
    [KnownType(typeof(ScreenStates))]
    public class IOTestData
    {
        [DataMember]
        public Dictionary<string, object> patientPropertiesDictionary;

        [DataMember]
        public Dictionary<string, object> studyPropertiesDictionary;

        [DataMember]
        public Dictionary<string, object> analysisDataPropertiesDictionary;

        [DataMember]
        public DateTime BaseStartTime;
    }
}
