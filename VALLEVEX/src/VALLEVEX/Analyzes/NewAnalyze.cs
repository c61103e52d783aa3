using VALLEVEX.Detection;

namespace VALLEVEX.Analyzes
{
    /// <summary>
    /// What follows the analysis' beats once they changed outside an analysis run (an undo step
    /// put back older beats and events).
    /// </summary>
    public sealed class NewAnalyze
    {
        private static readonly NewAnalyze instance = new NewAnalyze();

        public static NewAnalyze Instance
        {
            get { return instance; }
        }

        private NewAnalyze()
        {
        }

        /// <summary>
        /// The beats, templates and events come back with the undo step; the HR and RR series,
        /// which are computed from the beats, are computed again.
        /// </summary>
        public void RedoInit()
        {
            ALG.UpdateBaseHypnogramInVM();
        }
    }
}
