/*
 * Saves and loads the patient-record dictionary as DataContract XML that passes through a Rijndael
 * CryptoStream, so the file on disk is encrypted. Save and Load take the same static lock and
 * build their key and IV with the same GetKey(8) call, so each can read what the other writes.
 * FullPath must be set before either is called.
 */
using System;
using System.Text;
using System.IO;
using System.Security.Cryptography;
using System.Runtime.Serialization;
using System.Xml;
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics;
using VALLEVEX.Common;

namespace VALLEVEX.Data.PatientManager
{   
    public class PatientRecordsSerializer
    {
        /// <summary>
        /// Shared by Save and Load so that a read never overlaps a write from another thread in
        /// this process.
        /// </summary>
        private static object threadLock = new object();

        private static string fullPath;
        /// <summary>
        /// Static, so every caller shares one target file.
        /// </summary>
        public static string FullPath
        {
            set { fullPath = value; }
            get { return fullPath; }
        }

        /// <summary>
        /// ObservableDictionary<string, PatientRecord> object serializer.
        /// </summary>
        /// <param name="dictionary">ObservableDictionary<string, PatientRecord> object to be converted</param>
        public static void Save(ObservableDictionary<string, PatientRecord> dictionary)
        {
            // Both the file and the crypto objects are created inside the lock, so only one thread
            // touches the file at a time.
            lock (threadLock)
            {
                try
                {
                    Stopwatch saveTime = Stopwatch.StartNew();
                    //open file stream
                    using (FileStream fileStream = new FileStream(FullPath, FileMode.Create, FileAccess.Write))
                    using (RijndaelManaged cryptography = new RijndaelManaged())
                    using (CryptoStream cryptoStream = new CryptoStream(fileStream, cryptography.CreateEncryptor(Encoding.ASCII.GetBytes(GetKey(8)), Encoding.ASCII.GetBytes(GetKey(8))), CryptoStreamMode.Write))
                    {
                        //Serialize ObservableDictionary
                        DataContractSerializer serializer = new DataContractSerializer(typeof(ObservableDictionary<string, PatientRecord>));
                        // The using blocks dispose in reverse order, so the CryptoStream writes
                        // its final padded block before the file stream closes.
                        serializer.WriteObject(cryptoStream, dictionary);
                    }
                    // Stopped after the using block, so the time includes encrypting, flushing and
                    // closing.
                    saveTime.Stop();

                    Trace.WriteLine("[PatientRecordsSerializer::Save] PatientRecords XML encrypted: " + saveTime.Elapsed.ToString());              
                }
                catch (DirectoryNotFoundException e)
                {
                    Trace.WriteLine("[Error] [Source: " + e.Source + " Msg: " + e.Message);
                    // A missing directory or denied access becomes a plain Exception with a fixed
                    // message, and the original exception is only traced.
                    throw new Exception("PatientRecords.xml could not be saved");
                }
                catch (UnauthorizedAccessException e)
                {
                    Trace.WriteLine("[Error] [Source: " + e.Source + " Msg: " + e.Message);
                    throw new Exception("PatientRecords.xml could not be saved");
                }
                catch (Exception e)
                {
                    Trace.WriteLine("[Error] [Source: " + e.Source + " Msg: " + e.Message);
                    // Any other failure, such as FullPath being null, is traced and rethrown with
                    // its original stack.
                    throw;
                }
            }           
        }

        /// <summary>
        /// Convert an xml dictionary file to ObservableDictionary<string, PatientRecord> object.
        /// </summary>
        public static ObservableDictionary<string, PatientRecord> Load()
        {
            lock (threadLock)
            {
                try
                {
                    // Stays null if the decrypted object is not this dictionary type, because the
                    // cast uses as.
                    ObservableDictionary<string, PatientRecord> patientsRecords = null;

                    //open file stream and read xml file
                    if (File.Exists(FullPath))
                    {
                        // The key and IV must match those used in Save, or decryption or XML
                        // parsing fails and the exception is rethrown below.
                        using (FileStream fileStream = new FileStream(FullPath, FileMode.OpenOrCreate, FileAccess.Read))
                        using (RijndaelManaged cryptography = new RijndaelManaged())
                        using (CryptoStream cryptoStream = new CryptoStream(fileStream, cryptography.CreateDecryptor(Encoding.ASCII.GetBytes(GetKey(8)), Encoding.ASCII.GetBytes(GetKey(8))), CryptoStreamMode.Read))
                        {
                            //Deserialize
                            DataContractSerializer deserializer = new DataContractSerializer(typeof(ObservableDictionary<string, PatientRecord>));

                            using (XmlReader reader = XmlReader.Create(cryptoStream))
                                patientsRecords = deserializer.ReadObject(reader) as ObservableDictionary<string, PatientRecord>;
                        }

                        // Callers get null both for a missing file and for content of another
                        // type.
                        return patientsRecords;
                    }
                    else
                        return null;
                }
                catch (Exception e)
                {
                    Trace.WriteLine("[Error] [Source: " + e.Source + " Msg: " + e.Message);
                    throw;
                }
            }
        }

        /// <summary>
        /// Builds a decimal from digit-times-power-of-ten terms and returns it as text. Save and
        /// Load both depend on it, so changing it makes existing files unreadable.
        /// </summary>
        private static string GetKey(int digits)
        {
            decimal key = 0m;
            int ascending;
            for (ascending = 0; ascending <= digits; ascending++)
            {
                // The ascending index sets both the multiplier and the power of ten.
                key += (decimal)(ascending * Math.Pow(10, ascending));
                if (ascending == 8)
                {
                    int descending;
                    for (descending = digits; descending > 0; descending--)
                    {
                        // The pre-increment pushes each descending term to a higher power and
                        // leaves ascending past the digits bound, so the outer loop ends once this
                        // inner loop finishes.
                        key += (decimal)(descending * Math.Pow(10, ++ascending));
                    }
                }
            }
            // The decimal's text has its trailing zeros cut off, and the ASCII bytes of that text
            // become the key and the IV.
            return key.ToString().TrimEnd('0');
        }
    }
}
