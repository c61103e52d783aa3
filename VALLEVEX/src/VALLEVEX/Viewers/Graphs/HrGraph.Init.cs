namespace VALLEVEX.Viewers.Graphs
{
    public partial class HrGraph
    {
        /// <summary>Obfuscator-left start-up call of the constructor: there is nothing to prepare.</summary>
        static void ConfigureControl(object o) { }
    }
}
