/*
 * Broadcasts GDTException instances through a static event. GDTExceptionHandlerRaise wraps the
 * exception in GDTExceptionEventArgs and invokes subscribers synchronously with a null sender, and
 * it does nothing when none are attached.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace QUADEBEX.Handlers {
    public static class ErrorHandlers {
        public class GDTExceptionEventArgs : EventArgs {
            private Data.GDTException _GdtException;
            public Data.GDTException GdtException {
				[DebuggerStepThrough]
[MethodImplAttribute(MethodImplOptions.NoInlining)]
get {
					return this._GdtException;
				}
				[DebuggerStepThrough]
[MethodImplAttribute(MethodImplOptions.NoInlining)]
set {
					this._GdtException = value;
				}
			}
		} 
        #region Events
		/// <summary>
		/// Typed as plain EventHandler, so subscribers receive EventArgs and must cast it to
		/// GDTExceptionEventArgs to reach the exception.
		/// </summary>
		private static EventHandler GDTExceptionHandlerEvent;
		public static event EventHandler GDTExceptionHandler
		{
			// Locks on the ErrorHandlers type, so concurrent subscribe and unsubscribe calls are
			// serialized.
			[MethodImplAttribute(MethodImplOptions.NoInlining | MethodImplOptions.Synchronized)]
			add {
				GDTExceptionHandlerEvent = (EventHandler)Delegate.Combine(GDTExceptionHandlerEvent, value);
			}
			[MethodImplAttribute(MethodImplOptions.NoInlining | MethodImplOptions.Synchronized)]
			remove {
				GDTExceptionHandlerEvent = (EventHandler)Delegate.Remove(GDTExceptionHandlerEvent, value);
			}
		}
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
        public static void GDTExceptionHandlerRaise(QUADEBEX.Data.GDTException exception)
        {
			if (GDTExceptionHandlerEvent != null) {
				GDTExceptionEventArgs e = new GDTExceptionEventArgs { GdtException = exception };
				GDTExceptionHandlerEvent(null, e);
			}
		}
		#endregion
    }
}
