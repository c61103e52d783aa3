using VALLEVEX.Data;
using VALLEVEX.Data.Objects;
using VALLEVEX.Data.Static;
using Xunit;

namespace VALLEVEX.Tests.Data
{
    /// <summary>Rule: a template holds beats of its label in sample order; relabelled beats move to a hand-made template (id -2).</summary>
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
