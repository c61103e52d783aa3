/*
 * Keeps a bounded history of undo snapshots in a lazily created singleton and reports the step
 * count and an undo-available flag to bindings through PropertyChanged. RecordSnapshot pushes a
 * snapshot, and Undo pops and applies the newest one, both under a lock on the current stack.
 * Clear empties the history and picks its capacity from the loaded file's duration. Creating the
 * instance subscribes to the Nerves file-loading, file-loaded and file-analyzed events, and each
 * of them clears the history.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Threading;
using VALLEVEX.Data;
using VALLEVEX.Data.Collections;
using VALLEVEX.Data.Static;
using VALLEVEX.IO.Serialization.Events;
using VALLEVEX.IO.Serialization.NoisyRegions;
using VALLEVEX.IO.Serialization.TemplatesAndBeats;
using VALLEVEX.Viewers.TemplatesViewer;
using UndoSnapshots;

namespace VALLEVEX.Data.Tools.Undo
{
    public sealed class UndoManager : INotifyPropertyChanged
    {

        #region Fields

        private static readonly object syncRoot = new object();

        private static UndoManager instance;

        /// <summary>
        /// SetStackLimit swaps in a new stack, so this capacity of 5 holds only until Clear runs
        /// with a file loaded.
        /// </summary>
        private static LimitedStack<UndoSnapshot> stack = new LimitedStack<UndoSnapshot>(5);

        /// <summary>
        /// Set to true while Undo runs and reset in its finally block, including on the early
        /// returns.
        /// </summary>
        public static volatile bool IsBusy;

        private int steps;

        private bool canUndo;

        //Events

        private readonly SmartWeakEvent.FastSmartWeakEvent<PropertyChangedEventHandler> mPropertyChanged;

        #endregion

        #region Properties

        public static UndoManager Instance
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                lock (syncRoot)
                {
                    // The Nerves handlers are attached only once, when the instance is first
                    // built, so the static handlers can rely on instance being set.
                    if (instance == null)
                    {
                        instance = new UndoManager();
                        Nerves.NewFileLoading += NewFileLoading;
                        Nerves.NewFileLoaded += NewFileLoaded;
                        Nerves.FileAnalyzed += FileAnalyzed;
                    }
                    return instance;
                }
            }
        }

        public int Steps
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return steps; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                steps = value;
                OnPropertyChanged("Steps");
                // CanUndo follows Steps: a count of 0 turns it off and any positive count turns it
                // on.
                CanUndo = steps > 0;
            }
        }

        public bool CanUndo
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return canUndo; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                bool changed = canUndo != value;
                canUndo = value;
                // PropertyChanged for CanUndo is raised only on a real change, unlike Steps, which
                // notifies on every set.
                if (!changed)
                    return;
                OnPropertyChanged("CanUndo");
            }
        }

        #endregion

        #region Constructors

        [MethodImpl(MethodImplOptions.NoInlining)]
        private UndoManager()
        {
            mPropertyChanged = new SmartWeakEvent.FastSmartWeakEvent<PropertyChangedEventHandler>();
            // This runs while instance is still null, so the SetStackLimit call inside Clear does
            // not reset Steps here. Clear has already set it to the empty count.
            Clear();
        }

        #endregion

        #region Methods

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void RecordSnapshot()
        {
            lock (stack)
            {
                MainWindow.Instance.Yield(1000L);
                stack.Push(new UndoSnapshot());
                Steps = stack.Count;
            }
        }

        /// <summary>
        /// The event viewer's name for RecordSnapshot.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void SaveState()
        {
            RecordSnapshot();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool Undo()
        {
            try
            {
                lock (stack)
                {
                    IsBusy = true;
                    if (stack.Count <= 0) return false;
                    // Undo is refused while the templates viewer is in Editor mode or no file is
                    // initialized, and the snapshot stays on the stack.
                    if (MainWindow.Instance.templatesViewer.ViewMode == ViewModes.Editor) return false;
                    if (!FileData.IsInitialized) return false;
                    MainWindow.Instance.Yield(1000L);
                    UndoSnapshot undoData = stack.Pop();
                    undoData.Undo();
                    Nerves.BeatDeletedTrigger();
                    // A full collection and a finalizer wait run after the snapshot has replaced
                    // the globals and before Steps is updated.
                    GC.Collect();
                    GC.WaitForPendingFinalizers();
                    Steps = stack.Count;
                    return true;
                }
            }
            finally
            {
                IsBusy = false;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void Clear()
        {
            while (stack.Count > 0)
            {
                // Each snapshot's collections are cleaned as it is popped, not just dropped along
                // with the stack.
                stack.Pop().CleanCollections();
            }
            stack.Clear();
            Steps = stack.Count;
            if (FileData.IsInitialized)
            {
                // The duration in seconds is compared with 7.1 days (613,440 s). Longer files keep
                // one undo step, and all others keep five.
                if (FileData.ChannelLength / FileData.SampleRate > TimeSpan.FromDays(7.1).TotalSeconds)
                {
                    SetStackLimit(1);
                }
                else
                {
                    SetStackLimit(5);
                }
            }
            // The collection is queued at background priority on the calling thread's dispatcher
            // instead of running inline.
            Dispatcher.CurrentDispatcher.BeginInvoke(new Action(() => GC.Collect()),
                DispatcherPriority.Background, new object[0]);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetStackLimit(int maxItemCount)
        {
            UndoManager.stack = new LimitedStack<UndoSnapshot>(maxItemCount);
            if (instance != null)
                instance.Steps = 0;
        }

        #endregion

        #region EventHandlers & EventRaisers
        #region Event PropertyChanged

        public event PropertyChangedEventHandler PropertyChanged
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            add { mPropertyChanged.Add(value); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            remove { mPropertyChanged.Remove(value); }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnPropertyChanged(string propertyName)
        {
            mPropertyChanged.Raise(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
        #endregion

        #region EventReceivers

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void NewFileLoaded(object sender, EventArgs e)
        {
            // Each file notification resets the history. instance is non-null here because the
            // handlers are attached only after it is created.
            instance.Clear();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void NewFileLoading(object sender, EventArgs e)
        {
            instance.Clear();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void FileAnalyzed(object sender, EventArgs e)
        {
            instance.Clear();
        }

        #endregion
    }
}
