/*
 * Turns an INI file into a list of RecordData, with one record per section. The section names come
 * from IniApi.GetSections, and each section's fields are read one key at a time with
 * IniApi.GetValue using an empty default. The fields are then converted into a date of birth and a
 * gender before being stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IniFile;
using System.IO;
using VALLEVEX.Data;
using VALLEVEX.Data.Report;
using VALLEVEX.Data.Static;

namespace VALLEVEX.Controls
{
    /// <summary>
    /// INI record parser
    /// </summary>
    public class PatientsINIHelper
    {
        /// <summary>
        /// File path
        /// </summary>
        private string file;

        /// <summary>
        /// Only stores the path; the file is first read when ParseINIFile is called.
        /// </summary>
        public PatientsINIHelper(string file)
        {
            this.file = file;
        }

        /// <summary>
        /// Loads INI file and parse its content
        /// </summary>
        /// <returns>List of parsed records</returns>
        public List<RecordData> ParseINIFile() 
        {
            List<RecordData> _result = new List<RecordData>();
            List<string> ini_sections = IniApi.GetSections(this.file);           

            foreach (string section in ini_sections)
            {
                string Order = IniApi.GetValue(this.file, section, Constants.Order, "");
                string ID = IniApi.GetValue(this.file, section, "PID", "");
                string LastName = IniApi.GetValue(this.file, section, "Surname", "");
                string City = IniApi.GetValue(this.file, section, "City", "");
                string Sex = IniApi.GetValue(this.file, section, "Sex", "");
                string Day = IniApi.GetValue(this.file, section, "Day", "");
                string Month = IniApi.GetValue(this.file, section, "Month", "");
                string Year = IniApi.GetValue(this.file, section, "Year", "");
                RecordData rd = new RecordData();
                DateTime? DOB = null;
                try
                {
                     // Any parse or range failure leaves DOB null; for example, Year 1980, Month
                     // 2, Day 30 makes the DateTime constructor throw, so the record keeps no
                     // date, as it does when a field is empty.
                     DOB = new DateTime(int.Parse(Year), int.Parse(Month), int.Parse(Day));
                }
                catch
                {
                    DOB = null;
                }
                // Exact, case-sensitive match: "female" or any other text maps to
                // Genders.Undefined.
                Genders gender = Sex == "Female" ? Genders.Female : Sex == "Male" ? Genders.Male : Genders.Undefined;
                
                rd.ID = ID;
                rd.Order = Order;
                rd.FirstName = City;
                rd.LastName = LastName;
                rd.Gender = gender;
                rd.BindingDOB =  DOB;
                _result.Add(rd);
            }

            return _result;

        }
    }
}
