using SeldaNor.Resources.Enums;
using VALLEVEX.Data;
using VALLEVEX.Data.Tools;
using Xunit;

namespace VALLEVEX.Tests.Data
{
    /// <summary>Rule: an enum member is shown under the text its DisplayString resource key names in SeldaNor.Resources's resources.</summary>
    public class DisplayStringTests
    {
        [Fact]
        public void DisplayNameComesFromTheResourceOfItsKey()
        {
            var displayer = new EnumDisplayer(typeof(EventType));
            string text = EnumRes.ResourceManager.GetString("EventTypeMaximumHeartTate", EnumRes.Culture);

            Assert.False(string.IsNullOrEmpty(text));
            Assert.Contains(text, displayer.DisplayNames);
            object value = null;
            displayer.GetEnumValueByDisplayValue(text, ref value);
            Assert.Equal(EventType.Max_HR, value);
        }
    }
}
