namespace QUADEBEX.Data {
    /// <summary>
    /// The GDT fields and record types this library knows. The members carry no numbers of their
    /// own: DefaultFieldsCollection gives each one its four-digit GDT code, and NotDefined has
    /// none.
    /// </summary>
    public enum FK {
        NotDefined,
        SentenceID,
        SentenceLength,
        VersionGDT,
        ReceiverGDTID,
        SenderGDTID,
        PatientID,
        PatientLastName,
        PatientFirstName,
        PatientDateofBirth,
        PatientSex,
        PatientHeight_cm,
        PatientWeight_kg,
        DayTreatmentDataWereSaved,
        ResultTableText,
        Device_and_method,
        ReadingDate,
        ReadingTime,
        // Values of the SentenceID field rather than fields of their own.
        SentenceType6301,
        SentenceType6302,
        SentenceType6310,
        SentenceType6311
    };
}
