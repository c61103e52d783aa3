/*
 * Checks whether a record's stored 64-byte password block matches one derived from a fixed
 * resource string and the record's 16-byte key. IsPasswordCorrect MD5-hashes that string.
 * SetCYP_KEY passes the hash and the record key to AESManager.EncryptWithIv and keeps the first 16
 * output bytes in CYP_KEY. GenerateEniKey then encrypts a second resource string under CYP_KEY,
 * and the first 64 bytes are compared with EncryptionPassword. CYP_KEY is null until
 * IsPasswordCorrect runs, and afterwards it holds the key derived for the last record checked.
 */
using VALLEVEX.IO.NR_Recorder.Record.AES;
using VALLEVEX.IO.NR_Recorder.Record.Section0;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace VALLEVEX.IO.NR_Recorder.Record.Password
{
    public class PasswordManager
    {
        byte[] _CYP_KEY;
        public byte[] CYP_KEY
        {
            get { return _CYP_KEY; }
            private set { _CYP_KEY = value; }
        }

        /// <summary>
        /// Returns true only when every byte of the derived key equals the byte at the same
        /// position in EncryptionPassword. Call LoadKeyMaterial on the Encryption object first,
        /// because its key and password arrays are filled only there.
        /// </summary>
        public bool IsPasswordCorrect(Encryption encryption)
        {
            string pwd = Resources2.StringTable.ubw(48352);
            byte[] pwdResult = null;
            bool result = false;

            pwdResult = encryption.EncryptionKey;
            result = true;

            byte[] eniKeyGenKey = GetMd5HashValue(pwd);
            byte[] eniKey = GenerateEniKey(eniKeyGenKey, pwdResult);

            // The loop runs over eniKey's length, which is at most 64 because of Take(64), and it
            // stops at the first byte that differs.
            for (int i = 0; i < eniKey.Length; i++)
            {
                if (eniKey[i] != encryption.EncryptionPassword[i])
                {
                    result = false;
                    break;
                }
            }

            return result;
        }

        byte[] GenerateEniKey(byte[] eniKeyGenKey, byte[] saltByte)
        {
            SetCYP_KEY(eniKeyGenKey, saltByte);

            AESManager aes = new AESManager();
            string pwd = Resources2.StringTable.ubw(48382);
            byte[] addByte;

            byte[] eniKey = Encoding.ASCII.GetBytes(pwd);
            // The two appended bytes are 0x00 followed by 0xCC, and they go after the ASCII bytes
            // of the second string before encryption.
            addByte = new byte[2];
            addByte[1] = 0xCC;

            byte[] addArray = eniKey.Concat(addByte).ToArray();

            eniKey = (byte[])aes.EncryptWithIv(addArray, CYP_KEY);
            return eniKey.Skip(0).Take(64).ToArray();
        }

        void SetCYP_KEY(byte[] keyGenKey, byte[] saltByte)
        {
            AESManager aes = new AESManager();

            byte[] encrypted = (byte[])aes.EncryptWithIv(keyGenKey, saltByte);

            CYP_KEY = encrypted.Skip(0).Take(16).ToArray();
        }

        byte[] GetMd5HashValue(string pwd)
        {
            byte[] md5Key = null;

            using (MD5 md5 = MD5.Create())
            {
                byte[] pwdByteArray = Encoding.ASCII.GetBytes(pwd);
                md5Key = md5.ComputeHash(pwdByteArray);
            }
            return md5Key;
        }
    }
}
