using System;
using System.Runtime.Serialization;

namespace VALLEVEX.Data.PatientManager
{
    /// <summary>
    /// One study in the records list: who, when, how long, its state, and the archive file it
    /// was read from with that file's MD5 (to see whether the file changed since).
    /// </summary>
    [Serializable]
    [DataContract(Namespace = "NH300V4")]
    public class PatientRecord
    {
        [DataMember]
        public string FileName { get; set; }
        [DataMember]
        public string MD5 { get; set; }
        [DataMember]
        public string FirstName { get; set; }
        [DataMember]
        public string LastName { get; set; }
        [DataMember]
        public Genders Gender { get; set; }
        [DataMember]
        public string ID { get; set; }
        [DataMember]
        public DateTime RecordDate { get; set; }
        [DataMember]
        public string OrderNumber { get; set; }
        [DataMember]
        public StudyStatus Status { get; set; }
        [DataMember]
        public TimeSpan Duration { get; set; }
    }
}
