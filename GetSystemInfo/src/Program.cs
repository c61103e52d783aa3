using System;
using System.Text;
using System.Management;

namespace GetSystemInfo
{
	class Program
	{
		static void Main(string[] args)
		{
			PrintSysInfo();
		}

		private static void PrintSysInfo()
		{
			// Output is built up and written only at the end, so any exception caught here means
			// nothing at all is printed.
			try
			{
				// Used for line breaks in formatting output
				string crlf = Environment.NewLine;

				// Used for collecting the output before writing it to the console
				StringBuilder log = new StringBuilder();
				log.AppendLine("╔═══════════════════════════════════════════════════════════════════════════════════════════ ");
				log.AppendLine("║   ======================================== Sytems Information ============================ ");
				log.AppendLine("║   ======================================================================================== ");

				// The first task is to demonstrate collecting some information using 
				// System's devleoper supplied methods and properties. We'll start with
				// the information about the PC's physical resource availability.
				try
				{
					// Query the physical memory available information using a handy little snippet
					// of WMI code which has been around in various VBScript formats for years.
					string strPhMemorySize = "";
					ManagementObjectSearcher myVideoObject =
						new ManagementObjectSearcher("SELECT TotalPhysicalMemory FROM Win32_ComputerSystem");
					foreach (ManagementObject obj in myVideoObject.Get())
					{
						foreach (PropertyData property in obj.Properties)
						{
							if (property.Name == "TotalPhysicalMemory")
							{
								// TotalPhysicalMemory comes back in bytes, so it is divided by
								// 1024 to match the kB unit used for free memory, e.g.
								// 8,589,934,592 bytes become "8,388,608 kB".
								strPhMemorySize = String.Format("{0:#,##0} kB", Convert.ToInt64(property.Value) / 1024);
							}
						}
					}
					// Query the free physical memory available information
					string strPhMemoryFree = "";
					myVideoObject =
						new ManagementObjectSearcher("SELECT FreePhysicalMemory FROM Win32_OperatingSystem");
					foreach (ManagementObject obj in myVideoObject.Get())
					{
						foreach (PropertyData property in obj.Properties)
						{
							if (property.Name == "FreePhysicalMemory")
							{
								// FreePhysicalMemory is already reported in kilobytes, so it is
								// formatted without dividing.
								strPhMemoryFree = String.Format("{0:#,##0} kB", Convert.ToInt64(property.Value));
							}
						}
					}
					
					// These lines are skipped if either query throws, and a query that returns no
					// rows leaves its value as an empty string.
					log.AppendLine("║   TotalPhysicalMemory: " + strPhMemorySize);
					log.AppendLine("║   FreePhysicalMemory: " + strPhMemoryFree);
				}
				catch { }

				// Now we use the Environment class to get some environment information
				log.AppendLine("║   ");
				log.AppendLine("║   -- Environment members --");
				log.AppendLine("║   CommandLine: " + Environment.CommandLine);

				// The first element is the program's own path, followed by any arguments.
				string[] cmdLine = Environment.GetCommandLineArgs();
				log.AppendLine("║   GetCommandLineArgs: " + String.Join(", ", cmdLine));

				log.AppendLine("║   CurrentDirectory: " + Environment.CurrentDirectory);
				log.AppendLine("║   MachineName: " + Environment.MachineName);

				log.AppendLine("║   OSVersion: " + Environment.OSVersion.ToString());

				log.AppendLine("║   SystemDirectory: " + Environment.SystemDirectory);
				log.AppendLine("║   UserDomainName: " + Environment.UserDomainName);
				log.AppendLine("║   UserInteractive: " + Environment.UserInteractive);
				log.AppendLine("║   UserName: " + Environment.UserName);
				log.AppendLine("║   CLR Version: " + Environment.Version.ToString());
				// WorkingSet is in bytes and printed without formatting, unlike the memory figures
				// above.
				log.AppendLine("║   WorkingSet: " + Environment.WorkingSet);

				string str = "║   My system drive is %SystemDrive% and my system root is %SystemRoot%";
				// Variables that are not defined are left in the text as written, percent signs
				// included.
				string st = Environment.ExpandEnvironmentVariables(str);
				// The template already starts with the box prefix, so the line break puts the
				// expanded sentence on its own framed line.
				log.AppendLine("║   ExpandEnvironmentVariables: " + crlf + st);

				log.AppendLine("║   GetEnvironmentVariable: " + crlf +
					"║   My temporary directory is " + Environment.GetEnvironmentVariable("TEMP") + ".");

				log.AppendLine("║   GetEnvironmentVariables: ");
				System.Collections.IDictionary environmentVariables = Environment.GetEnvironmentVariables();
				// The dictionary is not sorted, so variables appear in whatever order it
				// enumerates them.
				foreach (System.Collections.DictionaryEntry de in environmentVariables)
				{
					log.AppendLine("║     " + de.Key + " = " + de.Value);
				}

				log.AppendLine("║   GetFolderPath: " + Environment.GetFolderPath(Environment.SpecialFolder.System));

				string[] drives = Environment.GetLogicalDrives();
				log.AppendLine("║   GetLogicalDrives: " + String.Join(", ", drives));

				log.AppendLine("║   ============================================================================================ ");
				log.AppendLine("║   ======================================= /Sytems Information ================================ ");
				log.AppendLine("╚═══════════════════════════════════════════════════════════════════════════════════════════════ ");

				// Finally, write the collected output to the console
				Console.Write(log.ToString());
			}
			catch { }
		}  // End PrintSysInfo.

	}  // End class Program.
}  // End namespace.
