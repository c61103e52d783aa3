namespace VALLEVEX.IO.Serialization.DefaultSettings
{
    /// <summary>
    /// Names of the settings IOSettingsSerializer.LoadCommonSettings takes from the shared
    /// settings file. Only the property names are used (as keys of the settings dictionary), never
    /// a value, so the properties carry no type of their own.
    /// </summary>
    public class SetupData
    {
        public object LOFF_LIMITS { get; set; }
        public object PACEMAKER_LIMITS { get; set; }
        public object PATIENT_WEIGHT_KG { get; set; }
        public object PATIENT_HEIGHT_CM { get; set; }
        public object BATH_PASSWORD1 { get; set; }
        public object BATH_PASSWORD2 { get; set; }
        public object USE_DECOMPONED_MESSAGES { get; set; }
        public object LIVE_ST { get; set; }
        public object ANALYSIS_MODE { get; set; }
        public object CALCULATE_UQT { get; set; }
        public object EAS_REPORT_LANGUAGE { get; set; }
        public object BATH_WRITE_ENABLED { get; set; }
        public object BATH_DEVICE_IDENTIFIER { get; set; }
        public object ALLOW_SMALL_SAMPLE { get; set; }
        public object ECG_CHANNELS_COLORS { get; set; }
        public object PLOT_GAIN_MULTY { get; set; }
        public object BACKGROUND_DATA_UPLOAD { get; set; }
    }
}
