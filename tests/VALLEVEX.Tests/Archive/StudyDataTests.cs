using System.IO;
using System.Runtime.Serialization;
using VALLEVEX.Data.Static;
using VALLEVEX.IO.Serialization;
using VALLEVEX.IO.Serialization.TemplatesAndBeats;
using Xunit;

namespace VALLEVEX.Tests.Archive
{
    /// <summary>Rule: an analysed study (templates, beats, events, noisy regions, properties) stored as the archive's data contract comes back equal.</summary>
    public class StudyDataTests
    {
        [Fact]
        public void AnalysedStudyComesBackEqual()
        {
            Study.Analyse();
            var serializer = new DataContractSerializer(typeof(IOData));
            var stream = new MemoryStream();
            serializer.WriteObject(stream, Study.Save());
            stream.Position = 0;

            var data = (IOData)serializer.ReadObject(stream);
            Study.Load(data);

            Study.AssertLoaded(data);
        }

        [Fact]
        public void TemplatesAndBeatsInBinaryFormComeBackEqual()
        {
            Study.Analyse();
            var stream = new MemoryStream();
            TemplatesAndBeatsSerializableCollection.WriteToStream(new TemplatesAndBeatsSerializableCollection(Collections.GlobalTemplatesList), stream);
            stream.Position = 0;

            Collections.ClearAll();
            TemplatesAndBeatsSerializableCollection.ReadFromStream(stream, 1)
                .GetTemplateAndBeatsCollections(out Collections.GlobalTemplatesList, out Collections.GlobalBeatsList);

            Assert.Equal(Data.Recording.Regular(250, 250, 6), Data.Recording.Samples());
            Assert.Equal(VALLEVEX.Data.Annotation.S, Collections.GlobalBeatsList[2].annotation);
            Assert.Equal(new[] { 50.0 }, Collections.GlobalBeatsList[1].vShift);
        }

        [Fact]
        public void BinaryFormWithMoreTemplatesThanDataIsRefused()
        {
            var stream = new MemoryStream();
            new BinaryWriter(stream).Write(1000);
            stream.Position = 0;

            Assert.Throws<InvalidDataException>(() => TemplatesAndBeatsSerializableCollection.ReadFromStream(stream, 1));
        }
    }
}
