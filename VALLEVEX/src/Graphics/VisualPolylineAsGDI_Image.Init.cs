namespace Graphics
{
    public partial class VisualPolylineAsGDI_Image
    {
        /// <summary>Obfuscator-left start-up call of the constructor: there is nothing to prepare.</summary>
        static void InitializeElement(object o) { }
    }
}
