namespace EMSDB_dll.Properties
{
    /// <summary>
    /// The library's resource strings.
    /// </summary>
    internal static class Resources
    {
        /// <summary>
        /// The OLE DB connection string of an Access database file; {0} is the file's path.
        /// </summary>
        internal static string constr
        {
            get { return "Provider=Microsoft.Jet.OLEDB.4.0;Data Source={0}"; }
        }
    }
}
