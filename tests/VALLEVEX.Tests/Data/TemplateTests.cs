using System.Collections.Generic;
using VALLEVEX.Data;
using VALLEVEX.Data.Objects;
using VALLEVEX.Data.Static;
using VALLEVEX.Viewers;
using Xunit;

namespace VALLEVEX.Tests.Data
{
    /// <summary>Rule: a template holds beats of its label in sample order; relabelled beats move to a hand-made template (id -2),
    /// and a relabel makes the events stale.</summary>
    public class TemplateTests
    {
        [Fact]
        public void BeatJoinsItsTemplateInSampleOrder()
        {
            var template = new Template(Annotation.N, 1, Template.TemplateStatus.Default);
            var late = new Beat(900);
            var early = new Beat(100);

            template.AddBeat(late);
            template.AddBeat(early);

            Assert.Equal(new[] { early, late }, template.BEATsList);
            Assert.Same(template, early.ParentTemplate);
        }

        [Fact]
        public void RelabelledBeatsLeaveTheirTemplateForAHandMadeOne()
        {
            Recording.Open(Recording.Regular(250, 250, 6));
            Template analysed = Collections.GlobalTemplatesList[0];

            Collections.ChangeBeatsAnnotation(700, 1100, Annotation.V, false, false);

            Template handMade = Collections.GlobalTemplatesList.Find(t => t.TemplateId == -2);
            Assert.Equal(Annotation.V, handMade.TemplateAnnotation);
            Assert.Equal(new long[] { 750, 1000 }, handMade.BEATsList.ConvertAll(b => b.refSample));
            Assert.All(handMade.BEATsList, b => Assert.Equal(Annotation.V, b.annotation));
            Assert.Equal(4, analysed.BeatsNumber);
        }

        [Fact]
        public void TemplateLosingAllItsBeatsToRelabellingIsDropped()
        {
            Recording.Open(Recording.Regular(250, 250, 4),
                new[] { Annotation.N, Annotation.S, Annotation.N, Annotation.N });

            Collections.ChangeBeatsAnnotation(500, 500, Annotation.N, false, false);

            Assert.DoesNotContain(Collections.GlobalTemplatesList, t => t.TemplateAnnotation == Annotation.S);
            Assert.Equal(Annotation.N, Collections.GlobalBeatsList[1].annotation);
        }

        [Fact]
        public void NewTemplateLabelRelabelsItsBeatsAndIsAnnounced()
        {
            var template = new Template(Annotation.N, 1, Template.TemplateStatus.Default);
            var beat = new Beat(100);
            template.AddBeat(beat);
            Template.AnnotattionChangedEventArgs told = null;
            template.AnnotattionChanged += (s, e) => told = e;

            template.TemplateAnnotation = Annotation.S;

            Assert.Equal(Annotation.S, beat.annotation);
            Assert.Equal(Annotation.N, told.OldAnnotation);
            Assert.Equal(Annotation.S, told.NewAnnotation);
        }

        [Fact]
        public void NewTemplateLabelMakesTheEventsAndHrvStaleAndTheStudyModified()
        {
            var template = new Template(Annotation.N, 1, Template.TemplateStatus.Default);
            template.AddBeat(new Beat(100));
            Nerves.ReCalculateEventsFlag = Nerves.ReCalculateHRVFlag = Nerves.IsModified = false;

            // A tile is built with its template's own label: nothing changes.
            template.TemplateAnnotation = Annotation.N;
            Assert.False(Nerves.ReCalculateEventsFlag || Nerves.IsModified);

            template.TemplateAnnotation = Annotation.V;
            Assert.True(Nerves.ReCalculateEventsFlag && Nerves.ReCalculateHRVFlag && Nerves.IsModified);
        }

        [Fact]
        public void MergedTemplateRelabelsTheBeatsItTakes()
        {
            Recording.Open(Recording.Regular(250, 250, 4), new[] { Annotation.N, Annotation.V, Annotation.N, Annotation.V });
            var merged = new Template(Annotation.N, 0, Template.TemplateStatus.Default);

            merged.MergeWith(Collections.GlobalTemplatesList[0]);
            merged.MergeWith(Collections.GlobalTemplatesList[1]);

            Assert.Equal(new long[] { 250, 500, 750, 1000 }, merged.BEATsList.ConvertAll(b => b.refSample));
            Assert.All(merged.BEATsList, b => Assert.Equal(Annotation.N, b.annotation));
            Assert.All(merged.BEATsList, b => Assert.Same(merged, b.ParentTemplate));
        }

        [Fact]
        public void SToNChangeMovesTheBeatsToTheHandMadeTemplateAndMakesTheEventsStale()
        {
            Recording.Open(Recording.Regular(250, 250, 4), new[] { Annotation.N, Annotation.S, Annotation.S, Annotation.N });

            // The S>N button of the Events tab over an atrial fibrillation event from 400 to 800.
            new AnnotationTransitionChanger().AnnotationsDoChange(new List<AnnotationTransition> { new AnnotationTransition(400, 800, Annotation.S, Annotation.N) }, false, true);

            Template handMade = Collections.GlobalTemplatesList.Find(t => t.TemplateId == -2);
            Assert.Equal(new long[] { 500, 750 }, handMade.BEATsList.ConvertAll(b => b.refSample));
            Assert.All(handMade.BEATsList, b => Assert.Same(handMade, b.ParentTemplate));
            Assert.True(Nerves.ReCalculateEventsFlag);
        }

        [Fact]
        public void RetypedSingleBeatEventMakesTheEventsStale()
        {
            Recording.Open(Recording.Regular(250, 250, 4), new[] { Annotation.N, Annotation.V, Annotation.N, Annotation.N });

            // The Events tab's retype of a VPB (start = end) to N: ChangeBeatAnnotation relabels its one beat, then
            // tells BeatDeletedTrigger (the class reads ProgramData, which needs WPF, so its two steps are taken here).
            Collections.GlobalBeatsList[1].annotation = Annotation.N;
            Nerves.BeatDeletedTrigger();

            Assert.True(Nerves.ReCalculateEventsFlag);
        }

        [Fact]
        public void TemplateKeepsOnlyBeatsStillInTheBeatList()
        {
            Recording.Open(Recording.Regular(250, 250, 4));
            Template template = Collections.GlobalTemplatesList[0];
            Collections.GlobalBeatsList.RemoveAt(1);

            template.UpdateTemplate();

            Assert.Equal(3, template.BeatsNumber);
        }
    }
}
