using System;
using System.Data;

namespace EvdaTix
{
    /// <summary>
    /// A lookup-list entry (physician, category, contact, key ...). The kind given to the
    /// constructor selects the list; the back end's isPropertyExist/insertProperty/updateProperty
    /// take the same kind.
    /// </summary>
    [Serializable]
    public class Property : ObjectDB
    {
        public string Key = "";
        public string FieldId = "";
        public string Number = "0";
        public string PatNumber = "0";
        public DateTime Date = DateTime.Now;
        public string Nick = "";
        public string Other = "";
        public new string Total = "";
        public ContactInfo Contact = new ContactInfo();
        public string Files = "";

        public Property(string name, int kind)
            : base(name, "")
        {
            m_param = kind;
        }

        public Property(DataSet ds, int row, int kind)
            : base(ds, row, "ID", "Name")
        {
            m_param = kind;
        }

        public int Kind
        {
            get { return m_param; }
        }

        public bool isExist(string connstring)
        {
            initDB(connstring);
            return m_db.isPropertyExist(this, m_param);
        }

        /// <summary>
        /// Looks the entry up again, taking its stored fields (its ID among them).
        /// </summary>
        public bool executeReq(string connstring)
        {
            return isExist(connstring);
        }

        public bool exists(DataBase db, int kind)
        {
            return db.isPropertyExist(this, kind);
        }

        public new bool insert(string connstring)
        {
            initDB(connstring);
            return m_db.insertProperty(this, m_param);
        }

        protected override bool update(string connstring)
        {
            initDB(connstring);
            return m_db.updateProperty(this, m_param);
        }

        public override bool delete(string connstring)
        {
            initDB(connstring);
            return m_db.deleteProperty(this, m_param);
        }
    }
}
