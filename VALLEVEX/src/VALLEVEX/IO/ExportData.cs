/*
 * Writes analysed study data to a tab-separated text file and saves the raw recording buffer to
 * another file, reading shared static state from FileData, ReportData and Collections. ExportToCSV
 * builds one text row per beat in GlobalBeatsList, places study parameters in the leading columns
 * of the first rows, then writes the whole text at once. ExportRawData passes saving to the file
 * buffer. Both methods report write failures with a trace line and a dialog rather than throwing.
 */
using System;
using System.Globalization;
using System.Text;
using System.IO;
using System.Diagnostics;
using System.Windows;

using VALLEVEX.Data.Static;
using VALLEVEX.Data.Objects;

using VALLEVEX.Controls;

using CUL = System.Globalization.CultureInfo;

namespace VALLEVEX.IO
{
    public static class ExportData
    {
        static public void ExportToCSV (string fileName)
        {
            StringBuilder sb;
            DateTime dt;
            CUL ci;
            string dtFormat;

            string currentTitle, currentValue, sampleString, typeString, beatString, timeString, qtString;
            int sampleRate;

            // Nothing is written unless the file is both loaded and analysed; otherwise the method
            // returns silently and no file is created.
            if (FileData.IsInitialized && FileData.IsAnalised)
            {
                // Write STUDY DATA //
                sb = new StringBuilder();
                sb.AppendLine("Parameter\t\tRest Value\t\tExercise Value");
                dt = ReportData.CurrentStudy.RecordStart;

                ci = CUL.InvariantCulture;
                dtFormat = "yyyy-MM-dd HH:mm:ss:fff";

                currentTitle = "";
                currentValue = "";
                beatString = "";
                sampleString = "";
                timeString = "";
                typeString = "";
                qtString = "";

                sampleRate = FileData.SampleRate;

                // Study parameters share rows with the beats, so with fewer than three beats some
                // parameters never appear, and with no beats only the header line is written.
                for (int i = 0; i < Collections.GlobalBeatsList.Count; i++)
                {
                    // From the fifth row on the switch is skipped, but the title and value still
                    // hold what the default case set at i == 3, which is empty, so those rows have
                    // blank leading columns.
                    if (i < 4)
                    {
                        switch (i)
                        {
                            case 0:
                                {
                                    currentTitle = "Patient";
                                    currentValue = ReportData.CurrentPatient.ID;
                                    break;
                                }
                            case 1:
                                {
                                    currentTitle = "Sample Rate";
                                    currentValue = FileData.SampleRate.ToString();
                                    break;
                                }
                            case 2:
                                {
                                    currentTitle = "Start";
                                    currentValue = dt.ToString(dtFormat, ci);
                                    break;
                                }
                            default:
                                {
                                    currentTitle = currentValue = "";
                                    break;
                                }
                        }
                    }

                    int k = i + 1;
                    beatString = k.ToString();

                    sampleString = Collections.GlobalBeatsList[i].refSample.ToString();

                    DateTime time = FileData.BaseDateTime;
                    // A beat's time is BaseDateTime plus refSample divided by the sample rate in
                    // seconds; for example, sample 500 at 250 Hz lands 2 s after the base time.
                    time = time.AddSeconds((double)Collections.GlobalBeatsList[i].refSample / (double)sampleRate);
                    timeString = time.ToString(dtFormat, ci);

                    typeString = Collections.GlobalBeatsList[i].annotation.ToString();

                    // When the analysis has no QT data, the field is left empty so that every row
                    // keeps seven fields.
                    if (ReportData.CurrentAnalysisData.Qt)
                    {
                        qtString = Collections.GlobalBeatsList[i].qt.ToString();
                    }
                    else
                    {
                        qtString = "";
                    }

                    sb.AppendLine(string.Format("{0}\t\t{1}\t\t{2}\t\t{3}\t\t{4}\t\t{5}\t\t{6}",
                        currentTitle, currentValue, beatString, sampleString, timeString, typeString, qtString));
                }

                // The text is built fully in memory first, and File.WriteAllText creates the file
                // or replaces an existing one.
                try
                {
                    File.WriteAllText(fileName, sb.ToString());
                }
                catch (Exception e)
                {
                    Trace.WriteLine("Export to CSV Error: " + e.Message);
                    // The failure is swallowed after the dialog, so the caller cannot tell that
                    // the export failed.
                    DispatherMessageBox.Show("Save error", "10000", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
            }
        }

        static public void ExportRawData(string fileName)
        {
            try
            {
                // If no file is loaded, this method does nothing and shows no message.
                if(FileData.IsInitialized)
                {
                    FileData.FBuffer.SaveAs(fileName);
                }
                
            }
            catch (Exception e)
            {
                Trace.WriteLine("Export to dat Error: " + e.Message);
                DispatherMessageBox.Show("Save error", "10000", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }
    }
}
