/*
 * Publishes the outcome of an import as a static event. ImportCompleteRaise wraps a parsed
 * FieldsCollection in ImportEventArgs and calls each subscribed handler synchronously on the
 * caller's thread with a null sender. It then returns the Handled flag as the handlers left it.
 * Subscriptions live in one process-wide static delegate, so a handler stays attached until it is
 * removed.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Runtime.CompilerServices;

namespace QUADEBEX.Handlers {
    public static class DataHandlers {

        public class ImportEventArgs : EventArgs { 
			private QUADEBEX.Data.FieldsCollection _ParsedFieldsCollection;
			[DebuggerStepThrough]
            [MethodImplAttribute(MethodImplOptions.NoInlining)]
            public ImportEventArgs(QUADEBEX.Data.FieldsCollection ParsedFieldsCollection) {
				this._ParsedFieldsCollection = ParsedFieldsCollection;
			}
			public QUADEBEX.Data.FieldsCollection ParsedFieldsCollection
			{
				[DebuggerStepThrough]
                [MethodImplAttribute(MethodImplOptions.NoInlining)]
                get {
					return this._ParsedFieldsCollection;
				}
				[DebuggerStepThrough]
                [MethodImplAttribute(MethodImplOptions.NoInlining)]
                set {
					this._ParsedFieldsCollection = value;
				}
			}
			/// <summary>
			/// Starts false; all handlers share one args object, so a later handler can overwrite
			/// what an earlier one set.
			/// </summary>
			private bool _Handled;
			public bool Handled
			{
				[DebuggerStepThrough]
                [MethodImplAttribute(MethodImplOptions.NoInlining)]
                get {
					return this._Handled;
				}
				[DebuggerStepThrough]
                [MethodImplAttribute(MethodImplOptions.NoInlining)]
                set {
					this._Handled = value;
				}
			}
		} 
        #region Events
		private static EventHandler<ImportEventArgs> ImportCompleteEvent;
		public static event EventHandler<ImportEventArgs> ImportComplete
		{
			// Synchronized on a static accessor locks on the DataHandlers type, so concurrent add
			// and remove calls cannot lose each other's Combine or Remove result.
			[MethodImplAttribute(MethodImplOptions.NoInlining | MethodImplOptions.Synchronized)]
			add {
				ImportCompleteEvent = (EventHandler<ImportEventArgs>)Delegate.Combine(ImportCompleteEvent, value);
			}
			[MethodImplAttribute(MethodImplOptions.NoInlining | MethodImplOptions.Synchronized)]
			remove {
				ImportCompleteEvent = (EventHandler<ImportEventArgs>)Delegate.Remove(ImportCompleteEvent, value);
			}
		}

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public static bool ImportCompleteRaise(Data.FieldsCollection parsedFieldsCollection) {
            // With no subscribers nothing is raised and false is returned, the same answer as an
            // unhandled import.
            if (ImportCompleteEvent != null) {
                ImportEventArgs e = new ImportEventArgs(parsedFieldsCollection);
                ImportCompleteEvent(null, e);
                // Written only after every handler has returned; an unnamed thread contributes
                // nothing before the text.
                Trace.WriteLine(Thread.CurrentThread.Name + "Handler is being raised.");
                return e.Handled;
            } else {
                return false;
            }

        }
		#endregion
    }
}
