using System.Runtime.CompilerServices;

namespace QUADEBEX.Data {
    /// <summary>
    /// The GDT 2.1 code of every FK member except NotDefined. The codes of the record types are
    /// the values the SentenceID (8000) field carries.
    /// </summary>
    public static class DefaultFieldsCollection {
        private static readonly FieldsCollection _Fields = new FieldsCollection {
            new Field(FK.SentenceID) { FKCode = "8000" },
            new Field(FK.SentenceLength) { FKCode = "8100" },
            new Field(FK.VersionGDT) { FKCode = "9218" },
            new Field(FK.ReceiverGDTID) { FKCode = "8315" },
            new Field(FK.SenderGDTID) { FKCode = "8316" },
            new Field(FK.PatientID) { FKCode = "3000" },
            new Field(FK.PatientLastName) { FKCode = "3101" },
            new Field(FK.PatientFirstName) { FKCode = "3102" },
            new Field(FK.PatientDateofBirth) { FKCode = "3103" },
            new Field(FK.PatientSex) { FKCode = "3110" },
            new Field(FK.PatientHeight_cm) { FKCode = "3622" },
            new Field(FK.PatientWeight_kg) { FKCode = "3623" },
            new Field(FK.DayTreatmentDataWereSaved) { FKCode = "6200" },
            new Field(FK.ResultTableText) { FKCode = "6228" },
            new Field(FK.Device_and_method) { FKCode = "8402" },
            new Field(FK.ReadingDate) { FKCode = "8432" },
            new Field(FK.ReadingTime) { FKCode = "8439" },
            new Field(FK.SentenceType6301) { FKCode = "6301" },
            new Field(FK.SentenceType6302) { FKCode = "6302" },
            new Field(FK.SentenceType6310) { FKCode = "6310" },
            new Field(FK.SentenceType6311) { FKCode = "6311" },
        };

        /// <summary>
        /// NotDefined for a code that is not in the table.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public static FK GetFieldFKByCode(string FKCode) {
            return _Fields.GetFieldFKByCode(FKCode);
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public static string GetFieldFKNameByCode(string FKCode) {
            return _Fields.GetFieldFKNameByCode(FKCode);
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public static string GetFieldCodeByFKName(FK ForeinKey) {
            return _Fields.GetFieldCodeByFKName(ForeinKey);
        }
    }
}
