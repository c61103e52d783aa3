using System;

namespace EvdaTix
{
    public partial class SQLDataBase : DataBase 
    {

        /// <summary>
        /// Queries the Facility list from database 
        /// </summary>
        /// <param name="str">SQL Query</param>
        public override void getFacilities(string str)
        {
            try
            {
                // Each get method replaces m_ldb, so only the list from the most recent query
                // stays available.
                m_ldb = new ListsObjectDB(ConnectionString, SQLRequests.GET_SITES, str, "Facility", Globals.INFO_PB, Globals.INFO_LISTNAME, Globals.INFO_SITE, 8);
                // The list is filled only by initObjectList; constructing it does not run the
                // query.
                m_ldb.initObjectList();
            }
            catch (Exception ex)
            {
                throw (ex);
            }
        }

        /// <summary>
        /// Queries the Investigators list from database 
        /// </summary>
        public override void getInvestigators()
        {
            try
            {
                m_ldb = new ListsObjectDB(ConnectionString, SQLRequests.GET_INVESTIGATORS, "", "Investigators", Globals.INFO_EMAIL, "");
                m_ldb.initObjectList();
            }
            catch (Exception ex)
            {
                throw (ex);
            }
        }

        /// <summary>
        /// Queries related informations List from database 
        /// </summary>
        public override void getRelatedInfo()
        {
            try
            {
                m_ldb = new ListsObjectDB(ConnectionString, SQLRequests.GET_LISTINFO, "", Globals.INFO_LISTNAME, "ListInfo", "");
                m_ldb.initObjectList();
            }
            catch (Exception ex)
            {
                throw (ex);
            }
        }

        /// <summary>
        /// Queries the Sponsors list from database 
        /// </summary>
        public override void getSponsors()
        {
            try
            {
                m_ldb = new ListsObjectDB(ConnectionString, SQLRequests.GET_SPONSORS, "", "Sponsors", Globals.INFO_REMARK, "");
                m_ldb.initObjectList();
            }
            catch (Exception ex)
            {
                throw (ex);
            }
        }

        /// <summary>
        /// Queries the Plan Tests from database 
        /// </summary>
        /// <param name="ST_ID">Study ID</param>
        public override void getPlanTests(int ST_ID)
        {
            try
            {
                m_ldb = new ListsObjectDB(ConnectionString, SQLRequests.GET_TESTS, "", Globals.INFO_OBJECT, "", Globals.INFO_LISTNAME);
                m_ldb.m_objectParam = true;
                // Slot 2 is null because plan tests are read per study only, with no subject.
                m_ldb.m_Params = new object[3];
                m_ldb.m_Params[0] = Globals.INFO_OBJECT;
                m_ldb.m_Params[1] = ST_ID;
                m_ldb.m_Params[2] = null;
                m_ldb.initObjectList();
            }
            catch (Exception ex)
            {
                throw (ex);
            }
        }

        /// <summary>
        /// Queries the Plan Tests Answers from database 
        /// </summary>
        /// <param name="ST_ID">Study ID</param>
        /// <param name="sub_ID">Subject ID</param>
        public override void getPlanTestsAnswers(int ST_ID, int sub_ID)
        {
            try
            {
                // The label given to the constructor matches m_Params[0] below; each query keeps
                // these two equal.
                m_ldb = new ListsObjectDB(ConnectionString, SQLRequests.GET_PLAN_TESTS_ANSWERS, "", "Answer", "", Globals.INFO_LISTNAME);
                m_ldb.m_objectParam = true;
                // The parameter layout is the label, then the study ID, then the subject ID.
                m_ldb.m_Params = new object[3];
                m_ldb.m_Params[0] = "Answer";
                m_ldb.m_Params[1] = ST_ID;
                m_ldb.m_Params[2] = sub_ID;
                m_ldb.initObjectList();

            }
            catch (Exception ex)
            {
                throw (ex);
            }
        }

        /// <summary>
        /// Queries the Plan Tests Answers from database 
        /// </summary>
        /// <param name="GUID">GUID RPS</param>
        public override void getPlanTestsAnswersByGUID(string GUID)
        {
            try
            {
                // This uses the same request as getPlanTestsAnswers but with only two parameters:
                // the label "GUID" and the GUID itself, with no study or subject slot.
                m_ldb = new ListsObjectDB(ConnectionString, SQLRequests.GET_PLAN_TESTS_ANSWERS, "", "GUID", "", Globals.INFO_LISTNAME);
                m_ldb.m_objectParam = true;
                m_ldb.m_Params = new object[2];
                m_ldb.m_Params[0] = "GUID";
                m_ldb.m_Params[1] = GUID;

                m_ldb.initObjectList();
            }
            catch (Exception ex)
            {
                throw (ex);
            }
        }

        /// <summary>
        /// Deletes from dataBase recordsts in the table Plan Tests Answers
        /// </summary>
        /// <param name="ST_ID">Study ID</param>
        /// <param name="Site_ID">Site ID</param>
        /// <param name="sub_ID">Subject ID</param>
        public override void deletePlanTestsAnswers(int ST_ID, int Site_ID, int sub_ID)
        {
            try
            {
                // The values are passed in the order study, site, subject, which must match the
                // placeholders of the delete request.
                new ObjectDB().executeReq(ConnectionString, "", SQLRequests.DELETE_PLAN_TEST_ANSWERS, ST_ID, Site_ID, sub_ID);
            }
            catch (Exception ex)
            {
                throw (ex);
            }
        }

        /// <summary>
        /// Queries the Questionnaire from database.
        /// </summary>
        /// <param name="ST_ID">Study ID</param>
        public override void getQuestionnaire(int ST_ID)
        {
            try
            {
                m_ldb = new ListsObjectDB(ConnectionString, SQLRequests.GET_QUESTIONNAIRE, "", "Questionnaire", "", Globals.INFO_LISTNAME, "", 9);
                m_ldb.m_objectParam = true;
                // As in getPlanTests, the subject slot is null because the questionnaire is read
                // for the whole study.
                m_ldb.m_Params = new object[3];
                m_ldb.m_Params[0] = "Questionnaire";
                m_ldb.m_Params[1] = ST_ID;
                m_ldb.m_Params[2] = null;
                m_ldb.initObjectList();
            }
            catch (Exception ex)
            {
                throw (ex);
            }
        }

        /// <summary>
        /// Queries the Questionnaire from database by Subject ID.
        /// </summary>
        /// <param name="ST_ID">Study ID</param>
        /// <param name="sub_ID">Subject ID</param>
        public override void getQuestionnaireBySubject(int ST_ID, int sub_ID)
        {
            try
            {
                m_ldb = new ListsObjectDB(ConnectionString, SQLRequests.GET_SUBJECT_QUESTIONNAIRE, "", Globals.LABEL_CLASS_QUESTIONNAIRE, "", Globals.INFO_LISTNAME, "", 25);
                m_ldb.m_objectParam = true;
                // Same layout as getQuestionnaire, with the subject ID filled in.
                m_ldb.m_Params = new object[3];
                m_ldb.m_Params[0] = Globals.LABEL_CLASS_QUESTIONNAIRE;
                m_ldb.m_Params[1] = ST_ID;
                m_ldb.m_Params[2] = sub_ID;
                m_ldb.initObjectList();
            }
            catch (Exception ex)
            {
                throw (ex);
            }
        }

        /// <summary>
        /// Queries the Questions from database by Subject ID.
        /// </summary>
        /// <param name="ST_ID">Study ID</param>
        /// <param name="sub_ID">Subject ID</param>
        public override void getPrerequisitesBySubject(int ST_ID, int sub_ID)
        {
            try
            {
                m_ldb = new ListsObjectDB(ConnectionString, SQLRequests.GET_SUBJECT_QUESTION, "", Globals.INFO_QUESTION, "", Globals.INFO_LISTNAME, "", 25);
                m_ldb.m_objectParam = true;
                // Same layout as getQuestionnaireBySubject, with the question label in slot 0.
                m_ldb.m_Params = new object[3];
                m_ldb.m_Params[0] = Globals.INFO_QUESTION;
                m_ldb.m_Params[1] = ST_ID;
                m_ldb.m_Params[2] = sub_ID;
                m_ldb.initObjectList();
            }
            catch (Exception ex)
            {
                throw (ex);
            }
        }

        /// <summary>
        /// Queries the Questions from database
        /// </summary>
        /// <param name="ST_ID">Study ID</param>
        public override void getPrerequisites(int ST_ID)
        {
            try
            {
                m_ldb = new ListsObjectDB(ConnectionString, SQLRequests.GET_QUESTION, "", "Question", "", Globals.INFO_LISTNAME, "", 18);
                m_ldb.m_objectParam = true;
                // The subject slot is null because prerequisites are read per study.
                m_ldb.m_Params = new object[3];
                m_ldb.m_Params[0] = "Question";
                m_ldb.m_Params[1] = ST_ID;
                m_ldb.m_Params[2] = null;
                m_ldb.initObjectList();
            }
            catch (Exception ex)
            {
                throw (ex);
            }
        }

        /// <summary>
        /// Queries the Remarks table from database 
        /// </summary>
        /// <param name="parameterValues">request parameters</param>
        public override void getRemarks(params object[] parameterValues)
        {
            try
            {
                m_ldb = new ListsObjectDB(ConnectionString, SQLRequests.GET_REMARKS, "", Globals.LABEL_NOTES, "", Globals.INFO_LISTNAME, "", 23);
                m_ldb.m_objectParam = true;
                m_ldb.m_Params = new object[4];
                m_ldb.m_Params[0] = Globals.LABEL_NOTES;
                // parameterValues must hold at least three values; fewer throws
                // IndexOutOfRangeException, and any extra values are ignored.
                m_ldb.m_Params[1] = parameterValues[0];
                m_ldb.m_Params[2] = parameterValues[1];
                m_ldb.m_Params[3] = parameterValues[2];
                m_ldb.initObjectList();
            }
            catch (Exception ex)
            {
                throw (ex);
            }
        }

        /// <summary>
        /// Queries the Attachments table from database 
        /// </summary>
        /// <param name="parameterValues">request parameters</param>
        public override void getAttachments(params object[] parameterValues)
        {
            try
            {
                m_ldb = new ListsObjectDB(ConnectionString, SQLRequests.GET_ATTACHMENTS, "", "Attachments", "", Globals.INFO_LISTNAME, "", 24);
                m_ldb.m_objectParam = true;
                m_ldb.m_Params = new object[4];
                m_ldb.m_Params[0] = "Attachments";
                // As in getRemarks, the first three caller values are copied in order, so at least
                // three are required.
                m_ldb.m_Params[1] = parameterValues[0];
                m_ldb.m_Params[2] = parameterValues[1];
                m_ldb.m_Params[3] = parameterValues[2];
                m_ldb.initObjectList();
            }
            catch (Exception ex)
            {
                throw (ex);
            }
        }

        /// <summary>
        /// Queries the Optional_Values table from database 
        /// </summary>
        /// <param name="class_ID">Class ID</param>
        /// <param name="question_ID">Question ID</param>
        public override void getOptional_Values(int class_ID, int question_ID)
        {
            try
            {
                m_ldb = new ListsObjectDB(ConnectionString, SQLRequests.GET_OPTIONAL_VALUE, "", "Value", "", Globals.INFO_LISTNAME, "", 10);
                m_ldb.m_objectParam = true;
                // There are five slots: slot 1 is always empty and slot 3 is always 0, while the
                // class and question IDs fill slots 2 and 4.
                m_ldb.m_Params = new object[5];
                m_ldb.m_Params[0] = "Value";
                m_ldb.m_Params[1] = "";

                m_ldb.m_Params[2] = class_ID;
                m_ldb.m_Params[3] = 0;
                m_ldb.m_Params[4] = question_ID;
                m_ldb.initObjectList();
            }
            catch (Exception ex)
            {
                throw (ex);
            }
        }

        /// <summary>
        /// Queries the Site_subj  table from database 
        /// </summary>
        /// <param name="ST_ID">Study ID</param>
        /// <param name="SiteName">Site Name</param>
        public override void getSites_Subjects(int ST_ID, string SiteName)
        {
            try
            {
                // The trailing 0 is passed where the other list queries pass a non-zero number
                // such as 9 or 25.
                m_ldb = new ListsObjectDB(ConnectionString, SQLRequests.GET_SUBJECT_SITE, "", "Site_subj", "", Globals.INFO_LISTNAME, "", 0);
                m_ldb.m_objectParam = true;
                m_ldb.m_Params = new object[3];
                m_ldb.m_Params[0] = "Site_subj";
                // A zero study ID is passed as null, not 0.
                if (ST_ID == 0)
                    m_ldb.m_Params[1] = null;
                else
                    m_ldb.m_Params[1] = ST_ID;
                // When SiteName is empty, slot 2 keeps the array's default of null.
                if (SiteName != (""))
                {
                    m_ldb.m_Params[2] = SiteName;
                }
                m_ldb.initObjectList();
            }
            catch (Exception ex)
            {
                throw (ex);
            }
        }

        /// <summary>
        /// Queries the Site_subj  table from database 
        /// </summary>
        /// <param name="ST_ID">Study ID</param>
        /// <param name="SiteID">Site ID</param>
        /// <param name="subject_id">Subject ID</param>
        public override void getSites_Subjects_ByStudy_AndSite(int ST_ID, int SiteID, string subject_id)
        {
            try
            {
                m_ldb = new ListsObjectDB(ConnectionString, SQLRequests.GET_SUBJECT_SITE_BY_STUDY_SITE, "", "Site_subj", "", Globals.INFO_LISTNAME);
                m_ldb.m_objectParam = true;
                m_ldb.m_Params = new object[4];
                m_ldb.m_Params[0] = "Site_subj";
                // A zero study ID is sent as null rather than 0.
                if (ST_ID == 0)
                    m_ldb.m_Params[1] = null;
                else
                    m_ldb.m_Params[1] = ST_ID;
                // A zero site ID is sent as null, the same way as the study ID.
                if (SiteID == 0)
                    m_ldb.m_Params[2] = null;
                else
                    m_ldb.m_Params[2] = SiteID;
                // subject_id must not be null, because Equals is called on it. An empty string is
                // sent as null.
                if (subject_id.Equals(""))
                    m_ldb.m_Params[3] = null;
                else
                    m_ldb.m_Params[3] = subject_id;

                m_ldb.initObjectList();
            }
            catch (Exception ex)
            {
                throw (ex);
            }
        }

        /// <summary>
        /// Queries the Fields_Objs  table from database 
        /// </summary>
        /// <param name="ST_ID">Study ID</param>
        public override void getFields_Objects(int ST_ID)
        {
            try
            {
                m_ldb = new ListsObjectDB(ConnectionString, SQLRequests.GET_OBJECTS, "", Globals.INFO_OBJECT, "", Globals.INFO_LISTNAME, "", 21);
                m_ldb.m_objectParam = true;
                // Slot 1 is always empty, and the study ID goes into slot 2 here rather than slot
                // 1.
                m_ldb.m_Params = new object[3];
                m_ldb.m_Params[0] = Globals.INFO_OBJECT;
                m_ldb.m_Params[1] = "";
                m_ldb.m_Params[2] = ST_ID;
                m_ldb.initObjectList();
            }
            catch (Exception ex)
            {
                throw (ex);
            }
        }
        
        /// <summary>
        /// Gets the information Type value from the ObjectDB recorrd 
        /// </summary>
        /// <param name="s">String containg 'Type' information</param>
        /// <returns>Information type</returns>
        private int getInformationType(string s)
        {
            // Any type string not listed below maps to -1, and a null string also falls to
            // default. The numbers 0 to 5 are what gets stored, so changing them changes the
            // meaning of rows already saved.
            int type = -1;
            switch (s)
            {
                case Globals.TYPE_TEXT:
                    type = 0;
                    break;
                case Globals.TYPE_HEADING:
                    type = 1;
                    break;
                case Globals.TYPE_EMAIL:
                    type = 2;
                    break;
                case Globals.TYPE_FACILITY:
                    type = 3;
                    break;
                case Globals.TYPE_REMARK:
                    type = 4;
                    break;
                case Globals.TYPE_LINK:
                    type = 5;
                    break;
                default:
                    type = -1;
                    break;
            }
            return type;
        }
       
        /// <summary>
        /// Inserts a ObjectDB record to Questionnaire table database.
        /// </summary>
        /// <param name="obj">ObjectDB record</param>
        /// <param name="St_ID">Study ID</param>
        public override bool insertQuestionnaire(ObjectDB obj, int St_ID)
        {
            // The type string is converted to its stored number first; an unknown type is still
            // inserted, with type -1.
            int type = getInformationType(obj.Type);

            // The trailing "", 0 and "" fill the remaining request parameters with fixed values
            // for every questionnaire row.
            return obj.executeReq(ConnectionString, "", SQLRequests.INSERT_QUESTIONNAIRE, obj.ID, St_ID, obj.Name, type, "", 0, "");

        }

        /// <summary>
        /// Inserts a ObjectDB record to Prerequisites table database.
        /// </summary>
        /// <param name="obj">ObjectDB record</param>
        /// <param name="St_ID">Study ID</param>
        public override bool insertPrerequisites(ObjectDB obj, int St_ID)
        {
            int type = -1;
            string remark = obj.Name;
            type = getInformationType(obj.Type);
            // For type 2 or 3 (email or facility), a record with ID 0 is stored with an empty
            // remark; every other type keeps obj.Name as its remark.
            if (type == 2 || type == 3)
                if (obj.ID == 0)
                    remark = "";
            
            // obj.Name is sent both as the name and, unless cleared above, as the remark.
            return obj.executeReq(ConnectionString, "", SQLRequests.INSERT_QUESTION, obj.ID, St_ID, obj.Name, type, obj.Total, remark, "");
        }

        /// <summary>
        /// Inserts a Site_Subject record into the database.
        /// </summary>
        /// <param name="obj">Site_Subject record</param>
        /// <param name="St_ID">Study ID</param>
        /// <param name="Site_ID">Site ID</param>
        public override int insertSubject(Site_Subject obj, int St_ID, int Site_ID)
        {
            // The values are passed in the column order of the insert request; the fixed 0 after
            // Province_ID is sent for every subject. The int result comes from executeQuery, not
            // from executeReq.
            return obj.executeQuery(ConnectionString, "", SQLRequests.INSERT_SITE_SUBJECT,
                                   obj.ID, St_ID, Site_ID, obj.LastName, obj.FirstName,
                                   obj.MiddleName, obj.BirthDate, obj.Sex_ID,
                                   obj.Race_ID, obj.Address, obj.State, obj.Province_ID, 0,
                                   obj.Weight, obj.Height, obj.Comment, obj.UIC);
        }

        /// <summary>
        /// Queries the Property_Model from Temporary database with a filter parameter equal to "param" parameter.
        /// Extracts the Total value of the retrieved values from the proporty_modele table.
        /// Stores the retrieved Total value in the given ObjectDB "obj" parameter
        /// </summary>
        /// <param name="param">ID value</param>
        /// <param name="obj">ObjectDB object</param>
        public override void getPropertyOptionID(int param, ref ObjectDB obj)
        {
            int total = 0;
            // The property is built from obj.Name as a qualitative property; its Value holds the
            // option ID as text (for example 7 becomes "7") and its Total starts at "0".
            Property property = new Property(obj.Name, DataBases.PROPERTY_QUALITATIVE);
            property.Value = param.ToString();
            property.Total = total.ToString();
            property.ID = obj.ID;
            // obj is only changed when the lookup finds a matching property; otherwise its Total
            // and Value keep whatever they held before the call.
            if (property.exists(this, DataBases.PROPERTY_ID))
            {
                // Total and ID are read back from property after exists(); the values set just
                // above serve as the lookup input, and the stored ones replace them on a match.
                obj.Total = Dserialize(property.Total);
                obj.Value = property.ID.ToString();
            }
        }

        /// <summary>
        /// Inserts an ObjDB record into the Optional values table in the database
        /// </summary>
        /// <param name="obj">ObjectDB record</param>
        /// <param name="param">Optional Value Identifier</param>
        public override bool insertOptionalValue(ObjectDB obj, int param)
        {
            // The first value is always -1, followed by the record ID, its name and the option
            // identifier.
            return obj.executeReq(ConnectionString, "", SQLRequests.INSERT_OPTIONAL_VALUE, -1, obj.ID, obj.Name, param);
        }
             

    }
}
