using System;
using System.Data;

namespace EvdaTix
{
    /// <summary>
    /// Base of every database row object. A request either carries its SQL text, or passes ""
    /// and gives the SQL text or the "dbo.procedure" name as the first value, followed by the
    /// values it takes (see SQLDataBase.initParamValues).
    /// </summary>
    [Serializable]
    public class ObjectDB
    {
        public uint ID;
        public string Name;
        public string Type;
        public int Total;
        public string Value;
        public string CombinedField;
        public string CombinedField2;
        public string m_dataSetName;
        protected int m_param;
        protected string m_table;
        [NonSerialized]
        protected DataBase m_db;
        private string m_num;

        public ObjectDB()
            : this("", "")
        {
        }

        public ObjectDB(string name, string table)
        {
            Name = name;
            m_table = table;
            Type = "";
            Value = "";
            CombinedField = "";
            CombinedField2 = "";
            m_dataSetName = "";
            m_num = "";
        }

        /// <summary>
        /// One row of the first table: ID from column colId (when given), Name from column col
        /// (the row's first cell when the table has no such column).
        /// </summary>
        public ObjectDB(DataSet ds, int row, string colId, string col)
            : this("", "")
        {
            DataRow dr = ds.Tables[0].Rows[row];
            if (colId != "" && dr.Table.Columns.Contains(colId))
                ID = Convert.ToUInt32(dr[colId].ToString());
            m_num = dr[0].ToString();
            m_dataSetName = dr.Table.Columns.Contains(col) ? dr[col].ToString() : m_num;
            Name = m_dataSetName;
        }

        /// <summary>
        /// The row's first cell, as text.
        /// </summary>
        public string getNum()
        {
            return m_num;
        }

        /// <summary>
        /// Opens the back end for the connection string: an OLE DB string (with a Provider) is the
        /// Access database, any other the SQL Server one.
        /// </summary>
        public void initDB(string connstring)
        {
            if (connstring.IndexOf("Provider=", StringComparison.OrdinalIgnoreCase) >= 0)
                m_db = new AccessDataBase(connstring);
            else
                m_db = new SQLDataBase(connstring);
        }

        private void initRequest(string connstring, string sqlstr, object[] parameterValues)
        {
            initDB(connstring);
            m_db.SQLString = sqlstr;
            if (sqlstr.Equals(""))
                m_db.initParamValues(parameterValues);
            else
                m_db.initParamValues("");
        }

        public bool executeReq(string connstring, string sqlstr, params object[] parameterValues)
        {
            initRequest(connstring, sqlstr, parameterValues);
            return m_db.execute();
        }

        public int executeQuery(string connstring, string sqlstr, params object[] parameterValues)
        {
            initRequest(connstring, sqlstr, parameterValues);
            return m_db.executeQuery();
        }

        public DataSet getDataSet(string connstring, string sqlstr, object[] parameterValues)
        {
            initRequest(connstring, sqlstr, parameterValues);
            return m_db.getDataSet(m_table);
        }

        public DataSet getDataSetPat(string connstring, uint PID)
        {
            initDB(connstring);
            return m_db.getDataSetPat(m_table, PID);
        }

        /// <summary>
        /// True when the request gives a row; this object then takes the first row's fields.
        /// </summary>
        public bool isExist(string connstring, string sqlstr, params object[] parameterValues)
        {
            DataSet ds = getDataSet(connstring, sqlstr, parameterValues);
            if (ds == null || ds.Tables.Count == 0 || ds.Tables[0].Rows.Count == 0)
                return false;
            initFields(ds, 0);
            return true;
        }

        public virtual bool initFields(DataSet ds, int row)
        {
            return true;
        }

        protected virtual bool insert(string connstring)
        {
            return false;
        }

        protected virtual bool update(string connstring)
        {
            return false;
        }

        public virtual bool delete(string connstring)
        {
            return false;
        }

        public virtual bool compare(DiaryObject diary)
        {
            return false;
        }
    }
}
