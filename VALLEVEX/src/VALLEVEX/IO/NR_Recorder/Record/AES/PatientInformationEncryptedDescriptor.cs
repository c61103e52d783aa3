namespace VALLEVEX.IO.NR_Recorder.Record.AES
{
    public partial class PatientInformationEncryptedDescriptor
    {
        private byte codePage;
        private byte[] patientInformationDataSize;
        private byte[] magicNumber;
        private byte[] patientInformationData;

        public PatientInformationEncryptedDescriptor(byte codePage, byte[] patientInformationDataSize, byte[] magicNumber, byte[] patientInformationData)
        {
            CodePage = codePage;
            PatientInformationDataSize = patientInformationDataSize;
            MagicNumber = magicNumber;
            PatientInformationData = patientInformationData;
        }

        public byte CodePage
        {
            get
            {
                return codePage;
            }
            private set
            {
                codePage = value;
            }
        }

        public byte[] PatientInformationDataSize
        {
            get
            {
                return patientInformationDataSize;
            }
            private set
            {
                patientInformationDataSize = value;
            }
        }

        public byte[] MagicNumber
        {
            get
            {
                return magicNumber;
            }
            private set
            {
                magicNumber = value;
            }
        }

        public byte[] PatientInformationData
        {
            get
            {
                return patientInformationData;
            }
            private set
            {
                patientInformationData = value;
            }
        }
    }
}
