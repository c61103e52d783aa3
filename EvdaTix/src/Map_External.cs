namespace EvdaTix
{
    /// <summary>
    /// This class maps systems external variable names to -Memsegs variable system
    /// It is used in database Transportable.mdb -> MappingExternal table.
    /// </summary>
    public class Map_External : ObjectDB
    {
        /// <summary>
        /// Each instance is one row of the mapping table, linking an external system's names to
        /// internal segment, table and field names.
        /// </summary>
        private string m_sSystemName;
        private string m_sSegmentName;
        /// <summary>
        /// Field names for each table.
        /// </summary>
        public int m_MpDataField_index;
        /// <summary>
        /// Field names for each table.
        /// </summary>
        public int m_MpDataSubField_index;
        private string m_sTableName;
        private string m_sFieldName;
        private string m_sDescription;
        private int m_iTableIndex;

        /// <summary>
        /// System name
        /// </summary>
        public string SystemName
        {
            get { return this.m_sSystemName; }
            set { this.m_sSystemName = value; }
        }
        /// <summary>
        /// Segment name
        /// </summary>
        public string SegmentName
        {
            get { return this.m_sSegmentName; }
            set { this.m_sSegmentName = value; }
        }
        /// <summary>
        /// Table name
        /// </summary>
        public string TableName
        {
            get { return this.m_sTableName; }
            set { this.m_sTableName = value; }
        }
        /// <summary>
        /// Description
        /// </summary>
        public string Description
        {
            get { return this.m_sDescription; }
            set { this.m_sDescription = value; }
        }

        /// <summary>
        /// FieldName
        /// </summary>
        public string FieldName
        {
            get { return this.m_sFieldName; }
            set { this.m_sFieldName = value; }
        }

        /// <summary>
        /// ORUField
        /// </summary>
        public int ORUField{
            // ORUField reads and writes m_iTableIndex; there is no separate field for it.
            get { return this.m_iTableIndex; }
            set { this.m_iTableIndex = value; }
        }

        /// <summary>
        /// insert()
        /// </summary>
        /// <param name="connstring"></param>
        /// <returns></returns>
        public bool insert(string connstring)
        {
            // initDB must run first so that m_db is set before the insert is made.
            this.initDB(connstring);
            // The row is stored through the database object, and its boolean result is returned
            // unchanged.
            return this.m_db.insertMappingObject(this);
        }

        private bool transform(string stuffToBeTransformed)
        {
	        // This always returns false and nothing in the class calls it.
	        return false;
        }    	
    }
}
