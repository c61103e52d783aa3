using System;
using System.Collections.Generic;
using System.Linq;
using ECGalgProc.Detection.Data.Analysis;
using VALLEVEX.Data.Collections;
using VALLEVEX.Data.Objects;
using VALLEVEX.Detection;

namespace VALLEVEX.Data.Static
{
    /// <summary>The analysis's part of this class: its results become the collections.</summary>
    public static partial class Collections
    {
        /// <summary>
        /// Takes the merged results of the analysis helper: the beats (in sample order) and their
        /// templates, the noisy regions found (added to those marked before) and the events, which
        /// become the kept events and are shown. The results hold one shift and one ST value per
        /// beat; each channel of the beat gets it.
        /// </summary>
        public static void UpdateCollectionsFromObject(AnalyseOfflineResultsContainer results)
        {
            Dictionary<uint, Template> templates = new Dictionary<uint, Template>();
            GlobalBeatsList = new BeatCollection(results.refSampleArray.Length);
            GlobalTemplatesList = new TemplateCollection();
            for (int i = 0; i < results.refSampleArray.Length; i++)
            {
                Beat beat = new Beat(results.refSampleArray[i], results.hShiftInTemlateArray[i], (Annotation)results.annotationArray[i], FileData.Channels);
                beat.qt = results.qtArray[i];
                for (int c = 0; c < FileData.Channels; c++)
                {
                    beat.vShift[c] = results.vShiftInTemplateArray[i];
                    beat.st[c] = results.stArray[i];
                }
                GlobalBeatsList.Add(beat);

                Template template;
                if (!templates.TryGetValue(results.templateIDArray[i], out template))
                {
                    template = new Template(beat.annotation, (int)results.templateIDArray[i], Template.TemplateStatus.Default);
                    templates.Add(results.templateIDArray[i], template);
                    GlobalTemplatesList.Add(template);
                }
                template.BEATsList.AddBeatNoSort(beat);
            }
            ALG.InitBeats(GlobalBeatsList);

            for (int r = 0; r < results.noisyRegionStartArray.Length; r++)
                GlobalNoisyRegionCollection.Add(new NoisyRegion(results.noisyRegionStartArray[r], results.noisyRegionEndArray[r]));

            List<EventObj> events = new List<EventObj>();
            for (int e = 0; e < results.eventTypeArray.Length; e++)
                events.Add(AnalysisEvent((EventType)results.eventTypeArray[e], GlobalBeatsList[(int)results.eventStartBeatIndexArray[e]], GlobalBeatsList[(int)results.eventEndBeatIndexArray[e]]));
            GlobalKeptEventCollectionList = new Dictionary<EventType, EventCollection>();
            GlobalDeletedEventCollectionList = new List<EventCollection>();
            PutAnalysisEvents(events, true);
            InitializeEventCollections();
        }

        /// <summary>An event the analysis found, from the beat at first to the beat at last.</summary>
        internal static EventObj AnalysisEvent(EventType type, Beat first, Beat last)
        {
            return new EventObj(first.refSample, last.refSample, false, string.Empty, type, EventSources.Analysis);
        }

        /// <summary>
        /// Replaces the analysis's events by these, in the kept events (kept) or in those shown;
        /// events from other sources stay. An event found again (the same type and span) keeps the
        /// user's print mark and label; one that overlaps an event of its type that the user kept
        /// (marked, edited, added) or deleted is theirs and is not added. Each collection stays
        /// sorted by start.
        /// </summary>
        internal static void PutAnalysisEvents(List<EventObj> events, bool kept)
        {
            List<EventCollection> collections = kept ? new List<EventCollection>(GlobalKeptEventCollectionList.Values) : GlobalEventCollectionList;
            ILookup<Tuple<EventType, long, long>, EventObj> replaced = collections.SelectMany(c => c).Where(e => e.eventSource == EventSources.Analysis).ToLookup(e => Tuple.Create(e.eventTypeValue, e.startSample, e.endSample));
            foreach (EventCollection collection in collections)
                collection.RemoveAll(e => e.eventSource == EventSources.Analysis);
            // The user's and the deleted events (but the user's own deleted ones), by type, looked up
            // once for all the new events.
            ILookup<EventType, EventObj> theirs = collections.SelectMany(c => c).Concat(GlobalDeletedEventCollectionList.SelectMany(c => c).Where(e => e.eventSource != EventSources.User)).ToLookup(e => e.eventTypeValue);
            foreach (EventObj evt in events)
            {
                if (theirs[evt.eventTypeValue].Any(o => o.startSample <= evt.endSample && evt.startSample <= o.endSample))
                    continue;
                EventObj old = replaced[Tuple.Create(evt.eventTypeValue, evt.startSample, evt.endSample)].FirstOrDefault();
                if (old != null)
                {
                    evt.print = old.print;
                    evt.label = old.label;
                }
                EventCollection collection = collections.Find(c => c.eventType == evt.eventTypeValue);
                if (collection == null)
                {
                    collection = new EventCollection(evt.eventTypeValue);
                    collections.Add(collection);
                    if (kept)
                        GlobalKeptEventCollectionList.Add(evt.eventTypeValue, collection);
                }
                collection.Add(evt);
            }
            foreach (EventCollection collection in collections)
                collection.Sort();
            if (!kept)
                GlobalEventCollectionList.Sort(new sortByEventCollectionByType());
        }
    }
}
