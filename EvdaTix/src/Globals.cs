using System;

namespace EvdaTix
{
    /// <summary>
    /// Names shared by the clinical-trial lists: the list object kind (Property rows), the
    /// lists' labels and columns, and the information types of a study's entries.
    /// </summary>
    public static class Globals
    {
        public const string INFO_LISTNAME = "Property";
        public const string INFO_OBJECT = "Object";
        public const string INFO_QUESTION = "Question";
        public const string LABEL_CLASS_QUESTIONNAIRE = "Questionnaire";
        public const string LABEL_NOTES = "Notes";
        public const string INFO_EMAIL = "Email";
        public const string INFO_PB = "PB";
        public const string INFO_REMARK = "Remark";
        public const string INFO_SITE = "SiteID";
        public const string TYPE_TEXT = "Text";
        public const string TYPE_HEADING = "Heading";
        public const string TYPE_EMAIL = "Email";
        public const string TYPE_FACILITY = "Facility";
        public const string TYPE_REMARK = "Remark";
        public const string TYPE_LINK = "Link";
    }

    /// <summary>
    /// Property kinds of the clinical-trial part (see Property).
    /// </summary>
    public static class DataBases
    {
        public const int PROPERTY_QUALITATIVE = 22;
        public const int PROPERTY_ID = 27;
    }

    /// <summary>
    /// The requests of the clinical-trial part; values go as parameters, in the order the
    /// callers give them.
    /// </summary>
    public static class SQLRequests
    {
        public const string GET_SITES = "SELECT * FROM Sites";
        public const string GET_INVESTIGATORS = "SELECT * FROM Investigators";
        public const string GET_LISTINFO = "SELECT * FROM ListInfo";
        public const string GET_SPONSORS = "SELECT * FROM Sponsors";
        public const string GET_TESTS = "SELECT * FROM PlanTests";
        public const string GET_PLAN_TESTS_ANSWERS = "SELECT * FROM PlanTestAnswers";
        public const string GET_QUESTIONNAIRE = "SELECT * FROM Questionnaire";
        public const string GET_SUBJECT_QUESTIONNAIRE = "SELECT * FROM QuestionnaireAnswers";
        public const string GET_SUBJECT_QUESTION = "SELECT * FROM QuestionAnswers";
        public const string GET_QUESTION = "SELECT * FROM Questions";
        public const string GET_REMARKS = "SELECT * FROM Remarks";
        public const string GET_ATTACHMENTS = "SELECT * FROM Attachments";
        public const string GET_OPTIONAL_VALUE = "SELECT * FROM OptionalValues";
        public const string GET_SUBJECT_SITE = "SELECT * FROM Site_Subjects";
        public const string GET_SUBJECT_SITE_BY_STUDY_SITE = "SELECT * FROM Site_Subjects";
        public const string GET_OBJECTS = "SELECT * FROM Objects";
        public const string DELETE_PLAN_TEST_ANSWERS = "DELETE FROM PlanTestAnswers WHERE StudyID = ? AND SiteID = ? AND SubjectID = ?";
        public const string INSERT_QUESTIONNAIRE = "INSERT INTO Questionnaire (ID, StudyID, Name, Type, Remark, Total, Files) VALUES (?, ?, ?, ?, ?, ?, ?)";
        public const string INSERT_QUESTION = "INSERT INTO Questions (ID, StudyID, Name, Type, Total, Remark, Files) VALUES (?, ?, ?, ?, ?, ?, ?)";
        public const string INSERT_SITE_SUBJECT = "INSERT INTO Site_Subjects (ID, StudyID, SiteID, LastName, FirstName, MiddleName, BirthDate, Sex_ID, Race_ID, Address, State, Province_ID, Status, Weight, Height, Comment, UIC) VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?)";
        public const string INSERT_OPTIONAL_VALUE = "INSERT INTO OptionalValues (ID, QuestionID, Name, Type) VALUES (?, ?, ?, ?)";
    }
}
