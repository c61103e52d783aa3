/*
 * Keeps one password as Base64 DES ciphertext and turns it back into plain text on request. The
 * constructor stores a key string taken from Archiving.SerializationEngine, then encrypts the
 * given password with it. Encrypt and Decrypt both work on the shared password and keyBytes
 * fields, so the key must be set before either runs. Both directions use the first eight
 * characters of the key and the same eight-byte IV field.
 */
using System;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using System.IO;
using System.Runtime.CompilerServices;

namespace App.Encryption
{
    /// <summary>
    /// Этот класс предназначен для безопасной работы с паролями. Пароли шифруются при помощи симметричного
    /// 64-битного алгоритма работы с ключами. Пароль в памяти представлен одной строкой, которая по надобности
    /// шифруется и дешифруется.
    /// </summary>
    class PasswordEncryptor
    {
        /// <summary>
        /// Holds the password in encrypted form (EncryptedPassword), encrypted with the key in
        /// ByteArray: the program's own key, which its study archive is encrypted with too.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public PasswordEncryptor(string plainPassword)
        {
            // Must run before Encrypt, which reads keyBytes; with the two lines swapped,
            // keyData.Substring would throw on null.
            ByteArray = Archiving.SerializationEngine.ByteToStringWithPrecision(8);
            Encrypt(plainPassword);
        }

        public string EncryptedPassword
        {
            get { return password; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { password = value; }
        }
        private string password;

        public string ByteArray
        {
            get { return keyBytes; }
            // Changing the key after encryption leaves the stored ciphertext under the old key, so
            // Decrypt will then throw or return other text.
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { keyBytes = value; }
        }

        private string keyBytes;
        /// <summary>
        /// Passed as the IV to both the encryptor and the decryptor; the two must share it or the
        /// first block will not decrypt to the original bytes.
        /// </summary>
        private byte[] encrypted = new byte[] { 0, 0, 0, 0, 0, 0, 0, 0 };

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string Encrypt(string inputData)
        {
            password = Encrypt(inputData, keyBytes);
            return password;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string Encrypt(string inputData, string keyData)
        {
            try
            {
                DESCryptoServiceProvider _des = new DESCryptoServiceProvider();
                byte[] input = new byte[20];
                // DES takes exactly an 8-byte key: keyData shorter than eight characters throws
                // here, and non-ASCII characters that encode to more than eight UTF-8 bytes make
                // CreateEncryptor throw.
                input = Encoding.UTF8.GetBytes(keyData.Substring(0, 8));

                MemoryStream _ms = new MemoryStream();
                CryptoStream _mcs = new CryptoStream(_ms,
                    _des.CreateEncryptor(input, encrypted), CryptoStreamMode.Write);
                byte[] _out = Encoding.UTF8.GetBytes(inputData);
                _mcs.Write(_out, 0, _out.Length);
                _mcs.FlushFinalBlock();
                // The provider's default CBC mode with PKCS7 padding rounds up to whole 8-byte
                // blocks: "secret" (6 bytes) becomes 8 bytes, or 12 Base64 characters, while 9
                // bytes become 16, or 24 characters.
                return Convert.ToBase64String(_ms.ToArray());
            }
            catch (Exception error)
            {
                throw error;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string Decrypt()
        {
            return Decrypt(password, keyBytes);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string Decrypt(string inputData, string keyData)
        {
            try
            {
                DESCryptoServiceProvider _des = new DESCryptoServiceProvider();
                byte[] _in = new byte[20];
                _in = Encoding.UTF8.GetBytes(keyData.Substring(0, 8));

                byte[] _out = Convert.FromBase64String(inputData);
                MemoryStream _ms = new MemoryStream();
                CryptoStream _mcs = new CryptoStream(_ms,
                    _des.CreateDecryptor(_in, encrypted), CryptoStreamMode.Write);
                _mcs.Write(_out, 0, _out.Length);
                _mcs.FlushFinalBlock();
                return Encoding.UTF8.GetString(_ms.ToArray());
            }
            catch (Exception error)
            {
                throw error;
            }
        }
    }
}
