#define TRACE

using VALLEVEX.Controls;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Threading;
using VALLEVEX.Data;
using VALLEVEX.Data.Collections;
using VALLEVEX.Data.Objects;
using VALLEVEX.Data.Tools;
using VALLEVEX.Data.Static;
using VALLEVEX.Data.Report;
using VALLEVEX.IO;
using System.Runtime.CompilerServices;

namespace VALLEVEX
{
	/// <summary>
	/// Interaction logic for MainWindow.xaml
	/// </summary>
	public sealed partial class MainWindow : Window
	{
		private sealed partial class ReaderAccessors
		{			
			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static double ReadAdu2mV(object obj)
			{
				return ((DataReader)obj).ADU2mV;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static object ReadFileName(object obj)
			{
				return ((DataReader)obj).FileName;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static object ReadFileMd5()
			{
				return FileData.FileMD5;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static double ReadMinMv(object obj)
			{
				return ((DataReader)obj).Min_mV;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static double ReadRangeMv(object obj)
			{
				return ((DataReader)obj).Range_mV;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static void WriteRangeMv(double value)
			{
				FileData.Range_mV = value;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static int ReadResolution(object obj)
			{
				return ((DataReader)obj).Resolution;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static void WriteResolution(int value)
			{
				FileData.Resolution = value;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static void WriteSampleRate(int value)
			{
				FileData.SampleRate = value;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static void SuppressFinalize(object obj)
			{
				GC.SuppressFinalize(obj);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static object ReadDepartment(object obj)
			{
				return ((Data.Report.Setup)obj).Department;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static object ReadAddress(object obj)
			{
				return ((Data.Report.Setup)obj).Address;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static void WriteReportingDepartmentAddress(object obj, object value)
			{
				((Study)obj).ReportingDepartmentAddress = (string)value;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static object ReadResult(object obj)
			{
				return ((RunWorkerCompletedEventArgs)obj).Result;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static object ReadInnerException(object obj)
			{
				return ((Exception)obj).InnerException;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static object ReadTitle(object obj)
			{
				return ((Window)obj).Title;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static void CollectGarbage()
			{
				GC.Collect();
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static void DisposeComponent(object obj)
			{
				((Component)obj).Dispose();
			}
		}

		private sealed class FileLoadHandlers
		{
			public string localizedON;

			public string localizedOFF;

			public MainWindow Owner;

			public string fileName;

			[MethodImpl(MethodImplOptions.NoInlining)]
			public void LoadFileWork(object s, DoWorkEventArgs args)
			{
				try
				{
					Thread currentThread = (Thread)GetCurrentThread();
					if (currentThread.Name == null)
						currentThread.Name = (string)GetLocalizedText(139204);
					FileData.IsHeaderFile = false;
					DataReader dataReader = this.Owner.dataReader = new DataFileReader(fileName, true);
					ProgramData.LocalizedChnnelNames.BuildNames(dataReader.Channels);
					FileData.IniTialize(dataReader);
				}
				catch (Exception ex)
				{
					string localizedValue = LocalizationHelper.GetLocalizedValue((string)GetLocalizedText(127242), (string)GetLocalizedText(127368));
					string message = (string)ConcatThree(localizedValue, GetLocalizedText(94622), GetExceptionMessage(ex));
					string caption = (string)GetLocalizedText(127414);
					DispatherMessageBox.Show(message, caption, MessageBoxButton.OK, MessageBoxImage.Hand);
					WriteTrace(Resources2.StringTable.GetString(139122) + GetExceptionMessage(ex));
					(this.Owner.backgroundWorker).CancelAsync();
					SetCancel(args, true);
				}
				finally
				{
					this.Owner.IsClosing = false;
				}
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public void LoadFileCompleted(object s, RunWorkerCompletedEventArgs args)
			{
				try
				{
					if (!IsCancelled(args))
					{
						SetStartTime(ReportData.CurrentAnalysisData, ReportData.CurrentAnalysisData.StartMarkerTime = TimeSpan.FromTicks((this.Owner.dataReader).BaseDateTime.Ticks));
						AnalysisData currentAnalysisData = ReportData.CurrentAnalysisData;
						DataReader dataReader = this.Owner.dataReader;
						TimeSpan timeSpan = TimeSpan.FromTicks(GetBaseDateTime(dataReader).Ticks + TimeSpan.FromSeconds((double)dataReader.ChannelLength / (double)dataReader.SampleRate).Ticks);
						SetEndMarkerTime(ReportData.CurrentAnalysisData, timeSpan);
						currentAnalysisData.EndTime = timeSpan;
						List<bool> lists = new List<bool>();
						for (int i = 0; i < (this.Owner.dataReader).Channels; i++)
						{
							lists.Add(true);
						}
						ReportData.CurrentAnalysisData.AnalysisSelectedChannels = lists;
						ReportData.CurrentAnalysisData.AnalyzedChannels = lists;
						ReportData.CurrentAnalysisData.AnalysisChannels = lists;
						ReportData.CurrentStudy.RecorderSerial = this.Owner.dataReader.RecorderSerial;
						ReportData.CurrentStudy.RecorderModel = this.Owner.dataReader.RecorderModel;
						ReportData.CurrentStudy.RecordStart = this.Owner.dataReader.BaseDateTime;
						ReportData.CurrentStudy.RecordDuration = TimeSpan.FromSeconds((double)(this.Owner.dataReader).ChannelLength / (double)(this.Owner.dataReader).SampleRate);
						ReportData.CurrentStudy.SourceFileName = (this.Owner.dataReader).FileName;
						ReportData.CurrentStudy.PacerDetectionString = ((this.Owner.dataReader).Pacer == null ? localizedOFF : localizedON);
						ReportData.CurrentStudy.OrderNumber = (this.Owner.dataReader).Order;
						ReportData.CurrentPatient.Address = (this.Owner.dataReader).Address;
						ReportData.CurrentPatient.DOB = (this.Owner.dataReader).DOB;
						ReportData.CurrentPatient.FirstName = (this.Owner.dataReader).FirstName;
						ReportData.CurrentPatient.LastName = (this.Owner.dataReader).LastName;
						ReportData.CurrentPatient.ReferringDepartment = (this.Owner.dataReader).ReferringDepartment;
						ReportData.CurrentPatient.ReferringPhysician = (string)(this.Owner.dataReader).ReferringPhysician;
						ReportData.CurrentPatient.Height = (this.Owner.dataReader).Height;
						ReportData.CurrentPatient.Weight = (this.Owner.dataReader).Weight;
						ReportData.CurrentPatient.ID = (this.Owner.dataReader).ID;
						ReportData.CurrentPatient.Gender = this.Owner.dataReader.Gender;
						Collections.GlobalBeatsList = new BeatCollection(1);
						Collections.GlobalBeatsList.Add(new Beat(0, 0, Annotation.Q, FileData.Channels));
						Collections.GlobalBeatsList.Add(new Beat((FileData.ChannelLength - 10L), 0, Annotation.Q, FileData.Channels));
						Collections.GlobalBeatsList.InitBeat(0);
						Collections.GlobalBeatsList.InitBeat(1);
						FileData.ADU2mV = (this.Owner.dataReader).ADU2mV;
						FileData.BaseDateTime = (this.Owner.dataReader).BaseDateTime;
						FileData.Channels = (this.Owner.dataReader).Channels;
						FileData.FileName = (this.Owner.dataReader).FileName;
						ReportData.CurrentStudy.SourceFileMD5 = (string)GetFileMd5();
						FileData.Min_mV = (this.Owner.dataReader).Min_mV;
						FileData.Pacer = (uint[])(this.Owner.dataReader).Pacer;
						FileData.Range_mV = (this.Owner.dataReader).Range_mV;
						SetResolution((this.Owner.dataReader).Resolution);
						FileData.SampleRate = (this.Owner.dataReader).SampleRate;
						if (this.Owner.dataReader != null)
						{
							SuppressFinalize(this.Owner.dataReader);
						}
						CollectGarbage();
						ReportData.CurrentStudy.ReportingDepartment = (string)GetDepartment(ProgramData.CurrentSetup);
						ReportData.CurrentStudy.ReportingDepartmentAddress = (ProgramData.CurrentSetup).Address;
						Nerves.NewFileLoadedTrigger();
						return;
					}
					return;
				}
				catch (Exception ex)
				{
					this.Owner.RunStartupSequence();
					FileData.IsInitialized = false;
					string message = (string)ConcatFour(GetLocalizedText(139258), ex.Message, GetLocalizedText(139334), GetStackTrace(ex));
					WriteTrace(message);
					ShowMessage(GetLocalizedText(139368), this.Owner.Title);
					return;
				}
				finally
				{
					if (this.Owner.dataReader != null)
					{
						GC.ReRegisterForFinalize(this.Owner.dataReader);
					}
					GC.Collect();
					this.Owner.DecorationLoading(false);
					this.Owner.backgroundWorker.Dispose();
					this.Owner.PrepareAnalysis(false);
				}
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static bool ReturnTrue()
			{
				return true;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static bool ReturnFalse()
			{
				return false;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static object GetCurrentThread()
			{
				return Thread.CurrentThread;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static object GetLocalizedText(int id)
			{
				return Resources2.StringTable.GetString(id);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static void InitChannelNames(object names, int channels)
			{
				((ChannelNames)names).BuildNames(channels);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static object GetExceptionMessage(object ex)
			{
				return ((Exception)ex).Message;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static object ConcatThree(object first, object second, object third)
			{
				return string.Concat((string)first, (string)second, (string)third);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static MessageBoxResult ShowMessageWithIcon(object message, object caption, MessageBoxButton button, MessageBoxImage icon)
			{
				return DispatherMessageBox.Show((string)message, (string)caption, button, icon);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static void WriteTrace(object message)
			{
				Trace.WriteLine((string)message);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static void SetCancel(object args, bool value)
			{
				((CancelEventArgs)args).Cancel = value;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static bool IsCancelled(object args)
			{
				return ((AsyncCompletedEventArgs)args).Cancelled;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static TimeSpan ToTimeSpan(long ticks)
			{
				return TimeSpan.FromTicks(ticks);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static void SetStartTime(object analysisData, TimeSpan value)
			{
				((AnalysisData)analysisData).StartTime = value;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static DateTime GetBaseDateTime(object reader)
			{
				return ((DataReader)reader).BaseDateTime;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static long GetChannelLength(object reader)
			{
				return ((DataReader)reader).ChannelLength;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static void SetEndMarkerTime(object analysisData, TimeSpan value)
			{
				((AnalysisData)analysisData).EndMarkerTime = value;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static int GetChannels(object reader)
			{
				return ((DataReader)reader).Channels;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static void SetRecorderSerial(object study, object value)
			{
				((Study)study).RecorderSerial = (string)value;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static void SetRecorderModel(object study, object value)
			{
				((Study)study).RecorderModel = (string)value;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static void SetRecordStart(object study, DateTime value)
			{
				((Study)study).RecordStart = value;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static TimeSpan ToTimeSpanFromSeconds(double seconds)
			{
				return TimeSpan.FromSeconds(seconds);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static void SetPacerDetection(object study, object value)
			{
				((Study)study).PacerDetectionString = (string)value;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static object GetOrder(object reader)
			{
				return ((DataReader)reader).Order;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static void SetOrderNumber(object study, object value)
			{
				((Study)study).OrderNumber = (string)value;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static void SetPatientAddress(object patient, object value)
			{
				((Patient)patient).Address = (string)value;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static object GetFirstName(object reader)
			{
				return ((DataReader)reader).FirstName;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static void SetPatientFirstName(object patient, object value)
			{
				((Patient)patient).FirstName = (string)value;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static object GetLastName(object reader)
			{
				return ((DataReader)reader).LastName;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static void SetPatientLastName(object patient, object value)
			{
				((Patient)patient).LastName = (string)value;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static object GetReferringDepartment(object reader)
			{
				return ((DataReader)reader).ReferringDepartment;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static void SetPatientReferringDepartment(object patient, object value)
			{
				((Patient)patient).ReferringDepartment = (string)value;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static object GetReferringPhysician(object reader)
			{
				return ((DataReader)reader).ReferringPhysician;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static int GetHeight(object reader)
			{
				return ((DataReader)reader).Height;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static int GetWeight(object reader)
			{
				return ((DataReader)reader).Weight;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static void SetPatientWeight(object patient, int value)
			{
				((Patient)patient).Weight = value;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static object GetPatientId(object reader)
			{
				return ((DataReader)reader).ID;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static void SetPatientId(object patient, object value)
			{
				((Patient)patient).ID = (string)value;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static void SetPatientGender(object patient, Genders value)
			{
				((Patient)patient).Gender = value;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static void InitBeatAt(object beats, int index)
			{
				((BeatCollection)beats).InitBeat(index);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static double GetAdu2mV(object reader)
			{
				return ((DataReader)reader).ADU2mV;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static void SetAdu2mV(double value)
			{
				FileData.ADU2mV = value;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static void SetBaseDateTime(DateTime value)
			{
				FileData.BaseDateTime = value;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static void SetChannels(int value)
			{
				FileData.Channels = value;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static void SetFileName(object value)
			{
				FileData.FileName = (string)value;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static object GetFileMd5()
			{
				return FileData.FileMD5;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static void SetSourceFileMd5(object study, object value)
			{
				((Study)study).SourceFileMD5 = (string)value;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static double GetMinMv(object reader)
			{
				return ((DataReader)reader).Min_mV;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static object GetPacer(object reader)
			{
				return ((DataReader)reader).Pacer;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static int GetResolution(object reader)
			{
				return ((DataReader)reader).Resolution;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static void SetResolution(int value)
			{
				FileData.Resolution = value;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static int GetSampleRate(object reader)
			{
				return ((DataReader)reader).SampleRate;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static void SuppressFinalize(object obj)
			{
				GC.SuppressFinalize(obj);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static void CollectGarbage()
			{
				GC.Collect();
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static object GetDepartment(object setup)
			{
				return ((Data.Report.Setup)setup).Department;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static void SetReportingDepartment(object study, object value)
			{
				((Study)study).ReportingDepartment = (string)value;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static object GetStackTrace(object ex)
			{
				return ((Exception)ex).StackTrace;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static object ConcatFour(object first, object second, object third, object fourth)
			{
				return string.Concat((string)first, (string)second, (string)third, (string)fourth);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static MessageBoxResult ShowMessage(object message, object caption)
			{
				return DispatherMessageBox.Show((string)message, (string)caption);
			}
		}

		private sealed class PatientImportHandlers	
		{
			public string _FileName;

			public string _FirstName;

			public string _LastName;

			public string Id;

			public DateTime Dob;

			public DateTime _RecordDate;

			public Genders _Gender;

			public MainWindow Owner;

			[MethodImpl(MethodImplOptions.NoInlining)]
			public void LoadPatientFileWork(object s, DoWorkEventArgs args)
			{
				try
				{
					Thread currentThread = (Thread)GetCurrentThread();
					if (currentThread.Name == null)
						currentThread.Name = (string)GetLocalizedText(139400);
					FileData.IsHeaderFile = false;
					DataReader dataReader = this.Owner.dataReader = new DataFiles.DatrixReader(this._FileName, true);
					FileData.IniTialize(dataReader);
					ProgramData.LocalizedChnnelNames.RebuildNames();
					dataReader.FirstName = this._FirstName;
					dataReader.LastName = this._LastName;
					dataReader.ID = this.Id;
					dataReader.Gender = this._Gender;
					dataReader.DOB = this.Dob;
					dataReader.BaseDateTime = this._RecordDate;
				}
				catch (Exception ex)
				{
					string localizedValue = LocalizationHelper.GetLocalizedValue((string)GetLocalizedText(127242), (string)GetLocalizedText(127368));
					string message = (string)ConcatThree(localizedValue, Resources2.StringTable.GetString(94622), GetExceptionMessage(ex));
					string caption = Resources2.StringTable.GetString(127414);
					DispatherMessageBox.Show(message, caption, MessageBoxButton.OK, MessageBoxImage.Hand);
					WriteTrace(ConcatTwo(Resources2.StringTable.GetString(139122), GetExceptionMessage(ex)));
					(this.Owner.backgroundWorker).CancelAsync();
					SetCancel(args, true);
				}
				finally
				{
					this.Owner.IsClosing = false;
				}
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static bool ReturnTrue()
			{
				return true;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static bool ReturnFalse()
			{
				return false;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static object GetCurrentThread()
			{
				return Thread.CurrentThread;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static object GetLocalizedText(int id)
			{
				return Resources2.StringTable.GetString(id);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static void SetThreadName(object thread, object name)
			{
				((Thread)thread).Name = (string)name;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static void InitializeFileData(object reader)
			{
				FileData.IniTialize((DataReader)reader);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static void ResetChannelNames(object names)
			{
				((ChannelNames)names).RebuildNames();
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static void SetFirstName(object reader, object value)
			{
				((DataReader)reader).FirstName = (string)value;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static void SetLastName(object reader, object value)
			{
				((DataReader)reader).LastName = (string)value;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static void SetId(object reader, object value)
			{
				((DataReader)reader).ID = (string)value;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static void SetGender(object reader, Genders value)
			{
				((DataReader)reader).Gender = value;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static void SetDob(object reader, DateTime value)
			{
				((DataReader)reader).DOB = value;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static void SetRecordDate(object reader, DateTime value)
			{
				((DataReader)reader).BaseDateTime = value;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static object GetExceptionMessage(object ex)
			{
				return ((Exception)ex).Message;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static object ConcatThree(object first, object second, object third)
			{
				return string.Concat((string)first, (string)second, (string)third);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static object ConcatTwo(object first, object second)
			{
				return string.Concat((string)first, (string)second);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static void WriteTrace(object message)
			{
				Trace.WriteLine((string)message);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static void SetCancel(object args, bool value)
			{
				((CancelEventArgs)args).Cancel = value;
			}
		}

		private sealed partial class CloseRequest
		{
			public MainWindow Owner;

			public CancelEventArgs cancel;
		}
	}
}
