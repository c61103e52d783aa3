using System;
using System.Collections.Generic;
using VALLEVEX.Data.Collections;
using VALLEVEX.Data.Objects;

namespace VALLEVEX.Data.Static
{
    /// <summary>
    /// The beats, templates, events, HR/RR series and noisy regions of the open recording, and the
    /// edits made on them. In the edits, undoDoSave records an undo step first and notify tells
    /// the screens (Nerves.BeatDeletedTrigger) afterwards.
    /// </summary>
    public static partial class Collections
    {
        /// <summary>Which noisy-region list an edit goes to.</summary>
        public enum NoisyRegionCollectionType
        {
            Analysis = 0,
            PreAnalysis = 1,
            Both = 2
        }

        public static BeatCollection GlobalBeatsList = new BeatCollection();
        public static TemplateCollection GlobalTemplatesList = new TemplateCollection();

        /// <summary>The events shown, one collection per event type.</summary>
        public static List<EventCollection> GlobalEventCollectionList = new List<EventCollection>();
        /// <summary>The events kept for the study, by type; the shown ones are rebuilt from them.</summary>
        public static Dictionary<EventType, EventCollection> GlobalKeptEventCollectionList = new Dictionary<EventType, EventCollection>();
        public static List<EventCollection> GlobalDeletedEventCollectionList = new List<EventCollection>();

        public static HrCollection GlobalHRCollection = new HrCollection();
        public static RrCollection GlobalRRCollection = new RrCollection(false);

        /// <summary>Noise found by the analysis, and noise marked before the analysis.</summary>
        public static NoisyRegionCollection GlobalNoisyRegionCollection = new NoisyRegionCollection();
        public static NoisyRegionCollection GlobalPreAnalysysNoisyRegionCollection = new NoisyRegionCollection();

        /// <summary>Records an undo step (the undo manager's part of this class).</summary>
        static partial void RecordUndoSnapshot();

        public static void ClearAll()
        {
            GlobalBeatsList = new BeatCollection();
            GlobalTemplatesList = new TemplateCollection();
            GlobalEventCollectionList = new List<EventCollection>();
            GlobalKeptEventCollectionList = new Dictionary<EventType, EventCollection>();
            GlobalDeletedEventCollectionList = new List<EventCollection>();
            GlobalHRCollection = new HrCollection();
            GlobalRRCollection = new RrCollection(false);
            GlobalNoisyRegionCollection = new NoisyRegionCollection();
            GlobalPreAnalysysNoisyRegionCollection = new NoisyRegionCollection();
        }

        /// <summary>
        /// Rebuilds the shown events from the kept ones: one collection per event type (All,
        /// Not_Event and Selected too), sorted by start, in report order. All keeps none of its
        /// own: it lists the events of the types it counts (all but Selected, UserDefined and
        /// Not_Event).
        /// </summary>
        public static void InitializeEventCollections()
        {
            List<EventCollection> list = new List<EventCollection>();
            foreach (EventType type in Enum.GetValues(typeof(EventType)))
            {
                EventCollection kept;
                if (!GlobalKeptEventCollectionList.TryGetValue(type, out kept))
                {
                    kept = new EventCollection(type);
                    GlobalKeptEventCollectionList.Add(type, kept);
                }
                EventCollection shown = new EventCollection(type, kept.Count);
                shown.AddRange(kept);
                shown.Sort();
                shown.ModifiedValue = kept.ModifiedValue;
                list.Add(shown);
            }
            EventCollection all = list.Find(c => c.eventType == EventType.All);
            all.ClearUnselected();
            foreach (EventCollection counted in list)
                if (counted.eventType != EventType.All && counted.eventType != EventType.Selected && counted.eventType != EventType.UserDefined && counted.eventType != EventType.Not_Event)
                    all.AddRange(counted);
            all.Sort();
            list.Sort(new sortByEventCollectionByType());
            GlobalEventCollectionList = list;
        }

        /// <summary>
        /// The HR or RR extremes that follow the beats become the only kept events of their type,
        /// printed as the events they replace were (printed when there were none); a null extreme
        /// (one the user set) leaves its events as they are.
        /// </summary>
        internal static void KeepExtremes(params EventObj[] extremes)
        {
            foreach (EventObj extreme in extremes)
            {
                if (extreme == null)
                    continue;
                EventCollection kept;
                if (GlobalKeptEventCollectionList.TryGetValue(extreme.eventTypeValue, out kept) && kept.Count > 0)
                {
                    extreme.print = kept[0].print;
                    extreme.label = kept[0].label;
                }
                GlobalKeptEventCollectionList[extreme.eventTypeValue] = new EventCollection(extreme.eventTypeValue) { extreme };
            }
        }

        /// <summary>Takes the events out of the shown and kept events and lists them as deleted.</summary>
        public static void DeleteEvents(List<EventObj> events, bool undoDoSave, bool notify)
        {
            if (undoDoSave)
                RecordUndoSnapshot();
            foreach (EventObj evt in events)
            {
                EventCollection kept;
                if (GlobalKeptEventCollectionList.TryGetValue(evt.eventTypeValue, out kept))
                    kept.Remove(evt);
                EventCollection shown = GlobalEventCollectionList.Find(c => c.eventType == evt.eventTypeValue);
                if (shown != null)
                    shown.Remove(evt);
                EventCollection deleted = GlobalDeletedEventCollectionList.Find(c => c.eventType == evt.eventTypeValue);
                if (deleted == null)
                {
                    deleted = new EventCollection(evt.eventTypeValue);
                    GlobalDeletedEventCollectionList.Add(deleted);
                }
                deleted.Add(evt);
            }
            Nerves.IsModified = true;
            if (notify)
                Nerves.BeatDeletedTrigger();
        }

        /// <summary>
        /// Deletes the beats from startSample to endSample (both included) from the beat list and
        /// their templates; a template left empty is dropped. Two beats always stay (see
        /// BeatCollection.DeleteBeat).
        /// </summary>
        public static void DeleteBeatsInRange(long startSample, long endSample, bool undoDoSave, bool notify)
        {
            int first, last;
            GlobalBeatsList.GetBeatsInRange(startSample, endSample, out first, out last);
            if (first < 0)
                return;
            if (undoDoSave)
                RecordUndoSnapshot();
            for (int i = last; i >= first && GlobalBeatsList.Count > 2; i--)
            {
                Beat beat = GlobalBeatsList[i];
                GlobalBeatsList.DeleteBeat(i);
                RemoveFromTemplate(beat);
            }
            Nerves.ReCalculateEventsFlag = true;
            Nerves.IsModified = true;
            if (notify)
                Nerves.BeatDeletedTrigger();
        }

        /// <summary>Relabels the beats from startSample to endSample (both included).</summary>
        public static void ChangeBeatsAnnotation(long startSample, long endSample, Annotation newAnnotation, bool undoDoSave, bool notify)
        {
            ChangeBeatsAnnotation(GlobalBeatsList.GetBeatsInRange(startSample, endSample), newAnnotation, undoDoSave, notify);
        }

        /// <summary>
        /// Relabels the beats: each one leaves its template (dropped when left empty) and joins the
        /// hand-made template (id -2) of the new label, which is made when there is none.
        /// </summary>
        public static void ChangeBeatsAnnotation(List<Beat> beats, Annotation newAnnotation, bool undoDoSave, bool notify)
        {
            if (beats.Count == 0)
                return;
            if (undoDoSave)
                RecordUndoSnapshot();
            Template target = GlobalTemplatesList.Find(t => t.TemplateId == -2 && t.TemplateAnnotation == newAnnotation);
            if (target == null)
            {
                target = new Template(newAnnotation, -2, Template.TemplateStatus.Default);
                GlobalTemplatesList.Add(target);
            }
            foreach (Beat beat in beats)
            {
                if (beat.annotation == newAnnotation && beat.ParentTemplate != null)
                    continue;
                RemoveFromTemplate(beat);
                beat.annotation = newAnnotation;
                target.AddBeat(beat);
            }
            Nerves.ReCalculateEventsFlag = true;
            Nerves.IsModified = true;
            if (notify)
                Nerves.BeatDeletedTrigger();
        }

        /// <summary>Marks the span as noise: the beats in it are deleted.</summary>
        public static void AddNoisyRegion(long startSample, long endSample, bool undoDoSave, bool notify, NoisyRegionCollectionType type)
        {
            if (undoDoSave)
                RecordUndoSnapshot();
            if (type != NoisyRegionCollectionType.PreAnalysis)
                GlobalNoisyRegionCollection.Add(new NoisyRegion(startSample, endSample));
            if (type != NoisyRegionCollectionType.Analysis)
                GlobalPreAnalysysNoisyRegionCollection.Add(new NoisyRegion(startSample, endSample));
            DeleteBeatsInRange(startSample, endSample, false, notify);
        }

        /// <summary>Cuts the span out of the noisy regions.</summary>
        public static void RemoveNoisyRegion(long startSample, long endSample, bool undoDoSave, bool notify, NoisyRegionCollectionType type)
        {
            if (undoDoSave)
                RecordUndoSnapshot();
            if (type != NoisyRegionCollectionType.PreAnalysis)
                GlobalNoisyRegionCollection.Remove(new NoisyRegion(startSample, endSample));
            if (type != NoisyRegionCollectionType.Analysis)
                GlobalPreAnalysysNoisyRegionCollection.Remove(new NoisyRegion(startSample, endSample));
            Nerves.IsModified = true;
            if (notify)
                Nerves.BeatDeletedTrigger();
        }

        private static void RemoveFromTemplate(Beat beat)
        {
            Template template = beat.ParentTemplate;
            if (template == null)
                return;
            template.RemoveBeat(beat);
            if (template.BeatsNumber == 0)
                GlobalTemplatesList.Remove(template);
        }
    }
}
