// Stand-in for WPFLocalizeExtension's LocTextExtension: a markup extension giving the text
// localized for a key in LocalizeDictionary.Instance.Culture.
using System;
using System.Windows;
using System.Windows.Markup;
using WPFLocalizeExtension.Engine;

namespace WPFLocalizeExtension.Extensions
{
    [MarkupExtensionReturnType(typeof(string))]
    public class LocTextExtension : MarkupExtension
    {
        public LocTextExtension() { }

        public LocTextExtension(string key) { Key = key; }

        /// <summary>Key as accepted by LocalizeDictionary.GetLocalizedObject.</summary>
        [ConstructorArgument("key")]
        public string Key { get; set; }

        /// <summary>Gets the localized text; false (value null) when the key is not found.</summary>
        public bool ResolveLocalizedValue(out string resolvedValue)
        {
            object value = LocalizeDictionary.Instance.GetLocalizedObject(Key, null, LocalizeDictionary.Instance.Culture);
            resolvedValue = value as string ?? value?.ToString();
            return resolvedValue != null;
        }

        /// <summary>The localized text, or the key itself when it is not found.</summary>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            DependencyObject target = (serviceProvider?.GetService(typeof(IProvideValueTarget)) as IProvideValueTarget)?.TargetObject as DependencyObject;
            object value = LocalizeDictionary.Instance.GetLocalizedObject(Key, target, LocalizeDictionary.Instance.Culture);
            return value as string ?? value?.ToString() ?? Key;
        }
    }
}
