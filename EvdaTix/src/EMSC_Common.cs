using System;

namespace EvdaTix.EMSC_Common
{
    /// <summary>
    /// Column names of the worklist rows (WorkListObject).
    /// </summary>
    public static class Columns
    {
        public const string Date = "Date";
        public const string DescriptionType = "DescriptionType";
        public const string FirstName = "FirstName";
        public const string ID = "ID";
        public const string LastName = "LastName";
        public const string ObservationTypeID = "ObservationTypeID";
        public const string Observation_Type = "Observation_Type";
        public const string OrderName = "OrderName";
        public const string PatAddress = "PatAddress";
        public const string PatCategory = "PatCategory";
        public const string PhoneNumber = "PhoneNumber";
        public const string PhysID = "PhysID";
        public const string Priority = "Priority";
        public const string PriorityHL7 = "PriorityHL7";
        public const string RefDep = "RefDep";
        public const string RefReason = "RefReason";
    }

    /// <summary>
    /// Command lines of the file converter (FileConvertorHelper): {0} the source, {1} the
    /// destination file.
    /// </summary>
    public static class ConvertorCommandLine
    {
        public const string PDF = "\"{0}\" \"{1}\"";
    }
}
