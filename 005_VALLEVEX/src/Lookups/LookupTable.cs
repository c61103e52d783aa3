namespace Lookups
{
    internal class LookupTable
    {
        internal static readonly byte[,] Table;
    }
}
