/*
 * Turns a 32-bit hardware result code into an exception whose Message is a fixed prefix plus a
 * localized description chosen from the code. Listed codes get their own text, and other codes are
 * sorted by range. The raw code stays in HWResultCode for callers that branch on it, as the
 * Bluetooth device's retry loop does.
 */
using System;

namespace VALLEVEX.IO.NVECGWrapper
{
    public class DeviceException: Exception
    {
        private string _exceptionDescription;

        public uint HWResultCode { get; private set; }

        /// <summary>
        /// Message is rebuilt from the prefix and the description on every read.
        /// </summary>
        public override string Message => "Ошибка аппаратного обеспечения: " + _exceptionDescription;

        public const uint SUCCEED_RESULT = 0;

        //статус ошибки 32-битный, поэтому беззнаковый
        public DeviceException(uint result)
        {
            HWResultCode = result;
            // Listed codes are matched before the range checks in default, so 3221229570 keeps its
            // own text even though it exceeds both thresholds.
            switch (result)
            {
                case 0://SUCCEED_RESULT 0x000000 Операция успешно выполнена.
                    // A success code still builds an exception, with an empty description.
                    _exceptionDescription = String.Empty;
                    break;

                case 3221225473://0xC0000001: UNSUCCESSFULL_RESULT_BASE_GENERAL_ERROR 0xC0000001 Код общей ошибки.
                    _exceptionDescription =
                        VALLEVEX.Data.Tools.LocalizationHelper.GetLocalizedValue("Helpers_NVECGWrapper", "e_Device_UnsuccessfullResultBaseGeneralError");
                    break;

                case 3221229570://0xC0001002: E_DRIVER_DEVICE_ERROR_ECGDEVICE_NOT_FOUND 0xC0001002 ЭСС не обнаружено или коммутатор отключен.
                    _exceptionDescription =
                        VALLEVEX.Data.Tools.LocalizationHelper.GetLocalizedValue("Helpers_NVECGWrapper", "e_Device_DriverDeviceErrorECGDeviceNotFound");
                    break;

                case 2147484928://0x80000500: SUCCEED_RESULT_NEED_ECG_DATA_INITIALIZATION 0x80000500 Требуется запуск функции NVECGMethodsWrapper.InitDevice.
                    _exceptionDescription =
                        VALLEVEX.Data.Tools.LocalizationHelper.GetLocalizedValue("Helpers_NVECGWrapper", "e_Device_SUCCEEDResultNeedECGDataInitialization");
                    break;

                case 2147484929://0x80000501: SUCCEED_RESULT_NEED_ECG_DATA 0x80000501 Недостаточно данных для запуска функции NVECGMethodsWrapper.DoECGStepFullControl.
                    _exceptionDescription =
                        VALLEVEX.Data.Tools.LocalizationHelper.GetLocalizedValue("Helpers_NVECGWrapper", "e_Device_SUCCEEDResultNeedECGData");
                    break;
                    
                default:
                    // Checked from the higher threshold down: 2147484930 exceeds 2147483648 and
                    // gets the first text, while codes from 1073741825 up to 2147483648 get the
                    // device-not-found text.
                    if (result > 2147483648)
                    {
                        _exceptionDescription = 
                            VALLEVEX.Data.Tools.LocalizationHelper.GetLocalizedValue("Helpers_NVECGWrapper", "e_Device_SUCCEEDResultOne");
                        break;
                    }
                    else if (result > 1073741824)
                    {
                        _exceptionDescription = 
                            VALLEVEX.Data.Tools.LocalizationHelper.GetLocalizedValue("Helpers_NVECGWrapper", "e_Device_DriverDeviceErrorECGDeviceNotFound");
                        break;
                    }
                    // Unlisted codes up to 1073741824 leave the description null, so Message is
                    // the prefix alone.
                    break;
            }
        }
    }
}
