/*
 * Builds a frequency histogram of SVE prematurity percentages. GetFrequencyData asks a subclass
 * for the raw integer percentages and then counts them into one bucket per integer from
 * Minimum_Range to Maximum_Range. Only buckets that are not empty come back, as XYData points with
 * the percentage as x and its count as y. One subclass finds each event's beat in the global beat
 * list by its start sample and computes its prematurity from that. The other reads Prematurity
 * from isolated templates only.
 */
using System;
using System.Collections.Generic;
using VALLEVEX.Viewers.HRV;
using System.Collections.ObjectModel;
using VALLEVEX.Viewers.TemplatesViewer.Controls;
using VALLEVEX.Data.Objects;

namespace VALLEVEX.Controls.SVEEditor
{
    public abstract class FrequencyCalculation
    {
        //
        // Summary:
        //     Collect Template Prematurity Percentages
        //
        // Returns:
        //     System.Collections.Generic.List<int>
        //
        public abstract List<int> CollectSVEBeatsPrematurityPercentegas();

        ///<summary>
        /// Create Distribution
        /// </summary>
        /// <returns>ObservableCollection<XYData></returns>
        internal ObservableCollection<XYData> GetFrequencyData()
        {
            List<int> prematurityPers = CollectSVEBeatsPrematurityPercentegas();
            return MeasureFrequency(prematurityPers);
        }

        ///<summary>
        /// Create XYData List collection 
        /// </summary>
        /// <returns>ObservableCollection<XYData></returns>
        private ObservableCollection<XYData> MeasureFrequency(List<int> prematurityPers)
        {            
            // One counter per integer in the range, 151 counters in all, each starting at zero.
            Dictionary<int, uint> obj = new Dictionary<int, uint>();
            for (int i = ConstantPrematurityRanges.Minimum_Range; i <= ConstantPrematurityRanges.Maximum_Range; ++i)
            {
                obj.Add(i, 0);
            }
            foreach (int per in prematurityPers)
            {
                // Each percentage must lie between -50 and 100; a value with no key makes the
                // indexer throw KeyNotFoundException.
                obj[per]++;           //-- Increment by one
            }
            ObservableCollection<XYData> distilateList = new ObservableCollection<XYData>();
            foreach (KeyValuePair<int, uint> v in obj)
            {
                // Empty buckets are skipped, so the inputs {10, 10, 25} give only (10, 2) and (25,
                // 1).
                if (v.Value != 0)
                {
                    distilateList.Add(new XYData((double)v.Key, (double)v.Value));
                }
            }
            return distilateList;
        }
    }

    public sealed class FrequencyCalculationEventObj : FrequencyCalculation
    {
        /// <summary>
        /// Keeps a reference to the caller's collection, which is read each time percentages are
        /// collected.
        /// </summary>
        ObservableCollection<EventObj> eventObj;

        public FrequencyCalculationEventObj(ObservableCollection<EventObj> itemsSourceListV2)
            : base()
        {
            eventObj = itemsSourceListV2;
        }

        ///<summary>
        /// Collect the prematurity of all SVE events
        /// </summary>
        public override List<int> CollectSVEBeatsPrematurityPercentegas()
        {
            List<int> prematurityPercentegas = new List<int>();
            foreach (EventObj obj in eventObj)
            {
                long startSample = obj.startSample;
                // Looks up the beat whose start matches the event's start sample, with
                // BeatStartComparer doing the comparison; the resulting index is what
                // CalculatePrematurity receives.
                int index = VALLEVEX.Data.Static.Collections.GlobalBeatsList.IndexOf(startSample, new BeatStartComparer());

                int prematurity = PrematurityAfterAnalysis.CalculatePrematurity(index);

                prematurityPercentegas.Add(prematurity);
            }
            return prematurityPercentegas;
        }
    }

    public sealed class FrequencyCalculationSingleVisualTemplate : FrequencyCalculation
    {
        /// <summary>
        /// Keeps a reference to the caller's template collection, which is read on each collection
        /// pass.
        /// </summary>
        private ObservableCollection<Viewers.TemplatesViewer.Controls.SingleVisualTemplate> _itemsSourceList;

        public FrequencyCalculationSingleVisualTemplate(ObservableCollection<Viewers.TemplatesViewer.Controls.SingleVisualTemplate> itemsSourceList)
            : base()
        {
            _itemsSourceList = itemsSourceList;
        }
        
        ///<summary>
        /// Collect the prematurity of all isolated SVE templates
        /// </summary>
        public override List<int> CollectSVEBeatsPrematurityPercentegas()
        {
            List<int> prematurityPers = new List<int>();
            int per;
            foreach (SingleVisualTemplate singleTemplate in _itemsSourceList)
            {
                //---Collect only isolated beats
                if (singleTemplate.IsIsolated)
                {
                    per = singleTemplate.Prematurity;
                    prematurityPers.Add(per);
                }
            }
            return prematurityPers;
        }
    }
}
