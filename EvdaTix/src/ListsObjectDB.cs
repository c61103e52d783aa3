/*
 * Runs a query through ObjectDB.getDataSet, either as plain SQL or as a stored procedure with
 * parameters, and turns each row of the first result table into an ObjectDB subclass chosen by the
 * object name. The result is cached in m_ds. initObjectList refetches it every time and rebuilds
 * m_List from it, while getCount, getDataViewObject and getDataTable fetch only when m_ds is still
 * null. Callers set the public fields m_otherparam, m_objectParam, m_Params and m_initpat before
 * loading, because the query shape and the patient lookup depend on them.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Data;
using System.Collections;

namespace EvdaTix
{
    public class ListsObjectDB
    {
        /// <summary>
        /// Filled by initObjectList and returned as-is by getList, so callers share this same list
        /// instance.
        /// </summary>
        public List<ObjectDB> m_List;
        private string m_connection;
        private string m_table;
        private string m_sqlstr;
        private string m_procedure;
        private string m_column;
        private string m_objectName;
        private string m_column_id;
        /// <summary>
        /// Holds the last query result and is shared by every accessor below; null means nothing
        /// has been fetched yet.
        /// </summary>
        private DataSet m_ds;
        /// <summary>
        /// Extra third procedure argument; the empty string means it is not sent.
        /// </summary>
        public string m_otherparam;
        /// <summary>
        /// Passed only to the Test constructor.
        /// </summary>
        private bool m_olddb;
        /// <summary>
        /// When true, initObjectList loads Patient details for each Test row with a second query.
        /// </summary>
        public bool m_initpat;
        public bool m_objectParam;
        /// <summary>
        /// Sent as the entire parameter array when m_objectParam is true and a procedure name is
        /// set.
        /// </summary>
        public Object[] m_Params;
        /// <summary>
        /// Passed only to the Property constructor.
        /// </summary>
        private int m_propertyID;

        #region constructor Difinations
        /// <summary>
        /// Leaves m_column_id empty, so the generic ObjectDB path in GetObjectDB gets no id column;
        /// m_initpat and m_objectParam start false.
        /// </summary>
        public ListsObjectDB(string connection, string table, string sqlstr, string procedure, string column, string objectname, bool olddb)
        {
            
            m_List = new List<ObjectDB>();
            m_otherparam = "";
            m_connection = connection;
            m_sqlstr = sqlstr;
            m_procedure = procedure;
            m_column = column;
            m_objectName = objectname;
            m_ds = null;
            m_table = table;
            m_olddb = olddb;
            m_column_id = "";
            m_propertyID = 0;

        }

        /// <summary>
        /// Does not assign m_olddb, so Test objects built through this instance get false.
        /// </summary>
        public ListsObjectDB(string connection, string table, string sqlstr, string procedure, string column, string objectname, string column_id)
        {

            m_List = new List<ObjectDB>();
            m_otherparam = "";
            m_connection = connection;
            m_sqlstr = sqlstr;
            m_procedure = procedure;
            m_column = column;
            m_objectName = objectname;
            m_ds = null;
            m_table = table;
            m_column_id = column_id;
            m_propertyID = 0;
  
        }

        public ListsObjectDB(string connection, string table, string sqlstr, string procedure, string column, string objectname, string column_id,int propertyID)
        {

            m_table = table;
            m_sqlstr = sqlstr;
            m_procedure = procedure;
            m_List = new List<ObjectDB>();
            m_otherparam = "";
            m_connection = connection;
            m_column = column;
            m_objectName = objectname;
            m_ds = null;
            m_column_id = column_id;
            m_propertyID = propertyID;

        }
        #endregion
        /// <summary>
        /// Uses a case-sensitive string equality on Name and returns whether any item matches; an
        /// empty list gives false.
        /// </summary>
        public bool find(string str)
        {
            ObjectDB work = null;
            work = m_List.Find(delegate(ObjectDB o) {  return o.Name == str; });
            if (work == null)
                return false;
            else
                return true;
        }

        public List<ObjectDB> getList()
        {
            return m_List;
        }

        #region get object list from database

        //used when serching
        private DataSet GetSetForObjectList()
        {
            // Branch order decides the arguments. An empty procedure name sends m_sqlstr as plain
            // SQL. Otherwise m_objectParam takes priority, then m_otherparam being set sends
            // {procedure, sqlstr, otherparam}, else {procedure, sqlstr}, or {procedure, "DEFAULT"}
            // when sqlstr is empty. Example: procedure "P", sqlstr "", otherparam "" gives {"P",
            // "DEFAULT"}.
            ObjectDB lo = new ObjectDB("", m_table);

            if (m_procedure.Equals(""))
                m_ds = lo.getDataSet(m_connection, m_sqlstr, new object[0]);
            else if (m_objectParam)
                m_ds = lo.getDataSet(m_connection, "", m_Params);
            else if (m_otherparam.Equals("") && !m_sqlstr.Equals(""))
                m_ds = lo.getDataSet(m_connection, "", new object[] { m_procedure, m_sqlstr });
            else if (m_otherparam.Equals(""))
                m_ds = lo.getDataSet(m_connection, "", new object[] { m_procedure, "DEFAULT" });
            else
                m_ds = lo.getDataSet(m_connection, "", new object[] { m_procedure, m_sqlstr, m_otherparam });
            
            return m_ds;
        }

        /// <summary>
        /// Clears m_List first, so old items are gone even if the fetch fails. It returns false on
        /// a null data set or any exception, and true when the query has no rows. Otherwise it
        /// returns true only if at least one row produced an object, since GetObjectDB gives null
        /// for unrecognised object names.
        /// </summary>
        public bool initObjectList()
        {
            ObjectDB od = null;
            ObjectDB patientDB = new ObjectDB("", "Patient");
            DataSet patientSet = null;
            Patient pt = null;
            

            int indx;

            try
            {
                m_List.Clear();
                GetSetForObjectList();

                if (m_ds == null)
                    return false;

                for (indx = 0; indx < m_ds.Tables[0].Rows.Count; indx++)
                {
                    od = GetObjectDB(indx);
                    //Check for option to apply extended (received) patient details
                    if (m_initpat && od.GetType().Name.Equals("Test"))
                    {
                        // The Test's PatientID keys the patient query, and only the first returned
                        // row becomes PatientProp; with no rows the Test keeps no patient.
                        patientSet = (DataSet)patientDB.getDataSetPat(m_connection, ((Test)od).PatientID);
                        if (patientSet != null && patientSet.Tables[0].Rows.Count > 0)
                        {
                            pt = new Patient(patientSet, 0, "Patient");
                            ((Test)od).PatientProp = pt;
                        }
                    }

                    // Null results from GetObjectDB are skipped, so m_List can hold fewer items
                    // than the table has rows.
                    if (od != null)
                        m_List.Add(od);
                }
            }
            catch (Exception)
            {
                return false;
            }

            // Reached only after a successful fetch, so m_ds is non-null here.
            if (m_ds.Tables[0].Rows.Count <= 0)
                return true;
            return m_List.Count != 0;
        }

        /// <summary>
        /// Reads Count on each step, so it walks the list as it stands during iteration rather than
        /// a snapshot.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            for (int i = 0; i < m_List.Count; i++)
            {
                yield return m_List[i];
            }
        }

        /// <summary>
        /// Counts rows of the cached data set, not m_List, so it can report rows before
        /// initObjectList has built any objects; errors show a message box and return 0.
        /// </summary>
        public int getCount()
        {
            int itemCount = 0;
            try
            {
                if (m_ds == null)
                    GetSetForObjectList();
                if (m_ds != null)
                        itemCount = m_ds.Tables[0].Rows.Count;
            }
            catch (Exception ec)
            {
                MessageBox.Show(ec.Message, "EMS", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
            return itemCount;
        }

        public DataView getDataViewObject()
        {
            DataView dvTemp = null;

            try
            {
                if (m_ds == null)
                    GetSetForObjectList();
                if (m_ds != null && m_ds.Tables[0].Rows.Count >= 0)
                {
                    // Looks the table up by the m_table name rather than by index 0; an empty
                    // m_table leaves the result null.
                    if (!m_table.Equals(""))
                        dvTemp = m_ds.Tables[m_table].DefaultView;
                }
            }
            catch (Exception ec)
            {
                MessageBox.Show(ec.Message, "EMS", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }

            return dvTemp;
        }

        public DataTable getDataTable()
        {
            DataTable dtTemp = null;
            try
            {
                if (m_ds == null)
                    GetSetForObjectList();
                // The name lookup on the table collection yields null when no table is called
                // m_table.
                if (m_ds != null && m_ds.Tables[0].Rows.Count >= 0)
                    dtTemp = m_ds.Tables[m_table];
            }
            catch (Exception ec)
            {
                MessageBox.Show(ec.Message, "EMS", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }

            return dtTemp;
        }
        #endregion

        /// <summary>
        /// Appends names without clearing the combo first, so a second call adds duplicates; if
        /// loading fails, m_List is empty or partial and only those names are added.
        /// </summary>
        public void initComboList(ComboBox combo)
        {
            
            try
            {
 
                                  this.initObjectList();

                foreach (ObjectDB odb in m_List)
                    combo.Items.Add(odb.Name);
            }
            catch (Exception ec)
            {
                MessageBox.Show(ec.Message);
            }
        }

        private ObjectDB GetObjectDB(int indx)
        {
            ObjectDB temp = null;

            // With no object name but a display column, it builds a generic ObjectDB from the id
            // and display columns, for example objectname "" and column "Name".
            if (m_objectName.Equals("") && !m_column.Equals(""))
                return new ObjectDB(m_ds, indx, m_column_id, m_column);

            // Unlisted names fall to default and return null, which initObjectList then skips.
            switch (m_objectName)
            { 
                    case "Study":
                     temp = new Study(m_ds,indx,(String) "Study");
                     break;
                    case "Group":
                     temp = new Group(m_ds,indx);
                     break;
                    case "Patient":
                     temp = new Patient(m_ds, indx, m_table);
                     break;
                    case "Test":
                     temp = new Test(m_ds, indx, this.m_olddb, m_table);
                     break;
                    case "Clinic":
                     temp = new Clinic(m_ds,indx);
                     break;
                    case "User":
                     temp = new User(m_ds,indx,1);
                     break;
                case "PlanTest":
                     temp = new PlanTest(m_ds, indx);
                     break;
                 case "Site_Subject":
                     temp = new Site_Subject(m_ds, indx);
                     break;
                 case "DiaryObject":
                     temp = new DiaryObject(m_ds, indx, (String)"DiaryObject");
                     break;
                 case "WorkListObject":
                     temp = new WorkListObject(m_ds, indx);
                     break;
                 case "Property":
                     temp = new Property(m_ds, indx, m_propertyID);
                     break;
                    default:
                     break;
            }
            return temp;
        }
       
    
        /// <summary>
        /// Passes an empty id column to the column_id constructor.
        /// </summary>
        public ListsObjectDB(string connection, string table, string sqlstr, string procedure, string column, string objectname)
            : this(connection, table, sqlstr, procedure, column, objectname, "")
        {
        }

        public bool Initialize()
        {
            return initObjectList();
        }

        /// <summary>
        /// Counts built objects, which may be fewer than getCount's row count.
        /// </summary>
        public int objectCount()
        {
            return m_List.Count;
        }
}
    
    
}
