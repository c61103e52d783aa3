/*
 * Relabels beats inside sample ranges from one annotation to another and keeps the template list
 * in step with the change. Each AnnotationTransition names a range and a from/to pair.
 * AnnotationsDoChange gathers the matching beats from the global beat list, takes them out of the
 * templates of the old annotation, drops templates left empty, and files them in the -2 template
 * of the new annotation. ChangeGlobalKeptAFIBCollectionEventAnnotations builds one S-to-N
 * transition per event of the kept atrial fibrillation collection and passes them to
 * AnnotationsDoChange. An optional undo snapshot is taken before any beat is changed.
 */
using VALLEVEX.Data;
using VALLEVEX.Data.Collections;
using VALLEVEX.Data.Objects;
using VALLEVEX.Data.Static;
using VALLEVEX.Data.Tools.Undo;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using static VALLEVEX.Data.Static.Collections;

namespace VALLEVEX.Viewers
{
    /// <summary>
    /// A sample range paired with the annotation its beats must have and the one they get. The long
    /// sample bounds are stored as doubles and cast back to long when beats are looked up.
    /// </summary>
    public class AnnotationTransition
    {
        public double StartSample { get; private set; }
        public double EndSample { get; private set; }
        public Annotation FromAnnotation { get; private set; }
        public Annotation ToAnnotation { get; private set; }

        public AnnotationTransition(long startSmp, long endSmp, Annotation fromAnnotation, Annotation toAnnotation)
        {
            this.FromAnnotation = fromAnnotation;
            this.EndSample = endSmp;
            this.StartSample = startSmp;
            this.ToAnnotation = toAnnotation;
        }
    }

    public class AnnotationTransitionChanger
    {
        public void AnnotationsDoChange(List<AnnotationTransition> segments, bool isDoSaveShallBeDone=true, bool beatDeletedShallBeTriggered=true)
        {
            BeatCollection segmentBeats = new BeatCollection();

            Annotation toAnnotation = Annotation.Q;
            Annotation fromAnnotation = Annotation.Q;

            // Only beats in the range whose annotation equals that segment's FromAnnotation are
            // kept. After the loop, fromAnnotation and toAnnotation hold the last segment's pair,
            // and that pair is what the template work and the relabelling below use.
            foreach (var beatSegment in segments)
            {
                Predicate<Beat> beatFilter = null;

                fromAnnotation = beatSegment.FromAnnotation;
                toAnnotation = beatSegment.ToAnnotation;

                List<Beat> beats = GlobalBeatsList.GetBeatsInRange((long)beatSegment.StartSample, (long)beatSegment.EndSample);

                //~ Filtering
                if ( beats.Count > 0)
                {
                    beats.RemoveAll(beatFilter = beat => beat.annotation != beatSegment.FromAnnotation);

                    segmentBeats.AddRange(beats);
                }
            }

            // With no matching beats the method does nothing: no snapshot, no template change and
            // no trigger.
            if (segmentBeats.Count > 0)
            {
                if (isDoSaveShallBeDone)
                {
                    // Recorded before any beat or template is touched, so undo returns to the
                    // state before the change.
                    UndoManager.Instance.RecordSnapshot();
                }

                segmentBeats.Sort(new BeatStartComparer());

                TemplateCollection templatesToBeRemoved = new TemplateCollection();

                // Templates left empty are collected and removed after this loop, so the list is
                // not changed while it is being enumerated.
                foreach (Template temp in GlobalTemplatesList)
                {
                    if (temp.TemplateAnnotation == fromAnnotation)
                    {
                        temp.RemoveAll(segmentBeats);

                        if (temp.BEATsList.Count < 1)
                        {
                            templatesToBeRemoved.AddQuiet(temp);
                        }
                    }
                }

                foreach (var templateToBeRemoved in templatesToBeRemoved)
                {
                    GlobalTemplatesList.Remove(templateToBeRemoved);
                }

                segmentBeats.ForEach(b => b.annotation = toAnnotation);
                Nerves.ReCalculateEventsFlag = true;

                Template allManualTempl = null;

                // The template with id -2 and annotation toAnnotation receives the relabelled
                // beats. The first such template is reused; otherwise one is created, added, and
                // then marked Edited.
                foreach (Template temp in GlobalTemplatesList)
                {
                    if (temp.TemplateId == - 2 && temp.TemplateAnnotation == toAnnotation)
                    {
                        allManualTempl = temp;

                        break;
                    }
                }

                if (allManualTempl == null)
                {
                    allManualTempl = new Template(toAnnotation, -2, Template.TemplateStatus.Default);

                    GlobalTemplatesList.Add(allManualTempl);

                    allManualTempl.Status = Template.TemplateStatus.Edited;
                }

                allManualTempl.BEATsList.AddRange(segmentBeats);

                // Re-sorted because the appended beats may fall between beats the template already
                // holds.
                allManualTempl.BEATsList.Sort(new BeatStartComparer());

                segmentBeats = null;

                templatesToBeRemoved = null;

                if (beatDeletedShallBeTriggered)
                {
                    Nerves.BeatDeletedTrigger();
                }
            }
        }

        /// <summary>
        /// Turns every S beat inside the kept atrial fibrillation episodes into N. Only the first
        /// kept collection of that event type is used.
        /// </summary>
        /// <param name="isDoCover">Whether an undo snapshot covers the change.</param>
        /// <param name="isUpdatingMainBtnsDataSource">Whether the beat-deleted trigger refreshes the views.</param>
        /// <param name="isApplyingChangesComplete">Set by the run that follows the main analysis.</param>
        public void ChangeGlobalKeptAFIBCollectionEventAnnotations(bool isDoCover, bool isUpdatingMainBtnsDataSource = true, bool isApplyingChangesComplete=false)
        {
            Annotation transFrom = Annotation.S;
            Annotation transTo = Annotation.N;

            EventCollection aFibCollection = null;

            foreach (var evntColl in GlobalKeptEventCollectionList.Values)
            {
                if (evntColl.eventType == EventType.Atrial_Fibrillation)
                {
                    aFibCollection = evntColl;

                    break;
                }
            }

            if (aFibCollection == null)
            {
                Trace.WriteLine("No kept atrial fibrillation event collection found");

                return;
            }

            List<AnnotationTransition> segments = new List<AnnotationTransition>();

            // Each event becomes one transition over its own start and end samples. For an event
            // spanning samples 1000 to 1500, every S beat in that range turns N.
            foreach (var evnt in aFibCollection)
            {
                segments.Add(new AnnotationTransition(evnt.startSample, evnt.endSample, transFrom, transTo));
            }

            AnnotationTransitionChanger trans = new AnnotationTransitionChanger();

            trans.AnnotationsDoChange(segments, isDoCover, isUpdatingMainBtnsDataSource);
        }
    }
}
