// Stand-in for the obfuscator's hidden string table of VALLEVEX (Resources2.StringTable).
// It decodes nothing and holds no text: each id gives its own decimal digits; ubw and GetString
// share one id space.
namespace Resources2
{
    public static class StringTable
    {
        public static string ubw(int id) => GetString(id);

        public static string GetString(int id) => id.ToString(System.Globalization.CultureInfo.InvariantCulture);
    }
}
