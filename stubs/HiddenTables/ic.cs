// Stand-in for the obfuscator's hidden string table of QUADEBEX (c.ic.Value[id]).
// It decodes nothing and holds no text: each id gives its own decimal digits.
namespace c
{
    public static class ic
    {
        public static readonly Table Value = new Table();

        public sealed class Table
        {
            public string this[int id] => id.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
