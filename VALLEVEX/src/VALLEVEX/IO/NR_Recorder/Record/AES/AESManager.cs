namespace VALLEVEX.IO.NR_Recorder.Record.AES
{
    using VALLEVEX.IO.NR_Recorder.Record.Section2;
    using System;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Security.Cryptography;
    using System.Text;
    using System.Threading;
    using VALLEVEX;

    public class AESManager
    {
        private readonly int magicNumber;
        private readonly byte[] cipherKey;

        /// <summary>
        /// The AES key and the magic number that opens each decrypted patient field. These are
        /// stand-in values: records from a real recorder need the recorder maker's key and number.
        /// </summary>
        public AESManager()
        {
            cipherKey = new byte[] { 0x3C, 0x1F, 0x88, 0x52, 0xD4, 0x07, 0x6B, 0xE9, 0x21, 0xA0, 0x5D, 0x94, 0x7E, 0x33, 0xC6, 0x18 };
            magicNumber = 0x5AA5;
        }

        /// <summary>
        /// Decrypts the patient information.
        /// </summary>
        /// <exception cref="System.ArgumentNullException">null</exception>
        public byte[] DecryptPatientInfo(byte[] cipherText, Section2DescriptorType descriptorType, byte[] CYP_KEY)
        {
            //calculate vector.
            var sectorVector = new byte[16];
            {
                sectorVector[0] = 0x01;			//version 1.
                for (int i = 2; i < sectorVector.Length; i += 2)
                {
                    sectorVector[i] = (byte)descriptorType;				//Descriptor.
                }
            }

            if (null == cipherText)
            {
                throw new System.ArgumentNullException(Resources2.StringTable.ubw(48130));
            }
            else if (cipherText.Length == 0)
            {
                throw new System.ArgumentNullException(Resources2.StringTable.ubw(48130));
            }

            byte[] dynamicVectorArr = null;
            //generate desyned Key.
            for (int i = 0; i < sectorVector.Length; i++)
            {
                sectorVector[i] ^= CYP_KEY[i];
            }
            using (Aes aesAlg = Aes.Create())
            {
                //assign decipher start vector value to Decipher engine 1.
                aesAlg.Key = this.cipherKey;
                aesAlg.IV = sectorVector;

                aesAlg.Mode = CipherMode.CBC;
                aesAlg.Padding = PaddingMode.Zeros;

                using (MemoryStream mStreamDecipher = new MemoryStream(cipherText))
                {
                    using (var objDecipherCryptoStream = new CryptoStream(
                        mStreamDecipher, 
                        aesAlg.CreateDecryptor(), 
                        CryptoStreamMode.Read))
                    {
                        dynamicVectorArr = new byte[cipherText.Length];
                        var bytesRead = objDecipherCryptoStream.Read(dynamicVectorArr, 0, dynamicVectorArr.Length);
                    }
                }
            }

            //Return
            return dynamicVectorArr;
        }

        /// <summary>
        /// Encrypts the patient information.
        /// </summary>
        /// <exception cref="System.ArgumentNullException">null</exception>
        public PatientInformationEncryptedDescriptor EncryptPatientInfo(string textToEncrypt, Section2DescriptorType descriptorType, byte[] randomVector)
        {
            //calcuate vector.
            var sectorVector = new byte[16];
            {
                sectorVector[0] = 0x01;			//version 1.
            }

            // Data size restriction is 512.
            const int textMaxLength = 512;
            byte[] bfTextToEncrypt = new byte[textMaxLength];
            for (int i = 0; i < bfTextToEncrypt.Length; i++)
            {
                bfTextToEncrypt[i] = 0xCD;
            }
            if (textToEncrypt == null || textToEncrypt.Length > textMaxLength - 5)
            {
                throw new System.ArgumentNullException(Resources2.StringTable.ubw(48154));
            }

            const int cypherheadermagicNumLength = 2;
            const int cypherheaderDataLength = 2;
            const int CodePageLength = 1;
            const int NulllengthOfBlock = 1;
            int paddingLength = (textToEncrypt.Length + cypherheaderDataLength + cypherheadermagicNumLength + CodePageLength + NulllengthOfBlock) % 16;
            paddingLength = (16 - paddingLength) % 16;

            for (int i = 2; i < sectorVector.Length; i += 2)
            {
                sectorVector[i] = (byte)descriptorType;				//Descriptor.
            }
            //generate desyned Key.
            for (int i = 0; i < sectorVector.Length; i++)
            {
                sectorVector[i] ^= randomVector[i];
            }

            // get OS code page
            int encoding;
            var ApplicationCulture = Thread.CurrentThread.CurrentUICulture;
            if (ApplicationCulture.TextInfo.CultureName != Resources2.StringTable.ubw(48206))
            {
                encoding = ApplicationCulture.TextInfo.ANSICodePage;
            }
            else
            {
                encoding = GetSystemUICulture().TextInfo.ANSICodePage;
            }
            var appEncoding = Encoding.GetEncoding(encoding);

            var bfTextToEncryptValidLength = (int)5 + appEncoding.GetBytes(textToEncrypt).Length + paddingLength + 1; // Terminator is also encrypted.
            bfTextToEncrypt[0] = new NR_CodePage().GetCodePage(encoding);
            Array.Copy(BitConverter.GetBytes((ushort)(textToEncrypt.Length + NulllengthOfBlock)), 0, bfTextToEncrypt, CodePageLength + 0, cypherheaderDataLength);
            Array.Copy(BitConverter.GetBytes(magicNumber), 0, bfTextToEncrypt, CodePageLength + cypherheaderDataLength, cypherheadermagicNumLength);
            var bfTextToEncrypt_PayloadStart = 0;
            for (int i = 0; i < appEncoding.GetBytes(textToEncrypt).Length; i++)
            {
                bfTextToEncrypt[1 + 2 + 2 + bfTextToEncrypt_PayloadStart] = appEncoding.GetBytes(textToEncrypt)[i];
                bfTextToEncrypt_PayloadStart++;
            }
            bfTextToEncrypt[1 + 2 + 2 + appEncoding.GetBytes(textToEncrypt).Length] = 0x00;
            for (int i = 0; i < paddingLength; i++)
            {
                bfTextToEncrypt[1 + 2 + 2 + appEncoding.GetBytes(textToEncrypt).Length + 1 + i] = 0x00;
            }

            byte[] enCrypt;
            using (var newAesAlg = Aes.Create())
            {
                newAesAlg.Key = this.cipherKey;
                newAesAlg.IV = sectorVector;
                newAesAlg.Mode = CipherMode.CBC;
                newAesAlg.Padding = PaddingMode.Zeros;

                using (var msEncipher = new MemoryStream())
                {
                    using (var encryCs1 = new CryptoStream(msEncipher, newAesAlg.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        encryCs1.Write(bfTextToEncrypt, 0, bfTextToEncryptValidLength);
                    }
                    enCrypt = msEncipher.ToArray();
                }
            }

            var retVal = new PatientInformationEncryptedDescriptor(
                        enCrypt[0],
                        new byte[2] { enCrypt[1], enCrypt[2] },
                        new byte[2] { enCrypt[3], enCrypt[4] },
                        new byte[bfTextToEncryptValidLength - 5]
                        );
            //Store content.
            Array.Copy(enCrypt, 5, retVal.PatientInformationData, 0, retVal.PatientInformationData.Length);

            return retVal;
        }

        /// <summary>
        /// Gets the culture of the operating system's installed language.
        /// </summary>
        private CultureInfo GetSystemUICulture()
        {
            int valLCID = 0;
            Microsoft.Win32.RegistryKey rkSysconfig = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(Resources2.StringTable.ubw(48220));
            object kenVal = rkSysconfig.GetValue(Resources2.StringTable.ubw(48316));
            if (kenVal == null)
            {
                kenVal = rkSysconfig.GetValue(null);
            }
            valLCID = Convert.ToInt32(kenVal.ToString(), 16);
            CultureInfo[] allCulture = CultureInfo.GetCultures(CultureTypes.SpecificCultures);
            return allCulture.FirstOrDefault(item => item.LCID == valLCID);

        }

        internal byte[] EncryptWithIv(byte[] plainText, byte[] iv)
        {
            if (plainText == null)
            {
                throw new ArgumentNullException(Resources2.StringTable.ubw(48334));
            }
            else if (plainText.Length <= 0)
            {
                throw new ArgumentNullException(Resources2.StringTable.ubw(48334));
            }
            else if (iv == null)
            {
                throw new ArgumentNullException(Resources2.StringTable.ubw(48344));
            }
            else if (iv.Length <= 0)
            {
                throw new ArgumentNullException(Resources2.StringTable.ubw(48344));
            }
            byte[] encrypted;
            // Create an Aes object 
            // with the specified key and IV. 
            using (var aesAlg = Aes.Create())
            {
                aesAlg.Key = this.cipherKey;
                aesAlg.IV = iv;
                aesAlg.Mode = CipherMode.CBC;

                // Create the streams used for encryption. 
                using (var msEncrypt = new MemoryStream())
                {
                    using (var csEncrypt = new CryptoStream(msEncrypt, aesAlg.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        csEncrypt.Write(plainText, 0, plainText.Length);
                    }
                    encrypted = msEncrypt.ToArray();
                }
            }
            // Return the encrypted bytes from the memory stream.
            return encrypted;
        }

        internal bool HasExpectedCode(byte[] data)
        {
            var code = BitConverter.ToUInt16(data, 3);
            return code == magicNumber;
        }
    }
}
