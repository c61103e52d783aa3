// Stand-in for the obfuscator's hidden string table of EvdaTix (e.r.avu).
// It decodes nothing and holds no text: each id gives its own decimal digits.
namespace e
{
    public static class r
    {
        public static string avu(int id) => id.ToString(System.Globalization.CultureInfo.InvariantCulture);
    }
}
