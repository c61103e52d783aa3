/*
 * Bundles the signal, filter and analysis parameters of an offline filtering job.
 * SerializationHelper turns the bundle into a byte array and rebuilds it from one, which is why
 * the class is marked Serializable.
 */
using System;

namespace ECGalgProc.Detection.Data.Filter
{
    [Serializable]
    public class FilterOfflineResultsContainer
    {
        internal SignalParameters signalParameters;
        internal FilterParameters filterParameters;
        internal Analysis.AnalysisParameters analysisParameters;

        public FilterOfflineResultsContainer(SignalParameters signalParameters, FilterParameters filterParameters, Analysis.AnalysisParameters analysisParameters)
        {
            this.signalParameters = signalParameters;
            this.filterParameters = filterParameters;
            this.analysisParameters = analysisParameters;
        }

        public byte[] ToByteArray()
        {
            return (byte[])SerializationHelper.SerializeObjectToByteArray(this);
        }

        /// <summary>
        /// The explicit cast throws InvalidCastException if the bytes hold an object of another
        /// type.
        /// </summary>
        public static FilterOfflineResultsContainer FromByteArray(byte[] array)
        {
            return (FilterOfflineResultsContainer)SerializationHelper.DeSerializeByteArrayToObject(array);
        }
    }
}
