// Stand-in for the obfuscator's hidden string table of ECGalgProc (f.ResourceTable.ne).
// It decodes nothing and holds no text: each id gives its own decimal digits.
namespace f
{
    public static class ResourceTable
    {
        public static string ne(int id) => id.ToString(System.Globalization.CultureInfo.InvariantCulture);
    }
}
