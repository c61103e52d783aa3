/*
 * Defines two data holders: an export setting block whose string fields are read by name, and a
 * contact record filled from database rows. EXPORTRALLAVIOPATIENT maps a column name to one of its
 * fields through a switch and falls back to a caller default for unknown names. ContactInfo copies
 * six string columns from a DataTable row into its properties, either tolerantly from the first
 * usable row or strictly from row zero.
 */
using System;
using System.Data;
using System.Xml.Serialization;
using System.Windows.Forms;
using System.Security.Cryptography;
using System.Net.Sockets;

namespace EvdaTix
{
	//EXPORTPATIENT =======================================
	public class EXPORTRALLAVIOPATIENT
	{													
		[XmlAttribute]	public string   enabled;
		public string	WebsrvURL;    public string	WebsrvUser;  public string	WebsrvPwd; 
		public string	WebsrvPassCode;

//Returns the value of the named entry, or the given default for an unknown name
internal string getEntry(string	columnName, string defaultValue) {  switch (columnName) {
		// A known name whose field is empty still returns that empty string, not defaultValue.
		case "enabled":   	return enabled;
		case "WebsrvURL":  	return WebsrvURL;
		case "WebsrvUser": 	return WebsrvUser;
		case "WebsrvPwd": 	return WebsrvPwd;
		case "WebsrvPassCode": return WebsrvPassCode;
		default: break;  					}
	return defaultValue;								}
internal string GetSetting(string columnName, string defaultValue) { return getEntry(columnName, defaultValue); }
//EXPORTPATIENT constructor
public EXPORTRALLAVIOPATIENT() {
		enabled="";WebsrvURL="";WebsrvUser="";WebsrvPwd="";WebsrvPassCode="";				}					
					
}; //EXPORT TAG END =====================================

	//Used to store contact information 
	[Serializable()]
	public class ContactInfo
	{
		#region Private Members

		private string m_FirstName;
		private string m_LastName;
		private string m_MiddleName;
		private string m_Degree;
		private string m_Phone;
		private string m_Email;
		#endregion

public ContactInfo() {
	m_FirstName="";m_LastName="";m_MiddleName="";m_Degree="";m_Phone="";m_Email="";
}

#region Properties

public string FirstName
{
	get { return m_FirstName; }
	set { m_FirstName = value; }
}

public string LastName
{
	get { return m_LastName; }
	set { m_LastName = value; }
}

public string MiddleName
{
	get { return m_MiddleName; }
	set { m_MiddleName = value; }
}

public string Degree
{
	get { return m_Degree; }
	set { m_Degree = value; }
}

public string Phone
{
	get { return m_Phone; }
	set { m_Phone = value; }
}

public string Email
{
	get { return m_Email; }
	set { m_Email = value; }
}

#endregion

#region Public Methods

/// <summary>
/// Read the users information from a table of the given collection
/// </summary>
public void ReadAdmin(object cData, object indx)
{
	// cData must be a DataTableCollection and indx a boxed int, or the casts throw
	// InvalidCastException.
	DataTable dTable = ((DataTableCollection)cData)[(int)indx];
	foreach (DataRow dRow in dTable.Rows)
	{
		// A DBNull or non-string column makes its cast throw, so the row is skipped; properties
		// set before the failure are overwritten by a later good row or cleared below.
		try
		{
			LastName = (string)dRow["LastName"];
			FirstName = (string)dRow["FirstName"];
			MiddleName = (string)dRow["MidName"];
			Degree = (string)dRow["Title"];
			Phone = (string)dRow["PhoneNumber"];
			Email = (string)dRow["emailAddr"];
			return;
		}
		catch{};
	}
	// Reached only when no row succeeded, including an empty table, so no partial values remain.
	LastName = FirstName = MiddleName = Degree = Phone = Email = "";
}

public void ReadAdmin(object cData)
{
	DataTable dTable = (DataTable)cData;
	// No catch here, so an empty table or a DBNull column throws to the caller.
	DataRow dRow = dTable.Rows[0];
	LastName = (string)dRow["LastName"];
	FirstName = (string)dRow["FirstName"];
	MiddleName = (string)dRow["MidName"];
	Degree = (string)dRow["Title"];
	Phone = (string)dRow["PhoneNumber"];
	Email = (string)dRow["emailAddr"];
}

	#endregion
	}
} //namespace END
