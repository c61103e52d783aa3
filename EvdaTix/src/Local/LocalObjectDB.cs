/*
 * A local ObjectDB that keeps a file name behind the FileName property, along with a public record
 * count and private counters, site codes and a submission time.
 */
using System;
using System.Windows.Forms;
using System.Xml.Serialization;
using EvdaTix;

namespace EvdaTix.Local
{
	internal class LocalObjectDB : ObjectDB
	{
		#region Variables
		private string _FileName;
		public uint RecordCount;
		private uint ExpectedCount;
		private uint ActualCount;
		private uint Retries;

		private DateTime SubmittedDateTime;
		
		private uint PreviousSiteCode;
		private uint SiteCode;
		#endregion

		#region Properties
		public string FileName
		{
			get { return (this._FileName);}
			set { _FileName = value; }
		}
		#endregion
	}
}
