using EventGroups;
using VALLEVEX.Data;
using VALLEVEX.Data.Tools;

namespace VALLEVEX.Tools
{
    internal static class Extensions
    {
        public static EventType GetEventType(EventListView item)
        {
            return item.EventTypeValue;
        }
    }

    /// <summary>Localized texts by key.</summary>
    internal static class language
    {
        public static string GetString(string key)
        {
            return LocalizationHelper.GetLocalizedValue(key, key);
        }
    }
}
