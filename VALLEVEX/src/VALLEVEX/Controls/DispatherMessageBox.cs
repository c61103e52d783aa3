/*
 * Static wrappers around the WPF MessageBox.Show overloads that can be called from any thread.
 * Each overload checks whether the caller is on the owning window's dispatcher thread. If it is,
 * it shows the box directly. If not, it runs the same call synchronously on that thread through
 * Dispatcher.Invoke and hands the result back. The overloads without an owner use
 * MainWindow.Instance both as the owner and for the thread check, so MainWindow.Instance must be
 * set before any of them is called.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using System.Runtime.CompilerServices;

namespace VALLEVEX.Controls {
    /// <summary>
    /// All members are static and keep no state; every call forwards its arguments unchanged to
    /// MessageBox.Show, directly or through an owner overload of this class.
    /// </summary>
    public class DispatherMessageBox {
        
        /// <summary>
        /// The attribute stops the JIT from inlining this method, so each overload keeps its own
        /// frame in stack traces.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static MessageBoxResult Show(String messageBoxText) {
            // CheckAccess is true only on the thread that owns the main window's dispatcher, where
            // the box can be shown directly with the main window as its parent.
            if(MainWindow.Instance.Dispatcher.CheckAccess()) {
                return MessageBox.Show(MainWindow.Instance, messageBoxText);
            } else {
                // Invoke blocks the calling thread until the delegate has run on the UI thread,
                // which means until the user closes the box. The explicit Func cast picks a
                // delegate type Invoke can call, and Invoke returns object, so its result is cast
                // back to MessageBoxResult.
                return (MessageBoxResult)MainWindow.Instance.Dispatcher.Invoke(DispatcherPriority.Normal, (Func<MessageBoxResult>)delegate() {
                    return MessageBox.Show(MainWindow.Instance, messageBoxText);
                });
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static MessageBoxResult Show(String messageBoxText, String caption) {
            if(MainWindow.Instance.Dispatcher.CheckAccess()) {
                // This forwards to the owner overload that takes a caption. On this branch that
                // overload's own CheckAccess is true, so it calls MessageBox.Show directly.
                return DispatherMessageBox.Show(MainWindow.Instance, messageBoxText, caption);
            } else {
                return (MessageBoxResult)MainWindow.Instance.Dispatcher.Invoke(DispatcherPriority.Normal, (Func<MessageBoxResult>)delegate() {
                    // Trace for a worker thread: CheckAccess is false, so the delegate is queued
                    // at Normal priority. On the UI thread it calls the owner overload, which now
                    // passes its check and shows the box. The button the user picks returns
                    // through Invoke to the waiting worker.
                    return DispatherMessageBox.Show(MainWindow.Instance, messageBoxText, caption);
                });
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static MessageBoxResult Show(Window owner, String messageBoxText) {
            // Here the check uses the dispatcher of the given owner rather than the main window's,
            // so owner must be non-null and belong to a running dispatcher thread.
            if(owner.Dispatcher.CheckAccess()) {
                return MessageBox.Show(owner, messageBoxText);
            } else {
                // The closure captures owner and messageBoxText, so the UI thread sees the same
                // values the caller passed.
                return (MessageBoxResult)owner.Dispatcher.Invoke(DispatcherPriority.Normal, (Func<MessageBoxResult>) delegate() {
                    return MessageBox.Show(owner, messageBoxText);
                });
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static MessageBoxResult Show(String messageBoxText, String caption, MessageBoxButton button) {
            if(MainWindow.Instance.Dispatcher.CheckAccess()) {
                // Same routing as the caption-only overload, with button also passed to the owner
                // overload.
                return DispatherMessageBox.Show(MainWindow.Instance, messageBoxText, caption, button);
            } else {
                return (MessageBoxResult)MainWindow.Instance.Dispatcher.Invoke(DispatcherPriority.Normal, (Func<MessageBoxResult>)delegate() {
                    return DispatherMessageBox.Show(MainWindow.Instance, messageBoxText, caption, button);
                });
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static MessageBoxResult Show(Window owner, String messageBoxText, String caption) {
            if(owner.Dispatcher.CheckAccess()) {
                return MessageBox.Show(owner, messageBoxText, caption);
            } else {
                return (MessageBoxResult)owner.Dispatcher.Invoke(DispatcherPriority.Normal, (Func<MessageBoxResult>)delegate() {
                    return MessageBox.Show(owner, messageBoxText, caption);
                });
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static MessageBoxResult Show(String messageBoxText, String caption, MessageBoxButton button, MessageBoxImage icon) {
            if(MainWindow.Instance.Dispatcher.CheckAccess()) {
                // The icon is passed through untouched; the owner overload at the same arity does
                // the actual call.
                return DispatherMessageBox.Show(MainWindow.Instance, messageBoxText, caption, button, icon);
            } else {
                return (MessageBoxResult)MainWindow.Instance.Dispatcher.Invoke(DispatcherPriority.Normal, (Func<MessageBoxResult>)delegate() {
                    return DispatherMessageBox.Show(MainWindow.Instance, messageBoxText, caption, button, icon);
                });
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static MessageBoxResult Show(Window owner, String messageBoxText, String caption, MessageBoxButton button) {
            if(owner.Dispatcher.CheckAccess()) {
                return MessageBox.Show(owner, messageBoxText, caption, button);
            } else {
                return (MessageBoxResult)owner.Dispatcher.Invoke(DispatcherPriority.Normal, (Func<MessageBoxResult>)delegate() {
                    return MessageBox.Show(owner, messageBoxText, caption, button);
                });
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static MessageBoxResult Show(String messageBoxText, String caption, MessageBoxButton button, MessageBoxImage icon, MessageBoxResult defaultResult) {
            if(MainWindow.Instance.Dispatcher.CheckAccess()) {
                // The unqualified Show resolves to the owner overload of this class that takes
                // defaultResult, not to MessageBox.Show.
                return Show(MainWindow.Instance, messageBoxText, caption, button, icon, defaultResult);
            } else {
                return (MessageBoxResult)MainWindow.Instance.Dispatcher.Invoke(DispatcherPriority.Normal, (Func<MessageBoxResult>)delegate() {
                    return Show(MainWindow.Instance, messageBoxText, caption, button, icon, defaultResult);
                });
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static MessageBoxResult Show(Window owner, String messageBoxText, String caption, MessageBoxButton button, MessageBoxImage icon) {
            if(owner.Dispatcher.CheckAccess()) {
                return MessageBox.Show(owner, messageBoxText, caption, button, icon);
            } else {
                return (MessageBoxResult)owner.Dispatcher.Invoke(DispatcherPriority.Normal, (Func<MessageBoxResult>)delegate() {
                    return MessageBox.Show(owner, messageBoxText, caption, button, icon);
                });
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static MessageBoxResult Show(String messageBoxText, String caption, MessageBoxButton button, MessageBoxImage icon, MessageBoxResult defaultResult, MessageBoxOptions options) {
            if(MainWindow.Instance.Dispatcher.CheckAccess()) {
                // With options passed through, this overload ends in the seven-argument owner
                // overload at the end of the class.
                return DispatherMessageBox.Show(MainWindow.Instance, messageBoxText, caption, button, icon, defaultResult, options);
            } else {
                return (MessageBoxResult)MainWindow.Instance.Dispatcher.Invoke(DispatcherPriority.Normal, (Func<MessageBoxResult>)delegate() {
                    return DispatherMessageBox.Show(MainWindow.Instance, messageBoxText, caption, button, icon, defaultResult, options);
                });
            }
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public static MessageBoxResult Show(Window owner, String messageBoxText, String caption, MessageBoxButton button, MessageBoxImage icon, MessageBoxResult defaultResult) {
            if(owner.Dispatcher.CheckAccess()) {
                // defaultResult is the result MessageBox.Show uses as the default button, and it
                // is passed as given.
                return MessageBox.Show(owner, messageBoxText, caption, button, icon, defaultResult);
            } else {
                return (MessageBoxResult)owner.Dispatcher.Invoke(DispatcherPriority.Normal, (Func<MessageBoxResult>)delegate() {
                    return MessageBox.Show(owner, messageBoxText, caption, button, icon, defaultResult);
                });
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static MessageBoxResult Show(Window owner, String messageBoxText, String caption, MessageBoxButton button, MessageBoxImage icon, MessageBoxResult defaultResult, MessageBoxOptions options) {
            if(owner.Dispatcher.CheckAccess()) {
                // This is the fullest form; every owner-less overload with options ends here after
                // the main-window thread check.
                return MessageBox.Show(owner, messageBoxText, caption, button, icon, defaultResult, options);
            } else {
                return (MessageBoxResult)owner.Dispatcher.Invoke(DispatcherPriority.Normal, (Func<MessageBoxResult>)delegate() {
                    return MessageBox.Show(owner, messageBoxText, caption, button, icon, defaultResult, options);
                });
            }
        }
    }
}
