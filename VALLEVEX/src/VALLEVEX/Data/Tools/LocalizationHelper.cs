/*
 * Looks up localized text for a key through WPFLocalizeExtension and falls back to a default when
 * the lookup fails. Resolution is tried on the calling thread first, then once more on the
 * application's dispatcher. Any failure along the way is traced and the default is returned
 * instead of throwing.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using WPFLocalizeExtension.Extensions;
using System.Diagnostics;

namespace VALLEVEX.Data.Tools
{
    public class LocalizationHelper
    {
        /// <summary>The key stands for its own text when the dictionary has none.</summary>
        public static string GetLocalizedValue(string FullKey)
        {
            // Behaves the same as GetGlobalString: the key itself is the fallback text.
            return GetLocalizedValue(FullKey, FullKey);
        }

        /// <summary>Text of the application-wide string of that key.</summary>
        public static string GetGlobalString(string key)
        {
            return GetLocalizedValue(key, key);
        }

        public static string GetLocalizedValue(string FullKey, string DefaultValue)
        {
            string value = null;
                LocTextExtension locText = new LocTextExtension(FullKey);
                try
                {
                    bool pass = false;
                    try
                    {
                        // Exceptions from this first attempt are swallowed so that the dispatcher
                        // retry below still gets a chance.
                        pass = locText.ResolveLocalizedValue(out value);
                    }
                    catch
                    {
                    }

                    if (!pass)
                    {
                        // Invoke runs the lambda on the dispatcher's thread and waits, so pass and
                        // value are set before the check below. A null Application.Current throws
                        // here and ends in the catch with the default.
                        Application.Current.Dispatcher.Invoke((Action)(() =>
                        {
                            pass = locText.ResolveLocalizedValue(out value);
                        }));
                    }

                    if (!pass)
                        throw new Exception("Ошибка при попытке получения ресурса приложения." + FullKey);
                }
                catch (Exception error)
                {
                    Trace.WriteLine("LocalizationHelper:GetLocalizedValue: Ошибка при попытке получения локализованного ресурса с ключом " + FullKey + ": " + error.Message);
                    Trace.WriteLine("Будет использовано стандартное значение \"" + DefaultValue);
                    value = DefaultValue;
                }

            return value;
        }
    }
}
