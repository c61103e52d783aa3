using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace QUADEBEX.Data {
    /// <summary>
    /// One GDT line: a three-digit length, the four-digit code, the value and CR LF. The code is
    /// left empty here; a FieldsCollection fills it from the FK when the field is added.
    /// </summary>
    [Serializable]
    public class Field {
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public Field(FK ForeinKey) {
            _FK = ForeinKey;
            _FKCode = String.Empty;
            _Value = String.Empty;
        }

        private FK _FK;
        public FK FK {
            [DebuggerStepThrough]
            [MethodImplAttribute(MethodImplOptions.NoInlining)]
            get {
                return _FK;
            }
        }

        private string _FKCode;
        public string FKCode {
            [DebuggerStepThrough]
            [MethodImplAttribute(MethodImplOptions.NoInlining)]
            get {
                return _FKCode;
            }
            [DebuggerStepThrough]
            [MethodImplAttribute(MethodImplOptions.NoInlining)]
            set {
                _FKCode = value;
            }
        }

        private string _Value;
        public string Value {
            [DebuggerStepThrough]
            [MethodImplAttribute(MethodImplOptions.NoInlining)]
            get {
                return _Value;
            }
            [DebuggerStepThrough]
            [MethodImplAttribute(MethodImplOptions.NoInlining)]
            set {
                _Value = value;
            }
        }

        /// <summary>
        /// True once the field holds a non-empty value.
        /// </summary>
        public bool IsInitialized {
            [MethodImplAttribute(MethodImplOptions.NoInlining)]
            get {
                return !String.IsNullOrEmpty(_Value);
            }
        }

        /// <summary>
        /// 3 length + 4 code + value + 2-character line ending, as the Reader counts it.
        /// </summary>
        public int FieldLength {
            [MethodImplAttribute(MethodImplOptions.NoInlining)]
            get {
                return 3 + 4 + _Value.Length + 2;
            }
        }

        public string SerializableField {
            [MethodImplAttribute(MethodImplOptions.NoInlining)]
            get {
                return FieldLength.ToString("000") + _FKCode + _Value + "\r\n";
            }
        }
    }
}
