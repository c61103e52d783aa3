/*
 * Writes one FieldsCollection's serialized string to a file, creating or overwriting it. It first
 * checks that the encoding is single-byte and that the collection reports IsValidExport; either
 * failed check throws a plain Exception before the file is touched.
 */
using System;
using System.Text;
using System.IO;
using System.Runtime.CompilerServices;


namespace QUADEBEX.IO {
    public static class Writer {       
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public static void WriteFile(Data.FieldsCollection transferSet, string FileName, Encoding SBCSEncoding) {
            if (!SBCSEncoding.IsSingleByte) { throw new Exception("QUADEBEX.Common.IO.Writer only supports muli-byte character encoding."); }
            if (!transferSet.IsValidExport) { throw new Exception("GDT process set passed was not a compatible type: "); }
            File.WriteAllText(FileName, transferSet.GetSerializableString(), SBCSEncoding);
        }

    }
}
