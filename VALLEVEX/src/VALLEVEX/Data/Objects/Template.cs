using System;
using System.Collections.Generic;
using VALLEVEX.Data.Collections;

namespace VALLEVEX.Data.Objects
{
    /// <summary>
    /// A group of beats of one shape and one label. Id -2 marks a template made by hand (not by the
    /// analysis).
    /// </summary>
    public class Template
    {
        public enum TemplateStatus
        {
            Default = 0,
            Edited = 1
        }

        public class AnnotattionChangedEventArgs : EventArgs
        {
            public Annotation OldAnnotation { get; private set; }
            public Annotation NewAnnotation { get; private set; }

            public AnnotattionChangedEventArgs(Annotation oldAnnotation, Annotation newAnnotation)
            {
                OldAnnotation = oldAnnotation;
                NewAnnotation = newAnnotation;
            }
        }

        private Annotation templateAnnotation;

        public int TemplateId;
        public TemplateStatus Status;
        public readonly SimpleBeatCollection BEATsList;

        public event EventHandler<AnnotattionChangedEventArgs> AnnotattionChanged;

        public Template()
        {
            BEATsList = new SimpleBeatCollection(this);
        }

        public Template(Annotation annotation, int templateId, TemplateStatus status) : this()
        {
            templateAnnotation = annotation;
            TemplateId = templateId;
            Status = status;
        }

        /// <summary>
        /// Relabels every beat of the template; a new label makes the events stale and the study
        /// modified, and is told to the listeners.
        /// </summary>
        public Annotation TemplateAnnotation
        {
            get { return templateAnnotation; }
            set
            {
                Annotation old = templateAnnotation;
                templateAnnotation = value;
                foreach (Beat beat in BEATsList)
                    beat.annotation = value;
                if (old == value)
                    return;
                Nerves.ReCalculateEventsFlag = true;
                Nerves.IsModified = true;
                if (AnnotattionChanged != null)
                    AnnotattionChanged(this, new AnnotattionChangedEventArgs(old, value));
            }
        }

        public int BeatsNumber
        {
            get { return BEATsList.Count; }
        }

        /// <summary>Puts the beat at its place by sample and makes this template its parent.</summary>
        public void AddBeat(Beat beat)
        {
            int index = BEATsList.BinarySearch(beat, new BeatStartComparer());
            BEATsList.Insert(index < 0 ? ~index : index, beat);
            beat.ParentTemplate = this;
        }

        public int TotalBeats
        {
            get { return BeatsNumber; }
        }

        /// <summary>Takes every beat of the other template into this one, under this one's label.</summary>
        public void MergeWith(Template other)
        {
            foreach (Beat beat in other.BEATsList.ToArray())
            {
                beat.annotation = templateAnnotation;
                AddBeat(beat);
            }
        }

        /// <summary>Drops the given beats from this template.</summary>
        public void RemoveAll(IEnumerable<Beat> beats)
        {
            HashSet<Beat> toRemove = new HashSet<Beat>(beats);
            BEATsList.RemoveAll(b => toRemove.Contains(b));
        }

        public void RemoveBeat(Beat beat)
        {
            BEATsList.Remove(beat);
        }

        /// <summary>Drops the beats that are no longer in the global beat list.</summary>
        public void UpdateTemplate()
        {
            BEATsList.RemoveAll(b => Static.Collections.GlobalBeatsList.BinarySearch(b, new BeatStartComparer()) < 0);
        }
    }
}
