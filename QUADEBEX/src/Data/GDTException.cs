/*
 * Carries a failure together with a GDTExceptionType severity, so code that catches or receives it
 * can tell Critical from Descriptive cases; the message and inner exception go to the base
 * Exception unchanged.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;


namespace QUADEBEX.Data {
    public class GDTException : Exception {
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public GDTException(string message, Exception innerException, GDTExceptionType exceptionType)
            : base(message, innerException) {
            _ExceptionType = exceptionType;
        }

        #region "Properties"
        /// <summary>
        /// Set by the constructor, but the public setter lets the severity change afterwards.
        /// </summary>
        private GDTExceptionType _ExceptionType;
        public GDTExceptionType ExceptionType
        {
            [DebuggerStepThrough]
            [MethodImplAttribute(MethodImplOptions.NoInlining)]
            get {
                return _ExceptionType;
            }
            [DebuggerStepThrough]
            [MethodImplAttribute(MethodImplOptions.NoInlining)]
            set {
				_ExceptionType = value;
			}
        }
		#endregion
    }
}
