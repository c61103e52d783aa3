/*
 * Holds one Lanrivia database record (name, data directory, ID and two alert values) and fills it
 * from a DataSet row. The update and existence checks first run initDB with the given connection
 * string, then pass this object to m_db.
 */
using System;
using System.Data;
using System.Windows.Forms;

namespace EvdaTix
{
    //
    //Lanrivia DB Info
    //
    public class LanriviaDB: ObjectDB
    {
        private String dataDir;
        private int alert;
        private int selectAlert;

        public String DataDir { get { return dataDir; } set { dataDir = value; } }
        public int Alert { get { return alert; } set { alert = value; } }
        public int SelectionAlert { get { return selectAlert; } set { selectAlert = value; } }

        /// <summary>
        /// initDB runs on the connection string before m_db is used. isExist follows the same
        /// order.
        /// </summary>
        public bool update( string connstring )
        {
            initDB(connstring);
            return m_db.updateDB(this);
        }

        public bool insert( string connstring )
        {
            return true;
        }

        public override bool delete (string connstring)
        {
            return true;
        }

        public bool isExist(string connstring)
        {
            initDB(connstring);
            return m_db.isLanriviaDBExist(this);
        }


        /// <summary>
        /// Reads the given row of the first table. The Name, DataDir and ID columns must exist, and
        /// ID must parse as an unsigned integer, so a blank or negative ID throws.
        /// </summary>
        public override bool initFields( DataSet ds , int row)
        {
            try
            {
                this.Name = ds.Tables[ 0 ].Rows[ row ][ "Name" ].ToString();

                dataDir = ds.Tables[ 0 ].Rows[ row ][ "DataDir" ].ToString();
                this.ID = Convert.ToUInt32( ds.Tables[ 0 ].Rows[ row ][ "ID" ].ToString() );
                // Alert and SelAlert are optional. If the column is missing or its value is blank,
                // the field keeps its previous value, for example 0 on a new object.
                if ( ds.Tables[ 0 ].Columns.Contains( "Alert" ) )
                    if ( ds.Tables[ 0 ].Rows[ row ][ "Alert" ].ToString().Trim().Length > 0 )
                        alert = Convert.ToInt32( ds.Tables[ 0 ].Rows[ row ][ "Alert" ].ToString() );
                if ( ds.Tables[ 0 ].Columns.Contains( "SelAlert" ) )
                    if ( ds.Tables[ 0 ].Rows[ row ][ "SelAlert" ].ToString().Trim().Length > 0 )
                        selectAlert = Convert.ToInt32( ds.Tables[ 0 ].Rows[ row ][ "SelAlert" ].ToString() );
            }
            catch ( Exception e )
            {
                throw e;
            }
            return true;
        }
    }
}
