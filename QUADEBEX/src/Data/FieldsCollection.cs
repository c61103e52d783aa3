/*
 * Holds the ordered fields of one record as an observable list, and either builds the record text
 * from them or checks them for export and import. The five-argument constructor lays out the
 * header with the sentence ID first and the sentence length second. UpdateSentenceLength and
 * ValidateImportedFields both read those two slots by index. The length value is not kept current
 * as fields change; it is recomputed only when ValidateExportFields or GetSerializableString runs,
 * so exports rely on one of them. Each lookup method scans the list in order and returns the first
 * match or an empty result.
 */
using System;
using System.Linq;
using System.Text;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;

namespace QUADEBEX.Data
{
    [Serializable]
    public partial class FieldsCollection : System.Collections.ObjectModel.ObservableCollection<Field>
    {
        /// <summary>
        /// Returns an empty string when no version field is present; if there are several, the
        /// first in list order wins.
        /// </summary>
        public string GDTVersion
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return GetFirstFieldValueByFK(FK.VersionGDT);
            }
        }


        public string GDTSentenceType
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return GetFirstFieldValueByFK(FK.SentenceID);
            }
        }

        /// <summary>
        /// Reading this property has a side effect: ValidateExportFields rewrites the sentence
        /// length field before counting.
        /// </summary>
        public bool IsValidExport
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return ValidateExportFields();
            }
        }

        public bool IsValidImport
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return ValidateImportedFields();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public FieldsCollection() : base()
        {
            IdentifyFieldsByFK(this);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public FieldsCollection(FK FKSentenceID, string GDTVersion, string PatientID, DeviceValues Device)
            : base()
        {
            // Fields are added in this order so that index 0 is the sentence ID and index 1 the
            // sentence length, which later methods address by position.
            IdentifyFieldsByFK(this);
            //satzart
            Field SatzartID = new Field(FK.SentenceID);
            SatzartID.FKCode = (string)DefaultFieldsCollection.GetFieldCodeByFKName(FK.SentenceID);
            // The sentence ID field's value is the code looked up for the requested record type,
            // not the enum member itself.
            SatzartID.Value = (string)DefaultFieldsCollection.GetFieldCodeByFKName(FKSentenceID);
            this.Add(SatzartID);

            //satzlänge
            Field SatzartLength = new Field(FK.SentenceLength);
            SatzartLength.FKCode = (string)DefaultFieldsCollection.GetFieldCodeByFKName(FK.SentenceLength);
            // This field is added without a value; UpdateSentenceLength fills it once the other
            // fields are in place.
            this.Add(SatzartLength);

            //version
            Field VersionGDT = new Field(FK.VersionGDT);
            VersionGDT.FKCode = (string)DefaultFieldsCollection.GetFieldCodeByFKName(FK.VersionGDT);
            VersionGDT.Value = GDTVersion;
            this.Add(VersionGDT);

            //PatientenID
            Field PatientenID = new Field(FK.PatientID);
            PatientenID.FKCode = (string)DefaultFieldsCollection.GetFieldCodeByFKName(FK.PatientID);
            PatientenID.Value = PatientID;
            this.Add(PatientenID);

            //Device
            //Geräteart und Verfahren
            Field Device_and_method = new Field(FK.Device_and_method);
            Device_and_method.FKCode = (string)DefaultFieldsCollection.GetFieldCodeByFKName(FK.Device_and_method);
            // Stores the enum member's name, and Enum.GetName gives null when Device is not a
            // defined member.
            Device_and_method.Value = (string)Enum.GetName(typeof(DeviceValues), Device);
            this.Add(Device_and_method);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool ValidateExportFields()
        {
            // Counts initialized fields whose FK is one of the five header kinds, and the record
            // passes only when the count is exactly 5. A duplicate initialized field is counted
            // again, so the total depends on occurrences rather than on distinct kinds.
            int ValidatedFields = 0;
            // This runs first so the length field has a value and can count as initialized.
            UpdateSentenceLength();
            foreach (Field field in this)
            {
                switch (field.FK)
                {
                    case FK.SentenceID:
                        if (field.IsInitialized)
                            ValidatedFields++;
                        break;
                    case FK.VersionGDT:
                        if (field.IsInitialized)
                            ValidatedFields++;
                        break;
                    case FK.SentenceLength:
                        if (field.IsInitialized)
                            ValidatedFields++;
                        break;
                    default:
                        if (field.FK == FK.PatientID || field.FK == FK.Device_and_method)
                        {
                            if (field.IsInitialized)
                                ValidatedFields++;
                        }
                        break;
                }

            }

            return (ValidatedFields == 5 ? true : false);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public String GetSerializableString()
        {
            UpdateSentenceLength();
            StringBuilder sb = new StringBuilder();
            foreach (Field field in this)
            {
                // Fields are written in list order, so the header order set up by the constructor
                // is also the output order.
                sb.Append((string)field.SerializableField);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Updates the SentenceLength field
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateSentenceLength()
        {
            int I = 0;
            // With four or fewer fields, the length field is left unchanged.
            if (this.Count > 4)
            {
                //Berechnung der Satzlänge - sie wird beim Schreiben nicht ohne weiteres berücksichtigt, 
                //da sie zu diesem Zeitpunkt nach bisherigem (und sehub60 kompartiblem) Standard 
                //selbst noch zum Datensatz zählt.
                foreach (Field field in this)
                {
                    I += field.FieldLength;
                }
                // Assumes index 1 holds the length field, as the five-argument constructor
                // arranges.
                Field SentenceLength = base[1];
                // The result is the total of all field lengths, minus the current length field's
                // own length, plus 14. For example, fields totalling 120 with a 10-character
                // length field give 120 - 10 + 14 = 124.
                I -= SentenceLength.FieldLength;
                I += 14;
                // The number is formatted with the format string held at c.ic.Value[1426].
                SentenceLength.Value = String.Format(c.ic.Value[1426], I);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool ValidateImportedFields()
        {
            // At least the two header fields at index 0 and 1 are needed before they can be
            // checked.
            if (this.Count <= 1)
                return false;
            if (base[0].FK != FK.SentenceID)
                return false;
            if (base[1].FK != FK.SentenceLength)
                return false;
            // int.Parse throws on a null or non-numeric length value instead of returning false.
            // Otherwise, the stored value must equal the sum of all field lengths, the length
            // field included.
            if (int.Parse((string)base[1].Value) != GetFieldsTotalLength())
                return false;
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetFirstFieldValueByFK(FK ForeinKey)
        {
            foreach (Field field in this)
            {
                if (field.FK == ForeinKey)
                {
                    return (string)field.Value;
                }
            }
            return string.Empty;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetMultiFieldValueByFKCode(string FKCode)
        {
            StringBuilder sb = new StringBuilder();
            foreach (Field field in this)
            {
                if (field.FKCode == FKCode)
                {
                    // Each matching value is followed by a line break, so a non-empty result ends
                    // with one; with no match the result is empty.
                    sb.AppendLine((string)field.Value);
                }
            }
            return sb.ToString();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public FK GetFieldFKByCode(string FKCode)
        {
            foreach (Field field in this)
            {
                if (string.Equals(field.FKCode, FKCode))
                {
                    return field.FK;
                }
            }
            // FK.NotDefined means no field carries the code.
            return FK.NotDefined;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetFieldFKNameByCode(string FKCode)
        {
            foreach (Field field in this)
            {
                if (field.FKCode == FKCode)
                {
                    // Gives the enum member name of the first field whose code matches.
                    return Enum.GetName(typeof(FK), field.FK);
                }
            }
            return string.Empty;
        }




        /// <summary>
        /// Searches this collection's own fields, unlike the DefaultFieldsCollection lookup used in
        /// the constructor.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetFieldCodeByFKName(FK ForeinKey)
        {
            foreach (Field field in this)
            {
                if (field.FK == ForeinKey)
                {
                    return field.FKCode;
                }
            }
            return string.Empty;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetFieldCodeByFKName(string FKName)
        {
            foreach (Field field in this)
            {
                // Compares the field's enum name with FKName using an exact, case-sensitive
                // ordinal match.
                if (string.Equals(Enum.GetName(typeof(FK), field.FK), FKName))
                {
                    return field.FKCode;
                }
            }
            return string.Empty;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public int GetFieldsTotalLength()
        {
            int FieldLength = 0;
            foreach (Field field in this)
            {
                // Every field is included, the length field too; ValidateImportedFields compares
                // the stored length with this sum.
                FieldLength += field.FieldLength;
            }
            return FieldLength;
        }
    }
}
