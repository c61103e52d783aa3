/*
 * Writes one person's record as a single tab-separated line into EEData.CFG at a drive's root, and
 * lists ready removable drives labelled TORDALIN or NO NAME. The two methods share no state, so a
 * drive from FindRemovableDrives can be passed to PrepareRecorder.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using VALLEVEX.Data;
using VALLEVEX.Data.Report;

namespace VALLEVEX.IO.Tordalin
{
	public class TordalinDataWriter
	{
		public static bool PrepareRecorder(RecordData recordData, DriveInfo recorderDriveInfo)
		{
			string contents = string.Empty;
			string text = string.Empty;
			try
			{
				string text3 = System.IO.Path.Combine(recorderDriveInfo.RootDirectory.FullName, "EEData.CFG");
				if (File.Exists(text3))
				{
					File.Delete(text3);
				}
				using (System.IO.StreamWriter streamWriter = File.CreateText(text3))
				{
					// The same DOB value fills three tab-separated fields.
					string dateText = string.Format("{0}	{1}	{2}", recordData.DOB, recordData.DOB, recordData.DOB);
					string genderText = string.Empty;
					// Any other Genders value leaves genderText empty.
					switch (recordData.Gender)
					{
						case Genders.Male:
							genderText = string.Format("{0}", "M");
							break;
						case Genders.Female:
							genderText = string.Format("{0}", "F");
							break;
						case Genders.Undefined:
							genderText = string.Format("{0}", "U");
							break;
					}
					// The record ends with the sex code, then Constants.TordalinOrder, then the
					// order number.
					contents = string.Format("{0}{1}{2}", genderText, Constants.TordalinOrder, recordData.Order);
					// The date fields run straight into the sex code with no tab, and the line
					// ends with a fixed 999999 and no newline.
					text = string.Format("{0}	{1}	{2}	{3}{4}999999", new object[]
					{
						recordData.LastName, recordData.FirstName, recordData.ID, dateText, contents
					});
					streamWriter.Write(text);
				}
				Trace.WriteLine("--------");
				Trace.WriteLine(text3 + "Wrote the following into ");
				Trace.WriteLine(text);
				Trace.WriteLine("--------");
				return true;
			}
			catch (Exception ex)
			{
				// Any failure, such as a missing or read-only drive, is logged and returned as
				// false rather than thrown.
				Trace.WriteLine("Error: " + ex.Message);
				return false;
			}
		}

		internal List<DriveInfo> FindRemovableDrives()
		{
			List<DriveInfo> drives = new List<DriveInfo>();
			foreach (DriveInfo drive in DriveInfo.GetDrives())
			{
				// IsReady is checked first because reading VolumeLabel on a drive that is not
				// ready throws.
				if (drive.IsReady && drive.DriveType == DriveType.Removable)
				{
					// Both labels are matched case-insensitively, so "tordalin" and "No Name" cards
					// are also listed.
					if (drive.VolumeLabel.Equals("TORDALIN", StringComparison.InvariantCultureIgnoreCase) || drive.VolumeLabel.Equals("NO NAME", StringComparison.InvariantCultureIgnoreCase))
					{
						drives.Add(drive);
					}
				}
			}
			return drives;
		}
	}
}
