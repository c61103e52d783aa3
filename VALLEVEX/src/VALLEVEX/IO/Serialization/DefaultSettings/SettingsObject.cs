/*
 * Defines the data contract stored in the settings files: a dictionary of setup properties plus
 * page layouts, view scales, medication and indication lists and report choices, all read and
 * written by DataContractSerializer. The known types let List<string> and
 * SerializableStringDictionary values travel inside the object-typed dictionary. Members marked
 * IsRequired must be present in a file or reading fails. The report members are optional and take
 * their values from SetDefaults, which runs from the OnDeserializing callback before any member is
 * read. PrepareData refreshes the dictionary from the current setup and is called before saving.
 */
using System.Runtime.Serialization;
using System.Collections.Generic;
using System;

using System.IO;

using VALLEVEX.Data.Static;
using System.ComponentModel;
using System.Windows;
using System.Runtime.CompilerServices;

namespace VALLEVEX.IO.Serialization.DefaultSettings
{
    /// <summary>
    /// The actual serialized object that represents the whole settings
    /// of the VALLEVEX utility.
    /// </summary>
    [Serializable]
    [DataContract(Namespace = "NH300V4")]
    [KnownType(typeof(List<string>))]
    [KnownType(typeof(SerializableStringDictionary))]
    public class SettingsObject
    {
        /// <summary>
        /// Keys are the names LoadCommonSettings looks up through PropertyNameHelper; values are
        /// typed as object, so any value type beyond the primitives must be listed as a KnownType
        /// on the class to round-trip.
        /// </summary>
        [DataMember(IsRequired = true)]
        public Dictionary<string, object> setupPropertiesDictionary;

        [DataMember(IsRequired = true)]
        public SerializableStringDictionary EventsLayout;
        [DataMember(IsRequired = true)]
        public bool Events_ShowEventsOnPage;
        [DataMember(IsRequired = true)]
        public double Events_PageScale;
        [DataMember(IsRequired = true)]
        public double Events_PageGain;
        [DataMember(IsRequired = true)]
        public int Events_PageLines;
        [DataMember(IsRequired = true)]
        public bool Analyze_ShowEventsOnPage;
        [DataMember(IsRequired = true)]
        public double Analyze_PageScale;
        [DataMember(IsRequired = true)]
        public double Analyze_PageGain;
        [DataMember(IsRequired = true)]
        public int Analyze_PageLines;
        [DataMember(IsRequired = true)]
        public bool Page_ShowEventsOnPage;
        [DataMember(IsRequired = true)]
        public double Page_PageScale;
        [DataMember(IsRequired = true)]
        public double Page_PageGain;
        [DataMember(IsRequired = true)]
        public int Page_PageLines;

        [DataMember(IsRequired = true)]
        public SerializableStringDictionary TemplatesEditorLayout;

        [DataMember(IsRequired = true)]
        public List<string> PreDefinedMedications;

        [DataMember(IsRequired = true)]
        public List<string> PreDefinedIndications;

        /// <summary>
        /// Unlike the members above, these are not required: a file without these elements still
        /// reads, and each missing one keeps the value SetDefaults assigned.
        /// </summary>
        [DataMember]
        public bool ReportsShowSummary;

        [DataMember]
        public bool ReportsShowHourlyTabular;

        [DataMember]
        public bool ReportsShowSelectedForPrintEvents;

        [DataMember]
        public bool ReportsShowGraphsHRV;

        [DataMember]
        public bool ReportsShowGraphsQT;

        [DataMember]
        public bool ReportsShowGraphsQTc;

        [DataMember]
        public bool ReportsShowGraphsST;

        [DataMember]
        public bool ReportsShowFullDisclosure;

        [DataMember]
        public int ReportsFullDisclosureChannel;

        [DataMember]
        public int ReportsFullDisclosureDuration;

        [DataMember]
        public double ReportsFullDisclosureGain;

        /// <summary>
        /// Virtual FileInfo of the summary report template used
        /// as a print template
        /// </summary>
        [DataMember]
        public System.IO.FileInfo SelectedSummaryReportTemplate;

        /// <summary>
        /// The summary report configuration selection
        /// </summary>
        [DataMember]
        public VALLEVEX.Controls.SummaryReportConfigurationTypes SummaryReportConfigurationSelection;

        [DataMember]
        public VALLEVEX.Viewers.ST.SelectedTabGraph SummaryReportLineChartSelection;

        /// <summary>
        /// Prepares the settings object, before it can be serialized
        /// to DB.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void PrepareData()
        {
            // Because the dictionary is passed as out, whatever it held before is discarded, and
            // the field receives what FillPropertyDictionary builds from CurrentSetup with
            // PropertyFilterOptions.All.
            SerializationHelper.FillPropertyDictionary(out setupPropertiesDictionary, ProgramData.CurrentSetup, PropertyFilterOptions.All);
        }

        /// <summary>
        /// Set defaults for certains value to save
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [OnDeserializing]
        void OnDeserializing(StreamingContext context)
        {
            // DataContractSerializer does not run constructors, so this callback is where defaults
            // are set; members present in the XML then overwrite them. For example, a file without
            // ReportsFullDisclosureDuration reads back as 60.
            SetDefaults();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetDefaults()
        {
            // This is called only from OnDeserializing, so an object made with new keeps false, 0
            // and null in these members instead, as does the empty object ValidateSettingFile
            // returns on failure.
            ReportsShowSummary = true;

            ReportsShowHourlyTabular = false;

            ReportsShowSelectedForPrintEvents = false;

            ReportsShowGraphsHRV = false;
            ReportsShowGraphsQT = false;

            ReportsShowGraphsQTc = false;
            ReportsShowGraphsST = false;

            ReportsShowFullDisclosure = true;
            ReportsFullDisclosureChannel = 1;

            ReportsFullDisclosureDuration = 60;

            ReportsFullDisclosureGain = 1.25;

            SelectedSummaryReportTemplate = null;

            SummaryReportConfigurationSelection = VALLEVEX.Controls.SummaryReportConfigurationTypes.WithTable;

            SummaryReportLineChartSelection = VALLEVEX.Viewers.ST.SelectedTabGraph.HR;
        }
    }
}
