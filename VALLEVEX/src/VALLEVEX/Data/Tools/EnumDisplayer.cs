using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reflection;
using SeldaNor.Resources.Enums;

namespace VALLEVEX.Data.Tools
{
    /// <summary>
    /// Display names of an enum type's members, read from their DisplayString attributes and
    /// localized through EnumRes by ResourceKey.
    /// </summary>
    public class EnumDisplayer
    {
        private readonly Dictionary<string, object> valuesByDisplayName = new Dictionary<string, object>();

        public EnumDisplayer(Type type)
        {
            var names = new List<string>();
            foreach (FieldInfo field in type.GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                var attributes = (DisplayStringAttribute[])field.GetCustomAttributes(typeof(DisplayStringAttribute), true);
                string name = attributes.Length > 0 ? GetDisplayString(attributes) : field.Name;
                names.Add(name);
                valuesByDisplayName[name] = field.GetValue(null);
            }
            DisplayNames = new ReadOnlyCollection<string>(names);
        }

        public ReadOnlyCollection<string> DisplayNames { get; }

        /// <summary>Sets value to the member shown as displayValue; leaves it when none is.</summary>
        public void GetEnumValueByDisplayValue(string displayValue, ref object value)
        {
            if (displayValue != null && valuesByDisplayName.TryGetValue(displayValue, out object found))
                value = found;
        }

        /// <summary>Other names the viewers use for GetDisplayString.</summary>
        public string GetLocalizedValue(DisplayStringAttribute[] attributes)
        {
            return GetDisplayString(attributes);
        }

        public string GetDisplayString(DisplayStringAttribute[] attributes)
        {
            if (attributes == null || attributes.Length == 0)
                return null;
            DisplayStringAttribute attribute = attributes[0];
            string text = attribute.ResourceKey == null ? null : EnumRes.ResourceManager.GetString(attribute.ResourceKey, EnumRes.Culture);
            return text ?? attribute.Value;
        }
    }
}
