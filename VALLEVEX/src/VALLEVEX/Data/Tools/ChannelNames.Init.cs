namespace VALLEVEX.Data.Tools
{
    public partial class ChannelNames
    {
        /// <summary>Obfuscator-left start-up call of the constructor: there is nothing to prepare.</summary>
        static void gdb(object o) { }
    }
}
