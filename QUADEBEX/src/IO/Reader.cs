using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Runtime.CompilerServices;



namespace QUADEBEX.IO {
    public static class Reader {


        /// <summary>
        /// Splits the stream into records, starting a new record at each SentenceID field. It
        /// returns null when a length prefix does not parse. Any failure becomes a critical
        /// GDTException. The BinaryReader disposes fileStream when it finishes.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public static List<Data.FieldsCollection> ReadFile(System.IO.FileStream fileStream, Encoding SBCSEncoding) {
            if (!SBCSEncoding.IsSingleByte) { throw new Data.GDTException("QUADEBEX.Common.IO.Reader only supports multi-byte character encoding.", null, Data.GDTExceptionType.Critical); }
            List<Data.FieldsCollection> outputList = new List<Data.FieldsCollection>();

            try {

                // Fields that come before the first SentenceID go into this set, which is never
                // added to the output, so they are dropped.
                Data.FieldsCollection transferSet = new Data.FieldsCollection();

                //read file via BinaryReader, 
                using (BinaryReader br = new BinaryReader(fileStream, SBCSEncoding)) {

                    //set size to the length of file.
                    int size = (Int32)br.BaseStream.Length;

                    //while the current position is less than the byte length of the read
                    while (br.BaseStream.Position < size) {

                        // The prefix is three digits covering the whole field. For example,
                        // "0138000..." is a 13-byte field: 3 length, 4 code, 4 value and a
                        // 2-character line ending.
                        Int32 fieldlengthInt;
                        //read the three(3) characters from the begining of the field as an int to declare the field length, if unsuccesful end file reading
                        if (!Int32.TryParse(new string(br.ReadChars(3)), out fieldlengthInt)) {
                            //if there are no more fields in the file 
                            //stop reading the file, and return null.
                            return null; 
                        }
                        // Nine is the minimum: 3 length + 4 code + 2 line ending, which leaves an
                        // empty value.
                        if (fieldlengthInt < 9) { throw new FileLoadException("The file being read is formatted incorrectly. Fields cannot have a 000-x length value.",fileStream.Name);}

                        //actually read in the bytes of the field minus the prepended 3 digets we have already read in for the length, we do - 3 here
                        string rawFieldString = new string(br.ReadChars(fieldlengthInt - 3));

                        //determine the fk code of the field
                        //  the fk code is always prepended as the first four numbers in a field. ie 8310, 6101, 7110, etc...
                        if (!rawFieldString.EndsWith("\r\n")) { continue; }

                        // These offsets assume single-byte characters, so one char equals one
                        // byte.
                        string FKCode = rawFieldString.Substring(0, 4);
                        var tryFKName = Data.DefaultFieldsCollection.GetFieldFKNameByCode(FKCode);

                        //determine the value of the field
                        string fieldValue = rawFieldString.Substring(4, fieldlengthInt - 3 - 4 - 2);

                        //get the label for the fields FK
                        var fieldFKName = Data.DefaultFieldsCollection.GetFieldFKByCode(FKCode);
                        //if the field is a SentenceID FK, we need to create a new process set to keep our fields organized. the first field of a set is always the Sentence ID.
                        if (fieldFKName == Data.FK.SentenceID) {
                            // A SentenceID field begins a new record. It is added to the list at
                            // once, so later fields join it by reference.
                            transferSet = new Data.FieldsCollection();
                            outputList.Add(transferSet);
                        }

                        //add a field to the set for the given value we parsed from the read file
                        Data.Field tempField = new Data.Field(fieldFKName)
                        {
                            FKCode = FKCode,
                            Value = fieldValue,

                        };
                        // Every field lands in the current record, including the SentenceID field
                        // itself.
                        transferSet.Add(tempField);


                    }
                }
            } catch (Exception e) {
                // Has no effect on callers, because the exception is thrown on the next line.
                outputList = null;
                throw new Data.GDTException("Import Crieria Not Met",e,Data.GDTExceptionType.Critical);                
            }

            return outputList;
        }
    }

}
