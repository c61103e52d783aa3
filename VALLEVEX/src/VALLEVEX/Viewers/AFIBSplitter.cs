/*
 * Cuts atrial fibrillation events around S-annotated (SVE) beats, but only when automatic or
 * manual event exclusion is enabled in the current setup. Split(Beat) finds the AFIB event that
 * contains the beat, deletes it and creates events on either side of the beat. Split(List) walks
 * the sorted beats against the sorted kept AFIB events to compute replacement ranges, then removes
 * the affected events and inserts the ranges. Every new event goes through CreateAFIBEvent, which
 * drops ranges shorter than four seconds and inserts the rest in sorted position.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using VALLEVEX.Data;
using VALLEVEX.Data.Collections;
using VALLEVEX.Data.Objects;
using VALLEVEX.Data.Static;
using VALLEVEX.Viewers.StripViewer.Converters;
using System.Windows;
using Resources2;
using Platform;
using StaticCollections = VALLEVEX.Data.Static.Collections;

namespace VALLEVEX.Viewers
{
	public partial class AFIBSplitter
	{
		private partial class SampleRange
		{
			private long start;

			private long end;

			public long Start
			{
				get
				{
					return start;
				}
				private set
				{
					start = value;
				}
			}

			public long End
			{
				get
				{
					return end;
				}
				private set
				{
					end = value;
				}
			}
		}

		/// <summary>
		/// Returns an event whose span contains the beat's reference sample, inclusive at both
		/// ends, or null if there is none. Within one collection the first match is taken, but a
		/// match in a later AFIB collection replaces an earlier one.
		/// </summary>
		public EventObj FindAppropriateAFIB(Beat beat)
		{
			EventObj eventObj = null;
			foreach (EventCollection globalEventCollection in StaticCollections.GlobalEventCollectionList)
			{
				if (globalEventCollection.eventType != EventType.Atrial_Fibrillation)
				{
					continue;
				}
				foreach (EventObj item in globalEventCollection)
				{
					if (item.startSample > beat.refSample)
					{
						continue;
					}
					if (item.endSample < beat.refSample)
					{
						continue;
					}
					eventObj = item;
					break;
				}
			}
			return eventObj;
		}

		/// <summary>
		/// Affected events are removed from the kept AFIB collection before their pieces are
		/// inserted. Pieces under four seconds are dropped, so an affected event may disappear with
		/// no replacement.
		/// </summary>
		public void Split(List<Beat> changedSVEBeats)
		{
			if (!IsSVEExcludeEnabled)
			{
				return;
			}
			List<EventObj> affectedEvents;
			List<SampleRange> createEventParameter = FindEventIntervalsForSVEsMultiBeat(changedSVEBeats, out affectedEvents);
			foreach (EventObj item in affectedEvents)
			{
				StaticCollections.GlobalKeptEventCollectionList[EventType.Atrial_Fibrillation].Remove(item);
			}
			foreach (SampleRange item2 in createEventParameter)
			{
				CreateAFIBEvent(item2);
			}
		}

		/// <summary>
		/// Traces and throws NullReferenceException when the beat list or the kept-collection list
		/// is null, and returns an empty list when there are no beats or no kept AFIB events.
		/// </summary>
		private List<SampleRange> FindEventIntervalsForSVEsMultiBeat(List<Beat> changedSVEBeats, out List<EventObj> affectedEvents)
		{
			affectedEvents = new List<EventObj>();
			if (changedSVEBeats == null || StaticCollections.GlobalKeptEventCollectionList == null)
			{
				string text = StringTable.ubw(53816);
				Trace.WriteLine(text);
				throw new NullReferenceException(text);
			}
			List<SampleRange> list = new List<SampleRange>();
			if (changedSVEBeats.Count == 0 || StaticCollections.GlobalKeptEventCollectionList[EventType.Atrial_Fibrillation].Count == 0)
			{
				return list;
			}
			// Sorting both lists allows a single two-pointer walk: a beat before the current event
			// advances the beat index, and an event ending before the current beat advances the
			// event index.
			List<Beat> sveBeats = changedSVEBeats.OrderBy(beat => beat.refSample).ToList();
			List<EventObj> aFIBEvents = StaticCollections.GlobalKeptEventCollectionList[EventType.Atrial_Fibrillation].OrderBy(eventObj => eventObj.startSample).ToList();
			bool[] affectedEventsBinaryArray = new bool[aFIBEvents.Count];
			for (int i = 0; i < affectedEventsBinaryArray.Length; i++)
			{
				affectedEventsBinaryArray[i] = false;
			}
			int triedSVEs = 0;
			int triedAFIBs = 0;
			while (true)
			{
				if (triedSVEs >= sveBeats.Count || triedAFIBs >= aFIBEvents.Count)
				{
					break;
				}
				if (sveBeats[triedSVEs].refSample < aFIBEvents[triedAFIBs].startSample)
				{
					triedSVEs++;
					continue;
				}
				if (sveBeats[triedSVEs].refSample > aFIBEvents[triedAFIBs].endSample)
				{
					triedAFIBs++;
					continue;
				}
				// Example: beats at 100, 300 and 900 with events 0–500 and 800–1000. The first
				// event takes 100 and 300 and yields 0–99, 101–299 and 301–500; the second takes
				// 900 and yields 800–899 and 901–1000; both events are flagged.
				affectedEventsBinaryArray[triedAFIBs] = true;
				List<int> intersectionIndexes = new List<int>();
				// Takes every consecutive beat inside the current event; j and triedSVEs advance
				// together, so the condition always tests the beat about to be taken.
				for (int j = triedSVEs; j < sveBeats.Count && sveBeats[triedSVEs].refSample >= aFIBEvents[triedAFIBs].startSample && sveBeats[triedSVEs].refSample <= aFIBEvents[triedAFIBs].endSample; j++)
				{
					intersectionIndexes.Add(triedSVEs++);
				}
				// The ±1 offsets leave out each beat's own sample. Adjacent beats can produce an
				// empty or inverted range here, and CreateAFIBEvent keeps only ranges measuring at
				// least four seconds.
				list.Add(new SampleRange(aFIBEvents[triedAFIBs].startSample, sveBeats[intersectionIndexes[0]].refSample - 1));
				for (int k = 0; k < intersectionIndexes.Count - 1; k++)
				{
					list.Add(new SampleRange(sveBeats[intersectionIndexes[k]].refSample + 1, sveBeats[intersectionIndexes[k + 1]].refSample - 1));
				}
				list.Add(new SampleRange(sveBeats[intersectionIndexes[intersectionIndexes.Count - 1]].refSample + 1, aFIBEvents[triedAFIBs].endSample));
				// Each event is visited only once, and any beats still left are compared with the
				// next event.
				triedAFIBs++;
			}
			// The flags index the sorted event list, so affected events come out ordered by start
			// sample.
			for (int l = 0; l < affectedEventsBinaryArray.Length; l++)
			{
				if (affectedEventsBinaryArray[l])
				{
					affectedEvents.Add(aFIBEvents[l]);
				}
			}
			return list;
		}

		/// <summary>
		/// Nothing happens for beats not annotated S, when exclusion is off, or when no AFIB event
		/// contains the beat.
		/// </summary>
		public void Split(Beat beat)
		{
			if (beat.annotation != VALLEVEX.Data.Annotation.S)
			{
				return;
			}
			if (!IsSVEExcludeEnabled)
			{
				return;
			}
			EventObj appropriateAFIB = FindAppropriateAFIB(beat);
			if (appropriateAFIB != null)
			{
				CreateFromSVEsBeat(beat, appropriateAFIB);
			}
		}

		private void CreateFromSVEsBeat(Beat sveBeat, EventObj existingAFIB)
		{
			if (sveBeat.annotation != VALLEVEX.Data.Annotation.S)
			{
				return;
			}
			if (!IsSVEExcludeEnabled)
			{
				return;
			}
			// Both bounds are read before the event is deleted, so the replacement ranges can
			// still use them.
			long num = existingAFIB.startSample;
			long endSample = existingAFIB.endSample;
			List<EventObj> list = new List<EventObj>();
			list.Add(existingAFIB);
			StaticCollections.DeleteEvents(list, false, true);
			// Example: an event spanning 0–5000 with the beat at 2000 becomes 0–1999 and
			// 2001–5000, and each is created only if it lasts at least four seconds.
			CreateAFIBEvent(new SampleRange(num, sveBeat.refSample - 1));
			CreateAFIBEvent(new SampleRange(sveBeat.refSample + 1, endSample));
		}

		private bool IsSVEExcludeEnabled
		{
			get
			{
				bool sveExclude = false;
				// Dispatcher.Invoke runs the lambda synchronously on the UI thread, so the setup
				// flags are read there and the captured result is ready when Invoke returns.
				Application.Current.Dispatcher.Invoke(new Action(() =>
				{
					sveExclude = ProgramData.CurrentSetup.EventsAutoExclude || ProgramData.CurrentSetup.EventsManualExclude;
				}), new object[0]);
				return sveExclude;
			}
		}

		private void CreateAFIBEvent(SampleRange cep)
		{
			// The length is measured in time by converting both end samples; ranges under four
			// seconds produce no event.
			if (ConvertBetweenSegmentSampleDistanceToSeconds(cep.Start, cep.End) >= 4.0)
			{
				EventObj eventObj = new EventObj(cep.Start, cep.End, false, string.Empty, EventType.Atrial_Fibrillation, EventSources.User);
				// BinarySearch returns the index of a match or the bitwise complement of the
				// insertion point. For example, -3 becomes ~(-3) = 2, so the insert keeps the
				// comparer's order.
				int num = StaticCollections.GlobalKeptEventCollectionList[EventType.Atrial_Fibrillation].BinarySearch(eventObj);
				int index = ((num <= -1) ? (~num) : num);
				StaticCollections.GlobalKeptEventCollectionList[EventType.Atrial_Fibrillation].Insert(index, eventObj);
			}
		}

		private double ConvertBetweenSegmentSampleDistanceToSeconds(long refStartSampleInSegment, long refEndSampleInSegment)
		{
			TimeSpan timeSpan = SampleToTimeSpanConverter.ConvertSampleToTimeSpan(refStartSampleInSegment);
			return (SampleToTimeSpanConverter.ConvertSampleToTimeSpan(refEndSampleInSegment) - timeSpan).TotalSeconds;
		}

		public AFIBSplitter()
		{
			StubHolder.DoNothing();
			InitializeInstance(this);
		}
	}
}
