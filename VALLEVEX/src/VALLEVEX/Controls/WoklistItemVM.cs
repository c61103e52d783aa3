/*
 * Loads the patient worklist once, when constructed, from an INI file whose path is built from the
 * current setup, and exposes the parsed records as an observable collection for binding.
 */
using VALLEVEX.Data.Report;
using VALLEVEX.Data.Static;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;

namespace VALLEVEX.Controls
{
    public class WoklistItemVM
    {
        public ObservableCollection<RecordData> Items { get; private set; }

        public WoklistItemVM()
        {
            List<RecordData> recordDatas;

            StringBuilder tempPath = new StringBuilder();
            tempPath.Append(ProgramData.CurrentSetup.PatientFileINIFilePath);
            tempPath.Append(Resources2.StringTable.ubw(6632));
            tempPath.Append(ProgramData.CurrentSetup.PatientFileINIFileName);

            // A missing file is not an error: a message is traced and the list stays empty.
            if (File.Exists(tempPath.ToString()))
            {
                var iniHelper = new PatientsINIHelper(tempPath.ToString());
                recordDatas = iniHelper.ParseINIFile();
            }
            else
            {
                Trace.WriteLine(Resources2.StringTable.ubw(22042));
                recordDatas = new List<RecordData>();
            }

            // Records are added in the order the parser returned them.
            Items = new ObservableCollection<RecordData>();

            foreach (var recordData in recordDatas)
            {
                Items.Add(recordData);
            }
        }

    }
}
