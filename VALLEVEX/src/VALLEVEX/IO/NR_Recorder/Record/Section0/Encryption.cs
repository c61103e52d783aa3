/*
 * Holds the encryption fields of a record header buffer: a flag byte at offset 68, a 16-byte key
 * at 69 to 84, and a 64-byte password block at 85 to 148. The constructor only keeps a reference
 * to the buffer and allocates zeroed arrays. LoadKeyMaterial must run before the properties hold
 * record data, and PasswordManager.IsPasswordCorrect reads EncryptionKey and EncryptionPassword
 * from this object.
 */
using System;

namespace VALLEVEX.IO.NR_Recorder.Record.Section0
{
    public class Encryption
    {
        byte[] _dataBuffer;
        int _EncryptionEnable_BufIndex = 68;
        int _KEY_BUFIndex = 69;
        int _PassWord_BufIndex = 85;
        byte _EncryptionEnable;
        byte[] _EncryptionKey;
        byte[] _EncryptionPassword;

        public byte EncryptionEnable
        {
            get { return _EncryptionEnable; }
            private set { _EncryptionEnable = value; }
        }

        public byte[] EncryptionKey
        {
            get { return _EncryptionKey; }
            private set { _EncryptionKey = value; }
        }

        public byte[] EncryptionPassword
        {
            get { return _EncryptionPassword; }
            private set { _EncryptionPassword = value; }
        }

        public Encryption(byte[] dataBuffer)
        {
            InitializeBufferIndexes();
            _dataBuffer = dataBuffer;
            EncryptionKey = new byte[16];
            EncryptionPassword = new byte[64];
        }

        private void InitializeBufferIndexes()
        {
            _EncryptionEnable_BufIndex = 68;
            _KEY_BUFIndex = 69;
            _PassWord_BufIndex = 85;
        }

        /// <summary>
        /// Reads the array held since construction, so it sees any changes made to that array after
        /// construction. The buffer needs at least 149 bytes, or Array.Copy throws.
        /// </summary>
        internal void LoadKeyMaterial()
        {
            EncryptionEnable = _dataBuffer[_EncryptionEnable_BufIndex];
            CopyEncryptionKey();
            CopyEncryptionPassword();
        }

        private void CopyEncryptionKey()
        {
            // The copy length comes from the destination array, so exactly 16 bytes are taken,
            // starting at offset 69.
            Array.Copy(_dataBuffer, _KEY_BUFIndex, EncryptionKey, 0, EncryptionKey.Length);
        }

        private void CopyEncryptionPassword()
        {
            Array.Copy(_dataBuffer, _PassWord_BufIndex, EncryptionPassword, 0, EncryptionPassword.Length);
        }
    }
}
