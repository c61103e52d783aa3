using System;
using VALLEVEX.Data.Collections;
using VALLEVEX.Data.Objects;
using VALLEVEX.Data.Static;

namespace VALLEVEX.Data
{
    /// <summary>
    /// The flags and events through which the screens tell each other what changed.
    /// </summary>
    public static class Nerves
    {
        /// <summary>Carries the sample the strip has selected.</summary>
        public class ActualSampleEventArgs : EventArgs
        {
            public int ActualSample { get; private set; }

            public ActualSampleEventArgs(int actualSample)
            {
                ActualSample = actualSample;
            }
        }

        private static bool reCalculateEventsFlag;

        /// <summary>The study changed since it was last saved.</summary>
        public static bool IsModified;

        /// <summary>The user confirmed the report in this session.</summary>
        public static bool IsReportConfirmedInSession;

        /// <summary>The HRV values must be computed again (set with ReCalculateEventsFlag).</summary>
        public static bool ReCalculateHRVFlag;

        public static event EventHandler NewFileLoading;
        public static event EventHandler NewFileLoaded;
        public static event EventHandler FileAnalyzed;
        public static event EventHandler BeatDeletedEventHandler;
        public static event EventHandler UserEventAddedEventHandler;
        public static event EventHandler DownloadComplete;
        public static event EventHandler CultureChangeEventHandler;
        public static event EventHandler ReCalculateEventsFlagSetHandler;
        public static event EventHandler StripActualSampleselectedEventHandler;

        /// <summary>The events and HRV values must be computed again; setting it tells the listeners.</summary>
        public static bool ReCalculateEventsFlag
        {
            get { return reCalculateEventsFlag; }
            set
            {
                reCalculateEventsFlag = value;
                if (value)
                {
                    ReCalculateHRVFlag = true;
                    Raise(ReCalculateEventsFlagSetHandler, EventArgs.Empty);
                }
            }
        }

        public static void NewFileLoadingTrigger()
        {
            Raise(NewFileLoading, EventArgs.Empty);
        }

        /// <summary>A record was read into FileData and the report; the viewers take its channels.</summary>
        public static void NewFileLoadedTrigger()
        {
            Raise(NewFileLoaded, EventArgs.Empty);
        }

        /// <summary>The analysis finished; with reCalculateEvents the events are stale.</summary>
        public static void FileAnalyzedTrigger(bool reCalculateEvents)
        {
            FileData.IsAnalised = true;
            if (reCalculateEvents)
                ReCalculateEventsFlag = true;
            Raise(FileAnalyzed, EventArgs.Empty);
        }

        /// <summary>Beats were deleted or relabelled: the events are stale.</summary>
        public static void BeatDeletedTrigger()
        {
            IsModified = true;
            ReCalculateEventsFlag = true;
            Raise(BeatDeletedEventHandler, EventArgs.Empty);
        }

        /// <summary>
        /// The user added or changed an event (or none) in the kept events: the shown events are
        /// rebuilt from them, and the listeners get it as the sender.
        /// </summary>
        public static void UserEventAddedTrigger(EventObj newEvent = null)
        {
            IsModified = true;
            Static.Collections.InitializeEventCollections();
            Raise(UserEventAddedEventHandler, EventArgs.Empty, newEvent);
        }

        public static void DownloadCompleteTrigger()
        {
            Raise(DownloadComplete, EventArgs.Empty);
        }

        public static void CultureChangeTrigger()
        {
            Raise(CultureChangeEventHandler, EventArgs.Empty);
        }

        /// <summary>
        /// Writes the events shown (Collections.GlobalEventCollectionList) back into the kept
        /// events, from which Collections.InitializeEventCollections rebuilds them.
        /// </summary>
        public static void KeepEvents()
        {
            foreach (EventCollection shown in Static.Collections.GlobalEventCollectionList)
            {
                EventCollection kept = new EventCollection(shown.eventType, shown.Count);
                kept.AddRange(shown);
                kept.ModifiedValue = shown.ModifiedValue;
                Static.Collections.GlobalKeptEventCollectionList[shown.eventType] = kept;
            }
        }

        private static void Raise(EventHandler handler, EventArgs e, object sender = null)
        {
            if (handler != null)
                handler(sender, e);
        }
    }
}
