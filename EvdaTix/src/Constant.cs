using System;

namespace EvdaTix
{
    /// <summary>
    /// Key names of the external-system settings (each the name of the field it reads) and the
    /// default values of their switches.
    /// </summary>
    public static class Constant
    {
        public const string Auth = "false";
        public const string Enable_HIS = "false";
        public const string HIS_DALLEDOR_Application_Field_Name = "DalledorApplication";
        public const string HIS_External_Application_Field_Name = "ExternalApplication";
        public const string HIS_DALLEDOR_Facility_Field_Name = "DalledorFacility";
        public const string HIS_External_Facility_Field_Name = "ExternalFacility";
        public const string WEBSERVICE_URL_Field = "URL";
        public const string WEBSERVICE_NAMER_USER_Field = "NAMER_USER";
        public const string WEBSERVICE_NAMER_PASS_Field = "NAMER_PASS";
        public const string WEBSERVICE_PARAM_FROM_FILE_Field = "PARAM_FROM_FILE";
        public const string WEBSERVICE_Institution_Field = "Institution";
        public const string WEBSERVICE_orgid_Field = "orgid";
        public const string WEBSERVICE_doccategory_Field = "doccategory";
        public const string WEBSERVICE_doccategory_ver_Field = "doccategory_ver";
        public const string WEBSERVICE_employee_resp_Field = "employee_resp";
        public const string WEBSERVICE_MOVENUMBER_Field = "MOVENUMBER";
        public const string WEBSERVICE_SendPdfLinkToNamer_Field = "SendPdfLinkToNamer";
        public const string Shared_Folder_Inbox_Folder_Field = "HL7_Inbox";
        public const string Shared_Folder_Outbox_Folder_Field = "HL7_Outbox";
        public const string Shared_Folder_Mode_Field = "shf_enabled";
        public const string Exportpat_Source_Patient_List_Folder_Name_Field = "SourcePatList";
        public const string Exportpat_Destination_Patient_List_Folder_Name_Field = "DestinPatList";
    }
}
