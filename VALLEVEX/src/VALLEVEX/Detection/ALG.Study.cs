using VALLEVEX.Data.Report;
using VALLEVEX.Data.Static;

namespace VALLEVEX.Detection
{
    /// <summary>The study's part of this class: the variability figures go to the report.</summary>
    public static partial class ALG
    {
        static partial void StoreVariability(HRV_Mode mode, double[] figures)
        {
            Study study = ReportData.CurrentStudy;
            switch (mode)
            {
                case HRV_Mode.variability_of_RR_HRV:
                    study.HRV_SDNN = figures[0];
                    study.HRV_SDANN = figures[1];
                    study.HRV_RMSSD = figures[2];
                    study.HRV_TI = figures[3];
                    study.HRV_ULF = figures[4];
                    study.HRV_VLF = figures[5];
                    study.HRV_LF = figures[6];
                    study.HRV_HF = figures[7];
                    break;
                case HRV_Mode.variability_of_QT:
                    study.QT_SDNN = figures[0];
                    study.QT_SDANN = figures[1];
                    study.QT_RMSSD = figures[2];
                    study.QT_TI = figures[3];
                    study.QT_ULF = figures[4];
                    study.QT_VLF = figures[5];
                    study.QT_LF = figures[6];
                    study.QT_HF = figures[7];
                    break;
                case HRV_Mode.variability_of_QTc:
                    study.QTC_SDNN = figures[0];
                    study.QTC_SDANN = figures[1];
                    study.QTC_RMSSD = figures[2];
                    study.QTC_TI = figures[3];
                    study.QTC_ULF = figures[4];
                    study.QTC_VLF = figures[5];
                    study.QTC_LF = figures[6];
                    study.QTC_HF = figures[7];
                    break;
            }
        }
    }
}
