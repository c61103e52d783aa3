using System;
using System.Collections.Generic;
using VALLEVEX.Data;
using VALLEVEX.Data.Collections;
using VALLEVEX.Data.Objects;
using VALLEVEX.Data.PatientManager;
using VALLEVEX.Data.Static;
using VALLEVEX.IO.Serialization;
using VALLEVEX.IO.Serialization.Events;
using VALLEVEX.IO.Serialization.NoisyRegions;
using VALLEVEX.IO.Serialization.TemplatesAndBeats;
using VALLEVEX.Tests.Data;
using Xunit;

namespace VALLEVEX.Tests.Archive
{
    /// <summary>A made-up analysed study in the model, and the checks that the model holds it again after a load.</summary>
    internal static class Study
    {
        public static readonly DateTime Start = new DateTime(2024, 3, 1, 8, 30, 0);

        /// <summary>Six beats (one S), two event types, one deleted event, two noisy regions.</summary>
        public static void Analyse()
        {
            Recording.Open(Recording.Regular(250, 250, 6),
                new[] { Annotation.N, Annotation.N, Annotation.S, Annotation.N, Annotation.N, Annotation.N });
            foreach (Beat beat in Collections.GlobalBeatsList)
            {
                beat.qt = 100;
                beat.vShift[0] = beat.refSample / 10.0;
                beat.st[0] = -0.5;
            }
            var sve = new EventCollection(EventType.SVE) { new EventObj(700, 800, true, "SVE", EventType.SVE, EventSources.Analysis) };
            sve.ModifiedValue = 1;
            var pause = new EventCollection(EventType.Pause) { new EventObj(1000, 1500, false, "Pause", EventType.Pause, EventSources.Analysis) };
            Collections.GlobalEventCollectionList = new List<EventCollection> { sve, pause };
            Collections.GlobalDeletedEventCollectionList = new List<EventCollection>
            {
                new EventCollection(EventType.Pause) { new EventObj(1250, 1400, false, "Pause", EventType.Pause, EventSources.User) }
            };
            Collections.GlobalNoisyRegionCollection.Add(new NoisyRegion(2000, 2100));
            Collections.GlobalPreAnalysysNoisyRegionCollection.Add(new NoisyRegion(3000, 3300));
        }

        /// <summary>The study as the archive engine saves it once analysed (SerializationEngine.ExportReportData; the properties are set by hand).</summary>
        public static IOData Save()
        {
            var data = new IOData();
            data.tbc = new TemplatesAndBeatsSerializableCollection(Collections.GlobalTemplatesList);
            data.nrpac = new NoisyRegionsSerializableCollection(Collections.GlobalPreAnalysysNoisyRegionCollection);
            data.nrc = new NoisyRegionsSerializableCollection(Collections.GlobalNoisyRegionCollection);
            data.ec = new EventsSerializableCollection(Collections.GlobalEventCollectionList);
            data.dec = new EventsSerializableCollection(Collections.GlobalDeletedEventCollectionList);
            data.patientPropertiesDictionary = new Dictionary<string, object> { { "ID", "P-17" }, { "Gender", Genders.Female } };
            data.studyPropertiesDictionary = new Dictionary<string, object> { { "RecordDuration", TimeSpan.FromHours(24) }, { "Status", StudyStatus.Analysed } };
            data.analysisDataPropertiesDictionary = new Dictionary<string, object> { { "Channels", new List<bool> { true } }, { "ScreenState", ScreenStates.Analyzed } };
            data.BaseStartTime = Start;
            return data;
        }

        /// <summary>Puts a loaded study into the model, as MainWindow does after reading an archive.</summary>
        public static void Load(IOData data)
        {
            Collections.ClearAll();
            data.tbc.GetTemplateAndBeatsCollections(out Collections.GlobalTemplatesList, out Collections.GlobalBeatsList);
            data.nrc.GetNoisyRegionCollection(out Collections.GlobalNoisyRegionCollection);
            data.nrpac.GetNoisyRegionCollection(out Collections.GlobalPreAnalysysNoisyRegionCollection);
            data.ec.GetEventsCollection(out Collections.GlobalEventCollectionList);
            data.dec.GetEventsCollection(out Collections.GlobalDeletedEventCollectionList);
        }

        public static void AssertLoaded(IOData data)
        {
            Assert.Equal(Recording.Regular(250, 250, 6), Recording.Samples());
            Assert.Equal(Annotation.S, Collections.GlobalBeatsList[2].annotation);
            Assert.All(Collections.GlobalBeatsList, b => Assert.Equal(100, b.qt));
            Assert.Equal(new[] { 50.0 }, Collections.GlobalBeatsList[1].vShift);
            Assert.Equal(new[] { -0.5 }, Collections.GlobalBeatsList[1].st);
            Assert.Equal(2, Collections.GlobalTemplatesList.Count);
            Assert.Equal(new long[] { 750 }, Collections.GlobalTemplatesList.Find(t => t.TemplateAnnotation == Annotation.S).BEATsList.ConvertAll(b => b.refSample));

            Assert.Equal(new List<EventType> { EventType.SVE, EventType.Pause }, Collections.GlobalEventCollectionList.ConvertAll(c => c.eventType));
            Assert.Equal(1, Collections.GlobalEventCollectionList[0].ModifiedValue);
            EventObj sve = Collections.GlobalEventCollectionList[0][0];
            Assert.Equal(new object[] { 700L, 800L, 750L, true, "SVE", EventSources.Analysis },
                new object[] { sve.startSample, sve.endSample, sve.interesSample, sve.print, sve.label, sve.eventSource });
            Assert.Equal(1250, Collections.GlobalDeletedEventCollectionList[0][0].startSample);

            Assert.Equal(2000, Collections.GlobalNoisyRegionCollection[0].StartSample);
            Assert.Equal(3300, Collections.GlobalPreAnalysysNoisyRegionCollection[0].EndSample);

            Assert.Equal(Start, data.BaseStartTime);
            Assert.Equal(Genders.Female, data.patientPropertiesDictionary["Gender"]);
            Assert.Equal(TimeSpan.FromHours(24), data.studyPropertiesDictionary["RecordDuration"]);
            Assert.Equal(new List<bool> { true }, data.analysisDataPropertiesDictionary["Channels"]);
            Assert.Equal(ScreenStates.Analyzed, data.analysisDataPropertiesDictionary["ScreenState"]);
        }
    }
}
