using System;

namespace VALLEVEX.Data.Tools
{
    /// <summary>
    /// The display name of an enum member: Value is the default text, ResourceKey the key of the
    /// localized text in SeldaNor.Resources.Enums.EnumRes.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class DisplayStringAttribute : Attribute
    {
        public DisplayStringAttribute(string value)
        {
            Value = value;
        }

        public string Value { get; }

        public string ResourceKey { get; set; }
    }
}
