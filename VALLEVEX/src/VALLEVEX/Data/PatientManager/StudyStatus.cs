/*
 * Study status values serialized by member name under the NH300V4 data contract namespace, each
 * with display text and a resource key.
 */
using System;
using System.Runtime.Serialization;
using VALLEVEX.Data.Tools;

namespace VALLEVEX.Data.PatientManager
{
    [Serializable]
    [DataContract(Namespace = "NH300V4")]
    public enum StudyStatus
    {
        /// <summary>
        /// Downloaded is 0, so an unset or defaulted StudyStatus reads as Downloaded.
        /// </summary>
        [EnumMember]
        [DisplayString("Downloaded", ResourceKey = "StudyStatusDownloaded")]
        Downloaded = 0,

        [EnumMember]
        [DisplayString("Prepared", ResourceKey = "StudyStatusPrepared")]
        Prepared = 1,

        [EnumMember]
        [DisplayString("Analysed", ResourceKey = "StudyStatusAnalysed")]
        Analysed = 2,

        [EnumMember]
        [DisplayString("Reviewed", ResourceKey = "StudyStatusReviewed")]
        Reviewed = 3,

        [EnumMember]
        [DisplayString("Confirmed", ResourceKey = "StudyStatusConfirmed")]
        Confirmed = 4,

        [EnumMember]
        [DisplayString("Downloaded", ResourceKey = "StudyStatusSent")]
        Sent = 5,

        /// <summary>
        /// Unknown is the last value, 6.
        /// </summary>
        [EnumMember]
        [DisplayString("Unknown", ResourceKey = "StudyStatusUnknown")]
        Unknown = 6
    }
}
