using System;
using System.Data;

namespace EvdaTix
{
    /// <summary>
    /// A user of the database (physician or technician); Type is "Physician" or "Technician".
    /// </summary>
    [Serializable]
    public class User : ObjectDB
    {
        public string Login = "";
        public string Password = "";
        public int Blind;
        public int MaxTests;
        public int MaxPatients;
        public string SQLSettings = "";
        public int Kind;

        public User()
            : base("", "Users")
        {
        }

        public User(DataSet ds, int row, int param)
            : base("", "Users")
        {
            m_param = param;
            initFields(ds, row);
        }

        public bool isExist(string connstring)
        {
            initDB(connstring);
            return m_db.isUserExist(this);
        }

        /// <summary>
        /// Reads the columns the row has (ID, Name, Type, Login, Password, Blind, MaxTests,
        /// MaxPatients, SQLSettings, Kind); the others keep their values.
        /// </summary>
        public override bool initFields(DataSet ds, int row)
        {
            DataRow dr = ds.Tables[0].Rows[row];
            DataColumnCollection cols = ds.Tables[0].Columns;
            if (cols.Contains("ID")) ID = Convert.ToUInt32(dr["ID"]);
            if (cols.Contains("Name")) Name = dr["Name"].ToString();
            if (cols.Contains("Type")) Type = dr["Type"].ToString();
            if (cols.Contains("Login")) Login = dr["Login"].ToString();
            if (cols.Contains("Password")) Password = dr["Password"].ToString();
            if (cols.Contains("Blind")) Blind = Convert.ToInt32(dr["Blind"]);
            if (cols.Contains("MaxTests")) MaxTests = Convert.ToInt32(dr["MaxTests"]);
            if (cols.Contains("MaxPatients")) MaxPatients = Convert.ToInt32(dr["MaxPatients"]);
            if (cols.Contains("SQLSettings")) SQLSettings = dr["SQLSettings"].ToString();
            if (cols.Contains("Kind")) Kind = Convert.ToInt32(dr["Kind"]);
            return true;
        }
    }

    /// <summary>
    /// A group of patients or users.
    /// </summary>
    [Serializable]
    public class Group : ObjectDB
    {
        public Group()
            : base("", "Groups")
        {
        }

        public Group(DataSet ds, int row)
            : base(ds, row, "ID", "Name")
        {
        }
    }

    /// <summary>
    /// A clinic (site) row.
    /// </summary>
    [Serializable]
    public class Clinic : ObjectDB
    {
        public Clinic(DataSet ds, int row)
            : base(ds, row, "ID", "Name")
        {
        }
    }

    /// <summary>
    /// A backup archive entry (table Архив): its name, path and remark.
    /// </summary>
    [Serializable]
    public class Backup : ObjectDB
    {
        public string Path = "";
        public string Remark = "";
    }

    /// <summary>
    /// A database change entry (table Обновления): the database GUID and the changes.
    /// </summary>
    [Serializable]
    public class DBChanges : ObjectDB
    {
        public string GUIDStr = "";
        public string Changes = "";
    }
}
