/*
 * Shared enums for analysis selection, beat annotations, event sources and types, genders, screen
 * states and event display length; most are data contracts in the NH300V4 namespace, where the
 * serializer writes member names, so renaming a member breaks stored data, while the numeric
 * values matter wherever code casts to or from int.
 */
using System;
using System.Runtime.Serialization;
using VALLEVEX.Data.Tools;

namespace VALLEVEX.Data
{
    /// <summary>
    /// None is 2, so a default AnalayzeSelections is Start, not None.
    /// </summary>
    public enum AnalayzeSelections
    {
        Start = 0,
        End = 1,
        None = 2
    }

    /// <summary>
    /// Annotation values are not sequential, so any cast between int and Annotation depends on
    /// these exact numbers; keep them fixed.
    /// </summary>
    [DataContract(Namespace = "NH300V4")]
    public enum Annotation
    {
        [EnumMember] N = 78,
        [EnumMember] R = 114,
        [EnumMember] F = 70,
        [EnumMember] V = 86,
        [EnumMember] S = 83,
        [EnumMember] P = 47,
        [EnumMember] Q = 81
    }

    /// <summary>
    /// Event source values run 0 to 7 in declaration order, and Holter is the default.
    /// </summary>
    [DataContract(Namespace = "NH300V4")]
    public enum EventSources
    {
        [EnumMember] Holter = 0,
        [EnumMember] Analysis = 1,
        [EnumMember] Events = 2,
        [EnumMember] StEvents = 3,
        [EnumMember] User = 4,
        [EnumMember] HR = 5,
        [EnumMember] RR = 6,
        [EnumMember] Editor = 7
    }

    /// <summary>
    /// EventType values are sparse codes, not indices: concrete events sit between 0 and 221,
    /// UserDefined and Custom at 800 and 801, and All, Not_Event and Selected at 998 to 1000.
    /// </summary>
    [DataContract(Namespace = "NH300V4")]
    public enum EventType
    {
        [EnumMember]
        [DisplayString("All events", ResourceKey = "EventTypeAll")]
        All = 1000,

        /// <summary>
        /// Not_Event is the only EventType entry with no ResourceKey set.
        /// </summary>
        [EnumMember]
        [DisplayString("Not Event")]
        Not_Event = 999,

        [EnumMember]
        [DisplayString("Selected for print", ResourceKey = "EventTypeSelected")]
        Selected = 998,

        [EnumMember]
        [DisplayString("User Defined", ResourceKey = "EventTypeUserDefined")]
        UserDefined = 800,

        [EnumMember]
        [DisplayString("Custom", ResourceKey = "EventTypeCustom")]
        Custom = 801,

        [EnumMember]
        [DisplayString("Atrial Fibrillation", ResourceKey = "EventTypeAtrialFibrillation")]
        Atrial_Fibrillation = 109,

        [EnumMember]
        [DisplayString("ST", ResourceKey = "EventTypeST")]
        ST = 30,

        [EnumMember]
        [DisplayString("Paced Beat", ResourceKey = "EventTypePacedBeat")]
        Paced_Beat = 41,

        [EnumMember]
        [DisplayString("Unconducted Pacer", ResourceKey = "EventTypeUnconductedPacer")]
        Unconducted_Pacer = 40,

        /// <summary>
        /// Pause is 0, so an unset or defaulted EventType reads as Pause.
        /// </summary>
        [EnumMember]
        [DisplayString("Pause", ResourceKey = "EventTypePause")]
        Pause = 0,

        [EnumMember]
        [DisplayString("Tachycardia", ResourceKey = "EventTypeTachycardia")]
        Tachycardia = 11,

        [EnumMember]
        [DisplayString("Bradycardia", ResourceKey = "EventTypeBradycardia")]
        Bradycardia = 10,

        [EnumMember]
        [DisplayString("VPB", ResourceKey = "EventTypeVPB")]
        VPB = 51,

        /// <summary>
        /// The VPB family uses codes 51 to 62, the SVE family 101 to 107.
        /// </summary>
        [EnumMember]
        [DisplayString("V.Couplet", ResourceKey = "EventTypeVCouplet")]
        Couplet_VPB = 52,

        [EnumMember]
        [DisplayString("V.Triplet", ResourceKey = "EventTypeVTriplet")]
        Triplet_VPB = 53,

        [EnumMember]
        [DisplayString("V.Tachycardia", ResourceKey = "EventTypeVTachycardia")]
        VPB_Tachycardia = 57,

        [EnumMember]
        [DisplayString("V.Flutter", ResourceKey = "EventTypeVFlutter")]
        VPB_Flutter = 58,

        [EnumMember]
        [DisplayString("V.Fibrillation", ResourceKey = "EventTypeVFibrillation")]
        VPB_Fibrillation = 59,

        [EnumMember]
        [DisplayString("V.Bigeminy", ResourceKey = "EventTypeVBigeminy")]
        VPB_Bigeminy = 61,

        [EnumMember]
        [DisplayString("V.Trigeminy", ResourceKey = "EventTypeVTrigeminy")]
        VPB_Trigeminy = 62,

        [EnumMember]
        [DisplayString("SVE", ResourceKey = "EventTypeSVE")]
        SVE = 101,

        [EnumMember]
        [DisplayString("SVE Pair", ResourceKey = "EventTypeSVEPair")]
        Couplet_SVE = 102,

        [EnumMember]
        [DisplayString("SVE Run", ResourceKey = "EventTypeSVERun")]
        SVE_Run = 107,

        /// <summary>
        /// The symptoms button and the RR and HR extremes use codes 200 to 221.
        /// </summary>
        [EnumMember]
        [DisplayString("Symptoms Button", ResourceKey = "EventTypeSymptomsButton")]
        Symptoms_Button = 200,

        [EnumMember]
        [DisplayString("Maximum RR", ResourceKey = "EventTypeMaximumRR")]
        Max_RR = 210,

        [EnumMember]
        [DisplayString("Minimum RR", ResourceKey = "EventTypeMinimumRR")]
        Min_RR = 211,

        [EnumMember]
        [DisplayString("Maximum Heart Rate", ResourceKey = "EventTypeMaximumHeartTate")]
        Max_HR = 220,

        [EnumMember]
        [DisplayString("Minimum Heart Rate", ResourceKey = "EventTypeMinimumHeartRate")]
        Min_HR = 221
    }

    /// <summary>
    /// Genders is also Serializable; Male is 0 and the default, Undefined is 2.
    /// </summary>
    [Serializable]
    [DataContract(Namespace = "NH300V4")]
    public enum Genders
    {
        [EnumMember]
        [DisplayString("Male", ResourceKey = "Male")]
        Male = 0,

        [EnumMember]
        [DisplayString("Female", ResourceKey = "Female")]
        Female = 1,

        [EnumMember]
        [DisplayString("Undefined", ResourceKey = "Undefined")]
        Undefined = 2
    }

    /// <summary>
    /// Screen states run 0 to 3 in the order Start, Patient, Analysis, Analyzed.
    /// </summary>
    [Serializable]
    [DataContract(Namespace = "NH300V4")]
    public enum ScreenStates
    {
        [EnumMember] Start = 0,
        [EnumMember] Patient = 1,
        [EnumMember] Analysis = 2,
        [EnumMember] Analyzed = 3
    }

    /// <summary>
    /// VisualEventType has no data-contract attributes, so it is not part of the NH300V4 contract.
    /// </summary>
    public enum VisualEventType
    {
        Short = 0,
        Long = 1
    }
}
