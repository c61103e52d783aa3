/*
 * Checks whether a directory exists and will accept a new file, and for each failure appends three
 * lines to a StringBuilder that the caller supplies. A missing directory is reported without
 * running the write test. The write test creates, writes and deletes a probe file, and nothing is
 * appended when both checks pass.
 */
using Resources2;
using System;
using System.IO;
using System.Text;
using Platform;
using VALLEVEX.Data.Tools;

namespace VALLEVEX.Setup
{
	public class DirectoryInvalidator
	{
		public DirectoryInvalidator()
		{
			StubHolder.DoNothing();
		}

		private bool CanWriteInDirectory(string directoryPath)
		{
			bool flag = false;
			// The probe name includes the current tick count, so repeated checks are unlikely to
			// collide with an existing file, which would make CreateNew throw.
			string text = string.Format(StringTable.ubw(53214), DateTime.Now.Ticks);
			// Combined as a path, so the name lands inside the folder whether or not the path ends
			// with a separator.
			text = Path.Combine(directoryPath, text);
			// Only UnauthorizedAccessException is caught here; other I/O failures, such as a name
			// collision under CreateNew, propagate to the caller.
			try
			{
				using (FileStream stream = new FileStream(text, FileMode.CreateNew, FileAccess.Write))
				{
					stream.WriteByte(byte.MaxValue);
				}
				// Write access is reported only when the probe file is found and deleted, so a
				// passing check leaves no file behind.
				if (File.Exists(text))
				{
					File.Delete(text);
					flag = true;
				}
			}
			catch (UnauthorizedAccessException)
			{
				flag = false;
			}
			return flag;
		}

		/// <summary>
		/// Each failure appends the field description, a localized reason and a localized line that
		/// includes the path, so one builder can gather problems for several directories.
		/// </summary>
		public void CheckDirectoryValidityAppendLine(StringBuilder exceptionBuilder, string pathToDirectory, string fieldDescription)
		{
			if (!Directory.Exists(pathToDirectory))
			{
				exceptionBuilder.AppendLine(fieldDescription);
				exceptionBuilder.AppendLine(LocalizationHelper.GetLocalizedValue(StringTable.ubw(53604), StringTable.ubw(53740)));
				exceptionBuilder.AppendLine(string.Format(StringTable.ubw(53476), LocalizationHelper.GetLocalizedValue(StringTable.ubw(53496), StringTable.ubw(12006)), pathToDirectory));
				return;
			}
			if (!CanWriteInDirectory(pathToDirectory))
			{
				exceptionBuilder.AppendLine(fieldDescription);
				exceptionBuilder.AppendLine(LocalizationHelper.GetLocalizedValue(StringTable.ubw(53238), StringTable.ubw(53384)));
				exceptionBuilder.AppendLine(string.Format(StringTable.ubw(53476), LocalizationHelper.GetLocalizedValue(StringTable.ubw(53496), StringTable.ubw(12006)), pathToDirectory));
			}
		}
	}
}
