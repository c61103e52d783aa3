using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using VALLEVEX.IO.NR_Recorder.Record.AES;
using VALLEVEX.IO.NR_Recorder.Record.Password;

namespace VALLEVEX.IO.NR_Recorder.Record.Section2
{
    /// <summary>
    /// Reads the patient details of Section 2 from the record header, decrypting each descriptor
    /// with the key from the password manager.
    /// </summary>
    public class Section2Manager
    {
        /// <summary>
        /// Raw header data of the record
        /// </summary>
        private byte[] recordHeaderData=null;

        //Static Data
        private int PatientInfoSectionOffsetEntry = 20;

        private PasswordManager pManager;

        // Number of descriptors in the Patient info section
        private int NumberOfDescriptors {get;set;}
        
        /// <summary>
        /// Information
        /// </summary>
        public Dictionary<Section2DescriptorType, String> PatientInfoDetails { get; private set; }

        public Section2Manager(byte[] recordHeaderData, PasswordManager passwordManager)
        {
            pManager = passwordManager;
            this.recordHeaderData = recordHeaderData;
        }

        /// <summary>
        /// Must run before PatientInfoDetails is read, because that dictionary only exists once the
        /// descriptors are parsed.
        /// </summary>
        internal void ReadHeader()
        {
            // The two-byte descriptor count sits at the start of the patient info section, 20
            // bytes into the header.
            NumberOfDescriptors = BitConverter.ToUInt16(recordHeaderData,PatientInfoSectionOffsetEntry);
            ReadPatientInfoDescriptors();
        }

        private void ReadPatientInfoDescriptors()
        {
            PatientInfoDetails = new Dictionary<Section2DescriptorType, string>();
            Section2DescriptorType descriptorType=0;
            int elementLength=0;
            byte[] decryptedData = null;
            var aesobj = new AESManager();
            string patientInfoValue = null;
            int numberOfFormatSubFields=0;
            NR_CodePage code = null;
            Encoding spirometerCodePage = null;

            // The descriptors follow the two bytes of the descriptor count
            int offset = 2;

            for (int i = 0; i < NumberOfDescriptors; i++)
            {
                // Each descriptor starts with a two-byte type followed by a two-byte element
                // length, so offset moves forward 4 bytes before the payload.
                descriptorType = (Section2DescriptorType)BitConverter.ToUInt16(recordHeaderData, PatientInfoSectionOffsetEntry + offset);
                offset += 2;
                elementLength = BitConverter.ToUInt16(recordHeaderData, PatientInfoSectionOffsetEntry + offset);
                offset += 2;

                // The element length covers its own four header bytes and must stay inside the header data
                if (elementLength < 4 || PatientInfoSectionOffsetEntry + offset + elementLength - 4 > recordHeaderData.Length)
                {
                    // A bad length ends the whole walk, because later descriptors can no longer be
                    // located reliably.
                    break;
                }

                // Undefined descriptors carry no information
                if (descriptorType == 0)
                {
                    offset += elementLength - 4;
                    continue;
                }
                // Voice record is the informaton about raw compressed voice data. Won't decrypt it because it isn't encrypted, and the parameters it contains aren't relevant to our display purposes
                if(descriptorType == Section2DescriptorType.VoiceRecord)
                {
                    offset += elementLength - 4;
                    continue;
                }

                // The payload is the element length minus the four header bytes, e.g. a length of
                // 20 gives 16 bytes to decrypt.
                var encryptedData = recordHeaderData
                                        .Skip(PatientInfoSectionOffsetEntry + offset)
                                        .Take(elementLength - 4)
                                        .ToArray();

                decryptedData = aesobj.DecryptPatientInfo(encryptedData, descriptorType, pManager.CYP_KEY);

                // A payload that does not decrypt to the expected code is skipped rather than
                // stored, so a wrong key leaves entries out instead of throwing.
                bool encryptionState = aesobj.HasExpectedCode(decryptedData);
                if (encryptionState == false || descriptorType == 0 || descriptorType == Section2DescriptorType.VoiceRecord)
                {
                    // Subtracting 4 because the field includes the two fields with bytes 0,1 and 2,3 as descriptors and element lengths
                    offset += elementLength - 4;
                    continue;
                }

                numberOfFormatSubFields = GetNumberOfSubFieldsInData(decryptedData);

                code = new NR_CodePage();
                spirometerCodePage = code.GetCodePage(decryptedData);
                // The first 5 decoded characters are dropped, and the rest is then cut to the
                // sub-field count minus one.
                patientInfoValue = spirometerCodePage.GetString(decryptedData).Substring(5);
                patientInfoValue = patientInfoValue.Substring(0, numberOfFormatSubFields - 1);

                // Add throws if the same descriptor type appears twice in one header.
                PatientInfoDetails.Add(descriptorType, patientInfoValue);

                offset += elementLength - 4;
            }
        }

        /// <summary>
        /// This gets the number of subfields in a byte array int. Read in form of 1,2
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        private int GetNumberOfSubFieldsInData(byte[] data)
        {
            // The sub-field count is the little-endian UInt16 at bytes 1 and 2 of the decrypted
            // data.
            return (BitConverter.ToUInt16(data, 1));
        }
    }
}
