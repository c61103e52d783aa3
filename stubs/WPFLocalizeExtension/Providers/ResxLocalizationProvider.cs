// Stand-in for WPFLocalizeExtension's ResxLocalizationProvider: the DefaultDictionary attached
// property, and finding a ResourceManager for an assembly + dictionary (a .resx compiled into
// "<...>.<Dictionary>.resources", with satellite assemblies for other cultures).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Resources;
using System.Windows;

namespace WPFLocalizeExtension.Providers
{
    public static class ResxLocalizationProvider
    {
        /// <summary>
        /// Dictionary (resx name) used when a key does not name one; inherited down the element
        /// tree. Defaults to "Strings", the dictionary the application's XAML names.
        /// </summary>
        public static readonly DependencyProperty DefaultDictionaryProperty = DependencyProperty.RegisterAttached(
            "DefaultDictionary", typeof(string), typeof(ResxLocalizationProvider),
            new FrameworkPropertyMetadata("Strings", FrameworkPropertyMetadataOptions.Inherits));

        public static string GetDefaultDictionary(DependencyObject obj) => (string)obj.GetValue(DefaultDictionaryProperty);

        public static void SetDefaultDictionary(DependencyObject obj, string value) => obj.SetValue(DefaultDictionaryProperty, value);

        // "assembly|dictionary" -> manager found (misses are not kept: the assembly may load later).
        private static readonly Dictionary<string, ResourceManager> managers = new Dictionary<string, ResourceManager>();

        internal static object GetLocalizedObject(string key, DependencyObject target, CultureInfo culture)
        {
            if (string.IsNullOrEmpty(key)) return null;
            string assembly = null, dictionary = null;
            string[] parts = key.Split(':');
            if (parts.Length >= 3) { assembly = parts[0]; dictionary = parts[1]; key = string.Join(":", parts, 2, parts.Length - 2); }
            else if (parts.Length == 2) { dictionary = parts[0]; key = parts[1]; }
            else
            {
                // "Dictionary.Key" when the part before the first dot names existing resources.
                int dot = key.IndexOf('.');
                if (dot > 0 && dot < key.Length - 1)
                {
                    ResourceManager named = FindManager(null, key.Substring(0, dot));
                    if (named != null) return named.GetObject(key.Substring(dot + 1), culture);
                }
            }
            if (string.IsNullOrEmpty(dictionary))
                dictionary = target != null ? GetDefaultDictionary(target) : (string)DefaultDictionaryProperty.DefaultMetadata.DefaultValue;
            ResourceManager manager = FindManager(assembly, dictionary);
            return manager?.GetObject(key, culture);
        }

        private static ResourceManager FindManager(string assemblyName, string dictionary)
        {
            string cacheKey = assemblyName + "|" + dictionary;
            lock (managers)
            {
                if (managers.TryGetValue(cacheKey, out ResourceManager cached)) return cached;
                foreach (Assembly asm in CandidateAssemblies(assemblyName))
                {
                    string baseName = FindBaseName(asm, dictionary);
                    if (baseName != null) return managers[cacheKey] = new ResourceManager(baseName, asm);
                }
                return null;
            }
        }

        // The named assembly; or, when none is named, the entry assembly and then all loaded ones.
        private static IEnumerable<Assembly> CandidateAssemblies(string assemblyName)
        {
            Assembly[] loaded = AppDomain.CurrentDomain.GetAssemblies();
            if (!string.IsNullOrEmpty(assemblyName))
            {
                foreach (Assembly asm in loaded)
                    if (asm.GetName().Name == assemblyName) { yield return asm; yield break; }
                Assembly load = null;
                try { load = Assembly.Load(assemblyName); } catch (Exception) { }
                if (load != null) yield return load;
                yield break;
            }
            Assembly entry = Assembly.GetEntryAssembly();
            if (entry != null) yield return entry;
            foreach (Assembly asm in loaded)
                if (asm != entry && !asm.IsDynamic) yield return asm;
        }

        // "<Assembly>.<Dictionary>.resources" first, else any "<...>.<Dictionary>.resources".
        private static string FindBaseName(Assembly asm, string dictionary)
        {
            string[] names;
            try { names = asm.GetManifestResourceNames(); } catch (Exception) { return null; }
            string exact = asm.GetName().Name + "." + dictionary + ".resources";
            string suffix = "." + dictionary + ".resources";
            string match = null;
            foreach (string name in names)
            {
                if (name == exact) return name.Substring(0, name.Length - ".resources".Length);
                if (match == null && (name.EndsWith(suffix, StringComparison.Ordinal) || name == dictionary + ".resources"))
                    match = name;
            }
            return match?.Substring(0, match.Length - ".resources".Length);
        }
    }
}
