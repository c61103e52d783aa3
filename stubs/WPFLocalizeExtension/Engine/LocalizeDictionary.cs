// Stand-in for WPFLocalizeExtension's LocalizeDictionary: the process-wide culture used for
// localized lookups, and lookup of a key in the .resources embedded in the loaded assemblies.
using System;
using System.Globalization;
using System.Threading;
using System.Windows;
using WPFLocalizeExtension.Providers;

namespace WPFLocalizeExtension.Engine
{
    public sealed class LocalizeDictionary
    {
        private static readonly LocalizeDictionary instance = new LocalizeDictionary();
        private CultureInfo culture = Thread.CurrentThread.CurrentUICulture;

        private LocalizeDictionary() { }

        public static LocalizeDictionary Instance => instance;

        /// <summary>The culture localized texts are looked up in (LocTextExtension uses it).</summary>
        public CultureInfo Culture
        {
            get => culture;
            set => culture = value ?? throw new ArgumentNullException(nameof(value));
        }

        /// <summary>
        /// Looks up <paramref name="key"/> ("Assembly:Dictionary:Key", "Dictionary:Key",
        /// "Dictionary.Key" or "Key") in <paramref name="culture"/> (Culture when null).
        /// A dictionary not named in the key comes from ResxLocalizationProvider.DefaultDictionary
        /// on <paramref name="target"/> (or its default). Returns null when nothing is found.
        /// </summary>
        public object GetLocalizedObject(string key, DependencyObject target, CultureInfo culture)
        {
            return ResxLocalizationProvider.GetLocalizedObject(key, target, culture ?? Culture);
        }

        /// <summary>Culture shown by XAML designers; it has no effect at run time.</summary>
        public static readonly DependencyProperty DesignCultureProperty = DependencyProperty.RegisterAttached(
            "DesignCulture", typeof(string), typeof(LocalizeDictionary), new PropertyMetadata(null));

        public static string GetDesignCulture(DependencyObject obj) => (string)obj.GetValue(DesignCultureProperty);

        public static void SetDesignCulture(DependencyObject obj, string value) => obj.SetValue(DesignCultureProperty, value);
    }
}
