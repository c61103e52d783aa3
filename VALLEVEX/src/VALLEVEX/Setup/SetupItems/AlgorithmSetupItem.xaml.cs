/*
 * Edits the algorithm settings held in ProgramData.CurrentSetup: heart-rate range, pause duration,
 * ST deviation with absolute or relative mode, QT, per-annotation sensitivities, abnormal RR mode,
 * event exclusion and SVE prematurity. Cancel copies the stored values into the controls, and the
 * constructor calls it, so the page opens showing the current setup. Apply copies the control
 * values back, converting them to the setup's int, double or bool fields. When the control loads,
 * the six annotation labels get their text and colour. Two click handlers keep the exclusion check
 * boxes consistent.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using VALLEVEX.Data;
using VALLEVEX.Data.Converters;

namespace VALLEVEX.Setup.SetupItems
{
    public partial class AlgorithmSetupItem : UserControl, ISetupItem
    {
        /// <summary>
        /// Backing field for IsRestartRequierd. Nothing in this class sets it, so it stays false
        /// unless a caller sets the property.
        /// </summary>
        bool isRestartRequired;

        public AlgorithmSetupItem()
        {
            InitializeComponent();
            // The annotation labels are filled in on Loaded, after Cancel below has already set
            // the control values.
            this.Loaded += new RoutedEventHandler(AlgorithmSetupItem_Loaded);
            // The controls start with the current setup.
            Cancel();
        }

        void AlgorithmSetupItem_Loaded(object sender, RoutedEventArgs e)
        {
            // Each label run shows the annotation's enum name in the brush the converter returns
            // for that annotation.
            runF.Foreground = (Brush) AnnotationConverter.AnnotatonToBrush(Annotation.F);
            runF.Text = Annotation.F.ToString();

            runN.Foreground = (Brush) AnnotationConverter.AnnotatonToBrush(Annotation.N);
            runN.Text = Annotation.N.ToString();

            runP.Foreground = (Brush) AnnotationConverter.AnnotatonToBrush(Annotation.P);
            runP.Text = Annotation.P.ToString();

            runS.Foreground = (Brush) AnnotationConverter.AnnotatonToBrush(Annotation.S);
            runS.Text = Annotation.S.ToString();

            runQ.Foreground = (Brush) AnnotationConverter.AnnotatonToBrush(Annotation.Q);
            runQ.Text = Annotation.Q.ToString();

            runV.Foreground = (Brush) AnnotationConverter.AnnotatonToBrush(Annotation.V);
            runV.Text = Annotation.V.ToString();
        }

        public SetupItemType Type
        {
            get { return SetupItemType.Algorithm; }
        }

        public bool IsRestartRequierd
        {
            get
            {
                return this.isRestartRequired;
            }

            set
            {
                this.isRestartRequired = value;
            }
        }

        /// <summary>
        /// Discards unapplied edits by reloading every control from CurrentSetup, so calling it
        /// after Apply changes nothing.
        /// </summary>
        public void Cancel()
        {
            this.rangeSlider.LowerValue = VALLEVEX.Data.Static.ProgramData.CurrentSetup.LowerHRValue;
            this.rangeSlider.UpperValue = VALLEVEX.Data.Static.ProgramData.CurrentSetup.UpperHRValue;
            // The stored numbers are cast to decimal to match the up-down controls' Value.
            this.numUpDownPause.Value = (decimal) VALLEVEX.Data.Static.ProgramData.CurrentSetup.PauseDuration;
            this.numUpDownSTDeviation.Value = (decimal) VALLEVEX.Data.Static.ProgramData.CurrentSetup.STDeviation;
            // One stored flag drives both radio buttons: the absolute button gets the flag and the
            // relative button gets its negation.
            this.stAbsoluteRadio.IsChecked = new Nullable<bool>(VALLEVEX.Data.Static.ProgramData.CurrentSetup.StAbsolute);
            this.stRelativeRadio.IsChecked = new Nullable<bool>(!VALLEVEX.Data.Static.ProgramData.CurrentSetup.StAbsolute);
            this.qtCheckBox.IsChecked = new Nullable<bool>(VALLEVEX.Data.Static.ProgramData.CurrentSetup.Qt);
            this.slV.Value = VALLEVEX.Data.Static.ProgramData.CurrentSetup.SensitivityV;
            this.slN.Value = VALLEVEX.Data.Static.ProgramData.CurrentSetup.SensitivityN;
            this.slF.Value = VALLEVEX.Data.Static.ProgramData.CurrentSetup.SensitivityF;
            this.slS.Value = VALLEVEX.Data.Static.ProgramData.CurrentSetup.SensitivityS;
            this.slQ.Value = VALLEVEX.Data.Static.ProgramData.CurrentSetup.SensitivityQ;
            this.slP.Value = VALLEVEX.Data.Static.ProgramData.CurrentSetup.SensitivityP;
            this.chkRRAbnormal.IsChecked = new Nullable<bool>(VALLEVEX.Data.Static.ProgramData.CurrentSetup.AbnormalRRMode);
            this.automaticallyCheckBox.IsChecked = new Nullable<bool>(VALLEVEX.Data.Static.ProgramData.CurrentSetup.EventsAutoExclude);
            this.manuallyCheckBox.IsChecked = new Nullable<bool>(VALLEVEX.Data.Static.ProgramData.CurrentSetup.EventsManualExclude);
            this.SVEPrematurityAutomaticRadioButton.IsChecked = new Nullable<bool>(VALLEVEX.Data.Static.ProgramData.CurrentSetup.SVEPrematurityAutomatic);
            this.SVEPrematurityPercentageUpDownTo.Value =
                (decimal) VALLEVEX.Data.Static.ProgramData.CurrentSetup.SVEPrematurityPercentageTo;
        }

        /// <summary>
        /// Writes every control back into CurrentSetup. Casting slider and up-down values to int
        /// truncates them, so a slider at 72.9 is stored as 72.
        /// </summary>
        public void Apply()
        {
            VALLEVEX.Data.Static.ProgramData.CurrentSetup.LowerHRValue =(int) this.rangeSlider.LowerValue;
            VALLEVEX.Data.Static.ProgramData.CurrentSetup.UpperHRValue = (int) this.rangeSlider.UpperValue;
            VALLEVEX.Data.Static.ProgramData.CurrentSetup.PauseDuration =(int) this.numUpDownPause.Value;
            VALLEVEX.Data.Static.ProgramData.CurrentSetup.STDeviation = (double) this.numUpDownSTDeviation.Value;
            // StAbsolute is read from the absolute radio alone. The relative radio only counts as
            // its opposite.
            VALLEVEX.Data.Static.ProgramData.CurrentSetup.StAbsolute =this.stAbsoluteRadio.IsChecked.Value;
            VALLEVEX.Data.Static.ProgramData.CurrentSetup.Qt = (bool) this.qtCheckBox.IsChecked;
            VALLEVEX.Data.Static.ProgramData.CurrentSetup.SensitivityV = (int) this.slV.Value;
            VALLEVEX.Data.Static.ProgramData.CurrentSetup.SensitivityN = (int) this.slN.Value;
            VALLEVEX.Data.Static.ProgramData.CurrentSetup.SensitivityF = (int) this.slF.Value;
            VALLEVEX.Data.Static.ProgramData.CurrentSetup.SensitivityS = (int) this.slS.Value;
            VALLEVEX.Data.Static.ProgramData.CurrentSetup.SensitivityQ = (int) this.slQ.Value;
            VALLEVEX.Data.Static.ProgramData.CurrentSetup.SensitivityP = (int) this.slP.Value;
            VALLEVEX.Data.Static.ProgramData.CurrentSetup.AbnormalRRMode = this.chkRRAbnormal.IsChecked.Value;
            VALLEVEX.Data.Static.ProgramData.CurrentSetup.EventsAutoExclude =this.automaticallyCheckBox.IsChecked.Value;
            VALLEVEX.Data.Static.ProgramData.CurrentSetup.EventsManualExclude =this.manuallyCheckBox.IsChecked.Value;
            VALLEVEX.Data.Static.ProgramData.CurrentSetup.SVEPrematurityAutomatic = (bool)this.SVEPrematurityAutomaticRadioButton.IsChecked;
            VALLEVEX.Data.Static.ProgramData.CurrentSetup.SVEPrematurityPercentageTo =
                (int) this.SVEPrematurityPercentageUpDownTo.Value;
        }

        public void CheckSavePreconditions()
        {
        }

        /// <summary>
        /// Checking automatic exclusion also checks manual exclusion. Unchecking it leaves manual
        /// exclusion as it was.
        /// </summary>
        void AutomaticallyCheckBox_Click(object sender, RoutedEventArgs e)
        {
            if (this.automaticallyCheckBox.IsChecked.Value)
            {
                this.manuallyCheckBox.IsChecked = new Nullable<bool>(true);
            }
        }

        /// <summary>
        /// Unchecking manual exclusion also clears automatic exclusion. Together with the handler
        /// above, automatic exclusion is never left on without manual exclusion through these
        /// clicks. Checking manual exclusion leaves automatic exclusion unchanged.
        /// </summary>
        void ManuallyCheckBox_Click(object sender, RoutedEventArgs e)
        {
            if (!this.manuallyCheckBox.IsChecked.Value)
            {
                this.automaticallyCheckBox.IsChecked = new Nullable<bool>(false);
            }
        }
    }
}
