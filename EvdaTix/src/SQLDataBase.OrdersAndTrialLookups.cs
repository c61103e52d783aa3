/*
 * Runs the database side of outgoing messages, order lookup and removal, patient registration with
 * an integration service, and the reference lists used for studies and sites. Every SQL text comes
 * from e.r.avu with a numeric key and is filled in with string.Format, after patient and message
 * values go through DataBase.antiGeresh or Common.escapeWString. Most lookups create a new
 * ListsObjectDB, store it in the shared m_ldb field and load it with initObjectList, so the loaded
 * rows stay in m_ldb until the next such call replaces them. Patient registration is the one
 * multi-step flow: it inserts a request row and an order row, reads back each new key, links the
 * two, then polls until a result status appears or five polls pass.
 */
using System;
using System.Threading;
using System.Linq;
using System.Windows.Forms;

using System.Data.SqlClient;





namespace EvdaTix
{
    public partial class SQLDataBase:DataBase
    {
        //Пометить сообщение как отправленное
        public override bool setOutgoingMessageSent(uint mess_id)
        {            
            // Two statements run in order, each formatted with the constant 5 and mess_id. The
            // first statement's result is ignored, so the return value reflects only the second;
            // any exception also gives false.
            string q;
            try
            {
                ObjectDB obj_req = new ObjectDB("", "");
                q = string.Format(e.r.avu(60382), 5, mess_id);
                obj_req.executeReq(ConnectionString, q);
                q = string.Format(e.r.avu(60516), 5, mess_id);
                return obj_req.executeReq(ConnectionString, q);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Finds the first stored order whose type and patient names match t, runs the statement
        /// keyed 58652 for it, and writes the order's trimmed name into t.Order. Returns without
        /// changing t when the test type has no string form or no row matches.
        /// </summary>
        public override void deleteNBPNGOrder(ref Test t)
        {
            string q;
            string type_str = "";
            ObjectDB search_req=null;
            try
            {
                search_req = new ObjectDB("", "");
                search_req.initDB(ConnectionString);
                                
                ObjectDB order_db;
                type_str = Common.getStringType(t.Type);
                if (type_str.Equals("")) return;

                // Last and middle names go through antiGeresh, but the first name goes through
                // escapeWString.
                q = string.Format(e.r.avu(59204), type_str, DataBase.antiGeresh(t.PatientProp.LastName), DataBase.antiGeresh(t.PatientProp.MiddleName), Common.escapeWString(t.PatientProp.FirstName));
                m_ldb = new ListsObjectDB(ConnectionString, e.r.avu(34878), q, "", e.r.avu(53452), "");
                m_ldb.initObjectList();
                if (m_ldb.m_List.Count <= 0) return;

                order_db = m_ldb.m_List.First();
                if (order_db == null) return;
                // The trimmed name decides whether the statement runs, but the untrimmed Name is
                // what gets passed to it.
                order_db.m_dataSetName = order_db.Name.Trim();
                if (order_db.m_dataSetName != "")
                    search_req.executeReq(ConnectionString, "", e.r.avu(58652), order_db.Name);
                // This assignment happens even when the trimmed name is empty, so t.Order can end
                // up as "".
                t.Order = order_db.m_dataSetName;
            }
            catch (Exception ex)
            {                
                // Rethrows, so callers see any database error from this method.
                throw ex;
            }
        }

        //регистрация в интеграции
        public override bool sendPatientDetailsMessage(Patient pat,string message_control_id,ref string errorMessage)
        {
            string q = "", patientDetails = "", filterPrefix = "", systemId = "";
            int k = 0, requestId = 0, orderId = 0;
            ObjectDB search_req;
            ObjectDB requests_req = null;
            DateTime dt;
            ISettings ci = null;
            bool sresult = false;

            // The server time is read before the try block, so an error from getServerTime
            // propagates out instead of being turned into errorMessage.
            dt = getServerTime();
            errorMessage = "";
                       
            try
            {
                if (DBTask.isServerConnected(ConnectionString) == false)
                {
                    errorMessage = e.r.avu(60656);
                    return false;
                }

                requests_req = new ObjectDB("", "");
                requests_req.initDB(ConnectionString);

                // Builds the details text from the last name, then the middle name, first name and
                // birth date when present, joined by the separator from key 35586. For example,
                // last name "A", empty middle name and first name "B" give "A", the separator,
                // then "B".
                patientDetails = pat.LastName;
                if (pat.MiddleName.Equals("") == false)
                    patientDetails = Common.appendStr(patientDetails, e.r.avu(35586), pat.MiddleName);
                if (pat.FirstName.Equals("") == false)
                    patientDetails = Common.appendStr(patientDetails, e.r.avu(35586), pat.FirstName);
                // Year 1800 is the marker for an unset birth date, so that date is left out.
                if (pat.BirthDate.Year != 1800)
                    patientDetails = Common.appendStr(patientDetails, e.r.avu(35586), pat.BirthDate.ToString(e.r.avu(44230)));

                // Inserts the request row, with the details text used in two positions of the
                // format.
                q = string.Format(e.r.avu(60714), dt.ToString(e.r.avu(39078)), e.r.avu(61038), e.r.avu(61044), DataBase.antiGeresh(patientDetails), e.r.avu(61050), DataBase.antiGeresh(patientDetails), e.r.avu(61062));
                if (requests_req.executeReq(ConnectionString, q) == false)
                    return false;

                // Reads back the new request. The key comes from Name, so a non-numeric value
                // throws a FormatException, which the catch turns into errorMessage.
                q = e.r.avu(61072);
                m_ldb = new ListsObjectDB(ConnectionString, e.r.avu(56562), q, "", e.r.avu(61164), "");
                m_ldb.initObjectList();
                if (m_ldb.m_List.Count <= 0)
                    return false;
                search_req = System.Linq.Enumerable.First(m_ldb.m_List);
                if (search_req == null)
                    return false;
                if (search_req.m_dataSetName.Equals(""))
                    return false;
                requestId = Convert.ToInt32(search_req.Name);

                // Filter prefix and system id come from an XML settings file and default to ""
                // when the setting is absent.
                ci = new FromXmlFile(e.r.avu(1828), e.r.avu(27480), "");
                filterPrefix = ci.GetSetting(e.r.avu(602), e.r.avu(828), "");
                systemId = ci.GetSetting(e.r.avu(602), e.r.avu(870), "");

                requests_req = new ObjectDB("", "");
                requests_req.initDB(ConnectionString);
                // Inserts the order row with a fresh server time and the escaped
                // message_control_id.
                q = string.Format(e.r.avu(61192), getServerTime().ToString(e.r.avu(39078)), e.r.avu(61710), DataBase.antiGeresh(message_control_id), e.r.avu(61728), e.r.avu(61728), filterPrefix, systemId, e.r.avu(47622), e.r.avu(61742), "");
                if (requests_req.executeReq(ConnectionString, q) == false)
                    return false;

                // Reads back the new order. Here the numeric key comes from m_dataSetName and the
                // emptiness check is on Name, the reverse of the request read-back.
                q = e.r.avu(61752);
                m_ldb = new ListsObjectDB(ConnectionString, e.r.avu(47812), q, "", e.r.avu(47832), "");
                m_ldb.initObjectList();
                if (m_ldb.m_List.Count <= 0)
                    return false;
                search_req = System.Linq.Enumerable.First(m_ldb.m_List);
                if (search_req == null)
                    return false;
                if (search_req.Name.Equals(""))
                    return false;
                orderId = Convert.ToInt32(search_req.m_dataSetName);

                // Links the order to the request. The result is not checked, and the one-second
                // sleep gives the other side time before the first poll.
                q = string.Format(e.r.avu(61926), orderId, requestId);
                requests_req.executeReq(ConnectionString, q);
                Thread.Sleep(1000);

                k = 0;
                // Polls at most five times with three seconds between polls, so after the initial
                // second the wait is about 16 seconds at most. Status 5 or 6 with a non-empty
                // dataset name ends the loop with success or with Name as the error. Status 4 ends
                // it with the message from key 62348. Any other status, or no row at all, keeps
                // polling.
                while (k < 5)
                {
                    q = string.Format(e.r.avu(62032), orderId);
                    m_ldb = new ListsObjectDB(ConnectionString, e.r.avu(60110), q, "", e.r.avu(62266), "", e.r.avu(62314));
                    m_ldb.initObjectList();
                    if (m_ldb.m_List.Count > 0)
                    {
                        search_req = System.Linq.Enumerable.First(m_ldb.m_List);
                        if (search_req.ID == 5 || search_req.ID == 6)
                        {
                            if (search_req.m_dataSetName.Equals("") == false)
                            {
                                if (search_req.Name.Trim() == e.r.avu(62338))
                                    return true;
                                errorMessage = search_req.Name;
                                break;
                            }
                        }
                        else if (search_req.ID == 4)
                        {
                            errorMessage = e.r.avu(62348);
                            break;
                        }
                    }
                    Thread.Sleep(3000);
                    k++;
                }

                // When polling runs out without a final status, the timeout message from key 62392
                // is used.
                if (errorMessage.Equals(""))
                    errorMessage = e.r.avu(62392);
                sresult = false;
            }
            catch (Exception ex)
            {                
                errorMessage = ex.Message;
                sresult = false;
            }
            return sresult;
        }

        public override void initOrders()
        {
            try
            {
                // m_ldb is rebuilt even when the query text is empty; the check only skips loading
                // rows.
                m_sqlstr = e.r.avu(62438);
                m_ldb = new ListsObjectDB(ConnectionString, e.r.avu(62534), m_sqlstr, "", e.r.avu(62554), "");
                if (!m_sqlstr.Equals(""))
                {
                    m_ldb.initObjectList();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Writes the four routing fields for one message only when messageID is above zero and at
        /// least one field is non-empty. For example, messageID 0 or four empty strings execute
        /// nothing. The execute result is ignored.
        /// </summary>
        public override void updateMessageParameters(string sendingAppl, string sendingFacility, string receivingAppl, string receivingFacility, uint messageID)
        {
            try
            {
                ObjectDB obj_req = new ObjectDB("", "");
                obj_req.initDB(ConnectionString);
                if ((messageID > 0) && ((sendingAppl != "") || (sendingFacility != "") || (receivingAppl != "") || (receivingFacility != "")))
                {
                    m_sqlstr = string.Format(e.r.avu(62590), DataBase.antiGeresh(sendingAppl), DataBase.antiGeresh(sendingFacility), DataBase.antiGeresh(receivingAppl), DataBase.antiGeresh(receivingFacility), messageID);
                    obj_req.executeReq(ConnectionString, m_sqlstr);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Returns initObjectList's own result, or false if an exception occurs.
        /// </summary>
        public override bool searchHL7Wards()
        {
            try
            {
                m_sqlstr = e.r.avu(62898);
                m_ldb = new ListsObjectDB(ConnectionString, e.r.avu(62950), m_sqlstr, "", e.r.avu(34152), "");
                return m_ldb.initObjectList();
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Builds a filter for stored orders from the test's type, order name, order time and
        /// patient identity, then loads the matching rows into m_ldb. A null test throws inside the
        /// try, so the method returns false. Conditions are joined with the connector from key
        /// 63034, added only when str already holds something, so the first condition has no
        /// leading connector.
        /// </summary>
        public override bool searchOrders(Test t)
        {
            string str = "", m_strType = "";
            DateTime dt, dt1, orderTime;
            TimeSpan time_span;
            try
            {
                time_span = TimeSpan.FromMinutes(10d);

                if (t == null)
                    throw new Exception(e.r.avu(62976));
                m_strType = Common.getStringType(t.Type).ToUpper();
                str = addTypeAndOrderConditions(str, m_strType, t.Order);

                orderTime = Test.getServerOrderTime(t);
                // An order time in year 1800 means no time is set. With a time and full identity
                // (ID number, middle and first name), the filter matches those plus that exact
                // time. Otherwise it matches a window of ten minutes either side, for example
                // 10:30 gives 10:20 to 10:40, and adds the last name only when it is present.
                if (orderTime.Year != 1800)
                {
                    if (t.PatientProp.IDNumber.Equals("") == false && t.PatientProp.MiddleName.Equals("") == false && t.PatientProp.FirstName.Equals("") == false)
                    {
                        if (!str.Equals(""))
                            str += e.r.avu(63034);
                        str += string.Format(e.r.avu(63050), Common.escapeWString(t.PatientProp.IDNumber), Common.escapeWString(t.PatientProp.MiddleName), DataBase.antiGeresh(t.PatientProp.FirstName), Test.getServerOrderTime(t).ToString(e.r.avu(39078)));
                    }
                    else
                    {
                        //Выбираем заявки за 10 минут
                        dt = dt1 = Test.getServerOrderTime(t);
                        dt = dt.Subtract(time_span);
                        dt1 = dt1.Add(time_span);
                        if (t.PatientProp.LastName.Equals("") == false)
                        {
                            if (!str.Equals(""))
                                str += e.r.avu(63034);
                            str += string.Format(e.r.avu(63410), DataBase.antiGeresh(t.PatientProp.LastName));
                        }
                        if (!str.Equals(""))
                            str += e.r.avu(63034);
                        str += string.Format(e.r.avu(63504), dt.ToString(e.r.avu(39078)), dt1.ToString(e.r.avu(39078)));
                    }
                }
                else if (t.PatientProp.IDNumber.Equals("") == false && t.PatientProp.MiddleName.Equals("") == false && t.PatientProp.FirstName.Equals("") == false)
                {
                    if (!str.Equals(""))
                        str += e.r.avu(63034);
                    str += string.Format(e.r.avu(63708), Common.escapeWString(t.PatientProp.IDNumber), DataBase.antiGeresh(t.PatientProp.MiddleName), DataBase.antiGeresh(t.PatientProp.FirstName));
                }

                m_ldb = new ListsObjectDB(ConnectionString, e.r.avu(35064), str, e.r.avu(63966), "", e.r.avu(13316), e.r.avu(33458));
                return m_ldb.initObjectList();
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Appends the type condition, then the order condition, each skipped when its value is
        /// empty. Any exception is swallowed and the string built so far is returned.
        /// </summary>
        private string addTypeAndOrderConditions(string str, string type, string order)
        {
            try
            {
                if (type != "")
                {
                    if (!str.Equals(""))
                        str += e.r.avu(63034);
                    str += string.Format(e.r.avu(63996), type);
                }
                if (order != "")
                {
                    if (!str.Equals(""))
                        str += e.r.avu(63034);
                    str += string.Format(e.r.avu(64048), Common.escapeWString(order));
                }
            }
            catch
            {
            }
            return str;
        }
       
        /// <summary>
        /// Same load pattern as searchHL7Wards, returning the load result or false on an exception.
        /// </summary>
        public override bool searchRequestList()
        {
            try
            {
                m_sqlstr = e.r.avu(38968);
                m_ldb = new ListsObjectDB(ConnectionString, e.r.avu(39022), m_sqlstr, "", e.r.avu(64114), "");
                return m_ldb.initObjectList();
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Produces a condition on the escaped work-list name. A non-empty sql is combined with it
        /// through the format from key 64188, with sql as the first argument. An empty sql returns
        /// only the name condition. A null wobj throws, since there is no try block.
        /// </summary>
        public override string getSQLForWorkList(WorkListObject wobj, string sql)
        {
            string str;
            str = string.Format(e.r.avu(64132), Common.escapeWString(wobj.Name));

            if (sql != "")
                str = string.Format(e.r.avu(64188), sql, str);
            return str;
        }

        /// <summary>
        /// Same as initOrders, with one extra constructor argument for the list.
        /// </summary>
        public override void initSites()
        {
            try
            {
                m_sqlstr = e.r.avu(64214);
                m_ldb = new ListsObjectDB(ConnectionString, e.r.avu(2144), m_sqlstr, "", e.r.avu(2158), "", e.r.avu(33342));
                if (!m_sqlstr.Equals(""))
                {
                    m_ldb.initObjectList();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
                                       
        /// <summary>
        /// Delegates the check to the study itself, using query key 64314 and the study's own
        /// SiteID.
        /// </summary>
        public override bool isStudyExist(Study st)
        {
            return st.isExist(ConnectionString, "", e.r.avu(64314), st.SiteID); 
        }

        /// <summary>
        /// Uses the same query key as isStudyExist, with the subject's SiteID.
        /// </summary>
        public override bool isSubjectExist(Site_Subject sub)
        {
            return sub.isExist(ConnectionString, "", e.r.avu(64314), sub.SiteID);
        }

        /// <summary>
        /// Each reference-list loader below follows this shape: an empty query text, a
        /// list-specific key in the fourth argument, and rows left in m_ldb. Errors are rethrown.
        /// </summary>
        public override void getAllocations()
        {
            try
            {
                m_ldb = new ListsObjectDB(ConnectionString, e.r.avu(32808), "", e.r.avu(41176), e.r.avu(34238), "");
                m_ldb.initObjectList();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Loads the masking list into m_ldb, replacing any earlier list there.
        /// </summary>
        public override void getMaskings()
        {
            try
            {
                m_ldb = new ListsObjectDB(ConnectionString, e.r.avu(32854), "", e.r.avu(41232), e.r.avu(34262), "");
                m_ldb.initObjectList();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Loads the classification list into m_ldb.
        /// </summary>
        public override void getClassifications()
        {
            try
            {
                m_ldb = new ListsObjectDB(ConnectionString, e.r.avu(32894), "", e.r.avu(41282), e.r.avu(34280), "");
                m_ldb.initObjectList();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Loads the purpose list into m_ldb.
        /// </summary>
        public override void getPurposes()
        {
            try
            {
                m_ldb = new ListsObjectDB(ConnectionString, e.r.avu(32768), "", e.r.avu(41126), e.r.avu(34220), "");
                m_ldb.initObjectList();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Loads the protocol-type list into m_ldb.
        /// </summary>
        public override void getProtocolTypes()
        {
            try
            {
                m_ldb = new ListsObjectDB(ConnectionString, e.r.avu(32678), "", e.r.avu(41074), e.r.avu(34124), "");
                m_ldb.initObjectList();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Loads the study-phase list into m_ldb.
        /// </summary>
        public override void getStudyPhases()
        {
            try
            {
                m_ldb = new ListsObjectDB(ConnectionString, e.r.avu(32720), "", e.r.avu(41522), e.r.avu(34178), "");
                m_ldb.initObjectList();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Loads the status list into m_ldb. Like the other loaders, it rethrows any load error.
        /// </summary>
        public override void getStatuses()
        {
            try
            {
                m_ldb = new ListsObjectDB(ConnectionString, e.r.avu(32998), "", e.r.avu(41466), e.r.avu(34192), "");
                m_ldb.initObjectList();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }


    }
}
