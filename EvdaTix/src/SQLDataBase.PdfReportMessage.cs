/*
 * Records a finished test, its PDF report and its HL7-style result message in the database. It
 * builds each SQL statement with String.Format and runs them one at a time. Rows go in this order:
 * patient card, test order, result rows, then a message row and its link rows. After several
 * inserts, a select reads the new row's ID back, and later inserts use that ID. Any failed
 * execute, empty lookup, missing therapy or thrown exception ends the method with false.
 */
using System;
using System.Linq;
using System.Windows.Forms;

namespace EvdaTix
{
    public partial class SQLDataBase :DataBase
    {
        /// <summary>
        /// fName becomes the value of the PDF result row. strMeas and strMeasNames are comma lists
        /// paired by position. DeviceString has the form "type;complaint". Returns true only if
        /// every statement succeeds.
        /// </summary>
        public override bool sendPDFReportMessage(string fName,Test t,string strMeas,string strMeasNames,string DeviceString)
        {
            string p;
            ObjectDB db;
            uint Chart;
            uint Protocol;
            uint OrderID;
            Patient ch;
            String Therapy;
            String Sex;

            // Protocol and OrderID are placeholders here; each is overwritten with an ID read back
            // from the database.
            Therapy = "";
            p = "";
            Protocol = 1;
            Chart = 0;
            OrderID = 0;

            // The card's fields fill the PATIENT_CARD insert, and its ID is the first chart number
            // used.
            ch =  patientGetCardByPatient(t);

            // Sex codes map as follows: 0 gives "N/A", 2 gives "F", and any other value gives "M".
            if (ch.Sex == 0)
                Sex = "N/A";
            else if (ch.Sex == 2)
                Sex = "F";
            else
                Sex = "M";

            Chart = ch.ID;

            try
            {
                // This one connection object runs every insert below, so it must be initialised
                // before the first executeReq.
                ObjectDB m_db = new ObjectDB("", "");

                m_db.initDB(ConnectionString);

                String TestDateTime;

                DateTime now = DateTime.Now;

                // Captured once at the start and later stored as MESSAGE_KEY, so the key reflects
                // when this method began, not when the message row was written.
                p = now.ToString("yyyy-MM-dd HH:mm:ss");

                String query="";

                // The card ID is inserted explicitly, the birth date is written as month/day/year,
                // and STATUS is '1'.
                query = String.Format("insert into PATIENT_CARD (ID,ID_NUMBER,FIRSTNAME,LASTNAME,PHONE1,PHONE2,BIRTHDATE,SEX,ADDRESS,STATUS) values ( {0},'{1}','{2}','{3}','{4}','{5}','{6}','{7}','{8}','{9}')",
                    Chart, DataBase.antiGeresh(ch.IDNumber), DataBase.antiGeresh(ch.FirstName), DataBase.antiGeresh(ch.LastName), DataBase.antiGeresh(ch.Phone1), DataBase.antiGeresh(ch.Phone2), ch.BirthDate.ToString("MM/dd/yyyy"), Sex, DataBase.antiGeresh(ch.Address), "1");

                if (m_db.executeReq(ConnectionString, query, new Object[0]) == false)
                    return false;

                // Placeholder {2} is the chart number, so the match is on ID plus both names; the
                // ID found replaces Chart for every later insert.
                query = String.Format("select ID from PATIENT_CARD where ID = {2} and LASTNAME = '{0}' and FIRSTNAME = '{1}'", DataBase.antiGeresh(ch.LastName), DataBase.antiGeresh(ch.FirstName), Chart);
                m_ldb = new ListsObjectDB(ConnectionString, "PATIENT_CARD", query, "", "Return patient ID", "");
                m_ldb.initObjectList();

                if (m_ldb.m_List.Count <= 0)
                    return false;

                db = m_ldb.m_List.First();

                if (db == null)
                    return false;

                // getNum yields text, so a non-numeric value makes ToUInt32 throw, and the catch
                // returns false.
                Chart = System.Convert.ToUInt32(db.getNum());

                // With no accession number, the therapy is the test type's name; otherwise it is
                // read from ORDERS by the test's order number.
                if (t.AccessionNumber == "")
                {
                    Therapy = getTestTypeName(t.Type);
                }
                else
                {
                    query = String.Format("select THERAPY from ORDERS where ID = {0}", t.Order);
                    m_ldb = new ListsObjectDB(ConnectionString, "ORDERS", query, "", "Return therapy", "");
                    listObjectDBGet(m_ldb);

                    // If ORDERS has no row, Therapy stays empty and the check below aborts.
                    if (m_ldb.m_List.Count > 0)
                    {
                        db = m_ldb.m_List.First();

                        if (db == null)
                            return false;

                        Therapy = db.getNum().Trim();
                    }
                }

                if (Therapy == "")
                    return false;

                // ORDER_TIME stores the full order date and time, while TEST_TIME stores only the
                // time of day of the test.
                query = String.Format("insert into TEST_ORDERS (CHART,STATUS,ACCESSION,ORDER_ID,THERAPY,ORDER_TIME,NOTE,SOURCE,TEST_TIME) values ( {0},'{1}','{2}','{3}','{4}','{5}','{6}','{7}','{8}')",
                    Chart, "1", DataBase.antiGeresh(t.AccessionNumber), t.Order, DataBase.antiGeresh(Therapy), t.OrderDateTime.ToString("MM/dd/yyyy HH:mm:ss"), "", "N/A", t.TestDateTime.ToString("HH:mm:ss"));

                if (m_db.executeReq(ConnectionString, query, new Object[0]) == false)
                    return false;

                // When several orders share this accession, the highest ID is taken as the order
                // just written.
                query = String.Format("select max(ID) from TEST_ORDERS where ACCESSION = '{0}'", DataBase.antiGeresh(t.AccessionNumber));
                m_ldb = new ListsObjectDB(ConnectionString, "TEST_ORDERS", query, "", "Return test ID", "");
                listObjectDBGet(m_ldb);

                if (m_ldb.m_List.Count <= 0)
                    return false;

                db = m_ldb.m_List.First();

                if (db == null)
                    return false;

                OrderID = System.Convert.ToUInt32(db.getNum());

                // The first result row always has serial "1", type ED, and the PDF file name as
                // its value.
                query = String.Format("insert into TEST_RESULTS (TEST_ID,SERIAL_NUMBER,RESULT_TYPE,RESULT_NAME,STATUS,RESULT_VALUE,UNITS,SOURCE,RESULT_TIME) values ( {0},'{1}','{2}','{3}','{4}','{5}','{6}','{7}','{8}')",
                    OrderID, "1", "ED", "PDF Report", "1", DataBase.antiGeresh(fName), "PDF", "N/A", t.OrderDateTime.ToString("MM/dd/yyyy HH:mm:ss"));

                if (m_db.executeReq(ConnectionString, query, new Object[0]) == false)
                    return false;

                // Numbers the result rows after the PDF row.
                int Meas = 2;

                // Each non-empty description line becomes a TX row; the counter is not advanced in
                // this loop, so every such row carries serial 2.
                String[] lines = t.Description.Split('\n');

                foreach (String line in lines)
                {
                    if (line == null || line == "")
                        continue;

                    query = String.Format("insert into TEST_RESULTS (TEST_ID,SERIAL_NUMBER,RESULT_TYPE,RESULT_NAME,STATUS,RESULT_VALUE,UNITS,SOURCE,RESULT_TIME) values ( {0},'{1}','{2}','{3}','{4}','{5}','{6}','{7}','{8}')",
                        OrderID, Meas, "TX", "Report", "1", DataBase.antiGeresh(line), "TEXT", "N/A", t.TestDateTime.ToString("MM/dd/yyyy HH:mm:ss"));

                    if (m_db.executeReq(ConnectionString, query, new Object[0]) == false)
                        return false;
                }

                String Flag;
                String Unit;
                String name;
                String value;

                // Names and values are matched by position. The value index moves only for
                // non-empty names. For example, names "HR,,QRS" with values "72,90" give HR=72 and
                // QRS=90. If there are fewer values than names, the indexing throws and the method
                // returns false.
                String[] strList = Common.getStringsArray(strMeas, ",");

                String[] strNameList;

                strNameList = strMeasNames.Split(',');

                int idxValue = 0;

                foreach (String str in strNameList)
                {
                    if (str == null || str.Equals(""))
                        continue;

                    name = str;

                    value = strList[idxValue];
                    idxValue++;

                    // Units default to ms; RATE gives bpm and AXIS gives deg. Any name containing
                    // ST then becomes mV, overriding both: "QRS Axis" is deg, "ST Level" is mV.
                    Unit = "ms";
                    Flag = "";

                    if (name.ToUpper().Contains("RATE"))
                        Unit = "bpm";
                    else if (name.ToUpper().Contains("AXIS"))
                        Unit = "deg";

                    if (name.ToUpper().Contains("ST"))
                        Unit = "mV";

                    // An empty value is skipped after its index has already moved, so later pairs
                    // stay aligned; no row is written and Meas is unchanged.
                    if (value.Equals(""))
                        continue;

                    query = String.Format("insert into TEST_RESULTS (TEST_ID,SERIAL_NUMBER,RESULT_TYPE,RESULT_NAME,STATUS,RESULT_VALUE,UNITS,SOURCE,ABNORMAL_FLAG) values ( {0},'{1}','{2}','{3}','{4}','{5}','{6}','{7}','{8}')",
                        OrderID, Meas, "NM", DataBase.antiGeresh(name), "", DataBase.antiGeresh(value), Unit, "N/A", Flag);

                    if (m_db.executeReq(ConnectionString, query, new Object[0]) == false)
                        return false;

                    Meas++;
                }//foreach str

                // A Final status row takes the next serial number.
                query = String.Format("insert into TEST_RESULTS (TEST_ID,SERIAL_NUMBER,RESULT_TYPE,RESULT_NAME,RESULT_VALUE,SOURCE) values ( {0},'{1}','{2}','{3}','{4}','{5}')",
                    OrderID, Meas, "ST", "Status", "Final", "N/A");

                if (m_db.executeReq(ConnectionString, query, new Object[0]) == false)
                    return false;

                Meas++;

                // Only the text before the first ';' is the device type, and everything after it
                // is the complaint. For example, "Monitor;dizziness" writes both rows, while a
                // string with no ';' writes neither.
                if (DeviceString != "")
                {
                    String Complain = "";
                    String DeviceType = "";

                    int idx = DeviceString.IndexOf(';');

                    if (idx >= 0)
                    {
                        DeviceType = DeviceString.Substring(0, idx);

                        if (DeviceType.Equals("") == false)
                        {
                            query = String.Format("insert into TEST_RESULTS (TEST_ID,SERIAL_NUMBER,RESULT_TYPE,RESULT_NAME,RESULT_VALUE,SOURCE) values ( {0},'{1}','{2}','{3}','{4}','{5}')",
                                OrderID, Meas, "ST", "Device Type", DataBase.antiGeresh(DeviceType), "N/A");

                            if (m_db.executeReq(ConnectionString, query, new Object[0]) == false)
                                return false;

                            Meas++;
                        }

                        // If ';' is the last character, the complaint is empty and no row is
                        // written.
                        Complain = DeviceString.Substring(idx + 1, DeviceString.Length - idx - 1);

                        if (Complain.Equals("") == false)
                        {
                            query = String.Format("insert into TEST_RESULTS (TEST_ID,SERIAL_NUMBER,RESULT_TYPE,RESULT_NAME,RESULT_VALUE,SOURCE) values ( {0},'{1}','{2}','{3}','{4}','{5}')",
                                OrderID, Meas, "ST", "Complaint", DataBase.antiGeresh(Complain), "N/A");

                            if (m_db.executeReq(ConnectionString, query, new Object[0]) == false)
                                return false;
                        }
                    }
                }//DeviceString != ""

                TestDateTime = DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss");

                // These values follow an HL7 version 2.3 ORU^R01 message header; p is stored as
                // the message key.
                query = String.Format("insert into MESSAGES (CREATE_TIME,MESSAGE_TYPE,MESSAGE_KEY,EVENT_TYPE,PROCESSING_ID,VERSION,ACCEPT_ACK,APP_ACK,CHARSET) values ( '{0}','{1}','{2}','{3}','{4}','{5}','{6}','{7}','{8}')",
                    TestDateTime, "ORU", p, "R01", "P", "2.3", "AL", "NE", "UNICODE");

                if (m_db.executeReq(ConnectionString, query, new Object[0]) == false)
                    return false;

                // The highest ID in the whole MESSAGES table is taken as the ID of the message
                // just inserted.
                query = "select max(ID) from MESSAGES";
                m_ldb = new ListsObjectDB(ConnectionString, "MESSAGES", query, "", "Return message ID", "");
                listObjectDBGet(m_ldb);

                if (m_ldb.m_List.Count <= 0)
                    return false;

                db = m_ldb.m_List.First();

                if (db == null)
                    return false;

                Protocol = System.Convert.ToUInt32(db.getNum());

                // Three link rows tie the message ID to the patient chart (for patients and
                // visits) and to the test order ID.
                query = String.Format("insert into MESSAGE_PATIENTS (MESSAGE_ID,PATIENT_ID) values ( {0},{1})", Protocol, Chart);

                if (m_db.executeReq(ConnectionString, query, new Object[0]) == false)
                    return false;

                query = String.Format("insert into MESSAGE_VISITS (MESSAGE_ID,PATIENT_ID) values ( {0},{1})", Protocol, Chart);

                if (m_db.executeReq(ConnectionString, query, new Object[0]) == false)
                    return false;

                query = String.Format("insert into MESSAGE_TESTS (MESSAGE_ID,TEST_ID) values ( {0},{1})", Protocol, OrderID);

                if (m_db.executeReq(ConnectionString, query, new Object[0]) == false)
                    return false;

            }//try

            catch
            {
                // Any exception from conversion, indexing or the database ends the method with
                // false.
                return false;
            }

            // Reached only after the last link insert succeeds.
            return true;
        }
    }
}
